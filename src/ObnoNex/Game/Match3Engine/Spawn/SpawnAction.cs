/// <summary>
/// A trigger tile to create where a match was: on the piece of tile (one of the matched tiles),
/// of tileType and tileColor.
/// </summary>
public class SpawnAction
{
	public AbstractTile tile;
	public int tileType;
	public int tileColor;
	public bool isCreatedByPlayer;

	public SpawnAction(AbstractTile _tile, int _tileType, int _tileColor, bool _isCreatedByPlayer)
	{
		tile = _tile;
		tileType = _tileType;
		tileColor = _tileColor;
		isCreatedByPlayer = _isCreatedByPlayer;
	}
}
