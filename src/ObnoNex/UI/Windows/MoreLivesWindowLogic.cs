/*
 * Window logic for the more-lives popup. The refill button buys the configurator's current virtual
 * store item unless lives are already full, and the pre-show, foreground and shown callbacks each
 * refresh the configurator's UI. The configurator comes from WindowManager's CurrentPopup and is
 * cast to MoreLivesWindowConfigurator, so these handlers act on whichever popup is current.
 */
using ObnoNex.AppManager;

namespace ObnoNex.UI.Windows
{
	public class MoreLivesWindowLogic : RenneZoWindowLogic
	{
		#region Buttons

		public void RefillButton()
		{
			if (DordaTo.Instance.healthController.IsLifeAtMax())
			{
				UnityEngine.Debug.Log("Life is already at max");
				return;
			}

			// A null configurator is logged as an error and the purchase stops before the cast
			// below.
			if (ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator == null)
			{
				UnityEngine.Debug.LogError("WindowViewConfigurator is null");
				return;
			}

			// The item to buy is whatever the configurator holds as CurrentVirtualStoreInfo; only
			// its virtualPaymentId is passed on.
			VirtualStorePopUpItemInfo purchaseStorePopUpItemInfo =
				(ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as Windows.MoreLivesWindowConfigurator).CurrentVirtualStoreInfo;

			DordaTo.Instance.paymentsManager.PurchaseVirtualProduct(purchaseStorePopUpItemInfo.virtualPaymentId, false);
		}
		#endregion

		protected override void WindowPreShow(Window window, bool forward)
		{
			base.WindowPreShow(window, forward);
			(ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as Windows.MoreLivesWindowConfigurator).UpdateUI();
		}

		protected override void WindowOnForeground(Window window)
		{
			base.WindowOnForeground(window);
			(ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as Windows.MoreLivesWindowConfigurator).UpdateUI();
		}

		protected override void WindowShown(Window window)
		{
			base.WindowShown(window);
			(ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as Windows.MoreLivesWindowConfigurator).UpdateUI();
		}
	}
}
