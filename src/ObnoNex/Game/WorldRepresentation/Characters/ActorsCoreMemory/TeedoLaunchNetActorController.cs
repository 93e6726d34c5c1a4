/*
 * Delays the win animation of a net-launching actor and loops a step sound while it walks. On a
 * win it waits launchDelay seconds before firing the base win trigger, and OnStartLaunch shows the
 * net object. StartWalkSound and StopWalkSound start and stop a loop that sends the step audio
 * event every loopDelay seconds.
 */
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class TeedoLaunchNetActorController : AbstractIdleActorController
    {
        public GameObject netObject;
        public float loopDelay;
        public float launchDelay = 1;
        public string stepAudioEvent = string.Empty;
        bool isWalking = true;

        /// <summary>
        /// Does not call the base handler.
        /// </summary>
        public override void Handle_OnWinGame()
        {
            StartCoroutine(LaunchNet());
        }

        public void OnStartLaunch()
        {
            Debug.LogError("ASDAS");
            netObject.SetActive(true);
        }

        IEnumerator LaunchNet()
        {
            yield return new WaitForSeconds(launchDelay);
            if (myAnimator != null)
            {
                myAnimator.SetTrigger(onWinTrigger);
            }
        }

        public void StopWalkSound()
        {
            isWalking = false;
            // Stopping by name works only because StartWalkSound starts the coroutine with the
            // string overload.
            StopCoroutine("playWalkSound");
        }

        public void StartWalkSound()
        {
            isWalking = true;
            StartCoroutine("playWalkSound", loopDelay);
        }

        IEnumerator playWalkSound(float delay)
        {
            while (isWalking)
            {
                yield return new WaitForSeconds(delay);
                // Rechecked after the wait, so a stop that happens during the delay sends no
                // sound.
                if (isWalking)
                {
                    AudioEventsBroadcaster.SendAudioEvent(stepAudioEvent);
                }
            }
        }
    }
}
