using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the moves the player has: every swap of two neighbouring tiles that lines up three or
/// more tiles of a colour, and the swaps of a trigger with another trigger or of a colour bomb with
/// any tile. The hints, the shuffle, the AI and the tutorials ask it.
/// </summary>
public class MatchesController : MonoBehaviour
{
	static readonly DirectionToMoveTile[] directions = { DirectionToMoveTile.Up, DirectionToMoveTile.Right, DirectionToMoveTile.Down, DirectionToMoveTile.Left };

	[Tooltip("Order in which the possible matches are given: Biggest, Triggers, Bottom, Top.")]
	public List<string> possibleMatchesPriorities = new List<string>();

	/// <summary>
	/// Fills the list (cleared first) with the possible matches; without findAll it stops at the
	/// first one. The list is given in the order of possibleMatchesPriorities.
	/// </summary>
	public void FindPossibleMatches(ref List<PossibleMatch> possibleMatches, bool findAll)
	{
		if (possibleMatches == null)
		{
			possibleMatches = new List<PossibleMatch>();
		}
		possibleMatches.Clear();

		BoardData board = Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null;
		if (board == null)
		{
			return;
		}

		for (int row = 0; row < board.numRows; row++)
		{
			for (int col = 0; col < board.numColumns; col++)
			{
				AbstractTile tile = GetMoveableTile(board, row, col);
				if (tile == null)
				{
					continue;
				}

				foreach (DirectionToMoveTile direction in directions)
				{
					PossibleMatch possibleMatch = GetPossibleMatch(board, tile, direction);
					if (possibleMatch != null)
					{
						possibleMatches.Add(possibleMatch);
						if (!findAll)
						{
							return;
						}
					}
				}
			}
		}

		SortByPriorities(possibleMatches);
	}

	/// <summary>
	/// True when the player has some move.
	/// </summary>
	public bool HasPossibleMatches()
	{
		List<PossibleMatch> possibleMatches = GenericListPool<PossibleMatch>.GetList();
		FindPossibleMatches(ref possibleMatches, false);
		bool hasMatches = possibleMatches.Count > 0;
		GenericListPool<PossibleMatch>.RecycleList(possibleMatches);
		return hasMatches;
	}

	/// <summary>
	/// Changes, for this level, the order in which possible matches are given (hints show the
	/// first one).
	/// </summary>
	public void ModifyTemporarillyPossibleMatchedFinderPriorities(List<string> priorities)
	{
		possibleMatchesPriorities = priorities != null ? new List<string>(priorities) : new List<string>();
	}

	/// <summary>
	/// The cell next to the coordinate in the direction (row 0 is the top row).
	/// </summary>
	public static BoardCoord GetNeighbourCoord(BoardCoord coord, DirectionToMoveTile direction)
	{
		switch (direction)
		{
			case DirectionToMoveTile.Up:
				return new BoardCoord(coord.row - 1, coord.col);
			case DirectionToMoveTile.Down:
				return new BoardCoord(coord.row + 1, coord.col);
			case DirectionToMoveTile.Left:
				return new BoardCoord(coord.row, coord.col - 1);
			case DirectionToMoveTile.Right:
				return new BoardCoord(coord.row, coord.col + 1);
		}
		return coord;
	}

	/// <summary>
	/// A tile the player may move now: at rest on a free piece.
	/// </summary>
	public static bool IsMoveable(AbstractTile tile)
	{
		if (tile == null || !tile.IsUserMoveable || tile.IsMoving || tile.isTileSwitching || tile.isDestroying || tile.IsMatched)
		{
			return false;
		}
		Match3BoardPiece piece = tile.BoardPiece as Match3BoardPiece;
		return piece != null && !piece.IsBlocked && !piece.IsEmpty;
	}

	AbstractTile GetMoveableTile(BoardData board, int row, int col)
	{
		AbstractBoardPiece piece = board[row, col];
		if (piece == null || piece.Tile == null || !IsMoveable(piece.Tile))
		{
			return null;
		}
		return piece.Tile;
	}

	PossibleMatch GetPossibleMatch(BoardData board, AbstractTile tile, DirectionToMoveTile direction)
	{
		BoardCoord from = tile.BoardPiece.BoardPosition;
		BoardCoord to = GetNeighbourCoord(from, direction);
		AbstractTile other = GetMoveableTile(board, to.row, to.col);
		if (other == null)
		{
			return null;
		}

		if (IsTriggerMove(tile, other))
		{
			return new PossibleMatch(new List<AbstractTile> { tile, other }, tile, direction);
		}

		if (!MatchesFinder.CanTakePartInMatch(tile, true))
		{
			return null;
		}

		List<AbstractTile> horizontal = GetLineAfterSwap(board, tile, other, to, 0, 1);
		List<AbstractTile> vertical = GetLineAfterSwap(board, tile, other, to, 1, 0);

		List<AbstractTile> matcheableTiles = new List<AbstractTile>();
		if (horizontal.Count >= MatchesFinder.MIN_MATCH - 1)
		{
			matcheableTiles.AddRange(horizontal);
		}
		if (vertical.Count >= MatchesFinder.MIN_MATCH - 1)
		{
			matcheableTiles.AddRange(vertical);
		}
		if (matcheableTiles.Count == 0)
		{
			return null;
		}
		matcheableTiles.Add(tile);
		return new PossibleMatch(matcheableTiles, tile, direction);
	}

	/// <summary>
	/// The tiles of the tile's colour that would line up with it, along one axis, once it stands at
	/// the target cell (the tile it swaps with leaves that cell).
	/// </summary>
	List<AbstractTile> GetLineAfterSwap(BoardData board, AbstractTile tile, AbstractTile other, BoardCoord target, int rowStep, int colStep)
	{
		List<AbstractTile> line = new List<AbstractTile>();
		for (int sign = -1; sign <= 1; sign += 2)
		{
			int row = target.row + rowStep * sign;
			int col = target.col + colStep * sign;
			while (true)
			{
				AbstractBoardPiece piece = board[row, col];
				AbstractTile neighbour = piece != null ? piece.Tile : null;
				if (neighbour == tile)
				{
					// The cell the tile leaves now holds the tile it swapped with.
					neighbour = other;
				}
				if (!MatchesFinder.CanTakePartInMatch(neighbour, true) || neighbour.tileColor != tile.tileColor || neighbour == other)
				{
					break;
				}
				line.Add(neighbour);
				row += rowStep * sign;
				col += colStep * sign;
			}
		}
		return line;
	}

	static bool IsTriggerMove(AbstractTile tile, AbstractTile other)
	{
		if (tile.isTrigger && other.isTrigger)
		{
			return true;
		}
		return (tile.tileType == TileType.TILE_COLOR_BOMB && tile.isTrigger && other.canInteractWithTriggerTiles)
			|| (other.tileType == TileType.TILE_COLOR_BOMB && other.isTrigger && tile.canInteractWithTriggerTiles);
	}

	void SortByPriorities(List<PossibleMatch> possibleMatches)
	{
		if (possibleMatchesPriorities == null || possibleMatchesPriorities.Count == 0 || possibleMatches.Count < 2)
		{
			return;
		}

		IOrderedEnumerable<PossibleMatch> ordered = possibleMatches.OrderBy(match => 0);
		foreach (string priority in possibleMatchesPriorities)
		{
			switch (priority.Trim().ToLowerInvariant())
			{
				case "biggest":
					ordered = ordered.ThenByDescending(match => match.matcheableTiles.Count);
					break;
				case "triggers":
					ordered = ordered.ThenByDescending(match => match.matcheableTiles.Any(tile => tile != null && tile.isTrigger) ? 1 : 0);
					break;
				case "bottom":
					ordered = ordered.ThenByDescending(match => match.toMoveTile.BoardPiece.BoardPosition.row);
					break;
				case "top":
					ordered = ordered.ThenBy(match => match.toMoveTile.BoardPiece.BoardPosition.row);
					break;
			}
		}
		List<PossibleMatch> sorted = ordered.ToList();
		possibleMatches.Clear();
		possibleMatches.AddRange(sorted);
	}
}
