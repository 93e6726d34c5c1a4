/*
 * Abstract MonoBehaviour base for store managers. Subclasses implement product requests and
 * purchases and report results through two public delegate fields, which listeners such as
 * AppStoreEventsListener attach to.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class IAppStoreManager : MonoBehaviour
{
	public OnProductsRequestedDelegate OnProductsRequested;
	public OnTransactionFinishedDelegate OnTransactionFinished;

	public abstract void RequestProducts(string[] productIds);
	public abstract void PurchaseProduct(string productId);

    public delegate void OnProductsRequestedDelegate(List<ProductInfo> products, bool success, string errorMsg);
	public delegate void OnTransactionFinishedDelegate(string productId, bool success, string errorMsg);

}
