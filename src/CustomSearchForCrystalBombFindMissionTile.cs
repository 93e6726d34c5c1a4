/*
 * Custom search that lets a crystal bomb find only mission tiles, and nothing in the blocker step.
 */
using ElmeNex.Core.Utils;

public class CustomSearchForCrystalBombFindMissionTile : AbstractCustomSearchForCrystalBomb
{
    public CustomSearchForCrystalBombFindMissionTile()
    {

    }
    public override AbstractTile GetTilesBeforeBlockerTiles(AbstractBoardPiece tile)
    {
        //it can't be a blocker trigger
        return null;
    }

    public override AbstractTile GetTilesBeforeNormalTiles(AbstractBoardPiece piece)
    {

        // Reads piece.Tile directly, so the piece must hold a tile; matching is by tile family
        // string.
        if (Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(piece.Tile.tileType) == "Mission")
        {
            return piece.Tile;
        }
        return null;
    }

}
