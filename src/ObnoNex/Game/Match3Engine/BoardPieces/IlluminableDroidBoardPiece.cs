/*
 * Board piece with one or two layers that drop each time a tile on this cell is destroyed. The
 * renderer shows the layers that are left, and removing the last one raises
 * OnLayeredBoardPieceCleared. Every destruction anywhere on the board queues a check through the
 * turn director, and that check compares board positions before counting.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.BoardPieces.Renderers;
using System;

namespace ObnoNex.Game.Match3Engine.BoardPieces
{    /// <summary>
    /// Components:
    /// PieceRenderer (Child)
    /// 		(ParticleEmissionSystem)
    /// Method List:
    /// public static event Action<IlluminableDroidBoardPiece> OnLayeredBoardPieceCleared;
    /// public override void Start ()
    /// public override void OnDestroy ()
    /// void HandleOnAnyTileDestroyed (AbstractTile tile)
    /// void TileDestroyed (AbstractTile tile)
    /// </summary>	
	public class IlluminableDroidBoardPiece : Match3BoardPiece
	{
        [Space(5)]
        [Header("Properties Illuminable")]
        [Range(1,2)]
        public int NumLayers;
        public bool hasDroid;



        public static event Action<IlluminableDroidBoardPiece> OnLayeredBoardPieceCleared;

        public override void Start ()
		{
			base.Start ();
            
            ((IlluminableDroidRenderer)pieceRenderer).SetLayer(NumLayers, hasDroid,true);

            // en caso de que se destruya una pieza en el tablero
            Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        }

		public override void OnDestroy ()
		{
			base.OnDestroy ();

			Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        }

		void HandleOnAnyTileDestroyed (AbstractTile tile)
		{
			// The layer check is handed to the turn director as a callback instead of being run
			// here.
			Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn (this, Match3TurnDirector.TurnStates.Basic, 0, delegate {
				TileDestroyed (tile);
			});
		}
			
		void TileDestroyed (AbstractTile tile)
		{
			if(tile.BoardPiece.BoardPosition == BoardPosition)
			{
				// Example: NumLayers 2 drops to 1 and redraws one layer; the next hit reaches 0
				// and clears the piece.
				NumLayers --;

				if(NumLayers > 0)
				{
                    ((IlluminableDroidRenderer)pieceRenderer).SetLayer(NumLayers, hasDroid, false);
                    
                }
                else
				{
                    ((IlluminableDroidRenderer)pieceRenderer).DisableAllLayers(false);

                    if (OnLayeredBoardPieceCleared != null)
                    {
                        OnLayeredBoardPieceCleared(this);
                    }


                    // Once cleared, the piece stops listening, so later destructions queue no more
                    // checks.
                    Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
				}
                ((IlluminableDroidRenderer)pieceRenderer).LaunchParticle();


            }


		}

	}
}
