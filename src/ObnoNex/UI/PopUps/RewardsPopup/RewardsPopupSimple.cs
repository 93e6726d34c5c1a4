/*
 * Shows simple rewards one by one inside a layout container. PrepopulateSimpleRewards can reserve
 * slots with placeholders; each Show then takes the first placeholder's sibling index, destroys
 * the placeholder and puts a newly created SimpleReward at that index, so items land in their
 * reserved slots. Tapped and Exit only store or run their callbacks. The rewards leave through
 * CloseAll, which moves them out one at a time and asks the rewards popup to exit once the last
 * move finishes.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.UI.PopUps.RewardsPopup
{
	public class RewardsPopupSimple : AbstractRewardsPopupItem
	{
		[Header("References")]
        	public RectTransform simpleRewardContainer;
		public Animator animator;

		private List<SimpleReward> simpleRewards = new List<SimpleReward>();
		private List<GameObject> placeholders = new List<GameObject>();
		
		public void PrepopulateSimpleRewards(List<Reward> rewards)
		{
			foreach(Reward r in rewards)
			{
				// Only the Consumible, Currency and PowerUp families reserve a placeholder; other
				// families add nothing.
				switch(r.family)
				{
					case "Consumible":
					case "Currency":
					case "PowerUp":
						AddLayoutPlaceholder();
						break;
				}
			}
		}
		
		private void AddLayoutPlaceholder()
		{
			var placeholder = Singleton<RenneZoUtils>.Instance.SetAsChild(Resources.Load("RewardLayoutPlaceholder") as GameObject, simpleRewardContainer, "RewardLayoutPlaceholder");
			placeholders.Add(placeholder);
		}

		public override IEnumerator Show(RewardsPopupWindowView.RewardsObtained rewardsObtained, System.Action callback = null)
		{
			int i = 0;
			//Assert reward is from SimpleFamily
			if(!rewardsObtained.isSimple)
			{
				Debug.LogError("Reward incorrecta");
				yield break;
			}
			
			showCallBack = callback;
			
			// With no placeholder left the index stays 0, so the new item goes first in the
			// container.
			if(placeholders.Count > 0)
			{
				GameObject placeholder = placeholders[0];
				i = placeholder.transform.GetSiblingIndex();
				placeholders.Remove(placeholder);
				Destroy(placeholder);
			}
			
			// The prefab is found by the reward name plus "_SimpleReward", and only the first
			// reward is shown.
			GameObject simplePrefab = Resources.Load(rewardsObtained.rewards[0].name + "_SimpleReward") as GameObject;

			GameObject simpleGameObject = (GameObject)GameObject.Instantiate(simplePrefab);
			
			simpleGameObject.name = "SimpleRewardItem";
			simpleGameObject.transform.SetParent(simpleRewardContainer);
			simpleGameObject.transform.localPosition = Vector3.zero;
			simpleGameObject.transform.localRotation = Quaternion.identity;
			simpleGameObject.transform.localScale = simplePrefab.transform.localScale;
			simpleGameObject.transform.SetSiblingIndex(i);

			SimpleReward simpleReward = simpleGameObject.GetComponent<SimpleReward>();
			simpleReward.SetReward(rewardsObtained.rewards[0].name, rewardsObtained.rewards[0].quantity, rewardsObtained.rewards[0].family);
			simpleReward.SetTrigger ("SimpleRewardEnter");

			simpleRewards.Add(simpleReward);

			if (showCallBack != null)
			{
				showCallBack();
			}
		}

		public override IEnumerator Tapped(System.Action callback = null)
		{
			tapCallBack = callback;
			yield break;
		}
		
		public override IEnumerator Exit(System.Action callback = null)
		{
			exitCallBack = callback;

			if (exitCallBack != null)
			{
				exitCallBack();
			}
			yield break;
		}

		public IEnumerator CloseAll()
		{
			//rewards items
			int pendingMoves = simpleRewards.Count;
			// Rewards leave in reverse order of showing, with a random pause of 0.1 to 0.3 seconds
			// between starts.
			for (int i = simpleRewards.Count - 1; i >= 0; i--)
			{
				SimpleReward reward = simpleRewards[i];

				BaseReward.Cases exitUI = CheckExitCase(reward);

				reward.MoveTo(configuration, exitUI, Singleton<WindowManager>.Instance.Canvas.worldCamera, () =>
				{
					simpleRewards.Remove(reward);
					// pendingMoves counts down from the starting number, so only the last move to
					// finish makes the popup exit, whatever order the moves finish in.
					pendingMoves--;
					
					if (pendingMoves == 0)
					{
						var rp = Singleton<WindowManager>.Instance.CurrentPopup.GameObject.GetComponent<RewardsPopupWindowView>();
						
						if(rp!=null)
							rp.Exitpopups();
					}
				});
				
				yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
			}
			
			// Clearing here runs before the delayed move callbacks; they count pendingMoves, not
			// simpleRewards.Count.
			simpleRewards.Clear();
		}
		
		protected void FinishExitAnimation()
		{
			//Inform that the exit finished
			if (exitCallBack != null)
			{
				exitCallBack();
			}
		}
	}
}
