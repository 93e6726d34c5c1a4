using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Destroys everything in its column.
/// </summary>
public class ColumnDestroyTile : DirectionalDestroyTile
{
    protected override void Awake()
    {
        base.Awake();

        // Vertical trigger tile.
        direction = Direction.Vertical;
    }   
}
