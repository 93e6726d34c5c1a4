/*
 * Serializable store configuration: a header, a common device config and per-device configs. Each
 * config lists real-money store payments, virtual-currency payments, unit costs of virtual items
 * and pop-ups that group payment ids. Text getters look keys up through the localization object of
 * the DordaTo singleton, and most of them return null for a null or empty key instead of calling
 * it.
 */
namespace Core.Json
{
	using System.Collections.Generic;
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;

    [System.Serializable]
	public class StoreDataJson
	{
		public string headerStore;
        public string bundleHeaderStore;

        [UnityEngine.Space(5)]
        public StoreDeviceConfig commonConfig;

        [UnityEngine.Space(5)]
        public StoreDeviceConfig[] devicesConfig;
    }

	[System.Serializable]
	public class StoreDeviceConfig
	{
		public string deviceId;
		public AppStorePaymentConfig[] appStorePaymentsConfig;
		public VirtualPaymentConfig[] virtualPaymentsConfig;
        public VirtualItemUnitaryCost[] virtualItemUnitaryCostConfig;
        public PaymentPopUpConfig[] appStorePopUpsConfig;
        public PaymentPopUpConfig[] virtualPopUpsConfig;


        /// <summary>
        /// Stays -1 unless the device data supplies a factor.
        /// </summary>
        public float softToHardCurrencyConversionFactor = -1;
	}

	[System.Serializable]
	public class AppStorePaymentConfig
	{
	    public string appStorePaymentId;
	    public VirtualPaymentItemConfig[] virtualPayments;
	    public string imageAtlasKey;
	    public string description;
        public bool bestOffer;
        public bool mostPopular;
        public bool promotionOffer;
        public string promotionOfferText;
        public string promotionOfferSubText;
        public string offerText;
        public bool isFree;
	    public SceneAndLevelConfig minSceneAndLevel;

        public string GetDescription()
        {
            if (string.IsNullOrEmpty(description))
                return null;

            return Singleton<DordaTo>.Instance.localization.Get(description); 
        }

        public string GetOfferText()
        {
            if (string.IsNullOrEmpty(offerText))
            {
                return null;
            }

            return Singleton<DordaTo>.Instance.localization.Get(offerText);
        }
    }

    [System.Serializable]
    public class SceneAndLevelConfig
    {
        public string chapterName;
        /// <summary>
        /// Stays -1 unless the data sets a level.
        /// </summary>
        public int level = -1;
    }

    [System.Serializable]
	public class VirtualPaymentItemConfig
	{
	    /// <summary>
	    /// Pairs a virtual item id with an atlas image key and an amount; both store payments and
	    /// virtual payments embed these.
	    /// </summary>
	    public VirtualItemData.VirtualItemIds virtualItemId;
	    public string imageAtlasKey;
	    public int amount;
	}

	[System.Serializable]
	public class PaymentPopUpConfig
	{
		public string popUpId;
		public string[] paymentIds;
		public string title;
		public string description;
		public string imageAtlasName;

		public string GetTitle()
		{
			if (string.IsNullOrEmpty(title))
				return null;
			
			return Singleton<DordaTo>.Instance.localization.Get(title); 
		}

        public string GetDescription()
        {
            if (string.IsNullOrEmpty(description))
                return null;
            
            return Singleton<DordaTo>.Instance.localization.Get(description); 
        }
	}

	[System.Serializable]
	public class VirtualPaymentConfig
	{
	    public string virtualPaymentId;
	    public string category;
	    public string itemName;
	    public VirtualPaymentItemConfig[] virtualPayments;
	    public string description;
	    public string[] extraText;
	    public VirtualPaymentCurrencyType currencyType;
	    public VirtualPaymentCostType packageCostType;
	    public int packageCost;
		public bool bestOffer;
		public bool mostPopular;
	    public string offerText;

        /// <summary>
        /// Unlike the other getters here, this passes description to localization with no empty-key
        /// check.
        /// </summary>
        public string GetDescription()
        {
            return Singleton<DordaTo>.Instance.localization.Get(description);
        }


        /// <summary>
        /// A null array gives null. Otherwise each key is localized in order, so an empty array
        /// gives an empty array and three keys give three strings.
        /// </summary>
        public string[] GetExtraText()
        {
            if (extraText == null)
                return null;

            List<string> textList = new List<string>();
            for (int i = 0; i < extraText.Length; i++)
            {
                textList.Add(Singleton<DordaTo>.Instance.localization.Get(extraText[i]));
            }

            return textList.ToArray();
        }

        public string GetOfferText()
        {
            if (string.IsNullOrEmpty(offerText))
            {
                return null;
            }

            return Singleton<DordaTo>.Instance.localization.Get(offerText);
        }

    }

	[System.Serializable]
	public class VirtualItemUnitaryCost
	{
	    public VirtualItemData.VirtualItemIds virtualItemId;
	    public int unitaryCost;
	}
}
