/*
 * Builds a CharactersExpandBoardSerializer from a loosely typed dictionary by turning each entry
 * of its zonesToExpand array into a FilterInZone that holds row and column range bounds. Input
 * that is not a Dictionary<string, object> gives back an object with an empty zone list.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Utils;

[System.Serializable]
public class CharactersExpandBoardSerializer
{
    public List<FilterInZone> zonesToExpand;
    bool showZones;

    public CharactersExpandBoardSerializer()
    {
        this.zonesToExpand = new List<FilterInZone>();
    }

    public static CharactersExpandBoardSerializer Deserialize(object expandBoardDictionary)
    {
        CharactersExpandBoardSerializer newExpandsBoardSerializer = new CharactersExpandBoardSerializer();

        Dictionary<string, object> charsExpandBoardDic = expandBoardDictionary as Dictionary<string, object>;
        if (charsExpandBoardDic != null)
        {
            // The check compares the exact runtime type, so zones given as a List or as an
            // object[] are skipped and the list stays empty. A missing key throws
            // KeyNotFoundException, and a null value throws NullReferenceException when GetType is
            // called on it.
            if (charsExpandBoardDic["zonesToExpand"].GetType() == (typeof(Dictionary<string, object>[])))
            {
                var zonesDic = ((Dictionary<string, object>[])charsExpandBoardDic["zonesToExpand"]);
                FilterInZone newFilter;
                foreach (Dictionary<string, object> aZone in zonesDic)
                {
                    newFilter = new FilterInZone();
                    newFilter.rangeOriginRow = aZone.TryGetValue("rangeOriginRow", 0);
                    newFilter.rangeEndRow = aZone.TryGetValue("rangeEndRow", 0);
                    newFilter.rangeOriginCol = aZone.TryGetValue("rangeOriginCol", 0);
                    newFilter.rangeEndCol = aZone.TryGetValue("rangeEndCol", 0);
                    newExpandsBoardSerializer.zonesToExpand.Add(newFilter);
                }
            }
        }

        return newExpandsBoardSerializer;
    }
}
