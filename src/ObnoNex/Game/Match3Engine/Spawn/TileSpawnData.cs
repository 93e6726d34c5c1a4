/// <summary>
/// The tile a blocker releases when it goes: tile type and colour.
/// </summary>
[System.Serializable]
public class TileSpawnData
{
	[TileType]
	public int toSpawnType;
	[Colors]
	public int toSpawnColor;
}
