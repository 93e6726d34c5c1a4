/*
 * Drives the soft-lose window, where the player can spend an ExtraMoves consumable to keep
 * playing, retry, or quit. WindowPreShow calls Initialize, which refreshes the coin and life
 * counters, picks the limited or unlimited life layout and raises OnSoftLoseGame; Update then
 * refreshes the life timer text every frame. GetMoreMoves, Retry and Exit each close the window
 * with a forced Back. Exit only records the loss in doLose, and WindowHidden later opens the lose
 * popup. The life-timer subscription is on a static event and is removed in OnDestroy.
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
	public class SoftLoseConsumableWindowLogic : GamePanelWindowLogic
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
        /// Set only by Exit and read by WindowHidden; nothing in this class clears it again.
        /// </summary>
        private bool                    doLose      = false;
        private string                  virtualPaymentId;
        private int                     maxLives;
        /// <summary>
        /// Receives the out flag of HealthTimeToString on each Update.
        /// </summary>
        private bool                    isUnlimitedTime;

        /// <summary>
        /// Static, so subscribers hear every instance; Initialize raises OnSoftLoseGame on each
        /// pre-show, and WindowHidden raises OnLoseGame after a quit.
        /// </summary>
        public static event Action OnSoftLoseGame;
        public static event Action OnLoseGame;

        /// <summary>
        /// Runs on every pre-show; the timer handler is removed before it is added, so only one
        /// subscription is held. OnDestroy removes it.
        /// </summary>
        public void Initialize()
        {
            UpdateCoinCounter();

            // Listeners for updating the life counter

            HealthController.OnTimerReachedZero -= UpdateLifeCounter;
            HealthController.OnTimerReachedZero += UpdateLifeCounter;
            // Refreshes once now so the counter is correct before the first timer event arrives.
            UpdateLifeCounter();

            // With infinite lives, the finite-life container and battery icon are hidden and both
            // quit label variants move to x = 0, keeping y and z. The else branch only swaps the
            // two containers.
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

            // Initializes the remaining-goal display each time the window is about to show.
            remainGoalUIConfigurator.InitComponent();

            OnSoftLoseGame?.Invoke();
        }

        #region MONOBEHAVIOUR METHODS
        void OnDestroy()
        {
            HealthController.OnTimerReachedZero -= UpdateLifeCounter;
        }

        private void Update()
        {
            // Skips the whole refresh while the DordaTo singleton is not valid.
            if (Singleton<DordaTo>.IsInstanceValid)
            {
                if (Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
                {
                    unlimitedTimeCounter.text = Singleton<DordaTo>.Instance.healthController.HealthTimeToString(out isUnlimitedTime);
                }
                else
                {
                    // Shows "full_lives" when lives left plus one, clamped to [0, MaxLives],
                    // reaches MaxLives. For example, with MaxLives 5, 4 lives left gives 5 and the
                    // full text, while 2 lives left gives 3 and the timer.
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
        /// The button is disabled first. Then moves are added, one ExtraMoves consumable is
        /// removed, the pending lose-condition action is finished with true,
        /// DelayedShowSoftLosePanel is registered as the next lose-condition action, and the window
        /// is closed.
        /// </summary>
        public void GetMoreMoves()
        {
            moreMovesButton.interactable = false;
            Singleton<DordaTo>.Instance.paymentsManager.AddMoreMoves();
            Singleton<DordaTo>.Instance.itemController.RemoveConsumible("ExtraMoves", 1);

            // Close
            Singleton<SWGame>.Instance.Logic.FinishOneActionLoseConditionReached(true);
            Singleton<SWGame>.Instance.Logic.AddActionLoseConditionReached(Singleton<SWGame>.Instance.UI.DelayedShowSoftLosePanel);

            Singleton<WindowManager>.Instance.Back(force: true, navigationActionPriority: NavigationActionPriority.ExecuteIfReady);
        }
        
        /// <summary>
        /// base.Retry decides through pendingRetry whether to go on. When it is false, the window
        /// stays open and the lose-condition action is not finished.
        /// </summary>
        public override void Retry()
        {
            base.Retry();

            if (pendingRetry == false)
            {
                return;
            }

            // Passing false finishes the lose-condition action without the extra-moves outcome
            // used by GetMoreMoves.
            Singleton<SWGame>.Instance.Logic.FinishOneActionLoseConditionReached(false);

            // Close
            Singleton<WindowManager>.Instance.Back(force: true, navigationActionPriority: NavigationActionPriority.ExecuteIfReady);
        }

        /// <summary>
        /// Does not navigate directly; it marks the loss so that WindowHidden opens LosePopup once
        /// this window has been hidden.
        /// </summary>
        public override void Exit()
        {
            Singleton<WindowManager>.Instance.Back(force: true, navigationActionPriority: NavigationActionPriority.ExecuteIfReady);

            doLose = true;            
        }

        #region WINDOW CALLBACKS
        /// <summary>
        /// Initialize runs before the base pre-show, so counters, layout and goals are set before
        /// the base handling.
        /// </summary>
        protected override void WindowPreShow(Window window, bool forward)
        {   
            Initialize();

            base.WindowPreShow(window, forward);
        }
        /// <summary>
        /// Coins are refreshed again each time the window returns to the foreground.
        /// </summary>
        protected override void WindowOnForeground(Window window)
        {
            UpdateCoinCounter();

            base.WindowOnForeground(window);
        }
		protected override void WindowHidden(Window window)
		{
            if (doLose)
            {
                // The current level is passed as the only context item, together with
                // Lose_OutOfMoves.
                List<object> windowContext = new List<object>();
                windowContext.Add(Singleton<BlackBoard>.Instance.Level);
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.LosePopup, new WindowViewConfiguration(WindowContext.Lose_OutOfMoves, windowContext), NavigationActionPriority.ExecuteIfReady);

                OnLoseGame?.Invoke();
            }

            base.WindowHidden(window);
		}
        #endregion

        #region PRIVATE_METHODS
        /// <summary>
        /// Displays lives left plus one, clamped to [0, MaxLives]. For example, with MaxLives 5, 2
        /// lives left shows "3" and 7 shows "5". The validity check allows this to run safely from
        /// the static timer event.
        /// </summary>
        private void UpdateLifeCounter()
        {
            if (Singleton<DordaTo>.IsInstanceValid)
            { 
                liveCounter.text = Mathf.Clamp(Singleton<DordaTo>.Instance.healthController.GetLivesLeft() + 1, 0, Singleton<DordaTo>.Instance.configuration.settings.MaxLives).ToString();
            }
        }
        #endregion
    }

}
