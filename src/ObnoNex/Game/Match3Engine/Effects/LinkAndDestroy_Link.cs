using UnityEngine;

/// <summary>
/// A link drawn between two tiles chained by the link-and-destroy effect; selectedGraphicPrefab is
/// its child marker placed on the tile the link reaches.
/// </summary>
public class LinkAndDestroy_Link : MonoBehaviour
{
	public GameObject selectedGraphicPrefab;
}
