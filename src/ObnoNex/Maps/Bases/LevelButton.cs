/*
 * Regular level button. Every tier check loads its star data. On click it writes the chapter,
 * level number, starting node, difficulty, completion flag, farthest-level flag and level data
 * into BlackBoard, then opens the level info popup. BlackBoard is written even for a locked level,
 * but the popup and OnOpenedLevelInfo follow only when the level is unlocked.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps.Bases.Abstract;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using ObnoNex.blackBoard;
using ObnoNex.AppManager;
using System.Collections.Generic;
using Core.Json.Levels;

namespace ObnoNex.Maps.Bases
{
    public class LevelButton : AbstractLevelButton
    {

        #region VARIABLES

        #region Settings
        [Space(5)]
        [Header("Heroic Lock Settings")]
        public bool isLockedUntilHeroic = false;
        public string heroicProgression;
        #endregion

        #endregion

        #region EVENTS
        public static event Action<int> OnOpenedLevelInfo;
        #endregion

        #region PROPERTIES
        public bool isFirst { get; set; }
        #endregion
        #region MONOBEHAVIOUR METHODS

        /// <summary>
        /// isForced is ignored, so the just-won star reduction in CheckLevelData always applies
        /// when its other conditions hold.
        /// </summary>
        public override void CheckTiers(bool isForced = false)
        {
            CheckLevelData();
        }

        protected override void GotoGame()
        {
            if(!BlackBoard.isLoadingLevel)
            {
                
                int farthestLevelUnlocked = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(transform.parent.parent.name, "coreMemories");
                Singleton<BlackBoard>.Instance.chapterName = transform.parent.parent.name;
                Singleton<BlackBoard>.Instance.LevelNumber = levelNumber;
                Singleton<BlackBoard>.Instance.LevelNumberToStart = Singleton<MapFSM>.Instance.pathDrawer.nodeNumberToStart;
                Singleton<BlackBoard>.Instance.Difficulty = (BlackBoard.DifficultEnum)levelDifficulty;
                Singleton<BlackBoard>.Instance.wasAlreadyCompleted = wasAlreadyCompleted;
                // True when levelNumber - 2 equals the farthest finished index; for example, level
                // 6 when that index is 4.
                Singleton<BlackBoard>.Instance.isFarthestLevel = levelNumber - 2 == farthestLevelUnlocked;
                Singleton<BlackBoard>.Instance.Level = LevelDataController.GetCoreMemory(Singleton<DordaTo>.Instance.gameLevels, transform.parent.parent.name, levelNumber - 1);
                OpenLevelInfo();

            }
        }

        private void OpenLevelInfo()
        {
            if (!isUnlocked) { return; }

            // The popup receives an empty string, the level number and a difficulty of 0 or 1.
            var param = new WindowViewConfiguration(new List<object>() { string.Empty, levelNumber, levelDifficulty });
            Singleton<WindowManager>.Instance.NavigateTo(windowIdPopup, param);

            if(OnOpenedLevelInfo != null)
            {
                OnOpenedLevelInfo(this.levelNumber);
            }
        }

        /// <summary>
        /// Uses DirectActivate when saved progress has at least one star; a missing entry or zero
        /// stars uses Activate.
        /// </summary>
        protected override void Activate()
        {
            var progress = Singleton<DordaTo>.Instance.memoryCard.progression.GetLevelInfo(transform.parent.parent.name, "coreMemories", levelNumber - 1);
            
            if (progress != null && progress.stars > 0)
            {
                abtractLevelButtonRenderer.DirectActivate();
            }
            else
            {
                abtractLevelButtonRenderer.Activate();
            }
        }

        #endregion
    }
}
