/*
 * Describes a rectangular board zone by its origin and end row and column.
 */
using UnityEngine;

[System.Serializable]
public class FilterInZone
{
    public int rangeOriginRow;
    public int rangeOriginCol;
    [SpaceAttribute(3)]
    public int rangeEndRow;
    public int rangeEndCol;

    /// <summary>
    /// Both bounds are inclusive. For example, rows 2 to 4 contain rows 2, 3 and 4.
    /// </summary>
    public bool IsPieceInrange(BoardCoord coord)
    {
        if (coord.row >= rangeOriginRow && coord.row <= rangeEndRow && coord.col >= rangeOriginCol && coord.col <= rangeEndCol)
        {
            return true;
        }
        return false;
    }
}
