/*
 * Removes board pieces on request from its own BaseBehaviour and, when areTempDisables is set,
 * brings them back after some turns. Removing a piece first moves any tile spawner it carries to
 * the neighbour given by its gravity direction, then disables the piece. In temporary mode, a
 * ToReEnableBoardPiece snapshots the tile's flags before they are switched off. Each new move
 * advances every pending entry. On each stable board, the entries that have waited long enough are
 * re-enabled with their saved flags.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex;
using ElmeNex.Core.Utils;
using DG.Tweening;

public class RemovePieceAtBaseBehaviourHelper:AbstractBaseBehaviourHelper
{
	public bool areTempDisables=false;
	public int turnsToReEnablePieces;
	List<ToReEnableBoardPiece> toReEnablePieces;


	protected override void Awake ()
	{
		base.Awake ();

		toReEnablePieces=new List<ToReEnableBoardPiece>();

		BaseBehaviour.OnBoardPieceRemovalNeeded+=HandleOnBoardPieceRemovalNeeded;

		// The turn and stable-board handlers are subscribed only if areTempDisables is true at
		// Awake; setting it later does not subscribe them. Unsubscribing them in OnDestroy does
		// nothing when they were never added.
		if(areTempDisables)
		{
			Match3TurnDirector.OnNewMove+=HandleOnNewMove;
			Match3Logic.OnStableBoard+=HandleOnStableBoard;
		}
	}

	void OnDestroy ()
	{
		BaseBehaviour.OnBoardPieceRemovalNeeded-=HandleOnBoardPieceRemovalNeeded;
		Match3TurnDirector.OnNewMove-=HandleOnNewMove;
		Match3Logic.OnStableBoard-=HandleOnStableBoard;
	}


	void HandleOnBoardPieceRemovalNeeded (BaseBehaviour _baseBehaviour,AbstractBoardPiece targetPiece)
	{
		// The removal event is static and shared, so only requests from this helper's own
		// behaviour are handled.
		if( baseBehaviour==_baseBehaviour )
		{
			RemovePieceFromBoard(targetPiece);
		}
	}

	void HandleOnNewMove (AbstractTile arg1, AbstractTile arg2)
	{
		foreach( ToReEnableBoardPiece reinable in toReEnablePieces )
		{
			reinable.PassTurn();
		}
	}


	void HandleOnStableBoard ()
	{
		// The loop runs backwards so that RemoveAt does not shift entries not yet visited.
		for( int i = toReEnablePieces.Count-1 ; i >=0 ; i-- )
		{
			if( toReEnablePieces[i].HasToReEnable() )
			{
				// With turnsToReEnablePieces at 2, the piece stays off through two moves and
				// returns at the first stable board after the second move. With 0, it returns at
				// the first stable board.
				toReEnablePieces[i].piece.ReEnableBoardPiece();
				if( toReEnablePieces[i].piece.Tile!=null )
				{
					toReEnablePieces[i].piece.Tile.tileModelTransform.gameObject.SetActive(true);
					if( toReEnablePieces[i].piece.Tile is MetalGemBlockerTile )
					{
						// The second child of a MetalGemBlockerTile is shown again, matching how
						// it was hidden on removal.
						toReEnablePieces[i].piece.Tile.transform.GetChild(1).gameObject.SetActive(true);
					}
					toReEnablePieces[i].piece.Tile.cachedCollider.enabled=true;
					toReEnablePieces[i].piece.Tile.gravity.AffectsGravity=toReEnablePieces[i].cachedAffectsGravity;
					toReEnablePieces[i].piece.Tile.CanBeMatched=toReEnablePieces[i].cachedCanBeTileMatched;
					toReEnablePieces[i].piece.Tile.cantBeTarget=toReEnablePieces[i].cachedCantBeTarget;
					toReEnablePieces[i].piece.Tile.canBeShuffled=toReEnablePieces[i].cachedCanBeShuffled;
					toReEnablePieces[i].piece.Tile.isDestructible=toReEnablePieces[i].cachedIsDestructible;
					toReEnablePieces[i].piece.Tile.IsUserMoveable=toReEnablePieces[i].cachedIsUserMoveable;
				}

				toReEnablePieces[i]=null;
				toReEnablePieces.RemoveAt(i);
			}
		}
		// A stable-board check is requested afterwards so the board is evaluated with the restored
		// pieces.
		Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
	}


	void RemovePieceFromBoard(AbstractBoardPiece targetPiece)
	{
		if( targetPiece!=null  )
		{
			if( (targetPiece as Match3BoardPiece).IsTileSpawner )
			{
				MoveSpawnerToItsNewBoardPiece(targetPiece as Match3BoardPiece);
			}

			(targetPiece as Match3BoardPiece).DisableBoardPiece();
			if( areTempDisables  )
			{
				// The entry is built before the flags below are cleared, so its constructor caches
				// the tile's original values for restoring later.
				toReEnablePieces.Add( new ToReEnableBoardPiece(targetPiece as Match3BoardPiece,turnsToReEnablePieces) );
				if( targetPiece.Tile!=null )
				{
					targetPiece.Tile.tileModelTransform.gameObject.SetActive(false);
					if( targetPiece.Tile is MetalGemBlockerTile )
					{
						targetPiece.Tile.transform.GetChild(1).gameObject.SetActive(false);
					}
					targetPiece.Tile.cachedCollider.enabled=false;
					targetPiece.Tile.gravity.AffectsGravity=false;
					targetPiece.Tile.CanBeMatched=false;
					targetPiece.Tile.cantBeTarget=true;
					targetPiece.Tile.canBeShuffled=false;
					targetPiece.Tile.isDestructible=false;
					targetPiece.Tile.IsUserMoveable=false;
				}
			}
		}
	}


	/// <summary>
	/// Clones the TileSpawnerBehavior onto the piece one step along the gravity direction (Top
	/// row-1, Right col+1, Bottom row+1, Left col-1) and points the clone at that piece. If the
	/// step leaves the board or hits an empty cell, nothing is cloned; a Top spawner on row 0 is
	/// one example. The spawners-moved event is still raised in that case.
	/// </summary>
	void MoveSpawnerToItsNewBoardPiece(Match3BoardPiece pieceToRemove,bool checkInverted=false)
	{
		//this is not focused in working with inverted gravity
		if( !Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.boardData==null || pieceToRemove==null )
		{
			Debug.LogError("MoveSpawnersToTheirNewBoardPiece failed badly, bad logic will happen");
			return;
		}
		BoardData boardStatus = Singleton<Match3Manager>.Instance.boardData;

		TileSpawnerBehavior target;
		TileSpawnerBehavior toRemove = pieceToRemove.GetComponent<TileSpawnerBehavior>();

		// A piece without the spawner component is left as it is, and no event is raised.
		if( toRemove==null )  return;
		switch( pieceToRemove.gravityDirection )
		{
		case Match3BoardPiece.TileGravityDirection.Top:
			if( (pieceToRemove.BoardPosition.row-1) >= 0 )
			{
				if( boardStatus[pieceToRemove.BoardPosition.row-1,pieceToRemove.BoardPosition.col]!=null )
				{
					target = boardStatus[pieceToRemove.BoardPosition.row-1,pieceToRemove.BoardPosition.col].gameObject.CloneComponent<TileSpawnerBehavior>(toRemove);
					target.InitComponent();
					target.boardPiece = boardStatus[pieceToRemove.BoardPosition.row-1,pieceToRemove.BoardPosition.col] as Match3BoardPiece;
				}
			}
			break;
		case Match3BoardPiece.TileGravityDirection.Right:
			if( (pieceToRemove.BoardPosition.col+1) < boardStatus.numColumns )
			{
				if( boardStatus[pieceToRemove.BoardPosition.row,pieceToRemove.BoardPosition.col+1]!=null )
				{
					target = boardStatus[pieceToRemove.BoardPosition.row,pieceToRemove.BoardPosition.col+1].gameObject.CloneComponent<TileSpawnerBehavior>(toRemove);
					target.InitComponent();
					target.boardPiece = boardStatus[pieceToRemove.BoardPosition.row,pieceToRemove.BoardPosition.col+1] as Match3BoardPiece;
				}
			}
			break;
		case Match3BoardPiece.TileGravityDirection.Bottom:
			if( (pieceToRemove.BoardPosition.row+1) < boardStatus.numRows )
			{
				if( boardStatus[pieceToRemove.BoardPosition.row+1,pieceToRemove.BoardPosition.col]!=null )
				{
					target = boardStatus[pieceToRemove.BoardPosition.row+1,pieceToRemove.BoardPosition.col].gameObject.CloneComponent<TileSpawnerBehavior>(toRemove);
					target.InitComponent();
					target.boardPiece = boardStatus[pieceToRemove.BoardPosition.row+1,pieceToRemove.BoardPosition.col] as Match3BoardPiece;
				}
			}
			break;
		case Match3BoardPiece.TileGravityDirection.Left:
			if( (pieceToRemove.BoardPosition.col-1) >= 0  )
			{
				if( boardStatus[pieceToRemove.BoardPosition.row,pieceToRemove.BoardPosition.col-1]!=null )
				{
					target = boardStatus[pieceToRemove.BoardPosition.row,pieceToRemove.BoardPosition.col-1].gameObject.CloneComponent<TileSpawnerBehavior>(toRemove);
					target.InitComponent();
					target.boardPiece = boardStatus[pieceToRemove.BoardPosition.row,pieceToRemove.BoardPosition.col-1] as Match3BoardPiece;
				}
			}
			break;
		}
		Singleton<Match3Manager>.Instance.logic.LaunchOnTileSpawnersMoved();
	}
}

/// <summary>
/// Snapshot of a temporarily disabled piece: its turn budget, the number of moves passed, and its
/// tile flags as they were when it was disabled.
/// </summary>
public class ToReEnableBoardPiece
{
	public Match3BoardPiece piece;
	public int maxTurnsDisabled;
	int currentTurnsDisabled;
	public bool cachedAffectsGravity;
	public bool  cachedCanBeTileMatched;
	public bool  cachedCantBeTarget;
	public bool cachedCanBeShuffled;
	public bool cachedIsDestructible;
	public bool cachedIsUserMoveable;

	public ToReEnableBoardPiece (Match3BoardPiece _piece, int _maxTurnsDisabled )
	{
		piece= _piece;
		maxTurnsDisabled=_maxTurnsDisabled;
		currentTurnsDisabled=0;
		// If the piece has no tile at construction, the cached flags keep their default value of
		// false.
		if( piece.Tile!=null )
		{
			cachedAffectsGravity=piece.Tile.gravity.AffectsGravity;
			cachedCanBeTileMatched=piece.Tile.CanBeMatched;
			cachedCantBeTarget=piece.Tile.cantBeTarget;
			cachedCanBeShuffled=piece.Tile.canBeShuffled;
			cachedIsDestructible=piece.Tile.isDestructible;
			cachedIsUserMoveable=piece.Tile.IsUserMoveable;
		}
	}
	public void PassTurn()
	{
		currentTurnsDisabled++;
	}
	/// <summary>
	/// Becomes true once the counted moves reach maxTurnsDisabled, so a budget of 0 or less is due
	/// at once.
	/// </summary>
	public bool HasToReEnable()
	{
		if( currentTurnsDisabled >=maxTurnsDisabled )
		{
			return true;
		}
		return false;
	}
}
