/*
 * Converts a board row and column, plus fractional offsets, into a world position at that tile.
 */
using UnityEngine;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

[System.Serializable]
public class PieceCoords
{
    public int row;
    public int col;

    [Range(-0.5f, 0.5f)]
    public float horizontalOffset;

    [Range(-0.5f, 0.5f)]
    public float verticalOffset;

    public PieceCoords() { }

    public PieceCoords(int _row, int _col)
    {
        row = _row;
        col = _col;
    }

    /// <summary>
    /// Offsets are fractions of the tile spacing. For example, a horizontalOffset of 0.5 with a
    /// spacing of 1 adds 0.5 to x. The vertical offset uses the same horizontal spacing.
    /// </summary>
    public Vector3 GetFinalPosition()
    {
        AbstractBoardPiece myPiece = GetPieceWithCoords();
        Vector3 postion = myPiece.transform.position;

        postion = new Vector3(postion.x + (Match3BoardRenderer.horizTileDistance * horizontalOffset),
																	postion.y + (Match3BoardRenderer.horizTileDistance * verticalOffset), postion.z);

        return postion;

    }

    /// <summary>
    /// Returns null when the manager is invalid or the row or column is not below the board's size.
    /// </summary>
    AbstractBoardPiece GetPieceWithCoords()
    {
        if ((Singleton<Match3Manager>.IsInstanceValid) && row < Singleton<Match3Manager>.Instance.boardData.numRows && col < Singleton<Match3Manager>.Instance.boardData.numColumns)
        {
            return Singleton<Match3Manager>.Instance.boardData[row, col];
        }
        return null;
    }
}
