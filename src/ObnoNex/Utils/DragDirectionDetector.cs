using UnityEngine;
using ObnoNex.Maps;
using ElmeNex.Core.Utils;

namespace ObnoNex.Utils
{
    /// <summary>
    /// Turns a drag on the tile where the drag started into the neighbouring board piece in that
    /// direction.
    /// </summary>
    public class DragDirectionDetector
    {
        private AbstractTile startedTile = null;
        private bool allowDiagonals = false;

        public event System.Action<AbstractBoardPiece> OnDirectionDetected;

        public DragDirectionDetector()
        {
        }

        /// <summary>
        /// Inicializa los valores necesarios para poder calcular qué boardPiece se verá afectada por la dirección del variable draggedVector.
        /// </summary>
        /// <param name="_startedTile">Tile sobre la cual se seleccionó el boardPiece</param>
        public void Init(AbstractTile _startedTile, bool _allowDiagonals)
        {
            startedTile = _startedTile;
            allowDiagonals = _allowDiagonals;

            // Each Init adds one more subscription; Destroy must be called to remove it.
            SWTileSwitchInput.OnTileDragged += SWTileSwitchInput_OnTileDragged;
        }

        public void Destroy()
        {
            SWTileSwitchInput.OnTileDragged -= SWTileSwitchInput_OnTileDragged;
        }

        void SWTileSwitchInput_OnTileDragged(AbstractTile tile, Vector2 dragVector)
        {
            if (tile != null && tile.Equals(startedTile) && tile.BoardPiece != null)
            {
                var boardPiece = tile.BoardPiece as Match3BoardPiece;
                AbstractBoardPiece winnerBoardPiece = GetBoardPieceByDragVector(boardPiece, dragVector);

                if (winnerBoardPiece != null && OnDirectionDetected != null)
                {
                    OnDirectionDetected(winnerBoardPiece);
                }
            }
        }

        protected AbstractBoardPiece GetBoardPieceByDragVector(Match3BoardPiece piece, Vector2 draggedVector)
        {
            // A 45° half-angle splits the circle into four 90° sectors; with diagonals, 30° gives
            // eight 60° cones around each axis and diagonal.
            float deltaAngle = allowDiagonals? 30f: 45f;  // Define un área de detección del ángulo 90 grados para elementos horizontales / verticales
                                            // y 60 grados para aceptar elementos en diagonal.
            Match3BoardPiece.LinkType winnerSwitchLink = Match3BoardPiece.LinkType.Count; // Todos los tipos de los posibles links a los que me puedo elevar.

            if (piece != null)
            {
                // Calculo cuál está siendo el vector más afectado por el movimiento del tile, "draggedVector" en este caso se
                // calcula comparando el vector resultante con el resto de vectores específicos del sistema.
                if (Vector2.Angle(Vector2.up, draggedVector) <= deltaAngle)
                    winnerSwitchLink = Match3BoardPiece.LinkType.Top;
                else if (allowDiagonals && Vector2.Angle(new Vector2(1, 1), draggedVector) <= deltaAngle)
                    winnerSwitchLink = Match3BoardPiece.LinkType.TopRight;
                else if (Vector2.Angle(Vector2.right, draggedVector) <= deltaAngle)
                    winnerSwitchLink = Match3BoardPiece.LinkType.Right;
                else if (allowDiagonals && Vector2.Angle(new Vector2(1, -1), draggedVector) <= deltaAngle)
                    winnerSwitchLink = Match3BoardPiece.LinkType.BottomRight;
                else if (Vector2.Angle(Vector2.down, draggedVector) <= deltaAngle)
                    winnerSwitchLink = Match3BoardPiece.LinkType.Bottom;
                else if (allowDiagonals && Vector2.Angle(new Vector2(-1, -1), draggedVector) <= deltaAngle)
                    winnerSwitchLink = Match3BoardPiece.LinkType.BottomLeft;
                else if (Vector2.Angle(Vector2.left, draggedVector) <= deltaAngle)
                    winnerSwitchLink = Match3BoardPiece.LinkType.Left;
                else if (allowDiagonals && Vector2.Angle(new Vector2(-1, 1), draggedVector) <= deltaAngle)
                    winnerSwitchLink = Match3BoardPiece.LinkType.TopLeft;
            }

            // Count means no direction matched, so the result is null; otherwise the piece's link
            // in that direction, which may itself be null.
            return winnerSwitchLink.Equals(Match3BoardPiece.LinkType.Count)? null : piece.GetLink(winnerSwitchLink);
        }

    }
}
