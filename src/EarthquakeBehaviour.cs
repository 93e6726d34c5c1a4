/*
 * Runs an earthquake character's action. When its turn comes it locks input, plays its animation
 * and waits one second. It then sweeps the board row by row quakeStrength times, destroying every
 * BlockerTile it finds while the render camera shakes. The base class state machine drives the
 * action: DoAction enters the action state and EnterActionState stops hints and starts LogicChain.
 * LogicChain's final ChangeStateToIdle leaves the action state, and ExitActionState then reports
 * the character as done. UpdateFromJson reads the collect settings that set the character's tile
 * goal.
 */
using ElmeNex.Core.Utils;
using static ElmeNex.StatesMachine.FSM;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using System.Collections;
using UnityEngine;

using BlackBoard = ObnoNex.blackBoard.BlackBoard;
using Task = ObnoNex.Utils.Task;

public class EarthquakeBehaviour : AbstractBaseBehaviour
{
    public ParticleSystem myParticle;
    public int quakeStrength = 1;
    /// <summary>
    /// Pause after each row; it also sets the camera shake length for each row.
    /// </summary>
    public float delatyBetweenRows = 0.1f;

    private CameraShake cameraShake;

    public override void InitComponent(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
    {
        base.InitComponent(jsonData, boardNumber);

        // Cached here because HitAllBlockers turns this component on and off on every sweep.
        cameraShake = Singleton<SWGame>.Instance.renderBoardCamera.GetComponent<CameraShake>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Stops a running LogicChain so it no longer touches the board after this object is gone.
        StopAllCoroutines();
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
                    // On a fresh (non-restart) Expert start the goal count grows by mediumOffset,
                    // so 10 tiles with an offset of 3 become 13; other difficulties keep the JSON
                    // value.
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

        // Immortal characters hand the goal to the CollectTilesActionController; otherwise the
        // destroy-tiles condition on the parent tracks it.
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

    #region Actions

    protected override void SeekTarget(System.Collections.Generic.List<System.Collections.Generic.List<AbstractTile>> candidates)
    {
    }

    protected override void DoAction()
    {
        ChangeStateToAction();
    }

    public override void Die()
    {
        base.Die();
        myCharacterBehaviour.Die();
        ChangeStateToDead();
    }

    public void PlayParticle()
    {
        myParticle.Play();
    }

    IEnumerator LogicChain()
    {
        actionController.Disable();
        uiCounterPanel.BlockUIPanel();
        DoAnimation();

        yield return new WaitForSeconds(1.0f);

        int totalHits = 0;
        // Each pass is a full board sweep; with quakeStrength 0 no sweep runs and the character
        // returns to idle after the one-second pause.
        while (totalHits < quakeStrength)
        {
            yield return StartCoroutine(HitAllBlockers());
            totalHits++;
        }

        actionController.Enable();
        uiCounterPanel.UnBlockUIPanel();
        ChangeStateToIdle();
    }

    IEnumerator HitAllBlockers()
    {
        BoardData board = Singleton<Match3Manager>.Instance.boardData;
        WaitForSeconds waiter = new WaitForSeconds(delatyBetweenRows);

        cameraShake.enabled = true;
        for (int i = 0; i < board.numRows; ++i)
        {
            // Example: with a 0.1 s row delay the shake value is 0.08 for each row.
            cameraShake.shake = delatyBetweenRows - .02f;
            for (int j = 0; j < board.numColumns; ++j)
            {
                // A board cell can be null, and so can a cell's tile, so both are checked before
                // the type test.
                if (board[i, j] != null && board[i, j].Tile != null && board[i, j].Tile is BlockerTile)
                {
                    board[i, j].Tile.Destroy(true);
                }
            }
            // One row per wait, so a 9-row board with a 0.1 s delay takes about 0.9 s per sweep.
            yield return waiter;
        }
        cameraShake.enabled = false;
    }

    protected override void InitActionState()
    {
    }

    protected override void EnterActionState(Hashtable _parameters)
    {
        Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this);

        StartCoroutine(LogicChain());
    }

    protected override void UpdateActionState()
    {
    }

    protected override void ExitActionState(FSMState _nextState)
    {
        // Reached when LogicChain switches to idle, so the done signal comes only after every
        // sweep has finished.
        myCharacterBehaviour.RaiseOnCharacterDone();
    }
    #endregion ACTIONS

}
