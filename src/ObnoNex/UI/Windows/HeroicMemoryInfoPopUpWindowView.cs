/*
 * Drives a popup for a gated heroic-memory level on the map. It checks two unlock goals: progress
 * through the preceding levels, and enough soft coins. It then shows the purchase, earn or
 * go-to-level button to match. When progress is met and hard-coin buying is allowed, it also runs
 * a countdown whose hard-coin price is repriced each whole minute. Configure must run first: it
 * fills the configuration, prefab name and flags that Start, Update and the coroutines read. A
 * soft-coin purchase, a hard-coin skip or the countdown reaching zero each end in OpenGate, which
 * fires the animator's Unlock trigger; AnimationEndend then starts GateOpenend, which notifies
 * OnGateOpened listeners, moves the map camera and, for gates in the current chapter, unlocks the
 * level button and closes the popup.
 */
namespace ObnoNex.UI.Windows
{
    using Core.Json;
    using DG.Tweening;
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.DroidBay;
    using ObnoNex.Maps;
    using ObnoNex.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class HeroicMemoryInfoPopUpWindowView : PopupWindowView
    {
        private const int NORMAL_PANEL_INDEX = 0;

        private const int VIRTUAL_PAYMENT_PANEL_INDEX = 1;

        [Header("References")]
        public Transform heroicPrefabPlaceholder;
        public Button closeButton;

        /// <summary>
        /// Secondes Before close popup
        /// </summary>
        public float secondsBeforeClosePopup = 0.5f;

        [Header("Container Info")]
        public GameObject longBackground;
        public GameObject shortBackground;

        [Header("CheckBox Info")]
        public List<CheckBoxGoals> goalsToOpen;
        /// <summary>
        /// Indexed by the digit count of keysToUnlock minus one, and only the y component is used,
        /// as the coin goal's text size; the array needs an entry for every digit count the
        /// configured costs reach.
        /// </summary>
        public Vector2[] sizeOfSoftCoinGoals;

        [Header("Earn Info")]
        public Button earnButton;
        public TextMeshProUGUI earnCostText;

        [Header("NextLevel Info")]
        public Button nextlevelButton;

        [Header("Unlock Info")]
        public Button purchaseButton;
        public TextMeshProUGUI unlockCostText;

        [Header("Skip Info")]
        public Button skipButton;
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI timeInfoText;
        public TextMeshProUGUI hardCoinCostText;
        public GameObject timeContainer;

        [Header("Localization Keys")]
        public string descipctionKeyYouCanPurchase;
        public string descipctionKeyPlayMoreLevels;
        public string descipctionKeyAfterPurchase;

        [Header("Animators")]
        public Animator conditionsAnimator;
        /// <summary>
        /// Set to true by CheckGoals when soft coins fall short of keysToUnlock; this class never
        /// sets it back to false.
        /// </summary>
        public bool HasToShowNotEnoughCoinsAnimation;

        [SerializeField]
        protected string bundleName;
        [SerializeField]
        protected string prefabName;

        /// <summary>
        /// Set as the last step of Configure; Update does nothing until it is true, so the
        /// countdown cannot start before CheckSkip has set hasTimePanel.
        /// </summary>
        private bool isConfigured;

        /// <summary>
        /// Keeps Update from starting PrintTimeSkip more than once.
        /// </summary>
        private bool isLaunched;
        private int heroicLevelNumber;

        private int keysToUnlock;
        private int costByKey;
        /// <summary>
        /// Whole minutes left when the hard-coin price was last written; the price text is
        /// rewritten only when this changes.
        /// </summary>
        private int minute;
        private string heroicPrefabName;
        /// <summary>
        /// Starts as this object's own Animator in Start and is replaced by the loaded prefab's
        /// Animator when one loads; OpenGate fires its Unlock trigger and PrintTimeSkip waits for
        /// it to be initialized.
        /// </summary>
        private Animator heroicAnimator;
        /// <summary>
        /// Copied from the configuration in Configure and read in Start to hide the close button.
        /// </summary>
        private bool disableClosing;
        /// <summary>
        /// Set by CheckSkip; decides whether Update starts the countdown.
        /// </summary>
        private bool hasTimePanel;

        /// <summary>
        /// Raised by GateOpenend with the chapter name, the fixed track name coreMemories and the
        /// gate index levelNumber - 1.
        /// </summary>
        public static event Action<string, string, int> OnGateOpened;

        private HeroicMemoryConfiguration heroicMemoryConfiguration;

        /// <summary>
        /// Relies on Configure having run first: if it has not, heroicPrefabName is still empty, so
        /// no heroic prefab loads, and disableClosing is still false, so the close button stays
        /// visible.
        /// </summary>
        void Start()
        {
            if (heroicAnimator == null)
            {
                heroicAnimator = GetComponent<Animator>();
            }
            if (!string.IsNullOrEmpty(heroicPrefabName))
            {
                // The bundle path is maps/heroicinfo/ plus the lower-cased path drawer name. The
                // coroutine never yields before its assignment, so if the prefab loads,
                // heroicAnimator is already replaced when this call returns.
                StartCoroutine(LoadHeroicMemoryPrefabFromAssetBundle(heroicPrefabName, "maps/heroicinfo/" + ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name.ToLower()));
            }

            if (disableClosing)
            {
                closeButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Loads the prefab named prefabName from Resources, instantiates it under loadInto, strips
        /// the (Clone) suffix from the instance name, and copies the prefab's anchored position and
        /// size onto the copy so its layout matches the asset.
        /// </summary>
        void LoadBundle(RectTransform loadInto)
        {
            GameObject prefabLoaded = null;
            GameObject loadedBundle = null;

            prefabLoaded = Resources.Load(prefabName) as GameObject;
            loadedBundle = UnityEngine.Object.Instantiate(prefabLoaded) as GameObject;

            RectTransform prefabTransform = prefabLoaded.GetComponent<RectTransform>();
            if (loadedBundle != null)
            {
                loadedBundle.name = loadedBundle.name.Replace("(Clone)", string.Empty);
                // SetParent keeps the world position by default, which is why the anchored
                // position and size are reassigned right after.
                loadedBundle.transform.SetParent(loadInto);
                (loadedBundle.transform as RectTransform).anchoredPosition = prefabTransform.anchoredPosition;
                (loadedBundle.transform as RectTransform).sizeDelta = prefabTransform.sizeDelta;
            }
        }

        /// <summary>
        /// Order matters here: the configuration is stored first because CheckGoals, CheckSkip and
        /// the option loaders all read it, and isConfigured is set last. Most progression and
        /// path-drawer calls in this class use levelNumber - 1 as the gate index, while the
        /// purchase calls pass levelNumber itself.
        /// </summary>
        public void Configure(bool applyVirtualPayment, HeroicMemoryConfiguration heroicMemoryConfiguration)
        {
            this.heroicMemoryConfiguration = heroicMemoryConfiguration;
            ((ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator) as HeroicMemoryInfoPopUpWindowConfigurator).UpdateUI();
            // The prefab name is looked up with the zero-based gate index levelNumber - 1; Start
            // loads it later.
            heroicPrefabName = Core.Json.Levels.LevelDataController.GetLevelHeroicMemoryPrefabName(
                ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.gameLevels,
                ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name,
                heroicMemoryConfiguration.levelNumber - 1);

            // Both handlers unsubscribe themselves on the first event they receive, so each
            // subscription covers one animation start and one animation end.
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationStart += HandleWindowAnimationStart;

            // Only ever turns closing off; a false flag in the configuration leaves the field
            // unchanged.
            if (heroicMemoryConfiguration.disableClosing)
            {
                disableClosing = true;
            }

            bool progressionWasCompleted = false;

            // CheckGoals fills progressionWasCompleted whatever it returns. When both goals are
            // met the purchase button shows; otherwise the earn or go-to-level button shows,
            // depending on progress.
            if (CheckGoals(out progressionWasCompleted))
            {
                LoadPurchaseOptions();
            }
            else
            {
                LoadNextLevelOptions(progressionWasCompleted);
            }

            // The skip countdown depends only on progress and canBuyWithHardCoins, not on the coin
            // goal, so it can appear alongside either set of buttons.
            CheckSkip(progressionWasCompleted);

            isConfigured = true;
        }

        /// <summary>
        /// Shows the long background and timer container, and makes the canvas group interactive,
        /// only when progress is complete and hard-coin buying is allowed. Otherwise it shows the
        /// short background and makes the canvas group transparent and non-interactive.
        /// </summary>
        private void CheckSkip(bool progressionWasCompleted)
        {
            if (progressionWasCompleted && heroicMemoryConfiguration.canBuyWithHardCoins)
            {
                hasTimePanel = true;
                canvasGroup.interactable = true;
                shortBackground.SetActive(false);
                longBackground.SetActive(true);
                timeContainer.SetActive(true);
            }
            else
            {
                shortBackground.SetActive(true);
                longBackground.SetActive(false);
                hasTimePanel = false;
                canvasGroup.interactable = false;
                canvasGroup.alpha = 0;
                timeContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Writes each goal into its checkbox (index 0 progress, index 1 coins) and returns true
        /// only when both pass. progressionWasCompleted reports the progress goal alone, so a
        /// player with enough progress but too few coins gets false back with
        /// progressionWasCompleted true.
        /// </summary>
        private bool CheckGoals(out bool progressionWasCompleted)
        {
            bool isCheked = true;
            bool canUnlock = true;

            // The progress test below passes when this value plus one reaches the gate index. With
            // levelNumber 10 the gate index is 9, so a value of 8 passes and 7 fails.
            int levelFinished = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.
                FarthestLevelFinished(ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name,
                "coreMemories");

            // Check progress
            progressionWasCompleted = isCheked = levelFinished + 1 >= heroicMemoryConfiguration.levelNumber - 1;

            if (!isCheked)
            {
                canUnlock = false;
            }

            // First level of the range to complete, two past the previous heroic gate's index. For
            // example, previous gate index 4, levelNumber 10 and nodeNumberToStart 0 give the
            // range 6 to 9 in the complete_range_levels text.
            int startLevelHeroic = ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.GetPreviousHeroicIndex
                (heroicMemoryConfiguration.levelNumber - 1) + 2;

            string goal = string.Format(ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get("complete_range_levels"),
                ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.nodeNumberToStart + startLevelHeroic,
                ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.nodeNumberToStart + (heroicMemoryConfiguration.levelNumber - 1));

            LoadCheckBox(0, isCheked, goal);

            // Check Keys
            isCheked = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.currency.GetSoftCoins() >= heroicMemoryConfiguration.keysToUnlock;
            // The coin goal passes when soft coins are at least keysToUnlock. When short, the earn
            // cost text shows the shortfall: 250 needed with 180 held shows 70.
            if (!isCheked)
            {
                goal = (heroicMemoryConfiguration.keysToUnlock - ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.currency.GetSoftCoins()).ToString();
                earnCostText.text = goal;

                HasToShowNotEnoughCoinsAnimation = true;
                canUnlock = false;
            }

            // The checkbox text always shows the full keysToUnlock, number-formatted, while the
            // earn cost above shows only the missing amount.
            goal = string.Format(ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get("earn_n"),
                ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.GetNumberFormatted(heroicMemoryConfiguration.keysToUnlock));
            LoadCheckBox(1, isCheked, goal);
            // The y of the size entry for keysToUnlock's digit count becomes the coin goal's text
            // size; 1500 has 4 digits, so entry 3 is used.
            ForceSizeTextGoal(1, sizeOfSoftCoinGoals[heroicMemoryConfiguration.keysToUnlock.ToString().Length - 1].y);

            // Return goal condition
            return canUnlock;
        }

        /// <summary>
        /// Shows only the purchase button and sets its cost text to keysToUnlock as a plain
        /// integer.
        /// </summary>
        private void LoadPurchaseOptions()
        {
            // Unlock button and text
            purchaseButton.gameObject.SetActive(true);
            earnButton.gameObject.SetActive(false);
            nextlevelButton.gameObject.SetActive(false);

            string text = string.Empty;

            text = heroicMemoryConfiguration.keysToUnlock.ToString();
            unlockCostText.text = text;

            text = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(descipctionKeyYouCanPurchase);
        }

        /// <summary>
        /// Starts the countdown once, after Configure, and only when CheckSkip chose the time
        /// panel. Without a time panel isLaunched stays false, so this check repeats every frame.
        /// </summary>
        void Update()
        {
            if (isConfigured && !isLaunched)
            {
                if (hasTimePanel)
                {
                    timeContainer.SetActive(true);
                    StartCoroutine(PrintTimeSkip());
                    isLaunched = true;
                }
            }
        }

        /// <summary>
        /// Reuses the gate's stored time when ExistTimeForAGate finds one, or else starts and saves
        /// a new one. Each frame it refreshes the time text from GetSeconds and reprices when the
        /// whole minute changes. Once GetSeconds gives zero or less, it waits for heroicAnimator,
        /// removes the gate, adds a key for the chapter, saves and opens the gate.
        /// </summary>
        IEnumerator PrintTimeSkip()
        {
            DateTime time = UnbiasedTime.Instance.Now();

            if (!ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.ExistTimeForAGate(ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name,
                "coreMemories",
                heroicMemoryConfiguration.levelNumber - 1,
                out time))
            {
                time = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.
                    StartTimeForAGate(ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name,
                    "coreMemories",
                    heroicMemoryConfiguration.levelNumber -1
                    );

                // Saving right away keeps the started time in the saved game even if the popup
                // closes before the countdown ends.
                ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.SaveGame();
            }

            int cost = 0;
            int seconds = ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.GetSeconds(time);
            timeInfoText.text = ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.GetStringFromSeconds(seconds);
            // The price is GetCostPerMinute of the whole minutes left: 125 seconds gives minute 2.
            hardCoinCostText.text = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.settings.GetCostPerMinute(seconds / 60).ToString();
            minute = seconds / 60;

            // If seconds is already zero or less, the loop is skipped and the gate opens on the
            // coroutine's first run.
            while (seconds > 0)
            {
                seconds = ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.GetSeconds(time);
                timeInfoText.text = ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.GetStringFromSeconds(seconds);

                // Reprices only when the whole minute actually changes, so the text is not
                // rewritten every frame.
                if (minute != seconds / 60)
                {
                    hardCoinCostText.text = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.settings.GetCostPerMinute(seconds / 60).ToString();
                    minute = seconds / 60;
                }

                yield return null;
            }

            // OpenGate fires a trigger on heroicAnimator, so the coroutine holds here until that
            // animator is initialized.
            yield return new WaitUntil(() => heroicAnimator.isInitialized);

            // Gate removal, key grant and save all happen before the Unlock trigger fires.
            ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.RemoveGate(ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name,
                "coreMemories",
                heroicMemoryConfiguration.levelNumber - 1);
            ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.itemController.AddKey(ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name);

            ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.SaveGame();

            OpenGate();
        }

        /// <summary>
        /// Hides the purchase button. This is reached only when a goal failed: with progress
        /// complete, coins are what is missing, so the earn button shows; otherwise the go-to-level
        /// button shows.
        /// </summary>
        private void LoadNextLevelOptions(bool progressionWasCompleted)
        {
            purchaseButton.gameObject.SetActive(false);

            if (progressionWasCompleted)
            {
                earnButton.gameObject.SetActive(true);
                nextlevelButton.gameObject.SetActive(false);
            }
            else
            {
                earnButton.gameObject.SetActive(false);
                nextlevelButton.gameObject.SetActive(true);
            }

            string text = string.Empty;

            text = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get(descipctionKeyPlayMoreLevels);
        }

        private void ForceSizeTextGoal(int index, float size)
        {
            goalsToOpen[index].SetSizeText(size);
        }

        private void LoadCheckBox(int index, bool isCheked, string text)
        {
            goalsToOpen[index].SetText(text);
            goalsToOpen[index].CheckGoal(isCheked);
        }

        /// <summary>
        /// Quits without loading when the name, the bundle or the placeholder is missing. Bundles
        /// marked atlas-excluded are read from Resources by prefab name, and all others go through
        /// GalsaTec.LoadAsset. The instance is parented to the placeholder and given the source's
        /// scale, 3D anchored position and size, and its Animator becomes heroicAnimator.
        /// </summary>
        IEnumerator LoadHeroicMemoryPrefabFromAssetBundle(string name, string bundle)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(bundle) || heroicPrefabPlaceholder == null)
            {
                yield break;
            }

            GameObject prefab = null;
            GameObject bundledObject = null;

            if (ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(bundle))
            {
                bundledObject = Resources.Load(name) as GameObject;
            }
            else
            {
                bundledObject = ElmeNex.Core.Utils.Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, name, null);
            }

            if (bundledObject != null)
            {
                prefab = UnityEngine.Object.Instantiate(bundledObject, heroicPrefabPlaceholder);
                RectTransform newTransform = prefab.transform as RectTransform;
                RectTransform prevTransform = bundledObject.transform as RectTransform;
                newTransform.localScale = prevTransform.localScale;
                newTransform.anchoredPosition3D = prevTransform.anchoredPosition3D;
                newTransform.sizeDelta = prevTransform.sizeDelta;
                heroicAnimator = prefab.GetComponent<Animator>();
            }
        }

        /// <summary>
        /// The animation handlers are removed only while the WindowManager singleton is still
        /// valid, so nothing is unsubscribed from an invalid instance.
        /// </summary>
        void OnDestroy()
        {
            StopCoroutine("PrintTimeSkip");
            if (ElmeNex.Core.Utils.Singleton<WindowManager>.IsInstanceValid)
            {
                ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
                ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationStart -= HandleWindowAnimationStart;
            }
        }

        #region ButtonCallbacks

        /// <summary>
        /// GoTolevel, OpenPreLevelInfoPopUp and GateOpenend all close the popup through here: it
        /// stops the countdown and asks WindowManager to close this popup when ready.
        /// </summary>
        public void BackButton()
        {
            StopCoroutine("PrintTimeSkip");
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.ClosePopup(WindowId.HeroicMemoryInfoPopup, NavigationActionPriority.ExecuteWhenReady);
        }

        /// <summary>
        /// Needs a valid DroidBayFSM; without one it logs an error and does nothing. It repeats the
        /// progress test from CheckGoals. If that test passes, the target is the first expert level
        /// for this gate; if not, it is the chapter's next level. The free state is told to move
        /// there, the camera auto-moves by that level's node distance, and the popup closes.
        /// </summary>
        public void GoTolevel()
        {
            if (!ElmeNex.Core.Utils.Singleton<DroidBayFSM>.IsInstanceValid)
            {
                Debug.LogError("YOU MUST INITIALIZE FROM DROID BAY IN ORDER TO USE THIS FEATURE");
                return;
            }

            int levelMemoryFarthestUnlocked = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.
                FarthestLevelFinished(ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name, "coreMemories");

            float nodeDistance = 0.0f;
            int heroicLevel = 0;

            if (levelMemoryFarthestUnlocked + 1 >= heroicMemoryConfiguration.levelNumber - 1)
            {
                heroicLevel = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.
                    GetFirstExpertLevel(ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name,
                    heroicMemoryConfiguration.levelNumber - 1);
            }
            else
            {
                int levelIndexInChapter;
                bool enableAdvanced;
                heroicLevel = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter
                    (ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name, out enableAdvanced, out levelIndexInChapter);
            }

            nodeDistance = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.progression.
                GetNodeDistance(ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name, heroicLevel);

            ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.freeState.MovingToNextLevel(heroicLevel);

            ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.moveCameraBehaviour.StartAutoMove(nodeDistance,
                1f);

            BackButton();
        }

        /// <summary>
        /// Subscribes the self-removing animation handlers again before closing, so each one runs
        /// once for the next animation start and end.
        /// </summary>
        public void OpenPreLevelInfoPopUp()
        {

            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationStart += HandleWindowAnimationStart;

            BackButton();
        }

        /// <summary>
        /// Removes itself on its first call; the window and animation arguments are not read.
        /// </summary>
        private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
        {
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
        }

        private void HandleWindowAnimationStart(Window window, GUIAnimationContext animation)
        {
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationStart -= HandleWindowAnimationStart;
        }

        /// <summary>
        /// Buys the gate with soft currency. On success the gate opens and the purchase button is
        /// disabled so it cannot be pressed again. The DroidBay window UI refresh runs whether or
        /// not the purchase succeeded.
        /// </summary>
        public void PurchaseVirtualItem()
        {
            if (heroicMemoryConfiguration == null)
            {
                Debug.LogError("VIRTUAL ITEM NOT INITIALIZED");
                return;
            }

            bool buySucceeded = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.paymentsManager.PurchaseSoftGate(VirtualPaymentCurrencyType.SOFT_CURRENCY,
                heroicMemoryConfiguration.chapterName,
                heroicMemoryConfiguration.levelNumber);

            if (buySucceeded)
            {
                OpenGate();

                purchaseButton.interactable = false;
            }

            if (ElmeNex.Core.Utils.Singleton<WindowManager>.IsInstanceValid)
            {
                (ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).UpdateUI();
            }
        }

        /// <summary>
        /// Charges hard currency using the price parsed back from hardCoinCostText, which
        /// PrintTimeSkip last wrote, so the charge matches the price on screen. Unparsable text
        /// logs an error and uses a fixed cost.
        /// </summary>
        public void SkipGate()
        {
            int cost = 0;

            bool succeedTry = int.TryParse(hardCoinCostText.text, out cost);

            if(!succeedTry)
            {
                Debug.LogError("cost had a wrong number");
                cost = 20;
            }

            bool buySucceeded = ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.paymentsManager.
                PurchaseSoftGate(VirtualPaymentCurrencyType.HARD_CURRENCY, 
                cost,
                heroicMemoryConfiguration.chapterName,
                heroicMemoryConfiguration.levelNumber);

            if (buySucceeded)
            {
                skipButton.interactable = false;

                OpenGate();
            }
        }

        /// <summary>
        /// Shared end of every unlock path: it hides the timer and fires the Unlock trigger. The
        /// sequence continues when AnimationEndend is called.
        /// </summary>
        void OpenGate()
        {
            timeContainer.SetActive(false);
            heroicAnimator.SetTrigger("Unlock");
        }
        

        /// <summary>
        /// Runs GateOpenend as a coroutine so it can wait secondsBeforeClosePopup first.
        /// </summary>
        public void AnimationEndend()
        {
            StartCoroutine(GateOpenend());
        }

        /// <summary>
        /// After the delay it notifies OnGateOpened listeners and moves the camera by the gate's
        /// node distance. For a gate in the current chapter it also marks the level button unlocked
        /// and active, restarts the path line animation, has MapFSM open the pre-level view for
        /// that level, and closes this popup.
        /// </summary>
        IEnumerator GateOpenend()
        {
            yield return new WaitForSeconds(secondsBeforeClosePopup);

            if (OnGateOpened != null)
                OnGateOpened(heroicMemoryConfiguration.chapterName, "coreMemories", heroicMemoryConfiguration.levelNumber - 1);

            ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.moveCameraBehaviour.StartAutoMove(ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.progression.GetNodeDistance(
                            ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.name, heroicMemoryConfiguration.levelNumber - 1), 1f);

            if (heroicMemoryConfiguration.isFromOtherChapter)
            {

            }
            else
            {
                Debug.Log("[VirtualPaymetsManager] Unlock level " + heroicMemoryConfiguration.levelNumber +
                    " of " + heroicMemoryConfiguration.chapterName);
                Maps.Bases.Abstract.AbstractLevelButton level =
                    ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.GetBaseFromLevelIndex(heroicMemoryConfiguration.levelNumber - 1);
                level.IsUnlocked = true;
                level.IsActive = true;
                ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.pathDrawer.InitLineAnimation();
                ElmeNex.Core.Utils.Singleton<ObnoNex.Maps.MapFSM>.Instance.ForceOpenPrelevelAfterPathUpdate(heroicMemoryConfiguration.levelNumber - 1);
                BackButton();
            }
        }

        #endregion
    }
}
