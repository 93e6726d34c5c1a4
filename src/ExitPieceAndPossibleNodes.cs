/*
 * Holds one board piece together with a list of other board pieces. The constructor stores both
 * references as given and does not copy the list.
 */
using System.Collections.Generic;
using UnityEngine;
using ElmeNex;

public class ExitPieceAndPossibleNodes
{
    public Match3BoardPiece exitPiece;
    public List<Match3BoardPiece> possibleNodes;

    public ExitPieceAndPossibleNodes(Match3BoardPiece _exitPiece, List<Match3BoardPiece> _possibleNodes)
    {
        exitPiece = _exitPiece;
        possibleNodes = _possibleNodes;
    }
}
