/*
 * Collects target tiles for a spawn action from a DestroyTilesPair array passed as the condition
 * object. For color pairs it scans the live board for tiles of that color that are free to target.
 * For type pairs it takes the tile components of the active board renderer's prefabs whose type
 * matches. All results go into one inner list, wrapped in an outer list of one element.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Abstract;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Conditions
{
    public class SpawnWinDestroyTiles : AbstractActionForWinCondition
    {
        public override List<List<AbstractTile>> GetTargets(object condition = null)
        {
            List<List<AbstractTile>> targetTiles = new List<List<AbstractTile>>();
            // The cast throws if condition is another type, and a null condition makes the foreach
            // below throw.
            DestroyTilesPair[] destroyTilePairs = (DestroyTilesPair[]) condition;

            List<AbstractTile> tiles = new List<AbstractTile>();

            BoardData tempData = Singleton<Match3Manager>.Instance.boardData;

            foreach (DestroyTilesPair tilePair in destroyTilePairs)
            {
                if (tilePair.isByColor)
                {
                    for (int column = 0; column < tempData.numColumns; column++)
                    {
                        for (int fil = 0; fil < tempData.numRows; fil++)
                        {
                            // A tile is skipped when flagged cantBeTarget or while it is swapping,
                            // being destroyed, matched or broken.
                            if (tempData[fil, column] != null
                                && tempData[fil, column].Tile != null
                                && !tempData[fil, column].Tile.cantBeTarget
                                && tempData[fil, column].Tile.tileColor == tilePair.tileColor
                                && !tempData[fil, column].Tile.isTileSwitching
                                && !tempData[fil, column].Tile.isDestroying
                                && !tempData[fil, column].Tile.IsMatched
                                && !tempData[fil, column].Tile.isBroken)
                            {
                                tiles.Add(tempData[fil, column].Tile);
                            }
                        }
                    }
                }
                else
                {
                    // Type pairs yield components from prefabs, not tiles on the board.
                    GameObject[] tileArr = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.tilesPrefabs;

                    foreach (GameObject tileObj in tileArr)
                    {
                        // Empty prefab slots are logged and skipped.
                        if (tileObj == null)
                        {
                            Debug.LogError("Hay una referencia de tilesPrefab en tablero sin asignar");
                            continue;
                        }

                        AbstractTile tileFromPrefab = tileObj.GetComponent<AbstractTile>();
                        if (tilePair.tileType == tileFromPrefab.tileType)
                        tiles.Add(tileFromPrefab);
                    }
                }
            }

            // With several pairs, all results share this single inner list, so a tile fitting two
            // pairs appears twice.
            targetTiles.Add(tiles);
            return targetTiles;
        }
    }
}
