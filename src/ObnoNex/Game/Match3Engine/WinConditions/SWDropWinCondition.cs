/// <summary>
/// Drop goal: bring down drop tiles; a drop tile of a pair's type that leaves the board (collected
/// at the bottom, or taken by a character) counts for the pair.
/// </summary>
public class SWDropWinCondition : WinCollectTiles
{
	protected override bool CountsFor(AbstractTile tile, DestroyTilesPair pair)
	{
		return tile is DropTile && base.CountsFor(tile, pair);
	}
}
