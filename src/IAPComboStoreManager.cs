/*
 * Adapts Prime31's IAP plugin to the IAppStoreManager callbacks. RequestProducts initializes the
 * plugin and asks for product data, and the data callback converts the results into ProductInfo
 * entries. PurchaseProduct buys a consumable and reports the outcome under the requested id.
 * Alongside this, Google IAB events set a billing-supported flag, and inventory query results
 * consume any owned purchase that carries a developer payload. These subscriptions are made in
 * Awake and removed in OnDestroy.
 */
using DebugTools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class IAPComboStoreManager : IAppStoreManager
{
    const string ERROR_EMPTY_PRODUCTS_LIST = "EMPTY_PRODUCTS_LIST";

    const string LOG_PAYMENTS = "LogPayments";

    /// <summary>
    /// Public, but Start overwrites it from DebugController, so an Inspector value only applies
    /// before Start.
    /// </summary>
    public bool logPayments;

    /// <summary>
    /// Defaults to false, so inventory results are ignored until billingSupportedEvent has fired.
    /// </summary>
    private bool androidBillingSupported;

    void Awake()
    {
        Configure();
    }

    private void Start()
    {
        logPayments = DebugController.Instance.ShowLogs(LOG_PAYMENTS);
        // Plugin logging follows the same debug flag.
        Prime31.GoogleIAB.enableLogging(logPayments);
    }

    void OnDestroy()
    {
        Release();
    }

    public override void RequestProducts(string[] productIds)
    {
        if(logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Requesting products </color>");
        }

        string encodedPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
        // The plugin is initialized on every product request, immediately before the data request.
        Prime31.IAP.init(encodedPublicKey);
        // The same array fills both product-id parameters; the result arrives in
        // HandleRequestProductData.
        Prime31.IAP.requestProductData(productIds, productIds, HandleRequestProductData);
    }

    public override void PurchaseProduct(string productId)
    {
        if(logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Requesting purchase: " + productId+" </color>");
        }

        // The lambda captures productId, so the callback reports the id that was requested rather
        // than one read back from the store.
        Prime31.IAP.purchaseConsumableProduct(productId, (success, errorMsg) =>
        {
            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Purchase reponse. ProductId: " + productId + ". success = " + success + ". errorMsg = " + errorMsg + " </color>");
            }

            if (OnTransactionFinished != null)
            {
                OnTransactionFinished(productId, success, errorMsg);
            }
        });
    }

    /// <summary>
    /// Invoked by the plugin with the product data requested in RequestProducts.
    /// </summary>
    private void HandleRequestProductData(List<Prime31.IAPProduct> productsList)
    {
        List<ProductInfo> products = null;
        bool success = false;
        string errorMsg = null;

        // A null list is the only failure case; an empty list still counts as success. On failure,
        // listeners receive a null product list, unlike the Amazon manager's empty one.
        if (productsList != null)
        {
            if(logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Product list loaded:</color>");
                Prime31.Utils.logObject(productsList);
            }

            products = GenerateProductsInfo(productsList);
            success = true;
            errorMsg = null;
        }
        else
        {
            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Product list NULL</color>");
            }
            success = false;
            errorMsg = ERROR_EMPTY_PRODUCTS_LIST;
        }

        if (OnProductsRequested != null)
        {
            OnProductsRequested(products, success, errorMsg);
        }
    }

    /// <summary>
    /// Builds a new list and skips null entries; it returns null only for a null input.
    /// </summary>
    private List<ProductInfo> GenerateProductsInfo(List<Prime31.IAPProduct> iapProductList)
    {
        if(iapProductList == null)
        {
            return null;
        }

        List<ProductInfo> productsList = new List<ProductInfo>();
        for(int i = 0; i < iapProductList.Count; i++)
        {
            Prime31.IAPProduct iapProduct = iapProductList[i];

            if (iapProduct == null)
            {
                continue;
            }

            ProductInfo pInfo = GenerateProductsInfo(iapProduct);
            if (pInfo == null)
            {
                continue;
            }
            productsList.Add(pInfo);
        }
        return productsList;
    }

    private ProductInfo GenerateProductsInfo(Prime31.IAPProduct iapProduct)
    {
        if(iapProduct == null)
        {
            return null;
        }

        ProductInfo pInfo = new ProductInfo();
        pInfo.productId = iapProduct.productId;
        pInfo.currencyCode = iapProduct.currencyCode;
        pInfo.description = iapProduct.description;
        string price = iapProduct.formattedPrice;
        // Falls back to the raw price when no formatted price exists: formattedPrice "" with price
        // "0.99" gives formattedPrice "0.99".
        if(string.IsNullOrEmpty(price))
        {
            price = iapProduct.price;
        }
        pInfo.formattedPrice = price;
        pInfo.price = iapProduct.price;
        pInfo.title = iapProduct.title;
        pInfo.countryCode = iapProduct.countryCode;

        return pInfo;
    }


    private void Configure()
    {
        // Subscribed from Awake so billing events that arrive before Start are caught.
        SubscribeAndroidChecks();
    }

    private void Release()
    {
        UnsubcribeAndroidChecks();
    }

    private void SubscribeAndroidChecks()
    {
        Prime31.GoogleIABManager.billingSupportedEvent += HandleBillingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent += HandleBillingNotSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent += HandleAndroidQueryInventorySucceededEvent;
    }

    private void UnsubcribeAndroidChecks()
    {
        Prime31.GoogleIABManager.billingSupportedEvent -= HandleBillingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent -= HandleBillingNotSupportedEvent;
        Prime31.GoogleIABManager.queryInventorySucceededEvent -= HandleAndroidQueryInventorySucceededEvent;
    }

    private void HandleBillingSupportedEvent()
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] HandleBillingSupportedEvent</color>");
        }
        androidBillingSupported = true;
    }

    private void HandleBillingNotSupportedEvent(string error)
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] HandleBillingNotSupportedEvent</color>");
        }
        // This warning is logged whether or not payment logging is enabled.
        Debug.LogWarning("[PaymentsManager] Error: Billing not supported: " + error);
        androidBillingSupported = false;
    }

    private void HandleAndroidQueryInventorySucceededEvent(List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus)
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] HandleAndroidQueryInventorySucceededEvent</color>");
        }
        if (skus != null && logPayments)
        {
            // SKU details are only logged and not used further.
            for (int i = 0; i < skus.Count; i++)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Requested product in queryInventory : " + skus[i] + "</color>");
            }
        }
      
        // Purchases are consumed only after billing was reported supported. While the flag is
        // still false, the handler warns and stops after listing the SKUs.
        if (!androidBillingSupported)
        {
            Debug.LogWarning("[PaymentsManager] Error: Billing not supported");
            return;
        }

        if (purchases == null || purchases.Count == 0)
        {
            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] No products failed to consum</color>");
            }
            return;
        }

        for (int i = 0; i < purchases.Count; i++)
        {
            Prime31.GooglePurchase purchase = purchases[i];

            // Null entries are skipped without affecting the rest of the loop.
            if (purchase == null)
            {
                continue;
            }

            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Requested purchase in queryInventory : " + purchase + "</color>");
            }

            // Only purchases with a non-empty developer payload are consumed, by product id;
            // others in the inventory are left untouched.
            if (!string.IsNullOrEmpty(purchase.developerPayload))
            {
                Debug.LogWarning("[PaymentsManager] Consume failed product: " + purchase.productId);
                Prime31.GoogleIAB.consumeProduct(purchase.productId);
            }
        }
    }
}
