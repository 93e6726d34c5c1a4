/*
 * Launches the map promotion button when the promotions controller has any map buttons, then
 * completes at once without waiting on the button.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class ShowMapPromotionButton : FlowAction
{

    public ShowMapPromotionButton()
    {

    }

    protected override void Init()
    {
    }

    protected override bool CheckCondition()
    {
        return Singleton<DordaTo>.Instance.promotionsController.MapButtons.Count > 0;
    }

    protected override void Action()
    {
        Singleton<DordaTo>.Instance.promotionsController.LaunchMapButton();
        ActionCompleted();
    }
}
