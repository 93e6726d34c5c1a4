/*
 * Lets the soft coin counter on the current DroidBayWindow update again, undoing the matching
 * disable item. It logs an error when the current window is another type.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using UnityEngine;

public class EnableUpdateSoftCoins : AbstractTutorialItem
{
    public override void PlayTutorial()
    {
        DroidBayWindow droidBayWindow = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
        if (droidBayWindow != null)
        {
            droidBayWindow.DisableUpdateForSoftCoinsCounter = false;
        }
        else
        {
            Debug.LogError("Logic not found.");
        }
    }

    /// <summary>
    /// Returns false at once, so the sequence moves on right after the flag is set.
    /// </summary>
    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
