// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). There is no store here and nobody pays: billing answers as supported, an inventory query
// lists only the products the game asks for (no price is known: each is listed at 0.00 in XXX, ISO 4217's
// code for no currency, as a number the game can read), and every purchase fails as one the
// player cancelled, through purchaseFailedEvent as a real failure does. Only a test's own call,
// GoogleIAB.TestLetNextPurchaseSucceed, makes the next purchase succeed. Answers arrive on the next frame.
using System;
using System.Collections.Generic;
using Services;

namespace Prime31
{
    public static class GoogleIAB
    {
        // Google Play Billing's response code for a purchase the user cancelled
        public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;

        static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();
        static bool s_LetNextPurchaseSucceed;
        static int s_Orders;

        /// <summary>Whether the plugin logs to the console (it only records the wish here).</summary>
        public static bool LoggingEnabled { get; private set; }

        /// <summary>The public key the game last initialised billing with.</summary>
        public static string PublicKey { get; private set; }

        /// <summary>Test hook: the next purchase succeeds (the test pays for it). Nothing else makes one succeed.</summary>
        public static void TestLetNextPurchaseSucceed()
        {
            s_LetNextPurchaseSucceed = true;
        }

        /// <summary>HeadlessHost.Reset starts a fresh player: nothing owned, no purchase let through.</summary>
        internal static void ResetState()
        {
            s_Owned.Clear();
            s_LetNextPurchaseSucceed = false;
        }

        public static void enableLogging(bool shouldEnable)
        {
            LoggingEnabled = shouldEnable;
        }

        internal static void init(string publicKey)
        {
            PublicKey = publicKey;
            ServiceCallbacks.NextFrame(GoogleIABManager.RaiseBillingSupported);
        }

        internal static void queryInventory(string[] skus)
        {
            var skuInfos = new List<GoogleSkuInfo>();
            if (skus != null)
            {
                foreach (var sku in skus)
                {
                    if (!string.IsNullOrEmpty(sku)) skuInfos.Add(new GoogleSkuInfo(sku));
                }
            }
            var owned = new List<GooglePurchase>(s_Owned);
            ServiceCallbacks.NextFrame(() => GoogleIABManager.RaiseQueryInventorySucceeded(owned, skuInfos));
        }

        internal static void purchaseProduct(string sku, string developerPayload)
        {
            if (!s_LetNextPurchaseSucceed)
            {
                ServiceCallbacks.NextFrame(() => GoogleIABManager.RaisePurchaseFailed("User canceled. (response: 1:User Canceled)", BILLING_RESPONSE_RESULT_USER_CANCELED));
                return;
            }
            s_LetNextPurchaseSucceed = false;
            s_Orders++;
            var purchase = new GooglePurchase(sku, "TEST." + s_Orders, developerPayload);
            s_Owned.Add(purchase);
            ServiceCallbacks.NextFrame(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
        }

        public static void consumeProduct(string sku)
        {
            var purchase = s_Owned.Find(p => p.productId == sku);
            if (purchase == null)
            {
                ServiceCallbacks.NextFrame(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
                return;
            }
            s_Owned.Remove(purchase);
            ServiceCallbacks.NextFrame(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void RaisePurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
        internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
        internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }

    public class GooglePurchase
    {
        public string packageName;
        public string orderId;
        public string productId;
        public string developerPayload;
        public string type = "inapp";
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
        public string signature;
        public string originalJson;

        internal GooglePurchase(string productId, string orderId, string developerPayload)
        {
            this.productId = productId;
            this.orderId = orderId;
            this.developerPayload = developerPayload ?? string.Empty;
            packageName = UnityEngine.Application.identifier;
            purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            purchaseToken = Guid.NewGuid().ToString("N");
            // a test's purchase is not signed by any store
            signature = string.Empty;
            originalJson = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", orderId }, { "packageName", packageName }, { "productId", productId },
                { "purchaseTime", purchaseTime }, { "purchaseState", purchaseState },
                { "developerPayload", this.developerPayload }, { "purchaseToken", purchaseToken }
            });
        }

        public override string ToString()
        {
            return string.Format("<GooglePurchase> packageName: {0}, orderId: {1}, productId: {2}, developerPayload: {3}, purchaseToken: {4}, purchaseState: {5}",
                packageName, orderId, productId, developerPayload, purchaseToken, purchaseState);
        }
    }

    public class GoogleSkuInfo
    {
        public string title = string.Empty;
        public string price = "0.00";
        public string type = "inapp";
        public string description = string.Empty;
        public string productId;
        public string priceCurrencyCode = "XXX";

        internal GoogleSkuInfo(string productId)
        {
            this.productId = productId;
        }

        public override string ToString()
        {
            return string.Format("<GoogleSkuInfo> title: {0}, price: {1}, type: {2}, description: {3}, productId: {4}, priceCurrencyCode: {5}",
                title, price, type, description, productId, priceCurrencyCode);
        }
    }
}
