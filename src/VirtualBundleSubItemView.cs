/*
 * Shows one bundle sub-item by writing its amount as text and its sprite into the image; a null
 * info leaves both unchanged.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VirtualBundleSubItemView : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI amount;

    public void Configure(VirtualPopUpSubItemInfo itemInfo)
    {
        if (itemInfo == null)
        {
            return;
        }

        this.amount.text = itemInfo.amount.ToString();
        this.image.sprite = itemInfo.image;
    }
}
