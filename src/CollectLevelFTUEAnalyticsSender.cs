/*
 * After the configured board becomes active, counts win-panel exits and sends when the count
 * reaches times; with times 2, the second exit sends.
 */
using ObnoNex.UI.Windows;

public class CollectLevelFTUEAnalyticsSender : AbstractLevelFTUEAnalyticsEventSender
{
    public int times = 1;

    private int currentTimes;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        WinPanelWindowLogic.OnWinExit -= HandleOnExit;
    }

    protected override void LevelPlayLogic()
    {
        WinPanelWindowLogic.OnWinExit += HandleOnExit;
        currentTimes = 0;
    }

    private void HandleOnExit()
    {
        currentTimes++;
        // The test is equality, so times 0 or less never sends.
        if (currentTimes == times)
        {
            WinPanelWindowLogic.OnWinExit -= HandleOnExit;
            Send();
        }
    }
}
