/*
 * Swaps two tiles in stages. TryToMoveTile with a direction finds the neighbour piece, then either
 * raises the blank-piece event or hands the two tiles to the other TryToMoveTile. That overload
 * checks CanSwitch and starts the SwitchTiles coroutine. SwitchTiles gives each piece its new tile
 * at once, plays MoveTiles, and then keeps the swap or exchanges the tiles back and animates them
 * home. The switchesRunning counter, which backs IsSwitching, is raised when a switch starts and
 * lowered when it ends on either branch.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Swaps two neighbouring tiles. The swap stays when it makes a match or when one of the tiles is
/// used by it (a colour bomb, two triggers combined); it is then a move (OnUserPerformedNewMove,
/// Match3TurnDirector.OnNewMove). Otherwise the tiles switch back and no move is spent
/// (OnUserTilesSwitchBad, then OnUserTilesSwitchReturned once they are back).
/// </summary>
public class BoardAnimations : MonoBehaviour
{
	#region Events
	public static event Action<AbstractTile, AbstractTile> OnUserStartedTilesSwitch;
	public static event Action<AbstractTile, TileMoveDirection> OnUserStartedTileSwitchToBlankPiece;
	public static event Action<AbstractTile, AbstractTile> OnUserTilesSwitchBad;
	public static event Action<AbstractTile, AbstractTile> OnUserTilesSwitchReturned;
	public static event Action<AbstractTile, AbstractTile> OnUserPerformedNewMove;
	#endregion

	[Header("Switch animation")]
	[SerializeField]
	float originalTileSwitchAnimDuration = 0.2f;

	/// <summary>
	/// A negative value means no override is set, so the getter uses the serialized duration.
	/// </summary>
	float tileSwitchAnimDuration = -1f;
	/// <summary>
	/// A counter rather than a bool, so overlapping swaps keep IsSwitching true until the last one
	/// ends.
	/// </summary>
	int switchesRunning;

	#region Properties
	public float TileSwitchAnimDuration
	{
		get { return tileSwitchAnimDuration < 0f ? originalTileSwitchAnimDuration : tileSwitchAnimDuration; }
		set { tileSwitchAnimDuration = value; }
	}

	/// <summary>
	/// True while a swap (or its way back) is playing.
	/// </summary>
	public bool IsSwitching
	{
		get { return switchesRunning > 0; }
	}
	#endregion

	#region Public Methods
	public void SetOriginalAnimDuration()
	{
		tileSwitchAnimDuration = originalTileSwitchAnimDuration;
	}

	/// <summary>
	/// Swaps the tile with the tile next to it in the direction. False when there is no tile there
	/// or one of the two cannot be moved now.
	/// </summary>
	public bool TryToMoveTile(AbstractTile tile, TileMoveDirection direction)
	{
		if (tile == null)
		{
			return false;
		}
		Match3BoardPiece piece = tile.BoardPiece as Match3BoardPiece;
		if (piece == null)
		{
			return false;
		}

		Match3BoardPiece neighbourPiece = null;
		switch (direction)
		{
			case TileMoveDirection.Top:
				neighbourPiece = piece.Top;
				break;
			case TileMoveDirection.Right:
				neighbourPiece = piece.Right;
				break;
			case TileMoveDirection.Bottom:
				neighbourPiece = piece.Bottom;
				break;
			case TileMoveDirection.Left:
				neighbourPiece = piece.Left;
				break;
		}

		// Moving into an empty cell that can receive a tile is not a swap here: listeners of the
		// event handle it, and false is returned.
		if (neighbourPiece != null && neighbourPiece.Tile == null && neighbourPiece.CanReceiveTile() && MatchesController.IsMoveable(tile))
		{
			if (OnUserStartedTileSwitchToBlankPiece != null)
			{
				OnUserStartedTileSwitchToBlankPiece(tile, direction);
			}
			return false;
		}

		// With no neighbour piece, null is passed on and CanSwitch rejects it.
		return TryToMoveTile(tile, neighbourPiece != null ? neighbourPiece.Tile : null);
	}

	/// <summary>
	/// Swaps the two tiles, which must be side by side in a row or a column.
	/// </summary>
	public bool TryToMoveTile(AbstractTile tile, AbstractTile neighbour)
	{
		if (!CanSwitch(tile, neighbour))
		{
			return false;
		}
		StartCoroutine(SwitchTiles(tile, neighbour));
		return true;
	}
	#endregion

	#region Private Methods
	bool CanSwitch(AbstractTile tile, AbstractTile neighbour)
	{
		if (tile == null || neighbour == null || tile == neighbour)
		{
			return false;
		}
		if (!MatchesController.IsMoveable(tile) || !MatchesController.IsMoveable(neighbour))
		{
			return false;
		}
		// Guards direct calls with two tiles that are not side by side.
		if (!tile.BoardPiece.BoardPosition.IsOrthogonalNeighbour(neighbour.BoardPiece.BoardPosition))
		{
			return false;
		}
		Match3Logic logic = Match3Manager.IsInstanceValid ? Match3Manager.Instance.logic : null;
		// Without a valid manager or logic, the swap is allowed.
		return logic == null || logic.CanPlayerMove;
	}

	IEnumerator SwitchTiles(AbstractTile tile, AbstractTile neighbour)
	{
		// Raised before the first yield, so IsSwitching is true from the first frame; both
		// branches lower it before TryCheckStableBoard.
		switchesRunning++;

		tile.wasTappedFirst = true;
		neighbour.wasTappedFirst = false;
		// Reset to true here. If code reacting to the swap clears it, the isUsed check further
		// down treats the swap as used.
		tile.canSwitchBackOnMatchFail = true;
		neighbour.canSwitchBackOnMatchFail = true;

		if (OnUserStartedTilesSwitch != null)
		{
			OnUserStartedTilesSwitch(tile, neighbour);
		}

		tile.RaiseEventTileSwitchAnimBegan(neighbour);
		neighbour.RaiseEventTileSwitchAnimBegan(tile);
		tile.isTileSwitching = true;
		neighbour.isTileSwitching = true;

		AbstractBoardPiece pieceA = tile.BoardPiece;
		AbstractBoardPiece pieceB = neighbour.BoardPiece;
		// Pieces change ownership before the animation, so the match search sees the tiles in
		// their new cells; MoveTiles only catches up visually.
		Exchange(tile, neighbour, pieceA, pieceB);
		yield return StartCoroutine(MoveTiles(tile, neighbour, pieceB, pieceA));

		tile.RaiseEventTileSwitchAnimEnded(neighbour);
		neighbour.RaiseEventTileSwitchAnimEnded(tile);
		tile.isTileSwitching = false;
		neighbour.isTileSwitching = false;

		Match3Logic logic = Match3Manager.IsInstanceValid ? Match3Manager.Instance.logic : null;
		bool madeMatch = false;
		// FindMatches(true) skips switching tiles, which is why isTileSwitching was cleared just
		// above.
		if (logic != null && logic.matchesFinder.FindMatches(true))
		{
			// Only matches holding one of the swapped tiles count; a match elsewhere on the board
			// does not keep the swap.
			madeMatch = logic.matchesFinder.lastFoundMatches.Contains(tile) || logic.matchesFinder.lastFoundMatches.Contains(neighbour);
		}

		// Keeps swaps that resolved without a line match, such as tiles already destroying or
		// matched after the animation.
		bool isUsed = tile.isDestroying || neighbour.isDestroying || tile.IsMatched || neighbour.IsMatched
			|| !tile.canSwitchBackOnMatchFail || !neighbour.canSwitchBackOnMatchFail;

		if (madeMatch || isUsed)
		{
			if (logic != null)
			{
				logic.RegisterPlayerMove(tile, neighbour);
			}
			if (OnUserPerformedNewMove != null)
			{
				OnUserPerformedNewMove(tile, neighbour);
			}
			Match3TurnDirector.RaiseOnNewMove(tile, neighbour);
		}
		else
		{
			if (OnUserTilesSwitchBad != null)
			{
				OnUserTilesSwitchBad(tile, neighbour);
			}

			// Set again so the tiles are neither moveable nor matchable while going back.
			tile.isTileSwitching = true;
			neighbour.isTileSwitching = true;
			Exchange(tile, neighbour, pieceB, pieceA);
			yield return StartCoroutine(MoveTiles(tile, neighbour, pieceA, pieceB));
			tile.isTileSwitching = false;
			neighbour.isTileSwitching = false;
			tile.wasTappedFirst = false;

			if (OnUserTilesSwitchReturned != null)
			{
				OnUserTilesSwitchReturned(tile, neighbour);
			}
		}

		switchesRunning--;
		if (logic != null)
		{
			logic.TryCheckStableBoard();
		}
	}

	/// <summary>
	/// The tile goes to pieceB and the neighbour to pieceA.
	/// </summary>
	static void Exchange(AbstractTile tile, AbstractTile neighbour, AbstractBoardPiece pieceA, AbstractBoardPiece pieceB)
	{
		pieceA.Tile = neighbour;
		pieceB.Tile = tile;
	}

	IEnumerator MoveTiles(AbstractTile tile, AbstractTile neighbour, AbstractBoardPiece tileTarget, AbstractBoardPiece neighbourTarget)
	{
		Vector3 tileOrigin = tile.transform.localPosition;
		Vector3 neighbourOrigin = neighbour.transform.localPosition;
		Vector3 tileDestination = tileTarget.transform.localPosition;
		Vector3 neighbourDestination = neighbourTarget.transform.localPosition;
		tileDestination.z = tileOrigin.z;
		neighbourDestination.z = neighbourOrigin.z;

		float duration = TileSwitchAnimDuration;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			// For example, with a duration of 0.2 and 0.05 elapsed, t is 0.25. With a duration of
			// zero or less the loop is skipped and the tiles snap to place.
			float t = Mathf.Clamp01(elapsed / duration);
			// Either tile may be destroyed while the animation runs, so each is checked every
			// frame.
			if (tile != null)
			{
				tile.transform.localPosition = Vector3.Lerp(tileOrigin, tileDestination, t);
			}
			if (neighbour != null)
			{
				neighbour.transform.localPosition = Vector3.Lerp(neighbourOrigin, neighbourDestination, t);
			}
			yield return null;
			// Time is added after the yield, so the first frame draws t = 0.
			elapsed += Time.deltaTime;
		}
		// The loop stops before t reaches 1, so the tiles are put exactly on their targets.
		if (tile != null)
		{
			tile.transform.localPosition = tileDestination;
		}
		if (neighbour != null)
		{
			neighbour.transform.localPosition = neighbourDestination;
		}
	}
	#endregion
}
