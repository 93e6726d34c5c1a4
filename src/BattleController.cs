/*
 * Runs a player-versus-enemy turn cycle on top of the match-3 board. Each player move goes through
 * the turn director into NewMove, which starts the LogicChain coroutine on the player's turn.
 * LogicChain waits for the board to settle, counts the turn and asks HasActionThisTurn whether the
 * enemy acts. If so, it switches to the enemy, runs the subclass's DoAction through StartAction,
 * and repeats it for earned extra moves before handing the turn back. Trigger tiles grant extra
 * moves through HandleOnTileCreated, and shared flags keep the input blocking, power-up state and
 * LoseMoves lock paired across the handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// Subclasses supply DoAction and must end it with FinishAction or CancelAction, because
/// ExecuteActions and ExecuteExtraEnemyAction wait every frame until isActing is false.
/// </summary>
public abstract class BattleController : AbstractBoardController
{
    public enum TurnStates
    {
        playerTurn,
        enemyTurn,
        none
    }

    /// <summary>
    /// Counted in turns passed through TurnPassed. It only affects the first action, as
    /// HasActionThisTurn adds it to turnsBeforeActing until hasPassedInitialTurnDelay is set.
    /// </summary>
    [Tooltip("No hace su accion hasta que han pasado los turnos especificados")]
    public int initialTurnsDelay;

    [Tooltip("Cada cuantos turnos hace su accion")]
    public int turnsBeforeActing = 1;

    [Tooltip("Retraso del lanzamiento de la accion en segundos")]
    public float delayBeforeAction = 1f;
    [Space(5)]
    [Tooltip("Numero maximo de extra movimientos que puede tener el enemigo (-1 para maximo infinito) (Primer movimiento no incluido)")]
    public int maxEnemyExtraMoves = -1;

    [Tooltip("Permite turnos extra al crearse triggers por caida libre")]
    public bool canFreeFallCreationGiveExtraMoves;

    [HideInInspector]
    public TurnStates turn;

    private bool hasLost;

    /// <summary>
    /// Set by HandleOnTileCreated during the player's turn. It makes LogicChain skip the enemy
    /// phase once, then LogicChain clears it.
    /// </summary>
    private bool playerHasExtraMove;
    private bool enemyHasExtraMove;
    private int currentEnemyExtraMoves = 0;
    /// <summary>
    /// Lets only one extra move be granted per move, since it is set on each grant and cleared at
    /// the end of NewMove.
    /// </summary>
    private bool isBlockingExtraMovesEventLaunch;

    public static event System.Action<TurnStates> OnTurnChanged;

    /// <summary>
    /// Triggers reported by the color bomb destroy effect. Each one is skipped and removed the
    /// first time HandleOnTileCreated sees it, so it never grants an extra turn.
    /// </summary>
    private List<AbstractTile> tilesToIgnoreForExtraTurns;

    /// <summary>
    /// Records that this controller holds the LoseMoves lock, so ChangeTurnToPlayer unlocks it
    /// exactly once and LogicChain does not lock it twice.
    /// </summary>
    private bool isLockingLose;

    private bool isSwaping;
    /// <summary>
    /// Tracks whether this controller has disabled tile input and power-ups, so every
    /// DisableInput/DeactivateAllPowerUps is matched by one EnableInput/ActivateAllPowerUps.
    /// </summary>
    private bool isBlockingInput;

    public static event System.Action OnPlayerGotExtraMove;
    public static event System.Action OnEnemyGotExtraMove;

    [HideInInspector]
    public bool isActing;

    protected int turnsCounter;
    protected BattleController battleController;
    /// <summary>
    /// False until the first action. While false, HasActionThisTurn requires turnsBeforeActing plus
    /// initialTurnsDelay passed turns instead of turnsBeforeActing.
    /// </summary>
    private bool hasPassedInitialTurnDelay;

    protected virtual void Awake()
    {
        hasLost = false;
        playerHasExtraMove = false;
        enemyHasExtraMove = false;
        currentEnemyExtraMoves = 0;
        isBlockingExtraMovesEventLaunch = false;
        tilesToIgnoreForExtraTurns = new List<AbstractTile>();
        isLockingLose = false;
        isSwaping = false;
        isBlockingInput = false;
        turnsCounter = 0;
        isActing = false;
        hasPassedInitialTurnDelay = false;
    }

    protected virtual void OnDestroy()
    {
        // Removes the same seven handlers that InitComponent adds.
        Match3Logic.OnWinGame -= HandleOnWinGame;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        Match3TurnDirector.OnTileCreated -= HandleOnTileCreated;
        AbstractSWDestroyEffect_ColorBomb.OnTriggerCreatedByDestroyEffect -= HandleOnTriggerCreatedByDestroyEffect;
        BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;
        BoardAnimations.OnUserTilesSwitchReturned -= HandleOnUserTilesSwitchReturned;
        BoardAnimations.OnUserPerformedNewMove -= HandleOnUserPerformedNewMove;

        //Forzar que no haya turnos extra del enemigo porque puede destruirse por derrota del enemigo durante sus extra moves
        if (Singleton<Match3Manager>.IsInstanceValid)
            if (Singleton<Match3Manager>.Instance.LoseCondition != null)
                if ((Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).isEnemyTurn)
                    (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).isEnemyTurn = false;

        // Ends any running LogicChain, so it cannot resume on a destroyed controller.
        StopAllCoroutines();
    }

    public virtual void StartAction()
    {
        isActing = true;
        DoAction();
    }

    public virtual void FinishAction()
    {
        isActing = false;
    }

    public virtual void CancelAction()
    {
        isActing = false;
    }

    public abstract void DoAction();

    /// <summary>
    /// Subscriptions are made before the Match3Manager check, so they exist even when the method
    /// logs an error and returns early.
    /// </summary>
    public override void InitComponent()
    {
        Match3TurnDirector.OnNewMove += HandleOnNewMove;

        Match3Logic.OnWinGame += HandleOnWinGame;
        Match3TurnDirector.OnTileCreated += HandleOnTileCreated;
        AbstractSWDestroyEffect_ColorBomb.OnTriggerCreatedByDestroyEffect += HandleOnTriggerCreatedByDestroyEffect;

        BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch;
        BoardAnimations.OnUserTilesSwitchReturned += HandleOnUserTilesSwitchReturned;
        BoardAnimations.OnUserPerformedNewMove += HandleOnUserPerformedNewMove;

        if (!Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.ActiveBoard == null)
        {
            Debug.LogError("Couldn't init AbstractBattleActor correctly");
            return;
        }

        // Stores the first BattleController in the active board's controller list, which may be
        // this same instance.
        foreach (var controller in Singleton<Match3Manager>.Instance.ActiveBoard.abstractBoardControllers)
            if (controller is BattleController)
            {
                battleController = controller as BattleController;
                break;
            }
    }

    /// <summary>
    /// Handles the on new move.
    /// </summary>
    private void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        // NewMove does not run directly but is passed as a callback to LockMoveTurn. NewMove
        // itself calls UnlockMoveTurn for this controller when done.
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0,
                       delegate
                       {
                           NewMove(arg1, arg2);
                       }
                       );
    }

    private void NewMove(AbstractTile arg1, AbstractTile arg2)
    {
        // hasLost becomes true when RemainingMoves is 1, and is cleared when it is later found
        // above 1.
        if ((Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves - 1 == 0)
        {
            hasLost = true;
        }
        else if (hasLost && ((Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves - 1) > 0)
        {
            hasLost = false;
        }

        if (turn == TurnStates.playerTurn)
        {
            StartCoroutine(LogicChain());
        }

        isBlockingExtraMovesEventLaunch = false;

        Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
    }

    private void HandleOnTileCreated(AbstractTile tile)
    {
        // No extra turn for non-trigger tiles, tile type 6, tiles recorded from the color bomb
        // effect, or tiles not created by the player unless canFreeFallCreationGiveExtraMoves
        // allows them.
        if (!tile.isTrigger
        || tile.tileType == 6
        || tilesToIgnoreForExtraTurns.Contains(tile)
        || (canFreeFallCreationGiveExtraMoves == false && tile.isCreatedByPlayer == false))
        {
            if (tilesToIgnoreForExtraTurns.Contains(tile)) tilesToIgnoreForExtraTurns.Remove(tile);
            return;
        }


        if (turn == TurnStates.playerTurn)
        {
            if (!isBlockingExtraMovesEventLaunch && OnPlayerGotExtraMove != null)
            {
                Debug.Log("+1 TURNO PARA EL JUGADOR", Color.cyan);
                playerHasExtraMove = true;
                OnPlayerGotExtraMove();
                isBlockingExtraMovesEventLaunch = true;
                // With no moves left, input is re-enabled here so the player can still use the
                // extra move.
                if ((Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves == 0)
                {
                    Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
                }

            }
        }
        else if (turn == TurnStates.enemyTurn)
        {
            if (!isBlockingExtraMovesEventLaunch)
            {
                // Example with maxEnemyExtraMoves 2: grants are accepted while
                // currentEnemyExtraMoves is 0 or 1, and refused once it reaches 2.
                if (maxEnemyExtraMoves == -1 || currentEnemyExtraMoves < maxEnemyExtraMoves)
                {
                    if (OnEnemyGotExtraMove != null)
                    {
                        Debug.Log("+1 TURNO PARA EL ENEMIGO", Color.red);
                        enemyHasExtraMove = true;
                        OnEnemyGotExtraMove();
                        isBlockingExtraMovesEventLaunch = true;
                    }
                }
            }
        }
    }

    private void HandleOnWinGame()
    {
        if (turn == TurnStates.enemyTurn)
        {
            ChangeTurnToPlayer();

            //Bloquear nuevos turnos por caida libre
            Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        }
        // Clears isActing and stops all coroutines, including a LogicChain in progress.
        CancelAllActions();
    }

    private void HandleOnTriggerCreatedByDestroyEffect(TriggerTile tile)
    {
        tilesToIgnoreForExtraTurns.Add(tile);
    }

    private void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2)
    {
        // The guard makes a second switch start do nothing while input is already disabled by this
        // controller.
        if (!isBlockingInput)
        {
            Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
            Singleton<SWGame>.Instance.UI.DeactivateAllPowerUps();
            isBlockingInput = true;
        }

        isSwaping = true;
    }

    private void HandleOnUserTilesSwitchReturned(AbstractTile arg1, AbstractTile arg2)
    {
        // A returned switch is an invalid swap, so input and power-ups are handed back to the
        // player.
        if (isSwaping)
        {
            if (isBlockingInput)
            {
                Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
                Singleton<SWGame>.Instance.UI.ActivateAllPowerUps();
                isBlockingInput = false;
            }
            isSwaping = false;
        }
    }

    private void HandleOnUserPerformedNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        if (isSwaping)
        {
            // Clearing isSwaping keeps a later return event for this move from re-enabling input.
            isSwaping = false;
        }
    }

    private IEnumerator LogicChain()
    {
        // Locks LoseMoves only for a normal move, so the enemy phase runs before a loss is
        // applied. Extra moves keep the player's turn and need no lock.
        if (!playerHasExtraMove && !isLockingLose)
        {
            (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).Lock(this);
            isLockingLose = true;
        }
        if (!playerHasExtraMove)
            if (!hasLost || isLockingLose)
                Singleton<SWGame>.Instance.UI.DisablePowerUpsInput(this);

        // Waits for a stable board, but stops early when both sides have an extra move pending.
        while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable && !(playerHasExtraMove && enemyHasExtraMove))
        {
            yield return null;
        }

        // The enemy phase runs only for a normal move while the player has not lost, or while the
        // lose lock is held.
        if (!playerHasExtraMove && (!hasLost || isLockingLose))
        {
            ActorTurnPasser();
            yield return StartCoroutine(CheckForEnemyActions());
            if (turn == TurnStates.enemyTurn)
                yield return StartCoroutine(ExecuteActions());
        }
        else
        {
            if (isBlockingInput)
            {
                Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
                Singleton<SWGame>.Instance.UI.ActivateAllPowerUps();
                isBlockingInput = false;
            }
            Singleton<SWGame>.Instance.UI.EnablePowerUpsInput(this);
            playerHasExtraMove = false;
            yield break;
        }

        // Each pass clears enemyHasExtraMove before acting. A trigger created during that action
        // sets it again through HandleOnTileCreated, which extends the loop until the cap is hit.
        while (enemyHasExtraMove && (maxEnemyExtraMoves == -1 || currentEnemyExtraMoves < maxEnemyExtraMoves))
        {
            enemyHasExtraMove = false;
            yield return StartCoroutine(ExecuteExtraEnemyAction());
        }

        if (enemyHasExtraMove && currentEnemyExtraMoves >= maxEnemyExtraMoves)
        {
            enemyHasExtraMove = false;
        }
        // Resetting here gives each enemy turn a fresh extra-move allowance.
        currentEnemyExtraMoves = 0;

        // After an enemy turn, control returns to the player only after the board has been stable
        // both before and after a 0.1 second pause. This catches cascades that restart right after
        // settling. With no enemy turn the player keeps it, so no turn change is announced.
        if (turn == TurnStates.enemyTurn)
        {
            while (true)
            {
                yield return null;
                if (Singleton<Match3Manager>.Instance.logic.IsBoardStable)
                {
                    yield return new WaitForSeconds(0.1f);
                    if (Singleton<Match3Manager>.Instance.logic.IsBoardStable)
                        break;
                }
            }
            ChangeTurnToPlayer();
        }
        else
        {
            // No enemy turn happened, so turn state and input are restored without raising
            // OnTurnChanged.
            ChangeTurnToPlayer(false);
        }
    }

    private IEnumerator CheckForEnemyActions()
    {
        bool hasActions = false;
        // Waits one frame before asking, so the turn counted by ActorTurnPasser is seen on the
        // next frame.
        yield return null;

        // HasActionThisTurn resets turnsCounter when it returns true, so it must be asked once per
        // turn.
        if (HasActionThisTurn())
        {
            hasActions = true;
        }

        if (hasActions)
        {
            Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, true);
            // Same double stability check as in LogicChain: stable, a 0.1 second pause, then
            // stable again.
            while (true)
            {
                yield return null;
                if (Singleton<Match3Manager>.Instance.logic.IsBoardStable)
                {
                    yield return new WaitForSeconds(0.1f);
                    if (Singleton<Match3Manager>.Instance.logic.IsBoardStable)
                        break;
                }
            }
            ChangeTurnToEnemy();
        }
    }

    private IEnumerator ExecuteActions()
    {
        StartAction();
        while (isActing)
        {
            yield return null;
        }
    }

    private IEnumerator ExecuteExtraEnemyAction()
    {
        StartAction();
        // Counted when the action starts, so the cap in LogicChain and HandleOnTileCreated already
        // includes the running action.
        currentEnemyExtraMoves++;
        while (isActing)
        {
            yield return null;
        }
        // Waits for cascades from the action to finish before the loop checks for another extra
        // move.
        while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
        {
            yield return null;
        }
    }

    private void ActorTurnPasser()
    {
        TurnPassed();
    }

    private void CancelAllActions()
    {
        CancelAction();
        StopAllCoroutines();
    }

    private void ChangeTurnToPlayer(bool raiseTurnChanged = true)
    {
        Debug.Log("TURNO DEL JUGADOR", Color.cyan);
        turn = TurnStates.playerTurn;

        // Input is re-enabled only if this controller disabled it, and only when tile input
        // exists.
        if (Singleton<Match3Manager>.Instance.tileSwitchInput != null && isBlockingInput)
        {
            Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
            Singleton<SWGame>.Instance.UI.ActivateAllPowerUps();
            isBlockingInput = false;
        }

        if (Singleton<Match3Manager>.Instance.hintsController != null)
        {
            Singleton<Match3Manager>.Instance.hintsController.ShowHint(this, true);
        }
        (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).isEnemyTurn = false;

        if (isLockingLose)
        {
            (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).Unlock(this);
            isLockingLose = false;
        }
        // Drops any unused enemy extra move, so it cannot carry into the next enemy turn.
        enemyHasExtraMove = false;

        Singleton<SWGame>.Instance.UI.EnablePowerUpsInput(this);

        if (raiseTurnChanged && OnTurnChanged != null)
        {
            OnTurnChanged(turn);
        }
    }

    private void ChangeTurnToEnemy()
    {
        Debug.Log("TURNO DEL ENEMIGO", Color.red);
        turn = TurnStates.enemyTurn;
        (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).isEnemyTurn = true;
        // Discards a pending player extra move once the enemy takes over.
        playerHasExtraMove = false;

        if (Singleton<Match3Manager>.Instance.tileSwitchInput != null && !isBlockingInput)
        {
            Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
            Singleton<SWGame>.Instance.UI.DeactivateAllPowerUps();
            isBlockingInput = true;
        }


        if (OnTurnChanged != null)
        {
            OnTurnChanged(turn);
        }
    }

    public void TurnPassed()
    {
        turnsCounter += 1;
    }

    /// <summary>
    /// Example with turnsBeforeActing 1 and initialTurnsDelay 2: the first action fires when
    /// turnsCounter reaches 3. The counter resets and the flag is set, after which it fires each
    /// time the counter reaches 1.
    /// </summary>
    public bool HasActionThisTurn()
    {
        // The flag must already be set here, so during the initial delay only the second check can
        // succeed.
        if (turnsCounter >= turnsBeforeActing && hasPassedInitialTurnDelay)
        {
            turnsCounter = 0;
            return true;
        }
        if (turnsCounter >= (turnsBeforeActing + initialTurnsDelay) && !hasPassedInitialTurnDelay)
        {
            turnsCounter = 0;
            hasPassedInitialTurnDelay = true;
            return true;
        }

        return false;
    }
}
