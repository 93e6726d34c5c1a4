/*
 * Logic for the booster purchase popup. The buy button buys the virtual product shown by the
 * popup's VirtualPurchaseWindowConfigurator. Time is saved and stopped when the popup is about to
 * show and resumed when it is about to hide, so the two hooks form a pair. Each time the popup
 * returns to the foreground, its UI is reconfigured with a null configuration.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.PopUps;
using ObnoNex.Utils;


namespace ObnoNex.UI.Windows
{
    public class BuyBoosterWindowLogic : RenneZoWindowLogic
    {
        public BuyBoosterWindowLogic() : base()
        {

        }

        
        public void BuyButton()
        {
            // Expects the current popup's view configurator to be a
            // VirtualPurchaseWindowConfigurator that already holds store info.
            VirtualStorePopUpItemInfo info = (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as VirtualPurchaseWindowConfigurator).CurrentVirtualStoreInfo;
            Singleton<DordaTo>.Instance.paymentsManager.PurchaseVirtualProduct(info.virtualPaymentId, false);
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);

            // Paired with ResumeTime in WindowPreHide. A popup shown without passing through
            // pre-hide leaves time stopped.
            Singleton<RenneZoUtils>.Instance.SaveAndStopTime();
        }

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);
        }

        protected override void WindowAnimationStarted(Window window, GUIAnimationContext guiAnimationContext)
        {
            base.WindowAnimationStarted(window, guiAnimationContext);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);

            Singleton<RenneZoUtils>.Instance.ResumeTime();
        }

        protected override void WindowOnForeground(Window window)
        {
            (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as VirtualPurchaseWindowConfigurator).ConfigureUI(null);
            base.WindowOnForeground(window);
        }
    }
}
