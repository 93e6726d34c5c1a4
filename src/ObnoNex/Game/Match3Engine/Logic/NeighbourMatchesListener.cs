using System;
using UnityEngine;

/// <summary>
/// Put on a tile or a board piece: reports every tile destroyed on a piece next to it (in its row
/// or column), so a cage or panel knows it was hit by a match beside it.
/// </summary>
public class NeighbourMatchesListener : MonoBehaviour
{
	/// <summary>
	/// (listener, piece of the destroyed tile, destroyed tile)
	/// </summary>
	public event Action<NeighbourMatchesListener, Match3BoardPiece, AbstractTile> OnNeighborTileDestroy;

	AbstractTile ownerTile;
	Match3BoardPiece ownerPiece;

	void Awake()
	{
		ownerTile = GetComponent<AbstractTile>();
		ownerPiece = GetComponent<Match3BoardPiece>();
		if (ownerTile != null)
		{
			ownerTile.cachedNeighboursListener = this;
		}
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
	}

	void OnDestroy()
	{
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		if (ownerTile != null && ownerTile.cachedNeighboursListener == this)
		{
			ownerTile.cachedNeighboursListener = null;
		}
	}

	/// <summary>
	/// Reports the tile as destroyed next to this one, whether it is a neighbour or not.
	/// </summary>
	public void NeihgbourForceLaunch(AbstractBoardPiece piece, AbstractTile tile)
	{
		if (OnNeighborTileDestroy != null)
		{
			OnNeighborTileDestroy(this, piece as Match3BoardPiece, tile);
		}
	}

	void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		Match3BoardPiece myPiece = ownerTile != null ? ownerTile.BoardPiece as Match3BoardPiece : ownerPiece;
		Match3BoardPiece tilePiece = tile.BoardPiece as Match3BoardPiece;
		if (myPiece == null || tilePiece == null || tile == ownerTile || tilePiece.Board != myPiece.Board)
		{
			return;
		}
		if (myPiece.BoardPosition.IsOrthogonalNeighbour(tilePiece.BoardPosition))
		{
			NeihgbourForceLaunch(tilePiece, tile);
		}
	}
}
