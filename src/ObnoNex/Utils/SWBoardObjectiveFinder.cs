/*
 * Counts how much of each level objective is present on a board. CheckValues turns each serialized
 * objective into a WinConditionValues in dictionary order. Destroy-tile objectives match tiles by
 * color or type, and illuminable objectives match LayeredBoardPiece instances. Any other kind is
 * marked ignore and keeps its serialized quantities. FindTargets then walks the board pieces and
 * increments matching counters, and the result is one list of counts per objective, in the same
 * order.
 */
using ObnoNex.Maps;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Utils
{
    public static class SWBoardObjectiveFinder
    {
        /// <summary>
        /// Parallel arrays with one slot per target of a single objective: slot m holds the target,
        /// whether it is a color, and the count found.
        /// </summary>
        public class WinConditionValues
        {
            public int[] quantities;
            /// <summary>
            /// Holds either int tile numbers or Type objects, depending on areTiles.
            /// </summary>
            public object[] targets;
            public bool[] hasColor; 
            /// <summary>
            /// True when targets are tile color or type numbers; false when targets are Types
            /// matched against board piece classes.
            /// </summary>
            public bool areTiles;
            /// <summary>
            /// Ignored objectives are skipped by FindTargets and report their preset quantities.
            /// </summary>
            public bool ignore;

            public WinConditionValues(int length)
            {
                quantities = new int[length];
                targets = new object[length];
                hasColor = new bool[length];
                areTiles = false;
            }

            public WinConditionValues(int length, bool ignore) : this(length)
            {
                this.ignore = ignore;
            }
            
        }

        static public List<List<int>> CheckValues(Board board, Core.Json.Levels.BoardData puzzle)
        {
            // j follows the objectives dictionary's enumeration order, which also sets the order
            // of the result lists.
            WinConditionValues[] winConditionsQuantity = new WinConditionValues[puzzle.objectives.Count];

            int j = 0;
            foreach (KeyValuePair<string, Core.Json.Levels.WinConditionsSerializer.AbstractWinConditionSerializer> pair in puzzle.objectives)
            {
                if (pair.Value is Core.Json.Levels.WinConditionsSerializer.WinDestroyTilesSerializer)
                {
                    winConditionsQuantity[j] = PrepareWinDestroyTiles((Core.Json.Levels.WinConditionsSerializer.WinDestroyTilesSerializer)pair.Value);
                }
                else  if (pair.Value is Core.Json.Levels.WinConditionsSerializer.WinIlluminableSerializer)
                {
                    winConditionsQuantity[j] = PrepareWinWinIlluminable((Core.Json.Levels.WinConditionsSerializer.WinIlluminableSerializer)pair.Value);
                }
                else
                {
                    // Any objective kind not handled above is marked ignore.
                    winConditionsQuantity[j] = PrepareIgnore(pair.Value);
                }
                j++;
            }

            FindTargets(board, winConditionsQuantity);

            List<List<int>> resultList = new List<List<int>>();

            for (int i = 0; i < winConditionsQuantity.Length; i++)
            {
                resultList.Add(new List<int>());
                if (winConditionsQuantity[i] != null)
                {
                    // Copies the counts; for example, an objective with two targets found 4 and 0
                    // times yields [4, 0].
                    for (int k = 0; k < winConditionsQuantity[i].quantities.Length; k++)
                    {
                        resultList[i].Add(winConditionsQuantity[i].quantities[k]);
                    }
                }
            }

            return resultList;
        }

        static private void FindTargets(Board board, WinConditionValues[] winConditionValues)
        {
            // Includes inactive pieces; null or empty pieces are skipped below.
            Match3BoardPiece[] pieces = board.GetComponentsInChildren<Match3BoardPiece>(true);

            for (int i = pieces.Length, k = 0; k < i; k++)
            {
                if (pieces[k] == null || pieces[k].IsEmpty)
                    continue;

                for (int j = winConditionValues.Length, n = 0; n < j; n++)
                {
                    if (winConditionValues[n].ignore)
                        continue;

                    // Each piece is tested against every target of every objective, so one piece
                    // can count toward several targets at once.
                    for (int s = winConditionValues[n].targets.Length, m = 0; m < s; m++)
                    {
                        if (winConditionValues[n].areTiles)
                        {
                            if (pieces[k].Tile != null)
                            {
                                // hasColor decides whether the target number is compared with
                                // tileColor or with tileType. The target is stored as object and
                                // is cast back to int.
                                if (winConditionValues[n].hasColor[m])
                                {
                                    if ((int)winConditionValues[n].targets[m] == pieces[k].Tile.tileColor)
                                    {
                                        winConditionValues[n].quantities[m]++;
                                    }
                                }
                                else
                                {
                                    if ((int)winConditionValues[n].targets[m] == pieces[k].Tile.tileType)
                                    {
                                        winConditionValues[n].quantities[m]++;
                                    }
                                }
                            }
                        }
                        else
                        //special tile case, we should check index = 1
                        {
                            // The Type cast and checks run inside try; an exception is logged and
                            // that target is skipped for this piece.
                            try
                            {
                                // A piece counts when its class equals the target type or derives
                                // from it; for example, a subclass of LayeredBoardPiece matches.
                                if (pieces[k].GetType() == (Type)(winConditionValues[n].targets[m]) ||
                                    pieces[k].GetType().IsSubclassOf((Type)(winConditionValues[n].targets[m])))
                                {
                                    winConditionValues[n].quantities[m]++;
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.Log(e);
                            }
                            
                        }
                    }
                }
            }
        }

        static private WinConditionValues PrepareIgnore(Core.Json.Levels.WinConditionsSerializer.AbstractWinConditionSerializer winCondition)
        {
            Core.Json.Levels.WinConditionsSerializer.WinConditionData data = winCondition.GetData();
            // Quantities are copied straight from the data, so an ignored objective reports its
            // configured amounts.
            WinConditionValues values = new WinConditionValues(data.hasColor.Length, true);
            for (int m = 0; m < data.quantity.Length; m++)
            {
                values.quantities[m] = data.quantity[m];

            }
            return values;
        }

        static private WinConditionValues PrepareWinDestroyTiles(Core.Json.Levels.WinConditionsSerializer.WinDestroyTilesSerializer winCondition)
        {
            Core.Json.Levels.WinConditionsSerializer.WinConditionData data = winCondition.GetData();
            // One target per hasColor entry, taken from the color array, with counters starting at
            // zero.
            WinConditionValues values = new WinConditionValues(data.hasColor.Length);
            values.areTiles = true;
            for (int m = 0; m < data.hasColor.Length; m++)
            {
                values.targets[m] = data.color[m];
                values.hasColor[m] = data.hasColor[m];
                values.quantities[m] = 0;
            }
            return values;
        }

        static private WinConditionValues PrepareWinWinIlluminable(Core.Json.Levels.WinConditionsSerializer.WinIlluminableSerializer winCondition)
        {
            Core.Json.Levels.WinConditionsSerializer.WinConditionData data = winCondition.GetData();
            WinConditionValues values = new WinConditionValues(data.hasColor.Length);
            values.areTiles = false;
            for (int m = 0; m < data.hasColor.Length; m++)
            {
                // Every slot targets LayeredBoardPiece, so all slots end with the same count.
                values.targets[m] = typeof(LayeredBoardPiece);
                values.hasColor[m] = false;
                values.quantities[m] = 0;
            }
            return values;
        }
    }
}
