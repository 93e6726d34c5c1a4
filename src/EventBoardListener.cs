/*
 * Bridges static game events from the match-3 logic, score, goal, tile, battle and shuffle classes
 * to UnityEvents configured in the inspector. Awake starts InitComponent, which waits until the
 * game and board are ready. It then subscribes a forwarding handler only for events that have
 * persistent listeners. Each handler invokes its UnityEvent with the same arguments, and the two
 * extra-move sources share one UnityEvent told apart by turn state. OnDestroy, and optionally
 * winning, remove every handler from the static events.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using ObnoNex.Game.Match3Engine.LevelControllers;

public class EventBoardListener : MonoBehaviour
{
	/// <summary>
	/// Set once in InitComponent; true only when the matching UnityEvent has listeners assigned in
	/// the inspector.
	/// </summary>
	bool checkOnLevelLoaded = false;
	bool checkOnWinGame = false;
	bool checkOnStableBoard = false;
	bool checkOnEndBoard = false;
	bool checkOnHideBoard = false;
	bool checkOnShowBoard = false;
	bool checkOnScoreUpdated = false;
	bool checkOnGoalCompleted = false;
	bool checkOnSpecificTileReachedUI = false;
	bool checkOnHasBlockerRegenerated = false;
	bool checkOnAnyTileDestroyed = false;
	bool checkOnTurnChanged = false;
	bool checkOnBoardShuffleRequired = false;
	bool checkOnGotExtraMove = false;
	/// <summary>
	/// When true, winning unsubscribes every handler after OnWinGame has been invoked, so no later
	/// event reaches this listener.
	/// </summary>
	public bool desubscribeAllOnWin = false;

	/// <summary>
	/// Events raised by this component; their persistent listener counts decide which static
	/// sources get subscribed.
	/// </summary>
	public UnityEvent OnLevelLoaded;
	public UnityEvent OnWinGame;
	public UnityEvent OnStableBoard;
	public UnityEvent OnEndBoard;
	public OnHideBoardEvent OnHideBoard;
	public OnShowBoardEvent OnShowBoard;
	public UnityEvent OnScoreUpdated;
	public OnGoalCompletedEvent OnGoalCompleted;
	public OnAnyTileDestroyedEvent OnAnyTileDestroyed;
	public SendSpecificTileToUIEvent OnSpecificTileReachedUI;
	public OnHasBlockerRegeneratedEvent OnHasBlockerRegenerated;
	public OnTurnChangedEvent OnTurnChanged;
	public UnityEvent OnBoardShuffleRequired;
	public OnGotExtraMoveEvent OnGotExtraMove;

	public void AchoTioTest(){
		Debug.Log("ACHOOOO TIOOOOOOOO");
	}

	/// <summary>
	/// Serializable subclasses let the inspector show and store listeners for these generic
	/// UnityEvent types.
	/// </summary>
	[System.Serializable]
	public class OnHideBoardEvent : UnityEvent<float, float>
	{
	}

	[System.Serializable]
	public class OnShowBoardEvent : UnityEvent<float, float>
	{
	}

	[System.Serializable]
	public class SendSpecificTileToUIEvent : UnityEvent<SendSpecificTileToUI , AbstractTile>
	{
	}

	[System.Serializable]
	public class OnGoalCompletedEvent : UnityEvent<GoalFrame>
	{
	}
	
	[System.Serializable]
	public class OnHasBlockerRegeneratedEvent : UnityEvent<BlockerTile>
	{
	}

	[System.Serializable]
	public class OnAnyTileDestroyedEvent : UnityEvent<AbstractTile>
	{
	}

	[System.Serializable]
	public class OnTurnChangedEvent : UnityEvent<BattleController.TurnStates>
	{
	}

	[System.Serializable]
	public class OnGotExtraMoveEvent : UnityEvent<BattleController.TurnStates>
	{
	}

	void Awake()
	{
		StartCoroutine( InitComponent() );
	}

	public IEnumerator InitComponent() {

		// Polls once per frame until the scene reports the game loaded and the manager has both a
		// board and win conditions; no subscription happens before all three hold.
		while(!ObnoNex.AppManager.DordaTo.Instance.sceneManager.IsGameLoaded || Match3Manager.Instance.ActiveBoard == null || Match3Manager.Instance.WinConditions == null) {
			yield return null;
		}

		// GetPersistentEventCount counts only listeners assigned in the inspector, so a UnityEvent
		// filled only through AddListener at runtime gets no forwarding.
		checkOnLevelLoaded = OnLevelLoaded.GetPersistentEventCount() > 0;
		checkOnWinGame = OnWinGame.GetPersistentEventCount() > 0;
		checkOnStableBoard = OnStableBoard.GetPersistentEventCount() > 0;
		checkOnEndBoard = OnEndBoard.GetPersistentEventCount() > 0;
		checkOnHideBoard = OnHideBoard.GetPersistentEventCount() > 0;
		checkOnShowBoard = OnShowBoard.GetPersistentEventCount() > 0;
		checkOnScoreUpdated = OnScoreUpdated.GetPersistentEventCount() > 0;
		checkOnGoalCompleted = OnGoalCompleted.GetPersistentEventCount() > 0;
		checkOnSpecificTileReachedUI = OnSpecificTileReachedUI.GetPersistentEventCount() > 0;
		checkOnHasBlockerRegenerated = OnHasBlockerRegenerated.GetPersistentEventCount() > 0;
		checkOnAnyTileDestroyed = OnAnyTileDestroyed.GetPersistentEventCount() > 0;
		checkOnTurnChanged = OnTurnChanged.GetPersistentEventCount() > 0;
		checkOnBoardShuffleRequired = OnBoardShuffleRequired.GetPersistentEventCount() > 0;
		checkOnGotExtraMove = OnGotExtraMove.GetPersistentEventCount() > 0;

		if(checkOnLevelLoaded) {
			// If the engine has already finished initializing, the level-loaded callback runs at
			// once instead of being attached to the static event.
			if(Match3Manager.IsInstanceValid && Match3Manager.Instance.logic!=null && Match3Manager.Instance.logic.isMatch3EngineInitialized){
				HandleOnLevelLoaded();
			} else {
				Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
			}
		}

		if(checkOnWinGame) {
			Match3Logic.OnWinGame += HandleOnWinGame;
		}

		if(checkOnStableBoard) {
			Match3Logic.OnStableBoard += HandleOnStableBoard;
		}

		if(checkOnHideBoard) {
			Match3Logic.OnHideBoard += HandleOnHideBoard;
		}

		if(checkOnShowBoard) {
			Match3Logic.OnShowBoard += HandleOnShowBoard;
		}

		if(checkOnEndBoard) {
			Match3Logic.OnEndBoard += HandleOnEndBoard;
		}

		if(checkOnScoreUpdated) {
			ScoreSystem.OnScoreUpdated += ScoreSystem_OnScoreUpdated;
		}

		if(checkOnSpecificTileReachedUI) {
			SendSpecificTileToUI.OnSpecificTileReachedUI += SendSpecificTileToUI_OnSpecificTileReachedUI;
		}

		if(checkOnHasBlockerRegenerated) {
			BlockerTile.OnHasBlockerRegenerated += HandleOnHasBlockerRegenerated;
		}

		if(checkOnGoalCompleted) {
			GoalFrame.OnGoalCompleted += GoalFrame_OnGoalCompleted;
		}

		if(checkOnAnyTileDestroyed) {
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
		}

		if(checkOnTurnChanged) {
			BattleController.OnTurnChanged += HandleOnTurnChanged;
		}

		if(checkOnBoardShuffleRequired) {
			BoardShuffleController.OnBoardShuffleRequired += HandleOnBoardShuffleRequired;
		}

		if(checkOnGotExtraMove) {
			// One flag covers both sources: player extra moves forward playerTurn and enemy extra
			// moves forward enemyTurn.
			BattleController.OnPlayerGotExtraMove += HandleOnPlayerGotExtraMove;
			BattleController.OnEnemyGotExtraMove += HandleOnEnemyGotExtraMove;
		}
	}

	/// <summary>
	/// Static events keep references to their handlers, so leaving them attached would call into
	/// this component after it is destroyed.
	/// </summary>
	void OnDestroy()
	{
		DesubscribeAll();
	}

	/// <summary>
	/// Removes every handler whether or not it was added; removing a delegate that is not attached
	/// to an event has no effect.
	/// </summary>
	void DesubscribeAll() {
		Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
		Match3Logic.OnWinGame -= HandleOnWinGame;
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
		Match3Logic.OnHideBoard -= HandleOnHideBoard;
		Match3Logic.OnShowBoard -= HandleOnShowBoard;
		BlockerTile.OnHasBlockerRegenerated -= HandleOnHasBlockerRegenerated;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		GoalFrame.OnGoalCompleted -= GoalFrame_OnGoalCompleted;
		ScoreSystem.OnScoreUpdated -= ScoreSystem_OnScoreUpdated;
		SendSpecificTileToUI.OnSpecificTileReachedUI -= SendSpecificTileToUI_OnSpecificTileReachedUI;
		BattleController.OnTurnChanged -= HandleOnTurnChanged;
		BoardShuffleController.OnBoardShuffleRequired -= HandleOnBoardShuffleRequired;
		BattleController.OnPlayerGotExtraMove -= HandleOnPlayerGotExtraMove;
		BattleController.OnEnemyGotExtraMove -= HandleOnEnemyGotExtraMove;
	}

	public void HandleOnLevelLoaded()
	{
		DebugLog("HandleOnLevelLoaded");
		OnLevelLoaded.Invoke();
	}

	public void HandleOnWinGame()
	{
		DebugLog("HandleOnWinGame");
		OnWinGame.Invoke();
		// Unsubscribing after Invoke lets this win notification reach its listeners first.
		if(desubscribeAllOnWin) {
			DesubscribeAll();
		}
	}

	public void HandleOnStableBoard()
	{
		DebugLog("HandleOnStableBoard");
		OnStableBoard.Invoke();
	}

	/// <summary>
	/// Delay and duration pass through unchanged to the inspector listeners.
	/// </summary>
	public void HandleOnHideBoard(float delayedTime, float durationTime)
	{
		DebugLog("HandleOnHideBoard");
		OnHideBoard.Invoke(delayedTime, durationTime);
	}

	public void HandleOnShowBoard(float delayedTime, float durationTime)
	{
		DebugLog("HandleOnShowBoard");
		OnShowBoard.Invoke(delayedTime, durationTime);
	}

	public void HandleOnEndBoard()
	{
		DebugLog("HandleOnEndBoard");
		OnEndBoard.Invoke();
	}

	public void ScoreSystem_OnScoreUpdated()
	{
		DebugLog("ScoreSystem_OnScoreUpdated");
		OnScoreUpdated.Invoke();
	}

	public void GoalFrame_OnGoalCompleted(GoalFrame goalframe)
	{
		DebugLog("GoalFrame_OnGoalCompleted");
		OnGoalCompleted.Invoke(goalframe);
	}

	public void HandleOnHasBlockerRegenerated(BlockerTile blocker)
	{
		DebugLog("HandleOnHasBlockerRegenerated");
		OnHasBlockerRegenerated.Invoke(blocker);
	}

	public void SendSpecificTileToUI_OnSpecificTileReachedUI(SendSpecificTileToUI arg1, AbstractTile arg2)
	{
		DebugLog("SendSpecificTileToUI_OnSpecificTileReachedUI");
		OnSpecificTileReachedUI.Invoke(arg1, arg2);
	}

	public void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		DebugLog("HandleOnAnyTileDestroyed");
		OnAnyTileDestroyed.Invoke(tile);
	}

	public void HandleOnTurnChanged(BattleController.TurnStates state)
	{
		DebugLog("HandleOnTurnChanged");
		OnTurnChanged.Invoke(state);
	}

	public void HandleOnBoardShuffleRequired()
	{
		DebugLog("OnBoardShuffleRequired");
		OnBoardShuffleRequired.Invoke();
	}

	/// <summary>
	/// Each extra-move source is mapped to a turn state here, so a single event reports both sides.
	/// </summary>
	protected void HandleOnPlayerGotExtraMove()
	{
		OnGotExtraMove.Invoke(BattleController.TurnStates.playerTurn);
	}

	protected void HandleOnEnemyGotExtraMove()
	{
		OnGotExtraMove.Invoke(BattleController.TurnStates.enemyTurn);
	}

	void DebugLog(string message)
	{
	}
}
