using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.StatesMachine;

/// <summary>
/// The flow of a level on the board and the board's rules. The level is loaded (OnLevelPreLoaded,
/// OnLevelLoaded), the board shown (OnShowBoard), the goals shown (OnShowObjectivePanel) and the
/// game started (OnStartGame). While playing, matches are destroyed (OnDestroyMatch) and, once
/// nothing moves or waits any more, the board is stable (OnStableBoard): the goals are checked
/// (OnTryToWinGame, OnWinGame, then the free fall: OnFreeFall, OnFreeFallFinished), then the move
/// limit (OnLoseConditionReached, then OnLoseConditionReachedSolved or OnLoseGame), then whether a
/// move is left (else the board is shuffled). Whoever needs the flow to wait for it at one of these
/// steps holds it with LockFlow/UnlockFlow.
/// </summary>
public class Match3Logic : MonoBehaviour
{
	#region Events
	public static event Action OnLevelPreLoaded;
	public static event Action OnLevelLoaded;
	public static event Action<float, float> OnShowBoard;
	public static event Action OnShowObjectivePanel;
	public static event Action<int> OnStartGame;
	public static event Action<List<AbstractTile>> OnDestroyMatch;
	public static event Action OnStableBoard;
	public static event Action OnTryToWinGame;
	public static event Action OnWinGame;
	public static event Action OnLoseConditionReached;
	public static event Action OnLoseConditionReachedSolved;
	public static event Action OnLoseGame;
	public static event Action OnFreeFall;
	public static event Action OnFreeFallFinished;
	public static event Action OnEndBoard;
	public static event Action<float, float> OnHideBoard;
	public static event Action OnTileSpawnersMoved;
	/// <summary>
	/// The goals of the board (by its levelPosition) are reached.
	/// </summary>
	public static event Action<int> OnCurrentBoardCleaned;
	#endregion

	#region Inspector Fields
	[Header("Flow timing (seconds)")]
	public float showBoardDelay = 0f;
	public float showBoardDuration = 0.5f;
	public float objectivePanelDuration = 0.5f;
	public float freeFallTriggerDelay = 0.2f;
	#endregion

	#region Fields
	[NonSerialized] public FSM fsm;
	[NonSerialized] public MatchesFinder matchesFinder = new MatchesFinder();
	[NonSerialized] public List<GameObject> multiLevels = new List<GameObject>();
	[NonSerialized] public List<Match3BoardPiece> tileSpawners = new List<Match3BoardPiece>();
	[NonSerialized] public int UnstableLock;
	[NonSerialized] public bool isMatch3EngineInitialized;
	[NonSerialized] public bool isMatch3EngineGameStarted;
	[NonSerialized] public bool showObjectivePanel = true;

	public LoadingState loadingState = new LoadingState();
	public ShowBoardState showBoardState = new ShowBoardState();
	public ObjectivePanelState objectivePanelState = new ObjectivePanelState();
	public PlayingGameState playingGameState = new PlayingGameState();
	public GamePausedMatch3State gamePausedMatch3State = new GamePausedMatch3State();
	public LoseConditionReachedState loseConditionReachedState = new LoseConditionReachedState();
	public WinGameState winGameState = new WinGameState();
	public FreeFallState freeFallState = new FreeFallState();
	public HideBoardState hideBoardState = new HideBoardState();
	public EndState endState = new EndState();

	readonly List<object> flowLocks = new List<object>();
	readonly List<AbstractTile> lastMovedTiles = new List<AbstractTile>();
	bool isBoardStable;
	bool pendingStableCheck = true;
	bool isFreeFall;
	#endregion

	#region Properties
	public bool IsBoardStable
	{
		get { return isBoardStable; }
		set { isBoardStable = value; }
	}

	public bool IsFreeFall
	{
		get { return isFreeFall; }
	}

	public bool IsFlowLocked
	{
		get { return flowLocks.Count > 0; }
	}

	/// <summary>
	/// True while the player may swap tiles (the game is on and not paused).
	/// </summary>
	public bool CanPlayerMove
	{
		get { return fsm != null && fsm.GetCurrentState() == playingGameState; }
	}
	#endregion

	#region Unity Methods
	void Awake()
	{
		fsm = FSM.CreateFSM(this);
		fsm.fsmName = "Match3Logic";
		fsm.AddFSMState(loadingState, showBoardState, objectivePanelState, playingGameState, gamePausedMatch3State,
			loseConditionReachedState, winGameState, freeFallState, hideBoardState, endState);
		matchesFinder = new MatchesFinder();
	}

	void Start()
	{
		fsm.ChangeState(loadingState);
		StartCoroutine(LoadLevel());
	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Asks for the board to be checked: once nothing moves or waits on it, it becomes stable, and
	/// its goals and moves are checked again (a goal reached off a move wins then).
	/// </summary>
	public void TryCheckStableBoard()
	{
		pendingStableCheck = true;
	}

	public void LockFlow(object owner)
	{
		if (!flowLocks.Contains(owner))
		{
			flowLocks.Add(owner);
		}
	}

	public void UnlockFlow(object owner)
	{
		flowLocks.Remove(owner);
	}

	/// <summary>
	/// The tiles of the player's last move: a trigger earned by it is created where they are.
	/// </summary>
	public void RegisterPlayerMove(AbstractTile tileA, AbstractTile tileB)
	{
		lastMovedTiles.Clear();
		lastMovedTiles.Add(tileA);
		lastMovedTiles.Add(tileB);
		pendingStableCheck = true;
		isBoardStable = false;
	}

	public void ChangeStateToFreeFall(Hashtable parameters)
	{
		fsm.ChangeState(freeFallState, parameters);
	}

	public void ChangeStateToGamePausedMatch3(Hashtable parameters)
	{
		fsm.ChangeState(gamePausedMatch3State, parameters);
	}

	public void ChangeStateToHideBoard(float delay, float time)
	{
		Hashtable parameters = new Hashtable();
		parameters["delay"] = delay;
		parameters["time"] = time;
		fsm.ChangeState(hideBoardState, parameters);
	}

	public void LaunchOnTileSpawnersMoved()
	{
		FindTileSpawners();
		if (OnTileSpawnersMoved != null)
		{
			OnTileSpawnersMoved();
		}
	}

	/// <summary>
	/// One step of the board's rules: matches among the tiles at rest are destroyed, then the board
	/// is checked for stability.
	/// </summary>
	public void UpdateBoard()
	{
		if (Match3Manager.Instance.boardData == null)
		{
			return;
		}

		if (matchesFinder.FindMatches(true))
		{
			DestroyMatches(new List<List<AbstractTile>>(matchesFinder.lastFoundAllMatchesCollection));
		}

		bool isActive = IsBoardActive();
		if (isActive)
		{
			isBoardStable = false;
			pendingStableCheck = true;
			return;
		}

		if (pendingStableCheck)
		{
			pendingStableCheck = false;
			if (!isBoardStable)
			{
				isBoardStable = true;
				lastMovedTiles.Clear();
				if (OnStableBoard != null)
				{
					OnStableBoard();
				}
			}
			if (fsm.GetCurrentState() == playingGameState)
			{
				CheckEndOfBoard();
			}
		}
	}

	/// <summary>
	/// True while something is still happening on the board: tiles falling or bouncing, switching, matched or
	/// being destroyed or held, gaps waiting for tiles, turns waiting, destroy effects running, the
	/// board locked.
	/// </summary>
	public bool IsBoardActive()
	{
		Match3Manager manager = Match3Manager.Instance;
		if (UnstableLock > 0 || FindObjectOfType<DestroyEffect>() != null)
		{
			return true;
		}
		if (manager.match3TurnDirector != null && manager.match3TurnDirector.IsBusy)
		{
			return true;
		}
		if (manager.boardAnimations != null && manager.boardAnimations.IsSwitching)
		{
			return true;
		}
		if (manager.boardShuffleController != null && manager.boardShuffleController.IsBoardReshuffling)
		{
			return true;
		}

		BoardData board = manager.boardData;
		for (int row = 0; row < board.numRows; row++)
		{
			for (int col = 0; col < board.numColumns; col++)
			{
				Match3BoardPiece piece = board[row, col] as Match3BoardPiece;
				if (piece == null || !piece.gameObject.activeInHierarchy)
				{
					continue;
				}
				AbstractTile tile = piece.Tile;
				if (tile == null)
				{
					if (piece.CanReceiveTile() && piece.CanBeFilledFromAbove())
					{
						return true;
					}
					continue;
				}
				if (tile.IsMoving || tile.isTileSwitching || tile.isDestroying || tile.IsMatched || tile.HasPendingAction
					|| (tile.gravity != null && (tile.gravity.isWaitingInSpawnQueue || (tile.gravity.bounce != null && tile.gravity.bounce.isBouncing)))
					|| piece.GetNextPieceToFallTo() != null)
				{
					return true;
				}
			}
		}
		return false;
	}
	#endregion

	#region Private Methods
	IEnumerator LoadLevel()
	{
		if (OnLevelPreLoaded != null)
		{
			OnLevelPreLoaded();
		}

		Match3Manager manager = Match3Manager.Instance;
		AbstractMatch3Loader loader = manager.levelLoader;
		if (loader != null)
		{
			yield return loader.StartCoroutine(loader.LoadLevelFromBlackboard());
			loader.InitializeAllAvailableBoards();
		}
		else
		{
			InitializeBoardsInScene();
		}

		FindTileSpawners();
		matchesFinder.Board = null;
		isMatch3EngineInitialized = true;

		if (OnLevelLoaded != null)
		{
			OnLevelLoaded();
		}
		fsm.ChangeState(showBoardState);
	}

	/// <summary>
	/// Without a level loader the boards already in the scene are played, the first one active.
	/// </summary>
	void InitializeBoardsInScene()
	{
		Match3Manager manager = Match3Manager.Instance;
		if (multiLevels.Count == 0)
		{
			MultiBoardLevel level = FindObjectOfType<MultiBoardLevel>();
			Board[] boards = level != null ? level.GetComponentsInChildren<Board>(true) : FindObjectsOfType<Board>();
			for (int i = 0; i < boards.Length; i++)
			{
				boards[i].levelPosition = i;
				multiLevels.Add(boards[i].gameObject);
			}
		}
		if (multiLevels.Count == 0)
		{
			Debug.LogError("[Match3Logic] - No board to play");
			return;
		}

		for (int i = 0; i < multiLevels.Count; i++)
		{
			Board board = multiLevels[i].GetComponent<Board>();
			multiLevels[i].SetActive(i == 0);
			if (i == 0)
			{
				manager.ActiveBoard = board;
				board.boardRenderer.InitializeBoardRenderer();
				board.Initialize();
				board.LockBoardCamera();
				board.LaunchBoardAudios();
			}
		}
	}

	void FindTileSpawners()
	{
		tileSpawners.Clear();
		BoardData board = Match3Manager.Instance.boardData;
		if (board == null)
		{
			return;
		}
		board.ApplyActionToAll(piece =>
		{
			Match3BoardPiece m3Piece = piece as Match3BoardPiece;
			if (m3Piece != null && m3Piece.IsTileSpawner)
			{
				tileSpawners.Add(m3Piece);
			}
		});
	}

	/// <summary>
	/// Destroys the matches: each earns a trigger tile when it is big enough, its tiles break and go,
	/// and blockers next to it with collateral hits are hit. The pipes of a match join and fly to the
	/// moves (PipeEffect).
	/// </summary>
	void DestroyMatches(List<List<AbstractTile>> matches)
	{
		Match3Manager manager = Match3Manager.Instance;
		int pipeType = manager.tileTypeAsset.GetTileByName("Pipe");
		foreach (List<AbstractTile> match in matches)
		{
			bool isCreatedByPlayer = false;
			foreach (AbstractTile tile in match)
			{
				tile.IsMatched = true;
				tile.matchedWithTiles = new List<AbstractTile>(match);
				isCreatedByPlayer |= lastMovedTiles.Contains(tile);
				if (tile.audioLibrary != null)
				{
					tile.audioLibrary.ReproduceMatchAudio();
				}
			}

			if (OnDestroyMatch != null)
			{
				OnDestroyMatch(match);
			}

			HitCollateralBlockers(match);

			List<AbstractTile> pipes = match.FindAll(tile => tile.tileType == pipeType);
			if (pipes.Count > 0)
			{
				Instantiate(Resources.Load<GameObject>("Game/Effects/PipeEffect")).GetComponent<PipeEffect>().InitializeEffect(pipes);
			}

			SpawnAction spawnAction = manager.triggerTilesSpawner != null ? manager.triggerTilesSpawner.GetSpawnAction(match, lastMovedTiles, isCreatedByPlayer) : null;
			if (spawnAction != null)
			{
				manager.triggerTilesSpawner.CreateTrigger(match, spawnAction);
				continue;
			}

			foreach (AbstractTile tile in match)
			{
				if (tile.BreakGem(false))
				{
					tile.Destroy(true, true, true, true);
				}
				else
				{
					tile.IsMatched = false;
				}
			}
		}
		lastMovedTiles.Clear();
	}

	static void HitCollateralBlockers(List<AbstractTile> match)
	{
		List<BlockerTile> hitBlockers = new List<BlockerTile>();
		foreach (AbstractTile tile in match)
		{
			Match3BoardPiece piece = tile.BoardPiece as Match3BoardPiece;
			if (piece == null || tile is BlockerTile)
			{
				continue;
			}
			for (int i = 0; i < piece.neighbors.Length; i += 2)
			{
				Match3BoardPiece neighbour = piece.neighbors[i];
				BlockerTile blocker = neighbour != null ? neighbour.Tile as BlockerTile : null;
				if (blocker != null && blocker.hasColateralHits && !match.Contains(blocker) && !hitBlockers.Contains(blocker))
				{
					hitBlockers.Add(blocker);
				}
			}
		}
		foreach (BlockerTile blocker in hitBlockers)
		{
			blocker.Destroy(true, true, true, true);
		}
	}

	/// <summary>
	/// On a stable board while playing: goals reached win the board, else no move left loses it,
	/// else the board must keep a possible move.
	/// </summary>
	void CheckEndOfBoard()
	{
		Match3Manager manager = Match3Manager.Instance;
		AbstractWinCondition winConditions = manager.WinConditions;
		if (winConditions != null && !winConditions.IsLocked && winConditions.Check())
		{
			fsm.ChangeState(winGameState);
			return;
		}

		AbstractLoseCondition loseCondition = manager.LoseCondition;
		if (loseCondition != null && loseCondition.Check())
		{
			fsm.ChangeState(loseConditionReachedState);
			return;
		}

		if (manager.boardShuffleController != null)
		{
			manager.boardShuffleController.CheckPossibleMatches();
		}
	}

	void SetInputEnabled(bool enabled)
	{
		SWTileSwitchInput input = Match3Manager.Instance.tileSwitchInput;
		if (input == null)
		{
			return;
		}
		if (enabled)
		{
			input.EnableInput(this);
		}
		else
		{
			input.DisableInput(this);
		}
	}

	static void Raise(Action action)
	{
		if (action != null)
		{
			action();
		}
	}
	#endregion

	#region States
	[Serializable]
	public class Match3LogicState : FSM.FSMState
	{
		protected Match3Logic logic;

		public override void Init()
		{
			base.Init();
			logic = owner as Match3Logic;
		}
	}

	[Serializable]
	public class LoadingState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputEnabled(false);
		}
	}

	[Serializable]
	public class ShowBoardState : Match3LogicState
	{
		float timeLeft;

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputEnabled(false);
			timeLeft = logic.showBoardDelay + logic.showBoardDuration;
			if (OnShowBoard != null)
			{
				OnShowBoard(logic.showBoardDelay, logic.showBoardDuration);
			}
		}

		public override void Update()
		{
			base.Update();
			logic.UpdateBoard();
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f && !logic.IsFlowLocked)
			{
				logic.fsm.ChangeState(logic.objectivePanelState);
			}
		}
	}

	[Serializable]
	public class ObjectivePanelState : Match3LogicState
	{
		float timeLeft;

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			timeLeft = logic.showObjectivePanel ? logic.objectivePanelDuration : 0f;
			if (logic.showObjectivePanel)
			{
				Raise(OnShowObjectivePanel);
			}
		}

		public override void Update()
		{
			base.Update();
			logic.UpdateBoard();
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f && !logic.IsFlowLocked)
			{
				logic.fsm.ChangeState(logic.playingGameState);
			}
		}
	}

	[Serializable]
	public class PlayingGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputEnabled(true);
			logic.TryCheckStableBoard();
			logic.isBoardStable = false;

			if (!logic.isMatch3EngineGameStarted)
			{
				logic.isMatch3EngineGameStarted = true;
				if (OnStartGame != null)
				{
					Board board = Match3Manager.Instance.ActiveBoard;
					OnStartGame(board != null ? board.levelPosition : 0);
				}
			}
		}

		public override void Update()
		{
			base.Update();
			logic.UpdateBoard();
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			logic.SetInputEnabled(false);
		}
	}

	[Serializable]
	public class GamePausedMatch3State : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputEnabled(false);
		}
	}

	/// <summary>
	/// No move is left: whoever offers more moves holds the flow; when it is released the board goes
	/// on if moves were given, else it is lost.
	/// </summary>
	[Serializable]
	public class LoseConditionReachedState : Match3LogicState
	{
		bool waitedAFrame;

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			waitedAFrame = false;
			Raise(OnLoseConditionReached);
		}

		public override void Update()
		{
			base.Update();
			if (!waitedAFrame)
			{
				waitedAFrame = true;
				return;
			}
			if (logic.IsFlowLocked)
			{
				return;
			}

			AbstractLoseCondition loseCondition = Match3Manager.Instance.LoseCondition;
			if (loseCondition != null && !loseCondition.Check())
			{
				Raise(OnLoseConditionReachedSolved);
				logic.fsm.ChangeState(logic.playingGameState);
			}
			else
			{
				Raise(OnLoseGame);
				logic.fsm.ChangeState(logic.endState);
			}
		}
	}

	/// <summary>
	/// The goals are reached: the next board of the level is shown, or the free fall starts (by
	/// whoever holds the flow, or here once it is free).
	/// </summary>
	[Serializable]
	public class WinGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			Board board = Match3Manager.Instance.ActiveBoard;
			int levelPosition = board != null ? board.levelPosition : 0;

			Raise(OnTryToWinGame);
			if (OnCurrentBoardCleaned != null)
			{
				OnCurrentBoardCleaned(levelPosition);
			}

			if (levelPosition < logic.multiLevels.Count - 1)
			{
				logic.StartCoroutine(logic.GoToNextBoard());
				return;
			}
			Raise(OnWinGame);
		}

		public override void Update()
		{
			base.Update();
			logic.UpdateBoard();
			if (!logic.IsFlowLocked && logic.fsm.GetCurrentState() == this && logic.isBoardStable)
			{
				logic.ChangeStateToFreeFall(null);
			}
		}
	}

	/// <summary>
	/// After the win: each move left turns a tile into a trigger, the triggers go off, and once the
	/// board is stable without triggers OnFreeFallFinished is raised.
	/// </summary>
	[Serializable]
	public class FreeFallState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.isFreeFall = true;
			logic.SetInputEnabled(false);
			Raise(OnFreeFall);
			logic.StartCoroutine(logic.FreeFall());
		}

		public override void Update()
		{
			base.Update();
			logic.UpdateBoard();
		}
	}

	[Serializable]
	public class HideBoardState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			float delay = _parameters != null && _parameters.ContainsKey("delay") ? (float)_parameters["delay"] : 0f;
			float time = _parameters != null && _parameters.ContainsKey("time") ? (float)_parameters["time"] : 0f;
			logic.SetInputEnabled(false);
			if (OnHideBoard != null)
			{
				OnHideBoard(delay, time);
			}
			logic.StartCoroutine(logic.EndBoardAfter(delay + time));
		}
	}

	[Serializable]
	public class EndState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputEnabled(false);
		}
	}
	#endregion

	#region Coroutines
	IEnumerator EndBoardAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Raise(OnEndBoard);
		fsm.ChangeState(endState);
	}

	IEnumerator GoToNextBoard()
	{
		Raise(OnEndBoard);
		Match3Manager manager = Match3Manager.Instance;
		Board current = manager.ActiveBoard;
		Board next = multiLevels[current.levelPosition + 1].GetComponent<Board>();

		if (manager.levelLoader != null)
		{
			manager.levelLoader.SetCurrentBoard(next, true);
		}
		else
		{
			current.gameObject.SetActive(false);
			next.gameObject.SetActive(true);
			manager.ActiveBoard = next;
		}
		yield return null;

		next.boardRenderer.InitializeBoardRenderer();
		next.Initialize();
		next.LockBoardCamera();
		matchesFinder.Board = null;
		FindTileSpawners();
		isBoardStable = false;
		pendingStableCheck = true;
		fsm.ChangeState(showBoardState);
	}

	IEnumerator FreeFall()
	{
		Match3Manager manager = Match3Manager.Instance;
		LoseMoves loseMoves = manager.LoseCondition as LoseMoves;

		while (!isBoardStable)
		{
			yield return null;
		}

		while (loseMoves != null && loseMoves.RemainingMoves > 0)
		{
			AbstractTile trigger = TurnRandomTileIntoTrigger();
			loseMoves.RemainingMoves = loseMoves.RemainingMoves - 1;
			if (trigger == null)
			{
				break;
			}
			yield return new WaitForSeconds(freeFallTriggerDelay);
		}

		while (true)
		{
			while (!isBoardStable)
			{
				yield return null;
			}
			List<AbstractTile> triggers = new List<AbstractTile>();
			foreach (AbstractTile tile in manager.boardData.GetAllTilesInBoard())
			{
				if (tile.isTrigger && tile.isDestructible && !tile.isDestroying)
				{
					triggers.Add(tile);
				}
			}
			if (triggers.Count == 0)
			{
				break;
			}
			foreach (AbstractTile trigger in triggers)
			{
				trigger.Destroy(true, true, true, true);
			}
			isBoardStable = false;
			pendingStableCheck = true;
			yield return null;
		}

		isFreeFall = false;
		Raise(OnFreeFallFinished);
		if (fsm.GetCurrentState() == freeFallState)
		{
			fsm.ChangeState(endState);
		}
	}

	/// <summary>
	/// A random normal tile becomes a directional trigger of its colour; null when there is no
	/// normal tile or no directional prefab.
	/// </summary>
	AbstractTile TurnRandomTileIntoTrigger()
	{
		Match3Manager manager = Match3Manager.Instance;
		Match3BoardRenderer boardRenderer = manager.ActiveBoard != null ? manager.ActiveBoard.boardRenderer : null;
		if (boardRenderer == null)
		{
			return null;
		}

		List<AbstractTile> candidates = new List<AbstractTile>();
		foreach (AbstractTile tile in manager.boardData.GetAllTilesInBoard())
		{
			if (tile.tileType == TileType.Normal && tile.isDestructible && !tile.isDestroying && !tile.cantBeTarget)
			{
				candidates.Add(tile);
			}
		}
		if (candidates.Count == 0)
		{
			return null;
		}

		int tileType = UnityEngine.Random.Range(0, 2) == 0 ? (int)SpecialTileType.Horizontal : (int)SpecialTileType.Vertical;
		if (boardRenderer.GetTilePrefab(tileType) == null)
		{
			return null;
		}

		AbstractTile chosen = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		AbstractTile trigger = boardRenderer.SpawnSpecificTileAt(chosen.BoardPiece.BoardPosition, tileType, chosen.tileColor, true);
		chosen.DestroyGameObject();
		return trigger;
	}
	#endregion
}
