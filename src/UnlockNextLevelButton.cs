/*
 * Flow step that unlocks the next level's button without animation after a return from a won game
 * on the farthest level.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.Maps.MapStates;
using UnityEngine;

public class UnlockNextLevelButton : FlowAction
{
    private AnimationMapState animationMapState;
    private MapFSM mapFSM;
    private int nextLevelIndex;
    private bool wasHeroic;
    private int difficulty;
    AbstractLevelButton levelButton;
    protected override void Init()
    {
        animationMapState = MapFSM.Instance.animationMapState;
        mapFSM = MapFSM.Instance;
        // Also returns, through out parameters, whether that level was heroic, which blocks the
        // unlock, and its difficulty.
        nextLevelIndex = DordaTo.Instance.memoryCard.progression.GetNextLevelFromChapter(mapFSM.pathDrawer.name, out wasHeroic, out difficulty);
    }

    protected override bool CheckCondition()
    {
        // All five conditions must hold; the index check keeps GetBaseFromLevelIndex within the
        // chapter's node count.
        return animationMapState.isFarthestLevelBlackBoardCached && animationMapState.cameFromGameBlackBoardCached &&
            animationMapState.isWinBlackboardCached && !wasHeroic && nextLevelIndex < DordaTo.Instance.configuration.progression.GetNodeCount(mapFSM.pathDrawer.name);
    }

    protected override void Action()
    {
        levelButton = mapFSM.pathDrawer.GetBaseFromLevelIndex(nextLevelIndex);
        levelButton.setUnlockedWithoutAnimation();
        levelButton.IsActive = true;
        ActionCompleted();
    }
}
