/*
 * Rewards popup logic that starts the title entry animation before the window shows and calls the
 * static OnClose hook after the window is hidden.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

public class RewardsPopupWindowLogic : RenneZoWindowLogic
{
	public static System.Action OnClose;
	protected override void WindowPreShow(Window window, bool forward)
	{
		RewardsPopupWindowView rpwv = GetComponent<RewardsPopupWindowView>();
		if(rpwv != null)
			rpwv.AnimateTitleEntry();
	}
	
	protected override void WindowHidden(Window window)
	{
        base.WindowHidden(window);

        if (OnClose != null)
        {
            OnClose();
        }
	}
}
