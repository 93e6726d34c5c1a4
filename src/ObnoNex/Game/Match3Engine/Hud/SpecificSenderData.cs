using System;

/// <summary>
/// Which destroyed tiles are wanted: those of specificColor (with ifByColorOnlyNormals only the
/// normal tiles of that colour) when isByColor, else those of tileType.
/// </summary>
[Serializable]
public class SpecificSenderData
{
	public bool isByColor;
	[Colors]
	public int specificColor;
	public bool ifByColorOnlyNormals;
	[TileType]
	public int tileType;
}
