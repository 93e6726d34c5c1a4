using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates the trigger tile a match of four or more earns, on the piece of one of its tiles (the
/// tile the player moved when it is in the match, else where the lines cross, else the middle
/// one): five or more in a line give a colour bomb, a row and a column crossing give a bomb, four in
/// a row or a column give a directional tile of that direction, four in a square a crystal bomb.
/// </summary>
public class TriggerTilesSpawner : MonoBehaviour
{
	/// <summary>
	/// The trigger the match earns, or null. The board must have a prefab of that trigger.
	/// </summary>
	public SpawnAction GetSpawnAction(List<AbstractTile> match, ICollection<AbstractTile> movedTiles, bool isCreatedByPlayer)
	{
		if (match == null || match.Count < 4)
		{
			return null;
		}

		int longestRow = MatchesFinder.GetLongestLine(match, true);
		int longestColumn = MatchesFinder.GetLongestLine(match, false);
		int tileType;
		if (longestRow >= 5 || longestColumn >= 5)
		{
			tileType = TileType.TILE_COLOR_BOMB;
		}
		else if (longestRow >= MatchesFinder.MIN_MATCH && longestColumn >= MatchesFinder.MIN_MATCH)
		{
			tileType = TileType.TILE_BOMB;
		}
		else if (longestRow == 4)
		{
			tileType = (int)SpecialTileType.Horizontal;
		}
		else if (longestColumn == 4)
		{
			tileType = (int)SpecialTileType.Vertical;
		}
		else if (MatchesFinder.HasSquare(match))
		{
			tileType = (int)SpecialTileType.CrystalBomb;
		}
		else
		{
			return null;
		}

		AbstractTile target = ChooseTargetTile(match, movedTiles);
		Match3BoardRenderer boardRenderer = target.boardRenderer as Match3BoardRenderer;
		if (boardRenderer == null || boardRenderer.GetTilePrefab(tileType) == null)
		{
			return null;
		}

		int tileColor = tileType == TileType.TILE_COLOR_BOMB ? 0 : target.tileColor;
		return new SpawnAction(target, tileType, tileColor, isCreatedByPlayer);
	}

	/// <summary>
	/// Destroys the match and creates the trigger in its place.
	/// </summary>
	public void CreateTrigger(List<AbstractTile> match, SpawnAction spawnAction)
	{
		PrepareTilesForTriggerCreation(match);

		foreach (AbstractTile tile in match)
		{
			if (tile != null && tile.BreakGem(false))
			{
				tile.Destroy(true, true, true, true);
			}
		}

		SpawnFakeTilesAndAnimate(spawnAction);
		SpawnTile(spawnAction);
	}

	/// <summary>
	/// Hook run before the matched tiles go (subclasses keep the pieces still or change the tiles'
	/// graphics).
	/// </summary>
	protected virtual void PrepareTilesForTriggerCreation(List<AbstractTile> match)
	{
	}

	/// <summary>
	/// Hook that shows the matched tiles gathering on the trigger's piece (subclasses animate it).
	/// </summary>
	protected virtual void SpawnFakeTilesAndAnimate(SpawnAction spawnAction)
	{
	}

	/// <summary>
	/// Puts the trigger on the piece, reports it created (OnTileCreated) and sounds it.
	/// </summary>
	protected virtual void SpawnTile(SpawnAction spawnAction)
	{
		AbstractBoardPiece piece = spawnAction.tile.BoardPiece;
		Match3BoardRenderer boardRenderer = spawnAction.tile.boardRenderer as Match3BoardRenderer;
		if (piece == null || boardRenderer == null)
		{
			return;
		}

		AbstractTile trigger = boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, spawnAction.tileType, spawnAction.tileColor, false);
		if (trigger == null)
		{
			return;
		}
		trigger.isCreatedByPlayer = spawnAction.isCreatedByPlayer;
		if (spawnAction.tile.matchedWithTiles != null)
		{
			trigger.matchedWithTiles = new List<AbstractTile>(spawnAction.tile.matchedWithTiles);
		}
		Match3TurnDirector.RaiseOnTileCreated(trigger);
		if (trigger.audioLibrary != null)
		{
			trigger.audioLibrary.ReproduceCreatedAudio();
		}
	}

	AbstractTile ChooseTargetTile(List<AbstractTile> match, ICollection<AbstractTile> movedTiles)
	{
		if (movedTiles != null)
		{
			foreach (AbstractTile tile in match)
			{
				if (movedTiles.Contains(tile))
				{
					return tile;
				}
			}
		}

		foreach (AbstractTile tile in match)
		{
			bool hasRowNeighbour = false;
			bool hasColumnNeighbour = false;
			foreach (AbstractTile other in match)
			{
				if (other == tile)
				{
					continue;
				}
				BoardCoord a = tile.BoardPiece.BoardPosition;
				BoardCoord b = other.BoardPiece.BoardPosition;
				hasRowNeighbour |= a.row == b.row;
				hasColumnNeighbour |= a.col == b.col;
			}
			if (hasRowNeighbour && hasColumnNeighbour)
			{
				return tile;
			}
		}

		List<AbstractTile> sorted = new List<AbstractTile>(match);
		sorted.Sort((a, b) =>
		{
			BoardCoord ca = a.BoardPiece.BoardPosition;
			BoardCoord cb = b.BoardPiece.BoardPosition;
			return ca.row != cb.row ? ca.row.CompareTo(cb.row) : ca.col.CompareTo(cb.col);
		});
		return sorted[sorted.Count / 2];
	}
}
