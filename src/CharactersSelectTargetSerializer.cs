/*
 * Turns a loosely typed dictionary into a CharactersSelectTargetSerializer: four scalar settings
 * for how many targets to pick and how, a list of SpecificSenderData describing which tiles to
 * seek, and a list of FilterInZone rectangles that limit where to look. The scalars are read
 * first. Then the two arrays are converted independently, each only when its value is exactly a
 * Dictionary<string, object>[]. This code never sets showTarget or showZone.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Utils;

[Serializable]
public class CharactersSelectTargetSerializer
{
    public int ammountOfTarget;
    /// <summary>
    /// The field initializer, the constructor and the fallback in Deserialize all use true, so
    /// useAllBoard starts out true no matter how the object is created.
    /// </summary>
    public bool useAllBoard = true;
    public bool priorizeTilesInPossibleMatch;
    public bool targetNormalTilesWhenNoTarget;
    public List<SpecificSenderData> seekTargetsData;
    public List<FilterInZone> zoneFilters;
    bool showTarget;
    bool showZone;

    public CharactersSelectTargetSerializer()
    {
        this.ammountOfTarget = 0;
        this.seekTargetsData = new List<SpecificSenderData>();
        this.useAllBoard = true;
        this.zoneFilters = new List<FilterInZone>();
    }

    public static CharactersSelectTargetSerializer Deserialize(object characterSelect)
    {
        CharactersSelectTargetSerializer newSelectTargetSerializer = new CharactersSelectTargetSerializer();

        Dictionary<string, object> charSelectDictionary = characterSelect as Dictionary<string, object>;
        newSelectTargetSerializer.ammountOfTarget = (int)charSelectDictionary.TryGetValue("ammountOfTarget", 0);
        newSelectTargetSerializer.useAllBoard = (bool)charSelectDictionary.TryGetValue("useAllBoard", true);
        newSelectTargetSerializer.priorizeTilesInPossibleMatch = (bool)charSelectDictionary.TryGetValue("priorizeTilesInPossibleMatch", false);
        newSelectTargetSerializer.targetNormalTilesWhenNoTarget= (bool)charSelectDictionary.TryGetValue("targetNormalTilesWhenNoTarget", false);
        if (charSelectDictionary != null)
        {
            // Both seekTargetsData and zoneFilters are indexed directly, so each key must be
            // present. A value of another array or list type leaves only that list empty and does
            // not affect the other one.
            if (charSelectDictionary["seekTargetsData"].GetType() == (typeof(Dictionary<string, object>[])))
            {
                var specificDic = ((Dictionary<string, object>[])charSelectDictionary["seekTargetsData"]);
                SpecificSenderData senderData;
                // One SpecificSenderData is added for each entry, in array order. Its two flags
                // default to false, and the tile type and color default to 0.
                foreach (Dictionary<string, object> aSpecific in specificDic)
                {
                    senderData = new SpecificSenderData();
                    senderData.ifByColorOnlyNormals = (bool)aSpecific.TryGetValue("ifByColorOnlyNormals", false);
                    senderData.isByColor = (bool)aSpecific.TryGetValue("isByColor", false);
                    senderData.tileType = (int)aSpecific.TryGetValue("tileType", 0);
                    senderData.specificColor = (int)aSpecific.TryGetValue("specificColor", 0);
                    newSelectTargetSerializer.seekTargetsData.Add(senderData);
                }
            }

            if (charSelectDictionary["zoneFilters"].GetType() == (typeof(Dictionary<string, object>[])))
            {
                var zonesDic = ((Dictionary<string, object>[])charSelectDictionary["zoneFilters"]);
                FilterInZone newFilter;
                foreach (Dictionary<string, object> aZone in zonesDic)
                {
                    newFilter = new FilterInZone();
                    // The fields are read in a different order than in the board-expansion zones,
                    // but each key still goes to the field of the same name, so both serializers
                    // build the same rectangle from the same data.
                    newFilter.rangeEndCol = (int)aZone.TryGetValue("rangeEndCol", 0);
                    newFilter.rangeEndRow = (int)aZone.TryGetValue("rangeEndRow", 0);
                    newFilter.rangeOriginCol = (int)aZone.TryGetValue("rangeOriginCol", 0);
                    newFilter.rangeOriginRow = (int)aZone.TryGetValue("rangeOriginRow", 0);
                    newSelectTargetSerializer.zoneFilters.Add(newFilter);
                }
            }
        }

        return newSelectTargetSerializer;
    }
}
