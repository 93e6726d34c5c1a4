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
		/// "Unlimitedlives", else unmatched.
		/// </summary>
		protected BaseReward.Cases CheckExitCase(BaseReward reward, bool fromChest = false)
		{
			if(reward is CharacterReward)
			{
				return fromChest ? BaseReward.Cases.FROM_CHEST_CHARACTER : BaseReward.Cases.FROM_SIMPLE_CHARACTER;
			}
			else
			{
				if(reward.RewardName == "Gems")
				{
					return fromChest ? BaseReward.Cases.FROM_CHEST_GEMS : BaseReward.Cases.FROM_SIMPLE_GEMS;
				}
				else if(reward.RewardName == "Unlimitedlives")
				{
					return fromChest ? BaseReward.Cases.FROM_CHEST_LIFE : BaseReward.Cases.FROM_SIMPLE_LIFE;
				}
				else
				{
					return fromChest ? BaseReward.Cases.FROM_CHEST_UNMATCHED : BaseReward.Cases.FROM_SIMPLE_UNMATCHED;
				}
			}
		}
	}
}
