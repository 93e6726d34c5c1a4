/*
 * Runs a power-up tutorial step as a coroutine chain. The chain opens an informative tutorial
 * popup and waits until the power-up counts as used. It then continues that popup, can show a
 * second popup and wait for it, restores locked tiles and hands the board back. While the tutorial
 * runs, board shuffling is blocked through a counter that LaunchTutorial raises and FinishTutorial
 * lowers. Backs out of the tutorial popup mark first the informative popup and then the end popup
 * as finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using DG.Tweening;

/// <summary>
/// To show a power up launches as step: show power up matching it and allow power up usage.
/// Finishes tutorial after using power up and let player the next moviment.
/// </summary>
public class TutorialPowerUp : AbstractTutorial
{
	#region Editable Vars
	// Gos
	public GameObject darknessPrefab;
	public GameObject helperHand;

	// Data
	public bool hasSecondTutorialPopUp;

	[Space(5)]
	[Header("Tutorial match configuration")]
	public List<TutorialTile> tutorialTiles;
	public bool highlightPowerUp = true;

	// Hand
	public float handAnimTime = 0.5f;

	// PopUps
	public string informativePopUpText = "TEXTO";
	public string secInformativePopUpText = string.Empty;
	public string endTutorialPopUpText = "TEXTO";
	#endregion

	// To be cleaned up
	private List<GameObject> darkness;
	private List<AbstractTile> allInvolvedTiles;
	/// <summary>
	/// LockBoard fills this with each tile it disables, together with that tile's earlier movable
	/// and matchable values. UnLockBoard looks tiles up here to restore them.
	/// </summary>
	private List<OriginalLockedTileValues> originalLockedTiles;
	private AbstractTile auxMatchTile;
	private Sequence handSequence;
	private bool informativePopUpIsFinished;
	private bool endTutorialPopUpIsFinished;
	private WindowId tutorialPopUpId;
	private bool isPowerUpUsed;
	/// <summary>
	/// Raised by TileDestroyed for each involved tile; a value of 2 marks the power-up as used.
	/// </summary>
	private int smallMatchDestroyedCount;
	private bool hasSpawnedTutorialMatch;
	private int tutorialColor;
	private int auxTileColor;


	/// <summary>
	/// Resets all state and subscribes to OnBoardPreparedToWork. That subscription is removed by
	/// its own handler, by LaunchTutorial when no tutorial match was spawned, and by OnDestroy.
	/// </summary>
	private void Awake()
	{
		darkness = new List<GameObject>();
		allInvolvedTiles = new List<AbstractTile>();
		originalLockedTiles = new List<OriginalLockedTileValues>();
		auxMatchTile = null;
		informativePopUpIsFinished = false;
		endTutorialPopUpIsFinished = false;
		tutorialPopUpId = WindowId.TutorialPopup;
		isPowerUpUsed = false;
		smallMatchDestroyedCount = 0;
		hasSpawnedTutorialMatch = false;

		BoardShuffleController.OnBoardPreparedToWork += HandleOnBoardPreparedToWork;
	}

	/// <summary>
	/// Removing a handler that was never added does nothing for a C# event, so every subscription
	/// is removed here unconditionally. The WindowManager is touched only while its singleton
	/// instance is valid.
	/// </summary>
	private void OnDestroy()
	{
		BoardShuffleController.OnBoardPreparedToWork -= HandleOnBoardPreparedToWork;
		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;

		if (Singleton<WindowManager>.IsInstanceValid)
		{
			Singleton<WindowManager>.Instance.OnBack -= HandleOnBack;
		}

		StopAllCoroutines();
	}

	#region AbstractTutorial methods
	public override void LaunchTutorial()
	{
		// With two or more tutorial tiles the tutorial listens for whole matches; with one or zero
		// it listens for single tile destructions. For example, Count 1 takes the
		// OnAnyTileDestroyed path.
		if (tutorialTiles.Count >= 2)
		{
			Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
		}
		else
		{
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
		}

		Singleton<WindowManager>.Instance.OnBack += HandleOnBack;
		if (!hasSpawnedTutorialMatch)
		{
			BoardShuffleController.OnBoardPreparedToWork -= HandleOnBoardPreparedToWork;
		}

		// Blocks board shuffling while the tutorial runs. FinishTutorial decrements the counter,
		// so each launch must reach FinishTutorial or shuffling stays blocked.
		Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock++;
		StartCoroutine(LogicChain());
	}

	/// <summary>
	/// Undoes LaunchTutorial. It calls the hint and input controllers with this as owner, releases
	/// the shuffle block, drops event subscriptions and destroys darkness objects. Then it reports
	/// one finished action for the active board's level position.
	/// </summary>
	protected override void FinishTutorial()
	{
		// Restore board to work properly
		Singleton<Match3Manager>.Instance.hintsController.ShowHint(this, true);
		Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock--;
		Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);

		Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;

		if (Singleton<WindowManager>.IsInstanceValid)
		{
			Singleton<WindowManager>.Instance.OnBack -= HandleOnBack;
		}

		foreach (GameObject dark in darkness)
		{
			Destroy(dark);
		}

		Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.FinishOneActionAfterStartGame(Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition);
	}

	/// <summary>
	/// Reports only that the first popup was dismissed, not that LogicChain has ended. The trigger
	/// controller may therefore launch the next queued tutorial while this one is still waiting.
	/// </summary>
	public override bool IsFinished()
	{
		return informativePopUpIsFinished;
	}
	#endregion

	#region Event Handling
	private void HandleOnBoardPreparedToWork()
	{
		// Prevents this event from executing again
		BoardShuffleController.OnBoardPreparedToWork -= HandleOnBoardPreparedToWork;
	}

	private void HandleOnDestroyMatch(List<AbstractTile> match)
	{
	}

	private void HandleOnNewMove(AbstractTile tileA, AbstractTile tileB)
	{
	}

	private void HandleOnDroidPowerUpUsed()
	{
		isPowerUpUsed = true;
	}

	private void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		// The tile is not counted at once. LockDestroyTurn is called with this as owner, the Basic
		// state and 0, and TileDestroyed runs from its callback.
		Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () =>
		{
			TileDestroyed(tile);
		});
	}

	private void HandleOnBack(WindowManager.BackResult result, WindowId lastWindowId, WindowId currentWindowId)
	{
		// Only backs from the tutorial popup count. The first one marks the informative popup
		// finished, and every later one marks the end popup finished.
		if (tutorialPopUpId == lastWindowId)
		{
			if (informativePopUpIsFinished == false)
			{
				informativePopUpIsFinished = true;
			}
			else
			{
				endTutorialPopUpIsFinished = true;
			}
		}
	}
	#endregion

	private void TileDestroyed(AbstractTile tile)
	{
		if (allInvolvedTiles.Contains(tile))
		{
			smallMatchDestroyedCount++;
		}

		// Two destroyed involved tiles make a small match. Count 1 leaves the flag unset, and
		// count 2 or more sets it.
		if (smallMatchDestroyedCount >= 2)
		{
			isPowerUpUsed = true;
		}
	}

	#region Tutorial Logic
	/// <summary>
	/// The popup is opened before the wait starts, and it is continued only if it is still the
	/// current popup. UnLockBoard runs before FinishTutorial gives input back.
	/// </summary>
	private IEnumerator LogicChain()
	{
		// Launch popup
		LaunchInformativePopUp();

		LaunchHelperHand();

		// Waits for power up to be used
		yield return StartCoroutine(WaitForPowerUpToBeUsed());
		StopHelperHand();

		// Close popup
		if (Singleton<WindowManager>.Instance.CurrentPopup != null && Singleton<WindowManager>.Instance.CurrentPopup.WindowId == WindowId.TutorialPopup)
		{
			(Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as ObnoNex.UI.Windows.TutorialPanelWindowLogic).Continue();
		}

		// Second tutorial pop up
		if (hasSecondTutorialPopUp == true)
		{
			// The board is restored only after the end popup has been backed out of.
			yield return StartCoroutine(LaunchCompletedTutorialPopUp());
		}

		// Restore board functionality
		UnLockBoard();

		FinishTutorial();
	}
	#endregion

	#region Popup triggers
	private void LaunchInformativePopUp()
	{
		// The parameters are positional: the main text, the secondary text, then the two flags.
		List<object> param = new List<object>();

		param.Add(informativePopUpText);
		param.Add(secInformativePopUpText);

		param.Add(true); // force last popup

		param.Add(true); // allow back button

		// Gets the window configuration from our configuration
		WindowViewConfiguration conf = new WindowViewConfiguration(param);

		Singleton<WindowManager>.Instance.NavigateTo(tutorialPopUpId, conf, NavigationActionPriority.ExecuteIfReady);
	}

	private IEnumerator LaunchCompletedTutorialPopUp()
	{
		// Yields one frame between continuing the first popup and navigating to the second.
		yield return null;

		// Gets the window configuration from our configuration
		WindowViewConfiguration conf = new WindowViewConfiguration(new List<object>() {
			endTutorialPopUpText
		});

		Singleton<WindowManager>.Instance.NavigateTo(tutorialPopUpId, conf, NavigationActionPriority.ExecuteIfReady);

		// Polls once per frame with no timeout. It ends only when HandleOnBack sees a second back
		// from the tutorial popup.
		while (true)
		{
			yield return null;
			if (endTutorialPopUpIsFinished)
				break;
		}
	}
	#endregion

	#region Tutorial Match
	private IEnumerator WaitForPowerUpToBeUsed()
	{
		// Polls once per frame until TileDestroyed sets isPowerUpUsed; there is no timeout.
		while (true)
		{
			yield return null;
			if (isPowerUpUsed == true)
				break;
		}
	}


	/// <summary>
	/// Turns off the collider and matching of every occupied cell's tile that is neither an
	/// involved tile nor auxMatchTile. Each tile's earlier movable and matchable values are saved
	/// first, so UnLockBoard can restore them.
	/// </summary>
	private void LockBoard()
	{
		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

		for (int r = 0; r < boardData.numRows; r++)
		{
			for (int c = 0; c < boardData.numColumns; c++)
			{
				if (boardData[r, c] != null && boardData[r, c].Tile != null &&
					!allInvolvedTiles.Contains(boardData[r, c].Tile) && boardData[r, c].Tile != auxMatchTile)
				{
					originalLockedTiles.Add(new OriginalLockedTileValues(boardData[r, c].Tile, boardData[r, c].Tile.IsUserMoveable, boardData[r, c].Tile.CanBeMatched));

					boardData[r, c].Tile.cachedCollider.enabled = false;
					boardData[r, c].Tile.CanBeMatched = false;
				}
			}
		}
	}

	private void UnLockBoard()
	{
		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

		for (int r = 0; r < boardData.numRows; r++)
		{
			for (int c = 0; c < boardData.numColumns; c++)
			{
				if (boardData[r, c] != null && boardData[r, c].Tile != null &&
					!allInvolvedTiles.Contains(boardData[r, c].Tile) && boardData[r, c].Tile != auxMatchTile)
				{
					// Only the tiles LockBoard locked are restored, to the values it saved.
					OriginalLockedTileValues saved = originalLockedTiles.Find(v => v.tile == boardData[r, c].Tile);
					// A tile missing from the saved list was not locked and keeps its current
					// state. For a locked tile the collider is simply turned back on, while
					// CanBeMatched takes its saved value.
					if (saved != null)
					{
						boardData[r, c].Tile.cachedCollider.enabled = true;
						boardData[r, c].Tile.CanBeMatched = saved.CanBeMatched;
					}
				}
			}
		}
	}

	private void LaunchHelperHand()
	{

	}

	private void StopHelperHand()
	{

	}
	#endregion
}
