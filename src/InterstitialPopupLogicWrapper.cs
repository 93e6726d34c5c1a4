/*
 * Forwards button events to the InterstitialPopupConfigurator of the active InterstitialPopup
 * window. The configurator is looked up on each call rather than stored.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class InterstitialPopupLogicWrapper : MonoBehaviour
{
	public void ClosePopupMap()
	{
		// The InterstitialPopup window is expected to be active, because the lookup result is used
		// without a null check.
		Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup).GetWindowComponent<InterstitialPopupConfigurator>()
			.ClosePopupMap();
	}

	public void NextInterstitial()
	{
		Window activeWindow = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup);
		InterstitialPopupConfigurator windowComponent = activeWindow.GetWindowComponent<InterstitialPopupConfigurator>();
		windowComponent.NextInterstitial();
	}

	public void GoToShop()
	{
		Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup).GetWindowComponent<InterstitialPopupConfigurator>().GoToShop();
	}
}
