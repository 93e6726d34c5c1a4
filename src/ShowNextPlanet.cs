/*
 * Opens the next-planet popup after the player wins the last level of a chapter, unless the
 * coming-soon settings claim that moment. CheckCondition compares the blackboard level number with
 * the chapter's node count. Action maps the current chapter name to the next one, enables the
 * current window's top buttons and navigates to the popup. The step completes when that popup is
 * shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using DebugTools;
using ObnoNex.RewardsSystem;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.blackBoard;
using ObnoNex.UI.Windows;

public class ShowNextPlanet : FlowAction
{
    ObnoNex.Maps.MapStates.AnimationMapState animationMapState;
    ObnoNex.Maps.MapFSM mapFSM;
    int nextLevelIndex;

    bool wasHeroic;
    int difficulty;
    ObnoNex.Maps.Bases.Abstract.AbstractLevelButton levelButton;

    public ShowNextPlanet() : base()
    {

    }

    public ShowNextPlanet(string group) : base(group)
    {

    }

    public ShowNextPlanet(string group, Type jumpToActionWhenCompleted) : base(group, jumpToActionWhenCompleted)
    {

    }

    public ShowNextPlanet(string group, Type jumpToActionWhenCompleted, Type jumpToActionWhenConditionNotMet) : base(group, jumpToActionWhenCompleted, jumpToActionWhenConditionNotMet)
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
        // Example: in a chapter of 10 nodes only level number 10 passes; this reads the live
        // blackboard level number, not the cached one used by IsTimeToShowComingSoon.
        return animationMapState.cameFromGameBlackBoardCached && animationMapState.isWinBlackboardCached &&
                BlackBoard.Instance.LevelNumber == DordaTo.Instance.configuration.progression.GetNodeCount(mapFSM.pathDrawer.name)  &&
                !IsTimeToShowComingSoon();
    }

    protected override void Action()
    {
        List<object> chapterName = new List<object>();

        // Only one chapter name has a successor; any other logs an error and the popup gets an
        // empty list of names.
        switch (BlackBoard.Instance.chapterName)
        {
            case "Jakku":
                chapterName.Add("Takodana");
                break;
            default:
                Debug.LogError("Planet name mistmach.");
                break;
        }

        WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(chapterName);

        (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).EnableTopButtons(this);

        WindowManager.Instance.OnWindowShown += OnWindowShown;
        // Unlike ShowComingSoon this navigates with ExecuteIfReady; the step still ends only on
        // the shown event.
        WindowManager.Instance.NavigateTo(WindowId.NextPlanetPopup, windowViewConfiguration, NavigationActionPriority.ExecuteIfReady);
    }

    private void OnWindowShown(Window window)
    {
        if (window.WindowId == WindowId.NextPlanetPopup)
        {
            ActionCompleted();
        }
    }

    /// <summary>
    /// Same test as ShowComingSoon: the configured chapter name and level number must match the won
    /// level, with an out-of-range configured number replaced by the node count. Missing
    /// configuration or an empty chapter name gives false, which lets this step run.
    /// </summary>
    private bool IsTimeToShowComingSoon()
    {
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

        if (levelNumberConfiguration < 0 || levelNumberConfiguration > levelCount)
        {
            levelNumberConfiguration = levelCount;
        }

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
