/*
 * Fills the character detail popup from its parameters: parameter 0 is the AlbumCharacterData and
 * parameter 1 is the coin sprite. ConfigureUI starts the 3D character load on the current popup's
 * CharacterDetailPopupWindowLogic. It also sets the XP bar, the name and level texts and the level
 * labels, picking the text components by script type. ConfigureRewards then asks the same window
 * logic for rewards per level and builds one row per level, plus one extra row for the next level
 * to unlock. Both steps need the current popup's logic to be a CharacterDetailPopupWindowLogic.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Album;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class CharacterDetailWindowConfigurator : WindowViewConfigurator
    {
        /// <summary>
        /// Each label has a TextMeshPro version and a legacy Text version. Only the one matching
        /// the localization's IsRomanic flag is filled, and the other is hidden.
        /// </summary>
        [Header("References")]
        public TextMeshProUGUI characterNameText;
        public Text characterNameTextNonRomanic;
        public Text characterCoinsCounter;
        public TextMeshProUGUI currentLevelText;
        public Text currentLevelTextNonRomanic;
        [Space(5)]
        public Image levelProgress;
        public Image coin;
        [Space(5)]
        public TextMeshProUGUI[] levelsText;
        public Text[] levelsTextNonRomanic;


        [Header("Containers")]
        public Transform[] rewardContainers;
        public GameObject[] rewardsBackground;

        [Space(5)]
        public Transform rewardProgressBarContainer;

        private AlbumCharacterData characterData;

        private const string BUNDLE_PREFIX = "characters/";
        private const string PREFAB_POSTFIX = "-CharacterPopUpDetail";
        private const string HEADER_TEXT_PREFIX = "album_character_card_header_";


        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            // No null or count checks here: the configuration must hold both parameters in this
            // order.
            characterData = conf.parameters[0] as AlbumCharacterData;
            coin.sprite = conf.parameters[1] as Sprite;
            ConfigureUI();
            ConfigureRewards();
        }

        private void ConfigureUI()
        {
            // For a character named "Hero" this gives the bundle "characters/hero" and the prefab
            // "Hero-CharacterPopUpDetail".
            string bundle = BUNDLE_PREFIX + characterData.name.ToLower();
            string prefab = characterData.name + PREFAB_POSTFIX;

            (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as CharacterDetailPopupWindowLogic).InstantiateCharacter(bundle, prefab);
            // For example, 30 of 120 XP fills a quarter of the bar, and the counter reads
            // "30/120".
            levelProgress.fillAmount = (float)characterData.currentXP / (float)characterData.totalXP;
            characterCoinsCounter.text = string.Format("{0}/{1}", characterData.currentXP, characterData.totalXP);

            string text = string.Format(Singleton<DordaTo>.Instance.localization.Get("level"), characterData.level);

            string name = Singleton<DordaTo>.Instance.localization.Get(HEADER_TEXT_PREFIX + characterData.name.ToLower());

            if (Singleton<DordaTo>.Instance.localization.IsRomanic)
            {
                currentLevelText.text = text;
                characterNameText.text= name;
                currentLevelTextNonRomanic.gameObject.SetActive(false);
                characterNameTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                currentLevelTextNonRomanic.text = text;
                characterNameTextNonRomanic.text = name;
                currentLevelText.gameObject.SetActive(false);
                characterNameText.gameObject.SetActive(false);
            }


            string loc = string.Empty;

            // Labels are numbered from level 2, since label i shows level i+2, and the last label
            // shows the max-level text instead. With four labels this gives level 2, level 3,
            // level 4 and max.
            for (int i = 0; i < levelsText.Length; i++)
            {
                if (i == levelsText.Length -1)
                {
                    loc = Singleton<DordaTo>.Instance.localization.Get("character_maxlevel");
                }
                else
                {
                    loc = string.Format(Singleton<DordaTo>.Instance.localization.Get("level"), i + 2);
                }

                
                if (Singleton<DordaTo>.Instance.localization.IsRomanic)
                {
                    levelsText[i].text = loc;
                    levelsTextNonRomanic[i].gameObject.SetActive(false);
                }
                else
                {
                    levelsTextNonRomanic[i].text = loc;
                    levelsText[i].gameObject.SetActive(false);
                }
                
            }
        }

        private void ConfigureRewards()
        {
            // Rewards are looked up by nameToShow and chapter, while the bundle and texts above
            // use name.
            List<List<Reward>> rewards = (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as CharacterDetailPopupWindowLogic).GetRewardsPerLevel(characterData.nameToShow, characterData.chapter);
            int rewardsCount = rewards.Count;

            // A size mismatch is only logged, and the loop below still runs over every reward
            // list.
            if(rewardsCount != rewardContainers.Length)
            {
                Debug.LogError("Las Rewards y sus containers no coinciden en tamaño");
            }

            bool wasOpened = false;
            bool isNext = false;

            for (int i = 0; i < rewardsCount; i++)
            {
                // Level i+1 counts as opened once the character's level exceeds it. At level 3,
                // indices 0 and 1 are opened, and index 2 is the first closed one.
                wasOpened = characterData.level > i+1;

                // isNext lets only the first closed level also be placed in the progress bar
                // container, so at level 3 index 2 gets a second row there.
                if(wasOpened == false && isNext == false)
                {
                    isNext = true;
                    (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as CharacterDetailPopupWindowLogic).ConfigureReward(rewards[i], wasOpened, rewardProgressBarContainer);
                }

                rewardsBackground[i].SetActive(wasOpened);
                (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as CharacterDetailPopupWindowLogic).ConfigureReward(rewards[i], wasOpened, rewardContainers[i]);
            }
        }
    }
}
