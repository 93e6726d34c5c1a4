// Stand-in for Prime31's cross-platform IAP wrapper (IAP, IAPProduct) over the Google billing stand-in in
// GoogleIAB.cs: it answers through GoogleIAB's events, so a purchase fails (cancelled) unless a test called
// GoogleIAB.TestLetNextPurchaseSucceed, and a product list holds only the products the game asked for (at 0.00 XXX).
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class IAP
    {
        public static void init(string androidPublicKey)
        {
            GoogleIAB.init(androidPublicKey);
        }

        /// <summary>Answers with the Android products asked for (null when the query fails).</summary>
        public static void requestProductData(string[] iosProductIdentifiers, string[] androidProductIdentifiers, Action<List<IAPProduct>> completionHandler)
        {
            Action<List<GooglePurchase>, List<GoogleSkuInfo>> onSucceeded = null;
            onSucceeded = (purchases, skus) =>
            {
                GoogleIABManager.queryInventorySucceededEvent -= onSucceeded;
                var products = new List<IAPProduct>();
                foreach (var sku in skus) products.Add(new IAPProduct(sku));
                completionHandler?.Invoke(products);
            };
            GoogleIABManager.queryInventorySucceededEvent += onSucceeded;
            // The iOS identifiers are ignored: the list always comes from the Google billing
            // query, where the real wrapper uses them when running on iOS.
            GoogleIAB.queryInventory(androidProductIdentifiers);
        }

        /// <summary>Buys and then consumes the product; answers (true, null) once consumed, else (false, error).</summary>
        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            Action<GooglePurchase> onSucceeded = null;
            Action<string, int> onFailed = null;
            Action<GooglePurchase> onConsumed = null;
            Action<string> onConsumeFailed = null;
            Action release = () =>
            {
                GoogleIABManager.purchaseSucceededEvent -= onSucceeded;
                GoogleIABManager.purchaseFailedEvent -= onFailed;
                GoogleIABManager.consumePurchaseSucceededEvent -= onConsumed;
                GoogleIABManager.consumePurchaseFailedEvent -= onConsumeFailed;
            };
            onSucceeded = purchase =>
            {
                if (purchase.productId != productId) return;
                GoogleIAB.consumeProduct(productId);
            };
            onFailed = (error, response) =>
            {
                release();
                completionHandler?.Invoke(false, error);
            };
            onConsumed = purchase =>
            {
                if (purchase.productId != productId) return;
                release();
                completionHandler?.Invoke(true, null);
            };
            onConsumeFailed = error =>
            {
                release();
                completionHandler?.Invoke(false, error);
            };
            GoogleIABManager.purchaseSucceededEvent += onSucceeded;
            GoogleIABManager.purchaseFailedEvent += onFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += onConsumed;
            GoogleIABManager.consumePurchaseFailedEvent += onConsumeFailed;
            GoogleIAB.purchaseProduct(productId, string.Empty);
        }
    }

    public class IAPProduct
    {
        public string productId;
        public string title;
        public string price;
        public string formattedPrice;
        public string description;
        public string currencyCode;
        public string countryCode;

        internal IAPProduct(GoogleSkuInfo sku)
        {
            productId = sku.productId;
            title = sku.title;
            price = sku.price;
            formattedPrice = sku.price;
            description = sku.description;
            currencyCode = sku.priceCurrencyCode;
            countryCode = string.Empty;
        }

        public override string ToString()
        {
            return string.Format("<IAPProduct> productId: {0}, title: {1}, price: {2}, description: {3}", productId, title, price, description);
        }
    }
}
