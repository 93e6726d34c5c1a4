using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a move on the board. When the stable board has no possible match (and nothing blocks the
/// shuffle: ShuffleBlock), OnBoardShuffleRequired is raised, the actions added with
/// AddActionBeforeReshuffle run (an action answering false holds the shuffle until
/// FinishOneActionBeforeReshuffle), then the tiles that can be shuffled swap places until the board
/// has no match and at least one move; they move to their new pieces. OnBoardShuffleFailed is
/// raised when no such order is found. OnBoardPreparedToWork is raised once the board of the game
/// has a move.
/// </summary>
public class BoardShuffleController : MonoBehaviour
{
	public static event Action OnBoardPreparedToWork;
	public static event Action OnBoardShuffleRequired;
	public static event Action OnBoardShuffleFailed;

	[Header("Shuffle")]
	public int maxShuffleAttempts = 100;

	[NonSerialized] public int ShuffleBlock;

	readonly List<Func<bool>> actionsBeforeReshuffle = new List<Func<bool>>();
	int pendingActionsBeforeReshuffle;
	bool isBoardReshuffling;
	bool isBoardPostShuffleStabilizing;
	bool isBoardPrepared;

	public bool IsBoardReshuffling
	{
		get { return isBoardReshuffling; }
	}

	public bool IsBoardPostShuffleStabilizing
	{
		get { return isBoardPostShuffleStabilizing; }
	}

	void Awake()
	{
		Match3Logic.OnStableBoard += HandleOnStableBoard;
		Match3Logic.OnEndBoard += HandleOnEndBoard;
	}

	void OnDestroy()
	{
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
	}

	public void AddActionBeforeReshuffle(Func<bool> action)
	{
		actionsBeforeReshuffle.Add(action);
	}

	public void FinishOneActionBeforeReshuffle()
	{
		pendingActionsBeforeReshuffle--;
	}

	/// <summary>
	/// Called on a stable board while playing: shuffles when the player has no move left.
	/// </summary>
	public void CheckPossibleMatches()
	{
		if (isBoardReshuffling || ShuffleBlock > 0 || !Match3Manager.IsInstanceValid || Match3Manager.Instance.matchesController == null)
		{
			return;
		}

		if (Match3Manager.Instance.matchesController.HasPossibleMatches())
		{
			if (!isBoardPrepared)
			{
				isBoardPrepared = true;
				if (OnBoardPreparedToWork != null)
				{
					OnBoardPreparedToWork();
				}
			}
			return;
		}

		StartCoroutine(Reshuffle());
	}

	IEnumerator Reshuffle()
	{
		isBoardReshuffling = true;
		if (OnBoardShuffleRequired != null)
		{
			OnBoardShuffleRequired();
		}

		pendingActionsBeforeReshuffle = 0;
		foreach (Func<bool> action in actionsBeforeReshuffle.ToArray())
		{
			if (!action())
			{
				pendingActionsBeforeReshuffle++;
			}
		}
		while (pendingActionsBeforeReshuffle > 0)
		{
			yield return null;
		}

		bool shuffled = ShuffleTiles();
		isBoardReshuffling = false;

		if (!shuffled)
		{
			if (OnBoardShuffleFailed != null)
			{
				OnBoardShuffleFailed();
			}
			yield break;
		}

		isBoardPostShuffleStabilizing = true;
		Match3Logic logic = Match3Manager.Instance.logic;
		logic.TryCheckStableBoard();
		logic.IsBoardStable = false;
		yield return null;
		while (!logic.IsBoardStable)
		{
			yield return null;
		}
		isBoardPostShuffleStabilizing = false;
	}

	/// <summary>
	/// Gives the shufflable tiles new pieces among theirs, in an order without matches that leaves a
	/// move; false when none of maxShuffleAttempts orders does.
	/// </summary>
	public bool ShuffleTiles()
	{
		BoardData board = Match3Manager.Instance.boardData;
		List<AbstractBoardPiece> pieces = new List<AbstractBoardPiece>();
		List<AbstractTile> tiles = new List<AbstractTile>();

		board.ApplyActionToAll(piece =>
		{
			AbstractTile tile = piece.Tile;
			if (tile != null && tile.canBeShuffled && tile.IsUserMoveable && !tile.isDestroying && !tile.IsMoving
				&& !(piece is Match3BoardPiece && ((Match3BoardPiece)piece).IsBlocked))
			{
				pieces.Add(piece);
				tiles.Add(tile);
			}
		});
		if (tiles.Count < 2)
		{
			return false;
		}

		List<AbstractTile> original = new List<AbstractTile>(tiles);
		for (int attempt = 0; attempt < maxShuffleAttempts; attempt++)
		{
			for (int i = tiles.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				AbstractTile swap = tiles[i];
				tiles[i] = tiles[j];
				tiles[j] = swap;
			}
			for (int i = 0; i < pieces.Count; i++)
			{
				pieces[i].Tile = tiles[i];
			}

			if (!Match3Manager.Instance.logic.matchesFinder.FindMatches(false) && Match3Manager.Instance.matchesController.HasPossibleMatches())
			{
				return true;
			}
		}

		for (int i = 0; i < pieces.Count; i++)
		{
			pieces[i].Tile = original[i];
		}
		return false;
	}

	void HandleOnStableBoard()
	{
		if (isBoardPostShuffleStabilizing && !isBoardReshuffling)
		{
			isBoardPostShuffleStabilizing = false;
		}
	}

	void HandleOnEndBoard()
	{
		isBoardPrepared = false;
	}
}
