using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid of board pieces of one board, indexed [row, col] with row 0 on top. It lives on the
/// board renderer's object, above the pieces, so GetComponentsInChildren reaches them.
/// </summary>
public class BoardData : MonoBehaviour
{
	#region Fields
	AbstractBoardPiece[,] pieces = new AbstractBoardPiece[0, 0];
	#endregion

	#region Properties
	public int numRows
	{
		get { return pieces.GetLength(0); }
	}

	public int numColumns
	{
		get { return pieces.GetLength(1); }
	}

	/// <summary>
	/// The piece at the cell, or null for a cell without a piece. Reading outside the grid gives null.
	/// </summary>
	public AbstractBoardPiece this[int row, int col]
	{
		get
		{
			if (row < 0 || col < 0 || row >= numRows || col >= numColumns)
			{
				return null;
			}
			return pieces[row, col];
		}
		set
		{
			pieces[row, col] = value;
		}
	}

	public AbstractBoardPiece this[BoardCoord coord]
	{
		get { return this[coord.row, coord.col]; }
		set { this[coord.row, coord.col] = value; }
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Empties the grid and gives it a new size.
	/// </summary>
	public void Init(int rows, int columns)
	{
		pieces = new AbstractBoardPiece[rows, columns];
	}

	/// <summary>
	/// Every tile standing on a piece of the grid, read row by row.
	/// </summary>
	public List<AbstractTile> GetAllTilesInBoard()
	{
		List<AbstractTile> tiles = new List<AbstractTile>();

		for (int row = 0; row < numRows; row++)
		{
			for (int col = 0; col < numColumns; col++)
			{
				if (pieces[row, col] != null && pieces[row, col].Tile != null)
				{
					tiles.Add(pieces[row, col].Tile);
				}
			}
		}
		return tiles;
	}

	/// <summary>
	/// Adds to the list the tiles of the given type; the list is cleared first.
	/// </summary>
	public void GetAllTilesOfTypeInBoard(int tileType, ref List<AbstractTile> tiles)
	{
		if (tiles == null)
		{
			tiles = new List<AbstractTile>();
		}
		tiles.Clear();

		for (int row = 0; row < numRows; row++)
		{
			for (int col = 0; col < numColumns; col++)
			{
				if (pieces[row, col] != null && pieces[row, col].Tile != null && pieces[row, col].Tile.tileType == tileType)
				{
					tiles.Add(pieces[row, col].Tile);
				}
			}
		}
	}

	/// <summary>
	/// Runs the action on every piece of the grid.
	/// </summary>
	public void ApplyActionToAll(Action<AbstractBoardPiece> action)
	{
		for (int row = 0; row < numRows; row++)
		{
			for (int col = 0; col < numColumns; col++)
			{
				if (pieces[row, col] != null)
				{
					action(pieces[row, col]);
				}
			}
		}
	}

	/// <summary>
	/// Every piece of the grid, read row by row.
	/// </summary>
	public List<Match3BoardPiece> GetAllPieces()
	{
		List<Match3BoardPiece> result = new List<Match3BoardPiece>();
		ApplyActionToAll(piece =>
		{
			Match3BoardPiece m3Piece = piece as Match3BoardPiece;
			if (m3Piece != null)
			{
				result.Add(m3Piece);
			}
		});
		return result;
	}
	#endregion
}
