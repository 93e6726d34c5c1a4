using System;
using System.Collections.Generic;

/// <summary>
/// One tile a spawn rule may give: a tile prefab (tileToSpawn) or a tile type, and its colour:
/// with ColorBased the colour index carried by GenericColorType (0 is colour 1), with Generic the
/// level's colour that the generic colour stands for (genericColors). An entry without colour takes
/// a random colour of the board.
/// </summary>
[Serializable]
public class RuleEntry
{
	/// <summary>
	/// The tile types spawners may give (special tiles add theirs).
	/// </summary>
	public static List<int> TileSpawnType = new List<int> { TileType.Normal };

	/// <summary>
	/// The colour each generic colour stands for in this level (GenericColorType index to colour).
	/// </summary>
	public static int[] genericColors = { 1, 2, 3, 4, 5, 6, 7 };

	public AbstractTile tileToSpawn;
	[TileType]
	public int ruleTileType;
	public ColorSelectionMethod colorSelectionMethod = ColorSelectionMethod.Generic;
	public GenericColorType genericColorType = GenericColorType.Count;

	public RuleEntry()
	{
	}

	public RuleEntry(int _tileType)
	{
		ruleTileType = _tileType;
	}

	public RuleEntry(int _tileType, ColorSelectionMethod _colorSelectionMethod, GenericColorType _genericColorType)
	{
		ruleTileType = _tileType;
		colorSelectionMethod = _colorSelectionMethod;
		genericColorType = _genericColorType;
	}

	public int RuleTileType
	{
		get { return tileToSpawn != null ? tileToSpawn.tileType : ruleTileType; }
	}

	/// <summary>
	/// The colour the entry spawns with; 0 when it has none (a random board colour is taken).
	/// </summary>
	public int RuleTileColor
	{
		get
		{
			int generic = (int)genericColorType;
			if (generic < 0 || generic >= (int)GenericColorType.Count)
			{
				return tileToSpawn != null ? tileToSpawn.tileColor : 0;
			}
			if (colorSelectionMethod == ColorSelectionMethod.ColorBased)
			{
				return generic + 1;
			}
			return genericColors[generic % genericColors.Length];
		}
	}
}
