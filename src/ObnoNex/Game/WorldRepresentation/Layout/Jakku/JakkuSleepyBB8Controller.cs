/*
 * Switches a runner actor between a sleeping movement state, index 0, and an awake one, index 1. A
 * destroyed tile wakes it, and a FallAsleep check, handed to the RenneZoUtils singleton's Invoke
 * with a timeToFallAsleep delay, puts it back to sleep. The first check is queued once the actor
 * model has loaded; a check that does not manage to sleep queues another, and a successful wake-up
 * queues a fresh one. OnDestroy cancels the pending check.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Layout.Jakku
{
    public class JakkuSleepyBB8Controller : SpeedChangerRunnerLevelsController
    {
        /// <summary>
        /// Time.timeSinceLevelLoad of the last successful fall asleep; FallAsleep will not sleep
        /// again until timeToFallAsleep seconds have passed since then.
        /// </summary>
        [Header("Aceleration curve to stopped speed")]
        protected float timeLastTimeAsleep = 0f;

        [Header("Time until droid fall asleep again")]
        public float timeToFallAsleep = 3f;

        /// <summary>
        /// Cleaning
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (Singleton<RenneZoUtils>.IsInstanceValid)
            {

                // The call is made only while the singleton instance is still valid, so teardown
                // does not touch it otherwise.
                Singleton<RenneZoUtils>.Instance.CancelInvoke(this, new Task(FallAsleep));
            }
        }

        /// <summary>
        /// when any tile is destroyed.
        /// </summary>
        /// <param name="tile">Tile.</param>
        public void HandleOnAnyTileDestroyed(AbstractTile tile)
        {
            // Only a sleeping actor reacts; while awake, tile destruction is ignored.
            if (currentState == movementStates[0])
            {
                WakeUp();     
            }
        }


        /// <summary>
        /// Control the loaded model.
        /// </summary>
        protected override void HandleOnActorLoaded(GameObject obj)
        {
            base.HandleOnActorLoaded(obj);

            Singleton<RenneZoUtils>.Instance.Invoke(this, new Task(FallAsleep), timeToFallAsleep, false); 
        }

        protected void FallAsleep()
        {
            // Sleeps only if enough time has passed since the last sleep and the actor is not
            // already asleep. For example, with a last sleep at 10 s and a 3 s threshold, a check
            // at 12 s reschedules itself, while a check at 13 s tries to sleep.
            if (Time.timeSinceLevelLoad - timeLastTimeAsleep >= timeToFallAsleep && currentState != movementStates[0])
            {
                if (ChangeMovementState(0))
                {
                    timeLastTimeAsleep = Time.timeSinceLevelLoad;
                }
                else
                {
                    Singleton<RenneZoUtils>.Instance.Invoke(this, new Task(FallAsleep), timeToFallAsleep, false); 
                }
            }
            else
            {
                Singleton<RenneZoUtils>.Instance.Invoke(this, new Task(FallAsleep), timeToFallAsleep, false); 
            }
        }

        protected void WakeUp()
        {
            // A successful switch to awake restarts the sleep countdown; if the change fails,
            // nothing is rescheduled here.
            if (currentState != movementStates[1])
            {
               if (ChangeMovementState(1))
                {
                    Singleton<RenneZoUtils>.Instance.Invoke(this, new Task(FallAsleep), timeToFallAsleep, false); 
                }
            }
        }

        protected override bool ChangeMovementState(int index)
        {
			return base.ChangeMovementState(index);
        }
    }
}
