/*
 * Scrolls the map camera to the next level after a won level that was the farthest reached. Init
 * reads the next level index from saved progression for the chapter named by the path drawer's
 * object. CheckCondition needs the cached farthest, came-from-game and win flags and a next index
 * inside the chapter's node count. Action locks map input and starts the camera's auto move, and
 * the static auto-move end event unlocks input and completes.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;

public class MoveMap : FlowAction
{
    ObnoNex.Maps.MapStates.AnimationMapState animationMapState;
    MapFSM mapFSM;
    int nextLevelIndex;

    bool wasHeroic;
    int difficulty;
    ObnoNex.Maps.Bases.Abstract.AbstractLevelButton levelButton;

    public MoveMap() : base()
    {
    }

    public MoveMap(string group) : base(group)
    {

    }

    public MoveMap(string group, Type jumpToActionWhenCompleted) : base(group, jumpToActionWhenCompleted)
    {

    }

    public MoveMap(string group, Type jumpToActionWhenCompleted, Type jumpToActionWhenConditionNotMet) : base(group, jumpToActionWhenCompleted, jumpToActionWhenConditionNotMet)
    {

    }

    protected override void Init()
    {
        animationMapState = Singleton<MapFSM>.Instance.animationMapState;
        mapFSM = Singleton<MapFSM>.Instance;

        nextLevelIndex = Singleton<DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(mapFSM.pathDrawer.name, out wasHeroic, out difficulty);
    }

    protected override bool CheckCondition()
    {
        // Example: in a chapter of 10 nodes a next index of 9 passes and 10 fails.
        return animationMapState.isFarthestLevelBlackBoardCached && animationMapState.cameFromGameBlackBoardCached && animationMapState.isWinBlackboardCached &&
            nextLevelIndex < Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(mapFSM.pathDrawer.name);
    }

    protected override void Action()
    {
        MovePathCameraBehaviour.OnAutoMovingEnded += OnAutoMovingEnded;
        InputManager.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);
        mapFSM.moveCameraBehaviour.StartAutoMove(Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(mapFSM.pathDrawer.name, nextLevelIndex), 1);
    }

    /// <summary>
    /// The bool argument is ignored; any end of the auto move completes the step.
    /// </summary>
    private void OnAutoMovingEnded(bool obj)
    {
        MovePathCameraBehaviour.OnAutoMovingEnded -= OnAutoMovingEnded;
        InputManager.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
        ActionCompleted();
    }
}
