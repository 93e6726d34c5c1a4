/*
 * When the component is added or reset, it turns off canRegen on every blocker below it, inactive
 * ones included, then removes itself.
 */
using UnityEngine;

public class GetAllBlockersInLevelAndChangeRegenToFalse : MonoBehaviour
{
    // Use this for initialization
    public void Reset()
    {
        BlockerTile [] blockers = this.GetComponentsInChildren<BlockerTile>(true);
        foreach (var item in blockers)
        {
            item.canRegen = false;
        }

        DestroyImmediate(this, true);
    }
}
