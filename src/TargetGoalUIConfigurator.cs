/*
 * Assembles the goals panel from bundle prefabs chosen by id. AddGoalType finds the
 * TargetGoalUIConfig whose id matches, instantiates its prefab under contentTransform and
 * configures the prefab's TargetGoalUIBundleItem with the title and items. A separator is inserted
 * before every bundle except the first, and goalsList, which records the bundles added so far, is
 * what decides whether a separator is needed. SetGoalTranslation sets the heading text on the
 * localization selector.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;

/// <summary>
/// Pairs an id string with the bundle prefab used for goals of that type.
/// </summary>
[Serializable]
public class TargetGoalUIConfig
{
    public string id;
    public GameObject goalPrefab;
}

public class TargetGoalUIConfigurator : MonoBehaviour
{
    public TargetGoalUIConfig[] goalsConfig;
    public GameObject separatorPrefab;
    public Transform contentTransform;
    public LocalizeNonRomanicSelector goalLocalization;

    private List<GameObject> goalsList = new List<GameObject>();

    public void AddGoalType(string configId, string title, List<QuantitySprite> itemsData)
    {
        // An unknown or empty id, or a missing content parent, adds nothing and reports nothing.
        TargetGoalUIConfig config = this.GetConfig(configId);
        if (config == null || this.contentTransform == null)
        {
            return;
        }

        GameObject goalItemPrefab = config.goalPrefab;
        if (goalItemPrefab == null)
        {
            return;
        }
        this.AddGoalBundle(goalItemPrefab, title, itemsData);
    }

    public void SetGoalTranslation(bool multipleGoals)
    {
        // Without a localization selector the call has no effect.
        if (goalLocalization != null)
        {
            if (multipleGoals)
            {
                goalLocalization.text = Singleton<DordaTo>.Instance.localization.Get("goals");
            }
            else
            {
                goalLocalization.text = Singleton<DordaTo>.Instance.localization.Get("goals");
            }
        }
    }

    private TargetGoalUIConfig GetConfig(string configId)
    {
        if (string.IsNullOrEmpty(configId))
        {
            return null;
        }

        // The first config with a matching id wins, so a duplicate id later in the array is never
        // used; null entries are skipped.
        foreach (var config in this.goalsConfig)
        {
            if (config == null)
            {
                continue;
            }

            if (config.id == configId)
            {
                return config;
            }
        }

        return null;
    }

    private void AddGoalBundle(GameObject bundleItemPrefab, string title, List<QuantitySprite> itemsData)
    {
        if (itemsData == null || bundleItemPrefab == null)
        {
            return;
        }

        // Separators go between bundles: with two bundles already added, the third call inserts
        // the second separator before it.
        if (this.goalsList.Count > 0)
        {
            this.AddSeparator();
        }

        var inst = Instantiate(bundleItemPrefab);
        inst.transform.SetParent(this.contentTransform);
        inst.transform.localScale = Vector3.one;

        // A prefab without TargetGoalUIBundleItem is destroyed and not recorded, so it adds no
        // entry to goalsList and does not count toward the next separator; a separator already
        // placed before it stays.
        var goalBundleUIItem = inst.GetComponent<TargetGoalUIBundleItem>();
        if (goalBundleUIItem == null)
        {
            Destroy(inst);
            return;
        }

        goalBundleUIItem.Configure(title, itemsData);
        this.goalsList.Add(inst);
    }

    private void AddSeparator()
    {
        if (this.separatorPrefab == null || this.separatorPrefab == null)
        {
            return;
        }

        // Separators are not tracked in goalsList, so they never affect the separator count.
        var inst = Instantiate(this.separatorPrefab);
        inst.transform.SetParent(this.contentTransform);
        inst.transform.localScale = Vector3.one;
    }
}
