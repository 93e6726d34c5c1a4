/*
 * Plain data holders for store pop-up entries: an abstract base with price, text and offer flags,
 * a single-item subclass with one amount, and a bundle subclass listing sub-items.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AppStorePopUpItemInfo
{
	public string paymentId;
	public string descrition;
	public Sprite image;
	public string formatedPrice;
	public bool bestOffer;
	public bool mostPopular;
	public string offerText;
    public bool isFree;

    public bool promotionOffer;
    public string promotionOfferText;
    public string promotionOfferSubText;
}

public class SingleAppStorePopUpItemInfo : AppStorePopUpItemInfo
{
	public int amount;
}

public class BundleAppStorePopUpItemInfo : AppStorePopUpItemInfo
{
	/// <summary>
	/// Starts as an empty list rather than null, so sub-items can be added without creating the
	/// list first.
	/// </summary>
	public List<BundlePopUpSubItemInfo> subItems = new List<BundlePopUpSubItemInfo>();
}

public class BundlePopUpSubItemInfo
{
	public Sprite image;
	public int amount;
	public string formattedAmount;
}

public class BuySoftCoinPopupInfo
{
    public int softCoinAmount;
    public int hardCoinCost;
}
