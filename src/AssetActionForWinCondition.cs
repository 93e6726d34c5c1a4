/*
 * Holds a serialized list of win-condition/action pairs as a ScriptableObject asset. The
 * constructor and OnEnable both create the list when it is missing.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AssetActionForWinCondition : ScriptableObject
{
    [SerializeField]
    public List<PairWinConditionAction> pairs;

    public AssetActionForWinCondition()
    {
        pairs = new List<PairWinConditionAction>();
    }

    void OnEnable()
    {
        if (pairs == null)
        {
            pairs = new List<PairWinConditionAction>();
        }
    }
}
