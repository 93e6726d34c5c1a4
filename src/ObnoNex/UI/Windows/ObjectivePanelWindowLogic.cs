/*
 * Shows the level objectives panel for a set time and then closes it. Before the window shows, the
 * goal wrapper is filled for the active match-3 board's level position. When the entry animation
 * ends, a coroutine waits waitTime seconds, then raises OnObjectivePanelClosed and steps back
 * through the WindowManager. The isQuitting flag makes sure that an earlier call to
 * OnObjectiveAnimationOut stops the delayed close from running a second time.
 */
using System;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    public class ObjectivePanelWindowLogic : RenneZoWindowLogic
    {
        #region unity inspecto fields
        [Header("References")]
        [SerializeField]
        protected Animator myAnimator;

        public TargetGoalUIWrapper goalConfigurator;
        #endregion

        #region public static properties
        /// <summary>
        /// A public static delegate field, not an event, so any code can replace or invoke it; it
        /// is raised once per close, before navigating back.
        /// </summary>
        public static Action OnObjectivePanelClosed;
        #endregion

        #region public properties
        /// <summary>
        /// Seconds the panel stays up after its entry animation before it closes.
        /// </summary>
        public float waitTime;
        #endregion

        #region protected properties
        protected bool isQuitting;
        #endregion

        #region protected methods
        protected void Initialize()
        {
            ShowGoals();
        }

        protected void ShowGoals()
        {
            if (goalConfigurator != null)
            {
                // Requires Match3Manager to have an active board at pre-show time.
                goalConfigurator.ShowGoals(Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition);
            }
        }
        #endregion

        #region public methods
        public void SpeedUpQuit()
        {
        }
        #endregion

        #region private methods
        private void CloseObjectivePanel()
        {
            isQuitting = true;

            if (OnObjectivePanelClosed != null)
            {
                OnObjectivePanelClosed();
            }

            Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
        }
        #endregion

        #region event handlers
        public void OnObjectiveAnimationOut()
        {
            CloseObjectivePanel();
        }
        #endregion

        #region RenneZoWindowLogic
        protected override void WindowPreShow(Window window, bool forward)
        {
            Initialize();

            base.WindowPreShow(window, forward);
        }

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);
        }

        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            if (guiAnimationContext == GUIAnimationContext.Entry)
            {
                // Only the entry animation starts the timed close; other animation contexts go
                // straight to the base handler.
                StartCoroutine(DelayedBack());
            }

            base.WindowAnimationEnded(window, guiAnimationContext);
        }

        private System.Collections.IEnumerator DelayedBack()
        {
            yield return new WaitForSeconds(waitTime);

            if (!isQuitting)
            {
                OnObjectiveAnimationOut();
            }
        }
        #endregion
    }
}
