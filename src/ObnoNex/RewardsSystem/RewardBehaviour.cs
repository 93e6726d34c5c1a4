using System;
using UnityEngine;

namespace ObnoNex.RewardsSystem
{
    /// <summary>
    /// Base class for rewards that may finish later. Subclasses raise the start and finish events
    /// around that asynchronous work.
    /// </summary>
    public abstract class RewardBehaviour : MonoBehaviour
    {
        public static event Action InitAsyncExecution;
        public static event Action FinishAsyncExecution;

        public bool disableAnimation = false;

        /// <summary>
        /// Execute the reward throwing animation and the desired script.
        /// </summary>
        /// <param name="location">Place for throwing animation.</param>
        /// <param name="reward">Reward to throw once animation is finished.</param>
        /// <returns>Boolean if it really needs to execute something.</returns>
        public abstract bool Execute(string location, Reward reward);

        /// <summary>
        /// Listeners are static, so this fires for every behaviour subclass, and the null check
        /// covers the case with no subscribers.
        /// </summary>
        protected void LaunchInitAsyncExecution()
        {
            if (InitAsyncExecution != null)
            {
                InitAsyncExecution();
            }
        }

        /// <summary>
        /// This should pair with an earlier LaunchInitAsyncExecution so listeners see balanced
        /// start and finish calls.
        /// </summary>
        protected void LaunchFinishAsyncExecution()
        {
            if (FinishAsyncExecution != null)
            {
                FinishAsyncExecution();
            }
        }
    }
}
