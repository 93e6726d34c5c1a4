/*
 * Base window logic for in-game panels. While the window is shown, it hides the game UI, and it
 * restores that UI when the window starts to hide. Retry and Exit disable the buttons and only set
 * a pending flag. WindowHidden then runs the matching action once the window has fully hidden.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.blackBoard;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    public class GamePanelWindowLogic : RenneZoWindowLogic
    {
        #region internal variables
        protected bool isLoading = false;
        protected bool pendingRetry = false;
        protected bool pendingExit = false;
		public Action exitAction;
		public Action retryAction;
        public bool hideGameUIWhenShown = true;
        #endregion

        #region private/protected methods

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);

            if (hideGameUIWhenShown && SWGame.IsInstanceValid)
                SWGame.Instance.UI.DoHideGameUI();
        }

        protected override void WindowHidden(Window window)
        {
            // The flags are copied and cleared before the callbacks run, so a callback that opens
            // this window again starts with nothing pending. If both flags are set, exit wins and
            // retry is dropped.
            bool exit = pendingExit;
            bool retry = pendingRetry;
            pendingExit = false;
            pendingRetry = false;
            if (exit)
                DoExit();
            else if (retry)
                DoRetry();

            base.WindowHidden(window);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);

            // The game UI comes back at pre-hide, before the window has fully gone, and only when
            // this window was the one that hid it.
            if (hideGameUIWhenShown && SWGame.IsInstanceValid)
                SWGame.Instance.UI.DoShowGameUI(true);
        }

        public virtual void Retry()
        {
            DisableButtons();

            // Nothing runs yet. The retryAction fires from WindowHidden after the window has
            // closed.
            pendingRetry = true;
        }

        public virtual void Exit()
        {
            DisableButtons();

            pendingExit = true;
        }

        #endregion

        /// <summary>
        /// A missing action is skipped, so with no action assigned, a retry or exit just closes the
        /// window.
        /// </summary>
        protected virtual void DoRetry()
        {
            if (retryAction != null)
            {
                retryAction();
            }
        }

        protected virtual void DoExit()
        {
            if (exitAction != null)
            {
                exitAction();
            }
        }
    }
}
