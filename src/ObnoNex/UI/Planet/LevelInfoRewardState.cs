/*
 * Lays out up to two reward slots for one tier. For each reward it sets a sprite and count in a
 * detailed slot and spawns an animated icon prefab in a big-icon slot: the left slot for the first
 * reward, the right for the second. Configure must run first, since it builds the slot wrappers
 * and the animator list that both check methods fill. The animator state chosen for each icon is
 * stored and replayed on every OnEnable, and Exit sends an exit trigger to the same animators.
 * With two rewards both slots are moved to configured x positions; otherwise the right ones are
 * hidden.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.UI.Planet 
{
    public class LevelInfoRewardState : MonoBehaviour 
    {
        [Space(5)]
        [Header("References")]
        public GameObject separator;
        public GameObject infoIcon;
        public RectTransform left_Reward_Rect;
        public RectTransform right_Reward_Rect;
        public RectTransform left_big_reward_icon;
        public RectTransform right_big_reward_icon;

        [Header("Settings")]
        public Vector3[] rewardsDetailedPositions;
        public Vector3[] rewardsIconsPositions;

        protected LevelInfoRewardContainer.RewardUIDetailed left_RewardUi;
        protected LevelInfoRewardContainer.RewardUIDetailed right_RewardUi;

        /// <summary>
        /// Animators of the icons spawned in the last Configure; Exit triggers them.
        /// </summary>
        private List<Animator> animators;
        /// <summary>
        /// Trigger name for each spawned icon animator, rebuilt in CheckIconReward and replayed by
        /// OnEnable.
        /// </summary>
        private Dictionary<Animator, string> animatorStates;
        private List<GameObject> spawnedIcons;

        /// <summary>
        /// Editor Reset callback: fills both position arrays with mirrored defaults, -34.22/+34.22
        /// for the detailed slots and -27/+27 for the icons.
        /// </summary>
        private void Reset() 
        {
            rewardsDetailedPositions = new Vector3[2];
            rewardsIconsPositions = new Vector3[2];

            rewardsDetailedPositions[0] = new Vector3(-34.22f, 0.000f, 0.000f);
            rewardsDetailedPositions[1] = new Vector3(+34.22f, 0.000f, 0.000f);

            rewardsIconsPositions[0] = new Vector3(-27.000f, 0.000f, 0.000f);
            rewardsIconsPositions[1] = new Vector3(+27.000f, 0.000f, 0.000f);
        }

        private void OnEnable() 
        {
            // Null until the first Configure. Afterwards each re-enable fires the stored Locked,
            // Unlocked or Done trigger again. CheckIconReward only records these triggers; they
            // are fired here.
            if (animatorStates != null) 
            {
                foreach (KeyValuePair<Animator, string> animatorState in animatorStates) 
                {
                    animatorState.Key.SetTrigger(animatorState.Value);
                }
            }
        }

        public void Configure(LevelInfoRewardContainer.TierState state, List<Reward> tier) 
        {
            left_RewardUi = new LevelInfoRewardContainer.RewardUIDetailed(left_Reward_Rect);
            right_RewardUi = new LevelInfoRewardContainer.RewardUIDetailed(right_Reward_Rect);
            // Must be created before CheckIconReward, which adds to it.
            animators = new List<Animator>();

            CheckDetailedRewards(state, tier);
            CheckIconReward(state, tier);
        }

        public void Exit() 
        {
            if (animators != null) 
            {
                foreach (Animator animator in animators) 
                {
                    // Skips animators whose icons have been destroyed, for example by a later
                    // Configure.
                    if (animator != null) 
                    {
                        animator.SetTrigger("Exit");
                    }
                }
            }
        }

        private void CheckDetailedRewards(LevelInfoRewardContainer.TierState state, List<Reward> tier) 
        {
            int index = 0;

            string extraKey = string.Empty;

            // Locked tiers use the sprite variant with a _BN suffix. A settings name of coin.png
            // becomes coin_BN.png, while the other states keep coin.png.
            if (state == LevelInfoRewardContainer.TierState.Locked) 
            {
                extraKey += "_BN";
            }
            extraKey += ".png";

            LevelInfoRewardContainer.RewardUIDetailed rewardUi = left_RewardUi;

            foreach (Reward reward in tier) 
            {
                // Rewards after the second fall through to the right slot and overwrite it, though
                // any count other than two hides that slot below.
                if (index == 0) 
                {
                    rewardUi = left_RewardUi;
                }
                else if (index == 1) 
                {
                    rewardUi = right_RewardUi;
                }

                if (rewardUi != null) 
                {
                    // Any .png is removed from the settings name before the state suffix is added,
                    // so names with or without the extension resolve to the same atlas entry.
                    rewardUi.icon.sprite = Singleton<DordaTo>.Instance.atlasLoader.GetUISpriteFromAtlas(Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromKey(reward.name).Replace(".png", string.Empty) + extraKey);
                    rewardUi.count.text = reward.quantity.ToString();
                }

                index++;
            }

            // With exactly two rewards, both slots are placed at their configured x positions.
            // Otherwise the right slot is hidden.
            if (tier.Count == 2) 
            {
                if (left_RewardUi != null) 
                {
                    left_RewardUi.rectTransform.anchoredPosition3D = new Vector3(rewardsDetailedPositions[0].x, left_RewardUi.rectTransform.anchoredPosition3D.y, left_RewardUi.rectTransform.anchoredPosition3D.z);
                }

                if (right_RewardUi != null) 
                {
                    right_RewardUi.rectTransform.anchoredPosition3D = new Vector3(rewardsDetailedPositions[1].x, right_RewardUi.rectTransform.anchoredPosition3D.y, right_RewardUi.rectTransform.anchoredPosition3D.z);
                    right_RewardUi.rectTransform.gameObject.SetActive(true);
                }

                if (separator) 
                {
                    separator.SetActive(true);
                }
            }
            else 
            {
                if (separator) 
                {
                    separator.SetActive(false);
                }

                // The left slot is neither moved nor hidden here. With one reward it keeps
                // whatever position it had, and with none it keeps its earlier sprite and count.
                if (right_RewardUi != null) 
                {
                    right_RewardUi.rectTransform.gameObject.SetActive(false);
                }
            }
        }

        private void CheckIconReward(LevelInfoRewardContainer.TierState state, List<Reward> tier) 
        {
            int index = 0;

            RectTransform rewardIcon = left_big_reward_icon;

            animatorStates = new Dictionary<Animator, string>();

            if (spawnedIcons != null) 
            {
                foreach (GameObject spawned in spawnedIcons) 
                {
                    // Entries destroyed elsewhere compare equal to null and are skipped.
                    if (spawned != null) 
                    {
                        Destroy(spawned);
                    }
                }
            }
            spawnedIcons = new List<GameObject>();

            foreach (Reward reward in tier) 
            {
                if (index == 0) 
                {
                    rewardIcon = left_big_reward_icon;
                }
                else if (index == 1) 
                {
                    rewardIcon = right_big_reward_icon;
                }

                if (rewardIcon != null) 
                {
                    // The prefab name depends on both the reward key and the quantity, and the
                    // prefab is loaded from the Game/Items resources folder.
                    string prefabName = Singleton<DordaTo>.Instance.configuration.settings.GetIconFromKeyAndQuantity(reward.name, reward.quantity);
                    // Each call instantiates new icon prefabs under the slot; those from the
                    // previous call are destroyed above.
                    GameObject item = Instantiate(Resources.Load("Game/Items/" + prefabName) as GameObject);
                    spawnedIcons.Add(item);
                    // SetParent keeps the world position by default, so the local position and
                    // scale are reset next to centre the icon in the slot at unit size.
                    item.transform.SetParent(rewardIcon);
                    (item.transform as RectTransform).anchoredPosition3D = Vector3.zero;
                    (item.transform as RectTransform).localScale = Vector3.one;

                    Animator animator = item.GetComponent<Animator>();

                    if (animator != null) 
                    {
                        // Icons without an Animator get no trigger and are not touched by Exit or
                        // OnEnable.
                        animators.Add(animator);

                        string stateName = string.Empty;

                        // Tier states map one to one onto trigger names: Locked and Done as named,
                        // anything else Unlocked.
                        if (state == LevelInfoRewardContainer.TierState.Locked) 
                        {
                            stateName = "Locked";
                        }
                        else if (state == LevelInfoRewardContainer.TierState.Done) 
                        {
                            stateName = "Done";
                        }
                        else 
                        {
                            stateName = "Unlocked";
                        }

                        animatorStates.Add(animator, stateName);
                    }
                }

                index++;
            }

            // This follows the same two-or-not rule as the detailed slots, using
            // rewardsIconsPositions; the left icon slot is never hidden.
            if (tier.Count == 2) 
            {
                if (left_big_reward_icon) 
                {
                    (left_big_reward_icon.transform as RectTransform).anchoredPosition3D = new Vector3(rewardsIconsPositions[0].x, (left_big_reward_icon.transform as RectTransform).anchoredPosition3D.y, (left_big_reward_icon.transform as RectTransform).anchoredPosition3D.z);
                }

                if (right_big_reward_icon) 
                {
                    (right_big_reward_icon.transform as RectTransform).anchoredPosition3D = new Vector3(rewardsIconsPositions[1].x, (right_big_reward_icon.transform as RectTransform).anchoredPosition3D.y, (right_big_reward_icon.transform as RectTransform).anchoredPosition3D.z);
                    right_big_reward_icon.gameObject.SetActive(true);
                }
            }
            else 
            {
                if (right_big_reward_icon) 
                {
                    right_big_reward_icon.gameObject.SetActive(false);
                }
            }
        }
    }
}
