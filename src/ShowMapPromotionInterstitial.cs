/*
 * Launches the queued map interstitials when any exist and completes only when a window with the
 * interstitial popup id is hidden.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class ShowMapPromotionInterstitial : FlowAction
{
    /// <summary>
    /// Window id whose hidden event ends the step; hidden events for other windows are ignored.
    /// </summary>
    WindowId preregistrationId = WindowId.InterstitialPopup;

    public ShowMapPromotionInterstitial()
    {

    }

    protected override void Init()
    {
    }

    protected override bool CheckCondition()
    {
        return Singleton<DordaTo>.Instance.promotionsController.MapInterstitials.Count > 0;
    }

    protected override void Action()
    {
        WindowManager.Instance.OnWindowHidden += OnWindowHidden;
        Singleton<DordaTo>.Instance.promotionsController.LaunchMapInterstitials();
    }

    private void OnWindowHidden(Window window)
    {
        if (window.WindowId == preregistrationId)
        {
            ActionCompleted();
        }
    }
}
