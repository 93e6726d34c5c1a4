// Stand-in for the Amazon In-App Purchasing v2 plugin (com.amazon.device.iap.cpt): the service interface,
// its implementation and the request/response types the game's Amazon store manager uses. There is no
// Amazon store here and nobody has paid: a purchase-updates request answers, on the next frame, that no
// purchases are waiting; fulfilment notices are recorded (Fulfilled) for a test to read.
using System.Collections.Generic;
using Services;

namespace com.amazon.device.iap.cpt
{
    public delegate void GetProductDataResponseDelegate(GetProductDataResponse eventName);
    public delegate void PurchaseResponseDelegate(PurchaseResponse eventName);
    public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse eventName);

    public interface IAmazonIapV2
    {
        RequestOutput GetPurchaseUpdates(ResetInput resetInput);
        void NotifyFulfillment(NotifyFulfillmentInput notifyFulfillmentInput);
        void AddGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate);
        void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate);
        void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
        void RemovePurchaseResponseListener(PurchaseResponseDelegate responseDelegate);
        void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate);
        void RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate);
    }

    public class AmazonIapV2Impl : IAmazonIapV2
    {
        static AmazonIapV2Impl s_Instance;

        readonly List<GetProductDataResponseDelegate> m_ProductDataListeners = new List<GetProductDataResponseDelegate>();
        readonly List<PurchaseResponseDelegate> m_PurchaseListeners = new List<PurchaseResponseDelegate>();
        readonly List<GetPurchaseUpdatesResponseDelegate> m_PurchaseUpdatesListeners = new List<GetPurchaseUpdatesResponseDelegate>();
        int m_Requests;

        public static IAmazonIapV2 Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = new AmazonIapV2Impl();
                return s_Instance;
            }
        }

        /// <summary>The fulfilment notices the game sent (receipt id, result).</summary>
        public readonly List<NotifyFulfillmentInput> Fulfilled = new List<NotifyFulfillmentInput>();

        /// <summary>
        /// resetInput is ignored in this stub. The plugin reads Reset to send the whole purchase
        /// history rather than only the changes since the last request.
        /// </summary>
        public RequestOutput GetPurchaseUpdates(ResetInput resetInput)
        {
            var output = new RequestOutput { RequestId = (++m_Requests).ToString() };
            var response = new GetPurchaseUpdatesResponse
            {
                Status = "SUCCESSFUL",
                Receipts = new List<PurchaseReceipt>(),
                HasMore = false
            };
            ServiceCallbacks.NextFrame(() =>
            {
                foreach (var listener in m_PurchaseUpdatesListeners.ToArray()) listener(response);
            });
            return output;
        }

        public void NotifyFulfillment(NotifyFulfillmentInput notifyFulfillmentInput)
        {
            Fulfilled.Add(notifyFulfillmentInput);
        }

        /// <summary>
        /// This stub keeps product data and purchase listeners but never calls them, because it has
        /// no product data or purchase request. The plugin answers those requests through these
        /// listeners.
        /// </summary>
        public void AddGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate) { m_ProductDataListeners.Add(responseDelegate); }
        public void RemoveGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate) { m_ProductDataListeners.Remove(responseDelegate); }
        public void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate) { m_PurchaseListeners.Add(responseDelegate); }
        public void RemovePurchaseResponseListener(PurchaseResponseDelegate responseDelegate) { m_PurchaseListeners.Remove(responseDelegate); }
        public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate) { m_PurchaseUpdatesListeners.Add(responseDelegate); }
        public void RemoveGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate) { m_PurchaseUpdatesListeners.Remove(responseDelegate); }
    }

    public class RequestOutput
    {
        public string RequestId { get; set; }
    }

    public class ResetInput
    {
        public bool Reset { get; set; }
    }

    public class NotifyFulfillmentInput
    {
        public string ReceiptId { get; set; }
        public string FulfillmentResult { get; set; }
    }

    public class ProductData
    {
        public string Sku { get; set; }
        public string Price { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }

    public class PurchaseReceipt
    {
        public string ReceiptId { get; set; }
        public long CancelDate { get; set; }
        public long PurchaseDate { get; set; }
        public string Sku { get; set; }
        public string ProductType { get; set; }
    }

    public class GetProductDataResponse
    {
        public Dictionary<string, ProductData> ProductDataMap { get; set; }
        public List<string> UnavailableSkus { get; set; }
        public string Status { get; set; }
    }

    public class PurchaseResponse
    {
        public PurchaseReceipt PurchaseReceipt { get; set; }
        public string Status { get; set; }
    }

    public class GetPurchaseUpdatesResponse
    {
        public List<PurchaseReceipt> Receipts { get; set; }
        public string Status { get; set; }
        public bool HasMore { get; set; }
    }
}
