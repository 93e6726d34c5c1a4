/*
 * Base for the items a rewards popup shows, each driven through the Show, Tapped and Exit
 * coroutines, which take an optional callback that subclasses keep in the protected fields.
 * CheckExitCase maps a reward to the BaseReward.Cases value used to animate it out of the popup.
 */
using System;
using System.Collections;
using ObnoNex.RewardsSystem.Rewards;
using UnityEngine;

namespace ObnoNex.UI.PopUps.RewardsPopup
{
	public abstract class AbstractRewardsPopupItem : MonoBehaviour
	{
		public DooberingEditConfig configuration;

		protected Action showCallBack;
		protected Action tapCallBack;
		protected Action exitCallBack;

		public abstract IEnumerator Show(RewardsPopupWindowView.RewardsObtained rewardsObtained, Action callback = null);
		public abstract IEnumerator Tapped(Action callback = null);
		public abstract IEnumerator Exit(Action callback = null);

		/// <summary>
		/// Picks the exit path by reward kind: characters first, then by name "Gems" or
		/// "Unlimitedlives", else a power-up.
		/// </summary>
		protected BaseReward.Cases CheckExitCase(BaseReward reward, bool fromChest = false)
		{
			// fromChest chooses the Chest variant of each pair, otherwise the Ui variant; the name
			// checks are exact, case-sensitive matches.
			if(reward is CharacterReward)
			{
				return fromChest ? BaseReward.Cases.CharactersFromChest : BaseReward.Cases.CharactersFromUi;
			}
			else
			{
				if(reward.RewardName == "Gems")
				{
					return fromChest ? BaseReward.Cases.GemsFromChest : BaseReward.Cases.GemsFromUi;
				}
				else if(reward.RewardName == "Unlimitedlives")
				{
					return fromChest ? BaseReward.Cases.LivesFromChest : BaseReward.Cases.LivesFromUi;
				}
				else
				{
					return fromChest ? BaseReward.Cases.PowerUpFromChest : BaseReward.Cases.PowerUpFromUi;
				}
			}
		}
	}
}
