/*
 * Scriptable asset that stores the virtual item configurations and two name lists.
 * SaveAsEnumFileClass passes both name lists to ClassFileGenerator, which writes them as enums
 * named VirtualItemIds and VirtualItemTypes inside a class file. The two lookup methods scan
 * virtualItemsConfig in order and return the first entry whose enum id or string id matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class VirtualItemsDatabase : ScriptableObject
{
    private const string ENUM_NAME_VIRTUAL_ITEM_IDS = "VirtualItemIds";
    private const string ENUM_NAME_VIRTUAL_ITEM_TYPES = "VirtualItemTypes";

    public string[] virtualItemIds;
    public string[] virtualItemTypes;
    public VirtualItemConfig[] virtualItemsConfig;

    public void SaveAsEnumFileClass(string path, string className)
    {
        // Enum names and value arrays are paired by position: ids first, then types.
        string[] enumNames = new string[] { ENUM_NAME_VIRTUAL_ITEM_IDS, ENUM_NAME_VIRTUAL_ITEM_TYPES };
        List<string[]> enumValues = new List<string[]>();

        enumValues.Add(virtualItemIds);
        enumValues.Add(virtualItemTypes);

        ClassFileGenerator.GenerateEnumFileClass(path, className, enumNames, enumValues, className);
    }

    public VirtualItemConfig GetVirtualItemConfigByVirtualItemId(VirtualItemData.VirtualItemIds virtualPaymentId)
    {
        // virtualItemsConfig must be assigned, since its Length is read. The result is null when
        // no entry matches.
        for (int i = 0; i < this.virtualItemsConfig.Length; ++i)
        {
            VirtualItemConfig virtualItemConfig = this.virtualItemsConfig[i];
            if (virtualItemConfig.virtualPaymentId == virtualPaymentId)
            {
                return virtualItemConfig;
            }
        }

        return null;
    }

    public VirtualItemConfig GetVirtualItemConfigById(string id)
    {
        for (int i = 0; i < this.virtualItemsConfig.Length; ++i)
        {
            VirtualItemConfig virtualItemConfig = this.virtualItemsConfig[i];
            // String ids compare by value; null matches only an entry whose id is null.
            if (virtualItemConfig.id == id)
            {
                return virtualItemConfig;
            }
        }

        return null;
    }
}
