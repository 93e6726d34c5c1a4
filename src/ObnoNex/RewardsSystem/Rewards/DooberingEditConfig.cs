/*
 * Holds the animation settings for each reward case, filled in on a prefab and read by
 * BaseReward.MoveTo through GetConfig.
 */
using UnityEngine;
using DG.Tweening;

namespace ObnoNex.RewardsSystem.Rewards
{
    public class DooberingEditConfig : MonoBehaviour
    {
        [Header("Data container. Do not have to be instantiated, just read it from prefab.")]
        public DooberingConfiguration[] config;

        /// <summary>
        /// Searches in array order, so with duplicate cases the first entry wins; an undefined case
        /// logs an error and returns null.
        /// </summary>
        public DooberingConfiguration GetConfig(BaseReward.Cases _exitUI)
        {
            foreach (DooberingConfiguration data in config)
            {
                if (_exitUI == data.exitUI)
                {
                    return data;
                }
            }

            Debug.LogError("Case " + _exitUI.ToString() + " no defined");
            return null;
        }

        [System.Serializable]
        public class DooberingConfiguration
        {
            public BaseReward.Cases exitUI;
            public float traslationTime;
            public float deviation;
            public Ease traslationEaseCurve;
            public float scaleTime;
            public float finalScale;
        }
    }

}
