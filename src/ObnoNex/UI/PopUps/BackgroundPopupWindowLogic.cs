/*
 * Exposes static actions so other code can show or hide the popup's background and learn when the
 * popup has been shown. Each instance adds its handlers to ShowBackground and HideBackground in
 * Awake and removes them in OnDestroy. Invoking either action therefore reaches every live
 * instance, which forwards the call to its view's animator.
 */
using System;
using UnityEngine;

namespace ObnoNex.UI.PopUps
{
    public class BackgroundPopUpWindowLogic : Windows.RenneZoWindowLogic
    {
        public static Action OnOpen;
        public static Action ShowBackground;
        public static Action HideBackground;

        protected override void WindowShown(Window window) {
            base.WindowShown(window);
            
            if (OnOpen != null) OnOpen();
        }

        protected void Awake() {
            SubscribeControlEvents();
        }

        protected void OnDestroy() {
            UnsubscribeControlEvents();
        }
        
        
        protected void SubscribeControlEvents() {
            ShowBackground += DoShowBackground;
            HideBackground += DoHideBackground;
        }
        
        protected void UnsubscribeControlEvents() {
            ShowBackground -= DoShowBackground;
            HideBackground -= DoHideBackground;
        }
        
        public void DoShowBackground() {
            GetComponent<BackgroundPopupWindowView>().ShowBackground();
        }

        public void DoHideBackground() {
            GetComponent<BackgroundPopupWindowView>().HideBackground();
        }
    }
}
