/*
 * Builds one group of goals under a title. Configure writes the localized title into titleText or
 * titleTextNonRomanic depending on localization.IsRomanic and hides the other, then instantiates
 * singleGoalPrefab once per entry under contentTransform. Entries lacking a sprite or quantity
 * text are skipped, and an instance without a GoalUIItem is destroyed.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TargetGoalUIBundleItem : MonoBehaviour
{
    public GoalUIItem singleGoalPrefab;
    public TextMeshProUGUI titleText;
    public Text titleTextNonRomanic;
    public Transform contentTransform;

    private void Awake()
    {
        // Without an assigned content parent, goal items become direct children of this object.
        if (contentTransform == null)
        {
            contentTransform = transform;
        }
    }

    public void Configure(string title, List<QuantitySprite> itemsData)
    {
        if (Singleton<DordaTo>.Instance.localization.IsRomanic)
        {
            if (titleText != null)
            {
                titleText.text = Singleton<DordaTo>.Instance.localization.Get(title);
            }

            if (titleTextNonRomanic != null)
            {
                titleTextNonRomanic.gameObject.SetActive(false);
            }
        }
        else
        {
            if (titleTextNonRomanic != null)
            {
                titleTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(title);
            }

            if (titleText != null)
            {
                titleText.gameObject.SetActive(false);
            }
        }

        // Items are appended on each call and earlier ones are not removed, so a second Configure
        // call adds a second set.
        for (int i = 0; i < itemsData.Count; i++)
        {
            this.AddGoalItem(this.singleGoalPrefab.gameObject, itemsData[i]);
        }
    }

    private void AddGoalItem(GameObject itemPrefab, QuantitySprite itemData)
    {
        if (itemData == null || itemPrefab == null || itemData.sprite == null || string.IsNullOrEmpty(itemData.quantity))
        {
            return;
        }

        var inst = Instantiate(itemPrefab);
        inst.transform.SetParent(this.contentTransform);
        // SetParent keeps world-space values by default, which changes the local scale under a
        // scaled canvas, so it is reset to one.
        inst.transform.localScale = Vector3.one;

        var goalUIItem = inst.GetComponent<GoalUIItem>();
        if (goalUIItem == null)
        {
            Destroy(inst);
            return;
        }

        goalUIItem.Configure(itemData.sprite, itemData.quantity, false);
    }
}
