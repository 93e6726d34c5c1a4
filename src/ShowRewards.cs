/*
 * Always runs: it locks map input and asks the reward controller to check rewards for the user's
 * current map. On the static rewards-completed event it unsubscribes, unlocks input and completes.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;

public class ShowRewards : FlowAction
{

    public ShowRewards() : base()
    {
    }

    ~ShowRewards()
    {
        RewardController.OnRewardsCompleted -= OnRewardsCompleted;
    }

    protected override void Init()
    {
    }

    protected override bool CheckCondition()
    {
        return true;
    }

    protected override void Action()
    {
        // The handler is attached before CheckRewards so a completion raised inside that call is
        // heard.
        RewardController.OnRewardsCompleted += OnRewardsCompleted;
        InputManager.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);
        Singleton<DordaTo>.Instance.rewardController.CheckRewards(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap());
    }

    private void OnRewardsCompleted()
    {
        RewardController.OnRewardsCompleted -= OnRewardsCompleted;
        InputManager.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
        ActionCompleted();
    }
}
