using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using System.Linq;

public class SimulateAppStoreManager : IAppStoreManager
{
	public const string PLATFORM_ID_IOS = "IOS";
	public const string PLATFORM_ID_ANDROID = "ANDROID";
	public const string PLATFORM_ID_AMAZON = "AMAZON";

	public ProductInfo[] simulatedProducts;
	public ProductInfoPlatform[] simulatedProductsPlatforms;

	public bool simulateRequestProductsError;
	public bool simulatePurchaseProductError;

	public float simulateResponseTime;

    public bool showPurchaseOkPopUp = true;
    public bool showPurchaseErrorPopUp = true;

    private PaymentsPopUpsManager paymentsPopUpsManager;


    void Start()
	{
		GetSimulatedProducts();

        paymentsPopUpsManager = Singleton<DordaTo>.Instance.paymentsManager.paymentsPopUpsManager;
    }

	public override void RequestProducts(string[] productIds)
	{
		StartCoroutine(SimulateRequestProducts(productIds));
	}

	public override void PurchaseProduct(string productId)
	{
		StartCoroutine(SimulatePurchaseProduct(productId));
	}

	private IEnumerator SimulateRequestProducts(string[] productIds)
	{
		yield return new WaitForSeconds(simulateResponseTime);

		List<ProductInfo> products = new List<ProductInfo>();
		for(int i = 0; i < productIds.Length; i++)
		{
			string productId = productIds[i];
			ProductInfo product = GetProduct(productId);
			if (product != null)
			{
				products.Add(product);
			}			
		}

		bool success = false;
		string errorMsg = null;
		if (simulateRequestProductsError)
		{
			success = false;
			errorMsg = "SIMULATED_ERROR";
		}
		else
		{
			success = products.Count > 0;
			errorMsg = null;
			if (!success)
			{
				errorMsg = "EMPTY_PRODUCTS";
			}
		}
		
		if (OnProductsRequested != null)
		{
			OnProductsRequested(products, success, errorMsg);
		}

		yield return null;
	}

	private IEnumerator SimulatePurchaseProduct(string productId)
	{
		yield return new WaitForSeconds(simulateResponseTime);

		bool success = false;
		string errorMsg = null;
		if(simulatePurchaseProductError)
		{
			success = false;
			errorMsg = "SIMULATED_ERROR";

            ShowError();
        }
        else
		{
			success = true;
			errorMsg = null;

            ShowSuccess();
        }

		if (OnTransactionFinished != null)
		{
			OnTransactionFinished(productId, success, errorMsg);
		}
		
		yield return null;
	}

	private ProductInfo GetProduct(string productId)
	{
		for (int i = 0; i < simulatedProducts.Length; ++i)
		{
			ProductInfo productInfo = simulatedProducts[i];
			if (productInfo.productId == productId)
			{
				return productInfo;
			}
		}
		return null;
	}

    private void ShowError()
    {
        if (!showPurchaseErrorPopUp)
        {
            return;
        }

        if (paymentsPopUpsManager != null)
        {
            paymentsPopUpsManager.ShowStoreErrorPopUp();
        }
    }

    private void ShowSuccess()
    {
        if (!showPurchaseOkPopUp)
        {
            return;
        }

        if (paymentsPopUpsManager != null)
        {
            paymentsPopUpsManager.ShowAppStorePurchaseOkPopUp();
        }
    }

    private void GetSimulatedProducts()
    {
        string currentPlatformId = GetCurrentPlaformId();
        simulatedProducts = GetProductInfo(currentPlatformId);
    }

    private ProductInfo[] GetProductInfo(string platformId)
    {
        if(simulatedProductsPlatforms == null || string.IsNullOrEmpty(platformId))
        {
            return null;
        }

        ProductInfo[] productInfo = simulatedProductsPlatforms.Where(product => product.platformId == platformId)
                                                                .First().simulatedProducts;

        return productInfo;
    }

    private string GetCurrentPlaformId()
    {
        string platformId = PLATFORM_ID_IOS;
#if PLATFORM_ANDROID_GOOGLE
		platformId = PLATFORM_ID_ANDROID;
#elif PLATFORM_ANDROID_AMAZON
		platformId = PLATFORM_ID_AMAZON;
#endif
        return platformId;
    }
}

[Serializable]
public class ProductInfoPlatform
{
    public string platformId;
    public ProductInfo[] simulatedProducts;
}
