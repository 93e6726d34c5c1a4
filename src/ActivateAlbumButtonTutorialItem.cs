/*
 * Enables the album on the current window, treating it as a DroidBayWindow, and reports the step
 * finished at once.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

public class ActivateAlbumButtonTutorialItem : AbstractTutorialItem
{
    public override void PlayTutorial()
    {
        (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).EnableAlbum();
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
