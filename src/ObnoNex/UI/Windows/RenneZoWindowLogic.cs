/*
 * Base logic for the game's popups that hooks the window lifecycle callbacks to add button
 * locking, UI sounds and static notifications. On pre-show it can lock every child button and
 * raises OnEnter; once the window is shown it unlocks them, except those in noInteractableButtons,
 * and plays the appear sound there only when there is no entry animation, otherwise that sound
 * plays when the entry animation starts. On pre-hide it raises OnExit, locks the buttons
 * unconditionally and plays the disappear sound when navigating backwards. The events are static,
 * so subscribers hear every window using this logic and tell them apart by the WindowId passed in.
 */
namespace ObnoNex.UI.Windows
{
    using System;
    using System.Collections.Generic;
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.UI.PopUps;
    using UnityEngine;
    using UnityEngine.UI;

    public class RenneZoWindowLogic : WindowLogic
    {
        /// <summary>
        /// Buttons that EnableButtons leaves non-interactable; DisableButtons still locks them like
        /// any other.
        /// </summary>
        [SerializeField]
        protected List<Button> noInteractableButtons;

        /// <summary>
        /// Marks a window without an entry animation, which moves the appear sound from the
        /// animation start to WindowShown.
        /// </summary>
        [SerializeField]
        protected bool noEntryAnimation;

        [Header("RenneZo Common Window Logic")]
        [SerializeField]
        protected bool enableButtonProtection = true;

        [SerializeField]
        protected string appearAudioEvent = "UI_Appear";

        [SerializeField]
        protected string disappearAudioEvent = "UI_Disappear";

        public static event Action<WindowId> OnExit;

        public static event Action<WindowId> OnEnter;

        public static event Action<WindowId> OnEntryAnimationEnded;

        public static event Action<WindowId> OnExitAnimationEnded;

        protected override void WindowPreShow(Window window, bool forward)
        {
            // Buttons are locked before the base pre-show runs, so the base logic already sees
            // them disabled.
            if (this.enableButtonProtection)
            {
                this.DisableButtons();
            }

            if (OnEnter != null)
            {
                OnEnter(window.WindowId);
            }

            base.WindowPreShow(window, forward);
        }

        protected override void WindowShown(Window window)
        {
            if (this.enableButtonProtection)
            {
                this.EnableButtons();
            }

            if (this.noEntryAnimation && !string.IsNullOrEmpty(this.appearAudioEvent))
            {
                AudioEventsBroadcaster.SendAudioEvent(this.appearAudioEvent, MasterSoundManager.EventOption.PLAY);
            }

            // Only windows carrying a HeroicMemoryInfoPopUpWindowView are affected; the pending
            // flag is cleared before the trigger fires, so each request plays the Incomplete
            // animation once.
            HeroicMemoryInfoPopUpWindowView popupView = window.GameObject.GetComponent<HeroicMemoryInfoPopUpWindowView>();
            if (popupView != null && popupView.HasToShowNotEnoughCoinsAnimation)
            {
                popupView.HasToShowNotEnoughCoinsAnimation = false;
                if (popupView.conditionsAnimator != null)
                {
                    popupView.conditionsAnimator.SetTrigger("Incomplete");
                }
                else
                {
                    Debug.LogError("[RenneZoWindowLogic] popupView.conditionsAnimator is null");
                }
            }

            base.WindowShown(window);
        }

        protected override void WindowAnimationStarted(Window window, GUIAnimationContext guiAnimationContext)
        {
            // Paired with the noEntryAnimation branch in WindowShown, so the appear sound plays
            // once whether or not the window animates in.
            if (guiAnimationContext == GUIAnimationContext.Entry && !this.noEntryAnimation && !string.IsNullOrEmpty(this.appearAudioEvent))
            {
                AudioEventsBroadcaster.SendAudioEvent(this.appearAudioEvent, MasterSoundManager.EventOption.PLAY);
            }

            base.WindowAnimationStarted(window, guiAnimationContext);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            if (OnExit != null)
            {
                OnExit(window.WindowId);
            }

            // Buttons are locked on hide regardless of enableButtonProtection, so nothing can be
            // pressed during the exit.
            this.DisableButtons();
            // forward is false on backwards navigation, and only then is the disappear sound
            // played.
            if (!forward && !string.IsNullOrEmpty(this.disappearAudioEvent))
            {
                AudioEventsBroadcaster.SendAudioEvent(this.disappearAudioEvent, MasterSoundManager.EventOption.PLAY);
            }

            base.WindowPreHide(window, forward);
        }

        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            // Animation callbacks can report other windows, so the id comparison limits the event
            // to this window's own exit animation.
            if (window.WindowId == this.Window.WindowId && guiAnimationContext == GUIAnimationContext.Exit && OnExitAnimationEnded != null)
            {
                OnExitAnimationEnded(this.Window.WindowId);
            }

            // Only this window's own entry animation raises OnEntryAnimationEnded, once it ends.
            if (window.WindowId == this.Window.WindowId && guiAnimationContext == GUIAnimationContext.Entry && OnEntryAnimationEnded != null)
            {
                OnEntryAnimationEnded(this.Window.WindowId);
            }

            base.WindowAnimationEnded(window, guiAnimationContext);
        }

        public virtual void ExitButton()
        {
            // Closes this popup by its own id with ExecuteWhenReady priority; subclasses may
            // override it.
            Singleton<WindowManager>.Instance.ClosePopup(this.Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
        }

        public virtual void ShopOpen()
        {
            Singleton<DordaTo>.Instance.paymentsManager.ShowMainStorePopUp();
        }

        public virtual void DisableButtons()
        {
            // Disable buttons
            if (this.gameObject == null)
            {
                return;
            }

            // GetComponentsInChildren includes this object's own Button and by default skips
            // inactive children, so buttons that are inactive at this moment are not locked.
            Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
            if (buttons == null)
            {
                return;
            }

            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i] != null)
                {
                    buttons[i].interactable = false;
                }
            }
        }

        public virtual void EnableButtons()
        {
            // Enable buttons
            Button[] buttons = this.gameObject.GetComponentsInChildren<Button>();
            for (int i = 0; i < buttons.Length; i++)
            {
                // Every listed child button except those in noInteractableButtons is made
                // interactable, including ones that were non-interactable before DisableButtons
                // ran.
                if (!this.noInteractableButtons.Contains(buttons[i]))
                {
                    buttons[i].interactable = true;
                }
            }
        }
    }
}
