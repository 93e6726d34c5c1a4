/*
 * Handles the soft coin purchase button. It reads the BuySoftCoinPopupInfo kept by the current
 * popup's BuySoftCoinViewConfigurator, buys that amount, and refreshes the current window, cast to
 * DroidBayWindow.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.PopUps;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
    public class BuySoftCoinWindowLogic : RenneZoWindowLogic
    {
        public BuySoftCoinWindowLogic() : base()
        {

        }
        
        public void PurchaseSoftCoins()
        {
            BuySoftCoinViewConfigurator configurator = Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as BuySoftCoinViewConfigurator;

            // A missing configurator or missing info ends the call silently, and no purchase is
            // made.
            if (configurator == null)
            {
                return;
            }

            BuySoftCoinPopupInfo config = configurator.CurrentPopUpInfo;

            if (config == null)
            {
                return;
            }

            Singleton<DordaTo>.Instance.paymentsManager.PurchaseSoftCoin(config.softCoinAmount);

            // The refresh expects the current window's view configurator to be a DroidBayWindow.
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).UpdateUI();
            }
        }
    }
}
