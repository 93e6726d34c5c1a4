/*
 * Adapts Amazon in-app purchasing to the IAppStoreManager callbacks. Amazon response handlers turn
 * product data and purchase results into ProductInfo lists and transaction callbacks, and tell
 * Amazon that each successful receipt is fulfilled. After a successful product load, they page
 * through purchase updates, so those receipts are also reported as successful transactions.
 * PurchaseProduct records the requested id, so a purchase response without a receipt SKU can still
 * be attributed. Logging depends on a flag read from DebugController in Start.
 */
using DebugTools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using com.amazon.device.iap.cpt;
using System;

public class IAPAmazonStoreManager : IAppStoreManager
{
    const string ERROR_EMPTY_PRODUCTS_LIST = "EMPTY_PRODUCTS_LIST";

    const string LOG_PAYMENTS = "LogPayments";

    /// <summary>
    /// Stays false until Start reads it, so anything that would be logged before Start is
    /// suppressed.
    /// </summary>
    private bool logPayments;

    private bool androidBillingSupported;

    /// <summary>
    /// Id of the purchase last requested. HandlePurchaseResponseListener uses it as the fallback
    /// product id and clears it after each response.
    /// </summary>
    private string currentProductId;

    private Dictionary<string, ProductData> productDataMap;
    private List<string> unavailableSkus;

    private IAmazonIapV2 _iapService;
    /// <summary>
    /// Fetches the Amazon IAP singleton on first use and caches it.
    /// </summary>
    private IAmazonIapV2 iapService
    {
        get
        {
            if (_iapService == null)
            {
                _iapService = AmazonIapV2Impl.Instance;
            }
            return _iapService;
        }
    }

    void Awake()
    {
        Configure();
    }

    private void Start()
    {
        logPayments = DebugController.Instance.ShowLogs(LOG_PAYMENTS);
    }

    void OnDestroy()
    {
        Release();
    }

    private void Configure()
    {
    }

    private void Release()
    {
    }

    /// <summary>
    /// Each Add here pairs with the matching Remove in UnsubcribeAmazonEvents; keep both lists in
    /// step so no handler is left attached.
    /// </summary>
    private void SubscribeAmazonEvents()
    {
        iapService.AddGetProductDataResponseListener(HandleRequestProductData);
        iapService.AddPurchaseResponseListener(HandlePurchaseResponseListener);
        iapService.AddGetPurchaseUpdatesResponseListener(HandleGetPurchaseUpdatesResponseListener);
    }

    private void UnsubcribeAmazonEvents()
    {
        iapService.RemoveGetProductDataResponseListener(HandleRequestProductData);
        iapService.RemovePurchaseResponseListener(HandlePurchaseResponseListener);
        iapService.RemoveGetPurchaseUpdatesResponseListener(HandleGetPurchaseUpdatesResponseListener);
    }

    public override void RequestProducts(string[] productIds)
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Requesting products </color>");
        }
    }

    public override void PurchaseProduct(string productId)
    {
        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Requesting purchase: " + productId+" </color>");
        }

        currentProductId = productId;
    }

    private void HandleRequestProductData(GetProductDataResponse args)
    {
        List<ProductInfo> products = new List<ProductInfo>();
        bool success = false;
        string errorMsg = null;

        if (logPayments)
        {
            Debug.Log("GetProductDataResponse Status: " + args.Status);
        }

        // Status is matched case-insensitively against SUCCESSFUL. Any other status takes the
        // failure branch, which still reports an empty, non-null product list.
        if (String.Compare(args.Status, "SUCCESSFUL", StringComparison.CurrentCultureIgnoreCase) == 0)
        {
            productDataMap = args.ProductDataMap;
            unavailableSkus = args.UnavailableSkus;

            if (logPayments)
            {
                Debug.Log("<color=yellow>[PaymentsManager] Product list loaded:</color>");
            }

            foreach (KeyValuePair<string, ProductData> kvp in productDataMap)
            {
                if (logPayments)
                {
                    Debug.Log(kvp.Value.ToJson());
                }
                products.Add(GenerateProductInfo(kvp.Value));
            }
            success = true;
            errorMsg = null;
            // Once products are loaded, purchase updates are requested so their receipts reach
            // HandleGetPurchaseUpdatesResponseListener.
            GetPurchaseUpdates();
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
    /// Amazon's Price string fills both price and formattedPrice, and the currency and country
    /// codes are left empty. A null entry yields null, which the caller adds to the list as it is.
    /// </summary>
    private ProductInfo GenerateProductInfo(ProductData productData)
    {
        if(productData == null)
        {
            return null;
        }
        return new ProductInfo()
        {
            productId = productData.Sku,
            description = productData.Description,
            formattedPrice = productData.Price,
            title = productData.Title,
            price = productData.Price,
            currencyCode = string.Empty,
            countryCode = string.Empty
        };
    }

    private void HandlePurchaseResponseListener(PurchaseResponse args)
    {
        bool success = false;
        string errorMsg = null;

        if (String.Compare(args.Status, "SUCCESSFUL", StringComparison.CurrentCultureIgnoreCase) == 0)
        {
            // Fulfillment is reported to Amazon before listeners hear of the success.
            NotifyFullfilment(args.PurchaseReceipt.ReceiptId);

            if (logPayments)
            {
                Debug.Log("Amazon purchaseSucceededEvent: " + args.PurchaseReceipt.Sku);
            }
            success = true;
            errorMsg = null;
        }
        else
        {
            if (logPayments)
            {
                Debug.LogError("Amazon purchaseFailedEvent: " + args.Status);
            }
            success = false;
            errorMsg = "purchaseFailedEvent: " + args.Status;
        }

        string productId;
        // The receipt SKU wins. When the receipt or its SKU is null, the id recorded by
        // PurchaseProduct is used, which is null if no purchase was requested.
        if(args.PurchaseReceipt != null && args.PurchaseReceipt.Sku != null)
        {
            productId = args.PurchaseReceipt.Sku;
        }
        else
        {
            productId = currentProductId;
        }

        if (logPayments)
        {
            Debug.Log("<color=yellow>[PaymentsManager] Purchase reponse. ProductId: " + productId + ". success = " + success + ". errorMsg = " + errorMsg + " </color>");
        }

        if (OnTransactionFinished != null)
        {
            OnTransactionFinished(productId, success, errorMsg);
        }

        // Cleared after every response, so a later response cannot reuse this id.
        currentProductId = null;
    }

    /// <summary>
    /// Called for every successful receipt, both from a direct purchase and from purchase updates.
    /// </summary>
    private void NotifyFullfilment(string receiptId)
    {
        var input = new NotifyFulfillmentInput();
        input.ReceiptId = receiptId;
        input.FulfillmentResult = "FULFILLED";
        iapService.NotifyFulfillment(input);

        if (logPayments)
        {
            Debug.Log("NotifyFulfillment: " + receiptId);
        }
    }

    private void GetPurchaseUpdates()
    {
        var input = new ResetInput();
        // Reset stays false on every call, including the repeat calls made while HasMore is true.
        input.Reset = false;
        iapService.GetPurchaseUpdates(input);
    }

    private void HandleGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponse args)
    {
        if (String.Compare(args.Status, "SUCCESSFUL", StringComparison.CurrentCultureIgnoreCase) == 0)
        {
            if (logPayments)
            {
                Debug.Log("GetPurchaseUpdatesResponse Receipts: " + args.Receipts.Count);
            }

            // notify Amazon that the purchases were fulfilled
            for (var i = 0; i < args.Receipts.Count; i++)
            {
                // Each update receipt is fulfilled and reported by its SKU as a successful
                // transaction, with no check against currentProductId.
                NotifyFullfilment(args.Receipts[i].ReceiptId);

                if (OnTransactionFinished != null)
                {
                    OnTransactionFinished(args.Receipts[i].Sku, true, null);
                }

                if (logPayments)
                {
                    Debug.Log(String.Format("Receipt {0} cancelDate {1} purchaseDate {2} sku {3} productType {4}",
                        args.Receipts[i].ReceiptId,
                        args.Receipts[i].CancelDate,
                        args.Receipts[i].PurchaseDate,
                        args.Receipts[i].Sku,
                        args.Receipts[i].ProductType));
                }
            }

            if (logPayments)
            {
                Debug.Log("GetPurchaseUpdatesResponse Receipts HasMore: " + args.HasMore);
            }

            // Paging: each response with HasMore set triggers another request, whose response
            // re-enters this handler until HasMore is false. A non-successful status ends the
            // chain without a callback.
            if (args.HasMore)
            {
                GetPurchaseUpdates();
            }
        }
    }
}
