/*
 * Fills one single-product entry in the store from a SingleAppStorePopUpItemInfo and reports taps
 * on it. Configure copies the payment id, free flag, texts and sprite, shows or hides the optional
 * badges, and localizes promotion texts by key. Purchase then raises the static
 * OnStoreItemButtonPushed with that payment id and flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using DG.Tweening;

public class SingleStoreItemPopUpButton : MonoBehaviour
{
    // *******************************************************
    // Events
    // *******************************************************
    public static event Action<string, bool> OnStoreItemButtonPushed;

    // *******************************************************
    // Public Members.
    // *******************************************************
    public LocalizeNonRomanicSelector title;
    public TMPro.TextMeshProUGUI amount;
    public Image image;
    public Text price;
    public GameObject bestOffer;
    public GameObject mostPopular;
    public GameObject promotion;
    public LocalizeNonRomanicSelector promotionSubText;
    public TMPro.TextMeshProUGUI promotionText;
    public TMPro.TextMeshProUGUI offerText;

    // *******************************************************
    // Private Members.
    // *******************************************************
    private bool isFree;
    private string paymentId;

    // *******************************************************
    // Public Methods.
    // *******************************************************
    public void Configure(SingleAppStorePopUpItemInfo itemInfo)
    {
        if (itemInfo == null)
        {
            return;
        }

        paymentId = itemInfo.paymentId;
        isFree = itemInfo.isFree;
        title.text = itemInfo.descrition;
        // amount is numeric and is formatted through the localization service, unlike bundle
        // sub-items, which may carry a preformatted string.
        amount.text = DordaTo.Instance.localization.GetNumberFormatted(itemInfo.amount);
        image.sprite = itemInfo.image;
        price.text = itemInfo.formatedPrice;

        if (bestOffer != null)
        {
            bestOffer.SetActive(itemInfo.bestOffer);
        }

        if (bestOffer != null)
        {
            bestOffer.SetActive(itemInfo.bestOffer);
        }

        if (promotion != null)
        {
            promotion.SetActive(itemInfo.promotionOffer);

            // promotionOfferText and promotionOfferSubText are localization keys; the sub text is
            // set only when the main text is, and text fields keep their old values when a key is
            // empty.
            if(promotionText != null && !string.IsNullOrEmpty(itemInfo.promotionOfferText))
            {
                promotionText.text = DordaTo.Instance.localization.Get(itemInfo.promotionOfferText);

                if(promotionSubText != null && !string.IsNullOrEmpty(itemInfo.promotionOfferSubText))
                {
                    promotionSubText.text = DordaTo.Instance.localization.Get(itemInfo.promotionOfferSubText);
                }
            }
        }

        if (offerText != null)
        {
            if (!string.IsNullOrEmpty(itemInfo.offerText))
            {
                offerText.text = itemInfo.offerText;
                // The parent of offerText serves as the badge and is shown only when there is
                // text.
                offerText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                offerText.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void Purchase()
    {
        if (OnStoreItemButtonPushed != null)
        {
            // paymentId is null until a Configure call gets past its null check.
            OnStoreItemButtonPushed(paymentId, isFree);
        }
    }
}
