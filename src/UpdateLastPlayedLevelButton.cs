/*
 * Flow step that, after a win, refreshes the star count on the button of the level just played.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.Maps.MapStates;

public class UpdateLastPlayedLevelButton : FlowAction
{
    private AnimationMapState animationMapState;
    private MapFSM mapFSM;
    protected override void Init()
    {
        animationMapState = MapFSM.Instance.animationMapState;
        mapFSM = MapFSM.Instance;
    }
    protected override bool CheckCondition()
    {
        return Singleton<MapFSM>.Instance.animationMapState.isWinBlackboardCached;
    }
    protected override void Action()
    {
        // The cached level number is one-based, so level 3 maps to button and progression index 2.
        AbstractLevelButton levelButton = mapFSM.pathDrawer.GetBaseFromLevelIndex(animationMapState.levelNumberBlackBoardCached - 1);
        // The last argument is true when the level had not been completed before.
        levelButton.SetNumberOfStars(Singleton<DordaTo>.Instance.memoryCard.progression.GetLevelInfo(
            Singleton<BlackBoard>.Instance.chapterName,
            "coreMemories",
            animationMapState.levelNumberBlackBoardCached - 1).stars,
            !animationMapState.wasAlreadyCompletedBlackBoardCached);
        ActionCompleted();
    }
}
