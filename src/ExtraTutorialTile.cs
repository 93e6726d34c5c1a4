/*
 * Serializable board cell coordinate with a flag saying whether that tile may be locked; the
 * parameterless constructor gives cell 0,0, lockable.
 */
using System;
using UnityEngine;

[Serializable]
public class ExtraTutorialTile
{
	public int row;
	public int col;

	public bool canBeLocked = true;

	public ExtraTutorialTile()
	{
		this.row = 0;
		this.col = 0;
		this.canBeLocked = true;
	}

	public ExtraTutorialTile(int row, int col, bool canBeLocked)
	{
		this.row = row;
		this.col = col;
		this.canBeLocked = canBeLocked;
	}
}
