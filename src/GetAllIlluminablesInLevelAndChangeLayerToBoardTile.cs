/*
 * When the component is added or reset, it moves every layered board piece below it, inactive ones
 * included, to the BoardTile layer, then removes itself.
 */
using UnityEngine;

public class GetAllIlluminablesInLevelAndChangeLayerToBoardTile : MonoBehaviour
{
    // Use this for initialization
    public void Reset()
    {
        LayeredBoardPiece [] tiles = this.GetComponentsInChildren<LayeredBoardPiece>(true);
        foreach (var item in tiles)
        {
            item.gameObject.layer = LayerMask.NameToLayer("BoardTile");
        }

        DestroyImmediate(this, true);
    }
}
