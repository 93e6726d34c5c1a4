/*
 * Credits the named power-up in the reward's quantity, removes that reward from the inbox at the
 * location, and saves.
 */
namespace ObnoNex.RewardsSystem.Rewards
{
	public class PowerUpReward : RewardBehaviour 
	{
		public override bool Execute(string location, Reward reward)
		{
			ObnoNex.AppManager.DordaTo.Instance.paymentsManager.GiftPowerUp(reward.name, reward.quantity);
			ObnoNex.AppManager.DordaTo.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
			ObnoNex.AppManager.DordaTo.Instance.SaveGame();
			return true;
		}
	}
}
