/*
 * Drives the level info popup for the level stored on the BlackBoard. Configure reads the chapter,
 * level number, offset and difficulty, and asks the missions manager for active collect-tile
 * missions on that level. It chooses the mission panel if any exist, otherwise the normal panel.
 * The chosen panel then gets the level label, the goals and two reward tiers whose states follow
 * the saved star count, plus a mission summary when missions exist. PlayLevel checks progression
 * before loading the game scene, and BackButton leaves the popup and plays the reward icons' exit
 * animations.
 */
using ElmeNex.Core.Utils;
using SaveGame.Slots;
using Core.Json.Levels;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Planet;
using ObnoNex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using ObnoNex.Missions.Data;

namespace ObnoNex.UI.Windows 
{
    public class LevelInfoPopUpWindowView : PopupWindowView 
    {
        public const string NORMAL_PANEL_ID = "NORMAL_LEVEL_INFO";
        public const string MISSION_PANEL_ID = "MISSION_LEVEL_INFO";
        
        /// <summary>
        /// Raised with the BlackBoard level number, without the levelNumberToStart offset, once a
        /// level load has been started.
        /// </summary>
        public static event Action<int> OnPlayLevel;

        /// <summary>
        /// Scene loaded by PlayLevel in portrait orientation.
        /// </summary>
        public string sceneToLoad = "3_Game";

        [Header  ("References")]
        public LevelInfoPanelReferences[] levelInfoPanels;

        [Header("Mission References")]
        public Image missionImage;
        public TextMeshProUGUI missionExperience;
        public Image missionTileImage;
        public Image missionPercentageImage;
        public Text missionPercentageLabel;
        
        [Header ("Level Info")]
        public string chapterName;
        public string progressionKey;
        public int levelNumber;
        /// <summary>
        /// Added to levelNumber only for the displayed label; the progression lookup, the missions
        /// query and OnPlayLevel use levelNumber alone.
        /// </summary>
        private int levelNumberToStart;
        public int levelDifficulty;
        
        [Header ("Animators")]
        public Animator expertPulsationAnimator;
        

        protected void CenterRectWithOffset(RectTransform rect)
        {
            // Moves the rect 25 units left and keeps y and z, so an x of 10 becomes -15.
            Vector3 offset = new Vector3(-25f,0,0);

            rect.anchoredPosition3D = new Vector3(
                rect.anchoredPosition3D.x,
                rect.anchoredPosition3D.y,
                rect.anchoredPosition3D.z) + offset;
        }

        protected void ShowGoals()
        {
            // Does nothing when no panel was chosen or the panel has no goals wrapper.
            if (appliedLevelInfoPanel != null && appliedLevelInfoPanel.goalsWrapper != null)
            {
                appliedLevelInfoPanel.goalsWrapper.ShowGoals(0);
            }
        }

        /// <summary>
        /// Panel chosen by ConfigurePanel. It is null when the needed id is missing from
        /// levelInfoPanels, which makes ShowLevelinfo and BackButton return early.
        /// </summary>
        private LevelInfoPanelReferences appliedLevelInfoPanel;
        private bool hasMission = false;
        private List<CharacterLevelCollectTileMissionData> missionsDatas;
        
        public void Configure (object _key, object _levelIndex, object _levelDif) 
        {
            // Every value comes from the BlackBoard singleton, and progressionKey is fixed to
            // coreMemories.
            chapterName = Singleton<BlackBoard>.Instance.chapterName;
            progressionKey = "coreMemories";
            levelNumber = Singleton<BlackBoard>.Instance.LevelNumber;
            levelNumberToStart = Singleton<BlackBoard>.Instance.LevelNumberToStart;
            levelDifficulty = (int)Singleton<BlackBoard>.Instance.Difficulty;

            missionsDatas = Singleton<DordaTo>.Instance.missionsManager.GetCurrentActiveCollectTileMissionDatasForLevel(
                chapterName,
                levelNumber,
                true);

            // A null or empty list from the missions manager counts as no mission.
            hasMission = missionsDatas != null && missionsDatas.Count > 0;
            
            // ConfigurePanel must run first, since ShowLevelinfo writes into the panel it selects.
            ConfigurePanel();
            
            
            if (!hasMission)
            {
                ShowLevelinfo();
            }
            else
            {
                // Missions add their summary on top of the normal level info, which is shown in
                // both cases.
                ShowLevelinfo();
                ShowMissionsInfo();
            }

        }

        private void ConfigurePanel()
        {
            var normalPanel = GetLevelInfoPanelReferences(NORMAL_PANEL_ID);
            var missionsPanel = GetLevelInfoPanelReferences(MISSION_PANEL_ID);

            // Exactly one of the two panels is activated; a missing panel or panel object is
            // skipped without error.
            if (hasMission)
            {
                if (normalPanel != null && normalPanel.panelGO != null)
                {
                    normalPanel.panelGO.SetActive(false);
                }
                if (missionsPanel != null && missionsPanel.panelGO != null)
                {
                    missionsPanel.panelGO.SetActive(true);
                }

                appliedLevelInfoPanel = missionsPanel;
            }
            else
            {
                if (normalPanel != null && normalPanel.panelGO != null)
                {
                    normalPanel.panelGO.SetActive(true);
                }
                if (missionsPanel != null && missionsPanel.panelGO != null)
                {
                    missionsPanel.panelGO.SetActive(false);
                }

                appliedLevelInfoPanel = normalPanel;
            }
        }

        private LevelInfoPanelReferences GetLevelInfoPanelReferences(string panelId)
        {
            // Returns the first entry whose id matches. Null entries and entries with empty ids
            // are skipped, and no match gives null.
            if (string.IsNullOrEmpty(panelId) || levelInfoPanels == null)
            {
                return null;
            }

            for (int i = 0; i < levelInfoPanels.Length; i++)
            {
                var cRef = levelInfoPanels[i];
                if (cRef == null || string.IsNullOrEmpty(cRef.id))
                {
                    continue;
                }

                if (cRef.id == panelId)
                {
                    return cRef;
                }
            }

            return null;
        }
        
        private void ShowLevelinfo()
        {
            if (appliedLevelInfoPanel == null)
            {
                return;
            }
            
            // Only one of the two labels is written and the other is hidden. With levelNumber 4
            // and levelNumberToStart 10, the level format receives 14.
            if (Singleton<DordaTo>.Instance.localization.IsRomanic) {
                appliedLevelInfoPanel.levelLabel.text = string.Format(Singleton<DordaTo>.Instance.localization.Get ("level"), (levelNumber + levelNumberToStart).ToString ());
                appliedLevelInfoPanel.levelLabelNonRomanic.gameObject.SetActive (false);
            } else {
                appliedLevelInfoPanel.levelLabelNonRomanic.text = string.Format(Singleton<DordaTo>.Instance.localization.Get ("level"), (levelNumber + levelNumberToStart).ToString ());
                appliedLevelInfoPanel.levelLabel.gameObject.SetActive(false);
            }

            Level levelData = Singleton<BlackBoard>.Instance.Level;
            // Progression slots are zero-based, hence levelNumber - 1; no saved slot leaves stars
            // at 0.
            LevelSlot levelSlot = Singleton<DordaTo>.Instance.memoryCard.progression.GetLevelInfo(chapterName,progressionKey, levelNumber - 1);

            int stars = 0;
            
            if (levelSlot != null) 
            {
                stars = levelSlot.stars;
                
                // One star is the only count that checks for the expert pulsation.
                if (stars == 1) 
                {
                    CheckForExpertPulsating ();
                }
            }
            
            ShowGoals();
            
            List<Reward> tier = null;
            List<Reward> finalTier = null; 
            
            // Each container i gets a state from the star count: i below stars is Done, i equal to
            // stars is Unlocked, and i above is Locked. With 1 star, container 0 is Done and
            // container 1 Unlocked; with 0 stars, 0 is Unlocked and 1 Locked.
            for (int i = 0; i < appliedLevelInfoPanel.rewardContainers.Length; i++) 
            {
                LevelInfoRewardContainer.TierState tierState = LevelInfoRewardContainer.TierState.Locked;
                
                if (stars > i) 
                {
                    tierState = LevelInfoRewardContainer.TierState.Done;
                }
                else if (stars == i) 
                {
                    tierState = LevelInfoRewardContainer.TierState.Unlocked;
                }
                else if (stars < i) 
                {
                    tierState = LevelInfoRewardContainer.TierState.Locked;
                }
                
                // Container 0 takes tier1 and container 1 takes tier2; any later container reuses
                // tier2.
                switch (i) 
                {
                    case 0:
                        tier = levelData.tier1;
                        break;

                    case 1:
                        tier = levelData.tier2;
                        break;
                }

                // Rewards with quantity 0 or less are dropped, so a tier can reach its container
                // with one reward or none.
                finalTier = new List<Reward>();
                foreach (Reward reward in tier) 
                {
                    if (reward.quantity > 0) 
                    {
                        finalTier.Add(reward);
                    }
                }
                
                appliedLevelInfoPanel.rewardContainers[i].Configure(tierState, finalTier);
            }
        }

        private void CheckForExpertPulsating () 
        {
            bool isHero = false;
            int nextLevelNumber = 0;
            // The chapter for this query is the name of the map's path drawer object, not
            // chapterName.
            Singleton<DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(Singleton<MapFSM>.Instance.pathDrawer.name, out isHero, out nextLevelNumber );

            // The expert animator pulses only when the next level is a hero level.
            if (isHero) 
            {
                expertPulsationAnimator.SetTrigger ( "Pulsation" );
            }
        }

        private void ShowMissionsInfo()
        {
            // Only the first mission and its first tile type are shown; each guard returns before
            // any UI is changed.
            if (missionsDatas == null || missionsDatas.Count == 0)
            {
                return;
            }

            var firstInList = missionsDatas[0];
            if (firstInList == null)
            {
                return;
            }

            var percentageCompleted = firstInList.percentageCompleted;
            var toGet = firstInList.tileTypesToCollect;
            if (toGet == null || toGet.Count == 0)
            {
                return;
            }

            var firstToGet = toGet[0];
            int amountOfTilesToGet = firstToGet.count;

            // No collected entries yet counts as 0, so the label reads 0/10 when 10 tiles are
            // needed.
            int amountOfTilesGotten = 0;
            var got = firstInList.tileTypesCollected;
            if (got != null && got.Count > 0)
            {
                var firstGot = got[0];
                amountOfTilesGotten = firstGot.count;
            }

            var portraitIcon = firstInList.icon;
            // Portrait sprites come from the DroidBayFSM singleton, so this step needs that
            // instance.
            var spriteForDisplay = LoadSpriteFromPortraitAtlas(portraitIcon);
            var levelNumber = firstInList.characterLevel;

            if (missionImage != null)
            {
                missionImage.sprite = spriteForDisplay;
            }

            if (missionExperience != null)
            {
                missionExperience.text = "+" + firstInList.rewardXP;
            }

            if (missionTileImage != null)
            {
                missionTileImage.sprite =
                    Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(firstToGet.icon + ".png");
            }

            if (missionPercentageImage != null)
            {
                // percentageCompleted is written to the fill amount unchanged.
                missionPercentageImage.fillAmount = percentageCompleted;
            }

            if (missionPercentageLabel != null)
            {
                missionPercentageLabel.text = amountOfTilesGotten + "/" + amountOfTilesToGet;
            }
        }
        
        private void LoadLevel() 
        {
            // The BlackBoard flag blocks a second load while one is in progress; it is set from
            // LoadScene's return value.
            if (!BlackBoard.isLoadingLevel) 
            {
                // When no valid DroidBayFSM instance exists, the active scene is stored as the
                // current map and the game is saved.
                if (!Singleton<DroidBayFSM>.IsInstanceValid) {
                    Singleton<DordaTo>.Instance.memoryCard.user.SetCurrentMap(SceneManager.GetActiveScene().name);
                    Singleton<DordaTo>.Instance.SaveGame();
                }

                // Loading, navigating back and raising OnPlayLevel all happen inside the delegate
                // handed to ExecuteIfHasLives.
                Singleton<RenneZoUtils>.Instance.ExecuteIfHasLives(delegate
                {
                    BlackBoard.isLoadingLevel = ObnoNex.Menu.Loading.LoadingScreen.Instance.LoadScene(sceneToLoad, ScreenOrientation.Portrait);
                    Singleton<WindowManager>.Instance.Back(true);

                    if (OnPlayLevel != null) OnPlayLevel(levelNumber);
                });
            }
        }

        private Sprite LoadSpriteFromPortraitAtlas(string spriteName)
        {
            return Singleton<DroidBayFSM>.Instance.portraitAtlas.GetPortraitSpriteFromAtlas(spriteName);
        }
        
        /// <summary>
        /// Ignored until Configure has chosen a panel. After navigating back, the first state of
        /// each reward container gets its Exit trigger.
        /// </summary>
        public void BackButton() {
            if (appliedLevelInfoPanel == null)
            {
                return;
            }
            
            Singleton<BlackBoard>.Instance.isFarthestLevel = false;
            Singleton<WindowManager>.Instance.Back();

            foreach (LevelInfoRewardContainer reward in appliedLevelInfoPanel.rewardContainers) 
            {
                if (reward != null) 
                {
                    if (reward.states != null) 
                    {
                        reward.states[0].Exit();
                    }
                }
            }
        }
        
        public void PlayLevel() 
        {
            // Loads only when progression exists for the chapter and the level is at most two past
            // the farthest finished one. With farthest finished 4, levelNumber up to 6 passes,
            // since 6 - 1 <= 1 + 4.
            if (Singleton<DordaTo>.Instance.memoryCard.progression.ExistProgression(chapterName, progressionKey)) 
            {
                if (levelNumber-1 <= (1 + Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(chapterName, progressionKey))) 
                {
                    LoadLevel();
                }
            }
        }
    }
}
