/*
 * Activate opens the window identified by windowID with the ExecuteWhenReady priority, passing a
 * configuration whose only argument is the prefab.
 */
using System.Collections.Generic;
using Core.Json;
using UnityEngine;
using ElmeNex.Core.Utils;

public class OpenInfoPopupAction : AbstractPromotionAction
{	
	public WindowId windowID;
	public GameObject prefab;

	public override void InitComponent(SwrvePromotionJson _promotion)
	{
	}

	public void Activate()
	{
		WindowViewConfiguration viewConfiguration = new WindowViewConfiguration(new List<object>(){ prefab });
        Singleton<WindowManager>.Instance.NavigateTo(windowID, viewConfiguration, NavigationActionPriority.ExecuteWhenReady);
	}
}
