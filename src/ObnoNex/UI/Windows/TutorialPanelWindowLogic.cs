/*
 * Window logic for the tutorial panel popup that adds a deferred close to the shared popup
 * behaviour. Continue resets the tutorial button and closes the popup at once when the
 * WindowManager is ready; otherwise it sets pendingContinue, and the close then happens either in
 * Update once the manager reports ready or when the entry animation ends, whichever comes first.
 * On hide, a reward item placed under the configurator's itemTransform is sent to its destination.
 */
namespace ObnoNex.UI.Windows
{
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.UI.PopUps;
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialPanelWindowLogic : RenneZoWindowLogic
    {
        /// <summary>
        /// Set while a requested close waits for the WindowManager; whichever path performs the
        /// close clears it so it happens once.
        /// </summary>
        protected bool pendingContinue;

        private void MoveItemToDestination(UITutorialViewConfigurator config)
        {
            // Only the first RewardUIController found under itemTransform is moved.
            RewardUIController rewardItemAnimations = config.itemTransform.GetComponentInChildren<RewardUIController>();
            if (rewardItemAnimations != null)
            {
                rewardItemAnimations.MoveItemToDestination();
            }
        }

        public void Continue()
        {
            this.ResetTutorialButton();

            if (Singleton<WindowManager>.Instance.IsReady)
            {
                Singleton<WindowManager>.Instance.ClosePopup(this.Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
                this.pendingContinue = false;
            }
            else
            {
                this.pendingContinue = true;
            }
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            UITutorialViewConfigurator conf = this.Window.WindowViewConfigurator as UITutorialViewConfigurator;
            // The reward animation starts only when itemTransform holds at least one child.
            if (conf.itemTransform != null && conf.itemTransform.childCount > 0)
            {
                this.MoveItemToDestination(conf);
            }

            base.WindowPreHide(window, forward);
        }

        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            // A Continue that arrived while the popup was animating in is carried out as soon as
            // the entry animation ends.
            if (guiAnimationContext == GUIAnimationContext.Entry && this.pendingContinue)
            {
                Singleton<WindowManager>.Instance.ClosePopup(this.Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
                this.pendingContinue = false;
            }

            base.WindowAnimationEnded(window, guiAnimationContext);
        }

        private void Update()
        {
            // Polls each frame so a deferred close runs on the first frame the manager is ready.
            if (this.pendingContinue && Singleton<WindowManager>.Instance.IsReady)
            {
                Singleton<WindowManager>.Instance.ClosePopup(this.Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
                this.pendingContinue = false;
            }
        }

        private void ResetTutorialButton()
        {
            // Reads the configurator of the WindowManager's current popup rather than this
            // window's, so the reset targets whichever popup is on top.
            UITutorialViewConfigurator windowConfigurator = Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as UITutorialViewConfigurator;
            if (windowConfigurator == null)
            {
                return;
            }

            TutorialButton tutorialButton = windowConfigurator.TutorialButton;
            if (tutorialButton != null)
            {
                tutorialButton.Reset();
            }
        }
    }
}
