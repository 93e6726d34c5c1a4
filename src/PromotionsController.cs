/*
 * Keeps a priority-sorted list of store promotions, selects the one whose time window and device
 * list fit this device, and loads each promotion's popup, banner and map-button prefabs for
 * display. AddPromotions fills the list, queues atlas bundles, re-selects the current promotion
 * and refreshes the product list; CheckPromotions applies the chosen device's store config, which
 * the OPERATION methods hand on to the store configuration. The droid-bay and map paths each count
 * their prefabs up front and decrement once per element, launching UI only when the count reaches
 * zero. Initcomponent creates the collections and subscribes to events, so it must run before the
 * other members.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveGame.Slots;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using Core.Json;
using JsonFx.Json;
using ObnoNex.UI.Windows;
using ObnoNex.RewardsSystem;
using AppManager = ObnoNex.AppManager;


public class PromotionsController : MonoBehaviour
{
	public TextAsset[] simulatedPromotionsAssets;
	public bool simulatePromotion;
	public int hoursSimulatedToNextShow = 1;

	// Atlas name
	private const string CUSTOM_SHOP_ATLAS = "CustomShopAtlas";

	/// <summary>
	/// Sorted ascending by priority after each AddPromotions call; shared by selection and by both
	/// display paths.
	/// </summary>
	private List<SwrvePromotionJson> promotions;

	//control Promotion from Swrve
	DateTime toTime;
	DateTime fromTime;
	/// <summary>
	/// Stops a second product-list coroutine from starting while one is still waiting.
	/// </summary>
	bool requestingProductList;

	/// <summary>
	/// Prefabs that passed every check, keyed by their promotion; filled per request and handed
	/// whole to the window that shows them.
	/// </summary>
	private Dictionary<SwrvePromotionJson, GameObject> droidBayInterstitial;
	private Dictionary<SwrvePromotionJson, GameObject> droidBayBottomBanner;
	/// <summary>
	/// Elements still to be processed in the current droid-bay request; banners and popups launch
	/// when it reaches zero.
	/// </summary>
	private int droidBayContentToLoad;
	private StoreDeviceConfig[] storeDeviceConfigs;
	private SwrvePromotionJson currentPromotion;
	private StoreDeviceConfig currentStoreDevice;
	/// <summary>
	/// Bundles whose atlas sprites are still awaited; entries are removed once their atlas load
	/// callback runs.
	/// </summary>
	private List<string> promotionsBundles;

	/// <summary>
	/// Reading this re-runs selection, so it may change the current promotion and reapply the store
	/// config.
	/// </summary>
	public bool HasPromotion
	{
		get {
			return CheckPromotions();
		}
	}

	public SwrvePromotionJson CurrentPromotion
	{ 
		get {
			return this.currentPromotion;
		} 
	}

	public enum DroidBayElementsType
	{
		droidBayInterstitial, // it is an interstitial popup
		droidBayBottomBanner, // it is a banner in bottom in droidBay
	}

	public enum MapElementsType
	{
		mapInterstitial, // it is an interstitial popup on map
		mapFloatingButton, // it is a stand alone button on map
	}

	public Dictionary<SwrvePromotionJson, GameObject> MapInterstitials { get; private set; }
	public Dictionary<SwrvePromotionJson, GameObject> MapButtons { get; private set; }

	public int MapContentToLoad{ get; private set; }

	public void Initcomponent()
	{
		this.simulatePromotion = false;

		droidBayContentToLoad = 0;
		promotionsBundles = new List<string>();
		MapContentToLoad = 0;

		droidBayInterstitial = new Dictionary<SwrvePromotionJson, GameObject>();
		droidBayBottomBanner = new Dictionary<SwrvePromotionJson, GameObject>();
		MapInterstitials = new Dictionary<SwrvePromotionJson, GameObject>();
		MapButtons = new Dictionary<SwrvePromotionJson, GameObject>();

		if(simulatePromotion)
		{
			promotions = GetSimulatedPromotions();	
		}
		else
		{
			promotions = new List<SwrvePromotionJson>();	
		}
		SubscribeToEvents();
	}

    private void OnDestroy()
    {
		UnsubscribeToEvents();
    }

    private void SubscribeToEvents()
	{
		BundlesController.OnAssetBundleDownloaded += BundlesController_OnAssetBundleDownloaded;
		// Map promotions are rebuilt each time the map flow runs its pre-checks.
		Singleton<AppManager.DordaTo>.Instance.flowManagerController.mapFlowManager.OnFlowPreChecks += RequestMapPromotions;
	}

	private void UnsubscribeToEvents()
    {
		BundlesController.OnAssetBundleDownloaded -= BundlesController_OnAssetBundleDownloaded;

		// On teardown the app singleton may already be gone, so only unhook from it while it is
		// still valid.
		if (Singleton<AppManager.DordaTo>.IsInstanceValid)
		{
			Singleton<AppManager.DordaTo>.Instance.flowManagerController.mapFlowManager.OnFlowPreChecks -= RequestMapPromotions;
		}
    }

	/// <summary>
	/// Reacts only to bundles queued by AddPromotions; loads their shop atlas and adds every sprite
	/// to the payments atlas, then drops the bundle from the queue whether or not the atlas was
	/// found.
	/// </summary>
	private void BundlesController_OnAssetBundleDownloaded(string bundle)
	{
		if (promotionsBundles.Contains(bundle))
		{
			Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(bundle, CUSTOM_SHOP_ATLAS, delegate(GameObject go)
			{
				if (go != null)
				{
					CustomAtlasShopLoader customAtlas = go.GetComponent<CustomAtlasShopLoader>();

					for (int i = 0; i < customAtlas.sprite.Length; i++)
					{
						Singleton<AppManager.DordaTo>.Instance.paymentsManager.AddPromotionsToAtlas(customAtlas.sprite[i]);
					}
				}
				promotionsBundles.Remove(bundle);
			});
		}
	}

	/// <summary>
	/// Adds only promotions not already present by Contains. Atlases from excluded bundles load
	/// from Resources at once; others wait for the download event. Then the list is re-sorted, the
	/// current promotion re-selected, and a product-list reload requested.
	/// </summary>
	public void AddPromotions(List<SwrvePromotionJson> _promotions)
	{
		for(int i = 0; i < _promotions.Count; i++)
		{
			if (!promotions.Contains(_promotions[i]))
			{
				this.promotions.Add(_promotions[i]);

				if (!Singleton<AppManager.DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(_promotions[i].bundle))
				{
					promotionsBundles.Add(_promotions[i].bundle);
					Singleton<AppManager.DordaTo>.Instance.externalDataController.bundlesController.LoadSingleBundle(_promotions[i].bundle);
				}
				else
				{
					GameObject go = Resources.Load<GameObject>(CUSTOM_SHOP_ATLAS);

					if (go != null)
					{
						CustomAtlasShopLoader customAtlas = go.GetComponent<CustomAtlasShopLoader>();

						for (int j = 0; j < customAtlas.sprite.Length; j++)
						{
							Singleton<AppManager.DordaTo>.Instance.paymentsManager.AddPromotionsToAtlas(customAtlas.sprite[j]);
						}
					}
				}
			}
		}
		this.promotions.Sort(new PriorityComparer());
		CheckPromotions();

		if(!requestingProductList)
		{
			StartCoroutine(StartRequestProductList());
		}
	}

	/// <summary>
	/// Waits a frame at a time until the payments manager finishes any running request, then starts
	/// a new one.
	/// </summary>
	IEnumerator StartRequestProductList()
	{
		requestingProductList = true;
		while(Singleton<AppManager.DordaTo>.Instance.paymentsManager.requestingProductList)
		{
			yield return null;
		}
		Singleton<AppManager.DordaTo>.Instance.paymentsManager.RequestLoadProducts(true);
		requestingProductList = false;
	}

	/// <summary>
	/// Scans every promotion that is in its time window and has device configs. Returns true at
	/// once if the current promotion is still valid; otherwise the last such promotion that lists
	/// this device becomes current.
	/// </summary>
	private bool CheckPromotions ()
	{
		bool hasPromotion = false;
		for(int i = 0; i < promotions.Count; i++)
		{
			if(promotions[i].devicesConfig.Length > 0 && IsPromotionReady(promotions[i]))
			{
				if (this.promotions[i] == this.currentPromotion)
				{
					return true;
				}
				// Set before UpdateDeviceConfig, which looks the device up in this field rather
				// than in the promotion it is given.
				this.storeDeviceConfigs = this.promotions[i].devicesConfig;
				// Later matches overwrite earlier ones, so with ascending sort the matching
				// promotion with the largest priority value wins unless the early return fires
				// first.
				if (UpdateDeviceConfig(promotions[i]))
				{
					this.currentPromotion = promotions[i];
					hasPromotion = true;
				}
			}
		}

		if (!hasPromotion)
		{
			this.currentPromotion = null;
			this.currentStoreDevice = null;
		}

		return hasPromotion;
	}

	/// <summary>
	/// Applies the matched device config to the store and keeps the result as currentStoreDevice;
	/// returns false and changes nothing when this device is not listed.
	/// </summary>
	private bool UpdateDeviceConfig(SwrvePromotionJson promotion)
	{
		string deviceId = Singleton<AppManager.DordaTo>.Instance.configuration.store.GetDeviceId();
		StoreDeviceConfig deviceConfig = GetDeviceConfig(deviceId);
		if(deviceConfig != null)
		{
			currentStoreDevice = Singleton<AppManager.DordaTo>.Instance.configuration.store.ApplyConfig(deviceConfig);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Case-insensitive match on device id, skipping entries with empty ids; returns the first
	/// match, or null when the device id is empty or unlisted.
	/// </summary>
	private StoreDeviceConfig GetDeviceConfig (string deviceId)
	{
		if(string.IsNullOrEmpty(deviceId))
		{
			return null;
		}

		StoreDeviceConfig config = null;

		if(storeDeviceConfigs != null)
		{
			string tempDeviceId;
			for(int i = 0; i < storeDeviceConfigs.Length; i++)
			{
				tempDeviceId = storeDeviceConfigs[i].deviceId;

				if(string.IsNullOrEmpty(tempDeviceId))
				{
					continue;
				}

				if(tempDeviceId.ToUpper() == deviceId.ToUpper())
				{
					config = storeDeviceConfigs[i];
					break;
				}
			}
		}

		return config;
	}

	/// <summary>
	/// Only interstitials are held back by the hours-between-shows rule; banners and buttons ignore
	/// it.
	/// </summary>
	bool CanShowPromotion(SwrvePromotionJson promotion, bool isInterstitial)
	{
		return IsPromotionReady(promotion) && IsPromotionPurchased(promotion) && (isInterstitial ? HasTimeToShowPassed(promotion) : true);
	}

	/// <summary>
	/// Returns false only when a stop list exists and every bundle on it is purchased; with no
	/// list, or one unpurchased bundle, the promotion stays showable.
	/// </summary>
	private bool IsPromotionPurchased(SwrvePromotionJson promotion)
	{
		if (promotion.bundlesToStopShowing != null && promotion.bundlesToStopShowing.Count > 0)
		{
			for (int i = 0; i < promotion.bundlesToStopShowing.Count; i++)
			{
				if (!Singleton<AppManager.DordaTo>.Instance.memoryCard.store.IsBundleIdPurchased(promotion.bundlesToStopShowing[i]))
				{
					return true;
				}
			}

			return false;
		}

		return true;
	}

	/// <summary>
	/// Never shown counts as ready. Otherwise the window must have passed strictly: shown at 10:00
	/// with hoursToNextShow 3 becomes ready only after 13:00.
	/// </summary>
	private bool HasTimeToShowPassed(SwrvePromotionJson promotion)
	{
		ShownPromotionInfo info = Singleton<AppManager.DordaTo>.Instance.memoryCard.store.GetPromotionShownInfo(promotion.uid);

		if (info != null)
		{
			if (info.lastTimeShowed.AddHours(promotion.hoursToNextShow) < UnbiasedTime.Instance.Now())
			{
				return true;
			}

			return false;
		}

		return true;
	}

	/// <summary>
	/// time[0] is the start and time[1] the end, both exclusive. A failed parse leaves
	/// DateTime.MinValue, so a bad start leaves the window open-ended and a bad end means never
	/// ready. The parsed values land in shared fields.
	/// </summary>
	private bool IsPromotionReady(SwrvePromotionJson promotion)
	{
		DateTime.TryParse(promotion.time[0], out fromTime);
		DateTime.TryParse(promotion.time[1], out toTime);

		if(UnbiasedTime.Instance.Now() > fromTime && UnbiasedTime.Instance.Now() < toTime)
		{
			return true;
		}
		return false;

	}

	private List<SwrvePromotionJson> GetSimulatedPromotions()
	{
		List<SwrvePromotionJson> PromotionsResult = new List<SwrvePromotionJson>();

		for(int i = 0; i < simulatedPromotionsAssets.Length; i++)
		{
			TextAsset asset = simulatedPromotionsAssets[i];

			if( asset == null ||
				string.IsNullOrEmpty(asset.text))
			{
				continue;
			}

			// Assets that are null, empty or fail to deserialize are skipped rather than stopping
			// the load.
			SwrvePromotionJson jsonPromotion = JsonReader.Deserialize<SwrvePromotionJson>(asset.text);

			if(jsonPromotion == null)
			{
				continue;
			}

			// This is a promotion for testing. Valid from yesterday until tomorrow.
			jsonPromotion.time[0] = DateTime.UtcNow.AddDays(-1).ToString();
			jsonPromotion.time[1] = DateTime.UtcNow.AddDays(1).ToString();
			jsonPromotion.hoursToNextShow = hoursSimulatedToNextShow;

			PromotionsResult.Add(jsonPromotion);
		}

		return PromotionsResult;
	}

	/// <summary>
	/// Clears the last request's prefabs so a new request does not add onto stale results.
	/// </summary>
	public void RequestDroidBayPromotions()
	{
		droidBayInterstitial.Clear();
		droidBayBottomBanner.Clear();
		LaunchDroidBayPromotions();
	}

	private void LaunchDroidBayPromotions()
	{
		bool isInterstitial = false;
		int promotionsCount = promotions.Count;
		int droidBayElementsCount = 0;
		droidBayContentToLoad = 0;

		// We count the number of prefabs to load first
		for (int i = 0; i < promotionsCount; i++)
		{
			droidBayContentToLoad += promotions[i].droidBayElements.Count;
		}

		for (int i = 0; i < promotionsCount; i++)
		{
			droidBayElementsCount = promotions[i].droidBayElements.Count;
			for (int j = 0; j < droidBayElementsCount; j++)
			{
				isInterstitial = (promotions[i].droidBayElements[j].element == DroidBayElementsType.droidBayInterstitial);

				LoadDroidBayContent(promotions[i], promotions[i].droidBayElements[j].prefab, isInterstitial);
			}
		}
	}

	/// <summary>
	/// Every branch decrements the counter exactly once, whether the prefab loads now, loads later
	/// in a callback, fails, or is filtered out.
	/// </summary>
	private void LoadDroidBayContent(SwrvePromotionJson promotion, string prefab, bool isInterstitial)
	{
		if (CanShowPromotion(promotion, isInterstitial) && CanShowDroidPromotion(promotion))
		{
			if (Singleton<AppManager.DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(promotion.bundle))
			{
				GameObject go = Resources.Load(prefab) as GameObject;

				if(go != null)
				{
					if(isInterstitial)
					{
						droidBayInterstitial.Add(promotion, go);
					}
					else
					{
						droidBayBottomBanner.Add(promotion, go);
					}
				}

				droidBayContentToLoad--;
				CheckDroidBayPromotions();
			}
			else
			{
				Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(promotion.bundle, prefab, delegate (GameObject go)
				{
					if(go != null)
					{
						if(isInterstitial)
						{
							droidBayInterstitial.Add(promotion, go);
						}
						else
						{
							droidBayBottomBanner.Add(promotion, go);
						}
					}

					droidBayContentToLoad--;
					CheckDroidBayPromotions();
				});
			}
		}
		else
		{
			droidBayContentToLoad--;
			CheckDroidBayPromotions();
		}
	}

	private void CheckDroidBayPromotions()
	{
		// Popups open through the window manager, while banners go straight into the window
		// currently shown.
		if(droidBayContentToLoad == 0)
		{
			if (droidBayInterstitial.Count > 0)
			{
				LaunchDroidBayInterstitials();
			}

			if(droidBayBottomBanner.Count > 0)
			{
				LaunchDroidBayBanner();
			}
		}
	}

	private void LaunchDroidBayInterstitials()
	{
		WindowViewConfiguration interstitialConfiguration = new WindowViewConfiguration(new List<object> { droidBayInterstitial });
		Singleton<WindowManager>.Instance.NavigateTo(WindowId.InterstitialPopup, interstitialConfiguration, NavigationActionPriority.ExecuteWhenReady);
	}

	private void LaunchDroidBayBanner()
	{
		DroidBayWindow droidBayWindow = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
		droidBayWindow.AddPromotionBanners(droidBayBottomBanner);
	}

	/// <summary>
	/// Same count-then-load pattern as the droid-bay path, using MapContentToLoad and the two
	/// public map dictionaries.
	/// </summary>
	private void RequestMapPromotions ()
	{
		bool isInterstitial = false;
		int promotionsCount = promotions.Count;
		int mapElementsCount = 0;
		MapInterstitials.Clear ();
		MapButtons.Clear ();
		MapContentToLoad = 0;

		// We count the number of prefabs to load first
		for (int i = 0; i < promotionsCount; i++)
		{
			MapContentToLoad += promotions [i].mapElements.Count;
		}

		for (int i = 0; i < promotionsCount; i++)
		{
			mapElementsCount = promotions [i].mapElements.Count;
			for (int j = 0; j < mapElementsCount; j++)
			{
				isInterstitial = (promotions [i].mapElements [j].element == MapElementsType.mapInterstitial);
				MapContent (promotions [i], promotions [i].mapElements [j].prefab, isInterstitial);
			}
		}
	}

	/// <summary>
	/// Every branch decrements MapContentToLoad once; a null prefab is simply left out of the
	/// dictionaries.
	/// </summary>
	private void MapContent (SwrvePromotionJson promotion, string prefab, bool isInterstitial)
	{
		if (CanShowPromotion (promotion, isInterstitial) && CanShowMapPromotion (promotion))
		{
			if (Singleton<AppManager.DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(promotion.bundle))
			{
				GameObject go = Resources.Load(prefab) as GameObject;

				if(go != null)
				{
					if(isInterstitial)
					{
						MapInterstitials.Add(promotion, go);
					}
					else
					{
						MapButtons.Add(promotion, go);
					}
				}

				MapContentToLoad--;
				CheckMapPromotions ();
			}
			else
			{
				Singleton<RenneZoUtils>.Instance.GetAssetFromBundleAsync<GameObject>(promotion.bundle, prefab, delegate (GameObject go)
				{
					if(go != null)
					{
						if(isInterstitial)
						{
							MapInterstitials.Add(promotion, go);
						}
						else
						{
							MapButtons.Add(promotion, go);
						}
					}

					MapContentToLoad--;
					CheckMapPromotions ();
				});
			}
		}
		else
		{
			MapContentToLoad--;
			CheckMapPromotions ();
		}
	}

	/// <summary>
	/// One element that should not show blocks every droid-bay element of that promotion.
	/// </summary>
	private bool CanShowDroidPromotion(SwrvePromotionJson promotion)
	{
		foreach (DroidBayElement element in promotion.droidBayElements)
		{
			if (!element.HasToShow())
			{
				return false;
			}
		}

		return true;
	}

	private bool CanShowMapPromotion(SwrvePromotionJson promotion)
	{
		foreach (MapElement element in promotion.mapElements)
		{
			// Each map element is checked against the player's current map.
			if (!element.HasToShow(Singleton<AppManager.DordaTo>.Instance.memoryCard.user.GetCurrentMap()))
			{
				return false;
			}
		}

		return true;
	}

	public void LaunchMapInterstitials()
	{
		WindowViewConfiguration interstitialConfiguration = new WindowViewConfiguration(new List<object> { MapInterstitials });
		Singleton<WindowManager>.Instance.NavigateTo(WindowId.InterstitialPopup, interstitialConfiguration, NavigationActionPriority.ExecuteWhenReady);
	}

	/// <summary>
	/// Only buttons launch on their own; map popups stay in MapInterstitials until
	/// LaunchMapInterstitials is called.
	/// </summary>
	private void CheckMapPromotions()
	{
		if (MapContentToLoad == 0 && MapButtons.Count > 0)
		{
			LaunchMapButton ();
		}
	}

	public void LaunchMapButton()
	{
		DroidBayWindow droidBayWindow = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
		droidBayWindow.AddPromotionButton(MapButtons);
	}

	#region OPERATION
	/// <summary>
	/// Each query passes currentStoreDevice, the config CheckPromotions last applied, which is null
	/// when no promotion fits.
	/// </summary>
	public List<VirtualPaymentConfig> GetVirtualPaymentsConfigFromPopUp(string popupId)
	{
		return Singleton<AppManager.DordaTo>.Instance.configuration.store.GetVirtualPaymentsConfigFromPopUp(popupId, currentStoreDevice);
	}

	public List<string> GetAllAppStorePaymentIds()
	{
		return Singleton<AppManager.DordaTo>.Instance.configuration.store.GetAllAppStorePaymentIds(currentStoreDevice);
	}

	public List<AppStorePaymentConfig> GetAppPaymentsConfigFromPopUp(string popupId)
	{
		return Singleton<AppManager.DordaTo>.Instance.configuration.store.GetAppPaymentsConfigFromPopUp(popupId, currentStoreDevice);
	}

	public List<VirtualPaymentItemConfig> GetVirtualPaymentItemsFromStorePayment(string paymentId)
	{
		return Singleton<AppManager.DordaTo>.Instance.configuration.store.GetVirtualPaymentItemsFromStorePayment(paymentId, currentStoreDevice);
	}

	public PaymentPopUpConfig GetVirtualPaymentPopUpConfig(string popupId)
	{
		return Singleton<AppManager.DordaTo>.Instance.configuration.store.GetVirtualPaymentPopUpConfig(popupId, currentStoreDevice);
	}

	public VirtualPaymentConfig GetVirtualPaymentConfig(string virtualPaymentId)
	{
		return Singleton<AppManager.DordaTo>.Instance.configuration.store.GetVirtualPaymentConfig(virtualPaymentId, currentStoreDevice);
	}
	public bool IsFree(string appStorePaymentId)
	{
		return Singleton<AppManager.DordaTo>.Instance.configuration.store.IsFree(appStorePaymentId, currentStoreDevice);
	}

	public AppStorePaymentConfig GetAppPaymentConfig(string appStorePaymentId)
	{
		return Singleton<AppManager.DordaTo>.Instance.configuration.store.GetAppPaymentConfig(appStorePaymentId, currentStoreDevice);
	}
	#endregion

	/// <summary>
	/// Orders by ascending priority: priorities 1 and 5 give -4, so 1 sorts first.
	/// </summary>
	public class PriorityComparer : IComparer<SwrvePromotionJson>
	{
		public int Compare(SwrvePromotionJson x, SwrvePromotionJson y)
		{
			if (x.priority == y.priority)
			{
				if(x.priority == y.priority)
				{
					return 0;
				}else
				{
					return x.priority - y.priority;
				}
			}
			else
			{
				return x.priority - y.priority;
			}
		}
	}
}
