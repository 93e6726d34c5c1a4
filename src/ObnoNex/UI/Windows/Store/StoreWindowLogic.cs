/*
 * Drives the store window's purchase flow and closing. While the component exists, it listens to
 * the static tap events of both store item button types and forwards each tap to the payments
 * manager. When a product purchase is reported, it rebuilds the items through
 * StoreWindowConfigurator. Continue closes the window through WindowManager.Back, or sets
 * pendingContinue if the manager is not ready; Update or the end of the shop popup's entry
 * animation then completes the close, whichever comes first, and raises OnStoreClosed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.UI.Windows.Store
{
    public class StoreWindowLogic : RenneZoWindowLogic
    {
        public static event Action OnStoreClosed;

        // Public members.
        public StoreWindowConfigurator windowConfigurator;

        // *******************************************************
        // Private or Protected members.
        // *******************************************************
        protected bool pendingContinue;

        // *******************************************************
        // MonoBehaviour Methods.
        // *******************************************************
        void Awake()
        {
            // Overwrites any inspector-assigned value with the configurator on the same
            // GameObject.
            windowConfigurator = GetComponent<StoreWindowConfigurator>();

            // Static events reach every live instance, so unsubscribing in OnDestroy stops
            // destroyed windows from handling taps or purchases.
            SingleStoreItemPopUpButton.OnStoreItemButtonPushed += HandleOnStoreItemButtonPushed;
            BundleStoreItemPopUpButton.OnStoreItemButtonPushed += HandleOnStoreItemButtonPushed;
            PaymentsManager.OnAppStoreProductPurchased += HandleOnAppStoreProductPurchased;
        }

        void OnDestroy()
        {
            SingleStoreItemPopUpButton.OnStoreItemButtonPushed -= HandleOnStoreItemButtonPushed;
            BundleStoreItemPopUpButton.OnStoreItemButtonPushed -= HandleOnStoreItemButtonPushed;
            PaymentsManager.OnAppStoreProductPurchased -= HandleOnAppStoreProductPurchased;
        }

        void Update()
        {
            // Polls each frame until the manager is ready; clearing the flag keeps the back
            // navigation from running twice.
            if (pendingContinue && WindowManager.Instance.IsReady)
            {
                WindowManager.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
                pendingContinue = false;
                if (OnStoreClosed != null)
                    OnStoreClosed();
            }
        }

        // *******************************************************
        // Public Methods.
        // *******************************************************
        public void Continue()
        {
            if (WindowManager.Instance.IsReady)
            {
                WindowManager.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
                if (OnStoreClosed != null)
                    OnStoreClosed();
            }
            else
            {
                pendingContinue = true;
            }
        }

        // *******************************************************
        // Protected or Private Methods.
        // *******************************************************
        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            if (window.WindowId == WindowId.ShopPopup)
            {
                switch (guiAnimationContext)
                {
                    case GUIAnimationContext.Exit:
                        break;
                    case GUIAnimationContext.Entry:
                        // A request made while the popup was still entering is completed here,
                        // without the readiness check that Update uses.
                        if (pendingContinue)
                        {
                            WindowManager.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
                            pendingContinue = false;
                            if (OnStoreClosed != null)
                                OnStoreClosed();
                        }
                        break;
                }
            }
            base.WindowAnimationEnded(window, guiAnimationContext);
        }

        private void HandleOnStoreItemButtonPushed(string paymentId, bool isFree)
        {
            // Both button types share the (paymentId, isFree) signature, so one handler serves
            // both.
            DordaTo.Instance.paymentsManager.PurchaseStoreProduct(paymentId, isFree);
        }

        private void HandleOnAppStoreProductPurchased(string paymentId)
        {
            ReloadStore();
        }

        private void ReloadStore()
        {
            // The list is fetched again after each purchase so the items are regenerated from
            // current data; a null list or a missing configurator leaves the items as they are.
            List<AppStorePopUpItemInfo> itemsInfo = DordaTo.Instance.paymentsManager.GetMainAppStorePopUpInfoData();
            if (itemsInfo == null)
            {
                return;
            }

            if (windowConfigurator == null)
            {
                return;
            }

            windowConfigurator.GenerateStoreItems(itemsInfo);
        }
    }
}
