/*
 * Window logic for the interstitial popup. ClosePopup closes the popup by its WindowId, and
 * OkButton has an empty body.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using UnityEngine;

public class InterstitialPopupWindowLogic : RenneZoWindowLogic
{
	public void ClosePopup()
	{
		Singleton<WindowManager>.Instance.ClosePopup(WindowId.InterstitialPopup, NavigationActionPriority.ExecuteWhenReady);
	}

	public void OkButton()
	{
	}
}
