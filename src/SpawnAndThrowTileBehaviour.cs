/*
 * Makes a character throw new tiles onto the board on its turn. For ammountOfTilesToSpawn rounds
 * it copies fakeTileRenderer's sprite at the character's on-screen position and picks a random
 * eligible board piece. It then tweens the copy there with DOTween and replaces the piece's tile
 * with tileToSpawn when the tween ends. The base state machine drives it: DoAction enters the
 * action state, EnterActionState starts LogicChain, and LogicChain returns to idle, whose exit
 * reports the character as done. UpdateFromJson sets the collect goal, applying the Expert offset
 * and the immortal split.
 */
using BlackBoard = ObnoNex.blackBoard.BlackBoard;
using Task = ObnoNex.Utils.Task;
using DG.Tweening;
using ElmeNex.Core.Utils;
using static ElmeNex.StatesMachine.FSM;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnAndThrowTileBehaviour : AbstractBaseBehaviour
{
    [Header("SpawAndThrowTileBehaviour")]
    [Space(5)]
    public GameObject fakeTileRenderer;
    public AbstractTile tileToSpawn;

    public AnimationCurve animCurve;
    public bool spawnTilesInSteps;

    /// <summary>
    /// Used with SetSpeedBased, so it is a speed in world units per second, not a duration.
    /// </summary>
    public float placingSpeed = 0.5f;
    public int rowsFromTopToSpawnIn = 2;
    public int ammountOfTilesToSpawn = 2;
    public float timeBetweenSteps = 0.3f;

    #region Actions
    protected override void DoAction()
    {
        ChangeStateToAction();
        Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, true);
    }

    public override void Die()
    {
        base.Die();
        myCharacterBehaviour.Die();
        ChangeStateToDead();
    }

    protected override void SeekTarget(List<List<AbstractTile>> candidates)
    {
    }

    public override void UpdateFromJson(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
    {
        base.UpdateFromJson(jsonData, boardNumber);

        Core.Json.Levels.CharactersSerializer.CharacterCollectSerializer _collectData =
        jsonData as Core.Json.Levels.CharactersSerializer.CharacterCollectSerializer;

        if (!Singleton<BlackBoard>.Instance.isRestart)
        {
            switch (Singleton<BlackBoard>.Instance.Difficulty)
            {
                case BlackBoard.DifficultEnum.Expert:
                    // Same rule as the goal setup elsewhere: a fresh Expert start turns 10 tiles
                    // with offset 3 into 13; restarts keep the JSON value.
                    _collectData.destroyTilePair.number += _collectData.recipeOffset.mediumOffset;
                    break;
            }
        }

        var inmortalCondition = transform.parent.GetComponent<CharacterDestroyTilesCondition>();
        inmortalCondition.inmortal = _collectData.isInmortal;

        if (!_collectData.destroyTilePair.isByColor)
        {
            uICounterPanelConfigurator.uiCounterPanelData.gemIcon = _collectData.destroyTilePair.specificTileThumbnail;
        }

        // Immortal characters give the goal to the CollectTilesActionController; otherwise the
        // parent's destroy-tiles condition tracks it.
        if (_collectData.isInmortal)
        {
            var C = GetComponent<CollectTilesActionController>();
            C.tilePair = _collectData.destroyTilePair;
        }
        else
        {
            inmortalCondition.tilePair = _collectData.destroyTilePair;
        }

    }

    protected override void InitActionState()
    {
    }

    protected override void UpdateActionState()
    {
    }

    protected override void EnterActionState(Hashtable _parameters)
    {
        StartCoroutine(LogicChain());
    }

    protected override void ExitActionState(FSMState _nextState)
    {
        myCharacterBehaviour.RaiseOnCharacterDone();
    }

    IEnumerator LogicChain()
    {
        GameObject fakeTile = null;
        AbstractBoardPiece targetPiece = null;

        // When a round finds no target, it discards the copy it already made and stops the whole
        // loop.
        for (int i = 0; i < ammountOfTilesToSpawn; i++)
        {
            fakeTile = SpawnFakeTile();
            targetPiece = GetTargetBoardPiece();
            if (targetPiece == null)
            {
                GameObject.Destroy(fakeTile);
                break;
            }

            ThrowTile(fakeTile, targetPiece);

            // Without steps, every throw starts in the same frame.
            if(spawnTilesInSteps)
                yield return new WaitForSeconds(timeBetweenSteps);
        }

        // Waits one frame and goes idle without waiting for the tweens, so thrown tiles can still
        // be in flight when the character reports done.
        yield return null;
        ChangeStateToIdle();
    }

    GameObject SpawnFakeTile()
    {
        SpriteRenderer copiedTile;

        Vector3 currentScreenPosition = Vector3.zero;
        Vector3 position = Vector3.zero;

        // Find coords
        currentScreenPosition = Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(transform.position);
        // The character's position is taken to screen space through the world middle-ground camera
        // and back out through the game camera, so the copy starts where the character appears
        // over the board.
        position = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(currentScreenPosition);

        // Copy rendered gem in tile effect
        copiedTile = SpriteUtils.Instance.CopyTile(fakeTileRenderer.GetComponent<SpriteRenderer>().sprite, fakeTileRenderer.transform, position) as SpriteRenderer;

        return copiedTile.gameObject;
    }

    AbstractBoardPiece GetTargetBoardPiece()
    {
        AbstractBoardPiece target = null;
        List<AbstractBoardPiece> availableCellsOnBoard = new List<AbstractBoardPiece>();

        foreach (AbstractTile tile in Singleton<Match3Manager>.Instance.boardData.GetAllTilesInBoard())
        {
            // A tile qualifies only if it has a board piece, type 0, is destructible and is not
            // marked cantBeTarget; the list is rebuilt each round, so a piece whose throw has not
            // landed yet can be picked again.
            if (tile != null && tile.BoardPiece != null && tile.tileType == 0 && tile.isDestructible && !tile.cantBeTarget)
            {
                availableCellsOnBoard.Add(tile.BoardPiece);
            }
        }

        if (availableCellsOnBoard.Count > 0)
            target = availableCellsOnBoard[UnityEngine.Random.Range(0, availableCellsOnBoard.Count)];

        return target;
    }

    void ThrowTile(GameObject fakeTile, AbstractBoardPiece targetPiece)
    {
        // When the tween completes, the fake copy is destroyed and the real tile is spawned in its
        // place.
        fakeTile.transform.DOMove(targetPiece.transform.position, placingSpeed, false).SetSpeedBased().SetEase(animCurve).OnComplete(() =>
        {
            GameObject.Destroy(fakeTile);
            SpawnTileOnBoard(targetPiece);
        });
    }

    void SpawnTileOnBoard(AbstractBoardPiece targetPiece)
    {
        AbstractTile currentTile = null;

        // The old tile is captured before spawning so its GameObject can still be destroyed after
        // the new tile takes the piece.
        if (targetPiece.Tile != null)
        {
            currentTile = targetPiece.Tile;
        }

        Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(targetPiece.BoardPosition, tileToSpawn.tileType, tileToSpawn.tileColor, false);

        if (currentTile != null)
        {
            GameObject.Destroy(currentTile.gameObject);
        }
    }
    #endregion ACTIONS
}
