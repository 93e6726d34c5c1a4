/*
 * Item button of the virtual store popup. Configure copies a VirtualStorePopUpItemInfo into the
 * button's labels and badges, keeps its virtualPaymentId, and fills the sub-item views either by
 * instantiating subItemPrefab per entry or, when subItemGameObject has entries, by reusing those
 * objects in order. Purchase does not buy anything itself: it raises the static
 * OnVirtualStoreItemButtonPushed with the stored id for subscribers to act on, and subscribes to
 * PaymentsManager.OnVirtualItemAdded with a handler that removes itself on the next notification.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VirtualBundleStoreItemPopUpButton : MonoBehaviour
{
    public TextMeshProUGUI description;
    public Image image;
    public Text price;
    public TextMeshProUGUI priceTextMeshPro;
    public GameObject bestOffer;
    public GameObject mostPopular;
    public TextMeshProUGUI offerText;
    public LocalizeNonRomanicSelector offerTextSelector;


    [Header("SubItem generation from prefab")]
    public GameObject subItemPrefab;
    public RectTransform subItemsContent;

    [Header("SubItem in game objet directly")]
    public GameObject[] subItemGameObject;


    /// <summary>
    /// Static, so one subscriber hears presses from every button and tells them apart by the
    /// payment id.
    /// </summary>
    public static event Action<string> OnVirtualStoreItemButtonPushed;

    private string virtualPaymentId;
    private string firstBuyAudioKey;

    public void Configure(VirtualStorePopUpItemInfo itemInfo)
    {
        if (itemInfo == null)
        {
            return;
        }

        // Kept for Purchase; a button that was never configured raises the event with a null id.
        this.virtualPaymentId = itemInfo.virtualPaymentId;

        if (this.description != null)
        {
            this.description.text = itemInfo.descrition;
        }

        // The cost is formatted once and written to the legacy Text when assigned, otherwise to
        // the TextMeshPro label, never both.
        string costText = Singleton<DordaTo>.Instance.localization.GetNumberFormatted(itemInfo.coinCost);
        if (price != null)
        {
            this.price.text = costText;
        }
        else if (priceTextMeshPro != null)
        {
            this.priceTextMeshPro.text = costText;
        }

        if (bestOffer != null)
        {
            bestOffer.SetActive(itemInfo.bestOffer);
        }

        if (mostPopular != null)
        {
            mostPopular.SetActive(itemInfo.mostPopular);
        }

        // The selector takes precedence: with both assigned, offerText is left untouched; an empty
        // offer string hides whichever label is used.
        if (offerTextSelector != null)
        {
            if (!string.IsNullOrEmpty(itemInfo.offerText))
            {
                this.offerTextSelector.text = itemInfo.offerText;
                this.offerTextSelector.gameObject.SetActive(true);
            }
            else
            {
                this.offerTextSelector.gameObject.SetActive(false);
            }
        }
        else if (offerText != null)
        {
            if (!string.IsNullOrEmpty(itemInfo.offerText))
            {
                offerText.text = itemInfo.offerText;
                offerText.gameObject.gameObject.SetActive(true);
            }
            else
            {
                offerText.gameObject.gameObject.SetActive(false);
            }
        }

        this.GenerateSubItems(itemInfo.items);
    }

    public void Purchase()
    {
        // Each press adds one subscription and each item-added notification removes one, so two
        // presses before any item arrives need two notifications to clear both.
        PaymentsManager.OnVirtualItemAdded += PaymentsManager_OnVirtualItemAdded;

        if (OnVirtualStoreItemButtonPushed != null)
        {
            OnVirtualStoreItemButtonPushed(virtualPaymentId);
        }
    }

    /// <summary>
    /// Genera un VirtualBundleSubItemView por cada items descrito en subItems si no hay nada en subItemGameObject. Caso contrario actualiza los datos en cada item.
    /// </summary>
    private void GenerateSubItems(List<VirtualPopUpSubItemInfo> subItems)
    {
        if (subItems == null)
        {
            return;
        }

        // A null or empty subItemGameObject array switches to prefab generation.
        bool generateFromPrefab = this.subItemGameObject == null || this.subItemGameObject.Length == 0;
        if (generateFromPrefab)
        {
            for (int i = 0; i < subItems.Count; i++)
            {
                this.GenerateSubItem(subItems[i]);
            }
        }
        else
        {
            // With fixed objects, entries beyond the array length are dropped and surplus objects
            // keep their old content, e.g. 4 entries and 3 objects fill all three and drop the
            // fourth.
            for (int i = 0; i < subItems.Count; i++)
            {
                if (i < this.subItemGameObject.Length)
                {
                    ConfigureSubItem(subItems[i], this.subItemGameObject[i]);
                }
            }
        }

    }

    /// <summary>
    /// Genera un VirtualBundleSubItemView usando un prefab y lo configura usando el data de itemInfo
    /// </summary>
    /// <param name="itemInfo">Informacion del ítem a crear.</param>
    private void GenerateSubItem(VirtualPopUpSubItemInfo itemInfo)
    {
        if (itemInfo == null || this.subItemPrefab == null || this.subItemsContent == null)
        {
            return;
        }

        // Create prefab
        var inst = Instantiate(this.subItemPrefab);
        inst.transform.SetParent(this.subItemsContent);
        // Reset to unit scale after reparenting, since SetParent keeps world scale by default.
        inst.transform.localScale = new Vector3(1f, 1f, 1f);

        this.ConfigureSubItem(itemInfo, inst);
    }

    /// <summary>
    /// Configura la instancia de un item dado un data.
    /// </summary>
    /// <param name="itemInfo">Data del item.</param>
    /// <param name="subItemInstance">Instancia del ítem.</param>
    private void ConfigureSubItem(VirtualPopUpSubItemInfo itemInfo, GameObject subItemInstance)
    {
        if (itemInfo == null || subItemInstance == null)
        {
            return;
        }

        // An object without a VirtualBundleSubItemView is left unchanged.
        var view = subItemInstance.GetComponent<VirtualBundleSubItemView>();
        if (view == null)
        {
            return;
        }

        view.Configure(itemInfo);
    }

    private void PaymentsManager_OnVirtualItemAdded(VirtualItemData.VirtualItemIds arg1, int arg2)
    {
        // Unsubscribes on the first notification, whatever item id and amount it carries.
        PaymentsManager.OnVirtualItemAdded -= PaymentsManager_OnVirtualItemAdded;
    }
}
