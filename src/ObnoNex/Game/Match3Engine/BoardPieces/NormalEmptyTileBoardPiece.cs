/*
 * A board piece type that adds nothing to NormalBoardPiece.
 */
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.BoardPieces {
    public class NormalEmptyTileBoardPiece : NormalBoardPiece  {

       
    }

}
