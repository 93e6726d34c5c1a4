/*
 * Alternately triggers "Enter" on two animators, upPeckers first and then downPeckers, each after
 * a random delay. The animators are taken from the GameObjects that two ActorLoaders report
 * through OnLoadedActor. Start queues the first entry, and each EndedPeckers call queues the next,
 * so the sequence advances one step per call. OnDestroy stops the moving sound, unsubscribes and
 * stops any pending entry.
 */
using ObnoNex.Utils;
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class PeckersBB8Controller : MonoBehaviour
    {
        [Space(5)]

        [Header("Loaders References")]
        [SerializeField]
        protected Characters.ActorsCoreMemory.ActorLoader downPeckersLoader;
        [SerializeField]
        protected Characters.ActorsCoreMemory.ActorLoader upPeckersLoader;

        [Header("Loaded Animators")]
        [SerializeField]
        protected Animator downPeckers;
        [SerializeField]
        protected Animator upPeckers;

        [Header("Parameters")]
        [SerializeField]
        protected float delayBetweenAnims;

        public string moveAudioEvent = "JakkuLayout_BB8_Moving";

        private bool upPeckersEntered = false;
        private AudioSource movingSource;
        /// <summary>
        /// The handlers are kept in fields so OnDestroy can unsubscribe the same delegate
        /// instances; a new lambda written there would not remove them.
        /// </summary>
        System.Action<GameObject> loadDownPecker;
        System.Action<GameObject> loadUpPecker;

        private void Awake()
        {
            // Each loaded instance overwrites the animator reference serialized in the scene.
            loadDownPecker = (GameObject instance) =>
            {
                downPeckers = instance.GetComponent<Animator>();
                return;
            };
            loadUpPecker = (GameObject instance) =>
            {
                upPeckers = instance.GetComponent<Animator>(); 
                return;
            };
            downPeckersLoader.OnLoadedActor += loadDownPecker;
            upPeckersLoader.OnLoadedActor += loadUpPecker;
        }

        private void OnDestroy()
        {
            // A STOP is sent for the moving sound on destroy whether or not it was playing.
            AudioEventsBroadcaster.SendAudioEvent(moveAudioEvent, MasterSoundManager.EventOption.STOP);
           
            // Unity's overloaded bool test skips loaders that are unassigned or already destroyed
            // during teardown.
            if (downPeckersLoader)
            {
                downPeckersLoader.OnLoadedActor  -= loadDownPecker;
            }
            if (upPeckersLoader)
            {
                upPeckersLoader.OnLoadedActor -= loadUpPecker;
            }
            StopAllCoroutines();
        }


		// Use this for initialization
		void Start()
        {
            StartCoroutine(DoEnter());
        }

        public void EndedPeckers()
        {
            StartCoroutine(DoEnter());
        }

        /// <summary>
        /// Wait a ramdom delay and then make an anim.
        /// </summary>
        private IEnumerator DoEnter()
        {
            // Float Random.Range draws from delayBetweenAnims/2 to delayBetweenAnims inclusive;
            // e.g. a value of 4 waits between 2 and 4 seconds.
            yield return new WaitForSeconds(Random.Range(delayBetweenAnims/2, delayBetweenAnims));

            // The flag flips after every trigger, so entries alternate up, down, up. The chosen
            // animator must be set by then, either in the inspector or by its loader.
            if (!upPeckersEntered)
            {
                upPeckers.SetTrigger("Enter");
            }
            else
            {
                downPeckers.SetTrigger("Enter");
            }

            upPeckersEntered = !upPeckersEntered;
        }
    }
}
