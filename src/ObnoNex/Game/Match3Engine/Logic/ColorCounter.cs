using System.Collections.Generic;

/// <summary>
/// The tiles of one colour found around a cell.
/// </summary>
public class ColorCounter
{
	public int color;
	public List<AbstractTile> tilesOfColor = new List<AbstractTile>();

	public int count
	{
		get { return tilesOfColor.Count; }
	}

	public ColorCounter(int _color)
	{
		color = _color;
	}
}
