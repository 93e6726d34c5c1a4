/*
 * Hands out virtual store pop-up ids from those the store configuration returns for the root name,
 * one per call and in order. After the last id it keeps repeating that id. The list is loaded once
 * in Awake, so a missing store configuration makes every call return null.
 */
using Core.Json.Areas;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using System.Collections.Generic;
using UnityEngine;

public class SoftLoseController : Singleton<SoftLoseController>
{
    private List<string> popUpIds;
    public string popUpIdRootToSearchInConfig = "SoftLose";
    /// <summary>
    /// -1 means no id has been handed out yet.
    /// </summary>
    private int popUpIndex = -1;

    private void Awake()
    {
        Store storeConfig = GetStoreConfig();
        if (storeConfig == null)
        {
            return;
        }

        popUpIds = storeConfig.GetVirtualPopUpIdsWithRoot(popUpIdRootToSearchInConfig);
    }

    public string GetNextPopUpId()
    {
        if (popUpIds == null)
        {
            return null;
        }

        // For ids [A, B], successive calls give A, B, B, B. An empty list keeps the index at -1
        // and returns null.
        if (popUpIndex + 1 < popUpIds.Count)
        {
            ++popUpIndex;
        }

        if (popUpIndex >= 0 && popUpIndex < popUpIds.Count)
        {
            return popUpIds[popUpIndex];
        }

        return null;
    }

    private Store GetStoreConfig()
    {
        return Singleton<DordaTo>.Instance.configuration.store;
    }
}
