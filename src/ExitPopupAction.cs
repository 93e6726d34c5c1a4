/*
 * Activate closes the popup identified by windowID through the WindowManager singleton, with the
 * ExecuteWhenReady navigation priority.
 */
using Core.Json;
using UnityEngine;
using ElmeNex.Core.Utils;

public class ExitPopupAction : AbstractPromotionAction
{	

	public WindowId windowID;

	public override void InitComponent(SwrvePromotionJson _promotion)
	{
		
	}

	public void Activate()
	{
		Singleton<WindowManager>.Instance.ClosePopup(windowID, NavigationActionPriority.ExecuteWhenReady);
	}
}
