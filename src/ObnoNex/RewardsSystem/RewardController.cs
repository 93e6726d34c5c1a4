/*
 * Keeps pending rewards in an inbox grouped by location and delivers them either quietly or with
 * visuals. CheckRewardsQuietly grants and removes every inbox reward and saves once. CheckRewards
 * instead spawns a visual behaviour prefab per reward of one location, running them strictly one
 * at a time and waiting for FinishAsyncExecution when a behaviour finishes asynchronously. Static
 * events report the start with a count, each behaviour before it runs, opened chests, and
 * completion. GiveReward dispatches on the reward family; chests roll one weighted reward per
 * variant and publish them through OnChestOpened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using Core.Json;

namespace ObnoNex.RewardsSystem
{
    public class RewardController : MonoBehaviour
    {
        public static event Action<int> OnRewardsBegin;
        public static event Action OnRewardsCompleted;
        public static event Action<RewardBehaviour> OnBeforeExecute;
        public static event Action<string, List<Reward>> OnChestOpened;

        /// <summary>
        /// True once the current visual behaviour has finished, either synchronously or through
        /// FinishAsyncExecution; SpawnRewards polls it each frame.
        /// </summary>
        private bool canLoadNextReward;

        /// <summary>
        /// Must be called before CheckRewards relies on asynchronous behaviours, since it
        /// subscribes to the static event; OnDestroy removes that subscription so a destroyed
        /// controller is no longer referenced by it.
        /// </summary>
        public void InitComponent()
        {
            canLoadNextReward = false;

            RewardBehaviour.FinishAsyncExecution += HandleFinishAsyncExecution;
        }

        private void OnDestroy()
        {
            RewardBehaviour.FinishAsyncExecution -= HandleFinishAsyncExecution;
        }

        private void HandleFinishAsyncExecution()
        {
            canLoadNextReward = true;
        }

        /// <summary>
        /// Each reward is granted with GiveReward and then removed from its location by name; the
        /// game is saved once after all locations.
        /// </summary>
        public void CheckRewardsQuietly()
        {
            int locationLength;
            string[] locations = DordaTo.Instance.memoryCard.inbox.GetAllLocations(out locationLength);

            for (int i = 0; i < locationLength; i++)
            {
                List<Reward> rewards = DordaTo.Instance.memoryCard.inbox.GetRewardsFromLocation(locations[i]);

                for (int r = 0; r < rewards.Count; r++)
                {
                    LoadHiddenReward(rewards[r], locations[i]);
                }
            }

            DordaTo.Instance.SaveGame();
        }

        private void LoadHiddenReward(Reward reward, string location)
        {
            GiveReward(reward);
            DordaTo.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
        }

        /// <summary>
        /// Creates the location on first use, so callers need not set it up beforehand.
        /// </summary>
        public void SendRewardToInbox(Reward reward, string location)
        {
            if (!DordaTo.Instance.memoryCard.inbox.ExistLocation(location))
            {
                DordaTo.Instance.memoryCard.inbox.NewLocation(location);
            }

            DordaTo.Instance.memoryCard.inbox.AddReward(location, reward);
        }

        public void CheckRewards(string location)
        {
            StartCoroutine(SpawnRewards(location));
        }

        private IEnumerator SpawnRewards(string location)
        {
            List<Reward> rewards = DordaTo.Instance.memoryCard.inbox.GetRewardsFromLocation(location);

            // A missing location still raises OnRewardsBegin with 0 and completes at once, so
            // listeners always get a matching completion.
            if (rewards == null)
            {
                if (OnRewardsBegin != null)
                    OnRewardsBegin(0);

                AllVisualBehavioursWasCompleted();
                yield break;
            }

            rewards = rewards.CloneList() as List<Reward>;

            // The count includes rewards whose prefab is missing, which are later skipped without
            // OnBeforeExecute.
            if (OnRewardsBegin != null)
                OnRewardsBegin(rewards.Count);

            foreach (Reward reward in rewards)
            {
                RewardBehaviour visual = LoadRewardVisualBehaviour(reward.name);

                if (visual == null)
                    continue;

                if (OnBeforeExecute != null)
                    OnBeforeExecute(visual);

                // Execute returning true lets the loop move on at once; false waits, one frame at
                // a time, until HandleFinishAsyncExecution sets the flag.
                canLoadNextReward = visual.Execute(location, reward);

                while (!canLoadNextReward)
                {
                    yield return null;
                }
            }

            // Completion is reported one second after the last behaviour finishes.
            yield return new WaitForSeconds(1.0f);
            AllVisualBehavioursWasCompleted();
        }

        /// <summary>
        /// Builds a Resources path from the prefix, the reward name and a suffix; returns null when
        /// no asset exists there, otherwise a fresh instance's RewardBehaviour, which is null if
        /// the prefab lacks that component.
        /// </summary>
        private RewardBehaviour LoadRewardVisualBehaviour(string name)
        {
            string path = DordaTo.DecompilePath("Game/Items/", name, "_Reward");
            GameObject loadedAsset = Resources.Load(path) as GameObject;

            if (loadedAsset == null)
            {
                return null;
            }

            loadedAsset = Instantiate(loadedAsset) as GameObject;
            return loadedAsset.GetComponent<RewardBehaviour>();

        }

        private void AllVisualBehavioursWasCompleted()
        {
            if (OnRewardsCompleted != null)
                OnRewardsCompleted();
        }

        public void SendParticleToTransform(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination)
        {
        }

        /// <summary>
        /// Spawns a regular reward
        /// </summary>
        public void GiveReward(Reward reward)
        {
            // Matching is case-sensitive and an unknown family grants nothing.
            switch (reward.family)
            {
                case "Currency":
                    GiveCurrency(reward);
                    break;
                case "Chest":
                    GiveChest(reward);
                    break;
                case "PowerUp":
                    GivePowerUp(reward);
                    break;
                case "Character":
                    GiveCharacter(reward);
                    break;
                case "Consumible":
                    GiveConsumible(reward);
                    break;
            }
        }

        private void GiveCurrency(Reward reward)
        {
            // Names other than these two grant nothing.
            switch (reward.name)
            {
                case "MemoryDiscs":
                    DordaTo.Instance.paymentsManager.GiftSoftCoins(reward.quantity);
                    break;
                case "Gems":
                    DordaTo.Instance.paymentsManager.GiftHardCoins(reward.quantity);
                    break;
            }
        }

        private void GivePowerUp(Reward reward)
        {
            DordaTo.Instance.paymentsManager.GiftPowerUp(reward.name, reward.quantity);
        }

        private void GiveCharacter(Reward reward)
        {
            // Grants a character by activating its missions for the reward's chapter.
            DordaTo.Instance.missionsManager.missionsDataController.ActivateCharacterMissionsFromCharacterKey(reward.name, reward.chapterName);
        }

        private void GiveConsumible(Reward reward)
        {
            // Names other than these two grant nothing.
            switch (reward.name)
            {
                case "Unlimitedlives":
                    DordaTo.Instance.healthController.BuyInfiniteLives(reward.quantity);
                    break;
                case "ExtraMoves":
                    DordaTo.Instance.itemController.AddConsumible("ExtraMoves", reward.quantity);
                    break;
            }
        }

        /// <summary>
        /// Rolls the chest's contents without granting them: each variant contributes at most one
        /// reward, and the list goes only to OnChestOpened listeners.
        /// </summary>
        private void GiveChest(Reward reward)
        {
            BoxesJson box = DordaTo.Instance.itemController.GetBox(reward.name);
            int cardsNumber = 0;
            List<Reward> possibleRewards = new List<Reward>();
            int randomValue = 0;

            if (box != null)
            {
                // With weights 2, 5 and 3 and a roll of 7, the running sums are 2 and then 7, so
                // the second entry wins because 7 <= 7.
                for (int i = 0; i < box.boxVariant.Count; i++)
                {
                    cardsNumber = 0;

                    for (int j = 0; j < box.boxVariant[i].BoxPossibleRewards.Count; j++)
                    {
                        cardsNumber += box.boxVariant[i].BoxPossibleRewards[j].percent;
                    }

                    // Picks an integer in 1..total inclusive; with weights 3 and 7 the range is
                    // 1000..10999, divided to 1..10, so values 1-3 pick the first and 4-10 the
                    // second.
                    randomValue = UnityEngine.Random.Range(1000, cardsNumber * 1000 + 1000) / 1000;

                    cardsNumber = 0;

                    for (int j = 0; j < box.boxVariant[i].BoxPossibleRewards.Count; j++)
                    {
                        cardsNumber += box.boxVariant[i].BoxPossibleRewards[j].percent;

                        if (randomValue <= cardsNumber)
                        {
                            possibleRewards.Add(new Reward(box.boxVariant[i].BoxPossibleRewards[j].itemRewards, box.boxVariant[i].BoxPossibleRewards[j].quantity, box.boxVariant[i].BoxPossibleRewards[j].family.ToString()));
                            break;
                        }
                    }
                }

                possibleRewards.Shuffle<Reward>();

                foreach (Reward rew in possibleRewards)
                {
                    // A rolled power-up the player does not yet own becomes gems worth that item's
                    // hard-coin value, replacing its original quantity.
                    if (rew.family == "PowerUp" && !DordaTo.Instance.memoryCard.items.powerUps.ExistsPowerUp(rew.name))
                    {
                        rew.quantity = DordaTo.Instance.itemController.GetHardCoinsValueForAnItem(rew.name) ;
                        rew.name = "Gems";
                        rew.family = "Currency";
                    }
                }

                if (OnChestOpened != null)
                    OnChestOpened(box.name, possibleRewards);
            }
            else
            {
                Debug.LogError("Problema con los cofres");
            }
        }
    }
}
