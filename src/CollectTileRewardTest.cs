/*
 * Test component that instantiates the collect-tile reward prefab and runs its reward with the
 * inspector sprite name and level number, passing null where MissionsViewController passes a
 * mission id.
 */
using UnityEngine;
using ObnoNex.Missions.Data;

public class CollectTileRewardTest : MonoBehaviour
{
    #region Public Fields
    public GameObject collectTileMissionsRewardPrefab;

    public int initNodelevelNumber = 4;
    public string missionTileSprite = "Mission_Tile_01";
    #endregion

    #region Public Methods
    public void DoDoobering()
    {
        GameObject missionRewardInstance = (GameObject)Instantiate(collectTileMissionsRewardPrefab);
        CollectTilesReward collectTilesReward = missionRewardInstance.GetComponent<CollectTilesReward>();
        collectTilesReward.Execute(missionTileSprite, null, initNodelevelNumber);
    }
    #endregion
}
