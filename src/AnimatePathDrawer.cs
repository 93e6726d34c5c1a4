/*
 * Animates the path line on the map towards the next level after a won level that was the farthest
 * one reached. Init reads the next level index from saved progression for the chapter named by the
 * path drawer's object. CheckCondition decides from the animation state's cached flags. Action
 * locks map input, starts the line animation and waits for the static PathDrawer end event, which
 * unlocks input and completes the step.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;

public class AnimatePathDrawer : FlowAction
{
    ObnoNex.Maps.MapStates.AnimationMapState animationMapState;
    ObnoNex.Maps.MapFSM mapFSM;
    int nextLevelIndex;

    bool wasHeroic;
    int difficulty;
    ObnoNex.Maps.Bases.Abstract.AbstractLevelButton levelButton;

    public AnimatePathDrawer() : base()
    {
    }

    public AnimatePathDrawer(string group) : base(group)
    {

    }

    public AnimatePathDrawer(string group, Type jumpToActionWhenCompleted) : base(group, jumpToActionWhenCompleted)
    {

    }

    public AnimatePathDrawer(string group, Type jumpToActionWhenCompleted, Type jumpToActionWhenConditionNotMet) : base(group, jumpToActionWhenCompleted, jumpToActionWhenConditionNotMet)
    {

    }

    protected override void Init()
    {
        animationMapState = Singleton<ObnoNex.Maps.MapFSM>.Instance.animationMapState;
        mapFSM = Singleton<ObnoNex.Maps.MapFSM>.Instance;

        nextLevelIndex = Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(mapFSM.pathDrawer.name, out wasHeroic, out difficulty);
    }

    protected override bool CheckCondition()
    {
        // Example: with a cached level number of 5 and a next level index of 4, the last clause is
        // false and no path is drawn; the step is also skipped once the next index reaches the
        // chapter's node count.
        return animationMapState.isFarthestLevelBlackBoardCached && animationMapState.cameFromGameBlackBoardCached && animationMapState.isWinBlackboardCached &&
            !wasHeroic && //avoid this case
            nextLevelIndex < Singleton<ObnoNex.AppManager.DordaTo>.Instance.configuration.progression.GetNodeCount(mapFSM.pathDrawer.name) &&
            nextLevelIndex != animationMapState.levelNumberBlackBoardCached - 1;
    }

    protected override void Action()
    {
        // Subscribing before the animation starts means an end event raised during
        // InitLineAnimation is still heard.
        PathDrawer.OnUpdatingEnded += PathDrawer_OnUpdatingEnded;
        InputManager.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);
        mapFSM.pathDrawer.InitLineAnimation();
    }

    private void PathDrawer_OnUpdatingEnded()
    {
        PathDrawer.OnUpdatingEnded -= PathDrawer_OnUpdatingEnded;
        InputManager.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
        ActionCompleted();
    }
}
