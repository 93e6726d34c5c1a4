/*
 * Records where tiles of each group's type are destroyed on the active board, takes one turn off
 * every record per move, and on a stable board spawns that type back where a record has run out.
 * The pending list is the shared state: OnAnyTileDestroyed adds to it, OnNewMove counts it down,
 * and OnStableBoard consumes it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers
{
	/// <summary>
	/// Brings destroyed tiles back: a tile of a group's type destroyed on a piece returns to it on the
	/// first stable board after turnsBeforeRegenerating moves, when the piece holds a normal tile or
	/// nothing.
	/// </summary>
	public class RegeneratorController : AbstractBoardController
	{
		class PendingRegeneration
		{
			public RegenerationGroup group;
			public BoardCoord position;
			public int turnsLeft;
		}

		public List<RegenerationGroup> regenerationGroups = new List<RegenerationGroup>();

		readonly List<PendingRegeneration> pending = new List<PendingRegeneration>();

		public override void InitComponent()
		{
			// These are static events, hence the matching removals in OnDestroy.
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
			Match3TurnDirector.OnNewMove += HandleOnNewMove;
			Match3Logic.OnStableBoard += HandleOnStableBoard;
		}

		void OnDestroy()
		{
			Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
			Match3TurnDirector.OnNewMove -= HandleOnNewMove;
			Match3Logic.OnStableBoard -= HandleOnStableBoard;
		}

		void HandleOnAnyTileDestroyed(AbstractTile tile)
		{
			if (tile.BoardPiece == null || tile.board != Match3Manager.Instance.boardData)
			{
				return;
			}
			foreach (RegenerationGroup group in regenerationGroups)
			{
				// Each matching group queues its own record, so two groups for one type queue two
				// regenerations at the same position.
				if (group.typeToRegenerate == tile.tileType)
				{
					pending.Add(new PendingRegeneration { group = group, position = tile.BoardPiece.BoardPosition, turnsLeft = group.turnsBeforeRegenerating });
				}
			}
		}

		void HandleOnNewMove(AbstractTile tileA, AbstractTile tileB)
		{
			// The countdown runs while the Basic turn state is locked and unlocks right after. For
			// example, with turnsBeforeRegenerating 1, the next move takes the record to 0 and the
			// following stable board spawns the tile. Counts can go below 0 and still qualify.
			Match3Manager.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0, delegate
			{
				foreach (PendingRegeneration regeneration in pending)
				{
					regeneration.turnsLeft--;
				}
				Match3Manager.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
			});
		}

		void HandleOnStableBoard()
		{
			Match3Manager manager = Match3Manager.Instance;
			// The loop runs backwards so that RemoveAt does not skip the next record.
			for (int i = pending.Count - 1; i >= 0; i--)
			{
				PendingRegeneration regeneration = pending[i];
				if (regeneration.turnsLeft > 0)
				{
					continue;
				}

				Match3BoardPiece piece = manager.boardData[regeneration.position] as Match3BoardPiece;
				// A record whose piece is not free stays pending and is tried again on the next
				// stable board.
				if (piece == null || piece.IsEmpty || (piece.Tile != null && (piece.Tile.tileType != TileType.Normal || piece.Tile.isDestroying)))
				{
					continue;
				}

				pending.RemoveAt(i);
				AbstractTile oldTile = piece.Tile;
				AbstractTile tile = manager.ActiveBoard.boardRenderer.SpawnSpecificTileAt(regeneration.position, regeneration.group.typeToRegenerate, 0, false);
				if (oldTile != null)
				{
					oldTile.DestroyGameObject();
				}
				BlockerTile blocker = tile as BlockerTile;
				if (blocker != null)
				{
					blocker.NumLayers = regeneration.group.layersToRegenerateWith;
				}
				manager.logic.TryCheckStableBoard();
			}
		}
	}
}
