// Stand-in for 2D Toolkit's sprites (tk2dSprite, tk2dSlicedSprite), as far as the game calls them: both are
// drawn by the MeshRenderer on their GameObject.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dSprite : MonoBehaviour
{
    /// <summary>The sorting order of the sprite's renderer.</summary>
    public int SortingOrder
    {
        get { return GetComponent<Renderer>().sortingOrder; }
        set { GetComponent<Renderer>().sortingOrder = value; }
    }
}

/// <summary>A nine-sliced sprite stretched to its dimensions (in pixels).</summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dSlicedSprite : MonoBehaviour
{
    public Vector2 dimensions = new Vector2(50f, 50f);
}
