/*
 * Builds three target lists for a steal action from a DestroyTilesPair array given as the
 * condition. It asks the matches controller for possible matches and keeps those whose tile to
 * move fits a pair. It then scans the board column by column. The result holds, in order, the free
 * tiles of those matches, the free Normal tiles that fit a pair, and all free Normal tiles. The
 * pooled match list goes back to its pool just before returning.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Abstract;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Conditions
{
    public class StealWinDestroyTiles : AbstractActionForWinCondition
    {
        public override List<List<AbstractTile>> GetTargets(object condition = null)
        {
            BoardData tempData = Singleton<Match3Manager>.Instance.boardData;
            List<PossibleMatch> filteredPossibleMatchList = new List<PossibleMatch>();
            List<List<AbstractTile>> targetTiles = new List<List<AbstractTile>>();

            List<AbstractTile> specTiles = new List<AbstractTile>();
            List<AbstractTile> fallingTiles = new List<AbstractTile>();
            List<AbstractTile> auxTiles = new List<AbstractTile>();
            
            // Borrowed from a pool and given back by RecycleList at the end, so it must not be
            // kept past this method.
            List<PossibleMatch> possibleMatchList = GenericListPool<PossibleMatch>.GetList();
            Singleton<Match3Manager>.Instance.matchesController.FindPossibleMatches(ref possibleMatchList, true);

            DestroyTilesPair[] destroyTilePairs = (DestroyTilesPair[]) condition;
            foreach (PossibleMatch possibleMatch in possibleMatchList)
            {
                foreach (DestroyTilesPair tilePair in destroyTilePairs)
                {
                    // Possible matches without a tile to move are dropped.
                    if (possibleMatch.toMoveTile != null)
                    {
                        // Color pairs compare color only; type pairs require both type and color
                        // to match.
                        if (tilePair.isByColor)
                        {
                            if (possibleMatch.toMoveTile.tileColor == tilePair.tileColor)
                            {
                                // A match fitting two pairs is added twice.
                                filteredPossibleMatchList.Add(possibleMatch);
                            }
                        }
                        else if (possibleMatch.toMoveTile.tileType == tilePair.tileType &&
                                 possibleMatch.toMoveTile.tileColor == tilePair.tileColor)
                        {
                            filteredPossibleMatchList.Add(possibleMatch);
                        }
                    }
                }
            }

            for (int column = 0; column < tempData.numColumns; column++)
            {
                for (int fil = 0; fil < tempData.numRows; fil++)
                {
                    // Every pair is visited for each cell, so each of the three lists can receive
                    // the same tile once per pair.
                    foreach (DestroyTilesPair tilePair in destroyTilePairs)
                    {
                        foreach (PossibleMatch possibleMatch in filteredPossibleMatchList)
                        {
                            foreach (AbstractTile t in possibleMatch.matcheableTiles)
                            {
                                // A tile lands in auxTiles once for each kept possible match that
                                // lists it, so duplicates are kept.
                                if (tempData[fil, column] != null && tempData[fil, column].Tile != null && tempData[fil, column].Tile == t
                                    && !t.cantBeTarget
                                    && !tempData[fil, column].Tile.isTileSwitching
                                    && !tempData[fil, column].Tile.isDestroying
                                    && !tempData[fil, column].Tile.IsMatched
                                    && !tempData[fil, column].Tile.isBroken)
                                {
                                    auxTiles.Add(tempData[fil, column].Tile);
                                }
                            }
                        }

                        // Free means not cantBeTarget and not swapping, destroying, matched or
                        // broken; only Normal tiles qualify here.
                        if (tempData[fil, column] != null
                            && tempData[fil, column].Tile != null
                            && tempData[fil, column].Tile.tileType == TileType.Normal
                            && !tempData[fil, column].Tile.cantBeTarget
                            && !tempData[fil, column].Tile.isTileSwitching
                            && !tempData[fil, column].Tile.isDestroying
                            && !tempData[fil, column].Tile.IsMatched
                            && !tempData[fil, column].Tile.isBroken)
                        {
                            // Example: a color pair with color C takes any free Normal tile of
                            // color C, while a type pair takes it only when both its color and its
                            // type equal the pair's.
                            if (tilePair.isByColor)
                            {
                                if (tempData[fil, column].Tile.tileColor == tilePair.tileColor)
                                {
                                    specTiles.Add(tempData[fil, column].Tile);
                                }
                            }
                            else
                            {
                                if (tempData[fil, column].Tile.tileColor == tilePair.tileColor &&
                                    tempData[fil, column].Tile.tileType == tilePair.tileType)
                                {
                                    specTiles.Add(tempData[fil, column].Tile);
                                }
                            }
                        }

                        // This test ignores the pair, so with two pairs every free Normal tile is
                        // added twice.
                        if (tempData[fil, column] != null
                            && tempData[fil, column].Tile != null
                            && tempData[fil, column].Tile.tileType == TileType.Normal
                            && !tempData[fil, column].Tile.cantBeTarget
                            && !tempData[fil, column].Tile.isTileSwitching
                            && !tempData[fil, column].Tile.isDestroying
                            && !tempData[fil, column].Tile.IsMatched
                            && !tempData[fil, column].Tile.isBroken)
                        {
                            fallingTiles.Add(tempData[fil, column].Tile);
                        }
                    }
                }
            }

            // The outer order is fixed: index 0 holds the match tiles, 1 the pair tiles, and 2 all
            // free Normal tiles.
            targetTiles.Add(auxTiles);
            targetTiles.Add(specTiles);
            targetTiles.Add(fallingTiles);
            GenericListPool<PossibleMatch>.RecycleList(possibleMatchList);
            return targetTiles;
        }
    }
}
