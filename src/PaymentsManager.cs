/*
 * Runs the game's shop: real-money store purchases go through a platform store manager, and
 * virtual purchases spend soft or hard coins through VirtualPaymentsManager. InitComponent creates
 * the store manager from a prefab and attaches an AppStoreEventsListener that reports back into
 * LoadProductsResponse and TransactionResponse. It then loads the shop atlas and requests the
 * product list. Showing a store or buying something is done by coroutines that set a guard flag,
 * start a request or popup, and poll private bool fields each frame until an event handler or
 * timeout clears them. While the promotions controller reports an active promotion, its
 * configuration replaces the store configuration in every lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

/// <summary>
/// Awake fills any unassigned PaymentsPopUpsManager, VirtualPaymentsManager and InternetChecker
/// with GetComponent, so those components are expected on the same GameObject.
/// </summary>
public class PaymentsManager : MonoBehaviour 
{
	#region CONST

	private const string SHOP_ATLAS_LOADER_PATH = "textures/atlas/shop";
	/// <summary>
	/// Name passed to Resources.Load in LoadAtlas, so the prefab must sit at the root of a
	/// Resources folder under exactly this name.
	/// </summary>
	private const string SHOP_ATLAS_LOADER_ASSET = "ShopAtlasLoader";

	/// <summary>
	/// Id of the real-money popup, used by ShowMainStorePopUp and GetMainAppStorePopUpInfoData to
	/// look up its payments in the store or promotion config.
	/// </summary>
	public const string POPUP_ID_MAIN = "main";
	public const string VIRTUAL_POPUP_ID_LIVES = "MoreLives";
	public const string VIRTUAL_POPUP_ID_KEYS = "MoreKeys";
	#endregion

	#region DELEGATES

	/// <summary>
	/// Raised with the store payment id after that payment's virtual items were granted, for paid
	/// transactions and for free claims alike.
	/// </summary>
	public static event System.Action<string> OnAppStoreProductPurchased;
	/// <summary>
	/// Raised by PurchaseVirtualProductPackage with the virtual payment id and the number of coins
	/// actually deducted.
	/// </summary>
	public static event System.Action<string, int> OnVirtualProductPurchased;
	public static event System.Action<int> OnGiftSoftCoins;
	public static event System.Action<int> OnGiftHardCoins;
	/// <summary>
	/// Raised once per granted item in PurchaseVirtualProductsList, so a bundle raises it several
	/// times; gifts and AddMoreMoves add items without raising it.
	/// </summary>
	public static event System.Action<VirtualItemData.VirtualItemIds, int> OnVirtualItemAdded;
	/// <summary>
	/// Arguments are currency, chapter, level and the cost charged; raised only after coins were
	/// consumed and the gate was added.
	/// </summary>
	public static event System.Action<VirtualPaymentCurrencyType, string, int, int> OnPurchasedSoftGate;
	/// <summary>
	/// Raised with the popup id after a virtual store popup closes normally; an early failure while
	/// building the popup does not raise it.
	/// </summary>
	public static event System.Action<string> OnVirtualStoreClosed;

	/// <summary>
	/// Raised once per accepted main-store request, before internet checking starts; a request
	/// rejected as a double press does not raise it.
	/// </summary>
	public static event System.Action OnInitStoreShowing;

	#endregion

	#region PUBLIC VARIABLES

	/// <summary>
	/// Hidden from the Inspector and filled in Awake from the same GameObject when left unset.
	/// </summary>
	[HideInInspector]
	public PaymentsPopUpsManager paymentsPopUpsManager;

    /// <summary>
    /// ConfigureAppStoreManager picks one of these three prefabs and instantiates it as a child of
    /// this object.
    /// </summary>
    public IAppStoreManager simulatedAppStoreManagerPrefab;

    public IAppStoreManager deviceAppStoreManagerPrefab;

	public IAppStoreManager amazonAppStoreManagerPrefab;

    /// <summary>
    /// Overwritten by Configure with the DeviceConfig of the loaded store configuration whenever
    /// that configuration exists.
    /// </summary>
    public StoreDeviceConfig debugStoreConfig;

    /// <summary>
    /// Serialized, but ConfigureLogs replaces its value from the DebugController when InitComponent
    /// runs.
    /// </summary>
    public bool logPayments;

	#endregion

	#region PRIVATE VARIABLES	

	/// <summary>
	/// Seconds to wait before both the product-list request and a purchase transaction are treated
	/// as timed out.
	/// </summary>
	private const float TIMEOUT_VALUE = 10.0f;

    /// <summary>
    /// PlayerPrefs key; a stored value of 1 means the in-app notification popup has already been
    /// shown and will not be shown again.
    /// </summary>
    private const string PP_IN_APP_SHOWED = "PaymentsInAppShowed";

    /// <summary>
    /// Fallback item name used by GenerateFormatedDescription when a payment config has no
    /// itemName.
    /// </summary>
    private const string ITEM_NAME_DEFAULT = "this item";

    /// <summary>
    /// Key passed to DebugController.ShowLogs to decide whether payment logging is on.
    /// </summary>
    private const string LOG_PAYMENTS = "LogPayments";

	/// <summary>
	/// Created by GenerateAppStoreManager; RequestLoadProducts and RequestPurchaseProduct call it
	/// without a null check.
	/// </summary>
	private IAppStoreManager appStoreManager;
	
	private VirtualPaymentsManager virtualPaymentsManager;

	/// <summary>
	/// May be set in the Inspector, but LoadAtlas replaces it with an instance of the Resources
	/// prefab.
	/// </summary>
	[SerializeField]
	private ShopAtlasLoader atlasLoader;

    private InternetChecker internetChecker;

	/// <summary>
	/// Both readiness flags must be true, and no product request may be pending, for
	/// IsAppStoreReady to pass.
	/// </summary>
	private bool appStoreManagerReady;
	private bool atlasLoaderReady;
    /// <summary>
    /// Ids sent in the latest product request; AddFreeProducts walks this list when the response
    /// arrives.
    /// </summary>
    private List<string> allProductIds;
    /// <summary>
    /// Products returned by the store plus synthesised free entries; set to null when a request
    /// starts with clearData, so lookups return nothing until the response.
    /// </summary>
    private List<ProductInfo> productList;
	/// <summary>
	/// Ids of virtual popups currently open, so the same id cannot be opened twice while different
	/// ids can be open together.
	/// </summary>
	private HashSet<string> virtualPopUpsRunning = new HashSet<string>();

    /// <summary>
    /// True from RequestLoadProducts until LoadProductsResponse or the request timeout; while true,
    /// new requests are ignored and app-store purchases are refused.
    /// </summary>
    public bool requestingProductList;

    /// <summary>
    /// The closed flags start true so a wait loop never blocks before its popup has been shown.
    /// </summary>
    private bool closedAppStorePopUp = true;
    private bool appStoreShowing;
    private bool purchasingAppStore;

    /// <summary>
    /// True from RequestPurchaseProduct until a success, a delayed failure or the purchase timeout;
    /// PurchaseAppStoreProductLogic polls it.
    /// </summary>
    private bool requestingTransaction;
    /// <summary>
    /// Reset before each purchase request and set on success; DelayedPurchaseFail checks it to
    /// cancel a failure that was followed by a success.
    /// </summary>
    private bool currentTransactionOK;
    /// <summary>
    /// Keeps at most one DelayedPurchaseFail coroutine running, however many failure callbacks
    /// arrive.
    /// </summary>
    private bool inDelayedPurchaseFailCoroutine;
    
	private bool closedVirtualStorePopUp = true;
	private bool purchasingVirtual;

    private bool closedInAppNotifyPopUp = true;
	/// <summary>
	/// True while the purchase-confirmation dialog is open; the virtual purchase coroutines wait on
	/// it.
	/// </summary>
	private bool showingVirtualPurchaseOkTransaction;

    /// <summary>
    /// internetChecking is true while a check is running; internetOK holds that check's result and
    /// is reset to false when a new check starts.
    /// </summary>
    private bool internetChecking;
    private bool internetOK;

    /// <summary>
    /// Set only by a successful TransactionResponse, so free claims leave it unchanged.
    /// </summary>
    private string lastSuccessAppStorePaymentId;

	#endregion
    ////////////////////////////////////////
    #region ACCESSORS

    public string LastSuccessAppStorePaymentId
    {
        get { return lastSuccessAppStorePaymentId; }
    }
	#endregion
    ////////////////////////////////////////
    #region MONOBEHAVIOUR 

    private void Awake() 
	{
		// Each lookup runs only when the field is still null, so Inspector assignments are kept; a
		// missing component leaves the field null.
		if(paymentsPopUpsManager == null)
		{
			paymentsPopUpsManager = GetComponent<PaymentsPopUpsManager>();
		}

        if (virtualPaymentsManager == null)
		{
			virtualPaymentsManager = GetComponent<VirtualPaymentsManager>();
		}

        if (internetChecker == null)
        {
            internetChecker = GetComponent<InternetChecker>();
        }
	}

    /// <summary>
    /// Must run after Awake. Configure creates appStoreManager, which RequestLoadProducts calls
    /// into, so this order matters; logging is configured first so later steps can log.
    /// </summary>
    public void InitComponent()
    {
		ConfigureLogs();
        Configure();

        // Load products
		RequestLoadProducts();
    }

	void OnApplicationPause(bool pauseStatus)
	{
		// On resume from pause, products are fetched again only when DordaTo is ready and the list
		// is missing or empty; a request already running makes RequestLoadProducts return at once.
		if(!pauseStatus)
		{
			if(DordaTo.isReady)
			{
				if(productList == null || productList.Count == 0)
				{
					RequestLoadProducts();
				}
			}
		}
	}

    private void OnDestory()
    {
        // Removes this object's handlers from the popup manager and the internet checker when they
        // exist.
        if (paymentsPopUpsManager != null)
		{
            paymentsPopUpsManager.OnVirtualStoreClosed -= HandleOnVirtualStoreClosed;
            paymentsPopUpsManager.OnStoreClosed -= HandleOnStoreClosed;
			paymentsPopUpsManager.OnDialogOkClosed -= HandleOnDialogOkClosed;
            paymentsPopUpsManager.OnInAppNotifyClosed -= HandleOnInAppNotifyClosed;
        }

        if(internetChecker != null)
        {
            internetChecker.OnInternetCheckerDone -= HandleOnInternetCheckerDone;
        }
    }
	#endregion
    ////////////////////////////////////////
    #region PUBLIC METHODS

    // It returns products accepted by the store
    public void LoadProductsResponse(List<ProductInfo> products, bool success)
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Load product response: success = " + success + " </color>");
        }

        if (success)
        {
            // The store's list replaces the current one, and AddFreeProducts then appends an entry
            // for every configured free product, so the empty-list warning appears only when
            // neither source gave anything.
            productList = products;
			AddFreeProducts();


			if(productList == null || productList.Count == 0)  
			{
				Debug.LogWarning("[PaymentsManager] Error loading products: Empty product list");
			}
        }
        else
        {
            Debug.LogWarning("[PaymentsManager] Error loading products: Response error");
        }
        // Cleared on both outcomes; this ends the wait in ShowAppStorePopUpLogic and lets
        // IsAppStoreReady pass again.
        requestingProductList = false;
    }

	/// <summary>
	/// Appends a ProductInfo with price "0" and isFree set for each requested id that the config
	/// marks free, so free items can be found by GetProductInfo and shown even though the platform
	/// store did not return them. The promotion config decides while a promotion is active, and the
	/// store config otherwise.
	/// </summary>
	private void AddFreeProducts()
	{
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		for (int i = 0; i < allProductIds.Count; i++) {
			AppStorePaymentConfig appConfig=null;
			if(DordaTo.Instance.promotionsController.HasPromotion)
			{
				if(DordaTo.Instance.promotionsController.IsFree(allProductIds[i]))
				{
					appConfig = DordaTo.Instance.promotionsController.GetAppPaymentConfig (allProductIds[i]);
				}
			}
			else
			{
				if(storeConfig.IsFree(allProductIds[i], null))
				{
                    appConfig = storeConfig.GetAppPaymentConfig(allProductIds[i], null);
				}
			}
			if(appConfig != null)
			{
                // The synthesised entry takes its id and title from appStorePaymentId and its
                // description from the payment config, with empty currency and country codes.
                productList.Add(new ProductInfo());
                productList[productList.Count - 1].productId = appConfig.appStorePaymentId;
                productList[productList.Count - 1].currencyCode = string.Empty;
                productList[productList.Count - 1].formattedPrice = "0";
                productList[productList.Count - 1].price = "0";
                productList[productList.Count - 1].countryCode = string.Empty;
                productList[productList.Count - 1].isFree = true;
                productList[productList.Count - 1].description = appConfig.description;
                productList[productList.Count - 1].title= appConfig.appStorePaymentId;
			}
		}
	}

    // It returns transaction result
    public void TransactionResponse(string appStorePaymentId, bool success)
    {
        if(logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Transaction response: productId = " + appStorePaymentId + " success = " + success + " </color>");
        }

        // A success grants the items at once and refreshes the product list; a failure is only
        // acted on after DelayedPurchaseFail's grace period.
        if (success)
        {
            currentTransactionOK = true;
            lastSuccessAppStorePaymentId = appStorePaymentId;
            // Items are granted before the product list is reloaded; RequestLoadProducts clears
            // productList, so the store popup shows nothing until the reload completes.
            PurchaseVirtualProductsFromAppStoreId(appStorePaymentId);
            RequestLoadProducts();
            // Clearing this ends the wait loop in PurchaseAppStoreProductLogic.
            requestingTransaction = false;
        }
        else
        {
            // Later failure callbacks while the grace period runs are dropped, because the running
            // coroutine already covers them.
            if(!inDelayedPurchaseFailCoroutine)
            {
                inDelayedPurchaseFailCoroutine = true;
                StartCoroutine(DelayedPurchaseFail());
            }
        }
    }

    /// <summary>
    /// Waits about one second, polling each frame, and reports the failure only if no success
    /// arrived meanwhile. At 60 frames per second the loop runs about 61 frames before accum passes
    /// 1.0. requestingTransaction stays true during this time, so the purchase coroutine keeps
    /// waiting.
    /// </summary>
    private IEnumerator DelayedPurchaseFail()
    {
        float accum = 0.0f;
        while(accum <= 1.0f)
        {
            yield return null;

            if(currentTransactionOK)
            {
                break;
            }

            accum += Time.deltaTime;
        }

        if(!currentTransactionOK)
        {
            TransactionResponseFail();
        }

        // Cleared on both the cancel path and the report path, so a later failure can start a new
        // grace period.
        inDelayedPurchaseFailCoroutine = false;
    }

    /// <summary>
    /// Shows the store error popup, reloads products and releases the purchase coroutine's wait.
    /// </summary>
    private void TransactionResponseFail()
    {
        Debug.LogWarning("[PaymentsManager] Error in transaction: Transaction failed");
        paymentsPopUpsManager.ShowStoreErrorPopUp();
        RequestLoadProducts();
        requestingTransaction = false;
    }

    #region PUBLIC METOHDS - VIRTUAL ITEMS CONFIG

    /// <summary>
    /// Returns null when the id is empty, the store config is missing, or the payment has no
    /// virtual items.
    /// </summary>
    public VirtualPaymentConfig GetVirtualProductConfig(string virtualPaymentId)
	{
		VirtualPaymentConfig config = null;
		if(GetPurchaseVirtualProductData(virtualPaymentId, out config))
		{
			return config;
		}
		return null; 
	}
	
	#endregion
	#region PUBLIC METOHDS - REAL MONEY STORE

	/// <summary>
	/// Each exit of the started coroutine removes the CheckingInternet input lock context,
	/// including the double-press, no-internet and bad-configuration exits.
	/// </summary>
	public void ShowMainStorePopUp()
    {
        StartCoroutine(ShowAppStorePopUpLogic(POPUP_ID_MAIN));
    }

	/// <summary>
	/// isFree only takes the free path when the config also marks the payment free; otherwise the
	/// normal paid purchase flow runs.
	/// </summary>
	public void PurchaseStoreProduct(string paymentId,bool isFree)
	{
		StartCoroutine(PurchaseAppStoreProductLogic(paymentId,isFree));
	}

	/// <summary>
	/// Linear search by productId that skips null entries; returns null when the id is empty, no
	/// list is loaded, or nothing matches.
	/// </summary>
	public ProductInfo GetProductInfo(string appStorePaymentId)
	{	
		if(string.IsNullOrEmpty(appStorePaymentId) || productList == null)
		{
			return null;
		}
        
		for(int i = 0, count = productList.Count; i < count; ++i)
		{
			ProductInfo productInfo = productList[i];
			if(productInfo == null)
			{
				continue;
			}
			
			if(productInfo.productId == appStorePaymentId)
			{
				return productInfo;
			}
		}
		
		return null;
	}

	#endregion
	#region PUBLIC METOHDS - VIRTUAL STORE

	/// <summary>
	/// Builds the main popup's item data without showing anything; returns null when the store is
	/// not ready or the configuration produces no items.
	/// </summary>
	public List<AppStorePopUpItemInfo> GetMainAppStorePopUpInfoData()
	{
		List<AppStorePopUpItemInfo> itemsInfo = null;
		if(!GetAppStorePopUpInfoData(POPUP_ID_MAIN,out itemsInfo))
		{
			return null;
		}
		
		return itemsInfo;
	}

    public void ShowVirtualStore(string virtualPopUpId)
	{
		StartCoroutine(ShowVirtualStorePopUpLogic(virtualPopUpId));
	}

    /// <summary>
    /// The popup id comes from SoftLoseController; an empty id logs a warning and nothing is shown.
    /// </summary>
    public void ShowSoftLoseVirtualStore()
    {
        string popUpId = Singleton<SoftLoseController>.Instance.GetNextPopUpId();
        if(string.IsNullOrEmpty(popUpId))
        {
            Debug.LogWarning("[PaymentsManager] Error getting pop up id for soft lose");
            return;
        }
        ShowVirtualStore(popUpId);
    }

    /// <summary>
    /// The cost is worked out from the payment config by GetVirtualPaymentPackageCost.
    /// </summary>
    public void PurchaseVirtualProduct(string virtualPaymentId, bool showDialogOkAfterBuy = false)
    {
        StartCoroutine(PurchaseVirtualProductLogic(virtualPaymentId, showDialogOkAfterBuy));
    }

    /// <summary>
    /// Uses the cost given by the caller instead of the configured one.
    /// </summary>
    public void PurchaseVirtualProduct(string virtualPaymentId, int cost, bool showDialogOkAfterBuy = false)
    {
        StartCoroutine(PurchaseVirtualProductLogic(virtualPaymentId, cost, showDialogOkAfterBuy));
    }

	/// <summary>
	/// A negative cost from VirtualPaymentsManager is clamped to 0, so -1 becomes 0.
	/// </summary>
	public int GetSoftGateCost(string chapterName, int levelNumber)
	{
		if(virtualPaymentsManager == null)
		{
			return 0;
		}
		
		int cost = virtualPaymentsManager.GetSoftGateCost(chapterName, levelNumber);
		if(cost < 0)
		{
			return 0;
		}
		
		return cost;
	}

	/// <Summary>Purchase level with soft coin or hard coin.</Summary>
	public bool PurchaseSoftGate(VirtualPaymentCurrencyType currencyType, string chapterName, int levelNumber)
	{
		// Fails without charging when there is no VirtualPaymentsManager.
		if(virtualPaymentsManager == null)
		{
			return false;
		}
		
		// The cost is fixed before the closure is built, so the event reports the amount that was
		// charged.
		int cost = GetSoftGateCost(chapterName, levelNumber);
		System.Action purchaseAction = delegate()
		{
			AddSoftGate(chapterName, levelNumber);
			if(OnPurchasedSoftGate != null)
			{
				OnPurchasedSoftGate(currencyType, chapterName, levelNumber, cost);
			}
		};
		
		// The closure runs only after coins were consumed. Passing false keeps the current popup
		// open; with too few coins, the store for that currency opens instead.
		bool purchased = PurchaseVirtualProductByCurrency(currencyType, cost, purchaseAction, false);
		return purchased;
	}

	/// <Summary>Purchase level with soft coin or hard coin. Send cost by parameter.</Summary>
	public bool PurchaseSoftGate(VirtualPaymentCurrencyType currencyType, int cost, string chapterName, int levelNumber)
	{
		if(virtualPaymentsManager == null)
		{
			return false;
		}
		
		System.Action purchaseAction = delegate()
		{
			AddSoftGate(chapterName, levelNumber);
			if(OnPurchasedSoftGate != null)
			{
				OnPurchasedSoftGate(currencyType, chapterName, levelNumber, cost);
			}
		};
		
		// A currency type other than HARD_CURRENCY or SOFT_CURRENCY returns false without charging
		// or running any action.
		bool purchased = PurchaseVirtualProductByCurrency(currencyType, cost, purchaseAction, false);
		return purchased;
	}

	/// <summary>
	/// Converts the requested soft-coin amount to a hard-coin price and spends hard coins. The
	/// current popup closes on success, and the main store opens when hard coins are short.
	/// </summary>
	public void PurchaseSoftCoin(int amount)
	{
		int cost = virtualPaymentsManager.ConvertSoftCoinToHardCoin(amount);
		System.Action purchaseAction = delegate()
		{
            AddCoins(VirtualPaymentCurrencyType.SOFT_CURRENCY, amount);
		};
		PurchaseVirtualProductWithHardCurrency(cost, purchaseAction);
	}

	/// <summary>
	/// Gifts add coins directly and raise their own event rather than OnVirtualItemAdded.
	/// </summary>
	public void GiftSoftCoins(int amount)
	{
		virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.SOFT_COIN, amount);
		if(OnGiftSoftCoins != null)
		{
			OnGiftSoftCoins(amount);
		}
	}
	
	public void GiftHardCoins(int amount)
	{
		virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.HARD_COIN, amount);
		if(OnGiftHardCoins != null)
		{
			OnGiftHardCoins(amount);
		}
	}

	/// <summary>
	/// The power-up is given by name, through the string overload of AddVirtualProduct.
	/// </summary>
	public void GiftPowerUp(string powerUpName, int amount)
	{
		virtualPaymentsManager.AddVirtualProduct(powerUpName, amount);
	}

    /// <summary>
    /// Always adds exactly 5 moves.
    /// </summary>
    public void AddMoreMoves()
    {
        virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.MOVES, 5);
    }
	#endregion
	#endregion
    ////////////////////////////////////////
    #region CONFIG METHODS

    void Configure()
    {
        ConfigureAppStoreManager();

        LoadAtlasLoader();

        // Reading the store config here assumes DordaTo.Instance is already set, because
        // GetStoreConfig dereferences it directly.
        Core.Json.Areas.Store storeConfig = GetStoreConfig();
        if(storeConfig != null)
        {
            debugStoreConfig = storeConfig.DeviceConfig;
        }
    }

	/// <summary>
	/// The atlas itself loads later, once DordaTo is ready, in GenerateAtlasLoader.
	/// </summary>
	public void LoadAtlasLoader()
	{
		StartCoroutine(GenerateAtlasLoader());
	}

    void ConfigureAppStoreManager()
    {
        // The simulator prefab wins when useSimulator is set; otherwise the device prefab is used
        // unless useAmazon is set.
        bool useSimulator = false;

        bool useAmazon = false;
        
        IAppStoreManager prefab = null; 
        if(useSimulator)
        {
            prefab = simulatedAppStoreManagerPrefab;
        }
       
        else if (!useAmazon)
        {
            prefab = deviceAppStoreManagerPrefab;
            
        }
        else
        {
            prefab = amazonAppStoreManagerPrefab;
        }
        
        
        GenerateAppStoreManager(prefab);
            
        // The ready flag is set even when GenerateAppStoreManager returned early for a null
        // prefab.
        appStoreManagerReady = true;
    }

	/// <summary>
	/// Instantiates the prefab under this transform and adds an AppStoreEventsListener configured
	/// with the new manager and this object, which is the path that reaches LoadProductsResponse
	/// and TransactionResponse.
	/// </summary>
	void GenerateAppStoreManager(IAppStoreManager appStoreManagerPrefab)
    {
        if(appStoreManagerPrefab == null)
        {
            return;
        }

        GameObject goAppStoreManager = (GameObject)Instantiate(appStoreManagerPrefab.gameObject);
        goAppStoreManager.transform.SetParent(transform);
        
        // This local hides the field of the same name until it is copied into the field at the
        // end.
        IAppStoreManager appStoreManager = goAppStoreManager.GetComponent<IAppStoreManager>();
        AppStoreEventsListener appStoreEventsListener = goAppStoreManager.AddComponent<AppStoreEventsListener>();
        appStoreEventsListener.Configure(appStoreManager, this);

        this.appStoreManager = appStoreManager;
    }

	public IEnumerator GenerateAtlasLoader()
	{
        // Polls every frame until DordaTo is ready, then loads the atlas unless
        // AddPromotionsToAtlas already did so.
        while (!DordaTo.isReady)
        {
            yield return null;
        }

		if(!atlasLoaderReady)
		{
			LoadAtlas();
		}
	}

	public bool IsAtlasLoader()
	{
		if(atlasLoader != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Loads the atlas right away if needed, then adds the sprite only when it is not already in
	/// BundlesSprites.
	/// </summary>
	public void AddPromotionsToAtlas(Sprite sprite)
	{
		if(!atlasLoaderReady)
		{
			LoadAtlas();
		}
		if(atlasLoader!=null&&!atlasLoader.BundlesSprites.Contains(sprite))
		{
			atlasLoader.BundlesSprites.Add(sprite);
		}
	}

	/// <summary>
	/// If the Resources prefab is missing, atlasLoaderReady stays false, so IsAppStoreReady fails
	/// and the main store shows its error popup.
	/// </summary>
	void LoadAtlas()
	{
		GameObject atlasLoaderAsset = Resources.Load (SHOP_ATLAS_LOADER_ASSET) as GameObject;
		if(atlasLoaderAsset!=null)
		{
			atlasLoaderAsset = Instantiate(atlasLoaderAsset, transform) as GameObject;
			atlasLoader = atlasLoaderAsset.GetComponent<ShopAtlasLoader>();
			atlasLoaderReady = true;
		}
	}

	
	void ConfigureLogs()
	{
		// Uses the DebugController singleton, so it must exist when InitComponent runs.
		logPayments = Singleton<DebugController>.Instance.ShowLogs(LOG_PAYMENTS);
	}

	#endregion
	#region REAL MONEY STORE METHODS

	/// <summary>
	/// Steps in order: reject a double press, check the internet, reload products if none are
	/// loaded, build the item list, show the one-time notification, then show the store and wait
	/// for it to close. Each failure clears appStoreShowing before leaving so a later request can
	/// run.
	/// </summary>
	IEnumerator ShowAppStorePopUpLogic(string popupId)
	{
		if(appStoreShowing)
		{
			// Validation,to avoid double press
			Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
			yield break;
		}
		
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] Init show app store </color>");
		}
		
		appStoreShowing = true;

		if(OnInitStoreShowing != null)
		{
			OnInitStoreShowing();
		}
		
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] Internet checking </color>");
		}

		// When there is no InternetChecker this does nothing, so internetChecking stays false and
		// internetOK keeps its earlier value, which starts false.
		StartInternetChecking();
		
		// Wait for internet checking
		while (internetChecking)
		{
			yield return null;
		}
		
		if(!internetOK)
		{
			if(logPayments)
			{
				Debug.Log("<color=yellow>[PaymentsManager] Error: No internet conection </color>");
			}
			
			appStoreShowing = false;
			paymentsPopUpsManager.ShowInternetConnectionErrorPopUp();
			Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
			yield break;
		}
		
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] OK internet connection </color>");
		}
		
		// Check product list
		if(productList == null || productList.Count == 0)
		{
			if(logPayments)
			{
				Debug.Log("<color=yellow>[PaymentsManager] Empty products list. Request again </color>");
			}
			
			RequestLoadProducts();
			
			// Wait for resquest product
			while(requestingProductList)
			{
				yield return null;
			}
		}
		else
		{
			if(logPayments)
			{
				Debug.Log("<color=yellow>[PaymentsManager] NOT Empty products list</color>");
			}
		}
		
		// Check pop up info configuration and get info
		List<AppStorePopUpItemInfo> itemsInfo = null;
		// This also fails while a product request is still pending, because IsAppStoreReady
		// requires requestingProductList to be false.
		if(!GetAppStorePopUpInfoData(popupId, out itemsInfo))
		{
			if(logPayments)
			{
				Debug.Log("<color=yellow>[PaymentsManager] Error: Wrong configuration or empty products list </color>");
			}
			
			appStoreShowing = false;
			paymentsPopUpsManager.ShowStoreErrorPopUp();
			Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);

			yield break;
		}
		
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] Correct product configuration </color>");
		}
		
		// In app notification
		ManageInAppNotification();
		while(!closedInAppNotifyPopUp)
		{
			yield return null;
		}
		
		// Show app store pop up. It is filled with info until app store pop up is closed 
		ShowStorePopUp(popupId, itemsInfo);
		while(!closedAppStorePopUp)
		{
			yield return null;
		}
		
		appStoreShowing = false;
		Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.CheckingInternet);
		
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] Finish show app store </color>");
		}
	}
	
	/// <summary>
	/// Fails in this order: store not ready or empty id, missing store config, no payments for the
	/// popup, no products loaded, and no item buildable. Every failure sets itemsInfo to null.
	/// </summary>
	bool GetAppStorePopUpInfoData(string popupId, out List<AppStorePopUpItemInfo> itemsInfo)
	{
		if(!IsAppStoreReady() || string.IsNullOrEmpty(popupId))
		{
			Debug.LogWarning("[PaymentsManager] Wrong app store request for showing store");
			itemsInfo = null;
			return false;
		}
		
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(storeConfig == null)
		{
			Debug.LogWarning("[PaymentsManager] Wrong configuration");
			itemsInfo = null;
			return false;
		}

        List<AppStorePaymentConfig> paymentsConfig = null;
        if (DordaTo.Instance.promotionsController.HasPromotion)
        {
            paymentsConfig = DordaTo.Instance.promotionsController.GetAppPaymentsConfigFromPopUp(popupId);
        }
        else
        {
            paymentsConfig = storeConfig.GetAppPaymentsConfigFromPopUp(popupId,null);
        }
		
		if(paymentsConfig==null)
		{
			Debug.LogWarning("[PaymentsManager] Wrong configuration");
			itemsInfo = null;
			return false;
		}
		
		if(productList == null || productList.Count == 0)
		{
			Debug.LogWarning("[PaymentsManager] Products list empty");
			itemsInfo = null;
			return false;
		}
		
		itemsInfo = GenerateStoreItemsInfo(paymentsConfig);
		if(itemsInfo == null || itemsInfo.Count == 0)
		{
			Debug.LogWarning("[PaymentsManager] Store info for pop up is empty");
			
			itemsInfo = null;
			return false;
		}	
		
		return true;
	}

	/// <summary>
	/// All three conditions must hold: store manager created, shop atlas loaded, and no product
	/// request in flight.
	/// </summary>
	bool IsAppStoreReady()
	{
		return appStoreManagerReady && atlasLoaderReady && !requestingProductList;
	}
	
	/// <summary>
	/// Ignored while a request is pending. With clearData the old list is dropped at once; the ids
	/// come from the promotion config when one is active, otherwise from the store config.
	/// </summary>
	public void RequestLoadProducts(bool clearData=true)
	{
        if (requestingProductList)
		{
			return;
		}

        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Requesting products </color>");
        }
		
		// The flag is set before the config checks, so each early return has to clear it again.
		requestingProductList = true;
        if (clearData)
		    productList = null;
		
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(storeConfig == null)
		{
			Debug.LogWarning("[PaymentsManager] Error requesting products. Wrong configuration");
			
			requestingProductList = false;
			
			return;
		}
		
		allProductIds = null;
		if(DordaTo.Instance.promotionsController.HasPromotion)
		{
			allProductIds=DordaTo.Instance.promotionsController.GetAllAppStorePaymentIds();
		}
		else
		{
			allProductIds = storeConfig.GetAllAppStorePaymentIds(null);
		}
		if(allProductIds==null)
		{
			Debug.LogWarning("[PaymentsManager] Error requesting products. Wrong configuration");
			
			requestingProductList = false;
			
			return;
		}
		
		// The reply arrives through AppStoreEventsListener as LoadProductsResponse.
		appStoreManager.RequestProducts(allProductIds.ToArray());

		// Each request starts its own timer, which clears the pending flag after TIMEOUT_VALUE
		// seconds if no response came.
		StartCoroutine(StartRequestProductTimeoutChecking());
	}

	/// <summary>
	/// Skips null configs, payments not yet unlocked and payments that cannot be built, such as
	/// those without store product info or bundles already bought.
	/// </summary>
	List<AppStorePopUpItemInfo> GenerateStoreItemsInfo(List<AppStorePaymentConfig> paymentsConfig)
	{
		if(paymentsConfig == null)
		{
			return null;
		}
		
		List<AppStorePopUpItemInfo> itemsInfo = new List<AppStorePopUpItemInfo>();
		for(int i = 0, count = paymentsConfig.Count; i < count; ++i)
		{
			AppStorePaymentConfig paymentConfig = paymentsConfig[i];
			if(paymentConfig == null)
			{
				continue;
			}

			if(!IsPaymentActive(paymentConfig))
			{
				continue;
			}

			AppStorePopUpItemInfo itemInfo = GenerateStoreItemsInfo(paymentConfig);
			if(itemInfo == null)
			{
				continue;
			}
			
			itemsInfo.Add(itemInfo);
		}
		
		return itemsInfo;
	}

    /// <summary>
    /// A payment stays active once it was saved active, regardless of later progress. Without
    /// minSceneAndLevel it is active but not saved. With an empty chapter it is active. In the
    /// player's current chapter it is active when the level is 0 or less, or at most the farthest
    /// finished level plus 2; any other chapter makes it inactive. Returns false when the
    /// BlackBoard singleton is not valid.
    /// </summary>
    bool IsPaymentActive(AppStorePaymentConfig paymentConfig)
    {
        if (paymentConfig == null || !Singleton<ObnoNex.blackBoard.BlackBoard>.IsInstanceValid)
        {
            return false;
        }

        string productId = paymentConfig.appStorePaymentId;
        if (string.IsNullOrEmpty(productId))
        {
            return false;
        }
        
        if (IsProductIdActive(productId))
        {
            return true;
        }

        SceneAndLevelConfig config = paymentConfig.minSceneAndLevel;
        if(config == null)
        {
            return true;
        }

        bool isActive = false;
        string miniganeChapter = config.chapterName;
        int miniganeLevel = config.level;

        string currentChapter = DordaTo.Instance.memoryCard.user.GetCurrentMap();
        // For example, a farthest finished level of 10 gives 12, so a config level of 12 unlocks
        // while 13 does not.
        int lastLevelCompleted = DordaTo.Instance.memoryCard.progression.FarthestLevelFinished(currentChapter, "coreMemories") + 2;

        if (string.IsNullOrEmpty(miniganeChapter))
        {
            isActive = true;
        }
        else if(miniganeChapter == currentChapter)
        {
            if (miniganeLevel <= 0)
            {
                isActive = true;
            }
            else if (miniganeLevel <= lastLevelCompleted)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
        }
        else
        {
            isActive = false;
        }

        if (isActive)
        {
            // Saving the product id makes the unlock permanent, because IsProductIdActive is
            // checked first on the next call.
            SaveProductIdActive(productId);
        }

        return isActive;
    }

	/// <summary>
	/// Returns null when there is no store product info or there are no virtual items. A single
	/// item builds a single entry; two or more build a bundle entry.
	/// </summary>
	AppStorePopUpItemInfo GenerateStoreItemsInfo(AppStorePaymentConfig paymentConfig)
	{
		if(paymentConfig == null)
		{
			return null;
		}
		
		string appStorePaymentId = paymentConfig.appStorePaymentId;
		ProductInfo productInfo = GetProductInfo(appStorePaymentId);
		if(productInfo == null)
		{
			return null;
		}
		
		VirtualPaymentItemConfig[] virtualPayments = paymentConfig.virtualPayments;
		if(virtualPayments == null || virtualPayments.Length <= 0)
		{
			return null;
		}
		
		if(virtualPayments.Length == 1)
		{
			return GenerateSingleStoreItemInfo(paymentConfig, productInfo, virtualPayments[0]);
		}
		
		return GenerateBundleStoreItemInfo(paymentConfig, productInfo, virtualPayments);
	}

	/// <summary>
	/// Shows the store's formatted price as is, so a synthesised free product displays "0".
	/// </summary>
	SingleAppStorePopUpItemInfo GenerateSingleStoreItemInfo(AppStorePaymentConfig paymentConfig, ProductInfo productInfo, VirtualPaymentItemConfig virtualPayment)
	{
		if(paymentConfig == null || productInfo == null || virtualPayment == null)
		{
			return null;
		}

		string paymentId = paymentConfig.appStorePaymentId;
		string description = paymentConfig.GetDescription();
		Sprite image = GenerateAppStoreSprite(paymentConfig.imageAtlasKey);
		string formatedPrice = productInfo.formattedPrice;
		int amount = virtualPayment.amount;
		string offerText = paymentConfig.GetOfferText();
		
		SingleAppStorePopUpItemInfo itemInfo = new SingleAppStorePopUpItemInfo();
		itemInfo.paymentId = paymentId;
		itemInfo.descrition = description;
		itemInfo.amount = amount;
		itemInfo.image = image;
		itemInfo.formatedPrice = formatedPrice;
		itemInfo.bestOffer = paymentConfig.bestOffer;
		itemInfo.mostPopular = paymentConfig.mostPopular;
		itemInfo.offerText = offerText;
		itemInfo.promotionOffer = paymentConfig.promotionOffer;
		itemInfo.promotionOfferText = paymentConfig.promotionOfferText;
		itemInfo.promotionOfferSubText = paymentConfig.promotionOfferSubText;
		
		return itemInfo;
	}

	/// <summary>
	/// Bundles already bought return null and drop out of the list. Free bundles show the localized
	/// claim label in place of a price.
	/// </summary>
	BundleAppStorePopUpItemInfo GenerateBundleStoreItemInfo(AppStorePaymentConfig paymentConfig, ProductInfo productInfo, VirtualPaymentItemConfig[] virtualPayments)
	{
		if(paymentConfig == null || productInfo == null || virtualPayments == null)
		{
			return null;
		}
		
		string paymentId = paymentConfig.appStorePaymentId;
		string description = paymentConfig.GetDescription();
		Sprite image = GenerateAppStoreSprite(paymentConfig.imageAtlasKey);
        string formatedPrice = string.Empty;
        
        if (productInfo.isFree)
        {
            formatedPrice = DordaTo.Instance.localization.Get("pre_registration_bundle_claim_button");
        }
        else
        {
			formatedPrice = productInfo.formattedPrice;
        }
		
		string offerText = paymentConfig.GetOfferText();

        if (IsBundlePurchased(paymentId))
        {
            return null;
        }

		BundleAppStorePopUpItemInfo itemInfo = new BundleAppStorePopUpItemInfo();
		itemInfo.paymentId = paymentId;
		itemInfo.descrition = description;
		itemInfo.image = image;
		itemInfo.formatedPrice = formatedPrice;
        itemInfo.isFree = productInfo.isFree;
        itemInfo.bestOffer = paymentConfig.bestOffer;
		itemInfo.mostPopular = paymentConfig.mostPopular;
		itemInfo.promotionOffer = paymentConfig.promotionOffer;
		itemInfo.promotionOfferText = paymentConfig.promotionOfferText;
		itemInfo.promotionOfferSubText = paymentConfig.promotionOfferSubText;
		itemInfo.offerText = offerText;
		
		// Each virtual item becomes a sub-item with its own amount, formatted text and shop-atlas
		// image.
		for(int i = 0, count = virtualPayments.Length; i < count; ++i)
		{
			VirtualPaymentItemConfig virtualPayment = virtualPayments[i];
			BundlePopUpSubItemInfo subItemInfo = new BundlePopUpSubItemInfo();
			subItemInfo.amount = virtualPayment.amount;
			subItemInfo.formattedAmount = GetFormattedAmount(virtualPayment);
			subItemInfo.image = GenerateAppStoreSprite(virtualPayment.imageAtlasKey);
			
			itemInfo.subItems.Add(subItemInfo);
		}
		
		return itemInfo;
	}

    /// <summary>
    /// Only INFINITE_LIFES items get text, built from their amount; every other item id gives an
    /// empty string.
    /// </summary>
    string GetFormattedAmount(VirtualPaymentItemConfig virtualPayment)
    {
        if (virtualPayment == null)
        {
            return string.Empty;
        }

        int amount = virtualPayment.amount;
        string formattedAmount = string.Empty;

        switch (virtualPayment.virtualItemId)
        {
            case VirtualItemData.VirtualItemIds.INFINITE_LIFES:
                formattedAmount = TextUnlimitedLives(amount);
                break;

            default:
                break;
        }

        return formattedAmount;
    }

    /// <summary>
    /// The amount is passed as minutes to the period formatter.
    /// </summary>
    string TextUnlimitedLives(int quantity)
    {
        return Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.GetPeriodStringFromMinutes(quantity);
    }

    /// <summary>
    /// Uses the shop atlas without a null check; the store path reaches it only after
    /// IsAppStoreReady has confirmed the atlas is loaded.
    /// </summary>
    Sprite GenerateAppStoreSprite(string spriteName)
    {
       
        return atlasLoader.GetShopSpriteFromAtlas(spriteName);
    }

	/// <summary>
	/// Clears only the pending flag; productList is left as it was, so a timed-out cleared request
	/// leaves it null.
	/// </summary>
	IEnumerator StartRequestProductTimeoutChecking()
	{
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] Start TIMEOUT checking </color>");
		}

		yield return new WaitForSeconds(TIMEOUT_VALUE);

		if(requestingProductList)
		{
			Debug.LogWarning("[PaymentsManager] Requesting products TIMEOUT");
			requestingProductList = false;
		}
	}

	/// <summary>
	/// The PlayerPrefs mark is written straight after the popup starts, so the notice appears at
	/// most once even if it is never closed normally.
	/// </summary>
	void ManageInAppNotification()
	{
		if(HasBeenExecutedInAppNotify())
		{
			closedInAppNotifyPopUp = true;
			return;
		}

		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] Show in app notification </color>");
		}

		// StartCoroutine runs ShowInAppNotifyPopUp up to its first yield at once, so
		// closedInAppNotifyPopUp is already false when the caller starts waiting.
		StartCoroutine(ShowInAppNotifyPopUp());
		SetAsInAppNotifyShowed();
	}

	bool HasBeenExecutedInAppNotify()
	{
		return PlayerPrefs.GetInt(PP_IN_APP_SHOWED) == 1;
	}

	void SetAsInAppNotifyShowed()
	{
		PlayerPrefs.SetInt(PP_IN_APP_SHOWED, 1);
	}

	IEnumerator ShowInAppNotifyPopUp()
	{
		closedInAppNotifyPopUp = false;
		paymentsPopUpsManager.OnInAppNotifyClosed += HandleOnInAppNotifyClosed;
		paymentsPopUpsManager.ShowInAppNotifyPopUp();
		yield return null;
	}

	/// <summary>
	/// The handler unsubscribes itself, so each showing adds exactly one subscription and the next
	/// showing can add it again.
	/// </summary>
	void HandleOnInAppNotifyClosed()
	{
		paymentsPopUpsManager.OnInAppNotifyClosed -= HandleOnInAppNotifyClosed;
		closedInAppNotifyPopUp = true;
	}

	void ShowStorePopUp(string popupId, List<AppStorePopUpItemInfo> itemsInfo)
	{
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] Show store pop up </color>");
		}

		// Set before the popup is shown, so the caller's wait loop holds until HandleOnStoreClosed
		// runs.
		closedAppStorePopUp = false;

		// Block map input while the store is open
		if(Singleton<ObnoNex.Maps.MapFSM>.IsInstanceValid)
		{
			// Map input is disabled with this object as owner, and HandleOnStoreClosed re-enables
			// it with the same owner.
			Singleton<ObnoNex.Maps.MapFSM>.Instance.DisableInput(this);
		}

		paymentsPopUpsManager.OnStoreClosed += HandleOnStoreClosed;
		paymentsPopUpsManager.ShowAppStorePopUp(popupId, itemsInfo);
	}

	void HandleOnStoreClosed()
	{
		paymentsPopUpsManager.OnStoreClosed -= HandleOnStoreClosed;

		if(Singleton<ObnoNex.Maps.MapFSM>.IsInstanceValid)
		{
			Singleton<ObnoNex.Maps.MapFSM>.Instance.EnableInput(this);
		}

		closedAppStorePopUp = true;
	}
	#endregion
	#region PURCHASE APP STORE METHODS

	/// <summary>
	/// Calls made while another purchase or a product request is running are dropped without any
	/// popup. Free products are granted at once without an internet check or a store transaction.
	/// Paid products check the internet, validate, request the purchase and wait for the
	/// transaction to end.
	/// </summary>
	IEnumerator PurchaseAppStoreProductLogic(string appStorePaymentId, bool isFree)
	{
		if(purchasingAppStore || requestingProductList)
		{
			yield break;
		}

		purchasingAppStore = true;

		if(isFree && IsFreeProduct(appStorePaymentId))
		{
			// Free products are granted without going through the store
			PurchaseVirtualProductsFromAppStoreId(appStorePaymentId);
		}
		else
		{
			StartInternetChecking();

			// Wait for internet checking
			while(internetChecking)
			{
				yield return null;
			}

			if(!internetOK)
			{
				purchasingAppStore = false;
				paymentsPopUpsManager.ShowInternetConnectionErrorPopUp();
				yield break;
			}

			// Check purchase configuration
			if(!ValidatePurchaseAppStoreProductData(appStorePaymentId))
			{
				purchasingAppStore = false;
				paymentsPopUpsManager.ShowStoreErrorPopUp();
				yield break;
			}

			RequestPurchaseProduct(appStorePaymentId);

			// Wait until transaction is done
			while(requestingTransaction)
			{
				yield return null;
			}

			// One more frame passes before the guard is released.
			yield return null;
		}

		purchasingAppStore = false;
	}
	
	/// <summary>
	/// The promotion config answers while a promotion is active; otherwise the store config does,
	/// and a missing store config means not free.
	/// </summary>
	bool IsFreeProduct(string appStorePaymentId)
	{
		if(string.IsNullOrEmpty(appStorePaymentId))
		{
			return false;
		}

		if(DordaTo.Instance.promotionsController.HasPromotion)
		{
			return DordaTo.Instance.promotionsController.IsFree(appStorePaymentId);
		}

		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		return storeConfig != null && storeConfig.IsFree(appStorePaymentId, null);
	}

	/// <summary>
	/// Uses the same readiness check as the store popup, so a purchase cannot start while a product
	/// request is pending.
	/// </summary>
	bool ValidatePurchaseAppStoreProductData(string appStorePaymentId)
	{
		if(!IsAppStoreReady() || string.IsNullOrEmpty(appStorePaymentId))
		{
			Debug.LogWarning("[PaymentsManager] Wrong purchasing app store request");
			return false;
		}
		
		return true;
	}
	
	void RequestPurchaseProduct(string productId)
	{
		if(requestingTransaction)
		{
			return;
		}
		
		// Reset before the new request so an earlier success cannot cancel this transaction's
		// failure grace period.
		currentTransactionOK = false;

		appStoreManager.PurchaseProduct(productId);
		
		requestingTransaction = true;
		
		// Start checking TIMEOUT
		StartCoroutine(StartPurchaseProductTimeoutChecking());
	}
	
	/// <summary>
	/// Looks up the virtual items tied to the store payment, grants them, records bundles as
	/// purchased and raises OnAppStoreProductPurchased. When no items are configured it only logs
	/// and raises nothing.
	/// </summary>
	void PurchaseVirtualProductsFromAppStoreId(string appStorePaymentId)
	{
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] PurchaseVirtualProductsFromAppStoreId: " + appStorePaymentId + " </color>");
		}
		
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(storeConfig==null)
		{
			Debug.LogWarning("[PaymentsManager] Wrong configuration");
		}
		
		List<VirtualPaymentItemConfig> virtualPayments=null;
		if(DordaTo.Instance.promotionsController.HasPromotion)
		{
			virtualPayments=DordaTo.Instance.promotionsController.GetVirtualPaymentItemsFromStorePayment(appStorePaymentId);
		}
		else
		{
			virtualPayments=storeConfig.GetVirtualPaymentItemsFromStorePayment(appStorePaymentId,null);
		}
		
		if(virtualPayments == null || virtualPayments.Count == 0)
		{
            Debug.LogWarning("[PaymentsManager] No virtual product related to paymentId");
            return;
        }
        
        PurchaseVirtualProductsList(virtualPayments);
        ManageAppStoreProductSaving(appStorePaymentId);

        if(OnAppStoreProductPurchased != null)
        {
            OnAppStoreProductPurchased(appStorePaymentId);
        }
	}

	/// <summary>
	/// On timeout only the waiting flag is cleared and no error popup is shown; a response that
	/// arrives later is still handled by TransactionResponse.
	/// </summary>
	IEnumerator StartPurchaseProductTimeoutChecking()
	{
		yield return new WaitForSeconds(TIMEOUT_VALUE);
		if(requestingTransaction)
		{
			requestingTransaction = false;
		}
	}
	#endregion
	#region VIRTUAL STORE METHODS

	/// <summary>
	/// Opening is refused while the same id is already open. Match3 tile input is disabled for as
	/// long as the popup is open. The id is removed from the running set on both the error path and
	/// the normal close.
	/// </summary>
	IEnumerator ShowVirtualStorePopUpLogic(string popupId)
	{
		if(virtualPopUpsRunning.Contains(popupId))
		{
			yield break;
		}
		
		virtualPopUpsRunning.Add(popupId);
		
		VirtualStorePopUpInfo popupInfo = null;
		if(!GetVirtualStorePopUpInfoData(popupId, out popupInfo))
		{
			virtualPopUpsRunning.Remove(popupId);
			paymentsPopUpsManager.ShowStoreErrorPopUp();
			yield break;
		}
		
		DisableInput();
		
		ShowVirtualStorePopUp(popupId, popupInfo);
		
		// Polls the single closedVirtualStorePopUp field, which HandleOnVirtualStoreClosed sets.
		while (!closedVirtualStorePopUp)
		{
			yield return null;
		}
		
		EnableInput();
		
		virtualPopUpsRunning.Remove(popupId);

		if(OnVirtualStoreClosed != null)
		{
			OnVirtualStoreClosed(popupId);
		}
	}

    /// <summary>
    /// Returns only the item list. An empty list still counts as success, because only a null list
    /// fails.
    /// </summary>
    public bool GetVirtualStorePopUpInfoData(string popupId, out List<VirtualStorePopUpItemInfo> itemsInfo)
	{
		if(string.IsNullOrEmpty(popupId))
		{
			Debug.LogWarning("[PaymentsManager] Wrong showing virtual store request");
			itemsInfo = null;
			return false;
		}
		
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(storeConfig == null)
		{
			Debug.LogWarning("[PaymentsManager] Wrong configuration");
			itemsInfo = null;
			return false;
		}

        List<VirtualPaymentConfig> paymentsConfig = null;
        if(DordaTo.Instance.promotionsController.HasPromotion)
        {
            paymentsConfig = DordaTo.Instance.promotionsController.GetVirtualPaymentsConfigFromPopUp(popupId);
        }
        else
        {
            paymentsConfig = storeConfig.GetVirtualPaymentsConfigFromPopUp(popupId, null);
        }
		
		if(paymentsConfig == null)
		{
			Debug.LogWarning("[PaymentsManager] Empty payments config");
			itemsInfo = null;
			return false;
		}
		
		itemsInfo = GenerateVirtualStoreItemsInfo(paymentsConfig);
		if(itemsInfo == null)
		{
			Debug.LogWarning("[PaymentsManager] Empty virtual items");
			itemsInfo = null;
			return false;
		}	
		
		return true;
	}
	
	/// <summary>
	/// Returns the full popup info, including title, description and image, through
	/// GenerateVirtualStoreInfo.
	/// </summary>
	public bool GetVirtualStorePopUpInfoData(string popupId, out VirtualStorePopUpInfo popupInfo)
	{
		if(string.IsNullOrEmpty(popupId))
		{
			Debug.LogWarning("[PaymentsManager] Wrong showing virtual store request");
			popupInfo = null;
			return false;
		}
		
		popupInfo = GenerateVirtualStoreInfo(popupId);
		if(popupInfo == null)
		{
			Debug.LogWarning("[PaymentsManager] Wrong configuration");
			popupInfo = null;
			return false;
		}	
		
		return true;
	}

	/// <summary>
	/// Both the popup config and its payments come from the promotion config while a promotion is
	/// active. The popup image comes from the general DordaTo atlas loader, not from the shop
	/// atlas.
	/// </summary>
	VirtualStorePopUpInfo GenerateVirtualStoreInfo(string popupId)
	{
		if(string.IsNullOrEmpty(popupId))
		{
			return null;
		}
		
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(storeConfig == null)
		{
			Debug.LogWarning("[PaymentsManager] Wrong configuration");
			return null;
		}

        PaymentPopUpConfig popupConfig = null;
        if(DordaTo.Instance.promotionsController.HasPromotion)
        {
            popupConfig = DordaTo.Instance.promotionsController.GetVirtualPaymentPopUpConfig(popupId);
        }
        else
        {
            popupConfig = storeConfig.GetVirtualPaymentPopUpConfig(popupId, null);            
        }
		
		if(popupConfig == null)
		{
			Debug.LogWarning("[PaymentsManager] Wrong configuration");
			return null;
		}
		
		List<VirtualPaymentConfig> paymentsConfig = null;
		if(DordaTo.Instance.promotionsController.HasPromotion)
		{
			paymentsConfig = DordaTo.Instance.promotionsController.GetVirtualPaymentsConfigFromPopUp(popupId);
		}
		else
		{
			paymentsConfig = storeConfig.GetVirtualPaymentsConfigFromPopUp(popupId, null);
		}

		if(paymentsConfig == null)
		{
			Debug.LogWarning("[PaymentsManager] Empty payments config");
			return null;
		}
		
		List<VirtualStorePopUpItemInfo> itemsInfo = GenerateVirtualStoreItemsInfo(paymentsConfig);
		if(itemsInfo == null)
		{
			Debug.LogWarning("[PaymentsManager] Empty virtual items");
			return null;
		}
		
		VirtualStorePopUpInfo popupInfo = new VirtualStorePopUpInfo();
		popupInfo.popupId = popupId;
		popupInfo.title = popupConfig.GetTitle();
		popupInfo.description = popupConfig.GetDescription();
		if(!string.IsNullOrEmpty(popupConfig.imageAtlasName))
		{
			popupInfo.image = GenerateSpriteFromAtlasLoader(popupConfig.imageAtlasName);
		}
		popupInfo.itemsInfo = itemsInfo;

		return popupInfo;
	}

	/// <summary>
	/// Builds one entry per payment config and skips any that fail; the result is never null when
	/// the input is not null.
	/// </summary>
	List<VirtualStorePopUpItemInfo> GenerateVirtualStoreItemsInfo(List<VirtualPaymentConfig> paymentsConfig)
	{
		if(paymentsConfig == null)
		{
			return null;
		}
		
		List<VirtualStorePopUpItemInfo> itemsInfo = new List<VirtualStorePopUpItemInfo>();
		for(int i = 0, count = paymentsConfig.Count; i < count; ++i)
		{
			VirtualPaymentConfig paymentConfig = paymentsConfig[i];
			VirtualStorePopUpItemInfo itemInfo = GenerateVirtualStoreItemsInfo(paymentConfig);
			if(itemInfo == null)
			{
				continue;
			}
			
			itemsInfo.Add(itemInfo);
		}
		
		return itemsInfo;
	}

	/// <summary>
	/// The coin cost is worked out when the entry is built, so the left-amount cost types show the
	/// cost for the player's current state. Each sub-item's image comes from the virtual item
	/// database rather than an atlas.
	/// </summary>
	VirtualStorePopUpItemInfo GenerateVirtualStoreItemsInfo(VirtualPaymentConfig paymentConfig)
	{
		if(paymentConfig == null)
		{
			return null;
		}
	
		VirtualPaymentItemConfig[] virtualPayments = paymentConfig.virtualPayments;
		if(virtualPayments == null || virtualPayments.Length <= 0)
		{
			return null;
		}

		string virtualPaymentId = paymentConfig.virtualPaymentId;
		string description = GenerateFormatedDescription(paymentConfig);
        string[] extraText = null;
        
        extraText=paymentConfig.GetExtraText();

		int coinCost = GetVirtualPaymentPackageCost(paymentConfig);
		
		bool bestOffer = paymentConfig.bestOffer;
		bool mostPopular = paymentConfig.mostPopular;
		string offerText = paymentConfig.GetOfferText();
		
		VirtualStorePopUpItemInfo itemInfo = new VirtualStorePopUpItemInfo();
		itemInfo.virtualPaymentId = virtualPaymentId;
		itemInfo.descrition = description;
        itemInfo.extraText = extraText;
		itemInfo.coinCost = coinCost;
		itemInfo.bestOffer = bestOffer;
		itemInfo.mostPopular = mostPopular;
		itemInfo.offerText = offerText;
		
		for(int i = 0, count = virtualPayments.Length; i < count; ++i)
		{
			VirtualPaymentItemConfig virtualPayment = virtualPayments[i];
			
			VirtualPopUpSubItemInfo subItemInfo = new VirtualPopUpSubItemInfo();
			subItemInfo.amount = virtualPayment.amount;
			subItemInfo.image = GenerateVirtualStoreSpriteFromVirtualDatabase(virtualPayment.virtualItemId);
			
			itemInfo.items.Add(subItemInfo);
		}
		
		return itemInfo;
	}
	
	/// <summary>
	/// The description template gets the item name as {0} and the cost as {1}; for example, "Buy
	/// {0} for {1}" with no itemName and a cost of 30 becomes "Buy this item for 30".
	/// </summary>
	string GenerateFormatedDescription(VirtualPaymentConfig paymentConfig)
	{
		if(paymentConfig == null)
		{
			return null;
		}
		
		string itemName = paymentConfig.itemName;
		if(string.IsNullOrEmpty(itemName))
		{
			itemName = ITEM_NAME_DEFAULT;
		}
		
		string costString = GetVirtualPaymentPackageCost(paymentConfig).ToString();
		string formatedString = string.Format(paymentConfig.GetDescription(), itemName, costString) as string;
		
		return formatedString;
	}

	/// <summary>
	/// PACKAGE and any unlisted type use packageCost; SUM_ALL multiplies each configured amount by
	/// its unit cost; the two SUM_LEFT types use the remaining amounts from VirtualPaymentsManager.
	/// The helpers return -1 when items or config are missing, and that value is passed on
	/// unchanged.
	/// </summary>
	int GetVirtualPaymentPackageCost(VirtualPaymentConfig paymentConfig)
	{
		if(paymentConfig == null)
		{
			return 0;
		}
		
		int cost = 0;
		if(paymentConfig.packageCostType == VirtualPaymentCostType.PACKAGE)
		{
			cost = paymentConfig.packageCost;
		}
		else if(paymentConfig.packageCostType == VirtualPaymentCostType.SUM_ALL_UNITARY_COSTS)
		{
			cost = SumAllUnitaryCosts(paymentConfig.virtualPayments);
		}
		else if(paymentConfig.packageCostType == VirtualPaymentCostType.SUM_LEFT_UNITARY_COSTS)
		{
			cost = SumLeftStaticUnitaryCosts(paymentConfig.virtualPayments);
		}
		else if(paymentConfig.packageCostType == VirtualPaymentCostType.SUM_LEFT_VARIABLE_UNITARY_COST)
		{
			cost = SumLeftVariableUnitaryCosts(paymentConfig.virtualPayments);
		}
		else
		{
			cost = paymentConfig.packageCost;
		}
		
		return cost;
	}

	int GetVirtualItemAmount(VirtualPaymentConfig paymentConfig, VirtualPaymentItemConfig virtualItemConfig)
	{
		if(paymentConfig == null)
		{
			return 0;
		}

		int amount = 0;
		if(paymentConfig.packageCostType == VirtualPaymentCostType.SUM_LEFT_UNITARY_COSTS || paymentConfig.packageCostType == VirtualPaymentCostType.SUM_LEFT_VARIABLE_UNITARY_COST)
		{
			amount = virtualPaymentsManager.GetLeftAmount(virtualItemConfig.virtualItemId);
		}
		else
		{
			amount = virtualItemConfig.amount;
		}

		
		return amount;
	}

	/// <summary>
	/// Items with a negative unit cost are skipped. For example, 3 items at 10 plus 5 items at 2
	/// gives 30 + 10 = 40.
	/// </summary>
	int SumAllUnitaryCosts(VirtualPaymentItemConfig[] virtualPayments)
	{
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(virtualPayments == null || storeConfig == null)
		{
			return -1;
		}
		
		int totalCost = 0;
		for(int i = 0, count = virtualPayments.Length; i < count; ++i)
		{
			VirtualPaymentItemConfig virtualPayment = virtualPayments[i];
			int virtualItemUnitaryCost = storeConfig.GetUnitaryCost(virtualPayment.virtualItemId);
			if(virtualItemUnitaryCost < 0)
			{
				continue;
			}
			
			int amount = virtualPayment.amount;
			
			totalCost += (virtualItemUnitaryCost * amount);
		}
		
		return totalCost;
	}
	
	/// <summary>
	/// Uses the store's fixed unit cost but the amount still left from VirtualPaymentsManager
	/// instead of the configured amount; with a unit cost of 10 and 3 left this adds 30. A negative
	/// value on either side skips the item.
	/// </summary>
	int SumLeftStaticUnitaryCosts(VirtualPaymentItemConfig[] virtualPayments)
	{
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(virtualPayments == null || storeConfig == null)
		{
			return -1;
		}
		
		int totalCost = 0;
		for(int i = 0, count = virtualPayments.Length; i < count; ++i)
		{
			VirtualPaymentItemConfig virtualPayment = virtualPayments[i];

			int virtualItemUnitaryCost = storeConfig.GetUnitaryCost(virtualPayment.virtualItemId);
			int amount = virtualPaymentsManager.GetLeftAmount(virtualPayment.virtualItemId);
			if(virtualItemUnitaryCost < 0 || amount < 0)
			{
				continue;
			}

			totalCost += (virtualItemUnitaryCost * amount);
		}
		
		return totalCost;
	}

	/// <summary>
	/// Both the unit cost and the remaining amount come from VirtualPaymentsManager; negative
	/// values skip the item.
	/// </summary>
	int SumLeftVariableUnitaryCosts(VirtualPaymentItemConfig[] virtualPayments)
	{
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(virtualPayments == null || storeConfig == null)
		{
			return -1;
		}
		
		int totalCost = 0;
		for(int i = 0, count = virtualPayments.Length; i < count; ++i)
		{
			VirtualPaymentItemConfig virtualPayment = virtualPayments[i];
			
			int virtualItemUnitaryCost = virtualPaymentsManager.GetVariableCost(virtualPayment.virtualItemId);
			int amount = virtualPaymentsManager.GetLeftAmount(virtualPayment.virtualItemId);
			if(virtualItemUnitaryCost < 0 || amount < 0)
			{
				continue;
			}
			
			totalCost += (virtualItemUnitaryCost * amount);
		}
		
		return totalCost;
	}
	
	public VirtualItemConfig GetVirtualItemConfig(VirtualItemData.VirtualItemIds virtualItemId)
	{
		return virtualPaymentsManager.GetVirtualItemConfigByVirtualItemId(virtualItemId);
	}

	/// <summary>
	/// Returns null when the manager or the item config is missing; otherwise returns the item's
	/// uiSprite.
	/// </summary>
	Sprite GenerateVirtualStoreSpriteFromVirtualDatabase(VirtualItemData.VirtualItemIds virtualItemId)
	{
		if(virtualPaymentsManager == null)
		{
			return null;
		}
		
		VirtualItemConfig virtualItemConfig = virtualPaymentsManager.GetVirtualItemConfigByVirtualItemId(virtualItemId);
        if (virtualItemConfig == null)
        {
		    return null;
        }

        return virtualItemConfig.uiSprite;
	}

	/// <summary>
	/// Returns null when DordaTo or its atlas loader is unavailable.
	/// </summary>
	Sprite GenerateSpriteFromAtlasLoader(string spriteName)
    {
		if(!DordaTo.IsInstanceValid || DordaTo.Instance.atlasLoader == null)
		{
			return null;
		}
		
		return DordaTo.Instance.atlasLoader.GetUISpriteFromAtlas(spriteName);
	}
	
	void ShowVirtualStorePopUp(string popupId, VirtualStorePopUpInfo popupInfo)
	{
		// The flag is cleared before the popup opens, so the waiting coroutine holds until
		// HandleOnVirtualStoreClosed runs.
		closedVirtualStorePopUp = false;
        paymentsPopUpsManager.OnVirtualStoreClosed +=HandleOnVirtualStoreClosed;
        paymentsPopUpsManager.ShowVirtualStorePopUp(popupId, popupInfo);
	}

    void HandleOnVirtualStoreClosed()
    {
        paymentsPopUpsManager.OnVirtualStoreClosed -= HandleOnVirtualStoreClosed;
        closedVirtualStorePopUp = true;
    }

    /// <summary>
    /// Tile input is toggled with this object as owner and only when a Match3Manager instance is
    /// valid, for example during a level.
    /// </summary>
    void EnableInput()
    {
        if (Match3Manager.IsInstanceValid)
        {
            Match3Manager.Instance.tileSwitchInput.EnableInput(this);
        }
    }

    void DisableInput()
    {
        if (Match3Manager.IsInstanceValid)
        {
            Match3Manager.Instance.tileSwitchInput.DisableInput(this);
        }
    }

    #endregion

    #region VIRTUAL PURCHASE METHODS

    /// <summary>
    /// Both overloads share purchasingVirtual, so only one virtual purchase runs at a time. On
    /// success the virtual store popup closes and tile input stays blocked while the optional OK
    /// dialog is open. On failure the store matching the payment's currency opens.
    /// </summary>
    IEnumerator PurchaseVirtualProductLogic(string virtualPaymentId, bool showDialogOkAfterBuy)
	{			
		if(purchasingVirtual)
		{
			yield break;
		}
		
		purchasingVirtual = true;
        
		VirtualPaymentConfig virtualPaymentConfig = null;
		if(!GetPurchaseVirtualProductData(virtualPaymentId, out virtualPaymentConfig))
		{
			purchasingVirtual = false;
			paymentsPopUpsManager.ShowStoreErrorPopUp();
			yield break;
		}
		
		int cost = GetVirtualPaymentPackageCost(virtualPaymentConfig);
        
		if(PurchaseVirtualProductPackage(virtualPaymentConfig, cost))
		{
			paymentsPopUpsManager.CloseVirtualStorePopUp();
			DisableInput();

            if(showDialogOkAfterBuy)
			{
				ShowVirtualPurchaseOkPopUp(virtualPaymentConfig);
				while(showingVirtualPurchaseOkTransaction)
				{
					yield return null;
				}
			}
            
			EnableInput();
		}
		else
		{
			ManageNotAllowedVirtualPurchase(virtualPaymentConfig, cost);
		}

		purchasingVirtual = false;
	}

    /// <summary>
    /// Same flow as the other overload, but it charges the given cost instead of the configured
    /// package cost.
    /// </summary>
    IEnumerator PurchaseVirtualProductLogic(string virtualPaymentId, int cost,bool showDialogOkAfterBuy)
    {
        if (purchasingVirtual)
        {
            yield break;
        }

        purchasingVirtual = true;

        VirtualPaymentConfig virtualPaymentConfig = null;
        if (!GetPurchaseVirtualProductData(virtualPaymentId, out virtualPaymentConfig))
        {
            purchasingVirtual = false;
            paymentsPopUpsManager.ShowStoreErrorPopUp();
            yield break;
        }

        if (PurchaseVirtualProductPackage(virtualPaymentConfig, cost))
        {
            paymentsPopUpsManager.CloseVirtualStorePopUp();
            DisableInput();

            if (showDialogOkAfterBuy)
            {
                ShowVirtualPurchaseOkPopUp(virtualPaymentConfig);
                while (showingVirtualPurchaseOkTransaction)
                {
                    yield return null;
                }
            }

            EnableInput();
        }
        else
        {
            ManageNotAllowedVirtualPurchase(virtualPaymentConfig, cost);
        }

        purchasingVirtual = false;
    }

	/// <summary>
	/// A soft-currency shortfall opens the buy-soft-coins popup sized to the missing amount; any
	/// other currency opens the main real-money store.
	/// </summary>
	void ManageNotAllowedVirtualPurchase(VirtualPaymentConfig virtualPaymentConfig, int cost)
	{
		if(virtualPaymentConfig == null)
		{
			return;
		}
		
		VirtualPaymentCurrencyType currencyType = virtualPaymentConfig.currencyType;
		if(currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
		{
			ShowSoftCoinStorePopUp(cost);
		}
		else
		{
			ShowMainStorePopUp();
		}
	}

	/// <summary>
	/// Dispatches by currency; an unknown currency returns false and runs neither action.
	/// </summary>
	bool PurchaseVirtualProductByCurrency(VirtualPaymentCurrencyType currencyType, int cost, System.Action purchaseAction,bool closeCurrentPopUpWhenPurchase=true)
	{
		bool purchased = false;
		if(currencyType == VirtualPaymentCurrencyType.HARD_CURRENCY)
		{
			purchased = PurchaseVirtualProductWithHardCurrency(cost, purchaseAction, closeCurrentPopUpWhenPurchase);
		}
		else if(currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
		{
			purchased = PurchaseVirtualProductWithSoftCurrency(cost, purchaseAction, closeCurrentPopUpWhenPurchase);
		}
				
		return purchased;
	}

	/// <summary>
	/// When hard coins are short, the main real-money store opens.
	/// </summary>
	bool PurchaseVirtualProductWithHardCurrency(int cost, System.Action purchaseAction, bool closeCurrentPopUpWhenPurchase = true)
	{
		System.Action action = delegate ()
		{
			ShowMainStorePopUp();
		};

		bool purchased = PurchaseVirtualProductBase(VirtualPaymentCurrencyType.HARD_CURRENCY, cost, purchaseAction, action, closeCurrentPopUpWhenPurchase);
		return purchased;
	}

	/// <summary>
	/// When soft coins are short, the buy-soft-coins popup opens for the given cost.
	/// </summary>
	bool PurchaseVirtualProductWithSoftCurrency(int cost, System.Action purchaseAction, bool closeCurrentPopUpWhenPurchase = true)
	{
		System.Action action = delegate ()
		{
			ShowSoftCoinStorePopUp(cost);
		};

		bool purchased = PurchaseVirtualProductBase(VirtualPaymentCurrencyType.SOFT_CURRENCY, cost, purchaseAction, action,closeCurrentPopUpWhenPurchase);
		return purchased;
	}

	/// <summary>
	/// Coins are consumed and the popup optionally closed before purchaseAction runs, so the action
	/// sees the new balance.
	/// </summary>
	bool PurchaseVirtualProductBase(VirtualPaymentCurrencyType currencyType, int cost, System.Action purchaseAction, System.Action notEnoughMoneyAction,bool closeCurrentPopUpWhenPurchase=true)
	{
		bool purchased = false;
		if(HasEnoughCoins(currencyType, cost))
		{
			ConsumeCoins(currencyType, cost);
            if (closeCurrentPopUpWhenPurchase)
            {
			    paymentsPopUpsManager.CloseCurrentPopUp();
            }
			purchaseAction();
			purchased = true;
		}
		else
		{
			notEnoughMoneyAction();
			purchased = false;
		}
		
		return purchased;
	}

	/// <summary>Get virtual payment configuration.</summary>
	bool GetPurchaseVirtualProductData(string virtualPaymentId,out VirtualPaymentConfig virtualPaymentConfig)
	{
		if(string.IsNullOrEmpty(virtualPaymentId))
		{
			Debug.LogWarning("[PaymentsManager] Wrong purchasing virtual store request");
			virtualPaymentConfig = null;
			return false;
		}
		
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(storeConfig==null)
		{
			Debug.LogWarning("[PaymentsManager] Empty store config");
			virtualPaymentConfig = null;
			return false;
		}
		
		virtualPaymentConfig = null;
		if(DordaTo.Instance.promotionsController.HasPromotion)
		{
			virtualPaymentConfig=DordaTo.Instance.promotionsController.GetVirtualPaymentConfig(virtualPaymentId);
		}
		else
		{
			virtualPaymentConfig = storeConfig.GetVirtualPaymentConfig(virtualPaymentId,null);
		}
		
		if(virtualPaymentConfig == null || virtualPaymentConfig.virtualPayments == null || virtualPaymentConfig.virtualPayments.Length == 0)
		{
			Debug.LogWarning("[PaymentsManager] Empty virtual payment config");
			virtualPaymentConfig = null;
			return false;
		}
		
		return true;
	}

	/// <summary>Purchase package. Subtract coins and save virtual payments.</summary>
	bool PurchaseVirtualProductPackage(VirtualPaymentConfig paymentConfig, int cost)
	{
		if(paymentConfig == null)
		{
			return false;
		}

		if(HasEnoughCoins(paymentConfig.currencyType, cost))
		{
            // The config's array is copied into a new list, because PurchaseVirtualProductsList
            // takes a List.
            List<VirtualPaymentItemConfig> virtualPayments = new List<VirtualPaymentItemConfig>(paymentConfig.virtualPayments);
			ConsumeCoins(paymentConfig.currencyType, cost);
			
			PurchaseVirtualProductsList(virtualPayments);

            if (OnVirtualProductPurchased != null)
            {
                OnVirtualProductPurchased(paymentConfig.virtualPaymentId, cost);
            }
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Any currency other than soft is checked against hard coins, and a missing manager counts as
	/// not enough.
	/// </summary>
	bool HasEnoughCoins(VirtualPaymentCurrencyType currencyType, int cost)
	{
		if(virtualPaymentsManager == null)
		{
			return false;
		}
		
		if(currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
		{
			return virtualPaymentsManager.HasEnoughSoftCoins(cost);
		}
		
		return virtualPaymentsManager.HasEnoughHardCoins(cost);
	}
	
	/// <summary>
	/// As in HasEnoughCoins, any currency other than soft takes hard coins.
	/// </summary>
	void ConsumeCoins(VirtualPaymentCurrencyType currencyType, int cost)
	{
		if(virtualPaymentsManager == null)
		{
			return;
		}
		
		if(currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
		{
			virtualPaymentsManager.ConsumeSoftCoin(cost);
		}
		else
		{
			virtualPaymentsManager.ConsumeHardCoin(cost);
		}
	}

	/// <summary>
	/// Coins are added as SOFT_COIN or HARD_COIN virtual items.
	/// </summary>
	void AddCoins(VirtualPaymentCurrencyType currencyType, int amount)
	{
		if(virtualPaymentsManager == null)
		{
			return;
		}
		
		if(currencyType == VirtualPaymentCurrencyType.SOFT_CURRENCY)
		{
			virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.SOFT_COIN, amount);
		}
		else
		{
			virtualPaymentsManager.AddVirtualProduct(VirtualItemData.VirtualItemIds.HARD_COIN, amount);
		}
	}

	void AddSoftGate(string chapterName, int levelNumber)
	{
		if(virtualPaymentsManager == null)
		{
			return;
		}
		
		virtualPaymentsManager.AddSoftGate(chapterName, levelNumber);
	}

	void ShowVirtualPurchaseOkPopUp(VirtualPaymentConfig virtualPaymentConfig)
	{
		// Set before the dialog opens, so the purchase coroutine's wait holds until
		// HandleOnDialogOkClosed clears it.
		showingVirtualPurchaseOkTransaction = true;
		
		string virtualItemDescription = null;
		if(virtualPaymentConfig != null)
		{
			virtualItemDescription = virtualPaymentConfig.itemName;
		}

        paymentsPopUpsManager.OnDialogOkClosed += HandleOnDialogOkClosed;
		paymentsPopUpsManager.ShowVirtualPurchaseOkPopUp(virtualItemDescription);
	}

    private void HandleOnDialogOkClosed()
    {
        paymentsPopUpsManager.OnDialogOkClosed -= HandleOnDialogOkClosed;
		showingVirtualPurchaseOkTransaction = false;
	}
	
	/// <summary>
	/// Called when the balance is below the cost, so the shortfall is positive; for example, a cost
	/// of 500 with a balance of 320 offers 180 soft coins at their converted hard-coin price.
	/// </summary>
	void ShowSoftCoinStorePopUp(int softCoinCost)
	{
		if(virtualPaymentsManager == null || paymentsPopUpsManager == null) 
		{
			return;
		}
		
		int softCoinAmount = softCoinCost - virtualPaymentsManager.GetSoftCoinsBalance();
		int hardCoinCost = virtualPaymentsManager.ConvertSoftCoinToHardCoin(softCoinAmount);
		
		BuySoftCoinPopupInfo popupInfo = new BuySoftCoinPopupInfo();
		popupInfo.softCoinAmount = softCoinAmount;
		popupInfo.hardCoinCost = hardCoinCost;
		
		paymentsPopUpsManager.ShowBuySoftCoinPopUp(popupInfo);
	}
	#endregion
	#region DATA METHODS

    /// <summary>
    /// Dereferences DordaTo.Instance directly; callers check only whether the returned store config
    /// is null.
    /// </summary>
    private Core.Json.Areas.Store GetStoreConfig()
    {
        return DordaTo.Instance.configuration.store;
    }
	
	/// <summary>
	/// Adds every item through VirtualPaymentsManager in list order and raises OnVirtualItemAdded
	/// for each one.
	/// </summary>
	void PurchaseVirtualProductsList(List<VirtualPaymentItemConfig> virtualPayments)
	{
		if(logPayments)
		{
			Debug.Log("<color=yellow>[PaymentsManager] PurchaseVirtualProductsList </color>");
		}

		for(int i = 0, count = virtualPayments.Count; i < count; ++i)
		{
			VirtualPaymentItemConfig virtualPayment = virtualPayments[i];
			if(logPayments)
			{
				Debug.Log("<color=yellow>[PaymentsManager] AddVirtualProduct. virtualItemId = " + virtualPayment.virtualItemId + ". amount = " + virtualPayment.amount + " </color>");
			}
			virtualPaymentsManager.AddVirtualProduct(virtualPayment.virtualItemId, virtualPayment.amount);
            if (OnVirtualItemAdded != null)
            {
                OnVirtualItemAdded(virtualPayment.virtualItemId, virtualPayment.amount);
            }
		}
	}

    #endregion

    #region INTERNET CHECKING

    /// <summary>
    /// A check already running is shared by every caller that polls internetChecking. Without a
    /// checker nothing changes and no check happens.
    /// </summary>
    private void StartInternetChecking()
    {
        if (internetChecking || internetChecker == null)
        {
            return;
        }
        
        internetChecking = true;
        internetOK = false;
        
        internetChecker.OnInternetCheckerDone += HandleOnInternetCheckerDone;
        internetChecker.StartChecking();
    }

    /// <summary>
    /// The handler unsubscribes itself before storing the result, so each check delivers exactly
    /// one result.
    /// </summary>
    private void HandleOnInternetCheckerDone(bool hasInternet)
    {
        internetChecker.OnInternetCheckerDone -= HandleOnInternetCheckerDone;
        internetChecking = false;
        internetOK = hasInternet;
    }

    #endregion

	#region INTERNAL LOGIC

    // Save product purchases
    private void ManageAppStoreProductSaving(string appStorePaymentId)
	{
		Core.Json.Areas.Store storeConfig = GetStoreConfig();
		if(storeConfig == null)
		{
			Debug.LogWarning("[PaymentsManager] Wrong configuration");
		}
		
		List<VirtualPaymentItemConfig> virtualPayments=null;
		if(DordaTo.Instance.promotionsController.HasPromotion)
		{
			virtualPayments=DordaTo.Instance.promotionsController.GetVirtualPaymentItemsFromStorePayment(appStorePaymentId);
		}
		else
		{
			virtualPayments = storeConfig.GetVirtualPaymentItemsFromStorePayment(appStorePaymentId, null);
		}
		
		if(virtualPayments == null || virtualPayments.Count == 0)
		{
			Debug.LogWarning("[PaymentsManager] No virtual product related to paymentId");
			return;
		}
		
        // Only save if is a bundle
        if (virtualPayments.Count > 1)
        {
            SaveBundlePurchased(appStorePaymentId);
        }
	}

    // It returns true if product id bundle is purchased previously. It return false otherwise.
    private bool IsBundlePurchased(string productId)
    {
        // Reads the persistent store section of memoryCard that SaveBundlePurchased writes.
        return DordaTo.Instance.memoryCard.store.IsBundleIdPurchased(productId);
    }

    // It saves purchase for product id bundle which contains special offer
    private void SaveBundlePurchased(string productId)
    {
        // The game is saved right after recording, so the purchase mark persists at once.
        DordaTo.Instance.memoryCard.store.SaveBundleIdPurchased(productId);
        DordaTo.Instance.memoryCard.SaveGame(null);
    }

    // It returns true if product id is saved previously. It return false otherwise.
    private bool IsProductIdActive(string productId)
    {
        // Reads the active product ids that SaveProductIdActive stored.
        return DordaTo.Instance.memoryCard.store.IsProductIdActive(productId);
    }

    // It saves product id to avoid back option
    private void SaveProductIdActive(string productId)
    {
        // The game is saved right after recording, so an unlocked payment stays active even if
        // progress later changes chapter.
        DordaTo.Instance.memoryCard.store.SaveProductIdActive(productId);
        DordaTo.Instance.memoryCard.SaveGame(null);
    }
	#endregion
}
