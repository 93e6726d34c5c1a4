/*
 * Drives the soft-lose panel, where extra moves are bought as a virtual product and quitting can
 * lead either to the regular lose popup or to a mission lose popup. GetMoreMoves takes the payment
 * id from the current popup's VirtualPurchaseWindowConfigurator and starts a purchase. The
 * purchase completes through the static OnVirtualProductPurchased event, which
 * HandleOnVirtualProductPurchased matches against the stored virtualPaymentId before finishing the
 * lose-condition action. Exit chooses between doLose and doLoseMission from the level's
 * collect-tile mission state, and WindowHidden navigates on that choice. Static subscriptions are
 * added in Initialize and removed in OnDestroy.
 */
using UnityEngine.UI;
using ElmeNex.Core;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using ObnoNex.AppManager;
using ObnoNex.HealthSystem;
using UnityEngine;
using System;
using ObnoNex.Missions.Data;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using TMPro;

namespace ObnoNex.UI.Windows
{
	public class SoftLosePanelWindowLogic : GamePanelWindowLogic
	{
        [Header("References")]

        [SerializeField]
        protected string                powerUpKey;                     //  Powerup unlocked with the "more moves" button.
        [SerializeField]
        protected Button                moreMovesButton;

        [SerializeField]
        protected Text                  coinCounter;

        [SerializeField]
        private Text                    timeCounter;
        [SerializeField]
        private Text                    unlimitedTimeCounter;
        [SerializeField]
        private TextMeshProUGUI         liveCounter;

        [Header("Containers")]
        [SerializeField]
        private RectTransform           quitTextTransform;
        [SerializeField]
        private RectTransform           quitTextTransformNonRomanic;
        [SerializeField]
        private GameObject              batteryIcon;
        [SerializeField]
        private GameObject              lifeContainer;
        [SerializeField]
        private GameObject              unlimitedLifeContainer;

        [SerializeField]
        protected RemainGoalUIConfigurator remainGoalUIConfigurator;

        /// <summary>
        /// Each call to Exit sets exactly one of these two flags; WindowHidden checks them
        /// separately, and nothing here clears them.
        /// </summary>
        private bool                    doLose      = false;
        private bool                    doLoseMission = false;
        /// <summary>
        /// Id of the purchase started by GetMoreMoves; the purchase handler ignores events carrying
        /// any other id.
        /// </summary>
        private string                  virtualPaymentId;
        private int                     maxLives;
        private bool                    isUnlimitedTime;

        /// <summary>
        /// Static, so they are shared by all instances; OnSoftLoseGame fires on every pre-show, and
        /// OnLoseGame fires only on the regular lose path, not the mission path.
        /// </summary>
        public static event Action OnSoftLoseGame;
        public static event Action OnLoseGame;

        public void Initialize()
        {
            UpdateCoinCounter();

            // Listeners for updating the life counter

            HealthController.OnTimerReachedZero -= UpdateLifeCounter;
            HealthController.OnTimerReachedZero += UpdateLifeCounter;
            // Refreshes once immediately so the counter is correct before any timer event.
            UpdateLifeCounter();

            // Infinite lives hide the finite-life container and battery icon and move both quit
            // label variants to x = 0. The else branch only swaps the containers.
            if (Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
            {
                lifeContainer.SetActive(false);
                unlimitedLifeContainer.SetActive(true);
                batteryIcon.SetActive(false);

                Vector3 pos = quitTextTransform.anchoredPosition3D;
                quitTextTransform.anchoredPosition3D = new Vector3(0, pos.y, pos.z);

                pos = quitTextTransformNonRomanic.anchoredPosition3D;
                quitTextTransformNonRomanic.anchoredPosition3D = new Vector3(0, pos.y, pos.z);
            }
            else
            {
                lifeContainer.SetActive(true);
                unlimitedLifeContainer.SetActive(false);
            }

            remainGoalUIConfigurator.InitComponent();

            // Subscribes on every Initialize. The handler removes itself after a matching
            // purchase, and OnDestroy removes it as well.
            PaymentsManager.OnVirtualProductPurchased += HandleOnVirtualProductPurchased;

            OnSoftLoseGame?.Invoke();
        }

        #region MONOBEHAVIOUR METHODS
        void OnDestroy()
        {
            PaymentsManager.OnVirtualProductPurchased -= HandleOnVirtualProductPurchased;

            HealthController.OnTimerReachedZero -= UpdateLifeCounter;
        }

        private void Update()
        {
            if (Singleton<DordaTo>.IsInstanceValid)
            {
                if (Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
                {
                    unlimitedTimeCounter.text = Singleton<DordaTo>.Instance.healthController.HealthTimeToString(out isUnlimitedTime);
                }
                else
                {
                    // Full-lives text appears when lives left plus one, clamped to MaxLives,
                    // equals MaxLives. For example, with MaxLives 5, 4 left gives 5 and shows
                    // "full_lives", while 1 left gives 2 and shows the timer.
                    if (Mathf.Clamp(Singleton<DordaTo>.Instance.healthController.GetLivesLeft() + 1, 0, Singleton<DordaTo>.Instance.configuration.settings.MaxLives) == Singleton<DordaTo>.Instance.configuration.settings.MaxLives)
                    {
                        timeCounter.text = Singleton<DordaTo>.Instance.localization.Get("full_lives");
                    }
                    else
                    {
                        timeCounter.text = Singleton<DordaTo>.Instance.healthController.HealthTimeToString(out isUnlimitedTime);
                    }
                }
            }
        }

        #endregion

        public void UpdateCoinCounter()
        {
            coinCounter.text = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(Singleton<DordaTo>.Instance.currencyController.HardCoins);
        }
        /// <summary>
        /// Requires a current popup whose configurator is a VirtualPurchaseWindowConfigurator. It
        /// returns silently when there is no popup or no configurator, and logs an error when the
        /// store info is null. The moves are not granted here; they wait for the purchase event.
        /// </summary>
        public void GetMoreMoves()
        {
            if (Singleton<WindowManager>.Instance.CurrentPopup == null)
            {
                return;
            }

            if (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator == null)
            {
                return;
            }
            VirtualStorePopUpItemInfo itemInfo = (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as ObnoNex.UI.PopUps.VirtualPurchaseWindowConfigurator).CurrentVirtualStoreInfo;

            if (itemInfo == null)
            {
                Debug.LogError("itemInfo == null");
                return;
            }

            // Stored before purchasing so that HandleOnVirtualProductPurchased can recognise the
            // resulting event.
            virtualPaymentId = itemInfo.virtualPaymentId;

            Singleton<DordaTo>.Instance.paymentsManager.PurchaseVirtualProduct(virtualPaymentId,false);
        }
        
        /// <summary>
        /// Proceeds only when base.Retry leaves pendingRetry set; it then finishes the
        /// lose-condition action with false and closes the window.
        /// </summary>
        public override void Retry()
        {
            base.Retry();

            if (pendingRetry == false)
            {
                return;
            }

            Singleton<SWGame>.Instance.Logic.FinishOneActionLoseConditionReached(false);

            // Close
            Singleton<WindowManager>.Instance.Back(force: true, navigationActionPriority: NavigationActionPriority.ExecuteIfReady);
        }
        /// <summary>
        /// Closes the window, then picks the lose destination. If the current chapter and level
        /// have active collect-tile missions and at least one collected tile is not yet saved, the
        /// mission path is taken; otherwise the regular path is used.
        /// </summary>
        public override void Exit()
        {
            Singleton<WindowManager>.Instance.Back(force: true, navigationActionPriority: NavigationActionPriority.ExecuteIfReady);

            string chapter = Singleton<BlackBoard>.Instance.chapterName;
            int chapterLevel = Singleton<BlackBoard>.Instance.LevelNumber;

            List<CharacterLevelCollectTileMissionData> fiterdCollectTileMissionDatas = Singleton<DordaTo>.Instance.missionsManager.GetCurrentActiveCollectTileMissionDatasForLevel(chapter, chapterLevel, true);

            int num = Singleton<DordaTo>.Instance.missionsManager.GetCurrentCollectedTilesNotSaved();

            // For example, two active missions with 3 unsaved tiles sets doLoseMission, while two
            // missions with 0 unsaved tiles, or a null list, sets doLose.
            bool flag = fiterdCollectTileMissionDatas != null && fiterdCollectTileMissionDatas.Count > 0 && num > 0;

            if (flag)
            {
                doLoseMission = true;
            }
            else
            {
                doLose = true;
            }

        }

        #region WINDOW CALLBACKS
        protected override void WindowPreShow(Window window, bool forward)
        {   
            Initialize();

            base.WindowPreShow(window, forward);
        }
        protected override void WindowOnForeground(Window window)
        {
            UpdateCoinCounter();

            base.WindowOnForeground(window);
        }
		protected override void WindowHidden(Window window)
		{
            // Both flags are checked independently. The regular path passes the level with
            // Lose_OutOfMoves and raises OnLoseGame.
            if (doLose)
            {
                List<object> windowContext = new List<object>();
                windowContext.Add(Singleton<BlackBoard>.Instance.Level);
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.LosePopup, new WindowViewConfiguration(WindowContext.Lose_OutOfMoves, windowContext), NavigationActionPriority.ExecuteIfReady);

                OnLoseGame?.Invoke();
            }
            if (doLoseMission)
            {
                // The mission lose popup is opened with no configuration and no level context.
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.LoseMissionExpertPopup, null, NavigationActionPriority.ExecuteIfReady);
            }
                base.WindowHidden(window);
		}
        #endregion

        #region PRIVATE_METHODS
        /// <summary>
        /// Shows lives left plus one, clamped to [0, MaxLives]; for example, 0 left with MaxLives 5
        /// shows "1".
        /// </summary>
        private void UpdateLifeCounter()
        {
            if (Singleton<DordaTo>.IsInstanceValid)
            {
                liveCounter.text = Mathf.Clamp(Singleton<DordaTo>.Instance.healthController.GetLivesLeft() + 1, 0, Singleton<DordaTo>.Instance.configuration.settings.MaxLives).ToString();
            }
        }
        /// <summary>
        /// Only the purchase started by GetMoreMoves triggers the grant. Other ids leave the
        /// subscription in place, while a match unsubscribes, disables the button, finishes the
        /// lose-condition action with true and registers DelayedShowSoftLosePanel. The window is
        /// not closed here.
        /// </summary>
        private void HandleOnVirtualProductPurchased(string virtualPaymentId, int cost)
        {
            if (this.virtualPaymentId == virtualPaymentId)
            { 
                // Listeners

                PaymentsManager.OnVirtualProductPurchased -= HandleOnVirtualProductPurchased;

                // Close
                moreMovesButton.interactable = false;
                Singleton<SWGame>.Instance.Logic.FinishOneActionLoseConditionReached(true);
                Singleton<SWGame>.Instance.Logic.AddActionLoseConditionReached(Singleton<SWGame>.Instance.UI.DelayedShowSoftLosePanel);
            }
        }
        #endregion
    }

}
