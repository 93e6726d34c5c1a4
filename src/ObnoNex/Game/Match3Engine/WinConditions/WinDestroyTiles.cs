using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Destroy goal: clear the board of the tiles of each pair of destroyTiles, by colour (isByColor)
/// or by type. When the goal starts, a pair without a number takes the count of those tiles on the
/// board; a destroyed tile of the pair counts its TileValue. The pairs with tilesWillFlyToUI send
/// their tiles to the goal panel.
/// </summary>
public class WinDestroyTiles : AbstractWinCondition
{
	[Space(5)]
	[Header("WinDestroyTiles properties")]
	public DestroyTilesPair[] destroyTiles = new DestroyTilesPair[0];
	public bool[] tilesWillFlyToUI = new bool[0];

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

	public override float CalculateObjectiveProgress()
	{
		return WinCollectTiles.ProgressOf(destroyTiles);
	}

	public override int GetObjectivesLeft()
	{
		return WinCollectTiles.LeftOf(destroyTiles);
	}

	public override Sprite GetThumbnail(int index = 0)
	{
		return index >= 0 && index < destroyTiles.Length ? destroyTiles[index].specificTileThumbnail : null;
	}

	public override WinConditionStatusData GetWinConditionStatus()
	{
		return WinCollectTiles.StatusOf(destroyTiles);
	}

	/// <summary>
	/// Counts the tiles on the board of each pair without a number.
	/// </summary>
	protected override void UpdateMinimumWinRequirement()
	{
		Board board = GetComponentInParent<Board>();
		BoardData boardData = board != null && board.boardRenderer != null && board.boardRenderer.boardData != null ? board.boardRenderer.boardData
			: (Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null);
		if (boardData == null)
		{
			return;
		}
		List<AbstractTile> tiles = boardData.GetAllTilesInBoard();
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			if (pair.number > 0)
			{
				continue;
			}
			pair.current = 0;
			foreach (AbstractTile tile in tiles)
			{
				if (IsOfPair(tile, pair))
				{
					pair.number += tile.TileValue;
				}
			}
		}
	}

	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		for (int i = 0; i < destroyTiles.Length; i++)
		{
			bool flies = i < tilesWillFlyToUI.Length && tilesWillFlyToUI[i];
			CreateAndInitializeGoalInfo(destroyTiles[i].specificTileThumbnail, Mathf.Max(0, destroyTiles[i].number - destroyTiles[i].current).ToString(), flies, destroyTiles[i]);
		}
	}
	#endregion

	#region Counting
	static bool IsOfPair(AbstractTile tile, DestroyTilesPair pair)
	{
		return pair.isByColor ? tile.canHaveColor && tile.tileColor == pair.tileColor : tile.tileType == pair.tileType;
	}

	void OnAnyTileDestroyed(AbstractTile tile)
	{
		Match3Manager.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, delegate { TileDestroyed(tile); });
	}

	void TileDestroyed(AbstractTile tile)
	{
		foreach (DestroyTilesPair pair in destroyTiles)
		{
			if (IsOfPair(tile, pair))
			{
				int tileValue = tile.TileValue;
				pair.current += tileValue;
				UpdateGoalInfo(this, Mathf.Max(0, pair.number - pair.current).ToString(), string.Format("-{0}", tileValue), tile);
			}
		}
		CheckWin();
	}
	#endregion
}
