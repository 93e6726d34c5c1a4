/*
 * Stops the soft coin counter on the current DroidBayWindow from updating and finishes at once. If
 * the current window is of another type, it logs an error instead.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using UnityEngine;

public class DisableUpdateSoftCoins : AbstractTutorialItem
{
    public override void PlayTutorial()
    {
        DroidBayWindow droidBayWindow = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
        // The as-cast yields null for any other window type.
        if (droidBayWindow != null)
        {
            droidBayWindow.DisableUpdateForSoftCoinsCounter = true;
        }
        else
        {
            Debug.LogError("Logic not found.");
        }
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
