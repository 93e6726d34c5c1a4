/*
 * Drives scripted tutorial steps on the match-3 board. It turns a TutorialBoardConfig (tutorial
 * tiles, one tile to move with its direction, and optional extra tiles) into spawned or chosen
 * board tiles. It locks and darkens the tiles layer, highlights or unlocks only the tiles
 * involved, shows hints and a helper hand, and reports progress through OnMatchDone and
 * OnSwitchDone. Most config-based entry points first pass through InitializeBoard, which caches
 * the config, rebuilds the involved tile list, finds the auxiliary tile the moved tile swaps with,
 * and chooses which destroy events to listen to. Static events from the match logic, turn director
 * and tutorials manager drive input locking, the tutorials camera and the stop of tutorials on win
 * or loss.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Collections;

using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;

using ElmeNex.Core.Utils;

using DG.Tweening;

/// <summary>
/// Reached through Singleton&lt;TutorialBoardController&gt;.Instance. Per-config work is guarded by
/// the last* config fields, so repeated calls with the same config object are no-ops until
/// UnLockBoard clears them.
/// </summary>
public class TutorialBoardController : Singleton<TutorialBoardController>
{

    public delegate void MatchTilesDoneDelegate();
    /// <summary>
    /// Starting the event with an empty delegate lets it be invoked directly, with no null check,
    /// even when nobody has subscribed. It is raised from HandleOnDestroyMatch or TileDestroyed,
    /// depending on which path InitializeBoard wired up.
    /// </summary>
    public static event MatchTilesDoneDelegate OnMatchDone = delegate { };

    public delegate void SwitchTilesDoneDelegate();
    /// <summary>
    /// Raised from NewMove when both swapped tiles belong to the involved tile list. That path is
    /// only wired when the config has fewer than two tutorial tiles.
    /// </summary>
    public static event SwitchTilesDoneDelegate OnSwitchDone = delegate { };

    /// <summary>
    /// Taken from a component on the same GameObject in Awake, so it is null when no
    /// LinkAndDestroyTutorialHelper sits next to this controller.
    /// </summary>
    public LinkAndDestroyTutorialHelper linkAndDestroyTutorialHelper { get; set; }
    public Camera tutorialsCamera = null;

    public TutorialBoardTilesLayerController tutorialBoardTilesLayerController = null;

    public TutorialBoardConfig currentTutorialBoardConfig = null;

    public TutorialHandHelperConfig handHelperConfig = null;

    public bool levelLoaded = false;
    public bool boardShowed = false;
    public bool startedGame = false;
    public bool objectivePanel = false;

    /// <summary>
    /// The tutorial tiles plus the tile to move, in config order, read from the board by
    /// CollectAllTilesInvolved. The match and switch handlers test destroyed or swapped tiles
    /// against this list.
    /// </summary>
    protected List<AbstractTile> allInvolvedTiles = null;
    /// <summary>
    /// The tile on the neighbouring cell in the move direction, which the moved tile swaps with. It
    /// is set in InitializeBoard and can be replaced by a recoloured copy in
    /// SpawnAndProtectTutorialMatch.
    /// </summary>
    protected AbstractTile auxMatchTile = null;
    protected List<SpriteRenderer> highlightedSprites = null;

    /// <summary>
    /// Number of recolouring passes run after a spawn, so tiles replaced in one pass are rechecked
    /// against their own new neighbours in the next.
    /// </summary>
    private const int AUTO_CORRECT_NEIGHBOUR_ITERATIONS = 3;

    /// <summary>
    /// Colour index of the tutorial match, in the range 1..maximumNumBoardColors, chosen at random
    /// or from the config in SpawnAndProtectTutorialMatch.
    /// </summary>
    private int tutorialColor = 0;
    /// <summary>
    /// Colour of the auxiliary tile. It is kept different from tutorialColor whenever neighbour
    /// auto-correction runs, and it is the second colour kept away from the match's neighbours.
    /// </summary>
    private int auxTileColor = 0;
    /// <summary>
    /// Counts destroyed involved tiles on the small-match path. It is reset to 0 each time
    /// InitializeBoard takes a new config.
    /// </summary>
    private int smallMatchDestroyedCount = 0;

    /// <summary>
    /// Ensures StopHintTiles and ShowHint are issued once each, so repeated lock or unlock calls
    /// leave the hints controller balanced.
    /// </summary>
    private bool hintsLocked = false;
    /// <summary>
    /// Stays true while the hand is only auto-hidden, so AutoStartHelperHand can bring it back.
    /// StopHelperHand clears it.
    /// </summary>
    private bool helperHandPlaying = false;

    private Sequence handSequence = null;
    /// <summary>
    /// These three configs record which config last went through locking, highlighting and
    /// spawning. Each operation is skipped when the same config object is passed again.
    /// </summary>
    private TutorialBoardConfig lastLockedTutorialBoardConfig = null;
    private TutorialBoardConfig highlighterTutorialBoardConfig = null;
    private TutorialBoardConfig lastSpawnedTutorialBoardConfig = null;

    /// <summary>
    /// The pending coroutine started by AutoStopHelperHand. It is kept so StopHelperHand can cancel
    /// it.
    /// </summary>
    private Coroutine autoStarHandCor = null;

    /// <summary>
    /// Pairs LockInput with UnlockInput so the ShuffleBlock counter is raised and lowered exactly
    /// once per lock.
    /// </summary>
    private bool inputLocked = false;

    /// <summary>
    /// Last group id reported by the tutorials manager. A non-empty value lets protected items and
    /// destroyed matches lock input.
    /// </summary>
    private string currentGroupId = null;

    /// <summary>
    /// Makes repeated camera activation or deactivation a no-op. The flag flips even when no
    /// tutorials camera is assigned.
    /// </summary>
    private bool cameraActive = false;

    /// <summary>
    /// The first MissionTile created after Awake. HandleOnCreated unsubscribes after storing it, so
    /// later mission tiles are ignored.
    /// </summary>
    private MissionTile lastMissionTile;

    /// <summary>
    /// Lazily found by GetConnectionSpawner and cached after the first successful lookup.
    /// </summary>
    private SWConnectionSpawner connectionSpawner;

    #region InitAndFinalMethods
    private void Awake()
    {
        // The events are static, so each handler attached here holds a reference to this instance
        // until OnDestroy removes it.
        Match3Logic.OnWinGame += HandleOnWinGame;
        Match3Logic.OnLoseGame += HandleOnLoseGame;

        BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch;

        TutorialsManager.OnGroupIdChanged += HandleOnChangeGroupId;

        TutorialsManager.OnPlayTutorialItem += HandleOnPlayTutorialItem;
        TutorialsManager.OnStopTutorialItem += HandleOnStopTutorialItem;
        TutorialsManager.OnPreStopedTutorialItem += HandleOnPreStopedTutorialItem;

        Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
        Match3Logic.OnShowBoard += HandleOnShowBoard;
        Match3Logic.OnStartGame += HandleOnStartGame;

        MissionTile.OnCreated += HandleOnCreated;

        // Fetched here rather than in the property, so the helper is resolved once per object
        // lifetime.
        this.linkAndDestroyTutorialHelper = this.GetComponent<LinkAndDestroyTutorialHelper>();
    }

    protected override void OnDestroy()
    {

        // The base singleton teardown runs first, then every static subscription is removed.
        // Removing a handler that was never added is a no-op in C#, so the handlers
        // InitializeBoard may or may not have attached can be removed unconditionally.
        base.OnDestroy();

        Match3Logic.OnWinGame -= HandleOnWinGame;
        Match3Logic.OnLoseGame -= HandleOnLoseGame;

        Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;

        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;

        BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;

        TutorialsManager.OnAddedTutorialItems -= HandleOnAddedTutorialItems;
        TutorialsManager.OnRemovedTutorialItems -= HandleOnRemovedTutorialItems;
        TutorialsManager.OnGroupIdChanged -= HandleOnChangeGroupId;

        TutorialsManager.OnPlayTutorialItem -= HandleOnPlayTutorialItem;
        TutorialsManager.OnStopTutorialItem -= HandleOnStopTutorialItem;
        TutorialsManager.OnPreStopedTutorialItem -= HandleOnPreStopedTutorialItem;

        Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
        Match3Logic.OnShowBoard -= HandleOnShowBoard;
        Match3Logic.OnStartGame -= HandleOnStartGame;

        MissionTile.OnCreated -= HandleOnCreated;

        // Restores the tiles layer, hints and helper hand so nothing stays darkened or locked
        // after this controller is gone.
        this.UnLockBoard();
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Spawns all tiles for a type of match and protects them
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    public void SpawnAndProtectTutorialMatch(TutorialBoardConfig tutorialBoardConfig)
    {
        // InitializeBoard must run first: it fills auxMatchTile and the event wiring that the rest
        // of this method relies on. It rejects a null config or one with no tile to move.
        if (!InitializeBoard(tutorialBoardConfig))
        {
            return;
        }

        // The spawn runs at most once per config object. UnLockBoard clears
        // lastSpawnedTutorialBoardConfig so the same config can spawn again.
        if (lastSpawnedTutorialBoardConfig == tutorialBoardConfig)
        {
            return;
        }
        lastSpawnedTutorialBoardConfig = tutorialBoardConfig;

        // permanentTiles collects tiles the auto-correction must never recolour: the spawned
        // match, the move tile and the auxiliary tile. extraTiles are left untouched too, but they
        // are not treated as match members.
        List<AbstractTile> permanentTiles = new List<AbstractTile>();
        List<AbstractTile> extraTiles = new List<AbstractTile>();

        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        foreach (ExtraTutorialTile currentExtraTutorialTiles in tutorialBoardConfig.extraTilesToHighlight)
        {
            // Empty cells listed as extra tiles are skipped.
            if (boardData[currentExtraTutorialTiles.row, currentExtraTutorialTiles.col].Tile != null)
            {
                extraTiles.Add(boardData[currentExtraTutorialTiles.row, currentExtraTutorialTiles.col].Tile);
            }
        }

        if (tutorialBoardConfig.useRandomColor)
        {
            // Random.Range with integer bounds excludes the upper bound. With
            // maximumNumBoardColors = 5, Range(1, 6) yields a colour from 1 to 5.
            tutorialColor = Random.Range(1, Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors + 1);
        }
        else
        {
            tutorialColor = tutorialBoardConfig.specificColor;
        }

        if (tutorialBoardConfig.spawnsTilesForTutorials)
        {
            foreach (TutorialTile currentTile in tutorialBoardConfig.tutorialTiles)
            {
                AbstractTile spawnedTile = null;
                if (boardData[currentTile.row, currentTile.col].Tile != null)
                {
                    // The existing tile at each tutorial cell is destroyed before its replacement
                    // is spawned in the same cell.
                    boardData[currentTile.row, currentTile.col].Tile.DestroyGameObject();
                }
                spawnedTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(currentTile.row, currentTile.col), currentTile.tileType, tutorialColor, false);

                // Blocker tiles take their layer count from the config entry.
                if (spawnedTile is BlockerTile)
                {
                    (spawnedTile as BlockerTile).NumLayers = currentTile.layers;
                }

                // Metal gem blockers get the tutorial colour. Depending on usesLevelEditorLogic,
                // it is set either as the default colour or as the colour of a normal inner tile
                // to spawn.
                if (spawnedTile is MetalGemBlockerTile)
                {
                    spawnedTile.tileColor = tutorialColor;
                    if (!(spawnedTile as MetalGemBlockerTile).usesLevelEditorLogic)
                    {
                        (spawnedTile as MetalGemBlockerTile).defaultTileColor = tutorialColor;
                    }
                    else
                    {
                        (spawnedTile as MetalGemBlockerTile).hasInnerTileData = true;
                        (spawnedTile as MetalGemBlockerTile).spawnData.toSpawnType = (int)TileType.NORMAL;
                        (spawnedTile as MetalGemBlockerTile).spawnData.toSpawnColor = tutorialColor;
                        }
                }

                permanentTiles.Add(spawnedTile);
            }

            // The tile to move is respawned the same way, with the same colour, so it completes
            // the match once swapped.
            if (boardData[tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col].Tile != null)
            {
                boardData[tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col].Tile.DestroyGameObject();
            }
            permanentTiles.Add(Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col), tutorialBoardConfig.tutorialTileToMove.tileType, tutorialColor, false));
        }
        else
        {
            // Without spawning, the tiles already on the board at the configured cells are used as
            // they are. A null entry can appear for an empty cell.
            foreach (TutorialTile currentTile in tutorialBoardConfig.tutorialTiles)
            {
                permanentTiles.Add(boardData[currentTile.row, currentTile.col].Tile);
            }

            permanentTiles.Add(boardData[tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col].Tile);
        }

        if (auxMatchTile == null)
        {
            Debug.LogWarning("[TutorialBoardController] Wrong config aux match tile null");
            return;
        }

        // Captured before auto-correction so neighbour checks can compare against both the
        // tutorial colour and the auxiliary colour.
        auxTileColor = auxMatchTile.tileColor;

        if (tutorialBoardConfig.hasAutoCorrectNeighborTiles)
        {
            // IF auxMatchTile has tileColor == tutorial match, create a new tile
            if (auxMatchTile != null)
            {
                // An auxiliary tile of the tutorial colour would join the match after the swap. It
                // is respawned with a different colour. Example: tutorialColor 3 and an auxiliary
                // tile of colour 3 draw random colours until, say, 2 comes up; a colour 2 tile is
                // spawned at that cell and the old tile is destroyed.
                if (auxMatchTile.tileColor == tutorialColor)
                {
                    AbstractTile tempTile = auxMatchTile;
                    auxTileColor = auxMatchTile.tileColor;
                    while (auxTileColor == tutorialColor)
                    {
                        auxTileColor = Random.Range(1, Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors + 1);
                    }
                    // The position is read from the old tile before tempTile is destroyed, so the
                    // new tile lands on the same cell.
                    auxMatchTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(auxMatchTile.BoardPiece.BoardPosition, auxMatchTile.tileType, auxTileColor, false);
                    tempTile.DestroyGameObject();
                }
                if (auxMatchTile != null)
                {
                    permanentTiles.Add(auxMatchTile);
                }
            }

            // Runs AUTO_CORRECT_NEIGHBOUR_ITERATIONS passes. Each pass can recolour neighbours and
            // may append new tiles to permanentTiles.
            AutoCorrectNeighborTilesOfMatchIterate(tutorialBoardConfig, permanentTiles, extraTiles, AUTO_CORRECT_NEIGHBOUR_ITERATIONS);
        }
    }

    /// <summary>
    /// Sets the current tutorial tiles layer enabled to false, so the tiles enabled false, preventing being selected for moving or for matching.
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    /// <param name="applyDarkness"></param>
    /// <param name="forceGeneration"></param>
    public void LockBoard(TutorialBoardConfig tutorialBoardConfig, bool applyDarkness, bool forceGeneration = false)
    {
        // Config validation is shared with the other entry points. A rejected config leaves the
        // board as it is.
        if (!InitializeBoard(tutorialBoardConfig))
        {
            return;
        }

        // Locking the same config twice would lock the layer and hints again, so the second call
        // returns early.
        if (lastLockedTutorialBoardConfig == tutorialBoardConfig)
        {
            return;
        }
        lastLockedTutorialBoardConfig = tutorialBoardConfig;

        // The layer is locked before the hints, so the tiles are disabled before the hints
        // controller is stopped.
        LockTilesLayer(applyDarkness, forceGeneration);
        LockHints();
    }
    /// <summary>
    /// Sets the current tutorial tiles layer enabled to false, so the tiles enabled false, preventing being selected for moving or for matching.
    /// </summary>
    /// <param name="applyDarkness"></param>
    /// <param name="forceGeneration"></param>
    public void LockTilesLayer(bool applyDarkness, bool forceGeneration = false)
    {
        // Without a layer controller, locking does nothing. Callers such as LockBoard still go on
        // to lock hints.
        if (tutorialBoardTilesLayerController == null)
        {
            return;
        }
        tutorialBoardTilesLayerController.LockAll(applyDarkness, forceGeneration);
    }

    /// <summary>
    /// Unlocks the tiles layer in the tutorial layer controller instance, so the tiles could be clicked, enabled.
    /// </summary>
    public void UnLockBoard()
    {
        // When no layer controller is assigned, nothing is reset here, including hints, the helper
        // hand and the cached configs.
        if (tutorialBoardTilesLayerController == null)
        {
            return;
        }
        tutorialBoardTilesLayerController.UnlockAll();
        this.UnlockHints();

        StopHelperHand();

        // Clearing these lets the next tutorial step lock and spawn again, even with the same
        // config object.
        lastLockedTutorialBoardConfig = null;
        lastSpawnedTutorialBoardConfig = null;
    }

    public void UnLockBackground(bool affectPowerUps)
    {
        if (tutorialBoardTilesLayerController == null)
        {
            return;
        }
        // affectPowerUps is passed through unchanged to the layer controller.
        tutorialBoardTilesLayerController.UnlockBackground(affectPowerUps);
    }

    /// <summary>
    /// Configure tiles with type, showing highlight
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    public void HighlightInvolvedTiles(TutorialBoardConfig tutorialBoardConfig)
    {
        // Highlighting needs both a valid config and a layer controller, and it is applied once
        // per config object.
        if (!InitializeBoard(tutorialBoardConfig) || tutorialBoardTilesLayerController == null)
        {
            return;
        }

        if (highlighterTutorialBoardConfig == tutorialBoardConfig)
        {
            return;
        }
        highlighterTutorialBoardConfig = tutorialBoardConfig;

        // The cells are collected in this order: tutorial tiles, then the move tile, then the
        // auxiliary tile when its cell can be found on the board.
        List<TutorialTileLayerInfo> tiles = new List<TutorialTileLayerInfo>();
        foreach (TutorialTile tileInfo in tutorialBoardConfig.tutorialTiles)
        {
            tiles.Add(new TutorialTileLayerInfo(tileInfo.row, tileInfo.col));
        }

        TutorialTileLayerInfo moveTileInfo = new TutorialTileLayerInfo(tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col);
        tiles.Add(moveTileInfo);

        if (auxMatchTile != null)
        {
            TutorialTileLayerInfo auxMatchTileInfo = this.SearchTutorialLayerInfo(auxMatchTile);
            if (auxMatchTileInfo != null)
            {
                tiles.Add(auxMatchTileInfo);
            }
        }

        // The layer controller receives cell coordinates, not tiles, so tiles respawned later at
        // the same cells stay covered.
        tutorialBoardTilesLayerController.HighlightTiles(tiles);
    }

    /// <summary>
    /// Unlock the Involved tiles and leave as darkness for the others
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    public void UnlockInvolvedTiles(TutorialBoardConfig tutorialBoardConfig)
    {
        if (!InitializeBoard(tutorialBoardConfig))
        {
            return;
        }

        if (tutorialBoardTilesLayerController == null)
        {
            return;
        }

        // The involved list is rebuilt from the current board here, because spawning may have
        // replaced the tiles captured when the config was first set.
        CollectAllTilesInvolved(tutorialBoardConfig);

        List<TutorialTileLayerInfo> unlockTiles = new List<TutorialTileLayerInfo>();
        List<TutorialTileLayerInfo> darknessTiles = new List<TutorialTileLayerInfo>();

        // Every involved cell goes into the darkness list, but only the move tile and the
        // auxiliary tile go into the unlock list. The player can therefore only act on the swap
        // pair while the rest of the match stays lit.
        foreach (TutorialTile tileInfo in tutorialBoardConfig.tutorialTiles)
        {
            darknessTiles.Add(new TutorialTileLayerInfo(tileInfo.row, tileInfo.col));
        }

        TutorialTileLayerInfo moveTileInfo = new TutorialTileLayerInfo(tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col);
        darknessTiles.Add(moveTileInfo);
        unlockTiles.Add(moveTileInfo);

        if (auxMatchTile != null)
        {
            TutorialTileLayerInfo auxMatchTileInfo = this.SearchTutorialLayerInfo(auxMatchTile);
            if (auxMatchTileInfo != null)
            {
                darknessTiles.Add(auxMatchTileInfo);
                unlockTiles.Add(auxMatchTileInfo);
            }
        }

        tutorialBoardTilesLayerController.UnlockTiles(unlockTiles, darknessTiles);
    }

    public void UnlockTiles(List<TutorialTileLayerInfo> tiles)
    {
        // The same list is used for both arguments, so every given cell is unlocked and taken out
        // of the darkness.
        tutorialBoardTilesLayerController.UnlockTiles(tiles,tiles);
    }

    /// <summary>
    /// Shows a match hint with config on the board
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    /// <returns></returns>
    public IEnumerator HintMatch(TutorialBoardConfig tutorialBoardConfig)
    {
        // Board validation happens before waiting. An invalid config ends the coroutine at once
        // with no hint.
        if (InitializeBoard(tutorialBoardConfig))
        {
            // Polls once per frame until the match logic reports a stable board, so the hint is
            // not shown while tiles are still falling or resolving.
            while (true)
            {
                yield return null;
                if (Singleton<Match3Manager>.Instance.logic.IsBoardStable)
                {
                    break;
                }
            }

            // Automatic hints are stopped first, so the specific tutorial hint is the only one
            // shown.
            LockHints();
            PossibleMatch auxPossibleMatch = GeneratePossibleMatch(tutorialBoardConfig);
            Singleton<Match3Manager>.Instance.hintsController.ShowSpecificHint(auxPossibleMatch);
        }
    }

    /// <summary>
    /// Activates the special tile helper to match special
    /// </summary>
    /// <param name="tilesToDestroy">Exactly tiles required to destroy</param>
    public void ActivateLinkAndDestroyTutorialHelper(int tilesToDestroy = 0)
    {
        if (linkAndDestroyTutorialHelper == null)
        {
            return;
        }
        // Setting min and max to the same value demands an exact number of destroyed tiles. The
        // default 0 sets both limits to zero.
        linkAndDestroyTutorialHelper.minTilesToDestroy = tilesToDestroy;
        linkAndDestroyTutorialHelper.maxTilesToDestroy = tilesToDestroy;
        linkAndDestroyTutorialHelper.ActivateTutorialHelper();
    }

    /// <summary>
    /// Launchs a helper hand for swipe a match tile
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    public void LaunchMatchHelperHand(TutorialBoardConfig tutorialBoardConfig)
    {
        if (!InitializeBoard(tutorialBoardConfig))
        {
            return;
        }

        if (handHelperConfig == null || handHelperConfig.helperHand == null)
        {
            return;
        }
        handHelperConfig.helperHand.SetActive(true);

        // Only the camera's z is used: the hand sits over the match in x and y, at
        // distanceHandFromCamera in front of the game camera.
        Vector3 camPosition = Singleton<Match3Manager>.Instance.gameCamera.transform.position;

        // The position is that of the board piece under the tile to move, or Vector3.zero when
        // that tile or its piece is missing.
        Vector3 matchPosition = GetMatchPosition(tutorialBoardConfig);
        float x = matchPosition.x;
        float y = matchPosition.y;
        float z = camPosition.z + handHelperConfig.distanceHandFromCamera;
        handHelperConfig.helperHand.transform.position = new Vector3(x, y, z);

        LaunchHandAnimationMatch(tutorialBoardConfig);

        // Marks the hand as running, so a later AutoStopHelperHand can schedule a restart.
        helperHandPlaying = true;
    }

    /// <summary>
    /// Launchs a helper hand for touch a tile
    /// </summary>
    /// <param name="tile"></param>
    public void LaunchSingleHelperHand(TutorialTileLayerInfo tile)
    {
        if (tile == null)
        {
            return;
        }

        // An out-of-range cell yields Vector3.zero, which then sets the hand's x and y.
        Vector3 position = GetTileInfoPosition(tile);

        handHelperConfig.helperHand.SetActive(true);

        Vector3 camPosition = Singleton<Match3Manager>.Instance.gameCamera.transform.position;

        float x = position.x;
        float y = position.y;
        float z = camPosition.z + handHelperConfig.distanceHandFromCamera;
        handHelperConfig.helperHand.transform.position = new Vector3(x, y, z);

        LaunchHandAnimationSingle();

        helperHandPlaying = true;
    }

    /// <summary>
    /// Launchs a Helper Hand for select a way.
    /// </summary>
    /// <param name="tiles">Tiles to go</param>
    public void LaunchWayHelperHand(List<TutorialTileLayerInfo> tiles, float stepSpeed)
    {
        if (tiles == null)
        {
            return;
        }

        // Null entries are skipped, so the result can hold fewer positions than the input list.
        List<Vector3> positions = GetTilesInfoPosition(tiles);

        // A path needs at least a start and one target. With fewer than two positions the hand is
        // not shown.
        if (positions == null || positions.Count < 2)
        {
            return;
        }

        handHelperConfig.helperHand.SetActive(true);

        Vector3 camPosition = Singleton<Match3Manager>.Instance.gameCamera.transform.position;

        // The hand is placed on the first position. Only positions from index 1 onward become
        // tween targets.
        Vector3 auxPosition = positions[0];
        float x = auxPosition.x;
        float y = auxPosition.y;
        float z = camPosition.z + handHelperConfig.distanceHandFromCamera;
        handHelperConfig.helperHand.transform.position = new Vector3(x, y, z);

        // Every target gets the same z as the hand, so the path moves only across the board plane.
        for (int i = 1; i < positions.Count; i++)
        {
            auxPosition = positions[i];
            positions[i] = new Vector3(auxPosition.x, auxPosition.y, z);
        }
        // The sequence is stored so StopHelperHand can kill it. stepSpeed is used as the duration
        // of each move.
        this.handSequence = this.LaunchHandAnimationDoTween(positions, handHelperConfig.helperHand.transform, stepSpeed);
        helperHandPlaying = true;
    }

    /// <summary>
    /// Deactivates the helper hand, kills its animation and stops any pending autostart.
    /// </summary>
    /// <param name="forceStop"></param>
    public void StopHelperHand(bool forceStop = true)
    {
        if (handHelperConfig == null || handHelperConfig.helperHand == null)
        {
            return;
        }

        handHelperConfig.helperHand.SetActive(false);

        helperHandPlaying = false;
        // Killing the sequence stops the infinitely looping path tween started by
        // LaunchWayHelperHand.
        if (handSequence != null)
        {
            handSequence.Kill();
        }

        // A pending auto-restart is cancelled, so the hand cannot reappear after a full stop.
        if (autoStarHandCor != null)
        {
            StopCoroutine(autoStarHandCor);
            autoStarHandCor = null;
        }
    }

    /// <summary>
    /// Deactivates the helper hand without desactivating the autostart, so it could reappear if waked up.
    /// </summary>
    public void AutoStopHelperHand()
    {
        // The call is ignored when the hand is already hidden, so repeated switch events do not
        // stack restart coroutines.
        if (handHelperConfig == null || handHelperConfig.helperHand == null || !handHelperConfig.helperHand.activeInHierarchy)
        {
            return;
        }

        handHelperConfig.helperHand.SetActive(false);

        // helperHandPlaying is left true, so AutoStartHelperHand relaunches the match hand after
        // autoStartTime seconds. A value of 0 or less turns the restart off.
        if (handHelperConfig.autoStartTime > 0)
        {
            autoStarHandCor = StartCoroutine(this.AutoStartHelperHand());
        }
    }

    /// <summary>
    /// Returns the position of a tutorial match
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    /// <returns></returns>
    public Vector3 GetMatchPosition(TutorialBoardConfig tutorialBoardConfig)
    {
        // The match is rebuilt from the current board each time, so the position follows tiles
        // that were respawned.
        PossibleMatch possibleMatch = GeneratePossibleMatch(tutorialBoardConfig);
        if (possibleMatch == null || possibleMatch.toMoveTile == null || possibleMatch.toMoveTile.BoardPiece == null)
        {
            return Vector3.zero;
        }

        return possibleMatch.toMoveTile.BoardPiece.transform.position;
    }

    /// <summary>
    /// Returns the direction of a tutorial match
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    /// <returns></returns>
    public DirectionToMoveTile GetMatchDirection(TutorialBoardConfig tutorialBoardConfig)
    {
        PossibleMatch possibleMatch = GeneratePossibleMatch(tutorialBoardConfig);
        if (possibleMatch == null)
        {
            // Up is the fallback when no match could be built.
            return DirectionToMoveTile.Up;
        }

        return possibleMatch.directionToMove;
    }

    /// <summary>
    /// Tries to get a BoardExtenderController in order to configure how many tiles are destroyed by one extra
    /// </summary>
    public void SetBoardExtenderControllerCurrentTiles(int tilesNumber)
    {
        // Only the first BoardExtenderController on the active board is configured. Without one,
        // the call does nothing.
        BoardExtenderController boardExtender = GetBoardController<BoardExtenderController>();
        if (boardExtender == null)
        {
            return;
        }
        boardExtender.SetCurrentDestroyTiles(tilesNumber);
    }

    public void LockInput()
    {
        if (inputLocked)
        {
            return;
        }
        // The flag is set before the external calls, so a second LockInput cannot raise
        // ShuffleBlock twice.
        inputLocked = true;

        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            // Input is disabled with this controller as the owner, and the shuffle block counter
            // is raised so the board does not shuffle under a tutorial.
            Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
            Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock++;
        }
        if (Singleton<BlackBoard>.IsInstanceValid)
        {
            Singleton<BlackBoard>.Instance.LockEventSystem();
        }
    }

    public void UnlockInput()
    {
        if (!inputLocked)
        {
            return;
        }
        // The same steps as LockInput, in reverse. The singleton validity checks let this run
        // during teardown, when the managers may already be gone.
        inputLocked = false;

        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
            Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock--;
        }
        if (Singleton<BlackBoard>.IsInstanceValid)
        {
            Singleton<BlackBoard>.Instance.UnlockEventSystem();
        }
    }

    public void UnlockMissionTile()
    {
        // Returns when no mission tile has been recorded since Awake.
        if (lastMissionTile == null)
        {
            return;
        }
        List<TutorialTileLayerInfo> tiles = new List<TutorialTileLayerInfo>();
        // Finds the mission tile's current cell on the board and unlocks only that cell.
        TutorialTileLayerInfo tile = this.SearchTutorialLayerInfo(lastMissionTile);
        tiles.Add(tile);
        this.UnlockTiles(tiles);
    }

    public SWConnectionSpawner GetConnectionSpawner()
    {
        if (connectionSpawner == null)
        {
            // FindObjectOfType searches the loaded scene, so the lookup is repeated on every call
            // until an instance exists.
            connectionSpawner = FindObjectOfType<SWConnectionSpawner>();
        }
        return connectionSpawner;
    }
    #endregion

    #region Protected methods
    private bool InitializeBoard(TutorialBoardConfig tutorialBoardConfig)
    {
        // Same config as the current one: the earlier setup is kept, including event wiring, the
        // involved list and the auxiliary tile.
        if (currentTutorialBoardConfig != null && currentTutorialBoardConfig == tutorialBoardConfig)
        {
            return true;
        }

        if (tutorialBoardConfig == null || tutorialBoardConfig.tutorialTileToMove == null)
        {
            Debug.LogWarning("[TutorialBoardController] Wrong configuration. Empty configuarion");
            return false;
        }
        currentTutorialBoardConfig = tutorialBoardConfig;

        // Removing the handlers before re-adding them keeps only one path subscribed, and never
        // twice, across config changes.
        Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;

        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;

        allInvolvedTiles = new List<AbstractTile>();
        smallMatchDestroyedCount = 0;

        // Configs with two or more tutorial tiles are detected as whole matches through
        // OnDestroyMatch. Smaller ones count individual tile destructions and watch swaps instead.
        if (tutorialBoardConfig.tutorialTiles.Count >= 2)
        {
            Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
        }
        else
        {
            Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
            Match3TurnDirector.OnNewMove += HandleOnNewMove;
        }

        CollectAllTilesInvolved(tutorialBoardConfig);

        // Must run after CollectAllTilesInvolved, and the result replaces the field it shadows by
        // name.
        auxMatchTile = SetAuxiliarTileForMatch(tutorialBoardConfig);

        return true;
    }

    private void CollectAllTilesInvolved(TutorialBoardConfig tutorialBoardConfig)
    {
        // Returns without touching the list when Match3Manager is gone.
        if (!Singleton<Match3Manager>.IsInstanceValid)
        {
            return;
        }

        this.allInvolvedTiles.Clear();
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        foreach (TutorialTile currentTile in tutorialBoardConfig.tutorialTiles)
        {
            // Tiles are read per cell. An empty cell adds a null entry.
            allInvolvedTiles.Add(boardData[currentTile.row, currentTile.col].Tile);
        }

        allInvolvedTiles.Add(boardData[tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col].Tile);
    }

    /// <summary>
    /// Sets the tile contiguous to the movement tile in the direction to go.
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    /// <returns></returns>
    private AbstractTile SetAuxiliarTileForMatch(TutorialBoardConfig tutorialBoardConfig)
    {
        AbstractTile tileToMove;
        DirectionToMoveTile direction;

        AbstractTile auxMatchTile = null;

        // The tile is read at the configured cell, and the direction comes from the config, not
        // from the board.
        tileToMove = Singleton<Match3Manager>.Instance.boardData[tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col].Tile;
        direction = tutorialBoardConfig.tutorialTileToMove.dir;

        if (tileToMove == null)
        {
            return null;
        }

        PossibleMatch auxPossibleMatch = GeneratePossibleMatch(tutorialBoardConfig);

        if (auxPossibleMatch == null || auxPossibleMatch.matcheableTiles == null)
        {
            return null;
        }

        Match3BoardPiece toMovePiece = tileToMove.BoardPiece as Match3BoardPiece;

        if (toMovePiece == null || toMovePiece.neighbors == null)
        {
            return null;
        }

        Match3BoardPiece auxPiece = null;

        // An auxiliary tile is only picked when the generated match holds at least two matcheable
        // tiles.
        if (auxPossibleMatch.matcheableTiles.Count >= 2)
        {
            switch (direction)
            {
                case DirectionToMoveTile.Up:
                    // Neighbours are indexed clockwise from the top: 0 up, 2 right, 4 down, 6
                    // left. The auxiliary tile is the one the moved tile swaps into.
                    auxPiece = toMovePiece.neighbors[0];
                    break;
                case DirectionToMoveTile.Right:
                    auxPiece = toMovePiece.neighbors[2];
                    break;
                case DirectionToMoveTile.Down:
                    auxPiece = toMovePiece.neighbors[4];
                    break;
                case DirectionToMoveTile.Left:
                    auxPiece = toMovePiece.neighbors[6];
                    break;
            }
        }


        // A missing neighbour in the move direction, or an edge of the board, leaves no auxiliary
        // tile.
        if (auxPiece == null)
        {
            return null;
        }

        auxMatchTile = auxPiece.Tile;
        return auxMatchTile;
    }

    /// <summary>
    /// Generates a specific match to calc positions
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    /// <returns></returns>
    private PossibleMatch GeneratePossibleMatch(TutorialBoardConfig tutorialBoardConfig)
    {
        // The list holds the tutorial tiles followed by the tile to move, the same order as
        // allInvolvedTiles.
        List<AbstractTile> matchTiles = new List<AbstractTile>();

        AbstractTile tileToMove;
        DirectionToMoveTile direction;

        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        foreach (TutorialTile currentTile in tutorialBoardConfig.tutorialTiles)
        {
            matchTiles.Add(boardData[currentTile.row, currentTile.col].Tile);
        }

        tileToMove = boardData[tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col].Tile;
        matchTiles.Add(tileToMove);

        direction = tutorialBoardConfig.tutorialTileToMove.dir;

        // A new PossibleMatch is built on every call from the live board. Nothing is cached.
        PossibleMatch possibleMatch = new PossibleMatch(matchTiles, tileToMove, direction);
        return possibleMatch;
    }

    /// <summary>
    /// Searches the tutorial info from a specific tile
    /// </summary>
    /// <returns>Info</returns>
    private TutorialTileLayerInfo SearchTutorialLayerInfo(AbstractTile tile)
    {
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
        // Linear scan of the whole board. The first cell holding the tile wins, and null is
        // returned when the tile is not on the board.
        for (int row = 0; row < boardData.numRows; row++)
        {
            for (int col = 0; col < boardData.numColumns; col++)
            {
                // Null pieces are skipped, so holes in the board layout are never dereferenced.
                if (boardData[row, col] == null)
                {
                    continue;
                }

                if (boardData[row, col].Tile == tile)
                {
                    return new TutorialTileLayerInfo(row, col);
                }
            }
        }

        return null;
    }

    private List<Vector3> GetTilesInfoPosition(List<TutorialTileLayerInfo> tiles)
    {
        if (tiles == null)
        {
            return null;
        }

        List<Vector3> positions = new List<Vector3>();
        Vector3 position;
        TutorialTileLayerInfo currentTileInfo;
        for (int i = 0; i < tiles.Count; i++)
        {
            currentTileInfo = tiles[i];
            if (currentTileInfo == null)
            {
                continue;
            }

            // An unreachable cell adds Vector3.zero instead of being dropped. Only null infos are
            // skipped.
            position = GetTileInfoPosition(currentTileInfo);
            positions.Add(position);
        }

        return positions;
    }

    private Vector3 GetTileInfoPosition(TutorialTileLayerInfo tileInfo)
    {
        if (tileInfo == null)
        {
            return Vector3.zero;
        }

        AbstractBoardPiece boardPiece;
        boardPiece = GetBoardPiece(tileInfo.row, tileInfo.col);

        if (boardPiece == null)
        {
            return Vector3.zero;
        }

        return boardPiece.transform.position;
    }

    private AbstractBoardPiece GetBoardPiece(int row, int col)
    {
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        // Coordinates outside the board, or a missing board, give null instead of an index error.
        if (boardData == null || row < 0 || row >= boardData.numRows || col < 0 || col >= boardData.numColumns)
        {
            return null;
        }

        return boardData[row, col];
    }

    /// <summary>
    /// Changes the direct neighbours to prevent wrong matches
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    /// <param name="permanentTiles"></param>
    /// <param name="iterations"></param>
    private void AutoCorrectNeighborTilesOfMatchIterate(TutorialBoardConfig tutorialBoardConfig, List<AbstractTile> permanentTiles, List<AbstractTile> extraTiles, int iterations)
    {
        List<AbstractTile> newASuspectTiles;

        for (int i = 0; i < iterations; i++)
        {
            // Tiles returned by one pass are added to permanentTiles, so the next pass leaves them
            // alone and checks around them.
            newASuspectTiles = AutoCorrectNeighborTilesOfMatch(tutorialBoardConfig, permanentTiles, extraTiles);
            permanentTiles.AddRange(newASuspectTiles);
        }
    }

    /// <summary>
    /// Returns if exists a wrong and unnecessary match created with 
    /// </summary>
    /// <param name="tutorialBoardConfig"></param>
    /// <param name="permanentTiles"></param>
    private List<AbstractTile> AutoCorrectNeighborTilesOfMatch(TutorialBoardConfig tutorialBoardConfig, List<AbstractTile> permanentTiles, List<AbstractTile> extraTiles)
    {
        List<AbstractTile> auxAffectedTiles = new List<AbstractTile>();

        AbstractTile tileTemp;
        Match3BoardPiece auxiliarBoardPiece = null;
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        // Find matches
        foreach (AbstractTile auxSuspectsTiles in permanentTiles)
        {
            if (auxSuspectsTiles == auxMatchTile)
            {
                continue;
            }

            // Tiles without a board piece, or that cannot carry a colour, are only logged.
            if (auxSuspectsTiles.BoardPiece != null && auxSuspectsTiles.canHaveColor)
            {
                auxiliarBoardPiece = auxSuspectsTiles.BoardPiece as Match3BoardPiece;

                // Even indices 0, 2, 4 and 6 are the four orthogonal neighbours. Diagonals cannot
                // form a line match.
                for (int i = 0; i < 8; i += 2)
                {
                    // Only foreign normal tiles are candidates. Permanent tiles, extra tiles and
                    // non-normal tile types are never replaced.
                    if (auxiliarBoardPiece.neighbors[i] != null && auxiliarBoardPiece.neighbors[i].Tile != null && !permanentTiles.Contains(auxiliarBoardPiece.neighbors[i].Tile))
                    {
                        if (auxiliarBoardPiece.neighbors[i].Tile.tileColor == auxTileColor || auxiliarBoardPiece.neighbors[i].Tile.tileColor == tutorialColor)
                        {
                            if (auxiliarBoardPiece.neighbors[i].Tile.tileType == (int)TileType.NORMAL && !extraTiles.Contains(auxiliarBoardPiece.neighbors[i].Tile))
                            {
                                // Around tutorial tiles other than the move tile, a neighbour of
                                // the tutorial colour is recoloured while avoiding only the
                                // tutorial colour. In every other case, both the tutorial and the
                                // auxiliary colours are avoided. Example: with tutorialColor 2 and
                                // auxTileColor 4, a colour 2 neighbour of a tutorial tile may
                                // become 4, but a colour 4 neighbour of the move tile may become
                                // neither 2 nor 4.
                                if (auxSuspectsTiles != boardData[tutorialBoardConfig.tutorialTileToMove.row, tutorialBoardConfig.tutorialTileToMove.col].Tile && auxiliarBoardPiece.neighbors[i].Tile.tileColor == tutorialColor)
                                {
                                    tileTemp = ReplaceTileWithOtherColorTile(auxiliarBoardPiece.neighbors[i].Tile, tutorialColor, -1);

                                    if (tileTemp != null)
                                    {
                                        auxAffectedTiles.Add(tileTemp);
                                    }
                                }
                                else if (auxiliarBoardPiece.neighbors[i].Tile.tileColor == auxTileColor || auxiliarBoardPiece.neighbors[i].Tile.tileColor == tutorialColor)
                                {
                                    tileTemp = ReplaceTileWithOtherColorTile(auxiliarBoardPiece.neighbors[i].Tile, tutorialColor, auxTileColor);
                                    if (tileTemp != null)
                                    {
                                        auxAffectedTiles.Add(tileTemp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.Log("There is a floating tile: " + auxSuspectsTiles);
            }
        }

        // Second stage: neighbours of the auxiliary tile are recoloured away from both colours,
        // since after the swap it sits where the move tile was.
        if (auxMatchTile != null && auxMatchTile.BoardPiece != null && auxMatchTile.canHaveColor)
        {
            auxiliarBoardPiece = auxMatchTile.BoardPiece as Match3BoardPiece;

            for (int i = 0; i < 8; i += 2)
            {
                if (auxiliarBoardPiece.neighbors[i] != null && auxiliarBoardPiece.neighbors[i].Tile != null && !permanentTiles.Contains(auxiliarBoardPiece.neighbors[i].Tile))
                {
                    if (auxiliarBoardPiece.neighbors[i].Tile.tileColor == auxTileColor || auxiliarBoardPiece.neighbors[i].Tile.tileColor == tutorialColor)
                    {
                        if (auxiliarBoardPiece.neighbors[i].Tile.tileType == (int)TileType.NORMAL && !extraTiles.Contains(auxiliarBoardPiece.neighbors[i].Tile))
                        {
                            tileTemp = ReplaceTileWithOtherColorTile(auxiliarBoardPiece.neighbors[i].Tile, tutorialColor, auxTileColor);
                            if (tileTemp != null)
                            {
                                auxAffectedTiles.Add(tileTemp);
                            }
                        }
                    }
                }
            }
        }

        //Finds possible and unnecessary matches
        while (Singleton<Match3Manager>.Instance.logic.matchesFinder.FindMatches(true))
        {
            foreach (List<AbstractTile> auxMatch in Singleton<Match3Manager>.Instance.logic.matchesFinder.lastFoundAllMatchesCollection)
            {
                if (auxMatch.Count > 3)
                {
                    int auxIndex1, auxIndex2;
                    // auxIndex2 is drawn until it differs from auxIndex1. auxMatch.Count is
                    // greater than 3 here, so a second index always exists.
                    auxIndex1 = Random.Range(0, auxMatch.Count);
                    auxIndex2 = auxIndex1;

                    while (auxIndex1 == auxIndex2)
                    {
                        auxIndex2 = Random.Range(0, auxMatch.Count);
                    }

                    tileTemp = ReplaceTileWithOtherColorTile(auxMatch[auxIndex1], tutorialColor, auxTileColor);

                    if (tileTemp != null)
                    {
                        auxAffectedTiles.Add(tileTemp);
                    }

                    tileTemp = ReplaceTileWithOtherColorTile(auxMatch[auxIndex2], tutorialColor, auxTileColor);

                    if (tileTemp != null)
                    {
                        auxAffectedTiles.Add(tileTemp);
                    }
                }
                else
                {
                    tileTemp = ReplaceTileWithOtherColorTile(auxMatch[Random.Range(0, auxMatch.Count)], tutorialColor, auxTileColor);

                    if (tileTemp != null)
                    {
                        auxAffectedTiles.Add(tileTemp);
                    }
                }
            }
        }

        return auxAffectedTiles;
    }

    /// <summary>
    /// Replaces a tile with other with different color. 
    /// </summary>
    /// <param name="tileToReplace"></param>
    /// <param name="colorToAvoid"></param>
    /// <param name="secondaryColorToAvoid"></param>
    /// <returns>If returns null, the method has replaced a tile of minor counters. If return a valid tile, this was created by this method.</returns>
    private AbstractTile ReplaceTileWithOtherColorTile(AbstractTile tileToReplace, int colorToAvoid, int secondaryColorToAvoid = -1)
    {
        AbstractTile createdTile = null;
        Match3BoardPiece auxBoardPice = null;
        List<ColorCounter> auxColorCounter = new List<ColorCounter>();
        ColorCounter auxCounter = null;

        // Only colours counted below 10 can be picked. Starting from 10 gives the first eligible
        // colour something to beat.
        int auxValue = 10;

        if (tileToReplace.BoardPiece != null)
        {
            auxBoardPice = tileToReplace.BoardPiece as Match3BoardPiece;
        }

        // Colours are counted among the four orthogonal neighbours of the tile's cell.
        auxColorCounter = this.CountColors(auxBoardPice);

        // The strict comparison keeps the first colour in order 1..max among ties. Example: with
        // neighbours of colours 1, 1 and 2, avoiding 1 and with 5 colours, colour 3 wins with a
        // count of 0.
        foreach (ColorCounter auxColor in auxColorCounter)
        {
            if (auxColor.count < auxValue && auxColor.color != colorToAvoid && auxColor.color != secondaryColorToAvoid)
            {
                auxValue = auxColor.count;
                auxCounter = auxColor;
            }
        }

        // The tile is replaced only when the chosen colour has 0 or 1 neighbours of its own. In
        // other cases the tile stays as it is.
        if (auxCounter != null && auxCounter.count == 0)
        {
            tileToReplace.DestroyGameObject();
            // The tile is destroyed, and a normal tile of the chosen colour is spawned at the same
            // cell.
            Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(auxBoardPice.BoardPosition, (int)TileType.NORMAL, auxCounter.color, false);
        }
        else if (auxCounter != null && auxCounter.count == 1)
        {
            tileToReplace.DestroyGameObject();
            Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(auxBoardPice.BoardPosition, (int)TileType.NORMAL, auxCounter.color, false);
        }

        return createdTile;
    }

    private List<ColorCounter> CountColors(Match3BoardPiece auxPiece)
    {
        List<ColorCounter> auxColorCounter = new List<ColorCounter>();

        // One counter is made per colour index from 1 to maximumNumBoardColors. Neighbour tiles
        // with a colour outside that range are not counted.
        for (int colorIndex = 1; colorIndex <= Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors; colorIndex++)
        {
            auxColorCounter.Add(new ColorCounter(colorIndex));
        }

        // Each orthogonal neighbour tile is stored under the counter of its colour. Missing
        // neighbours and empty cells are skipped.
        for (int i = 0; i < 8; i += 2)
        {
            if (auxPiece.neighbors[i] != null && auxPiece.neighbors[i].Tile != null)
            {
                foreach (ColorCounter counter in auxColorCounter)
                {
                    if (counter.color == auxPiece.neighbors[i].Tile.tileColor)
                    {
                        counter.tilesOfColor.Add(auxPiece.neighbors[i].Tile);
                        break;
                    }
                }
            }
        }

        return auxColorCounter;
    }

    private void LockHints()
    {
        if (hintsLocked)
        {
            return;
        }
        // The hints controller is told to stop, with this controller as the owner of the request.
        Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, true);
        hintsLocked = true;
    }

    private void UnlockHints()
    {
        if (!hintsLocked)
        {
            return;
        }

        // When Match3Manager is already gone, hintsLocked stays true and no ShowHint is sent.
        if (!Singleton<Match3Manager>.IsInstanceValid)
        {
            return;
        }

        Singleton<Match3Manager>.Instance.hintsController.ShowHint(this, true);
        hintsLocked = false;
    }

    private void LaunchHandAnimationMatch(TutorialBoardConfig tutorialBoardConfig)
    {
        if (handHelperConfig.helperHand == null)
        {
            return;
        }

        Animator animator = handHelperConfig.helperHand.GetComponent<Animator>();
        if (animator == null)
        {
            return;
        }

        string triggerName = null;
        // The animation trigger is chosen from the match direction. A direction outside the four
        // cases, or an empty trigger name, sets no trigger.
        switch (Singleton<TutorialBoardController>.Instance.GetMatchDirection(tutorialBoardConfig))
        {
            case DirectionToMoveTile.Up:
                triggerName = handHelperConfig.handUpAnimTriggerName;
                break;
            case DirectionToMoveTile.Right:
                triggerName = handHelperConfig.handRightAnimTriggerName;
                break;
            case DirectionToMoveTile.Down:
                triggerName = handHelperConfig.handDownAnimTriggerName;
                break;
            case DirectionToMoveTile.Left:
                triggerName = handHelperConfig.handLeftAnimTriggerName;
                break;
        }

        if (!string.IsNullOrEmpty(triggerName))
        {
            animator.SetTrigger(triggerName);
        }
    }

    private void LaunchHandAnimationSingle()
    {
        if (handHelperConfig.helperHand == null)
        {
            return;
        }

        Animator animator = handHelperConfig.helperHand.GetComponent<Animator>();
        if (animator == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(handHelperConfig.handSingleAnimTriggerName))
        {
            animator.SetTrigger(handHelperConfig.handSingleAnimTriggerName);
        }
    }

    /// <summary>
    /// Sets DOTween info
    /// </summary>
    /// <param name="positions">Movement order</param>
    private Sequence LaunchHandAnimationDoTween(List<Vector3> positions, Transform target, float stepSpeed)
    {
        if (handHelperConfig == null || positions == null)
        {
            return null;
        }

        Animator animator = handHelperConfig.helperHand.GetComponent<Animator>();
        if (animator == null)
        {
            return null;
        }
        // The show trigger is fired before the movement starts, so the hand appears and then
        // follows the path.
        animator.SetTrigger(handHelperConfig.handShowAnimTriggerName);

        Sequence seq = DOTween.Sequence();

        Vector3 position;
        // Moves are appended one after another from index 1, so the hand travels the path point by
        // point from where it was placed.
        for (int i = 1; i < positions.Count; i++)
        {
            position = positions[i];
            seq.Append(target.DOMove(position, stepSpeed));
        }

        // -1 makes the sequence loop without end until StopHelperHand kills it.
        seq.SetLoops(-1);
        seq.Play();
        return seq;
    }

    private void StopAllTutorials()
    {
        TutorialsManager tutorialManager = GetTutorialManager();
        if (tutorialManager == null)
        {
            return;
        }

        tutorialManager.StopCurrentTutorials();
    }

    protected TutorialsManager GetTutorialManager()
    {
        // Returns null when the app manager singleton is not valid, for example during teardown.
        if (Singleton<ObnoNex.AppManager.DordaTo>.IsInstanceValid)
        {
            return Singleton<ObnoNex.AppManager.DordaTo>.Instance.tutorialsManager;
        }
        return null;
    }

    private IEnumerator AutoStartHelperHand()
    {
        yield return new WaitForSeconds(handHelperConfig.autoStartTime);
        // Relaunches only if no full stop happened meanwhile and a config is still current. The
        // hand returns to the stored config's match, even when it was last shown for a single tile
        // or a path.
        if (helperHandPlaying && currentTutorialBoardConfig != null)
        {
            LaunchMatchHelperHand(currentTutorialBoardConfig);
        }
    }

    private T GetBoardController<T>() where T : AbstractBoardController
    {
        // The first controller of type T on the active board wins. Null is returned when there is
        // none.
        foreach (AbstractBoardController abc in Singleton<Match3Manager>.Instance.ActiveBoard.abstractBoardControllers)
        {
            if (abc is T)
            {
                return abc as T;
            }
        }

        return null;
    }

    private void ActivateTutorialsCamera()
    {
        if (cameraActive)
        {
            return;
        }
        cameraActive = true;

        if (tutorialsCamera != null)
        {
            tutorialsCamera.gameObject.SetActive(true);
        }
    }

    private void DeactivateTutorialsCamera()
    {
        if (!cameraActive)
        {
            return;
        }
        cameraActive = false;

        if (tutorialsCamera != null)
        {
            tutorialsCamera.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Handlers

    /// <summary>
    /// Invoke MatchDone if this is the tile it's the same in the config. Could be 3 or more.
    /// </summary>
    /// <param name="match"></param>
    private void HandleOnDestroyMatch(List<AbstractTile> match)
    {
        bool doTutorialCheck = false;
        // The event fires only if every involved tile is in the destroyed match. Example: with
        // involved tiles A, B and C, a match [A, B, C, D] fires OnMatchDone but [A, B, X] does
        // not. An empty involved list fires nothing.
        foreach (AbstractTile tile in allInvolvedTiles)
        {
            if (match.Contains(tile))
            {
                doTutorialCheck = true;
            }
            else
            {
                doTutorialCheck = false;
                break;
            }
        }

        if (doTutorialCheck)
        {
            OnMatchDone();
        }

        // Once any match is destroyed during a tutorial group, input is locked whether or not it
        // was the tutorial match.
        if (!string.IsNullOrEmpty(currentGroupId))
        {
            LockInput();
        }
    }

    /// <summary>
    /// Invoke MatchDone if this is the tile it's the same in the config. Only valid for 1 and 2 matches.
    /// </summary>
    /// <param name="tile"></param>
    private void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        // The check is handed to the turn director as the callback of a destroy-turn lock owned by
        // this controller, not run right away.
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, delegate
        {
            TileDestroyed(tile);
        });
    }

    private void TileDestroyed(AbstractTile tile)
    {
        // Example: with one tutorial tile plus the move tile, destroying both brings the count to
        // 2 and raises OnMatchDone.
        if (allInvolvedTiles.Contains(tile))
        {
            smallMatchDestroyedCount++;
        }

        if (smallMatchDestroyedCount >= 2)
        {
            OnMatchDone();
        }
    }

    /// <summary>
    /// Only length 2 matches
    /// </summary>
    /// <param name="arg1">Firs aw tile</param>
    /// <param name="arg2">Second raw tile</param>
    private void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        // Like the destroy path, the check runs as the callback of a move-turn lock owned by this
        // controller.
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0, delegate
        {
            NewMove(arg1, arg2);
        });
    }

    private void NewMove(AbstractTile arg1, AbstractTile arg2)
    {
        if (allInvolvedTiles.Contains(arg1) && allInvolvedTiles.Contains(arg2))
        {
            OnSwitchDone();
        }
        // The move turn locked in HandleOnNewMove is released here, whether or not the swap
        // belonged to the tutorial.
        Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
    }

    /// <summary>
    /// Deactivates the helper hand
    /// </summary>
    private void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2)
    {
        // Any user swap hides the hand but keeps its auto-restart, so it can reappear if the
        // player stalls.
        AutoStopHelperHand();
    }

    /// <summary>
    /// Closes running tutorials
    /// </summary>
    private void HandleOnWinGame()
    {
        // The handler removes itself so the tutorials are stopped only once per subscription. The
        // lose handler below does the same.
        Match3Logic.OnWinGame -= HandleOnWinGame;
        this.StopAllTutorials();
    }

    /// <summary>
    /// Closes running tutorials
    /// </summary>
    private void HandleOnLoseGame()
    {
        Match3Logic.OnLoseGame -= HandleOnLoseGame;
        this.StopAllTutorials();
    }

    private void HandleOnChangeGroupId(string groupId)
    {
        currentGroupId = groupId;
    }

    /// <summary>
    /// Locks or unlocks input depending on the item and the current group, and activates the tutorials camera
    /// </summary>
    /// <param name="tutorialItem"></param>
    private void HandleOnPlayTutorialItem(AbstractTutorialItem tutorialItem)
    {
        // Input is locked only for items that protect input while a group is running. Any other
        // item unlocks it.
        if (tutorialItem.protectInputInGroup && !string.IsNullOrEmpty(currentGroupId))
        {
            LockInput();
        }
        else
        {
            UnlockInput();
        }
        // The camera is switched on for every played item. The flag guard makes repeated calls
        // cheap.
        this.ActivateTutorialsCamera();
    }

    /// <summary>
    /// Locks or unlocks input depending on the item and the current group, and deactivates the tutorials camera
    /// </summary>
    /// <param name="tutorialItem"></param>
    private void HandleOnStopTutorialItem(AbstractTutorialItem tutorialItem)
    {
        if (tutorialItem.protectInputInGroup && !string.IsNullOrEmpty(currentGroupId))
        {
            LockInput();
        }
        else
        {
            UnlockInput();
        }
        // Stopping an item turns the tutorials camera off. The pre-stop handler below only settles
        // input and leaves the camera as it is.
        this.DeactivateTutorialsCamera();
    }

    /// <summary>
    /// Locks or unlocks input depending on the item and the current group
    /// </summary>
    /// <param name="tutorialItem"></param>
    private void HandleOnPreStopedTutorialItem(AbstractTutorialItem tutorialItem)
    {
        if (tutorialItem.protectInputInGroup && !string.IsNullOrEmpty(currentGroupId))
        {
            LockInput();
        }
        else
        {
            UnlockInput();
        }
    }

    /// <summary>
    /// These three flags only ever go from false to true in this class and can be read by tutorial
    /// steps waiting on level progress.
    /// </summary>
    private void HandleOnLevelLoaded() { levelLoaded = true; }

    private void HandleOnShowBoard(float arg1, float arg2) { boardShowed = true; }

    private void HandleOnStartGame(int boardNum) { startedGame = true; }

    private void HandleOnAddedTutorialItems(List<AbstractTutorialItem> tutorialItems)
    {
        // Unsubscribes on the first call, so only the first batch of added items switches the
        // camera on.
        TutorialsManager.OnAddedTutorialItems -= HandleOnAddedTutorialItems;
        this.ActivateTutorialsCamera();
    }

    private void HandleOnRemovedTutorialItems(List<AbstractTutorialItem> tutorialItems)
    {
        // The camera stays on while the tutorials manager still holds registered items. It is
        // switched off, and the handler removed, when the last one goes.
        if (!Singleton<ObnoNex.AppManager.DordaTo>.Instance.tutorialsManager.HasRegisters())
        {
            TutorialsManager.OnRemovedTutorialItems -= HandleOnRemovedTutorialItems;
            this.DeactivateTutorialsCamera();
        }
    }

    private void HandleOnCreated(MissionTile missionTile)
    {
        // Unsubscribing right away means only the first mission tile created after Awake is kept
        // for UnlockMissionTile.
        MissionTile.OnCreated -= HandleOnCreated;
        lastMissionTile = missionTile;
    }
    #endregion
}
