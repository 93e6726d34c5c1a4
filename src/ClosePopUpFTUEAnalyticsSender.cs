/// <summary>
/// Sends once, when the window whose id equals popUpId finishes its Exit animation; the handler
/// removes itself so later closes are ignored.
/// </summary>
public class ClosePopUpFTUEAnalyticsSender : AbstractFTUEAnalyticsEventSender
{
    public WindowId popUpId;

    private void Awake()
    {
        ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when the WindowManager singleton is no longer valid, so Instance is
        // not touched during teardown.
        if (!ElmeNex.Core.Utils.Singleton<WindowManager>.IsInstanceValid)
        {
            return;
        }
        ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
    }

    private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
    {
        if (window.WindowId == popUpId
            && animation == GUIAnimationContext.Exit)
        {
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
            Send();
        }
    }
}
