/*
 * Shows the missions button when the current chapter has active missions, then completes
 * immediately without waiting on anything.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class ShowMissionsButton : FlowAction
{
    public ShowMissionsButton() : base()
    {
    }

    protected override void Init()
    {
    }

    protected override bool CheckCondition()
    {
        return Singleton<DordaTo>.Instance.missionsManager.HasActiveMissionsInCurrentChapter();
    }

    protected override void Action()
    {
        Singleton<DordaTo>.Instance.missionsManager.ShowMissionsButton();
        ActionCompleted();
    }
}
