/*
 * Runs callbacks that other game code queues for set moments of a level, and makes the board's
 * flow or the player's input wait until the slow ones report back. Awake builds the FSM, finds or
 * adds a LevelDirector, and subscribes the handlers to the static events of Match3Logic and
 * Match3TurnDirector; each handler launches the actions of its moment. Actions are used up when
 * launched. Each one that returns false counts as pending, the flow is held with LockFlow, and the
 * matching FinishOneAction... call counts down and releases it at zero. Start actions are keyed by
 * board position and hold the input instead of the flow, and the first move of the level consumes
 * one life.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;
using ObnoNex.Game.Turns;

namespace ObnoNex.Game.Match3Engine.GameFlow
{
	/// <summary>
	/// The level's flow around the board (SWGame.Logic): it runs the actions queued for each moment
	/// of the level and holds the board's flow (Match3Logic.LockFlow) until they are finished. An
	/// action answers true when it is done at once; otherwise its owner calls the matching
	/// FinishOneAction... later. After the win, EndingGameState runs the actions before the free fall
	/// and saves the result.
	/// </summary>
	public class GameFlowLogic : MonoBehaviour
	{
		/// <summary>
		/// An action returns true when it finished during the call; false means it keeps running,
		/// and its owner must call the matching FinishOneAction... once, or the flow or input stays
		/// held.
		/// </summary>
		public delegate bool GameFlowAction();

		#region Fields
		[Header("Flow")]
		public bool showLogs;
		public EndingGameState endingGameState = new EndingGameState();
		public PlayingFlowState playingFlowState = new PlayingFlowState();
		public LevelDirector levelDirector;

		[System.NonSerialized] public FSM fsm;

		/// <summary>
		/// Actions waiting for each moment; a list is created on the first add and replaced by an
		/// empty one when the moment is launched.
		/// </summary>
		readonly Dictionary<ActionMoments, List<GameFlowAction>> actions = new Dictionary<ActionMoments, List<GameFlowAction>>();
		/// <summary>
		/// How many launched actions of a moment have not finished yet; the moment value itself is
		/// the owner passed to LockFlow and UnlockFlow.
		/// </summary>
		readonly Dictionary<ActionMoments, int> pendingActions = new Dictionary<ActionMoments, int>();
		/// <summary>
		/// Start actions keyed by the board's levelPosition, so each board of a multi-board level
		/// can have its own.
		/// </summary>
		readonly Dictionary<int, List<GameFlowAction>> actionsAfterStartGame = new Dictionary<int, List<GameFlowAction>>();
		readonly Dictionary<int, int> pendingActionsAfterStartGame = new Dictionary<int, int>();
		readonly Dictionary<int, int> pendingActionsAfterEndBoard = new Dictionary<int, int>();
		/// <summary>
		/// The UI is shown on boards whose levelPosition is at least this value; -1 shows it from
		/// the first board.
		/// </summary>
		int hideGameUiUntilBoard = -1;
		int hideObjectivePanelUntilBoard = -1;
		/// <summary>
		/// Set by the first move and never reset here, so a life is consumed at most once per
		/// instance.
		/// </summary>
		bool lifeConsumed;
		string musicKey;
		#endregion

		#region Properties
		public bool LifeConsumed
		{
			get { return lifeConsumed; }
		}

		public string MusicKey
		{
			get { return musicKey; }
			set { musicKey = value; }
		}
		#endregion

		#region Unity Methods
		void Awake()
		{
			fsm = FSM.CreateFSM(this);
			fsm.fsmName = "GameFlowLogic";
			fsm.AddFSMState(playingFlowState, endingGameState);
			fsm.ChangeState(playingFlowState);

			// An assigned LevelDirector is kept; otherwise one in the children is used, and as a
			// last resort one is added to this object.
			if (levelDirector == null)
			{
				levelDirector = GetComponentInChildren<LevelDirector>();
				if (levelDirector == null)
				{
					levelDirector = gameObject.AddComponent<LevelDirector>();
				}
			}

			// The events are static, so these subscriptions outlive this object unless OnDestroy
			// removes them.
			Match3Logic.OnShowBoard += HandleOnShowBoard;
			Match3Logic.OnStartGame += HandleOnStartGame;
			Match3Logic.OnLoseConditionReached += HandleOnLoseConditionReached;
			Match3Logic.OnWinGame += HandleOnWinGame;
			Match3Logic.OnFreeFall += HandleOnFreeFall;
			Match3Logic.OnEndBoard += HandleOnEndBoard;
			Match3TurnDirector.OnNewMove += HandleOnNewMove;
		}

		void OnDestroy()
		{
			Match3Logic.OnShowBoard -= HandleOnShowBoard;
			Match3Logic.OnStartGame -= HandleOnStartGame;
			Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;
			Match3Logic.OnWinGame -= HandleOnWinGame;
			Match3Logic.OnFreeFall -= HandleOnFreeFall;
			Match3Logic.OnEndBoard -= HandleOnEndBoard;
			Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		}
		#endregion

		#region Actions
		public void AddActionSpecified(ActionMoments moment, GameFlowAction action)
		{
			if (moment == ActionMoments.None || action == null)
			{
				return;
			}
			// Actions before the free fall are kept by the ending state rather than in actions,
			// and it runs them after the win.
			if (moment == ActionMoments.BeforeFreeFall)
			{
				endingGameState.AddActionBeforeFreeFall(action);
				return;
			}
			if (!actions.ContainsKey(moment))
			{
				actions[moment] = new List<GameFlowAction>();
			}
			actions[moment].Add(action);
		}

		public void AddActionBeforeObjectivePanel(GameFlowAction action)
		{
			AddActionSpecified(ActionMoments.BeforeObjectivePanel, action);
		}

		public void AddActionBeforeFreeFall(GameFlowAction action)
		{
			AddActionSpecified(ActionMoments.BeforeFreeFall, action);
		}

		public void AddActionLoseConditionReached(GameFlowAction action)
		{
			AddActionSpecified(ActionMoments.LoseConditionReached, action);
		}

		/// <summary>
		/// An action for the start of the board of that position.
		/// </summary>
		public void AddActionAfterStartGame(int levelPosition, GameFlowAction action)
		{
			if (!actionsAfterStartGame.ContainsKey(levelPosition))
			{
				actionsAfterStartGame[levelPosition] = new List<GameFlowAction>();
			}
			actionsAfterStartGame[levelPosition].Add(action);
		}

		public void FinishOneActionBeforeObjectivePanel()
		{
			FinishOneAction(ActionMoments.BeforeObjectivePanel);
		}

		/// <summary>
		/// One of the actions run when no move was left is over; win tells that it gave moves.
		/// </summary>
		public void FinishOneActionLoseConditionReached(bool win)
		{
			// win only changes the log text; the count goes down either way, and
			// LoseConditionReachedState checks the lose condition again itself once the flow is
			// free.
			ShowLog(win ? "LOSE CONDITION SOLVED" : "LOSE CONDITION CONFIRMED");
			FinishOneAction(ActionMoments.LoseConditionReached);
		}

		public void FinishOneActionAfterStartGame(int levelPosition)
		{
			int pending;
			// Calls for a position with nothing pending are ignored. With 2 pending, the first
			// call leaves 1 and the second leaves 0 and enables the input.
			if (pendingActionsAfterStartGame.TryGetValue(levelPosition, out pending) && pending > 0)
			{
				pendingActionsAfterStartGame[levelPosition] = pending - 1;
				if (pending - 1 == 0)
				{
					UnlockInput();
				}
			}
		}

		public void FinishOneActionAfterEndBoard(int boardIndex)
		{
			int pending;
			if (pendingActionsAfterEndBoard.TryGetValue(boardIndex, out pending) && pending > 0)
			{
				pendingActionsAfterEndBoard[boardIndex] = pending - 1;
				if (pending - 1 == 0)
				{
					// The end-board lock was taken with this object as owner, not with a moment.
					Singleton<Match3Manager>.Instance.logic.UnlockFlow(this);
				}
			}
		}

		public void HideGameUiUntilBoard(int numBoards)
		{
			hideGameUiUntilBoard = numBoards;
		}

		public void HideObjectivePanelUntilBoard(int numBoards)
		{
			hideObjectivePanelUntilBoard = numBoards;
		}

		/// <summary>
		/// Plays the level's music (MusicKey).
		/// </summary>
		public void ReproduceLevelMusicClip()
		{
			if (!string.IsNullOrEmpty(musicKey))
			{
				AudioEventsBroadcaster.SendMusicEvent(musicKey, MasterSoundManager.EventOption.SWITCH);
			}
		}

		public void ShowLog(string log)
		{
			if (showLogs)
			{
				Debug.Log(string.Format("[GameFlowLogic] {0}", log));
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Runs the moment's actions (they are used up); the board's flow waits for those that are
		/// not done at once.
		/// </summary>
		void LaunchActions(ActionMoments moment)
		{
			List<GameFlowAction> momentActions;
			if (!actions.TryGetValue(moment, out momentActions) || momentActions.Count == 0)
			{
				return;
			}
			// Replaced before the actions run, so an action queued while they run waits for the
			// next launch of this moment instead of running now.
			actions[moment] = new List<GameFlowAction>();

			int pending = 0;
			foreach (GameFlowAction action in momentActions)
			{
				// Each action runs once. Example: three actions where one returns true give
				// pending 2, so the flow is locked with the moment as owner and the second
				// FinishOneAction for it unlocks it.
				if (!action())
				{
					pending++;
				}
			}
			if (pending > 0)
			{
				pendingActions[moment] = pending;
				Singleton<Match3Manager>.Instance.logic.LockFlow(moment);
			}
		}

		void FinishOneAction(ActionMoments moment)
		{
			int pending;
			if (pendingActions.TryGetValue(moment, out pending) && pending > 0)
			{
				pendingActions[moment] = pending - 1;
				if (pending - 1 == 0)
				{
					Singleton<Match3Manager>.Instance.logic.UnlockFlow(moment);
				}
			}
		}

		void UnlockInput()
		{
			if (Singleton<Match3Manager>.Instance.tileSwitchInput != null)
			{
				Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
			}
		}

		void HandleOnShowBoard(float delay, float duration)
		{
			Match3Logic logic = Singleton<Match3Manager>.Instance.logic;
			Board board = Singleton<Match3Manager>.Instance.ActiveBoard;
			int levelPosition = board != null ? board.levelPosition : 0;
			// Both thresholds start at -1, so the panel and the UI show on every board. After
			// HideObjectivePanelUntilBoard(2), boards 0 and 1 skip the panel and board 2 shows it.
			logic.showObjectivePanel = levelPosition >= hideObjectivePanelUntilBoard;

			if (Singleton<SWGame>.Instance.UI != null && levelPosition >= hideGameUiUntilBoard)
			{
				Singleton<SWGame>.Instance.UI.DoShowGameUI();
			}
			// ShowBoardState moves on to the objective panel only after the timer ends and the
			// BeforeObjectivePanel lock, if any, is released.
			StartCoroutine(LaunchWhenBoardStable(ActionMoments.AfterTheTilesAreOnTheBoard));
			LaunchActions(ActionMoments.BeforeObjectivePanel);
		}

		IEnumerator LaunchWhenBoardStable(ActionMoments moment)
		{
			// Skips the frame in which the board is shown before IsBoardStable is read, then polls
			// it every frame.
			yield return null;
			while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
			{
				yield return null;
			}
			LaunchActions(moment);
		}

		void HandleOnStartGame(int levelPosition)
		{
			// Actions queued by moment run first, then those keyed by this board's position, which
			// are removed so they run only once.
			LaunchActions(ActionMoments.AfterStartGame);

			List<GameFlowAction> startActions;
			if (actionsAfterStartGame.TryGetValue(levelPosition, out startActions) && startActions.Count > 0)
			{
				actionsAfterStartGame.Remove(levelPosition);
				// The board waits for the start actions (a tutorial) before the player may move; a
				// tutorial that manages the input opens it while it runs.
				Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
				int pending = 0;
				foreach (GameFlowAction action in startActions)
				{
					if (!action())
					{
						pending++;
					}
				}
				if (pending > 0)
				{
					pendingActionsAfterStartGame[levelPosition] = pending;
				}
				else
				{
					// Every start action finished during its call, so the input is given back at
					// once.
					UnlockInput();
				}
			}
		}

		void HandleOnLoseConditionReached()
		{
			LaunchActions(ActionMoments.LoseConditionReached);
		}

		/// <summary>
		/// The win hands the flow to the ending state, which starts the free fall.
		/// </summary>
		void HandleOnWinGame()
		{
			// Locked with this object so that WinGameState does not start the free fall by itself
			// while the ending state takes over; the lock is released when OnFreeFall is raised.
			Singleton<Match3Manager>.Instance.logic.LockFlow(this);
			fsm.ChangeState(endingGameState);
		}

		void HandleOnFreeFall()
		{
			Singleton<Match3Manager>.Instance.logic.UnlockFlow(this);
		}

		void HandleOnEndBoard()
		{
			Board board = Singleton<Match3Manager>.Instance.ActiveBoard;
			// A missing active board counts as position 0, and FinishOneActionAfterEndBoard must
			// be called with the same key.
			int boardIndex = board != null ? board.levelPosition : 0;
			List<GameFlowAction> endActions;
			if (actions.TryGetValue(ActionMoments.AfterEndBoard, out endActions) && endActions.Count > 0)
			{
				actions[ActionMoments.AfterEndBoard] = new List<GameFlowAction>();
				int pending = 0;
				foreach (GameFlowAction action in endActions)
				{
					if (!action())
					{
						pending++;
					}
				}
				if (pending > 0)
				{
					pendingActionsAfterEndBoard[boardIndex] = pending;
					Singleton<Match3Manager>.Instance.logic.LockFlow(this);
				}
			}
		}

		void HandleOnNewMove(AbstractTile tileA, AbstractTile tileB)
		{
			// Only the first swap of the level costs a life; later moves pass through.
			if (!lifeConsumed)
			{
				lifeConsumed = true;
				ConsumeLife();
			}
		}

		void ConsumeLife()
		{
			// Without a valid instance no life is consumed, yet lifeConsumed has already been set.
			if (Singleton<ObnoNex.AppManager.DordaTo>.IsInstanceValid)
			{
				Singleton<ObnoNex.AppManager.DordaTo>.Instance.healthController.ConsumeLife();
			}
		}
		#endregion

		/// <summary>
		/// The flow while the board is played: nothing to do but wait for the win.
		/// </summary>
		[System.Serializable]
		public class PlayingFlowState : FSM.FSMState
		{
		}
	}
}
