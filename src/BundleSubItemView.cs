/*
 * Shows one item inside a bundle: its icon and an amount label, preferring a preformatted amount
 * string and otherwise formatting the numeric amount through the localization service.
 */
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using DG.Tweening;


public class BundleSubItemView : MonoBehaviour
{
    // Public members and references.
    public Image image;
    public LocalizeNonRomanicSelector amount;

    // *******************************************************
    // Public methods.
    // *******************************************************
    public void Configure(BundlePopUpSubItemInfo itemInfo)
    {

        if (itemInfo == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(itemInfo.formattedAmount))
        {
            amount.text = itemInfo.formattedAmount;
        }
        else
        {
            // Reached when formattedAmount is null or empty, e.g. "" with amount 500 shows 500 as
            // the localization service formats it.
            amount.text = DordaTo.Instance.localization.GetNumberFormatted(itemInfo.amount);
        }

        image.sprite = itemInfo.image;
    }
}
