/*
 * Counts walls delayed by pipe matches in a match-3 level. Each pipe match adds the number of
 * matched tiles to wallsDelayed and grants as many extra moves. A match also sets the trash
 * compactor's skipAction when the remaining moves equal one of its action turns. Each later
 * OnMoveSetted from the LoseMoves condition counts one wall down. When the count reaches zero, the
 * counter and its lock image hide and the turns panel unlocks. The static instanced flag is true
 * between Awake and OnDestroy.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.UI;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(GenericCounter))]
public class PipeCounterController : SpecialTileCounterController
{
	protected TrashCompactorBoardController trashCompactorBoardController;
	protected GenericCounter genericCounter;
	private Vector3 originalLocalScale;
	private int wallsDelayed;

	private bool ignoreNextUpdateOnMove;

	public static bool instanced = false;

	public int WallsDelayed
	{
		get
		{
			return wallsDelayed;
		}
	}

	protected void Awake ()
	{
		instanced = true;
		
		genericCounter = GetComponent<GenericCounter>();
		trashCompactorBoardController = FindObjectOfType<TrashCompactorBoardController>();
		wallsDelayed = 0;
		originalLocalScale = genericCounter.uiText.transform.localScale;
		UpdateCounter(0);
		
		GameUiController.OnUiTurnsNeedRefresh += HandleOnUiTurnsNeedRefresh;
		PipeEffect.OnPipesMatch += HandleOnPipesMatch;

		if (Singleton<Match3Manager>.Instance.LoseCondition)
			(Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).OnMoveSetted += HandleOnMoveSetted;
	}

	private void OnDestroy ()
	{
		GameUiController.OnUiTurnsNeedRefresh -= HandleOnUiTurnsNeedRefresh;
		PipeEffect.OnPipesMatch -= HandleOnPipesMatch;

		if (Singleton<Match3Manager>.IsInstanceValid &&
		    Singleton<Match3Manager>.Instance.LoseCondition != null)
			(Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).OnMoveSetted -= HandleOnMoveSetted;

		instanced = false;
	}

	private void HandleOnMoveSetted ()
	{
		UpdateOnMove();
	}

	private void HandleOnUiTurnsNeedRefresh (int count)
	{
		Singleton<SWGame>.Instance.UI.turnsPanelIsLocked = true;

		UpdateCounter(count);
	}

	private void HandleOnPipesMatch(AbstractTile[] obj)
	{
		foreach (var turn in trashCompactorBoardController.doActionOnTurns)
		{
			if ((Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves == turn)
			{
				trashCompactorBoardController.skipAction = true;
			}
		}
		
		// Example: matching 3 pipe tiles adds 3 delayed walls and 3 extra moves.
		wallsDelayed += obj.Length;

		// The flag is set before RemainingMoves grows, so the next OnMoveSetted is skipped instead
		// of counting a wall down.
		ignoreNextUpdateOnMove = true;
		(Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves += obj.Length;
	}

	public void UpdateCounter (int count)
	{
		if (count < 0)
		{
			count = 0;
		}

		// The count only decides visibility and whether to bounce; the text always shows
		// wallsDelayed. Negative counts act as 0 and hide the counter.
		gameObject.SetActive(count > 0);
		genericCounter.lockedImage.SetActive(count > 0);

		if (count != wallsDelayed)
		{
			BounceUpCountText();
		}

		genericCounter.uiText.text = "x" + wallsDelayed;
	}

	private void UpdateOnMove()
	{
		if (wallsDelayed <= 0)
		{
			return;
		}
		
		if (ignoreNextUpdateOnMove)
		{
			ignoreNextUpdateOnMove = false;
			return;
		}

		// Example: with 2 walls delayed, the next two counted moves show x1 and then x0, and the
		// second one hides the counter.
		wallsDelayed--;
		genericCounter.uiText.text = "x" + wallsDelayed;
		BounceUpCountText();

		if (wallsDelayed == 0)
		{
			gameObject.SetActive(false);
			genericCounter.lockedImage.SetActive(false);
			
			Singleton<SWGame>.Instance.UI.turnsPanelIsLocked = false;
		}
	}

	private void BounceUpCountText()
	{
		// Scales the text to 1.5 times over 0.2 s, then back over 0.2 s to the scale stored in
		// Awake, so repeated bounces never compound.
		genericCounter.uiText.transform.DOScale(originalLocalScale * 1.5f, 0.2f).SetEase(Ease.OutSine).OnComplete(
			()=> genericCounter.uiText.transform.DOScale(originalLocalScale, 0.2f).SetEase(Ease.InSine));
	}
}
