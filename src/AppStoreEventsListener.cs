/*
 * Bridges a store manager to the PaymentsManager. It attaches to the store's product and
 * transaction delegates and forwards each callback's product list or product id, with its success
 * flag. The error message is dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppStoreEventsListener : MonoBehaviour
{
	public IAppStoreManager appStoreManager;
	public PaymentsManager paymentsManager;

	void Awake()
	{
        SubscribeEvents();
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

	public void Configure(IAppStoreManager appStoreManager, PaymentsManager paymentsManager)
	{
		// Detaches from the previous manager first, so reconfiguring does not leave a stale or
		// doubled subscription. Awake has already subscribed if the fields were set in the
		// Inspector.
		UnsubscribeEvents();

		this.appStoreManager = appStoreManager;
		this.paymentsManager = paymentsManager;

        SubscribeEvents();
	}

    private void SubscribeEvents()
    {
		if(appStoreManager != null)
		{
			appStoreManager.OnProductsRequested += HandleOnProductsRequested;
			appStoreManager.OnTransactionFinished += HandleOnTransactionFinished;
		}
    }

    private void UnsubscribeEvents()
    {
		if(appStoreManager != null)
		{
	        appStoreManager.OnProductsRequested -= HandleOnProductsRequested;
			appStoreManager.OnTransactionFinished -= HandleOnTransactionFinished;
		}
    }

    /// <summary>
    /// The null check lets the listener exist before Configure supplies a PaymentsManager;
    /// callbacks that arrive before then are ignored.
    /// </summary>
    private void HandleOnProductsRequested(List<ProductInfo> products, bool success, string errorMsg)
    {
        if (paymentsManager != null)
        {
            paymentsManager.LoadProductsResponse(products, success);
        }
    }

    private void HandleOnTransactionFinished(string productId, bool success, string errorMsg)
    {
        if (paymentsManager != null)
        {
            paymentsManager.TransactionResponse(productId, success);
        }
    }
}
