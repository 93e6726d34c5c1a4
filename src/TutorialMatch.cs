/*
 * Runs one scripted match-3 tutorial step. It places tiles of a single colour on the board along
 * with a tile the player has to move, and it can recolour nearby tiles so that no other match
 * forms around them. It darkens the board, keeps the involved tiles drawn above the darkness and
 * freezes every other tile. LaunchTutorial spawns the setup unless the board-prepared event
 * already did, collects the involved tiles and starts LogicChain. LogicChain shows a popup, an
 * animated hand and a hint, then polls each frame until an event handler marks the match done.
 * FinishTutorial or the popup's exit animation then sets the flag that IsFinished reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using UnityEngine;

/// <summary>
/// Inspector fields configure the setup. Private fields hold runtime state shared by the spawn
/// step, the coroutines and the event handlers, and Awake resets them.
/// </summary>
public class TutorialMatch : AbstractTutorial {
    //Darkness
    public GameObject darknessPrefab;
    //Helpers
    public GameObject helperHand;
    /// <summary>
    /// When true, LogicChain opens a second popup with endTutorialPopUpText after the match, and
    /// the tutorial only finishes once that popup has been backed out of and its exit animation has
    /// ended.
    /// </summary>
    public bool hasSecondTutorialPopUp;
    /// <summary>
    /// When true, HighlightTile also raises the sprites under each highlighted tile's board piece,
    /// not just the tile's own sprites.
    /// </summary>
    public bool highlightBoardPieces = true;
    /// <summary>
    /// Seconds for each leg of the hand animation. A full out-and-back loop takes twice this, so
    /// 0.5 gives one second per loop.
    /// </summary>
    public float handAnimTime = 0.5f;
    /// <summary>
    /// Passed as the first entry of the first popup's view configuration, with
    /// secInformativePopUpText as the second entry.
    /// </summary>
    public string informativePopUpText = "TEXTO";
    public string secInformativePopUpText = string.Empty;
    /// <summary>
    /// The only entry in the view configuration of the second popup.
    /// </summary>
    public string endTutorialPopUpText = "TEXTO";
    //Interaction
    public bool manageInputEnable = true;
    /// <summary>
    /// Passed negated as the third entry of the first popup's view configuration.
    /// </summary>
    public bool lockPopupUntilMatch = true;
    //Match
    [Space(5)] [Header("Tutorial match configuration")]
    public bool useRandomColor = true;
    /// <summary>
    /// Colour used for every tutorial tile when useRandomColor is false. Otherwise a random colour
    /// from 1 to the board maximum is chosen.
    /// </summary>
    [Colors]
    public int specificColor;
    /// <summary>
    /// Positions, tile types and blocker layer counts of the fixed tiles. Their count also decides
    /// how completion is detected, as set up in LaunchTutorial.
    /// </summary>
    public List<TutorialTile> tutorialTiles;
    /// <summary>
    /// Position, tile type and swap direction of the tile the player has to move. It is also
    /// spawned in the tutorial colour.
    /// </summary>
    public TutorialTileToMove tutorialTileToMove;
    /// <summary>
    /// Positions of further tiles drawn above the darkness. Tiles found there before spawning are
    /// also exempt from neighbour recolouring.
    /// </summary>
    public List<ExtraTutorialTile> extraTilesToHighlight;
    /// <summary>
    /// Enables recolouring of the swap partner and of neighbouring tiles in
    /// SpawnAndProtectTutorialMatch.
    /// </summary>
    public bool hasAutoCorrectNeighborTiles;

    /// <summary>
    /// Darkness overlay instances, destroyed in FinishTutorial.
    /// </summary>
    List<GameObject> darkness;
    /// <summary>
    /// The tiles at the tutorial positions in list order, followed by the tile to move, read from
    /// the board after spawning. They drive the completion checks, the exceptions in LockBoard and
    /// the highlighting.
    /// </summary>
    List<AbstractTile> allInvolvedTiles;
    /// <summary>
    /// Built in SetAuxiliarTileForMatch. LockBoard, the helper hand and the hint all read it, so it
    /// must exist before LogicChain runs.
    /// </summary>
    PossibleMatch possibleMatch;
    /// <summary>
    /// Tiles frozen by LockBoard together with their earlier flags, which UnLockBoard restores.
    /// </summary>
    List<OriginalLockedTileValues> originalLockedTiles;
    /// <summary>
    /// The tile that the moved tile swaps with. It is null when the possible match has fewer than
    /// two matchable tiles.
    /// </summary>
    AbstractTile auxMatchTile;
    /// <summary>
    /// Renderers raised by 100, each of which UnLockBoard lowers by 100 once per entry.
    /// </summary>
    List<SpriteRenderer> highlightedSprites;
    /// <summary>
    /// Looping hand tween, kept so StopHelperHand can kill it.
    /// </summary>
    Sequence handSequence;

    /// <summary>
    /// Set by the first back event from the tutorial popup. The next back event sets
    /// endTutorialPopUpIsFinished instead.
    /// </summary>
    bool informativePopUpIsFinished;
    bool endTutorialPopUpIsFinished;
    /// <summary>
    /// Both popups are opened with this same id, so back and animation events can only tell them
    /// apart through the flags above.
    /// </summary>
    WindowId tutorialPopUpId;

    /// <summary>
    /// Polled each frame by WaitForMatchToBeCompleted, and set by HandleOnDestroyMatch or
    /// TileDestroyed.
    /// </summary>
    bool isTutorialMatchDone;
    /// <summary>
    /// Counts destroyed involved tiles, in the detection path used with fewer than two tutorial
    /// tiles.
    /// </summary>
    int smallMatchDestroyedCount;

    /// <summary>
    /// Prevents spawning the setup twice, since both LaunchTutorial and the board-prepared event
    /// can trigger it.
    /// </summary>
    bool hasSpawnedTutorialMatch;
    /// <summary>
    /// The colour of every spawned tutorial tile, and the swap partner's colour after any respawn.
    /// Neighbour correction avoids both colours.
    /// </summary>
    int tutorialColor, auxTileColor;

    /// <summary>
    /// Returned by IsFinished. Set when FinishTutorial finds no tutorial popup open, or when the
    /// last popup's exit animation ends.
    /// </summary>
    bool tutorialFinished = false;

    /// <summary>
    /// Resets runtime state and subscribes to the board-prepared event, so the setup is spawned
    /// whenever the board becomes ready before LaunchTutorial runs.
    /// </summary>
    void Awake() {
        darkness = new List<GameObject>();
        allInvolvedTiles = new List<AbstractTile>();
        originalLockedTiles = new List<OriginalLockedTileValues>();
        auxMatchTile = null;

        highlightedSprites = new List<SpriteRenderer>();

        informativePopUpIsFinished = false;
        endTutorialPopUpIsFinished = false;
        tutorialPopUpId = WindowId.TutorialPopup;

        isTutorialMatchDone = false;
        smallMatchDestroyedCount = 0;

        hasSpawnedTutorialMatch = false;

        BoardShuffleController.OnBoardPreparedToWork += HandleOnBoardPreparedToWork;
    }

    /// <summary>
    /// Detaches every handler, including the window animation handler that FinishTutorial leaves
    /// attached. The window manager is checked first because it may already be gone when this
    /// object is destroyed.
    /// </summary>
    void OnDestroy() {
        BoardShuffleController.OnBoardPreparedToWork -= HandleOnBoardPreparedToWork;
        Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        if (Singleton<WindowManager>.IsInstanceValid) {
            Singleton<WindowManager>.Instance.OnBack -= HandleOnBack;
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
        }
        StopAllCoroutines();
    }

    #region Initial configuration 

    /// <summary>
    /// With two or more tutorial tiles, a single destroyed match must contain every involved tile.
    /// Otherwise two destroyed involved tiles are enough, and new moves are also watched so the
    /// hand can be hidden. CollectAllTilesInvolved must run after spawning, because it reads
    /// whatever tiles now sit at the configured positions.
    /// </summary>
    public override void LaunchTutorial() {
        if (tutorialTiles.Count >= 2) {
            Match3Logic.OnDestroyMatch += HandleOnDestroyMatch;
        } else {
            Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
            Match3TurnDirector.OnNewMove += HandleOnNewMove;
        }
        Singleton<WindowManager>.Instance.OnBack += HandleOnBack;
        Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;

        if (!hasSpawnedTutorialMatch) {
            SpawnAndProtectTutorialMatch();
            BoardShuffleController.OnBoardPreparedToWork -= HandleOnBoardPreparedToWork;  
        }

        CollectAllTilesInvolved();

        // Incremented here and decremented in FinishTutorial, so the two calls must stay paired.
        // Input is enabled and disabled with this component as owner in the same paired way.
        Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock++;
        if (manageInputEnable) {
            Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
        }
        // Everything after this point runs frame by frame inside LogicChain.
        StartCoroutine(LogicChain());
    }

    /// <summary>
    /// Reverses LaunchTutorial: it shows hints again, releases the shuffle block and input, and
    /// drops the match, destroy, move and back handlers. The window animation handler stays
    /// attached so that the exit of a still-open tutorial popup can still set tutorialFinished.
    /// </summary>
    protected override void FinishTutorial() {
        Singleton<Match3Manager>.Instance.hintsController.ShowHint(this, true);
        Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock--;
        if (manageInputEnable) {
            Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
        }
        Match3Logic.OnDestroyMatch -= HandleOnDestroyMatch;
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        if (Singleton<WindowManager>.IsInstanceValid) {
            Singleton<WindowManager>.Instance.OnBack -= HandleOnBack;
        }
        // With no tutorial popup left to close, the tutorial ends here.
        if (!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.CurrentPopup == null || Singleton<WindowManager>.Instance.CurrentPopup.WindowId != tutorialPopUpId) {
            tutorialFinished = true;
        }
        // Removes the darkness overlay. LogicChain has already restored the sorting orders through
        // UnLockBoard before calling this.
        foreach (GameObject obj in darkness) {
            Destroy(obj);
        }

        // launchOnStart is inherited. When it is set, the game logic is told that one
        // start-of-game action is done for the active board's level position.
        if (launchOnStart) {
            Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.FinishOneActionAfterStartGame(Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition);
        }
    }

    /// <summary>
    /// Becomes true only through FinishTutorial or HandleWindowAnimationEnd.
    /// </summary>
    public override bool IsFinished() {
        return tutorialFinished;
    }

    #endregion

    #region Events 

    /// <summary>
    /// Spawns the setup once the board is prepared, then detaches itself so that a later board
    /// preparation cannot spawn it again.
    /// </summary>
    void HandleOnBoardPreparedToWork() {
        SpawnAndProtectTutorialMatch();
        BoardShuffleController.OnBoardPreparedToWork -= HandleOnBoardPreparedToWork;  
    }

    /// <summary>
    /// Marks the tutorial match done only when the destroyed match holds every involved tile. A
    /// match missing any of them, or an empty involved list, leaves the flag false. With involved
    /// tiles A, B and C, a match of A, B, C and D counts, but a match of A, B and D does not.
    /// </summary>
    void HandleOnDestroyMatch(List<AbstractTile> match) {
        var theMatchIsThis = false;
        foreach (AbstractTile tile in allInvolvedTiles) {
            //Find all pieces that belongs to this match. Invalid this match if any piece is not present in the match.
            if (match.Contains(tile)) {
                theMatchIsThis = true;        
            } else {
                theMatchIsThis = false;
                break;            
            }
        }
        //AND NOW FINISH THE TUTORIAL MATCH
        if (theMatchIsThis) {
            isTutorialMatchDone = true;
        }
    }

    /// <summary>
    /// Holds the turn director's move turn with this component as owner and passes NewMove as the
    /// callback, which releases the turn.
    /// </summary>
    void HandleOnNewMove(AbstractTile tileA, AbstractTile tileB) {
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () => {
            NewMove(tileA, tileB);
        });
    }

    /// <summary>
    /// Hides the hand once the player swaps two involved tiles. The unlock must run on every path,
    /// or the move turn stays held.
    /// </summary>
    void NewMove(AbstractTile tileA, AbstractTile tileB) {
        if (allInvolvedTiles.Contains(tileA) && allInvolvedTiles.Contains(tileB)) {
            StopHelperHand();
        }
        Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
    }

    /// <summary>
    /// Runs TileDestroyed inside a destroy-turn lock owned by this component.
    /// </summary>
    void HandleOnAnyTileDestroyed(AbstractTile tile) {
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () => {
            TileDestroyed(tile);
        });
    }

    /// <summary>
    /// Only back events leaving the tutorial popup count. The first one marks the informative popup
    /// finished, and every later one marks the end popup finished.
    /// </summary>
    void HandleOnBack(WindowManager.BackResult result, WindowId lastWindowId, WindowId currentWindowId) {
        if (tutorialPopUpId == lastWindowId) {
            if (!informativePopUpIsFinished) {
                informativePopUpIsFinished = true;
            } else {
                endTutorialPopUpIsFinished = true;
            }
        }
    }

    /// <summary>
    /// Because both popups share one id, the match flag and the second-popup flags decide which
    /// popup's exit finishes the tutorial.
    /// </summary>
    void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation) {
        if (window.WindowId == tutorialPopUpId && animation == GUIAnimationContext.Exit && isTutorialMatchDone && (!hasSecondTutorialPopUp || endTutorialPopUpIsFinished)) {
            // Only the exit of the last tutorial popup, after the match is done, sets this.
            tutorialFinished = true;
        }
    }

    /// <summary>
    /// Used with fewer than two tutorial tiles. With one tutorial tile, allInvolvedTiles holds two
    /// tiles, so both must be destroyed before the count reaches 2.
    /// </summary>
    void TileDestroyed(AbstractTile tile) {
        if (allInvolvedTiles.Contains(tile)
) {
            smallMatchDestroyedCount++;
        }

        if (smallMatchDestroyedCount >= 2) {
            isTutorialMatchDone = true;
        }
    }

    #endregion

    #region Configuration of the tutorial match

    /// <summary>
    /// Rebuilds the setup in board data. It replaces the tiles at each tutorial position and at the
    /// tile-to-move position with new tiles of one colour, finds the swap partner and, if enabled,
    /// recolours the surroundings. It must run before CollectAllTilesInvolved and LogicChain, which
    /// read the spawned tiles and possibleMatch.
    /// </summary>
    void SpawnAndProtectTutorialMatch() {
        List<AbstractTile> neighborTilesToCorrectColor = new List<AbstractTile>();
        List<AbstractTile> extraTilesThatShouldNotBeCorrrected = new List<AbstractTile>();
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        // Tiles already at the extra positions are collected before spawning, so that neighbour
        // correction leaves them alone.
        for (var i = 0; i < extraTilesToHighlight.Count; ++i) {
            if (boardData[extraTilesToHighlight[i].row, extraTilesToHighlight[i].col].Tile != null) {
                extraTilesThatShouldNotBeCorrrected.Add(boardData[extraTilesToHighlight[i].row, extraTilesToHighlight[i].col].Tile);
            }
        }

        //Instance the special tiles
        if (useRandomColor) {
            // Random.Range with int arguments excludes the upper bound, so with 5 board colours
            // this picks a value from 1 to 5.
            tutorialColor = UnityEngine.Random.Range(1, Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors + 1);
        } else {
            tutorialColor = specificColor;
        }

        for (var i = 0; i < tutorialTiles.Count; ++i) {
            AbstractTile spawnedTile = null;
            //Destroy the tiles that are in this location first
            if (boardData[tutorialTiles[i].row, tutorialTiles[i].col].Tile != null) {
                // The old tile is removed first so that the spawned tile takes its cell.
                boardData[tutorialTiles[i].row, tutorialTiles[i].col].Tile.DestroyGameObject();
            }
            //Spawn the tile
            spawnedTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(tutorialTiles[i].row, tutorialTiles[i].col), tutorialTiles[i].tileType, tutorialColor);
            // Blocker tiles receive the configured number of layers.
            if (spawnedTile is BlockerTile) {
                (spawnedTile as BlockerTile).NumLayers = tutorialTiles[i].layers;
            }
            // Metal gem blockers take the tutorial colour in one of two ways: as their default
            // colour, or, under level editor logic, through inner spawn data for a normal tile of
            // that colour.
            if (spawnedTile is MetalGemBlockerTile) {
                spawnedTile.tileColor = tutorialColor;
                if (!(spawnedTile as MetalGemBlockerTile).usesLevelEditorLogic) {
                    (spawnedTile as MetalGemBlockerTile).defaultTileColor = tutorialColor;
                } else {
                    (spawnedTile as MetalGemBlockerTile).hasInnerTileData = true;
                    (spawnedTile as MetalGemBlockerTile).spawnData.toSpawnType = 0; // ALWAYS NORMAL TILE
                    (spawnedTile as MetalGemBlockerTile).spawnData.toSpawnColor = tutorialColor;
                }
            }

            //Save this in the possible match
            neighborTilesToCorrectColor.Add(spawnedTile);
        }
        // Add the tile that should be moved
        if (boardData[tutorialTileToMove.row, tutorialTileToMove.col].Tile != null) {
            boardData[tutorialTileToMove.row, tutorialTileToMove.col].Tile.DestroyGameObject();
        }
        // The tile to move is spawned in the tutorial colour and joins the list of tiles that
        // neighbour correction must not change.
        neighborTilesToCorrectColor.Add(Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(tutorialTileToMove.row, tutorialTileToMove.col), tutorialTileToMove.tileType, tutorialColor));

        //Now the solution
        auxMatchTile = SetAuxiliarTileForMatch();
        // The aux tile may be null, so its colour is only read when it exists.
        if (auxMatchTile != null) {
            auxTileColor = auxMatchTile.tileColor;
        }

        //Correct neighbor tiles that would create an extra (or unexpected) match
        if (hasAutoCorrectNeighborTiles) {
            //Change the auxMatchTile color if needed
            // This avoids matching when the piece to move is spawned into the same position, but with another color
            if (auxMatchTile != null) {
                // A swap partner that shares the tutorial colour is respawned in its cell with a
                // different random colour, redrawn until it differs. The old object is destroyed
                // after the new tile is spawned.
                if (auxMatchTile.tileColor == tutorialColor) {
                    var previousAuxiliarTile = auxMatchTile;

                    auxTileColor = auxMatchTile.tileColor;
                    while(auxTileColor == tutorialColor) {
                        auxTileColor = UnityEngine.Random.Range(1, Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors + 1);
                    }
                    auxMatchTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(auxMatchTile.BoardPiece.BoardPosition, auxMatchTile.tileType, auxTileColor);
                    Destroy(previousAuxiliarTile.gameObject);
                }
                // Added so it is skipped as a neighbour of the tutorial tiles. Its own neighbours
                // are handled separately at the end of AutoCorrectNeighborTilesOfMatch.
                neighborTilesToCorrectColor.Add(auxMatchTile);
            }
            //Add the first automatic color that does not affect the tutorial
            AutoCorrectNeighborTilesOfMatch(neighborTilesToCorrectColor, extraTilesThatShouldNotBeCorrrected);
        }
        // Set last. LaunchTutorial and the board-prepared handler both check it.
        hasSpawnedTutorialMatch = true;
    }

    /// <summary>
    /// Recolours a tile based on its four orthogonal neighbours. Among colours 1 to the board
    /// maximum, minus the colours to avoid, it takes the first colour with the lowest count,
    /// scanning upward. If that lowest count is 0 or 1, the tile is replaced by a normal tile of
    /// that colour in the same cell; a higher count leaves the tile unchanged. For example, with
    /// colours 1 to 4 and avoiding 1 and 2, counts of 1 for colour 3 and 0 for colour 4 choose
    /// colour 4.
    /// </summary>
    private AbstractTile ReplaceTileWithOtherColorTile(AbstractTile tileToReplace, int colorToAvoid, int secondaryColorToAvoid = -1) {
        AbstractTile theNewTileSpawned = null;

        Match3BoardPiece auxPiece = null;
        if (tileToReplace.BoardPiece != null) {
            auxPiece = tileToReplace.BoardPiece as Match3BoardPiece;
        }

        List<ColorCounter> countOfColors = CountColors(auxPiece);
        ColorCounter smallestColor = null;
        int smallestValue = 10;
        foreach (ColorCounter count in countOfColors) {
            if (count.count < smallestValue && count.color != colorToAvoid && count.color != secondaryColorToAvoid) {
                smallestValue = count.count;
                smallestColor = count;
            }
        }
        // smallestColor stays null when every colour is excluded, for example with only one or two
        // board colours; the tile is then left as it is.
        if (smallestColor != null && smallestColor.count == 0) {
            //Destroy this tile and replace it with one with no matches possible
            tileToReplace.DestroyGameObject();
            Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(auxPiece.BoardPosition, 0, smallestColor.color);
        } else if (smallestColor != null && smallestColor.count == 1) {
            //Just change the correct color
            Destroy(tileToReplace.gameObject); 
            Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(auxPiece.BoardPosition, 0, smallestColor.color);
        }
        return theNewTileSpawned;
    }

    /// <summary>
    /// Returns one counter for each board colour from 1 to the maximum. Tiles among the up, right,
    /// down and left neighbours (indices 0, 2, 4, 6) are sorted into these counters. A neighbour
    /// whose colour has no counter is ignored.
    /// </summary>
    private List<ColorCounter> CountColors(Match3BoardPiece auxPiece) {
        List<ColorCounter> countOfColors = new List<ColorCounter>();
        // Prepare a list to measure the colors of this
        for (var i = 1; i <= Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors; ++i) {
            countOfColors.Add(new ColorCounter(i));
        }
        // we iterate only over the directly adjacent tiles.
        for (var i = 0; i < 8; i = i + 2) {
            if (auxPiece.neighbors[i] != null && auxPiece.neighbors[i].Tile != null) {
                foreach (ColorCounter count in countOfColors) {
                    if (count.color == auxPiece.neighbors[i].Tile.tileColor) {
                        count.tilesOfColor.Add(auxPiece.neighbors[i].Tile);
                        break;
                    }
                }
            }
        }
        return countOfColors;
    }

    /// <summary>
    /// Looks up the freshly spawned tiles through board data and builds possibleMatch from them,
    /// the tile to move and its direction. When at least two tiles can match, it returns the
    /// neighbour in the move direction, using indices 0, 2, 4 and 6 for up, right, down and left.
    /// That neighbour is the tile the moved tile swaps with; otherwise the result is null.
    /// </summary>
    private AbstractTile SetAuxiliarTileForMatch() {
        AbstractTile theNewTileSpawned = null;
        List<AbstractTile> involvedTiles = new List<AbstractTile>();
        AbstractTile toMoveTile;
        DirectionToMoveTile directionToGo;

        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
        for (var i = 0; i < tutorialTiles.Count; ++i) {
            involvedTiles.Add(boardData[tutorialTiles[i].row, tutorialTiles[i].col].Tile);
        }
        toMoveTile = boardData[tutorialTileToMove.row, tutorialTileToMove.col].Tile;
        involvedTiles.Add(toMoveTile);
        directionToGo = tutorialTileToMove.dir;

        possibleMatch = new PossibleMatch(involvedTiles, toMoveTile, directionToGo);

        if (possibleMatch.matcheableTiles.Count >= 2) {
            // check the piece to replace, as it may change of neighbors
            switch (directionToGo) {
            case DirectionToMoveTile.Up:
                theNewTileSpawned = (toMoveTile.BoardPiece as Match3BoardPiece).neighbors[0].Tile;
                break;
            case DirectionToMoveTile.Right:
                theNewTileSpawned = (toMoveTile.BoardPiece as Match3BoardPiece).neighbors[2].Tile;
                break;
            case DirectionToMoveTile.Down:
                theNewTileSpawned = (toMoveTile.BoardPiece as Match3BoardPiece).neighbors[4].Tile;
                break;
            case DirectionToMoveTile.Left:
                theNewTileSpawned = (toMoveTile.BoardPiece as Match3BoardPiece).neighbors[6].Tile;
                break;
            }
        }
        return theNewTileSpawned;
    }

    /// <summary>
    /// Appends rather than replaces, so it must run once per launch. The order is the tutorial
    /// tiles first, then the tile to move.
    /// </summary>
    void CollectAllTilesInvolved() {
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
        for (var i = 0; i < tutorialTiles.Count; ++i) {
            allInvolvedTiles.Add(boardData[tutorialTiles[i].row, tutorialTiles[i].col].Tile);
        }
        allInvolvedTiles.Add(boardData[tutorialTileToMove.row, tutorialTileToMove.col].Tile);
    }

    /// <summary>
    /// permanentTiles are the tutorial tiles, the tile to move and, if present, the swap partner;
    /// extraTiles are exempt from recolouring. There are three passes: neighbours of the permanent
    /// tiles, neighbours of the swap partner, and finally a board-wide loop that breaks up any
    /// remaining matches.
    /// </summary>
    void AutoCorrectNeighborTilesOfMatch(List<AbstractTile> permanentTiles, List<AbstractTile> extraTiles) {
        Match3BoardPiece auxPiece = null;
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        // The common case. Usually there is a small match.
        //For each tile, change colors if any neighbor creates an undesired 3-match
        foreach (AbstractTile tile in permanentTiles) {
            //skip the auxiliar tile, as it can be altered
            if (tile == auxMatchTile) {
                continue;
            }
            // Tiles that have no board piece or cannot have a colour are only logged.
            if (tile.BoardPiece != null && tile.canHaveColor) {
                //cast the boardpiece to see neighbor tiles
                auxPiece = tile.BoardPiece as Match3BoardPiece;
                for (var i = 0; i < 8; i = i + 2) {
                    if (auxPiece.neighbors[i] != null && auxPiece.neighbors[i].Tile != null && !permanentTiles.Contains(auxPiece.neighbors[i].Tile)) {
                        //Ignore if any of involved tiles was handled in the previous cycle
                        if (auxPiece.neighbors[i].Tile.tileColor == auxTileColor || auxPiece.neighbors[i].Tile.tileColor == tutorialColor) {
                            //Let this tile unhandled if it is a TYPE tile, as it won't alter the challenge for the player
                            if (auxPiece.neighbors[i].Tile.tileType == 0 && !extraTiles.Contains(auxPiece.neighbors[i].Tile)) {
                                // Around the fixed tutorial tiles, only the tutorial colour has to
                                // be avoided. Around the tile to move, or when the neighbour has
                                // the partner's colour, both colours are avoided, since after the
                                // swap the partner sits where the tile to move was.
                                if (tile != boardData[tutorialTileToMove.row, tutorialTileToMove.col].Tile && auxPiece.neighbors[i].Tile.tileColor == tutorialColor) {
                                    ReplaceTileWithOtherColorTile(auxPiece.neighbors[i].Tile, tutorialColor);
                                } else if (auxPiece.neighbors[i].Tile.tileColor == auxTileColor || auxPiece.neighbors[i].Tile.tileColor == tutorialColor) {
                                    ReplaceTileWithOtherColorTile(auxPiece.neighbors[i].Tile, tutorialColor, auxTileColor);
                                }
                            }
                        }
                    }
                }
            } else {
                Debug.Log("There is a floating tile: " + tile);
            }
        }
        // handling the moved tile
        if (auxMatchTile != null && auxMatchTile.BoardPiece != null && auxMatchTile.canHaveColor) {
            //cast the boardpiece to see neighbor tiles
            auxPiece = auxMatchTile.BoardPiece as Match3BoardPiece;
            for (var i = 0; i < 8; i = i + 2) {
                if (auxPiece.neighbors[i] != null && auxPiece.neighbors[i].Tile != null && !permanentTiles.Contains(auxPiece.neighbors[i].Tile)) {
                    //Ignore if any of involved tiles was handled in the previous cycle
                    if (auxPiece.neighbors[i].Tile.tileColor == auxTileColor || auxPiece.neighbors[i].Tile.tileColor == tutorialColor) {
                        //Let this tile unhandled if it is a TYPE tile, as it won't alter the challenge for the player
                        if (auxPiece.neighbors[i].Tile.tileType == 0 && !extraTiles.Contains(auxPiece.neighbors[i].Tile)) {
                            ReplaceTileWithOtherColorTile(auxPiece.neighbors[i].Tile, tutorialColor, auxTileColor);
                        }
                    }
                }
            }
        }

        // Repeats while the matches finder still reports matches on the board. A match of three
        // gets one random tile recoloured, and a longer match gets two distinct random tiles
        // recoloured.
        while (Singleton<Match3Manager>.Instance.logic.matchesFinder.FindMatches(true)) {
            foreach (List<AbstractTile> match in Singleton<Match3Manager>.Instance.logic.matchesFinder.lastFoundAllMatchesCollection) {
                if (match.Count  > 3) {
                    var index1 = UnityEngine.Random.Range(0, match.Count);
                    var index2 = index1;
                    // Redraws until the second index differs, which a match of more than three
                    // tiles always allows.
                    while (index1 == index2) {
                        index2 = UnityEngine.Random.Range(0, match.Count);
                    }
                    ReplaceTileWithOtherColorTile(match[index1], tutorialColor, auxTileColor);
                    ReplaceTileWithOtherColorTile(match[index2], tutorialColor, auxTileColor);
                } else {
                    ReplaceTileWithOtherColorTile(match[UnityEngine.Random.Range(0, match.Count)], tutorialColor, auxTileColor);
                }
            }
        }
    }

    #endregion

    #region Tutorial Chain 

    /// <summary>
    /// Runs the tutorial in order: darkness and highlights, the first popup, the board lock, the
    /// hand and the hint, then a wait for the match flag. Afterwards it advances a still-open
    /// tutorial popup, optionally shows and waits for the second popup, then unlocks the board and
    /// finishes. HintMatch runs alongside and is not awaited.
    /// </summary>
    IEnumerator LogicChain() {
        DarknessEverywhereButTutorial();
        LaunchInformativePopUp();

        LockBoard();
        LaunchHelperHand();
        StartCoroutine(HintMatch());

        yield return StartCoroutine(WaitForMatchToBeCompleted());

        StopHelperHand();

        // If the first popup is still open when the match is done, Continue is called on its
        // window logic.
        if (Singleton<WindowManager>.Instance.CurrentPopup != null && Singleton<WindowManager>.Instance.CurrentPopup.WindowId == WindowId.TutorialPopup) {
            (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic).Continue();
        }

        if (hasSecondTutorialPopUp) {
            
            yield return StartCoroutine(LaunchCompletedTutorialPopUp());
        }

        UnLockBoard();
        FinishTutorial();
    }

    /// <summary>
    /// A single darkness instance is parented to this object and placed at the active board's
    /// position, and the highlighted tiles are then raised above it.
    /// </summary>
    void DarknessEverywhereButTutorial() {
        GameObject auxObj = null;
        auxObj = Instantiate(darknessPrefab);
        auxObj.transform.SetParent(transform);
        auxObj.transform.position = Singleton<Match3Manager>.Instance.ActiveBoard.transform.position;
        darkness.Add(auxObj);

        PutTilesOnTopOfDarkness();
    }

    void PutTilesOnTopOfDarkness() {
        //SpriteRenderers on top of the darkness
        foreach (AbstractTile tile in allInvolvedTiles) {
            HighlightTile(tile);
        }

        // The swap partner is raised as well, and UnLockBoard lowers it again through a separate
        // step.
        if (auxMatchTile != null) {
            HighlightTile(auxMatchTile);
        }


        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
        for (var i = 0; i < extraTilesToHighlight.Count; ++i) {
            AbstractTile theTileToHighlight = boardData[extraTilesToHighlight[i].row, extraTilesToHighlight[i].col].Tile;
            if (theTileToHighlight != null) {
                HighlightTile(theTileToHighlight);
                // The main renderer is added once more so that UnLockBoard, which has no separate
                // step for extra tiles, removes both of the 100s that HighlightTile gave it.
                highlightedSprites.Add(theTileToHighlight.tileGraphicController.GetRendererComponent().spriteRenderer);
            }
        }
    }

    void HighlightTile(AbstractTile tile) {
        SpriteRenderer spriteRendererComp = tile.tileGraphicController.GetRendererComponent().spriteRenderer;
        // This renderer is usually also returned by GetComponentsInChildren below, so it gets +200
        // in total. UnLockBoard relies on that and removes 200 from it in total.
        spriteRendererComp.sortingOrder += 100;

        SpriteRenderer[] renderers = tile.gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in renderers) {
            sprite.sortingOrder += 100;
            highlightedSprites.Add(sprite);
        }
        // Board piece sprites are raised only when highlightBoardPieces is set. They join
        // highlightedSprites so that UnLockBoard lowers them again.
        if (highlightBoardPieces) {
            renderers = tile.BoardPiece.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sprite in renderers) {
                sprite.sortingOrder += 100;
                highlightedSprites.Add(sprite);
            }
        }
    }

    void LaunchInformativePopUp() {
        // The view configuration entries are the main text, the secondary text and the negation of
        // lockPopupUntilMatch.
        WindowViewConfiguration viewConfig = new WindowViewConfiguration(new List<object>() { informativePopUpText, secInformativePopUpText, !lockPopupUntilMatch});
        Singleton<WindowManager>.Instance.NavigateTo(tutorialPopUpId, viewConfig, NavigationActionPriority.ExecuteIfReady);
    }

    /// <summary>
    /// Waits one frame before navigating, then polls each frame until HandleOnBack marks the end
    /// popup finished. Until that back event arrives, LogicChain stays here and the board stays
    /// locked.
    /// </summary>
    IEnumerator LaunchCompletedTutorialPopUp() {
        yield return null;

        WindowViewConfiguration viewConfig = new WindowViewConfiguration(new List<object>() { endTutorialPopUpText});
        Singleton<WindowManager>.Instance.NavigateTo(tutorialPopUpId, viewConfig, NavigationActionPriority.ExecuteIfReady);

        while (true) {
            yield return null;
            if (endTutorialPopUpIsFinished) {
                break;
            }
        }
    }

    /// <summary>
    /// Always waits at least one frame, even when the flag is already set.
    /// </summary>
    IEnumerator WaitForMatchToBeCompleted() {
        while (true) {
            yield return null;
            if (isTutorialMatchDone) {
                break;
            }
        }
    }

    /// <summary>
    /// Freezes every tile except the involved tiles and the swap partner, saving each tile's
    /// moveable and matchable flags first. When the possible match has more than two matchable
    /// tiles, those other than the tile to move also lose their collider and moveability. They stay
    /// matchable, so the match can still resolve.
    /// </summary>
    void LockBoard() {
        var boardData = Singleton<Match3Manager>.Instance.boardData;
        for (var i = 0; i < boardData.numRows; ++i) {
            for (var j = 0; j < boardData.numColumns; ++j) {
                if (boardData[i, j] != null && boardData[i, j].Tile != null && !allInvolvedTiles.Contains(boardData[i,j].Tile) 
                    && boardData[i, j].Tile != auxMatchTile) {
                    originalLockedTiles.Add(new OriginalLockedTileValues(boardData[i, j].Tile, boardData[i, j].Tile.IsUserMoveable, boardData[i, j].Tile.CanBeMatched));

                    boardData[i, j].Tile.cachedCollider.enabled = false;
                    boardData[i, j].Tile.IsUserMoveable = false;
                    boardData[i, j].Tile.CanBeMatched = false;
                }
            }
        }
        if (possibleMatch.matcheableTiles.Count > 2) {
            foreach (AbstractTile tile in possibleMatch.matcheableTiles) {
                if (tile != possibleMatch.toMoveTile) {
                    originalLockedTiles.Add(new OriginalLockedTileValues(tile, tile.IsUserMoveable, tile.CanBeMatched));
                    tile.cachedCollider.enabled = false;
                    tile.IsUserMoveable = false;
                }
            }
        }
    }

    /// <summary>
    /// Restores the saved flags and re-enables the collider of every saved tile that still exists.
    /// It then undoes each +100 from HighlightTile: the explicit steps for the involved tiles and
    /// the swap partner, plus one step for every entry in highlightedSprites, which is cleared
    /// afterwards.
    /// </summary>
    void UnLockBoard() {
        AbstractTile auxTile = null;
        TileSpriteRenderer auxRend;
        
        foreach (OriginalLockedTileValues lockedTileRef in originalLockedTiles) {
            // Unity's equality check makes destroyed tiles compare equal to null, so those entries
            // are skipped.
            if (lockedTileRef.tile == null) {
                continue;
            }
            auxTile = lockedTileRef.tile;
            auxTile.cachedCollider.enabled = true;
            auxTile.IsUserMoveable = lockedTileRef.isTileUserMoveable;
            auxTile.CanBeMatched = lockedTileRef.CanBeMatched;
        }
        //Revert SpriteOrdering of the special tiles
        foreach (AbstractTile tile in allInvolvedTiles) {
            auxRend = tile.tileGraphicController.GetRendererComponent();
            if (auxRend != null) {
                // Removes the 100 HighlightTile added to this renderer. That renderer is also
                // a child SpriteRenderer, so the loop below removes its other 100.
                auxRend.spriteRenderer.sortingOrder -= 100;
            }
        }
        if(auxMatchTile != null) {
            auxRend = auxMatchTile.tileGraphicController.GetRendererComponent();
            if (auxRend != null) {
                auxRend.spriteRenderer.sortingOrder -= 100;
            }
        }

        foreach (SpriteRenderer sprite in highlightedSprites) {
            if (sprite != null) {
                sprite.sortingOrder -= 100;
            }
        }
        highlightedSprites.Clear();
    }

    /// <summary>
    /// Places the hand on the board piece of the tile to move in world space, then animates it in
    /// local space.
    /// </summary>
    void LaunchHelperHand() {
        helperHand.SetActive(true);
        helperHand.transform.position = possibleMatch.toMoveTile.BoardPiece.transform.position;
        handSequence = LaunchHandAnimation(helperHand.transform);
    }

    /// <summary>
    /// Moves the target one tile step in the swap direction and back, looping. If horizTileDistance
    /// were 1 and the local x were 2, moving right would go to x = 3 and back to 2, with each leg
    /// lasting handAnimTime.
    /// </summary>
    Sequence LaunchHandAnimation(Transform target) {
        float distance;
        Vector3 initialPos, finalPos;

        initialPos = target.localPosition;
        // finalPos stays at zero for any direction outside the four cases below.
        finalPos = Vector3.zero;

        switch (this.possibleMatch.directionToMove) {
        case DirectionToMoveTile.Up:
            distance = Match3BoardRenderer.vertTileDistance;
            finalPos = new Vector3(target.localPosition.x, target.localPosition.y + distance, target.localPosition.z);
            break;
        case DirectionToMoveTile.Right:
            distance = Match3BoardRenderer.horizTileDistance;
            finalPos = new Vector3(target.localPosition.x + distance, target.localPosition.y, target.localPosition.z);
            break;
        case DirectionToMoveTile.Down:
            distance = -Match3BoardRenderer.vertTileDistance;
            finalPos = new Vector3(target.localPosition.x, target.localPosition.y + distance, target.localPosition.z);
            break;
        case DirectionToMoveTile.Left:
            distance = -Match3BoardRenderer.horizTileDistance;
            finalPos = new Vector3(target.localPosition.x + distance, target.localPosition.y, target.localPosition.z);
            break;
        }
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(target.DOLocalMove(finalPos, handAnimTime));
        mySequence.Append(target.DOLocalMove(initialPos, handAnimTime));
        // A loop count of -1 repeats without end, so the sequence only stops through
        // StopHelperHand.
        mySequence.SetLoops(-1);
        mySequence.Play();
        return mySequence;
    }

    /// <summary>
    /// Kill(false) stops the tween without jumping to its end, and the hand is then hidden. This
    /// runs both on a swap of involved tiles and after the match is done.
    /// </summary>
    void StopHelperHand() {
        handSequence.Kill(false);
        helperHand.SetActive(false);
    }

    /// <summary>
    /// Waits until the board is stable, then stops the regular hints with this component as owner
    /// and shows the hint for the tutorial's possible match. FinishTutorial shows hints again with
    /// the same owner.
    /// </summary>
    IEnumerator HintMatch() {
        while (true) {
            yield return null;
            if (Singleton<Match3Manager>.Instance.logic.IsBoardStable) {
                break;
            }
        }
        Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, true);
        Singleton<Match3Manager>.Instance.hintsController.ShowSpecificHint(possibleMatch);
    }

    #endregion
}

/// <summary>
/// Snapshot of one frozen tile's flags, taken by LockBoard before it overrides them, so that
/// UnLockBoard can restore them.
/// </summary>
[Serializable]
public class OriginalLockedTileValues {
    public AbstractTile tile;
    public bool isTileUserMoveable;
    public bool CanBeMatched;

    public OriginalLockedTileValues(AbstractTile tile, bool isTileUserMoveable, bool CanBeMatched) {
        this.tile = tile;
        this.isTileUserMoveable = isTileUserMoveable;
        this.CanBeMatched = CanBeMatched;
    }
}
