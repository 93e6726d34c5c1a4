/*
 * Shows a localized motivator on the current DroidBayWindow and keeps playing until the window
 * reports that this motivator ended. The fixed MOTIVATOR_KEY tags the motivator, so end events
 * from other motivators are ignored.
 */
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

public class LaunchMotivatorUITutorialItem : AbstractTutorialItem
{
    /// <summary>
    /// Localization key for the shown text; it defaults to new_mission.
    /// </summary>
    public string key_text = "new_mission";

    private const string MOTIVATOR_KEY = "MotivatorTutorial";

    private bool isMotivatorEnded = false;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DroidBayWindow.OnMotivatorEnded -= DroidBayWindow_OnMotivatorEnded;
    }

    private void DroidBayWindow_OnMotivatorEnded(string obj)
    {
        // Only the end of the motivator this item launched counts.
        if (obj == MOTIVATOR_KEY)
        {
            DroidBayWindow.OnMotivatorEnded -= DroidBayWindow_OnMotivatorEnded;
            isMotivatorEnded = true;
        }
    }

    public override void PlayTutorial()
    {
        // Without a valid WindowManager nothing is subscribed or shown, and the flag is left as it
        // was.
        if (Singleton<WindowManager>.IsInstanceValid)
        {
            DroidBayWindow.OnMotivatorEnded += DroidBayWindow_OnMotivatorEnded;
            string localizedText = Singleton<DordaTo>.Instance.localization.Get(key_text);
            // Reset before showing, so a new run waits for its own end event.
            isMotivatorEnded = false;
            (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).ShowMotivator(localizedText, DroidBayWindow.WindowMotivatorsEnum.LeftToRight, MOTIVATOR_KEY);
        }
    }

    public override bool IsPlayingTutorial()
    {
        return !isMotivatorEnded;
    }
}
