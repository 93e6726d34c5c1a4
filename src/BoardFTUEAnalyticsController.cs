/*
 * Board component that listens to match-3 events while it exists: InitComponent subscribes
 * handlers to the static match-destroyed and tile-destroyed events, and OnDestroy removes the same
 * handlers so those events keep no reference to a destroyed object. Each destroyed tile's type
 * goes to ManageTileUsing.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

[Serializable]
public class FTUEStepIdByTileType
{
	[TileType]
	public int tileType;
}

public class BoardFTUEAnalyticsController : AbstractBoardController
{
	public FTUEStepIdByTileType[] tilesUseStepIds;

	public override void InitComponent()
	{
		Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
	}

	private void OnDestroy()
	{
		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
	}

	private void HandleOnDestroyMatch(List<AbstractTile> match)
	{
		ManageMatch();
	}

	private void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		ManageTileUsing(tile.tileType);
	}

	private void ManageMatch()
	{
	}

	private void ManageTileUsing(int tileType)
	{
	}

	private AnalyticsWrapperController GetAnalyticsController()
	{
		return ObnoNex.AppManager.DordaTo.Instance.analyticsController;
	}
}
