/*
 * Tracks which side, player, enemy or none, owns a board piece and shows it with a matching
 * sprite. InitComponent starts a coroutine that waits one frame, finds the board's
 * BattleController and applies the serialized owner. After that, a hit, or a destroyed tile whose
 * BoardPiece is this piece, gives ownership to whichever side's turn it is. Destroyed-tile checks
 * are queued through the turn director and stop once the game is won.
 */
using ElmeNex.Core.Utils;
using System.Collections;

public class BattleBoardPiece : Match3BoardPiece
{
    public enum PieceOwnedBy
    {
        none,
        player,
        enemy
    }
    /// <summary>
    /// Static, so one subscriber hears every piece; it fires on every setter call, including the
    /// first one from DelayedInit and repeats of the same owner.
    /// </summary>
    public static event System.Action<BattleBoardPiece> OnBattelBoardPieceOwnerChanged;

    public PieceOwnedBy ownedBy;

    private BattleController battleController;

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        Match3Logic.OnWinGame -= HandleOnWinGame;
    }

    public override void InitComponent(AbstractBoardRenderer _boardRenderer)
    {
        base.InitComponent(_boardRenderer);

        StartCoroutine(DelayedInit());

        // Each time a tile is destroyed on the board, check all the pieces to see if the pieces are owned
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        Match3Logic.OnWinGame += HandleOnWinGame;
    }

    /// <summary>
    /// Reads battleController, which DelayedInit sets one frame after InitComponent, so hits are
    /// expected only after that frame; outside player or enemy turns the owner stays as it is.
    /// </summary>
    public override void HitPiece()
    {
        base.HitPiece();
        if (battleController.turn == BattleController.TurnStates.playerTurn)
        {
            SetOwnedByPlayer();
        }
        else if (battleController.turn == BattleController.TurnStates.enemyTurn)
        {
            SetOwnedByEnemy();
        }
    }

    /// <summary>
    /// The base result is ignored, and this piece always reports having layers.
    /// </summary>
    public override bool HasLayers()
    {
        base.HasLayers();

        return true;
    }

    /// <summary>
    /// Ownership maps to 0 for player, 1 for none and 2 for enemy; the base count is discarded.
    /// </summary>
    public override int GetLayersLeft()
    {
        base.GetLayersLeft();
        int index;
        //set the index to know which sprite to take
        if (ownedBy == PieceOwnedBy.player)
        {
            index = 0;
        }
        else if (ownedBy == PieceOwnedBy.enemy)
        {
            index = 2;
        }
        else
        {
            index = 1;
        }
        return index;
    }

    // Each time a tile is destroyed on the board, check all the pieces to see if the pieces are owned
    private void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        // Each piece queues its own check through LockDestroyTurn instead of acting at once, so
        // one destroyed tile queues one callback per subscribed piece.
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () =>
        {
            OnAnyTileDestroyed(tile);
        });
    }

    /// <summary>
    /// After a win, destroyed tiles no longer change ownership; OnDestroy still removes both
    /// handlers.
    /// </summary>
    private void HandleOnWinGame()
    {
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
    }

    private void OnAnyTileDestroyed(AbstractTile tile)
    {
        if (battleController == null)
            return;

        if (tile.BoardPiece == this)
        {
            if (battleController.turn == BattleController.TurnStates.playerTurn)
            {
                SetOwnedByPlayer();
            }
            else if (battleController.turn == BattleController.TurnStates.enemyTurn)
            {
                SetOwnedByEnemy();
            }
        }
    }

    IEnumerator DelayedInit()
    {
        yield return null;
        //loops to find the battle controller in the current board
        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            // The loop does not break, so if several BattleControllers are listed the last one is
            // kept; with none, or no valid manager, the field stays null and OnAnyTileDestroyed
            // returns early.
            foreach (var abstractBoardController in Singleton<Match3Manager>.Instance.ActiveBoard.abstractBoardControllers)
            {
                if (abstractBoardController is BattleController)
                {
                    battleController = abstractBoardController as BattleController;
                }
            }
        }
        
        if (ownedBy == PieceOwnedBy.player)
        {
            SetOwnedByPlayer();
        }
        else if (ownedBy == PieceOwnedBy.enemy)
        {
            SetOwnedByEnemy();
        }else
        {
            SetOwnedByNone();
        }
    }

    /// <summary>
    /// Each setter expects pieceRenderer to be a BattleBoardPieceRenderer; otherwise the as-cast
    /// gives null and the sprite call throws.
    /// </summary>
    void SetOwnedByPlayer()
    {
        ownedBy = PieceOwnedBy.player;
        (pieceRenderer as BattleBoardPieceRenderer).SetPlayerOwnedSprite();
        if (OnBattelBoardPieceOwnerChanged != null)
        {
            OnBattelBoardPieceOwnerChanged(this);
        }
    }

    void SetOwnedByEnemy()
    {
        ownedBy = PieceOwnedBy.enemy;
        (pieceRenderer as BattleBoardPieceRenderer).SetEnemyOwnedSprite();
        if (OnBattelBoardPieceOwnerChanged != null)
        {
            OnBattelBoardPieceOwnerChanged(this);
        }
    }

    void SetOwnedByNone()
    {
        ownedBy = PieceOwnedBy.none;
        (pieceRenderer as BattleBoardPieceRenderer).SetEmptySprite();
        if (OnBattelBoardPieceOwnerChanged != null)
        {
            OnBattelBoardPieceOwnerChanged(this);
        }
    }
}
