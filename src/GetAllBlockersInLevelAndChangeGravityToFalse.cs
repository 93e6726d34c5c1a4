/*
 * When the component is added or reset, it clears AffectsGravity on every blocker below it,
 * inactive ones included, then removes itself.
 */
using UnityEngine;
using ElmeNex.Core.Utils;


public class GetAllBlockersInLevelAndChangeGravityToFalse : MonoBehaviour
{
    // Use this for initialization
    public void Reset()
    {
        BlockerTile [] blockers = this.GetComponentsInChildren<BlockerTile>(true);
        foreach (var item in blockers)
        {
            // Expects each blocker to also carry a TileGravityController.
            item.GetComponent<TileGravityController>().AffectsGravity = false;
        }

        DestroyImmediate(this, true);
    }
}
