/*
 * Shows a chest that holds several simple rewards. Show looks up the box by name, loads its model
 * prefab from Resources or an asset bundle, instantiates it under modelContainerTransform and lets
 * its RewardChestController play the entrance. Tapped creates one SimpleReward per reward in the
 * chest slots and opens the chest, after which animation events play the open particles and the
 * rewards' exit from the chest. Exit makes the chest disappear, waits, and moves every reward out,
 * calling the exit callback once all moves have reported back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem.Rewards;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.UI.PopUps.RewardsPopup
{
	public class RewardsPopupChest : AbstractRewardsPopupItem
	{
		/// <summary>
		/// Slot parents for the chest's rewards: reward i goes under slot i, so there must be at
		/// least as many slots as rewards.
		/// </summary>
		public Transform[] rewardsTransform;
		public Animator rewardsAnimator;
        public Transform modelContainerTransform;
		

		private List<SimpleReward> simpleRewards;
		private RewardsPopupWindowView.RewardsObtained rewardsObtained;
		private RewardChestController chestController;

		private int numberOfDoneMoves;

		private const string CHEST_EXIT_AUDIO = "UI_Rewards_chestTeleport";

		private void OnDestroy()
		{
			StopAllCoroutines();
		}

		public override IEnumerator Show(RewardsPopupWindowView.RewardsObtained rewardsObtained, Action callback = null)
		{
			this.rewardsObtained = rewardsObtained;

			if (rewardsObtained.isSimple)
			{
				Debug.LogError("Reward Incorrecta");
				yield break;
			}

			BoxesJson box = Singleton<DordaTo>.Instance.itemController.GetBox(rewardsObtained.name);

			// Loading waits until this object is active, checking once per frame.
			while(!gameObject.activeSelf)
			{
				yield return null;
			}

			GameObject go = null;

			// Resources is used when the prefab bundle is excluded or the box names no bundle at
			// all.
			if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(box.assetBundle) || string.IsNullOrEmpty(box.assetBundle))
			{
				go = Resources.Load( box.prefabName ) as GameObject;
			}
			else
			{
				yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(box.assetBundle, box.prefabName, (result) =>
				{
					go = result;
				}));
			}

			if(go  != null)
			{
                GameObject go2 = Instantiate( go, modelContainerTransform );

                go2.transform.localPosition = go.transform.localPosition;
                go2.transform.localRotation = go.transform.localRotation;
                go2.transform.localScale = go.transform.localScale;

				chestController = go2.GetComponent<RewardChestController>();
			}

			// Without a controller, because no prefab loaded or it lacks the component, the error
			// is logged and callback is never called.
			if (chestController == null)
			{
				Debug.LogError("Chest controller not found: " + box.prefabName);
				yield break;
			}

			chestController.EnterChest(callback);
		}

		public override IEnumerator Tapped(Action callback = null)
		{
			tapCallBack = callback;

			// SetChestRewards has to run before the PlayRewardsOutOfChest animation event, which
			// reads simpleRewards.Count.
			SetChestRewards();
			chestController.OpenChest();
			chestController.StopGlow();

			yield return null;
		}
		
		public override IEnumerator Exit(Action callback = null)
		{
			this.exitCallBack = callback;

			AudioEventsBroadcaster.SendAudioEvent(CHEST_EXIT_AUDIO, MasterSoundManager.EventOption.PLAY);

			chestController.Disappear();

			// The pauses total 1.75 seconds: the background hides 0.75 s after the chest starts
			// disappearing, and the rewards start leaving 1 s after that.
			yield return new WaitForSeconds(0.75f);

			BackgroundPopUpWindowLogic.HideBackground();

			yield return new WaitForSeconds(1f);

			//Multiple chest rewards
			for (int i = 0; i < simpleRewards.Count; i++)
			{
				if (simpleRewards[i] == null)
				{
					Debug.LogError("Simple reward is null");

					continue;
				}

				// Each finished move adds to numberOfDoneMoves, and completion is checked against
				// the full list size.
				simpleRewards[i].MoveTo(configuration, CheckExitCase(simpleRewards[i], true), ((RewardsPopupWindowView)Singleton<WindowManager>.Instance.CurrentPopup.PopupWindowView).chestCamera, delegate
					{
						numberOfDoneMoves++;
						CheckIfAllParticlesAreDone(simpleRewards.Count);
					});
			}
		}

		private void SetChestRewards()
		{
			simpleRewards = new List<SimpleReward>();

			for (int i = 0; i < rewardsObtained.rewards.Count; i++)
			{
				GameObject simplePrefab = Resources.Load(rewardsObtained.rewards[i].name + "_SimpleReward") as GameObject;
				GameObject simpleGameObject = (GameObject)GameObject.Instantiate(simplePrefab);
				simpleGameObject.transform.SetParent(rewardsTransform[i]);
				simpleGameObject.transform.localPosition = Vector3.zero;
				simpleGameObject.transform.localRotation = Quaternion.identity;
				simpleGameObject.transform.localScale = simplePrefab.transform.localScale;

				SimpleReward simpleReward = simpleGameObject.GetComponent<SimpleReward>();
				simpleReward.SetReward(rewardsObtained.rewards[i].name, rewardsObtained.rewards[i].quantity, rewardsObtained.rewards[i].family);

				simpleRewards.Add(simpleReward);
			}
		}
		
		protected void CheckIfAllParticlesAreDone(int totalCount)
		{
			// With three rewards, the third completion makes numberOfDoneMoves 3, and 3 <= 3
			// holds, so exitCallBack runs once and the counter goes back to 0.
			if (totalCount <= numberOfDoneMoves)
			{
				if (exitCallBack != null)
				{
					exitCallBack();
				}
				
				numberOfDoneMoves = 0;
			}
		}

		/// <summary>
		/// Animation EVENT
		/// </summary>
		public void ChestAnimationOpen()
		{
			chestController.PlayOpenParticles();
		}

		/// <summary>
		/// Animation EVENT
		/// </summary>
		public void PlayRewardsOutOfChest()
		{
			// The trigger name carries the reward count, for example "Rewardsx3" for three
			// rewards, so the animator needs one trigger for each count.
			rewardsAnimator.SetTrigger ("Rewardsx" + simpleRewards.Count);
		}
	}
}
