/*
 * Activate opens the main store popup through the payments manager of the DordaTo singleton.
 */
using Core.Json;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class OpenStorePopup : AbstractPromotionAction
{	
	public override void InitComponent(SwrvePromotionJson _promotion)
	{
	}

	public void Activate()
	{
		Singleton<DordaTo>.Instance.paymentsManager.ShowMainStorePopUp();
	}
}
