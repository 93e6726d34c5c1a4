using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crystal bomb action asset. Holds the win condition / action pairs and the custom actions.
/// </summary>
[Serializable]
public class AssetActionForCrystalBomb : ScriptableObject
{
    [SerializeField]
    public List<PairWinConditionAction> pairs;

    [SerializeField]
    public AbstractCustomActionForCrystalBomb customAction;

    [SerializeField]
    public AbstractCustomSearchForCrystalBomb GenericCustomSearchAction;

    public AssetActionForCrystalBomb()
    {
        // Gives instances created in code a usable list.
        pairs = new List<PairWinConditionAction>();
    }

    /// <summary>
    /// Pairs should not be null.
    /// </summary>
    void OnEnable()
    {
        // Serialized data can leave pairs null after loading, so it is recreated here to keep it
        // non-null.
        if (pairs == null)
        {
            pairs = new List<PairWinConditionAction>();
        }
    }
}
