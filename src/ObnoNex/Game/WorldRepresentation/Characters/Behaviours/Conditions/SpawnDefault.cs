/*
 * Gathers every targetable tile of type 0 on the current board into a single candidate sequence,
 * ignoring the condition argument.
 */
using ElmeNex.Core.Utils;
using System.Collections.Generic;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Conditions
{
    public class SpawnDefault : Abstract.AbstractActionForWinCondition
    {

        public override List<List<AbstractTile>> GetTargets(object condition = null)
        {
            BoardData board = Singleton<Match3Manager>.Instance.boardData;
            List<AbstractTile> candidates = new List<AbstractTile>();
            List<List<AbstractTile>> candidatesSequences = new List<List<AbstractTile>>();

            // The scan goes column by column, with rising row inside each column. On a 2x2 board
            // the order is (0,0), (1,0), (0,1), (1,1), and consumers that pick by index inherit
            // this order.
            for (int column = 0; column < board.numColumns; column++)
            {
                for (int row = 0; row < board.numRows; row++)
                {
                    if (board[row, column] != null &&
                                board[row, column].Tile != null &&
                                board[row, column].Tile.tileType == 0 &&
                                !board[row, column].Tile.cantBeTarget)
                    {
                        candidates.Add(board[row, column].Tile);
                    }
                }
            }

            candidatesSequences.Add(candidates);
            return candidatesSequences;

        }

    }
}
