/*
 * Places an effect object over a board cell and can destroy itself after a set delay. SetOnBoard
 * looks up the cell's piece in Match3Manager's boardData and offsets the effect from that piece's
 * position by a quarter of the given size. It can also rescale the effect, and it records the cell
 * in BoardPos so callers can compare positions.
 */
using System;
using UnityEngine;

using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class BoardEffect : MonoBehaviour
{
    /// <summary>
    /// Any value below zero turns off the timed destroy in Start, and -1 is the default; zero or
    /// more is passed on as the delay.
    /// </summary>
    public float startDestroyDelay = -1;

    /// <summary>
    /// (-1,-1) means the effect has not been placed; the value changes only when SetOnBoard finds a
    /// piece.
    /// </summary>
    Vector2 boardPos = new Vector2(-1, -1);
    public Vector2 BoardPos
    {
        get
        {
            return boardPos;
        }
    }

    //No el awake por problemas con el orden de ejecucion
    public void Start()
    {
        if (startDestroyDelay > -1)
        {
            RenneZoUtils.Instance.DoAfterSeconds(startDestroyDelay, () =>
            {
                Destroy(gameObject);
            });
        }
    }

    public void SetOnBoard(Vector2 _boardPos, Vector2 boardSize, bool overrideDefaultSize = true)
    {
        // (-1,-1) in either argument makes the call do nothing, so BoardPos keeps its old value.
        if (!_boardPos.Equals(new Vector2(-1, -1)) && !boardSize.Equals(new Vector2(-1, -1)))
        {
            var boardData =  Match3Manager.Instance.boardData;
            if (boardData != null)
            {
                // boardData is indexed row first: y picks the row and x the column, and the int
                // casts truncate any fractions.
                var boardPiece = boardData[(int)_boardPos.y, (int)_boardPos.x];
                if (boardPiece != null)
                {
                    Vector3 _boardSize = new Vector3(boardSize.x, boardSize.y, 1);

                    Vector3 _pos = boardPiece.transform.position;
                    // Example: a size of (2,2) moves the effect 0.5 to the right of the piece's
                    // position and 0.5 below it.
                    _pos.x += _boardSize.x / 4;
                    _pos.y -= _boardSize.y / 4;

                    if (overrideDefaultSize)
                    {
                        transform.localScale = _boardSize;
                    }
                    transform.position = _pos;
                    boardPos = _boardPos;
                }
            }
        }
    }
}
