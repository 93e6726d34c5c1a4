using UnityEngine;

/// <summary>
/// Collect goal: for each pair of destroyTiles, destroy its number of tiles of its colour
/// (isByColor: tiles that can have a colour; metal gem blockers do not count) or of its type. A
/// tile counts its TileValue. The goal is reached when every pair has reached its number; the goal
/// panel shows what is left of each pair, and the tiles fly to it.
/// </summary>
public class WinCollectTiles : AbstractWinCondition
{
	[Space(5)]
	[Header("WinCollectTiles properties")]
	public DestroyTilesPair[] destroyTiles = new DestroyTilesPair[0];

	string errorText = string.Empty;

	#region Unity Methods
	protected virtual void OnDestroy()
	{
		Match3TurnDirector.OnAnyTileDestroyed -= OnAnyTileDestroyed;
	}
	#endregion

	#region AbstractWinCondition
	public override void InitComponent()
	{
		base.InitComponent();
		Match3TurnDirector.OnAnyTileDestroyed -= OnAnyTileDestroyed;
		Match3TurnDirector.OnAnyTileDestroyed += OnAnyTileDestroyed;
	}

	public override bool Check()
	{
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			if (pair.current < pair.number)
			{
				return false;
			}
		}
		return true;
	}

	public override object[] GetCondition()
	{
		return new object[1] { destroyTiles };
	}

	public override bool CheckErrors()
	{
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			if (pair.number <= 0)
			{
				errorText = "Collect Tiles: Target could not be 0";
				return true;
			}
		}
		return false;
	}

	public override string messageError
	{
		get { return errorText; }
	}

	public override float CalculateObjectiveProgress()
	{
		return ProgressOf(destroyTiles);
	}

	public override int GetObjectivesLeft()
	{
		return LeftOf(destroyTiles);
	}

	public override Sprite GetThumbnail(int index = 0)
	{
		return index >= 0 && index < destroyTiles.Length ? destroyTiles[index].specificTileThumbnail : null;
	}

	public override WinConditionStatusData GetWinConditionStatus()
	{
		return StatusOf(destroyTiles);
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			CreateAndInitializeGoalInfo(pair.specificTileThumbnail, Mathf.Max(0, pair.number - pair.current).ToString(), true, pair);
		}
	}
	#endregion

	#region Counting
	/// <summary>
	/// Whether the destroyed tile counts for the pair.
	/// </summary>
	protected virtual bool CountsFor(AbstractTile tile, DestroyTilesPair pair)
	{
		if (pair.isByColor)
		{
			return tile.canHaveColor && tile.tileColor == pair.tileColor && !(tile is MetalGemBlockerTile);
		}
		return tile.tileType == pair.tileType;
	}

	void OnAnyTileDestroyed(AbstractTile tile)
	{
		// Counted in the destroy turn, after the destruction itself.
		Match3Manager.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, delegate { TileDestroyed(tile); });
	}

	void TileDestroyed(AbstractTile tile)
	{
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			if (CountsFor(tile, pair))
			{
				int tileValue = tile.TileValue;
				pair.current += tileValue;
				UpdateGoalInfo(this, Mathf.Max(0, pair.number - pair.current).ToString(), string.Format("-{0}", tileValue), tile);
			}
		}
		CheckWin();
	}
	#endregion

	/// <summary>
	/// The share of the pairs' tiles counted so far (1 when nothing is asked); also WinDestroyTiles'.
	/// </summary>
	internal static float ProgressOf(DestroyTilesPair[] pairs)
	{
		int totalAmount = 0;
		int totalCurrent = 0;
		foreach (DestroyTilesPair pair in pairs)
		{
			totalCurrent += Mathf.Clamp(pair.current, 0, pair.number);
			totalAmount += pair.number;
		}
		return totalAmount > 0 ? (float)totalCurrent / totalAmount : 1f;
	}

	internal static int LeftOf(DestroyTilesPair[] pairs)
	{
		int left = 0;
		foreach (DestroyTilesPair pair in pairs)
		{
			left += Mathf.Max(0, pair.number - pair.current);
		}
		return left;
	}

	internal static WinConditionStatusData StatusOf(DestroyTilesPair[] pairs)
	{
		WinConditionStatusData status = new WinConditionStatusData(pairs.Length);
		for (int i = 0; i < pairs.Length; i++)
		{
			status.isTile[i] = true;
			status.isByColor[i] = pairs[i].isByColor;
			status.tileData[i] = pairs[i].isByColor ? pairs[i].tileColor : pairs[i].tileType;
			status.remaining[i] = Mathf.Max(0, pairs[i].number - pairs[i].current);
		}
		return status;
	}
}
