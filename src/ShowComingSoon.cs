/*
 * Opens the coming-soon popup when the player has just won the last level of a chapter and that
 * level matches the chapter and level number in the coming-soon settings. Init reads the next
 * level index from saved progression. CheckCondition combines the animation state's cached flags
 * with a last-level test and IsTimeToShowComingSoon. Action navigates to the popup and completes
 * once it is shown.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using DebugTools;
using ObnoNex.RewardsSystem;
using ObnoNex.Maps;
using ObnoNex.blackBoard;

public class ShowComingSoon : FlowAction
{
    ObnoNex.Maps.MapStates.AnimationMapState animationMapState;
    ObnoNex.Maps.MapFSM mapFSM;
    int nextLevelIndex;

    bool wasHeroic;
    int difficulty;

    public ShowComingSoon() : base()
    {

    }

    public ShowComingSoon(string group) : base(group)
    {

    }

    public ShowComingSoon(string group, Type jumpToActionWhenCompleted) : base(group, jumpToActionWhenCompleted)
    {

    }

    public ShowComingSoon(string group, Type jumpToActionWhenCompleted, Type jumpToActionWhenConditionNotMet) : base(group, jumpToActionWhenCompleted, jumpToActionWhenConditionNotMet)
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
        // Example: with 10 nodes, a next index of 9 gives 9 + 1 >= 10, so the last-level clause is
        // true.
        return animationMapState.isFarthestLevelBlackBoardCached && animationMapState.cameFromGameBlackBoardCached && animationMapState.isWinBlackboardCached &&
                nextLevelIndex + 1 >= Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(mapFSM.pathDrawer.name) &&  //is last level in chapter
                IsTimeToShowComingSoon();
    }

    protected override void Action()
    {
        WindowManager.Instance.OnWindowShown += OnWindowShown;
        // Completion comes from the shown event rather than this call, so the step stays open
        // until the popup actually appears.
        WindowManager.Instance.NavigateTo(WindowId.ComingSoonPopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    private void OnWindowShown(Window window)
    {
        // Shown events for other windows are ignored.
        if (window.WindowId == WindowId.ComingSoonPopup)
        {
            ActionCompleted();
        }
    }

    private bool IsTimeToShowComingSoon()
    {
        // Any missing singleton, configuration, settings or coming-soon block means no popup.
        if (animationMapState == null || !DordaTo.IsInstanceValid || DordaTo.Instance.configuration == null || DordaTo.Instance.configuration.settings == null || DordaTo.Instance.configuration.settings.ComingSoon == null)
        {
            return false;
        }

        var comingSoonSettings = DordaTo.Instance.configuration.settings.ComingSoon;
        string chapterNameConfiguration = comingSoonSettings.chapterName;
        int levelNumberConfiguration = comingSoonSettings.levelNumber;

        if (string.IsNullOrEmpty(chapterNameConfiguration))
        {
            return false;
        }

        bool isChapterAndWinCorrect = false;

        int levelNumberBlackboard = animationMapState.levelNumberBlackBoardCached;
        bool isWinBlackboard = animationMapState.isWinBlackboardCached;
        bool isCameFromGameBlackboard = animationMapState.cameFromGameBlackBoardCached;
        string chapterNameBlackboard = BlackBoard.Instance.chapterName;

        int levelCount = DordaTo.Instance.configuration.progression.GetNodeCount(mapFSM.pathDrawer.name);

        // A configured number below 0 or above the node count falls back to the last level: with
        // 10 nodes, -1 or 12 becomes 10.
        if (levelNumberConfiguration < 0 || levelNumberConfiguration > levelCount)
        {
            levelNumberConfiguration = levelCount;
        }

        // The chapter is compared by name with the live blackboard, while the level number and
        // flags come from the animation state's cached copies.
        if (isWinBlackboard && isCameFromGameBlackboard && chapterNameBlackboard == chapterNameConfiguration && levelNumberBlackboard == levelNumberConfiguration)
        {
            isChapterAndWinCorrect = true;
        }
        else
        {
            isChapterAndWinCorrect = false;
        }

        return isChapterAndWinCorrect;
    }
}
