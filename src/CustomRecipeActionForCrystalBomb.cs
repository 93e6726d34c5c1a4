/*
 * Builds crystal bomb targets from the tile pairs that collect-tiles controllers still need
 * broken. GetCustomTargets reads one pair from every registered CollectTilesActionController, then
 * scans the board. It keeps each valid tile that matches a pair, either by color for non-trigger
 * tiles or by tile type. The result is a list holding one list of those tiles, or null when the
 * Match3Manager instance is not valid.
 */
using ElmeNex.Core.Utils;
using System.Collections.Generic;

public class CustomRecipeActionForCrystalBomb : AbstractCustomActionForCrystalBomb
{
    public CustomRecipeActionForCrystalBomb()
    {
    }
    public override List<List<AbstractTile>> GetCustomTargets()
    {
        if(!Singleton<Match3Manager>.IsInstanceValid)
            return null;

        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
        List<List<AbstractTile>> candidates = new List<List<AbstractTile>>();
        List<DestroyTilesPair> destroyTilesPairs = new List<DestroyTilesPair>();

        List<AbstractTile> secondStep = new List<AbstractTile>();



        //Get pairs that need to break
        foreach (CollectTilesActionController ctc in CollectTilesActionController.allCollectTilesActionController)
        {
            destroyTilesPairs.Add(ctc.tilePair);
        }

        //Valid targets matching any of the pairs
        for (int col = 0; col < boardData.numColumns; col++)
            {
                for (int row = 0; row < boardData.numRows; row++)
                {
                    if (boardData[row, col] == null || boardData[row, col].Tile == null || !IsValidTarget(boardData[row, col].Tile))
                    {
                        continue;
                    }
                    // The continue moves on to the next pair, not to the next cell, so a tile that
                    // matches several pairs is added once for each match.
                    foreach(DestroyTilesPair tilePair in destroyTilesPairs)
                    {
                        if (tilePair.isByColor)
                        {
                            // Color pairs skip trigger tiles, while type pairs accept triggers of
                            // that type.
                            if (boardData[row, col].Tile.tileColor == tilePair.tileColor &&
                                !boardData[row, col].Tile.isTrigger)
                            {
                                secondStep.Add(boardData[row, col].Tile);
                                continue;
                            }
                        }
                        else
                        {
                            if(boardData[row, col].Tile.tileType == tilePair.tileType)
                            {
                                secondStep.Add(boardData[row, col].Tile);
                                continue;
                            }
                        }
                    }

                }
            }
        candidates.Add(secondStep);
        return candidates;
    }

    /// <summary>
    /// A tile is a target only when it exists, is destructible, and is not destroying, broken or
    /// marked as unable to be targeted.
    /// </summary>
    private bool IsValidTarget(AbstractTile tile)
    {
        AbstractTile myTile = tile;

        return myTile != null && myTile.isDestructible && !myTile.isDestroying && !myTile.isBroken && !myTile.cantBeTarget;
    }
}
