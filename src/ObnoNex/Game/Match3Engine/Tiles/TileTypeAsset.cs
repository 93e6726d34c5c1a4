using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tile type: its name and the family it belongs to ("Normal", "Trigger", "Blocker",
/// "Dropper", "Mission"...). Its index in the asset's list is the tile type.
/// </summary>
[System.Serializable]
public class TileTypeEntry
{
	public string name;
	public string family;
}

/// <summary>
/// The table of tile types: index, name and family.
/// </summary>
[System.Serializable]
public class TileTypeAsset : ScriptableObject
{
	[SerializeField]
	public List<TileTypeEntry> tiles = new List<TileTypeEntry>();

	void OnEnable()
	{
		if (tiles == null)
		{
			tiles = new List<TileTypeEntry>();
		}
	}

	/// <summary>
	/// The tile type of that name; -1 when no tile has it.
	/// </summary>
	public int GetTileByName(string name)
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			if (tiles[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}

	public string GetNameByIndex(int index)
	{
		if (index >= 0 && index < tiles.Count)
		{
			return tiles[index].name;
		}
		return string.Empty;
	}

	public string GetTileFamily(int index)
	{
		if (index >= 0 && index < tiles.Count)
		{
			return tiles[index].family;
		}
		return string.Empty;
	}

	/// <summary>
	/// True for the tiles that clear a row or a column.
	/// </summary>
	public static bool isDirectional(AbstractTile tile)
	{
		return tile != null && (tile.tileType == (int)SpecialTileType.Horizontal || tile.tileType == (int)SpecialTileType.Vertical);
	}

	/// <summary>
	/// True for a tile that is neither a normal tile (type 0) nor a trigger.
	/// </summary>
	public static bool IsNotNormalNorTrigger(AbstractTile tile)
	{
		return tile.tileType != TileType.Normal && !tile.isTrigger;
	}
}
