/*
 * One chain step that moves one of the behaviour's target characters per action, taking
 * targetCharacters in turn. While coordinates remain, it tweens the character to the first board
 * coordinate and removes that coordinate when the tween completes. Otherwise it sends the
 * character off-screen, disables its behaviour and drops its reserved action. The coroutine waits
 * on isMovingCharacter, which MoveCharacter sets and the tween callback clears. It then requests
 * onCharacterMoved through FinalLogicChooser and finishes.
 */
using UnityEngine;
using System.Collections;
using Core.Json.Levels.CharactersSerializer;
using System.Collections.Generic;
using System;
using DG.Tweening;

[RequireComponent(typeof(BaseBehaviour))]
public class MoveCharactersAroundBaseBehaviorActor : AbstractBaseBehaviourActor
{
    public AnimationCurve animCurve;
    public BaseBehaviour.FinalLogic onCharacterMoved;

    [HideInInspector]
    public List<PieceCoords> moveCharacterToCoords;
    [HideInInspector]
    public bool isRandomOrder;

    /// <summary>
    /// Each event passes the moved transform, the running movement number and totalMovements.
    /// </summary>
    public static Action<Transform, int, int> OnMoveCharacterStarted;
    public static Action<Transform, int, int> OnMoveCharacterEnded;

    /// <summary>
    /// Increases on every move and is never reset here, so it counts moves across actions.
    /// </summary>
    private int countMovements;
    public int totalMovements;

    public bool canExileCharacters = true;

    private List<Transform> characterTargets;
    /// <summary>
    /// Wraps around the target list. With three targets the order is 0, 1, 2, 0 and so on.
    /// </summary>
    private int currentTargetIndex;
    private bool isMovingCharacter;
    private bool hasMixedOrder;

    /// <summary>
    /// Because of SetSpeedBased, DOTween treats this as speed instead of duration.
    /// </summary>
    public float moveSpeed = 10.0f;

    protected override void Awake()
    {
        base.Awake();
        currentTargetIndex = 0;
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    public override void DoAction()
    {
        base.DoAction();
        if (isRandomOrder && !hasMixedOrder)
        {
            MixOrder();
        }
        StartCoroutine(LogicChain());
    }

    public override void FinishAction()
    {
        base.FinishAction();
    }

    IEnumerator LogicChain()
    {
        // With no coordinates left and exiling turned off, the step finishes at once without
        // requesting onCharacterMoved.
        if (moveCharacterToCoords.Count == 0 && !canExileCharacters)
        {
            FinishAction();
            yield break;
        }

        if (waitForStableBoardToStart)
        {
            while (!Match3Manager.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }

        characterTargets = baseBehaviour.targetCharacters;

        // With no targets, nothing moves, but onCharacterMoved is still requested.
        if (characterTargets.Count > 0)
        {
            MoveCharacter(characterTargets[currentTargetIndex]);

            while (isMovingCharacter)
            {
                yield return null;
            }

            ++currentTargetIndex;
            if (currentTargetIndex >= characterTargets.Count)
            {
                currentTargetIndex = 0;
            }
        }

        baseBehaviour.FinalLogicChooser(onCharacterMoved);
        FinishAction();
        yield return null;
    }
      

    void MoveCharacter(Transform toMoveTranform)
    {
        if (toMoveTranform == null)
            Debug.LogError("toMoveTranform es null");

        ++countMovements;

        Vector3 targetPosition;

        BaseBehaviour otherBehaviour = toMoveTranform.GetComponentInChildren<BaseBehaviour>();

        // This distance supplies the depth for ScreenToWorldPoint, so the target stays at the
        // character's depth from the middle-ground camera.
        var distance = Vector3.Distance(ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.worldMiddleGroundCamera.transform.position, toMoveTranform.position);

        // The board position is projected through the game camera to the screen, then back into
        // the world through the middle-ground camera.
        if (moveCharacterToCoords.Count > 0)
        {
            targetPosition = moveCharacterToCoords[0].GetFinalPosition();
            targetPosition = Match3Manager.Instance.gameCamera.WorldToScreenPoint(targetPosition);
            targetPosition.z = distance;
            targetPosition = ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.worldMiddleGroundCamera.ScreenToWorldPoint(targetPosition);
        }
        else {

            targetPosition = GetExitPoint(toMoveTranform);

            if (otherBehaviour != null)
            {
                otherBehaviour.DisableBehaviour();
                otherBehaviour.uiCounterPanel.FinishPanelUI();
            }

            // Only the first reservation belonging to the exiled behaviour is removed. The loop
            // stops right after Remove.
            foreach (ObnoNex.Game.Turns.ActionReservation action in ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.Characters.actionsReservedPool)
            {
                if ((action.behaviour != null) && (otherBehaviour != null))
                    if (action.behaviour == otherBehaviour)
                    {
                        ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.Characters.actionsReservedPool.Remove(action);
                        break;
                    }
            }
        }

        isMovingCharacter = true;

        if (OnMoveCharacterStarted != null)
            OnMoveCharacterStarted(toMoveTranform, countMovements, totalMovements);

        // The callback consumes the coordinate and clears isMovingCharacter, which releases the
        // waiting coroutine.
        toMoveTranform.DOMove(targetPosition, moveSpeed).SetEase(animCurve).SetSpeedBased().OnComplete(() =>
        {
            if (moveCharacterToCoords.Count > 0)
                moveCharacterToCoords.RemoveAt(0);

            isMovingCharacter = false;

            if (OnMoveCharacterEnded != null)
                OnMoveCharacterEnded(toMoveTranform, countMovements, totalMovements);
        });
    }

    /// <summary>
    /// Picks a point 15% of the screen width beyond the side edge nearer the character. Its height
    /// is 35% of the screen height, measured from the top or the bottom edge to match the
    /// character's half. For example, on a 1000×800 screen a character at (700, 600) gets (1150,
    /// 520).
    /// </summary>
    Vector3 GetExitPoint(Transform characterTransform)
    {
        Vector3 screenPosition;
        var distance = Vector3.Distance(ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.worldMiddleGroundCamera.transform.position, characterTransform.position);

        screenPosition = ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.worldMiddleGroundCamera.WorldToScreenPoint(characterTransform.position);

        if (screenPosition.x > Screen.width / 2f)
        {
            if (screenPosition.y > Screen.height / 2f)
            {
                screenPosition = new Vector3(Screen.width + (Screen.width * 0.15f), Screen.height - (Screen.height * 0.35f));
            }
            else
            {
                screenPosition = new Vector3(Screen.width + (Screen.width * 0.15f), Screen.height * 0.35f);
            }
        }
        else
        {
            if (screenPosition.y > Screen.height / 2f)
            {
                screenPosition = new Vector3(-(Screen.width * 0.15f), Screen.height - (Screen.height * 0.35f));
            }
            else
            {
                screenPosition = new Vector3(-(Screen.width * 0.15f), Screen.height * 0.35f);
            }
        }

        screenPosition.z = distance;
        screenPosition = ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.worldMiddleGroundCamera.ScreenToWorldPoint(screenPosition);

        return screenPosition;
    }

    /// <summary>
    /// Only sets the flag, so DoAction calls this at most once.
    /// </summary>
    private void MixOrder()
    {
        hasMixedOrder = true;
    }
}
