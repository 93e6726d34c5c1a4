/*
 * Shows a queue of promotion prefabs one at a time inside the popup's container, and closes the
 * popup once the queue is empty. DynamicConfigure takes the dictionary passed as the window's
 * first parameter and shows its first entry. Each later NextInterstitial call destroys the current
 * instance, removes the next entry, clones its prefab and records its uid as shown. The dictionary
 * is consumed in place, so the caller's collection empties as promotions are displayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

public class InterstitialPopupConfigurator : WindowViewConfigurator
{
	[Header("References")]
	public RectTransform container;

	/// <summary>
	/// Remaining promotions, each mapped to the prefab to clone; entries are removed as they are
	/// shown.
	/// </summary>
	private Dictionary<SwrvePromotionJson, GameObject> promotions;

	private GameObject currentGo;

	private DateTime fromTime;

	private DateTime toTime;

	protected override void DynamicConfigure(WindowViewConfiguration configuration)
	{
		try
		{
			// The cast yields null if the first parameter has another type, so the following
			// NextInterstitial call throws on the count check and the exception is only logged.
			promotions = (configuration.parameters[0] as Dictionary<SwrvePromotionJson, GameObject>);
			currentGo = null;
			NextInterstitial();
		}
		catch (Exception exception)
		{
			UnityEngine.Debug.Log(exception);
		}
	}

	public void NextInterstitial()
	{
		if (currentGo != null)
		{
			// Destroyed immediately rather than at the end of the frame, so the previous promotion
			// is never present alongside the next one.
			UnityEngine.Object.DestroyImmediate(currentGo);
		}
		if (promotions.Count == 0)
		{
			Singleton<WindowManager>.Instance.ClosePopup(base.Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
			return;
		}
		// Which promotion comes first follows the dictionary's enumeration order, which Dictionary
		// does not guarantee.
		KeyValuePair<SwrvePromotionJson, GameObject> keyValuePair = promotions.First();
		promotions.Remove(keyValuePair.Key);
		currentGo = UnityEngine.Object.Instantiate(keyValuePair.Value, container);
		(currentGo.transform as RectTransform).anchoredPosition3D = (keyValuePair.Value.transform as RectTransform).anchoredPosition3D;
		(currentGo.transform as RectTransform).sizeDelta = (keyValuePair.Value.transform as RectTransform).sizeDelta;
		(currentGo.transform as RectTransform).localScale = (keyValuePair.Value.transform as RectTransform).localScale;
		PromotionConfigurator component = currentGo.GetComponent<PromotionConfigurator>();
		if (component != null)
		{
			component.InitComponent(keyValuePair.Key);
		}
		else
		{
			UnityEngine.Debug.LogWarning("There are no insterstitial configurator.");
		}
		// The uid is recorded as shown even when no PromotionConfigurator was found on the clone.
		Singleton<DordaTo>.Instance.memoryCard.store.SavePromotionAsShown(keyValuePair.Key.uid);
	}

	public void GoToShop()
	{
		// Locks input under the CheckingInternet context before the main store popup is requested;
		// this popup then closes.
		Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.CheckingInternet);
		Singleton<DordaTo>.Instance.paymentsManager.ShowMainStorePopUp();
		ClosePopupMap();
	}

	public void ClosePopupMap()
	{
		Singleton<WindowManager>.Instance.ClosePopup(base.Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
	}
}
