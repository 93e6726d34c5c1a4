/*
 * Fires animation triggers as win-condition progress crosses configured thresholds. InitComponent
 * starts a loop that, every half second, logs the current progress and runs each unconsumed
 * reaction whose threshold has been reached. Each reaction fires once, through the overridable
 * CustomReaction, and OnDestroy stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class WinPercentageActorController : AbstractIdleActorController
    {
        [System.Serializable]
        public class ReactionToPercentage
        {
            public float normalizedPercentage;
            public string animationTrigger;

            /// <summary>
            /// Set before the action runs, so a reaction fires only once, even if progress later
            /// drops.
            /// </summary>
            protected bool consumed = false;

            public void React(System.Action _action)
            {
                consumed = true;
                if (_action != null)
                    _action();
            }

            public bool IsConsumed { get { return consumed; } }

            /// <summary>
            /// Checks if the percentage is reached.
            /// </summary>
            /// <returns><c>true</c>, if percentage is reached was evaluated, <c>false</c> otherwise.</returns>
            public bool PercentageIsReached { get { return normalizedPercentage <= Match3Manager.Instance.WinConditions.CalculateObjectiveProgress(); } }
        }

        [Space(5)]
        [Header("")]
        public List<ReactionToPercentage> reactions;

        private WaitForSeconds waitSeconds;
        protected override void InitComponent()
        {
            base.InitComponent();
            // One instance is cached and yielded on every pass.
            waitSeconds = new WaitForSeconds(0.5f);
            StartCoroutine(EvaluateReaction());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopAllCoroutines();
        }

        IEnumerator EvaluateReaction()
        {
            while (true)
            {
                Debug.Log(Match3Manager.Instance.WinConditions.CalculateObjectiveProgress());
                foreach (ReactionToPercentage reaction in reactions)
                {
                    // Progress is recomputed on each threshold check, and a threshold of 0.5 is
                    // met at progress 0.5 or higher. If progress jumps past several thresholds in
                    // one pass, all of them fire in list order.
                    if (!reaction.IsConsumed && reaction.PercentageIsReached)
                    {
                        reaction.React(() => CustomReaction(reaction));
                    }
                }
                yield return waitSeconds;
            }
        }

        protected virtual void CustomReaction(ReactionToPercentage reaction)
        {
            myAnimator.SetTrigger(reaction.animationTrigger);
        }


    }
}
