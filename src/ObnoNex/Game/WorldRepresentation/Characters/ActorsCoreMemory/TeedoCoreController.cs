using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    /// <summary>
    /// Teedo driven by animation events for net, mound and sounds.
    /// </summary>
    public class TeedoCoreController : AbstractIdleActorController
    {
        [Header("Teedo Actor References")]
        public GameObject net;

        public GameObject mound;

        [Header("Audio Config")]
        [SerializeField] protected string sandOutSoundAudioEvent;

        [SerializeField] protected string introVoiceAudioEvent;
        [SerializeField] protected string[] teedoYellsVoicesAudioEvents;
        [SerializeField] protected string[] footStepSoundsAudioEvents;

        private float timeLastYell = 0f;
        [SerializeField] protected float timeDelayBetweenYells = 8f;

        public void ShowNet()
        {
            // A missing net is tolerated here; HideMound does not tolerate a missing mound.
            if (net)
                net.SetActive(true);
        }

        public void HideNet()
        {
            if (net)
                net.SetActive(false);
        }

        public void HideMound()
        {
            mound.SetActive(false);
        }

        /// <summary>
        /// Plays the sand out sound.
        /// </summary>
        public void PlaySandOutSound()
        {
            AudioEventsBroadcaster.SendAudioEvent(sandOutSoundAudioEvent);
        }

        /// <summary>
        /// Plays the Teedo talk sound on entering the scene.
        /// </summary>
        public void PlayIntroTeedoVoice()
        {
            AudioEventsBroadcaster.SendAudioEvent(introVoiceAudioEvent);
        }

        /// <summary>
        /// Plays a random Teedo Voice, on each move.
        /// </summary>
        public void PlayRandomYell()
        {
            // Yells at most once per delay. An empty yell list would throw when Random.Range
            // returns 0 on a length of 0.
            if (Time.timeSinceLevelLoad - timeLastYell > timeDelayBetweenYells)
            {
                AudioEventsBroadcaster.SendAudioEvent(teedoYellsVoicesAudioEvents[Random.Range(0, teedoYellsVoicesAudioEvents.Length)]);
                timeLastYell = Time.timeSinceLevelLoad;
            }
        }

        /// <summary>
        /// Call PlayStepSound method from animation
        /// </summary>
        public void EmitFootStepFrontRight()
        {
            PlayStepSound(0);
        }

        /// <summary>
        /// Call PlayStepSound method from animation
        /// </summary>
        public void EmitFootStepFrontLeft()
        {
            PlayStepSound(1);
        }

        /// <summary>
        /// Plays a steps sound.
        /// </summary>
        public void PlayStepSound(int index)
        {
            // The index is not checked, so the array needs at least two entries for both foot
            // events.
            AudioEventsBroadcaster.SendAudioEvent(footStepSoundsAudioEvents[index]);
        }
    }
}
