/*
 * Shows one reward tier of the level info popup. Configure picks which of three backgrounds is
 * visible for the tier's state. It then hands the state and the rewards to the first
 * LevelInfoRewardState in states, which lays out the reward slots and icons. RewardUIDetailed is
 * the small wrapper those states use for a slot's rect, icon and count text.
 */
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Planet 
{
    public class LevelInfoRewardContainer : MonoBehaviour 
    {
        public enum TierState 
        {
            Locked,
            Unlocked,
            Done,
        }

        [System.Serializable]
        public class RewardUIDetailed 
        {
            public RectTransform rectTransform;
            public Image icon;
            public Text count;

            /// <summary>
            /// An unassigned or destroyed rect leaves all three fields null. Otherwise icon and
            /// count are the first Image and Text found on the rect's object or its active
            /// children.
            /// </summary>
            public RewardUIDetailed(RectTransform rectTransform) 
            {
                if (rectTransform) 
                {
                    this.rectTransform = rectTransform;
                    icon = rectTransform.gameObject.GetComponentInChildren<Image>();
                    count = rectTransform.gameObject.GetComponentInChildren<Text>();
                }
            }
        }

        [Header("References Background")]

        public GameObject baseBackground;
        public GameObject lockedBackground;
        public GameObject doneBackground;
        public GameObject body;
        public LevelInfoRewardState[] states;

        public void Configure(TierState newState, List<Reward> tier) 
        {
            ConfigureBackground(newState, tier);
        }

        protected void ConfigureBackground(TierState state, List<Reward> tier) 
        {
            switch (state) 
            {
                case TierState.Locked:
                    SetLockedState();
                    break;
                case TierState.Unlocked:
                    SetUnlockedState();
                    break;
                case TierState.Done:
                    SetDoneState();
                    break;
            }
            // Only the first entry of states is used, so states must hold at least one element.
            states[0].Configure(state, tier);
        }

        /// <summary>
        /// Each of the three setters turns on exactly one background and turns off the other two.
        /// </summary>
        private void SetLockedState() 
        {
            baseBackground.SetActive(false);
            lockedBackground.SetActive(true);
            doneBackground.SetActive(false);
        }

        private void SetUnlockedState() 
        {
            baseBackground.SetActive(true);
            lockedBackground.SetActive(false);
            doneBackground.SetActive(false);
        }

        private void SetDoneState() 
        {
            baseBackground.SetActive(false);
            lockedBackground.SetActive(false);
            doneBackground.SetActive(true);
        }
    }
}
