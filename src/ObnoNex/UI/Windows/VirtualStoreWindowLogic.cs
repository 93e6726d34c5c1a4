/*
 * Window behaviour for the virtual store. While the window is visible it pauses game time and,
 * when hideGameUIWhenShown is set, hides the in-game UI; both are restored when the window hides.
 * It also turns presses of store item buttons into virtual purchases through the payments manager.
 */
namespace ObnoNex.UI.Windows
{
    using ElmeNex.Core.Utils;
    using ObnoNex.Game.Match3Engine.GameFlow;
    using ObnoNex.AppManager;
    using ObnoNex.Utils;

    public class VirtualStoreWindowLogic : RenneZoWindowLogic
    {
        /// <summary>
        /// When false, the game UI is neither hidden on show nor shown again on hide.
        /// </summary>
        public bool hideGameUIWhenShown = true;

        private void Awake()
        {
            // The button event is static, so the subscription is removed in OnDestroy to stop a
            // destroyed window from still receiving presses.
            VirtualBundleStoreItemPopUpButton.OnVirtualStoreItemButtonPushed += HandleOnVirtualStoreItemButtonPushed;
        }

        private void OnDestroy()
        {
            VirtualBundleStoreItemPopUpButton.OnVirtualStoreItemButtonPushed -= HandleOnVirtualStoreItemButtonPushed;
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);

            Singleton<RenneZoUtils>.Instance.SaveAndStopTime();

            // IsInstanceValid skips the game UI step when no live SWGame exists; the time pause
            // above still happens.
            if (hideGameUIWhenShown
                && Singleton<SWGame>.IsInstanceValid)
            {
                Singleton<SWGame>.Instance.UI.DoHideGameUI();
            }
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

            if (hideGameUIWhenShown
                && Singleton<SWGame>.IsInstanceValid)
            {
                Singleton<SWGame>.Instance.UI.DoShowGameUI(true);
            }
        }

        protected override void WindowOnForeground(Window window)
        {
            base.WindowOnForeground(window);
        }

        /// <summary>
        /// Takes the paymentId of the pushed item button and passes it unchanged to
        /// PurchaseVirtualProduct.
        /// </summary>
        private void HandleOnVirtualStoreItemButtonPushed(string paymentId)
        {
            Singleton<DordaTo>.Instance.paymentsManager.PurchaseVirtualProduct(paymentId, false);
        }
    }
}
