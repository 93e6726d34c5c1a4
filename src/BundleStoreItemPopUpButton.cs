/*
 * Fills one bundle offer entry in the store from a BundleAppStorePopUpItemInfo and reports taps on
 * it. Configure copies the texts, sprite and flags onto the UI references. It then spawns one
 * sub-item row under subItemsContent for each entry of subItems, and each row is filled by
 * BundleSubItemView. Purchase later raises the static OnStoreItemButtonPushed with the payment id
 * and free flag that Configure stored, so every listener receives taps from every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using DG.Tweening;


public class BundleStoreItemPopUpButton : MonoBehaviour
{
    // Public members and references.
    public LocalizeNonRomanicSelector title;
    public LocalizeNonRomanicSelector titleShadow;
    public Image image;
    public Text price;
    public bool isFree;
    public GameObject bestOffer;
    public GameObject mostPopular;
    public LocalizeNonRomanicSelector offerText;
    public GameObject subItemPrefab;
    public RectTransform subItemsContent;

    // Actions.
    public static event Action<string, bool> OnStoreItemButtonPushed;

    // *******************************************************
    // Private members.
    // *******************************************************
    private string paymentId;

    // *******************************************************
    // Public methods.
    // *******************************************************
    public void Configure(BundleAppStorePopUpItemInfo itemInfo)
    {
        if (itemInfo == null)
        {
            return;
        }

        // paymentId is stored only so Purchase can pass it back out; until a Configure call gets
        // past its null check it is null.
        paymentId = itemInfo.paymentId;
        title.text = itemInfo.descrition;
        titleShadow.text = itemInfo.descrition;
        image.sprite = itemInfo.image;
        price.text = itemInfo.formatedPrice;

        isFree = itemInfo.isFree;
        if (bestOffer != null)
        {
            bestOffer.SetActive(itemInfo.bestOffer);
        }

        if (mostPopular != null)
        {
            mostPopular.SetActive(itemInfo.mostPopular);
        }

        if (offerText != null)
        {
            if (!string.IsNullOrEmpty(itemInfo.offerText))
            {
                offerText.text = itemInfo.offerText;
                // The offer text's parent object acts as the visible badge, so it is shown only
                // when there is text; offerText must have a parent.
                offerText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                offerText.transform.parent.gameObject.SetActive(false);
            }
        }

        // Rows are appended to subItemsContent without removing earlier ones, so a second
        // Configure on the same instance adds a second set.
        GenerateSubItems(itemInfo.subItems);
    }

    public void Purchase()
    {
        if (OnStoreItemButtonPushed != null)
        {
            OnStoreItemButtonPushed(paymentId, isFree);
        }
    }

    // *******************************************************
    // Private methods.
    // *******************************************************
    private void GenerateSubItems(List<BundlePopUpSubItemInfo> subItems)
    {
        if (subItems == null)
        {
            return;
        }

        for (int i = 0; i < subItems.Count; ++i)
        {
            GenerateSubItem(subItems[i]);
        }
    }

    private void GenerateSubItem(BundlePopUpSubItemInfo itemInfo)
    {
        if (itemInfo == null || subItemPrefab == null || subItemsContent == null)
        {
            return;
        }

        GameObject go = GameObject.Instantiate(subItemPrefab) as GameObject;
        go.transform.SetParent(subItemsContent);
        // SetParent keeps the world transform by default, so the local scale is reset to 1 to
        // cancel any scale of the parent canvas.
        go.transform.localScale = new Vector3(1, 1, 1);

        BundleSubItemView view = go.GetComponent<BundleSubItemView>();
        if (view == null)
        {
            return;
        }

        view.Configure(itemInfo);
    }
}
