/*
 * Shows the app rating prompt after a won level when AppRater reports it is time, and completes
 * when the rate popup window is hidden.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;

public class ShowRate : FlowAction
{
    ObnoNex.Maps.MapStates.AnimationMapState animationMapState;
    ObnoNex.Maps.MapFSM mapFSM;
    int nextLevelIndex;

    bool wasHeroic;
    int difficulty;
    ObnoNex.Maps.Bases.Abstract.AbstractLevelButton levelButton;

    public ShowRate() : base()
    {

    }

    protected override void Init()
    {
        animationMapState = Singleton<ObnoNex.Maps.MapFSM>.Instance.animationMapState;
        mapFSM = Singleton<ObnoNex.Maps.MapFSM>.Instance;

        nextLevelIndex = Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(mapFSM.pathDrawer.name, out wasHeroic, out difficulty);
        levelButton = mapFSM.pathDrawer.GetBaseFromLevelIndex(nextLevelIndex);
    }

    protected override bool CheckCondition()//if is a level complete then open rate
    {
        return animationMapState.isWinBlackboardCached &&
            AppRater.IsTimeToShowRate();
    }

    protected override void Action()
    {
        AppRater.ShowRate();
        // Completion waits for the rate popup to be hidden, so the flow stays on this step while
        // it is open; hidden events for other windows are ignored.
        WindowManager.Instance.OnWindowHidden += OnWindowHidden;
    }
    private void OnWindowHidden(Window window)
    {
        if (window.WindowId == WindowId.RatePopup)
        {
            ActionCompleted();
        }
    }
}
