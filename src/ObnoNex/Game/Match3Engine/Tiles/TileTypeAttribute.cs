using UnityEngine;

/// <summary>
/// Marks an int field as a tile type index; the inspector shows the names of the TileTypeAsset.
/// </summary>
public class TileTypeAttribute : PropertyAttribute
{
	public TileTypeAsset tileTypeAsset;

	public TileTypeAttribute()
	{
		// Loaded from Resources each time the attribute is built; null when the asset is absent.
		tileTypeAsset = Resources.Load("Tile Type Asset/TileTypeAsset") as TileTypeAsset;
	}
}
