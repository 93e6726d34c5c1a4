/*
 * Serializable tile cell and type for a tutorial move, plus the direction to move it. The
 * direction defaults to None in both constructors.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialTileToMove
{
	public int row;
	public int col;

	[TileType]
	public int tileType;

	public DirectionToMoveTile dir;

	public TutorialTileToMove()
	{
		row = 0;
		col = 0;
		dir = DirectionToMoveTile.None;
	}

	public TutorialTileToMove(int row, int col, DirectionToMoveTile dir = DirectionToMoveTile.None)
	{
		this.row = row;
		this.col = col;
		this.dir = dir;
	}
}
