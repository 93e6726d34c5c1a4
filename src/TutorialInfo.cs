/*
 * Runs a popup-based tutorial on the match-3 board. LaunchTutorial subscribes to WindowManager
 * back and animation-end events, blocks board shuffling, enables input when manageInputEnable is
 * set, and starts LogicChain. LogicChain may lock the tiles, shows the informative popup and
 * continues it after autoCloseTime seconds if it is still open. It may then show an end popup and
 * wait for its back before calling FinishTutorial. FinishTutorial reverses the shuffle block and
 * input, shows a hint and reports the post-start action done. IsFinished turns true once a
 * tutorial popup's exit animation ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ElmeNex.Core.Utils;
using ObnoNex;
using ObnoNex.Game.Match3Engine.GameFlow;

public class TutorialInfo : AbstractTutorial
{
	public string informativePopUpText = "TEXT";
	public string secInformativePopUpText = string.Empty;
	public string endTutorialPopUpText = "TEXT";
	public GameObject darknessPrefab;
	public bool manageInputEnable= true;
	public bool hasSecondTutorialPopUp;
	public float autoCloseTime = 10f;
	public bool lockBoardOnEntry;
	public bool unlockBoardOnExit;

	private List<GameObject> darkness;
	private bool informativePopUpIsFinished;
	private bool endTutorialPopUpIsFinished;
	private WindowId tutorialPopUpId;
	private bool tutorialFinished;
	/// <summary>
	/// Holds the flags that LockBoard saves for each tile, so that UnLockBoard can restore them.
	/// </summary>
	private List<OriginalLockedTileValues> originalLockedTiles;

	void Awake()
	{
		darkness = new List<GameObject>();
		darkness = new List<GameObject>();
		informativePopUpIsFinished = false;
		endTutorialPopUpIsFinished = false;
		tutorialPopUpId = WindowId.TutorialPopup;
		originalLockedTiles = new List<OriginalLockedTileValues>();
	}

	void OnDestroy()
	{
		StopAllCoroutines();
		if(Singleton<WindowManager>.IsInstanceValid)
		{
			Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
		}
	}

	public override void LaunchTutorial ()
	{
		Singleton<WindowManager>.Instance.OnBack += HandleOnBack;
		Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;

		// Paired with the decrement in FinishTutorial; the two must stay balanced.
		Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock++;

		if(manageInputEnable)
          {
               // Paired with DisableInput(this) in FinishTutorial under the same flag.
               Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
          }
          
          StartCoroutine(LogicChain());
	}

	protected override void FinishTutorial()
	{
		Singleton<Match3Manager>.Instance.hintsController.ShowHint(this, true);

		Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock--;

		if(manageInputEnable)
          {
               Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
          }

		if(Singleton<WindowManager>.IsInstanceValid)
		{
			Singleton<WindowManager>.Instance.OnBack -= HandleOnBack;
		}

		foreach (GameObject obj in darkness)
		{
			GameObject.Destroy(obj);
		}
		
		if(launchOnStart)
		{
			// Reports the action that LoadTutorial queued as done; that action is queued only when
			// launchOnStart is set, hence the same check.
			Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.FinishOneActionAfterStartGame(Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition);
		}

	}
	public override bool IsFinished()
	{
		return tutorialFinished;
	}

	private void HandleOnBack(WindowManager.BackResult result, WindowId lastWindowId, WindowId currentWindowId)
	{
		// Backs from the tutorial popup are counted in order: the first marks the informative
		// popup done, and any later one marks the end popup done.
		if(tutorialPopUpId == lastWindowId)
		{
			if(!informativePopUpIsFinished)
			{
				informativePopUpIsFinished = true;
			}
			else
			{
				endTutorialPopUpIsFinished = true;
			}
		}
	}

	void HandleWindowAnimationEnd (Window window, GUIAnimationContext animation)
	{
		// Exits of both the informative and the end popup match here, so the first exit already
		// sets tutorialFinished and may unlock the board.
		if (window.WindowId == tutorialPopUpId && animation == GUIAnimationContext.Exit)
		{
			if(unlockBoardOnExit)
			{
				UnLockBoard();
			}

			tutorialFinished = true;
		}
	}

	private IEnumerator LogicChain()
	{
		if(lockBoardOnEntry)
		{
			LockBoard();
		}

		LaunchInformativePopUp();

		// A value of zero or less skips the timer, so the chain moves straight to the second popup
		// or to finishing without waiting for the first popup to close.
		if(autoCloseTime > 0)
		{
			yield return new WaitForSeconds(autoCloseTime);

			// Continue is called only if a tutorial popup is still the current popup, since it may
			// have been closed by then.
			if(Singleton<WindowManager>.Instance.CurrentPopup != null && Singleton<WindowManager>.Instance.CurrentPopup.WindowId == WindowId.TutorialPopup)
			{
				(Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as ObnoNex.UI.Windows.TutorialPanelWindowLogic).Continue();
			}
		}

		if(hasSecondTutorialPopUp)
		{
			// Finishing waits until the end popup has been backed out.
			yield return StartCoroutine(LaunchCompletedTutorialPopUp());
		}

		FinishTutorial();
	}

	private void LaunchInformativePopUp()
	{
		WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(new List<object>
		{
			informativePopUpText,
			secInformativePopUpText
		});

		Singleton<WindowManager>.Instance.NavigateTo(tutorialPopUpId, windowViewConfiguration, NavigationActionPriority.ExecuteIfReady);
	}

	private IEnumerator LaunchCompletedTutorialPopUp()
	{
		yield return null;

		WindowViewConfiguration conf = new WindowViewConfiguration(new List<object>() { endTutorialPopUpText });

		Singleton<WindowManager>.Instance.NavigateTo(tutorialPopUpId, conf, NavigationActionPriority.ExecuteIfReady);

		// Polls once per frame until HandleOnBack has recorded a second back from the tutorial
		// popup.
		while (true)
		{
			yield return null;
			if (endTutorialPopUpIsFinished)
			{
				break;
			}
		}
	}

	private void LockBoard()
	{
		BoardData board = Singleton<Match3Manager>.Instance.boardData;

		// Row-major scan; null cells and cells without a tile are skipped.
		for(int rowIndex = 0; rowIndex < board.numRows; rowIndex++)
		{
			for(int columnIndex = 0; columnIndex < board.numColumns; columnIndex++)
			{
				
				if (board[rowIndex, columnIndex] != null)
				{
					if(board[rowIndex, columnIndex].Tile != null)
					{
						// The original moveable and matchable flags are saved before they are
						// cleared; the collider state is not saved, and UnLockBoard sets it to
						// enabled.
						originalLockedTiles.Add(new OriginalLockedTileValues(board[rowIndex, columnIndex].Tile, board[rowIndex, columnIndex].Tile.IsUserMoveable, board[rowIndex, columnIndex].Tile.CanBeMatched));
						board[rowIndex, columnIndex].Tile.cachedCollider.enabled = false;
						board[rowIndex, columnIndex].Tile.IsUserMoveable = false;
						board[rowIndex, columnIndex].Tile.CanBeMatched = false;
					}
				}
			}
		}

	}

	private void UnLockBoard()
	{
		AbstractTile tileCache = null;

		foreach(OriginalLockedTileValues ot in originalLockedTiles)
		{
			// Entries whose tile no longer exists are skipped.
			if(ot.tile == null)
			{ continue; }

			tileCache = ot.tile;
			
			tileCache.cachedCollider.enabled = true;
			tileCache.IsUserMoveable = ot.isTileUserMoveable;
			tileCache.CanBeMatched = ot.CanBeMatched;
		}
	}
}
