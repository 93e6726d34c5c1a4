/*
 * Test component that, when Collect is called, hands its inspector-set list of collected tile data
 * to the missions manager on the shared app singleton.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Missions.Data;
using System.Collections.Generic;
using UnityEngine;

public class CollectTileTest : MonoBehaviour
{
    #region Public Fields
    public List<CollectTileData> collectedTiles;
    #endregion

    #region Public Methods
    public void Collect()
    {
        Singleton<ObnoNex.AppManager.DordaTo>.Instance.missionsManager.CollectTiles(collectedTiles);
    }
    #endregion
}
