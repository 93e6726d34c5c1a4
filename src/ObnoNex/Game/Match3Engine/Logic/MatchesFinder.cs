using System.Collections.Generic;

/// <summary>
/// Finds the matches of the board: three or more tiles of the same colour in a row or in a
/// column, or four in a square of two by two. Lines and squares that share a tile (L and T shapes)
/// make one match.
/// </summary>
public class MatchesFinder
{
	public const int MIN_MATCH = 3;

	/// <summary>
	/// Every tile of the matches found last.
	/// </summary>
	public List<AbstractTile> lastFoundMatches = new List<AbstractTile>();
	/// <summary>
	/// The matches found last, one list of tiles each.
	/// </summary>
	public List<List<AbstractTile>> lastFoundAllMatchesCollection = new List<List<AbstractTile>>();

	BoardData boardData;

	public MatchesFinder()
	{
	}

	public MatchesFinder(BoardData _boardData)
	{
		boardData = _boardData;
	}

	public BoardData Board
	{
		get
		{
			if (boardData == null && Match3Manager.IsInstanceValid)
			{
				return Match3Manager.Instance.boardData;
			}
			return boardData;
		}
		set { boardData = value; }
	}

	/// <summary>
	/// Looks for matches on the whole board; true when there is one. With onlyRestingTiles, tiles
	/// that are falling or being switched do not count.
	/// </summary>
	public bool FindMatches(bool onlyRestingTiles)
	{
		lastFoundMatches.Clear();
		lastFoundAllMatchesCollection.Clear();

		BoardData board = Board;
		if (board == null)
		{
			return false;
		}

		List<List<AbstractTile>> lines = new List<List<AbstractTile>>();
		for (int row = 0; row < board.numRows; row++)
		{
			FindLines(board, row, 0, 0, 1, board.numColumns, onlyRestingTiles, lines);
		}
		for (int col = 0; col < board.numColumns; col++)
		{
			FindLines(board, 0, col, 1, 0, board.numRows, onlyRestingTiles, lines);
		}
		for (int row = 0; row + 1 < board.numRows; row++)
		{
			for (int col = 0; col + 1 < board.numColumns; col++)
			{
				FindSquare(board, row, col, onlyRestingTiles, lines);
			}
		}

		foreach (List<AbstractTile> line in lines)
		{
			List<AbstractTile> group = null;
			for (int i = lastFoundAllMatchesCollection.Count - 1; i >= 0; i--)
			{
				if (Shares(lastFoundAllMatchesCollection[i], line))
				{
					if (group == null)
					{
						group = lastFoundAllMatchesCollection[i];
					}
					else
					{
						Merge(group, lastFoundAllMatchesCollection[i]);
						lastFoundAllMatchesCollection.RemoveAt(i);
					}
				}
			}
			if (group == null)
			{
				lastFoundAllMatchesCollection.Add(new List<AbstractTile>(line));
			}
			else
			{
				Merge(group, line);
			}
		}

		foreach (List<AbstractTile> group in lastFoundAllMatchesCollection)
		{
			lastFoundMatches.AddRange(group);
		}
		return lastFoundAllMatchesCollection.Count > 0;
	}

	/// <summary>
	/// True when the tile can be part of a match (it has a colour, may be matched and is not on its
	/// way out).
	/// </summary>
	public static bool CanTakePartInMatch(AbstractTile tile, bool onlyRestingTiles)
	{
		if (tile == null || !tile.CanBeMatched || tile.tileColor <= 0 || tile.isDestroying || tile.IsMatched || tile.isBroken)
		{
			return false;
		}
		if (onlyRestingTiles && (tile.IsMoving || tile.isTileSwitching))
		{
			return false;
		}
		return tile.BoardPiece != null && !tile.BoardPiece.IsEmpty;
	}

	/// <summary>
	/// Length of the longest line of the match along rows (horizontal) or along columns.
	/// </summary>
	public static int GetLongestLine(List<AbstractTile> match, bool horizontal)
	{
		int longest = 0;
		foreach (AbstractTile tile in match)
		{
			int length = 0;
			foreach (AbstractTile other in match)
			{
				BoardCoord a = tile.BoardPiece.BoardPosition;
				BoardCoord b = other.BoardPiece.BoardPosition;
				if (horizontal ? a.row == b.row : a.col == b.col)
				{
					length++;
				}
			}
			if (length > longest)
			{
				longest = length;
			}
		}
		return longest;
	}

	/// <summary>
	/// True when four tiles of the match stand in a square of two by two.
	/// </summary>
	public static bool HasSquare(List<AbstractTile> match)
	{
		foreach (AbstractTile tile in match)
		{
			BoardCoord a = tile.BoardPiece.BoardPosition;
			int inSquare = 0;
			foreach (AbstractTile other in match)
			{
				BoardCoord b = other.BoardPiece.BoardPosition;
				if ((b.row == a.row || b.row == a.row + 1) && (b.col == a.col || b.col == a.col + 1))
				{
					inSquare++;
				}
			}
			if (inSquare == 4)
			{
				return true;
			}
		}
		return false;
	}

	void FindSquare(BoardData board, int row, int col, bool onlyRestingTiles, List<List<AbstractTile>> lines)
	{
		List<AbstractTile> square = new List<AbstractTile>();
		for (int i = 0; i < 4; i++)
		{
			AbstractBoardPiece piece = board[row + i / 2, col + i % 2];
			AbstractTile tile = piece != null ? piece.Tile : null;
			if (!CanTakePartInMatch(tile, onlyRestingTiles) || (square.Count > 0 && tile.tileColor != square[0].tileColor))
			{
				return;
			}
			square.Add(tile);
		}
		lines.Add(square);
	}

	void FindLines(BoardData board, int startRow, int startCol, int rowStep, int colStep, int length, bool onlyRestingTiles, List<List<AbstractTile>> lines)
	{
		List<AbstractTile> run = new List<AbstractTile>();
		int runColor = -1;

		for (int i = 0; i <= length; i++)
		{
			AbstractTile tile = null;
			if (i < length)
			{
				AbstractBoardPiece piece = board[startRow + rowStep * i, startCol + colStep * i];
				tile = piece != null ? piece.Tile : null;
				if (!CanTakePartInMatch(tile, onlyRestingTiles))
				{
					tile = null;
				}
			}

			if (tile != null && tile.tileColor == runColor)
			{
				run.Add(tile);
				continue;
			}

			if (run.Count >= MIN_MATCH)
			{
				lines.Add(run);
			}
			run = new List<AbstractTile>();
			runColor = -1;
			if (tile != null)
			{
				run.Add(tile);
				runColor = tile.tileColor;
			}
		}
	}

	static bool Shares(List<AbstractTile> a, List<AbstractTile> b)
	{
		foreach (AbstractTile tile in b)
		{
			if (a.Contains(tile))
			{
				return true;
			}
		}
		return false;
	}

	static void Merge(List<AbstractTile> into, List<AbstractTile> from)
	{
		foreach (AbstractTile tile in from)
		{
			if (!into.Contains(tile))
			{
				into.Add(tile);
			}
		}
	}
}
