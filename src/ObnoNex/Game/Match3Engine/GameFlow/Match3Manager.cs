using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using Extensions.Match3Engine.Match3Code.Spawn;

/// <summary>
/// The level's hub in scene 3_Game: it holds the parts of the engine (logic, input, switch
/// animations, matches, hints, shuffle, turns, score, spawners, cameras) and gives the active
/// board with its grid, goals and move limit. Parts left unassigned in the scene are looked for
/// below this object.
/// </summary>
public partial class Match3Manager : Singleton<Match3Manager>
{
	public static event Action OnLevelUIInitialized;

	#region Inspector Fields
	[Header("Engine")]
	public Match3Logic logic;
	public AbstractMatch3Loader levelLoader;
	public Match3TurnDirector match3TurnDirector;
	public BoardAnimations boardAnimations;
	public SWTileSwitchInput tileSwitchInput;
	public MatchesController matchesController;
	public HintsController hintsController;
	public BoardShuffleController boardShuffleController;
	public TriggerTilesSpawner triggerTilesSpawner;
	public TileSpawnerController tileSpawnerController;
	public ProbabilisticSpawnController probabilisticSpawnController;
	public ScoreSystem scoreSystem;
	public Match3Configuration configuration = new Match3Configuration();

	[Header("Assets")]
	public TileTypeAsset tileTypeAsset;
	public ColorsAsset colorsAsset;

	[Header("Scene")]
	public Transform fxPool;
	public Transform boardVisualContainer;
	public Camera gameCamera;
	public Camera layoutCamera;
	public ResizeCamera resizeCamera;
	#endregion

	Board activeBoard;

	#region Properties
	/// <summary>
	/// The board being played: the level loader's when there is one.
	/// </summary>
	public Board ActiveBoard
	{
		get { return levelLoader != null ? levelLoader.ActiveBoard : activeBoard; }
		set
		{
			activeBoard = value;
			if (levelLoader != null)
			{
				levelLoader.ActiveBoard = value;
			}
		}
	}

	/// <summary>
	/// The grid of the active board.
	/// </summary>
	public BoardData boardData
	{
		get
		{
			Board board = ActiveBoard;
			return board != null && board.boardRenderer != null ? board.boardRenderer.boardData : null;
		}
	}

	public AbstractLoseCondition LoseCondition
	{
		get
		{
			Board board = ActiveBoard;
			return board != null ? board.loseCondition : null;
		}
	}

	public AbstractWinCondition WinConditions
	{
		get
		{
			Board board = ActiveBoard;
			return board != null ? board.winCondition : null;
		}
	}
	#endregion

	#region Unity Methods
	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		FindParts();
	}
	#endregion

	#region Public Methods
	public void LaunchOnLevelUIInitialized()
	{
		// The UI of the board is up: its goals tell the goal panel what they start with.
		if (WinConditions != null)
		{
			WinConditions.LaunchInitializeGoalInfo();
		}
		if (OnLevelUIInitialized != null)
		{
			OnLevelUIInitialized();
		}
	}
	#endregion

	#region Private Methods
	void FindParts()
	{
		if (logic == null) logic = GetComponentInChildren<Match3Logic>();
		if (levelLoader == null) levelLoader = GetComponentInChildren<AbstractMatch3Loader>();
		if (match3TurnDirector == null) match3TurnDirector = GetComponentInChildren<Match3TurnDirector>();
		if (boardAnimations == null) boardAnimations = GetComponentInChildren<BoardAnimations>();
		if (tileSwitchInput == null) tileSwitchInput = GetComponentInChildren<SWTileSwitchInput>();
		if (matchesController == null) matchesController = GetComponentInChildren<MatchesController>();
		if (hintsController == null) hintsController = GetComponentInChildren<HintsController>();
		if (boardShuffleController == null) boardShuffleController = GetComponentInChildren<BoardShuffleController>();
		if (triggerTilesSpawner == null) triggerTilesSpawner = GetComponentInChildren<TriggerTilesSpawner>();
		if (tileSpawnerController == null) tileSpawnerController = GetComponentInChildren<TileSpawnerController>();
		if (probabilisticSpawnController == null) probabilisticSpawnController = GetComponentInChildren<ProbabilisticSpawnController>();
		if (scoreSystem == null) scoreSystem = GetComponentInChildren<ScoreSystem>();
		if (resizeCamera == null) resizeCamera = GetComponentInChildren<ResizeCamera>();
		if (configuration == null) configuration = new Match3Configuration();
		if (tileTypeAsset == null) tileTypeAsset = Resources.Load<TileTypeAsset>("Tile Type Asset/TileTypeAsset");
		if (colorsAsset == null) colorsAsset = Resources.Load<ColorsAsset>("Colors Asset/Colors");
		if (fxPool == null) fxPool = transform;
		if (boardVisualContainer == null) boardVisualContainer = transform;
		FindTriggerParts();
	}

	partial void FindTriggerParts();
	#endregion
}
