/*
 * Builds a Reward from the inspector-set name, quantity and family, then gives it through the
 * reward controller and finishes at once.
 */
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using UnityEngine;

public class GiftRewardTutorialItem : AbstractTutorialItem
{

    [PossibleRewards]
    public string rewardName;
    public int quantity;
    public FamilyRewards family;
    
    public override void PlayTutorial()
    {
        // The family enum is passed as its name string.
        Reward reward = new Reward(rewardName, quantity, family.ToString());
        Singleton<DordaTo>.Instance.rewardController.GiveReward(reward);
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
