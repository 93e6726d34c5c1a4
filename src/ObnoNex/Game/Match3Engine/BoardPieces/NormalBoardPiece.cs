using UnityEngine;

namespace ObnoNex.Game.Match3Engine.BoardPieces{
    /// <summary>
    /// Un camino completamente normal  para los tiles
    /// </summary>
    public class NormalBoardPiece : Match3BoardPiece {

       
      
    }
}
