/*
 * Opens the info popup of the next level after a won level that was the farthest reached. Init
 * finds the next level's button on the path, and CheckCondition also needs that button to exist.
 * Action opens the info right away or, while another popup is open, waits on the window manager's
 * state change until it is ready and no popup remains. The step completes when either level info
 * popup variant is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

public class ShowNextLevelInfo : FlowAction
{
    ObnoNex.Maps.MapStates.AnimationMapState animationMapState;
    ObnoNex.Maps.MapFSM mapFSM;
    int nextLevelIndex;

    bool wasHeroic;
    int difficulty;
    ObnoNex.Maps.Bases.Abstract.AbstractLevelButton levelButton;

    /// <summary>
    /// Either id ends the step in OnWindowShown.
    /// </summary>
    readonly List<WindowId> nextLevelInfoID = new List<WindowId>() { WindowId.LevelInfoPopup, WindowId.LevelInfoPopup_simple };

    public ShowNextLevelInfo() : base()
    {

    }

    protected override void Init()
    {
        animationMapState = Singleton<ObnoNex.Maps.MapFSM>.Instance.animationMapState;
        mapFSM = Singleton<ObnoNex.Maps.MapFSM>.Instance;

        nextLevelIndex = Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(mapFSM.pathDrawer.name, out wasHeroic, out difficulty);
        levelButton = mapFSM.pathDrawer.GetBaseFromLevelIndex(nextLevelIndex);
    }

    protected override bool CheckCondition()
    {
        return animationMapState.isFarthestLevelBlackBoardCached && animationMapState.cameFromGameBlackBoardCached && animationMapState.isWinBlackboardCached &&
            levelButton != null;
    }

    protected override void Action()
    {
        if (WindowManager.Instance.CurrentPopup == null)
        {
            ShowLevelInfo();
        }
        else
        {
            WindowManager.Instance.OnStateChanged += WindowManagerStateChanged;
        }
    }

    private void WindowManagerStateChanged(bool ready)
    {
        // Stays subscribed through state changes that are not ready or still have a popup; only
        // the one that passes unsubscribes.
        if (ready && WindowManager.Instance.CurrentPopup == null)
        {
            WindowManager.Instance.OnStateChanged -= WindowManagerStateChanged;
            ShowLevelInfo();
        }
    }

    private void ShowLevelInfo()
    {
        WindowManager.Instance.OnWindowShown += OnWindowShown;
        levelButton.OpenButtonLevelInfo();
    }

    private void OnWindowShown(Window window)
    {
        if (nextLevelInfoID.Contains(window.WindowId))
        {
            WindowManager.Instance.OnWindowShown -= OnWindowShown;
            ActionCompleted();
        }
    }
}
