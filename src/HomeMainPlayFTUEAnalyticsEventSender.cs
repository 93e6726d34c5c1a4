/*
 * Sends on every press of the home window's play button while this object exists; the handler
 * never removes itself.
 */
using ObnoNex.UI.Windows;

public class HomeMainPlayFTUEAnalyticsEventSender : AbstractFTUEAnalyticsEventSender
{
    private void Awake()
    {
        HomeMainWindow.OnPlayButton += HandleOnPlayButton;
    }

    private void OnDestroy()
    {
        HomeMainWindow.OnPlayButton -= HandleOnPlayButton;
    }

    private void HandleOnPlayButton()
    {
        Send();
    }
}
