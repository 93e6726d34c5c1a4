using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Makes free-standing sprite copies of tiles, so an effect can move the picture of a tile while the tile
/// itself stays on (or leaves) the board.
/// </summary>
public class SpriteUtils : Singleton<SpriteUtils>
{
    /// <summary>
    /// A copy of the renderer (sprite, colour, sorting, flip) placed where the reference is in the world,
    /// with its world scale and rotation, and with no parent.
    /// </summary>
    public SpriteRenderer CopyTile(SpriteRenderer original, Transform reference)
    {
        SpriteRenderer copy = CopyTile(original.sprite, reference, reference.position);
        copy.color = original.color;
        copy.flipX = original.flipX;
        copy.sortingLayerName = original.sortingLayerName;
        copy.sortingOrder = original.sortingOrder;
        return copy;
    }

    /// <summary>
    /// A new object showing the sprite at the given world position, scaled and turned as the reference is
    /// in the world.
    /// </summary>
    public SpriteRenderer CopyTile(Sprite sprite, Transform reference, Vector3 worldPosition)
    {
        GameObject go = new GameObject("Copy of " + reference.name);
        go.transform.position = worldPosition;
        go.transform.rotation = reference.rotation;
        go.transform.localScale = reference.lossyScale;

        SpriteRenderer copy = go.AddComponent<SpriteRenderer>();
        copy.sprite = sprite;
        SpriteRenderer referenceRenderer = reference.GetComponent<SpriteRenderer>();
        if (referenceRenderer != null)
        {
            copy.sortingLayerName = referenceRenderer.sortingLayerName;
            copy.sortingOrder = referenceRenderer.sortingOrder;
        }
        return copy;
    }
}
