/*
 * Level button for a heroic level that stays dormant until it is opened: while isOpened is false,
 * Update does nothing. Buying the level opens it, marks it unlocked without animation, starts the
 * path line animation, activates it and moves the camera toward the node. Clicking an unlocked
 * heroic level fills BlackBoard and opens the level info popup. Clicking a locked one opens the
 * memory key request popup with the soft gate cost.
 */
using System;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;
using UnityEngine.EventSystems;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using ObnoNex.blackBoard;
using ObnoNex.AppManager;
using Core.Json.Levels;

namespace ObnoNex.Maps.Bases
{
    public class HeroicLevelButton : AbstractLevelButton
    {

        #region VARIABLES

        #region Settings
        [Header("Settings")]
        public int keysToUnlock = 0;
        public bool isOpened = false;
        public int heroicNumber = 0;
        public bool canBuyWithHardCoins = false;

        /// <summary>
        /// Setting 0 hides the lock bar, which assumes the renderer is a PinGateButtonRenderer.
        /// </summary>
        public int KeysToUnlock
        {
            get
            {
                return keysToUnlock;
            }

            set
            {
                if(value == 0)
                {
                    (abtractLevelButtonRenderer as PinGateButtonRenderer).barNumLock.SetActive(false);
                }
                keysToUnlock = value;
            }
        }
        #endregion

        #endregion

        #region EVENTS
        public static event Action<int> OnOpenedLevelInfo;
        public static event Action<int> OnOpenedMemoryKeyRequest;
        #endregion

        #region MONOBEHAVIOUR METHODS
        /// <summary>
        /// Distance scaling runs only once the level has been opened.
        /// </summary>
        protected override void Update()
        {
            if (!isOpened) { return; }
            base.Update();

        }
        public void BuyHeroicLevel()
        {
            isOpened = true;
            ActivateHeroic();
        }

        public void ActivateHeroic(){
            setUnlockedWithoutAnimation();
            Singleton<MapFSM>.Instance.pathDrawer.InitLineAnimation();
            IsActive = true;
            // The camera's target is the configured node distance for index levelNumber - 1 on the
            // path named after pathDrawer.
            Singleton<MapFSM>.Instance.moveCameraBehaviour.StartAutoMove(Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(Singleton<MapFSM>.Instance.pathDrawer.name, levelNumber - 1),1);
        }

        /// <summary>
        /// Only an unlocked button hides the lock bar and loads its star data; isForced is not
        /// passed on.
        /// </summary>
        public override void CheckTiers(bool isForced = false)
        {
            if (isUnlocked)
            {
                (abtractLevelButtonRenderer as PinGateButtonRenderer).barNumLock.SetActive(false);
                CheckLevelData();
            }
        }

        protected override void GotoGame()
        {
            if(!BlackBoard.isLoadingLevel)
            {
                // Chapter and level data are written to BlackBoard even when the level is locked.
                int farthestLevelUnlocked = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(transform.parent.parent.name, "coreMemories");
                Singleton<BlackBoard>.Instance.chapterName = transform.parent.parent.name;
                Singleton<BlackBoard>.Instance.Level = LevelDataController.GetCoreMemory(Singleton<DordaTo>.Instance.gameLevels, transform.parent.parent.name, levelNumber - 1);
                if (isUnlocked)
                {
                    Singleton<BlackBoard>.Instance.LevelNumber = levelNumber;
                    Singleton<BlackBoard>.Instance.LevelNumberToStart = Singleton<MapFSM>.Instance.pathDrawer.nodeNumberToStart;
                    Singleton<BlackBoard>.Instance.Difficulty = (BlackBoard.DifficultEnum)levelDifficulty;
                    // True when the level is two past the farthest finished index; for example, a
                    // farthest value of 4 and level 6.
                    Singleton<BlackBoard>.Instance.isFarthestLevel = levelNumber - 2 == farthestLevelUnlocked;
                    Singleton<BlackBoard>.Instance.wasAlreadyCompleted = wasAlreadyCompleted;
                    OpenLevelInfo();
                }
                else
                {
                    OpenMemoryKeyRequest(false);
                }
            }
        }

        private void OpenLevelInfo()
        {
            if (!isUnlocked) { return; }
            // The popup receives three zeros, unlike LevelButton, which passes the level number
            // and difficulty.
            var param = new WindowViewConfiguration(new List<object>() { 0, 0, 0 });
            Singleton<WindowManager>.Instance.NavigateTo(windowIdPopup, param);

            if(OnOpenedLevelInfo != null)
            {
                OnOpenedLevelInfo(this.levelNumber);
            }
        }

        public void OpenMemoryKeyRequest(bool disableClosing = false)
        {
            List<System.Object> param = new List<System.Object>();
            HeroicMemoryConfiguration config = new HeroicMemoryConfiguration();
            config.chapterName = transform.parent.parent.name;
            config.progressionName = "coreMemories";
            // The cost comes from the payments manager, not from the keysToUnlock field.
            config.keysToUnlock = Singleton<DordaTo>.Instance.paymentsManager.GetSoftGateCost(Singleton<MapFSM>.Instance.pathDrawer.name, this.levelNumber);
            // Parses the name directly; unlike levelNumber, an empty name throws here instead of
            // giving -1.
            config.levelNumber = int.Parse(name);
            config.disableClosing = disableClosing;
            config.canBuyWithHardCoins = canBuyWithHardCoins;
            param.Add(config);
            var param2 = new WindowViewConfiguration(param);
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.HeroicMemoryInfoPopup, param2);
            if (OnOpenedMemoryKeyRequest != null)
            {
                OnOpenedMemoryKeyRequest(this.levelNumber);
            }
        }

        /// <summary>
        /// Uses DirectActivate when the farthest finished index is at least levelNumber - 1 (for
        /// example, 5 for level 6); otherwise it uses Activate.
        /// </summary>
        protected override void Activate()
        {
            int farthestLevelUnlocked = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(transform.parent.parent.name, "coreMemories");
            if (farthestLevelUnlocked >= levelNumber - 1)
            {
                abtractLevelButtonRenderer.DirectActivate();
            }
            else
            {
                abtractLevelButtonRenderer.Activate();
            }
        }

        #endregion

        #region PUBLIC
        /// <summary>
        /// Does the same as the inherited Enable.
        /// </summary>
        public void EnableCollider()
        {
            abtractLevelButtonRenderer.Enable();
        }
        #endregion
    }
}
