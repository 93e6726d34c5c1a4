/*
 * Instantiates the softCoinReward prefab and runs its SoftCoinsReward component in tutorial mode.
 * IsPlayingTutorial always returns false, so the step ends at once.
 */
using ObnoNex.RewardsSystem.Rewards;
using UnityEngine;

public class SpawnSoftCoinTutorialItem : AbstractTutorialItem
{
    public GameObject softCoinReward;

    public override void PlayTutorial()
    {
        GameObject go = Instantiate(softCoinReward);
        SoftCoinsReward reward = go.GetComponent<SoftCoinsReward>();

        reward.ExecuteForTutorial();
    }

    public override bool IsPlayingTutorial()
    {
        return false;
    }
}
