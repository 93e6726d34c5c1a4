/*
 * Serializable tile to place for a tutorial: its cell, tile type and layer count.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialTile
{
	public int row;
	public int col;

	[TileType]
	public int tileType;

	public int layers;

	public TutorialTile()
	{
		row = 0;
		col = 0;
	}

	public TutorialTile(int row, int col)
	{
		this.row = row;
		this.col = col;
	}
}
