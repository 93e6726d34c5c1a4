/*
 * Drives one album card: InitComponent stores the character data and chooses where its art comes
 * from, Update then starts a single loading coroutine, and that coroutine sets the portrait on
 * every state, fills the localized name and picks the state animation. The animation step compares
 * the character's current icon state with what the missions data controller saved for it, plays a
 * transition once when they differ and saves the new state. Unlocked cards also show XP, level,
 * coin and the next reward tier. Tap, press and release open the detail popup or a tooltip unless
 * the popup disables card interaction.
 */
namespace ObnoNex.UI.Album
{
    using System.Collections; // Required for using IEnumerator

    using UnityEngine;
    using UnityEngine.UI;

    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.UI.Windows;
    using ObnoNex.Missions.Data;
    using ObnoNex.Utils;
    using ObnoNex.RewardsSystem;
    using System.Collections.Generic;
    using TMPro;

    /// <summary>
    /// Album character item.
    /// </summary>
    public class AlbumCharacterItem : MonoBehaviour
    {
        // Public.
        [Header("References")]
        public TextMeshProUGUI characterNameText;
        public Text characterNameTextNonRomanic;
        public Button button;
        public Animator animator;
        [Header("Tooltip")]
        public LocalizeNonRomanicSelector tooltipText;
        public Animator tooltipAnimator;
        // Private.
        private AlbumCharacterData characterData;
        private Sprite characterSprite;
        /// <summary>
        /// Set once the coin sprite loads; passed to the detail popup on tap.
        /// </summary>
        private Sprite coin;


        // States.
        [Header("States")]
        public List<AlbumCharacterItemStateConfigurator> states = new List<AlbumCharacterItemStateConfigurator>();

        // Constants
        private const string ALBUM_IMAGES_NAME = "AlbumImages";
        private const string LOCALIZATION_NAME = "album_character_card_header_{0}";
        private const string ALBUM_DETAIL_ITEM_PREFIX = "AlbumDetailItem_x";
        /// <summary>
        /// Level at or above which, with full XP, a card plays MaxLevel instead of its normal
        /// unlock trigger.
        /// </summary>
        private const int MAX_LEVEL = 5;

        /// <summary>
        /// Set by InitComponent; Update waits for it before loading, and isLaunched keeps the load
        /// from starting twice.
        /// </summary>
        private bool isConfigured = false;
        private bool isLaunched = false;

        private string bundle;
        private string characterName;
        private bool isBundleExcluded;

        private Transform originalTransform;
        private Transform parentTransform;

        private AlbumPopupWindowLogic albumPopupWindowLogic;

        /// <summary>
        /// Inits the component.
        /// </summary>
        /// <returns>The component.</returns>
        /// <param name="characterData">Character data.</param>
        /// <param name="originalTransform">Original transform.</param>
        public string InitComponent(AlbumCharacterData characterData, Transform originalTransform)
        {
            this.characterData = characterData;
            this.originalTransform = originalTransform;

            parentTransform = parentTransform;

            // Both names are built from the chapter and character name; e.g. chapter Forest and
            // name Fox give textures/album/forest and SW_Album_Character_Fox.
            bundle = "textures/album/" + characterData.chapter.ToLower();
            characterName = "SW_Album_Character_" + characterData.name;

            // An excluded atlas means the portrait and coin are loaded from Resources instead of a
            // bundle.
            this.isBundleExcluded = DordaTo.Instance.configuration.
                            assetBundles.IsAtlasExcluded(this.bundle);

            // Requires the album popup to be the active window when cards are initialized; the
            // reference is used to honour DisableCardInteraction.
            albumPopupWindowLogic = WindowManager.Instance.GetActiveWindow(WindowId.AlbumPopup).GetWindowComponent<AlbumPopupWindowLogic>();
            isConfigured = true;

            if (isBundleExcluded)
            {
                // Clears the stored bundle as well as returning the cleared value, so callers get
                // no bundle to load for this card.
                return bundle = string.Empty;
            }

            return bundle;
        }

        private void Update()
        {
            if (isConfigured && !isLaunched)
            {
                isLaunched = true;
                
                // Loading runs on the first frame after InitComponent rather than inside it.
                StartCoroutine(LoadCharacter());
            }
        }

        private IEnumerator LoadCharacter()
        {
            if (isBundleExcluded)
            {
                characterSprite = Resources.Load<Sprite>(characterName);
            }
            else
            {
                // Waits for the bundle texture and wraps the whole texture in a Sprite with a
                // centred pivot.
                yield return StartCoroutine(RenneZoUtils.Instance.WaitGetAssetFromBundleAsync<Texture2D>(this.bundle, characterName, sp =>
                {
                    this.characterSprite = Sprite.Create(sp, new Rect(0, 0, sp.width, sp.height), new Vector2(0.5f, 0.5f));
                }));
            }

            // The same portrait goes to every state, so switching state never needs a reload.
            foreach(AlbumCharacterItemStateConfigurator itemConfigurator in states)
            {
                itemConfigurator.SetCharacter(characterSprite);
            }


            // Only one of the two name labels stays visible, chosen by the localization's
            // IsRomanic flag.
            if (DordaTo.Instance.localization.IsRomanic)
            {
                characterNameText.text = DordaTo.Instance.localization.Get(string.Format(LOCALIZATION_NAME,characterData.name.ToLower()));
                characterNameTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                characterNameTextNonRomanic.text = DordaTo.Instance.localization.Get(string.Format(LOCALIZATION_NAME, characterData.name.ToLower()));
                characterNameText.gameObject.SetActive(false);
            }
            
            // The state animation is chosen only once loading has finished.
            ManageInitAnimation();
        }


        private void ManageInitAnimation()
        {
            if (characterData == null)
            {
                return;
            }

            string chapter = characterData.chapter;
            string characterName = characterData.nameToShow;

            // Saved flags from earlier album openings; a transition animation plays only when the
            // current state was not saved yet.
            bool wasLocked = DordaTo.Instance.missionsManager.missionsDataController.IsCharacterLockedInAlbum(chapter, characterName);
            bool wasUnlocked = DordaTo.Instance.missionsManager.missionsDataController.IsCharacterUnlockedInAlbum(chapter, characterName);
            
            switch (this.characterData.iconState)
            {
                case AlbumCharacterData.IconState.unlocked:
                    if (wasUnlocked)
                    {
                        // State: unlocked.
                        Unlocked(characterData, bundle, isBundleExcluded);
                    }
                    else
                    {
                        // State: locked -> unlocked.
                        ChangeToUnlocked(characterData, bundle, isBundleExcluded);
                        // Saving after the transition means the next opening takes the plain
                        // Unlocked branch and no longer replays it.
                        DordaTo.Instance.missionsManager.missionsDataController.SaveCharacterUnlockedInAlbum(chapter, characterName);

                    }

                    break;
                case AlbumCharacterData.IconState.locked:
                    if (wasLocked)
                    {
                        // State: locked.
                        Locked();
                    }
                    else
                    {
                        // State: unlocked -> locked.
                        ChangeToLocked();
                        DordaTo.Instance.missionsManager.missionsDataController.SaveCharacterLockedInAlbum(chapter, characterName);

                    }

                    break;
                // The unknown state is neither compared nor saved, so it has no transition.
                case AlbumCharacterData.IconState.unknown:
                    
                    // State: unknown.
                    Unknown();
                    break;
            }
        }

       private void Unlocked(AlbumCharacterData characterData, string bundle, bool isBundleExcluded)
        {
          
            ConfigureUnlockedState(characterData, bundle, isBundleExcluded);
            // E.g. level 5 with 120/120 XP plays MaxLevel; level 5 with 80/120, or level 4 with
            // full XP, plays Unlocked.
            if (characterData.level >= MAX_LEVEL && characterData.currentXP == characterData.totalXP)
            {
                // Audiovisual effect.
                animator.SetTrigger("MaxLevel");
            }
            else
            {
                // Audiovisual effect.
                animator.SetTrigger("Unlocked");
            }
        }

        /// <summary>
        /// Fills states 3 and 2 with the same current/total XP text (e.g. 80/120), gives state 2
        /// the level, fill and coin, then adds the next reward preview under state 2.
        /// </summary>
        private void ConfigureUnlockedState(AlbumCharacterData characterData, string bundle, bool isBundleExcluded)
        {
            //state 3
            states[3].SetProgressText(string.Format("{0}/{1}",characterData.currentXP,characterData.totalXP));

            //state 2
            AlbumCharacterItemStateConfigurator configurator = states[2];
            // The localized level string is used as a format pattern with the level as its first
            // argument.
            configurator.SetLevelText(string.Format(DordaTo.Instance.localization.Get("level"), characterData.level));
            // Float division, so 30 of 120 XP gives a 0.25 fill rather than integer zero.
            configurator.SetProgressBar((float)characterData.currentXP / (float)characterData.totalXP);
            configurator.SetProgressText(string.Format("{0}/{1}", characterData.currentXP, characterData.totalXP));

            // Load.
            string coinName = "SW_Album_Coin_" + characterData.name;

            if (isBundleExcluded)
            {
                this.coin = Resources.Load<Sprite>(coinName);
                configurator.SetCoin(this.coin);
            }
            else
            {
                // The coin field and state 2's coin are set only when the bundle callback runs.
                RenneZoUtils.Instance.GetAssetFromBundleAsync<Texture2D>(bundle, coinName, sp =>
                {
                    this.coin = Sprite.Create(sp, new Rect(0, 0, sp.width, sp.height), new Vector2(0.5f, 0.5f));
                    configurator.SetCoin(this.coin);
                });
               
            }
            ConfigureNextReward(configurator.nextRewardTransform);
        }

        private void Locked()
        {
            animator.SetTrigger("Locked");

        }

        private void Unknown()
        {
            this.states[2].SetLevelText(characterData.nameToShow);

            animator.SetTrigger("Unknown");

        }

        /// <summary>
        /// Shows the Unknown state first, then fires the trigger that animates it into Locked.
        /// </summary>
        public void ChangeToLocked()
        {
            this.Unknown();

            animator.SetTrigger("Unknown_to_Locked");
        }

        /// <summary>
        /// Starts from the Locked look, fills in the unlocked data and then fires the transition,
        /// or MaxLevel when the character is already maxed.
        /// </summary>
        public void ChangeToUnlocked(AlbumCharacterData characterData, string bundle, bool isBundleExcluded)
        {
            this.Locked();

            ConfigureUnlockedState(characterData, bundle, isBundleExcluded);
            if (characterData.level >= MAX_LEVEL && characterData.currentXP == characterData.totalXP)
            {
                // Audiovisual effect.
                animator.SetTrigger("MaxLevel");
            }
            else
            {
                // Audiovisual effect.
                animator.SetTrigger("Locked_to_Unlocked");
            }
           
        }

        /// <summary>
        /// Raises the on tap event.
        /// </summary>
        public void OnTap()
        {
            // A null popup logic never blocks interaction; only its DisableCardInteraction flag
            // does.
            if (albumPopupWindowLogic != null && albumPopupWindowLogic.DisableCardInteraction)
            {
                return;
            }

            // states is indexed here by the numeric IconState value and elsewhere by fixed
            // positions 2 and 3, so the prefab's list order must fit both; the detail popup gets
            // the character data and the coin in that order.
            if(states[(int)(AlbumCharacterData.IconState.unlocked)].gameObject.activeInHierarchy)
            {

                WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(new List<object> { characterData, coin });
                
                WindowManager.Instance.NavigateTo(WindowId.CharacterDetailPopup, windowViewConfiguration , NavigationActionPriority.ExecuteWhenReady);
            }
        }

        /// <summary>
        /// Raises the on press event.
        /// </summary>
        public void OnPress()
        {
            if (albumPopupWindowLogic != null && albumPopupWindowLogic.DisableCardInteraction)
            {
                return;
            }

            // Locked cards show a fixed localization key; unknown cards use the character's own
            // textForActivate key.
            if(states[(int)(AlbumCharacterData.IconState.locked)].gameObject.activeInHierarchy)
            {
                tooltipText.text = DordaTo.Instance.localization.Get("comming_soon_new_update");
                EnableTooltip(true);
            }

            if (states[(int)(AlbumCharacterData.IconState.unknown)].gameObject.activeInHierarchy)
            {
                tooltipText.text = DordaTo.Instance.localization.Get(characterData.textForActivate);
                EnableTooltip(true);
            }

        }

       

        /// <summary>
        /// Raises the on release event.
        /// </summary>
        public void OnRelease()
        {
            if (albumPopupWindowLogic != null && albumPopupWindowLogic.DisableCardInteraction)
            {
                return;
            }

            // Hides the tooltip only for the states that can show it.
            if (states[(int)(AlbumCharacterData.IconState.locked)].gameObject.activeInHierarchy)
            {
                EnableTooltip(false);
            }

            if (states[(int)(AlbumCharacterData.IconState.unknown)].gameObject.activeInHierarchy)
            {
                EnableTooltip(false);
            }
        }

        private void EnableTooltip(bool enable)
        {
            // Sets Show and Hide as opposites so the animator has exactly one of them true.
            tooltipAnimator.SetBool("Show",enable);
            tooltipAnimator.SetBool("Hide", !enable);
        }

        public void ConfigureNextReward(Transform parent)
        {

            // The outer list is walked by index against the character level; each inner list holds
            // the rewards shown together.
            List<List<Reward>> characterRewardsList = DordaTo.Instance.missionsManager.missionsDataController.GetRewardsForCharacterLevel(characterData.nameToShow, characterData.chapter);

            int characterRewardsListCount = characterRewardsList.Count;
            bool wasOpened = false;
            for (int i = 0; i < characterRewardsListCount; i++)
            {
                // A tier counts as opened when level exceeds i + 1, so the first unopened tier is
                // at index level - 1; e.g. level 3 skips indexes 0 and 1 and shows index 2. Level
                // 0 shows index 0, and a level beyond the list shows nothing.
                wasOpened = characterData.level <= i + 1 ? false : true;
                if (!wasOpened)
                {
                    // Only the first unopened tier is shown, and always as closed.
                    ConfigureReward(characterRewardsList[i], wasOpened, parent);
                    break;
                }
            }

        }

        public void ConfigureReward(List<Reward> rewards, bool wasOpened, Transform parent)
        {
            // The prefab is picked by reward count, e.g. 3 rewards load AlbumDetailItem_x3.
            GameObject goPrefab = Resources.Load<GameObject>(string.Format("{0}{1}", ALBUM_DETAIL_ITEM_PREFIX, rewards.Count));


            GameObject go = goPrefab != null ? Instantiate(goPrefab) : null;

            if (go == null)
            {
                Debug.LogError("No existe AlbumDetailItem con la cantidad de items de" + rewards.Count);
                return;
            }

            AlbumDetailItem albumDetailItem = (AlbumDetailItem)go.GetComponent<AlbumDetailItem>();

            // Looks up the popup again through the current popup; if that is not the album popup
            // the item stays uninitialized but is still parented.
            AlbumPopupWindowLogic albumPopupWindowLogic = WindowManager.Instance.CurrentPopup.WindowLogic as AlbumPopupWindowLogic;
            if (albumPopupWindowLogic != null)
            {
                albumDetailItem.InitComponent(rewards, albumPopupWindowLogic.albumSprite, wasOpened);
            }

            // SetParent keeps the world position by default, so the prefab's anchored position,
            // size and scale are copied back afterwards.
            go.transform.SetParent(parent);
            (go.transform as RectTransform).anchoredPosition3D = (goPrefab.transform as RectTransform).anchoredPosition3D;
            (go.transform as RectTransform).sizeDelta = (goPrefab.transform as RectTransform).sizeDelta;
            (go.transform as RectTransform).localScale = (goPrefab.transform as RectTransform).localScale;
        }
    }
}
