/*
 * Plain data for virtual store pop-ups. A pop-up carries a title, description, image and list of
 * offers; each offer carries its coin cost, flags, texts and sub-items with their sprite and
 * amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class VirtualStorePopUpItemInfo
{
    public string virtualPaymentId;
    public string descrition;
    public string[] extraText;
    /// <summary>
    /// Starts as an empty list; itemsInfo on VirtualStorePopUpInfo has no default, and
    /// ShowVirtualStorePopUp rejects it when null or empty.
    /// </summary>
    public List<VirtualPopUpSubItemInfo> items = new List<VirtualPopUpSubItemInfo>();
    public int coinCost;
    public bool bestOffer;
    public bool mostPopular;
    public string offerText;
}

public class VirtualPopUpSubItemInfo
{
    public Sprite image;
    public int amount;
}

public class VirtualStorePopUpInfo
{
    public string popupId;
    public List<VirtualStorePopUpItemInfo> itemsInfo;
    public string title;
    public string description;
    public Sprite image;
}
