/*
 * Returns every board tile of type Normal that is not flagged cantBeTarget, scanned column by
 * column, as a single inner list; the condition argument is ignored.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Abstract;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Conditions
{
    public class StealDefault : AbstractActionForWinCondition
    {
        public override List<List<AbstractTile>> GetTargets(object condition = null)
        {
            BoardData tempData = Singleton<Match3Manager>.Instance.boardData;
            List<AbstractTile> tiles = new List<AbstractTile>();
            List<List<AbstractTile>> targetTiles = new List<List<AbstractTile>>();

            for (int column = 0; column < tempData.numColumns; column++)
            {
                for (int fil = 0; fil < tempData.numRows; fil++)
                {
                    // Unlike the other target finders, this test does not exclude tiles that are
                    // swapping, destroying, matched or broken.
                    if (tempData[fil, column] != null
                        && tempData[fil, column].Tile != null
                        && tempData[fil, column].Tile.tileType == TileType.Normal
                        && !tempData[fil, column].Tile.cantBeTarget)
                    {
                        tiles.Add(tempData[fil, column].Tile);
                    }
                }
            }

            targetTiles.Add(tiles);
            return targetTiles;
        }
    }
}
