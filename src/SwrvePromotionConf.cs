/*
 * Wraps a promotion list by reference and edits it in place, replacing entries that share a uid.
 */
using Core.Json;
using System.Collections.Generic;
using UnityEngine;

public class SwrvePromotionConf
{
    #region Members
    private List<SwrvePromotionJson> data;
    #endregion

    #region Constructors
    public SwrvePromotionConf(List<SwrvePromotionJson> data)
    {
        this.data = data;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Upsert by uid: the first entry with the same uid is removed and the new one is appended, so
    /// an updated promotion moves to the end. If the list held two entries with that uid, the
    /// second stays.
    /// </summary>
    public void AddPromotion(SwrvePromotionJson promotion)
    {
        int existing = -1;
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].uid == promotion.uid)
            {
                existing = i;
                break;
            }
        }
        if (existing != -1)
        {
            data.RemoveAt(existing);
        }
        data.Add(promotion);
    }

    public void ClearPromotions()
    {
        data.Clear();
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<SwrvePromotionJson> GetPromotions()
    {
        return data;
    }
    #endregion
}
