/*
 * Coin connection tile that adds a board-piece blocking check to its base validity test.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Tiles
{
	public class CoinTile : SWConnectionTile
	{

		public CoinTile() : base() { }

		/// <summary>
		/// Both pieces must be unblocked; a coin with no piece is invalid, while another tile with
		/// no piece counts as unblocked.
		/// </summary>
		protected override bool IsValid(AbstractTile tile)
		{
			if (tile != null)
			{
				Match3BoardPiece piece = this.BoardPiece as Match3BoardPiece;
				bool thisIsUnblock = piece != null ? !piece.IsBlocked : false;

				Match3BoardPiece tilePiece = tile.BoardPiece as Match3BoardPiece;
				bool otherIsUnblock = tilePiece != null ? !tilePiece.IsBlocked : true;

				return base.IsValid(tile) && thisIsUnblock && otherIsUnblock;
			}
			else
			{
				return false;
			}
		}
	}
}
