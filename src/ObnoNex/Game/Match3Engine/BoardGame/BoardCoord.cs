using System;

/// <summary>
/// A cell of the board grid: row 0 is the top row, col 0 the left column. (-1,-1) means "not on a
/// board yet".
/// </summary>
[Serializable]
public struct BoardCoord : IEquatable<BoardCoord>
{
	public int row;
	public int col;

	public static readonly BoardCoord None = new BoardCoord(-1, -1);

	public BoardCoord(int _row, int _col)
	{
		row = _row;
		col = _col;
	}

	public bool Equals(BoardCoord other)
	{
		return row == other.row && col == other.col;
	}

	public override bool Equals(object obj)
	{
		return obj is BoardCoord && Equals((BoardCoord)obj);
	}

	public override int GetHashCode()
	{
		return (row * 397) ^ col;
	}

	public static bool operator ==(BoardCoord a, BoardCoord b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(BoardCoord a, BoardCoord b)
	{
		return !a.Equals(b);
	}

	/// <summary>
	/// Cells side by side in a row or a column (not diagonal).
	/// </summary>
	public bool IsOrthogonalNeighbour(BoardCoord other)
	{
		return Math.Abs(row - other.row) + Math.Abs(col - other.col) == 1;
	}

	public override string ToString()
	{
		return string.Format("[{0},{1}]", row, col);
	}
}
