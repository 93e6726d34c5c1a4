/*
 * Serializable description of one virtual item: its string id, enum id, type and sprite, plus
 * optional key/value extra parameters read through GetExtraValue.
 */
using System;
using UnityEngine;

[System.Serializable]
public class VirtualItemConfig
{
    public string id;
    public VirtualItemData.VirtualItemIds virtualPaymentId;
    public VirtualItemData.VirtualItemTypes type;
    public Sprite uiSprite;
    public VirtualItemParamValue[] extraParams;

    public string GetExtraValue(string param)
    {
        if (extraParams == null)
        {
            return null;
        }

        // Linear search that returns the first matching value, so later duplicates are ignored;
        // the result is null when there are no params or no match.
        for (int i = 0; i < extraParams.Length; ++i)
        {
            if (extraParams[i].param == param)
            {
                return extraParams[i].value;
            }
        }

        return null;
    }
}

[System.Serializable]
public class VirtualItemParamValue
{
    public string param;
    public string value;
}
