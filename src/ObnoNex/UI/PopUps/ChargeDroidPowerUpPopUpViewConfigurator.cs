/*
 * Turns off the fill button once the virtual product shown by this purchase window has been
 * bought. It subscribes to PaymentsManager's purchase event in Start and unsubscribes in
 * OnDestroy. Purchases are ignored when no store info is set or the payment id is a different one.
 */
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core;
using ElmeNex.Core.Utils;
using DG.Tweening;
using ObnoNex.UI.Windows;

namespace ObnoNex.UI.PopUps
{
    public class ChargeDroidPowerUpPopUpViewConfigurator : VirtualPurchaseWindowConfigurator
    {
        [SerializeField] protected Button fillButton;

        void Start()
        {
            PaymentsManager.OnVirtualProductPurchased += HandleOnVirtualProductPurchased;
        }

        void OnDestroy()
        {
            PaymentsManager.OnVirtualProductPurchased -= HandleOnVirtualProductPurchased;
        }

        private void HandleOnVirtualProductPurchased(string virtualPaymentId, int cost)
        {
            if (CurrentVirtualStoreInfo == null)
            {
                return;
            }

            if (CurrentVirtualStoreInfo.virtualPaymentId == virtualPaymentId)
            {
                fillButton.interactable = false;
            }
        }
    }
}
