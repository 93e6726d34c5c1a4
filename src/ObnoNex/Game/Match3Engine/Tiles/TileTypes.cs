/// <summary>
/// Tile type indices (the tileType of AbstractTile), as listed in the TileTypeAsset
/// (Resources "Tile Type Asset/TileTypeAsset"). Both spellings of the normal tile are in use.
/// </summary>
public static class TileType
{
	public const int Empty = -1;
	public const int Normal = 0;
	public const int NORMAL = 0;
	public const int TILE_BOMB = 1;
	public const int TILE_COLOR_BOMB = 2;
	public const int TILE_DIRECTIONAL = 3;
	public const int TILE_SPECIAL = 4;
	public const int TILE_CRYSTAL_BOMB = 5;
	public const int TILE_TIME_BOMB = 6;
	public const int Blocked = 7;
	public const int Collectable = 11;
}

/// <summary>
/// The trigger tiles a match or an effect creates, by tile type.
/// </summary>
public enum SpecialTileType
{
	Bomb = TileType.TILE_BOMB,
	ColorBomb = TileType.TILE_COLOR_BOMB,
	Horizontal = TileType.TILE_DIRECTIONAL,
	Vertical = TileType.TILE_SPECIAL,
	CrystalBomb = TileType.TILE_CRYSTAL_BOMB,
}

/// <summary>
/// Tile types as the level data names them.
/// </summary>
public enum SerializableMatch3TileType
{
	Normal = TileType.Normal,
	Bomb = TileType.TILE_BOMB,
	ColorBomb = TileType.TILE_COLOR_BOMB,
	DirectionalHorBomb = TileType.TILE_DIRECTIONAL,
	DirectionalvBomb = TileType.TILE_SPECIAL,
	CrystalBomb = TileType.TILE_CRYSTAL_BOMB,
	TimeBomb = TileType.TILE_TIME_BOMB,
}

/// <summary>
/// Tile type used when searching tiles of a kind.
/// </summary>
public static class TypeOfTile
{
	public const int normalTile = TileType.Normal;
}

/// <summary>
/// Colour used when searching tiles of a kind: none means any colour.
/// </summary>
public static class TypeOfTileColor
{
	public const int none = ColorsAsset.NONE;
}
