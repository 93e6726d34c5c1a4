/*
 * Shrinks the match-3 board on configured turns by disabling whole rows or columns from chosen
 * edges. InitComponent builds one OneUseAction per entry of doActionOnTurns and subscribes to the
 * new-move, win and tile-spawn events. Each new move starts DelayedActionLaunch, which compares
 * the remaining move count with those turns and calls StartAction on a match. StartAction blocks
 * input, collects the pieces to remove and runs ReduceBoardInSteps. That coroutine waits for the
 * board to settle, moves spawners off the doomed pieces, disables them and nulls their boardData
 * cells, then restores input, the stable-board check and hints. Subclasses hook StartAction and
 * InitComponent to add their own effects.
 */
namespace ObnoNex.Game.Match3Engine.LevelControllers.Abstract
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using DG.Tweening;
    using ElmeNex.Core.Utils;

    public abstract class DynamicBoardController : AbstractBoardController
    {
        #region Variables
        [Space(5)]
        [Header("DynamicBoardController properties")]
        public List<BoardReduction> reductions;
        [Space(5)]
        [Header("Reduce Board at this turns")]
        public List<int> doActionOnTurns;
        /// <summary>
        /// Number of reduction steps that GetBoardPiecesToBeDestroyed builds; DelayedActionLaunch
        /// always passes 1, and subclasses read it for their effects.
        /// </summary>
        protected int actionsQueued = 0;
        protected List<OneUseAction> oneUseActions;
        protected int actionsCounter = 0;
        /// <summary>
        /// Pause in seconds before each reduction step in ReduceBoardInSteps; subclasses may
        /// replace it in InitComponent.
        /// </summary>
        protected float reduceDuration = 0.1f;

        /// <summary>
        /// Board size captured in InitComponent; reduction indexes count from these starting edges,
        /// so a relativeStartIndex keeps naming the same line after earlier lines are removed.
        /// </summary>
        private int originalNumRows;
        private int originalNumColumns;

        /// <summary>
        /// Set on a win so the next pending DelayedActionLaunch does nothing; that launch clears it
        /// again.
        /// </summary>
        public bool skipAction { get; set; }

        /// <summary>
        /// Static, so every controller shares it: while it is false, each ReduceBoardInSteps waits
        /// before touching the board. InitComponent sets it true.
        /// </summary>
        public static bool canReduceBoard { get; set; }

        /// <summary>
        /// Set by the spawn event and cleared on each new move, so ReduceBoardInSteps waits for a
        /// freshly spawned tile to start falling before it checks that the board is still.
        /// </summary>
        private bool wasTileSpawned;
        private AbstractTile spawnedTile;
        #endregion //Variables

        #region Unity/MonoBehaviour Methods
        protected virtual void Reset()
        {
        }

        /// <summary>
        /// Undoes the subscriptions made in InitComponent and stops any wait or reduction that is
        /// in progress.
        /// </summary>
        protected virtual void OnDisable()
        {
            Match3TurnDirector.OnNewMove -= HandleOnNewMove;
            Match3Logic.OnWinGame -= HandleOnWinGame;
            TileSpawnerBehavior.OnSpawnedTile -= HandleOnSpawnedTile;
            StopAllCoroutines();
        }
        #endregion //Unity/MonoBehaviour Methods

        #region Event Handlers
        protected virtual void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
        {
            // Only a tile spawned by this move is waited for; an earlier move's has landed.
            wasTileSpawned = false;
            if (enabled)
            {
                StartCoroutine(DelayedActionLaunch());
            }
        }

        /// <summary>
        /// Unsubscribing stops new launches, and skipAction cancels one launch that is already
        /// waiting out its frames.
        /// </summary>
        private void HandleOnWinGame()
        {
            skipAction = true;
            Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        }

        private void HandleOnSpawnedTile(AbstractTile obj)
        {
            wasTileSpawned = true;
            spawnedTile = obj;
        }
        #endregion //Event Handlers

        #region Methods
        /// <summary>
        /// Rebuilds the one-use actions, so every turn can fire again after re-initialisation. The
        /// subscriptions are made here, not in OnEnable, so this must run again after the object is
        /// disabled.
        /// </summary>
        public override void InitComponent()
        {
            actionsCounter = 0;
            skipAction = false;
            oneUseActions = new List<OneUseAction>();
            canReduceBoard = true;
            foreach (int entry in doActionOnTurns)
            {
                // One OneUseAction per configured turn. A turn listed twice gives two entries, but
                // only the first of them fires in a check.
                oneUseActions.Add(new OneUseAction(entry));
            }
            Match3TurnDirector.OnNewMove += HandleOnNewMove;
            Match3Logic.OnWinGame += HandleOnWinGame;
            TileSpawnerBehavior.OnSpawnedTile += HandleOnSpawnedTile;
            // Without a valid manager the original size stays 0, and every reduction kind then
            // collects nothing: TopToBottom sees index 0 > -3, and BottomToTop sees -1 < 3.
            if (Singleton<Match3Manager>.IsInstanceValid == true)
            {
                originalNumRows = Singleton<Match3Manager>.Instance.boardData.numRows;
                originalNumColumns = Singleton<Match3Manager>.Instance.boardData.numColumns;
            }
            else
            {
                Debug.LogError("Couln't set originalNumRows and originalNumCollumns, expect bad logic");
            }
        }        

        /// <summary>
        /// With no delay it waits three frames. Then it starts at most one action: the first
        /// unfired one whose turnToAct equals the remaining moves. For example, turns {10, 5} with
        /// 5 moves left start the second one with actionsQueued 1.
        /// </summary>
        protected IEnumerator DelayedActionLaunch(float delay = 0f)
        {
            if (delay != 0)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield return null;
                yield return null;
                yield return null;
            }

            if (!skipAction)
            {
                foreach (OneUseAction action in oneUseActions)
                {
                    if (action.turnToAct == (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves && action.hasActed == false)
                    {
                        actionsQueued = 1;
                        StartAction(actionsQueued);
                        // Marked after StartAction, so this turn cannot fire again on a later
                        // check with the same remaining count.
                        action.hasActed = true;
                        break;
                    }
                }
            }
            else
            {
                // A skipped launch only clears the flag, so a win cancels one pending launch and
                // not later ones.
                skipAction = false;
            }

        }

        /// <summary>
        /// Input is disabled with this object as owner and is re-enabled by ReduceBoardInSteps when
        /// it ends. Pieces are collected now, before any waiting, so each reduction's
        /// relativeStartIndex advances as soon as the action starts.
        /// </summary>
        protected virtual void StartAction(int actionsToLaunch)
        {
            List<ToDestroyListsContainer> boardPiecesToDeactivate = new List<ToDestroyListsContainer>();

            if(Singleton<Match3Manager>.IsInstanceValid == true && Singleton<Match3Manager>.Instance.tileSwitchInput != null)
            {
                Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this); // Disable player input.
            }

            actionsCounter++;
            actionsQueued = actionsToLaunch;
            boardPiecesToDeactivate = GetBoardPiecesToBeDestroyed();
            StartCoroutine(ReduceBoardInSteps(boardPiecesToDeactivate));
        }

        /// <summary>
        /// Builds one container per queued action, and each gathers one line from every reduction;
        /// two reductions and two actions give two containers of two lines each. reduceKind ends up
        /// holding the last reduction's kind.
        /// </summary>
        private List<ToDestroyListsContainer> GetBoardPiecesToBeDestroyed()
        {
            List<ToDestroyListsContainer> boardPiecesToDeactivate = new List<ToDestroyListsContainer>();
            for (int i = 0; i< actionsQueued; i++)
            {
                ToDestroyListsContainer toDestroyContainer = new ToDestroyListsContainer();
                foreach (BoardReduction bReduct in reductions)
                {
                    toDestroyContainer.toDestroyPieces.AddRange(GetBoardPiecesDependingOnReductionKind(bReduct));
                    toDestroyContainer.reduceKind = bReduct.reduction;
                }
                boardPiecesToDeactivate.Add(toDestroyContainer);
            }
            return boardPiecesToDeactivate;
        }

        /// <summary>
        /// First raises UnstableLock for the whole reduction and stops hints. Then it waits, in
        /// order, for canReduceBoard, for a just-spawned tile to start moving, for the board to be
        /// still, and for UnstableLock to drop to this coroutine's own increment. Containers are
        /// applied from last to first, one every reduceDuration seconds.
        /// </summary>
        private IEnumerator ReduceBoardInSteps(List<ToDestroyListsContainer> boardPiecesToDeactivate)
        {
            if (Singleton<Match3Manager>.IsInstanceValid == true)
            {
                if (Singleton<Match3Manager>.Instance.logic != null)
                {
                    Singleton<Match3Manager>.Instance.logic.UnstableLock++;
                }
                if (Singleton<Match3Manager>.Instance.hintsController != null)
                {
                    Singleton<Match3Manager>.Instance.hintsController.StopHintTiles( this, true );
                }
            }
            // steps indexes containers from the last one down to 0; with one container it is 0 and
            // the loop runs once.
            int steps = boardPiecesToDeactivate.Count;
            steps--;
            //Check now instead of after the wait because it any hind tiles are visiblem they will be disabled inside this coroutine
            while (canReduceBoard == false)
            {
                yield return null;
            }
            //branch for not swap tile immediate actions
            if (this.wasTileSpawned == true)
            {
                yield return StartCoroutine(WaitForLastSpawnedTileToBeMoving());
                wasTileSpawned = false;
            }
            yield return StartCoroutine(WaitForAllTilesToBeStillAndAllSpawnersToFinishSpawn());
            yield return StartCoroutine(WaitForUnstableLockToNormalize());
            while (steps >= 0)
            {
                yield return new WaitForSeconds(reduceDuration);
                ToDestroyListsContainer list = boardPiecesToDeactivate[steps];
                // Spawners are copied to their neighbours before the pieces are disabled and their
                // cells nulled.
                MoveSpawnersToTheirNewBoardPiece(list.toDestroyPieces);
                foreach (Match3BoardPiece piece in list.toDestroyPieces)
                {
                    // A null entry comes from an empty cell or a piece that isn't a
                    // Match3BoardPiece, and is skipped.
                    if (piece == null) continue;
                    BoardCoord coords = piece.BoardPosition;
                    piece.DisableBoardPiece(true);
                    if(Singleton<Match3Manager>.IsInstanceValid == true && Singleton<Match3Manager>.Instance.boardData != null)
                    {
                        // Nulling the cell makes the later board scans in this code skip the
                        // position.
                        Singleton<Match3Manager>.Instance.boardData[coords.row, coords.col] = null;
                    } else
                    {
                        Debug.LogError("Couldn't liberate the piece");
                    }
                }
                steps--;
            }
            // One frame after the last step, borders are recalculated and input restored, then
            // UnstableLock is released before a stable-board check.
            yield return null;
            Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
            if (Singleton<Match3Manager>.IsInstanceValid == true)
            {
                if (Singleton<Match3Manager>.Instance.tileSwitchInput != null)
                {
                    Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this); // enable player input.
                }
                if (Singleton<Match3Manager>.Instance.logic != null)
                {
                    Singleton<Match3Manager>.Instance.logic.UnstableLock--;
                    Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
                }
            }
            yield return new WaitForSeconds(3.0f); // Wait an arbitrary amount of time to start the hint because the board is recalculating matches and we don't want a hint too close to a match
            if (Singleton<Match3Manager>.IsInstanceValid == true && Singleton<Match3Manager>.Instance.hintsController != null)
            {
                Singleton<Match3Manager>.Instance.hintsController.ShowHint( this, true );
            }
        }

        /// <summary>
        /// spawnedTile is the last tile reported by the spawn event; waiting until it moves keeps
        /// the stillness scan from passing before the tile starts falling.
        /// </summary>
        private IEnumerator WaitForLastSpawnedTileToBeMoving()
        {
            while (spawnedTile.IsMoving == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Waits one frame, then rescans every frame. A scan stops at the first tile that is
        /// moving, destroying or broken, or at a spawner still spawning. A scan that finds none
        /// ends the wait after one more frame. Without a valid manager or board it logs and returns
        /// at once.
        /// </summary>
        private IEnumerator WaitForAllTilesToBeStillAndAllSpawnersToFinishSpawn()
        {
            AbstractBoardPiece piece = null;
            yield return null;
            while (true)
            {
                bool exitNow = true;
                if (Singleton<Match3Manager>.IsInstanceValid == false || Singleton<Match3Manager>.Instance.boardData == null)
                {
                    Debug.LogError("WaitForAllTilesToBeStillAndAllSpawnersToFinishSpawn failed it's purpose badly");
                    break;
                }
                BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
                for (int i = 0; i < boardData.numRows; i++)
                {
                    for (int j = 0; j < boardData.numColumns; j++)
                    {
                        piece = boardData[i, j];
                        if ((piece != null) && piece.IsEmpty == false)
                        {
                            //Check for stacked tiles moving and spawner spawning at same time
                            if(piece.Tile != null )
                            {
                                //piece tile moving or destroying
                                if(piece.Tile.IsMoving == true || piece.Tile.isDestroying == true || piece.Tile.isBroken == true || (((piece as Match3BoardPiece).IsTileSpawner == true && piece.gameObject.GetComponent<TileSpawnerBehavior>().isSpawning == true)))
                                {
                                    exitNow = false;
                                    break;
                                }
                            }
                          
                            //Check for destroying tiles and spawining tiles at same time 
                            if(piece.Tile != null && piece.Tile.IsMoving == false && piece.Tile.isDestroying == true && piece.Tile.isBroken == true)
                            {
                                //if its a spawner spawning or a tile
                                if ((((piece as Match3BoardPiece).IsTileSpawner == true && piece.gameObject.GetComponent<TileSpawnerBehavior>().isSpawning == true)) || (piece as Match3BoardPiece).IsTileSpawner == false)
                                {
                                    exitNow = true;
                                }
                            }
                        }
                    }
                    if(exitNow == false)
                    {
                        break;
                    }
                }
                yield return null;
                if(exitNow == true)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Waits while UnstableLock exceeds 1; that 1 is the increment ReduceBoardInSteps made
        /// itself, so reaching it means every other increment has been released.
        /// </summary>
        private IEnumerator WaitForUnstableLockToNormalize()
        {
            if (Singleton<Match3Manager>.IsInstanceValid == true && Singleton<Match3Manager>.Instance.logic != null)
            {
                while (true)
                {
                    if (Singleton<Match3Manager>.Instance.logic.UnstableLock <= 1)
                    {
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                Debug.LogError("WaitForUnstableLockToNormalize failed it's purpose badly");
            }
        }

        /// <summary>
        /// Returns the pieces of the next line for one reduction and advances its
        /// relativeStartIndex, or returns an empty list once the limit is reached, without
        /// advancing. Indexes use the original size: with 9 rows, BottomToTop takes rows 8 down to
        /// 3, and TopToBottom takes rows 0 up to 6.
        /// </summary>
        private List<Match3BoardPiece> GetBoardPiecesDependingOnReductionKind(BoardReduction bReduct)
        {
            if (Singleton<Match3Manager>.IsInstanceValid == false || Singleton<Match3Manager>.Instance.boardData == null)
            {
                Debug.LogError("GetBoardPiecesDependingOnReductionKind failed badly, bad logic will happen");
                return null;
            }
            BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
            List<Match3BoardPiece> board = new List<Match3BoardPiece>();
            switch (bReduct.reduction)
            {
                case (ReduceKind.TopToBottom):
                    int boardReductionIndex = bReduct.relativeStartIndex;
                    if( boardReductionIndex > originalNumRows - 3 ) //Check if its below 3x3
                    {
                        break;
                    }
                    for (int j = 0; j < originalNumColumns; j++)
                    {
                        // Cells may be null or not Match3BoardPiece, so the list can hold nulls,
                        // which ReduceBoardInSteps skips.
                        board.Add(boardData[boardReductionIndex, j] as Match3BoardPiece);
                    }
                    bReduct.relativeStartIndex++;
                    break;
                case (ReduceKind.RightToLeft):
                    boardReductionIndex = (originalNumColumns - 1) - bReduct.relativeStartIndex;
                    if( boardReductionIndex < 3 ) //Check if its below 3x3
                    {
                        break;
                    }
                    for (int i = 0; i < originalNumRows; i++)
                    {
                        board.Add(boardData[i, boardReductionIndex] as Match3BoardPiece);
                    }
                    bReduct.relativeStartIndex++;
                    break;
                case (ReduceKind.BottomToTop):
                    boardReductionIndex = (originalNumRows - 1) - bReduct.relativeStartIndex;
                    if( boardReductionIndex < 3 ) //Check if its below 3x3
                    {
                        break;
                    }
                    for (int j = 0; j < originalNumColumns; j++)
                    {
                        board.Add(boardData[boardReductionIndex, j] as Match3BoardPiece);
                    }
                    bReduct.relativeStartIndex++;
                    break;
                case (ReduceKind.LeftToRight):
                    boardReductionIndex = bReduct.relativeStartIndex;
                    if( boardReductionIndex > originalNumColumns - 3 ) //Check if its below 3x3
                    {
                        break;
                    }
                    for (int i = 0; i < originalNumRows; i++)
                    {
                        board.Add(boardData[i, boardReductionIndex] as Match3BoardPiece);
                    }
                    bReduct.relativeStartIndex++;
                    break;
                default:
                    Debug.LogError("Not a ReduceKind valid option selected");
                    break;
            }
            return board;
        }

        /// <summary>
        /// For each piece with a TileSpawnerBehavior, copies that component onto the neighbouring
        /// piece in the direction of its gravity; Top gravity at row 4, for example, copies to row
        /// 3. A neighbour outside the board or in a null cell gets no copy. The copy is initialised
        /// and pointed at its new piece.
        /// </summary>
        private void MoveSpawnersToTheirNewBoardPiece(List<Match3BoardPiece> list)
        {
            if (Singleton<Match3Manager>.IsInstanceValid == false || Singleton<Match3Manager>.Instance.boardData == null)
            {
                Debug.LogError("MoveSpawnersToTheirNewBoardPiece failed badly, bad logic will happen");
                return;
            }
            BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

            bool isSpawnerMoving = false;
            foreach (Match3BoardPiece piece in list)
            {

                // The flag turns true on the first entry, null or not, so
                // LaunchOnTileSpawnersMoved is raised for every non-empty list.
                if (isSpawnerMoving == false) isSpawnerMoving = true;

                if (piece == null) continue;
                TileSpawnerBehavior spawner = piece.GetComponent<TileSpawnerBehavior>();
                if (spawner == null) continue;
                TileSpawnerBehavior copyOfSpawner;
                switch (piece.gravityDirection)
                {
                    case (Match3BoardPiece.TileGravityDirection.Top):


                        if (piece.BoardPosition.row - 1 >= 0)
                        {
                            if (boardData[piece.BoardPosition.row - 1, piece.BoardPosition.col] != null)
                            {
                                copyOfSpawner = boardData[piece.BoardPosition.row - 1, piece.BoardPosition.col].gameObject.CloneComponent(spawner);
                                copyOfSpawner.InitComponent();
                                copyOfSpawner.boardPiece = boardData[piece.BoardPosition.row - 1, piece.BoardPosition.col] as Match3BoardPiece;
                            }
                        }
                        break;
                    case (Match3BoardPiece.TileGravityDirection.Right):
                        if (piece.BoardPosition.col + 1 < boardData.numColumns)
                        {
                            if (boardData[piece.BoardPosition.row, piece.BoardPosition.col + 1] != null)
                            {
                                copyOfSpawner = boardData[piece.BoardPosition.row, piece.BoardPosition.col + 1].gameObject.CloneComponent(spawner);
                                copyOfSpawner.InitComponent();
                                copyOfSpawner.boardPiece = boardData[piece.BoardPosition.row, piece.BoardPosition.col + 1] as Match3BoardPiece;
                            }
                        }
                        break;
                    case (Match3BoardPiece.TileGravityDirection.Bottom):
                        if (piece.BoardPosition.row + 1 < boardData.numRows)
                        {
                            if (boardData[piece.BoardPosition.row + 1, piece.BoardPosition.col] != null)
                            {
                                copyOfSpawner = boardData[piece.BoardPosition.row + 1, piece.BoardPosition.col].gameObject.CloneComponent(spawner);
                                copyOfSpawner.InitComponent();
                                copyOfSpawner.boardPiece = boardData[piece.BoardPosition.row + 1, piece.BoardPosition.col] as Match3BoardPiece;
                            }
                        }
                        break;
                    case (Match3BoardPiece.TileGravityDirection.Left):
                        if (piece.BoardPosition.col - 1 >= 0)
                        {
                            if (boardData[piece.BoardPosition.row, piece.BoardPosition.col - 1] != null)
                            {
                                copyOfSpawner = boardData[piece.BoardPosition.row, piece.BoardPosition.col - 1].gameObject.CloneComponent(spawner);
                                copyOfSpawner.InitComponent();
                                copyOfSpawner.boardPiece = boardData[piece.BoardPosition.row, piece.BoardPosition.col - 1] as Match3BoardPiece;
                            }
                        }
                        break;
                }
            }

            if(isSpawnerMoving == true)
            {
                Singleton<Match3Manager>.Instance.logic.LaunchOnTileSpawnersMoved();
            }
        }
        #endregion //Methods
    }

    /// <summary>
    /// One edge to cut lines from; relativeStartIndex is the offset from that edge of the next line
    /// to take, and GetBoardPiecesDependingOnReductionKind advances it by one per line taken.
    /// </summary>
    [System.Serializable]
    public class BoardReduction
    {
        public ReduceKind reduction;
        //Para cada paso consecutivo aumentar en 1 dentro de los corchetes
        public int relativeStartIndex;

        public BoardReduction(ReduceKind reduct, int index)
        {
            this.reduction = reduct;
            this.relativeStartIndex = index;
        }

        public BoardReduction()
        {

        }
    }

    /// <summary>
    /// One reduction step's pieces; the parameterless constructor creates the empty list that
    /// GetBoardPiecesToBeDestroyed appends to.
    /// </summary>
    public class ToDestroyListsContainer
    {
        public List<Match3BoardPiece> toDestroyPieces;
        public ReduceKind reduceKind;
       
        public ToDestroyListsContainer(List<Match3BoardPiece> list, ReduceKind rKind)
        {
            this.toDestroyPieces = list;
            this.reduceKind = rKind;
        }
        public ToDestroyListsContainer()
        {
            toDestroyPieces = new List<Match3BoardPiece>();
        }
    }

    /// <summary>
    /// A configured turn and whether it has fired; hasActed is never set back to false here and is
    /// only replaced when InitComponent rebuilds the list.
    /// </summary>
    [System.Serializable]
    public class OneUseAction
    {
        public int turnToAct;
        public bool hasActed;
        public OneUseAction()
        {
            hasActed = false;
        }

        public OneUseAction(int turnToActOn)
        {
            this.turnToAct = turnToActOn;
            hasActed = false;
        }
    }
}
