using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Layout.Takodana
{
    /// <summary>
    /// Chains Han, Finn and Ithano walking in a loop, with BB8 dodging each walker, until the
    /// player wins.
    /// </summary>
    public class TakodanaBarWalkingController : MonoBehaviour
    {
        [Space(5)]
        [Header("")]

        [SerializeField]
        protected Vector2 randomWaitTimeRange;

        [SerializeField]
        protected ActorLoader hanLoader;
        [SerializeField]
        protected ActorLoader finnLoader;
        [SerializeField]
        protected ActorLoader ithanoLoader;
        [SerializeField]
        protected ActorLoader bb8Loader;

        [SerializeField]
        protected AbstractIdleActorController hanController;
        [SerializeField]
        protected AbstractIdleActorController finnController;
        [SerializeField]
        protected AbstractIdleActorController ithanoController;
        [SerializeField]
        protected AbstractIdleActorController bb8Controller;

        protected bool allLoaded = false;
        protected bool haveWon = false;

        [SerializeField]
        protected float reactionToHan = 1f;
        [SerializeField]
        protected float reactionToFinn = 1f;
        [SerializeField]
        protected float reactionToIthano = 2f;

        private void Awake()
        {

            if (hanLoader)
            {
                hanLoader.OnLoadedActor += HandleOnHanLoaded;
            }

            if (finnLoader)
            {
                finnLoader.OnLoadedActor += HandleOnFinnLoaded;
            }

            if (ithanoLoader)
            {
                ithanoLoader.OnLoadedActor += HandleOnIthanoLoaded;
            }

            if (bb8Loader)
            {
                bb8Loader.OnLoadedActor += HandleOnBB8Loaded;
            }
        }

        private void OnDestroy()
        {
            if (hanLoader)
            {
                hanLoader.OnLoadedActor -= HandleOnHanLoaded;
            }

            if (finnLoader)
            {
                finnLoader.OnLoadedActor -= HandleOnFinnLoaded;
            }

            if (ithanoLoader)
            {
                ithanoLoader.OnLoadedActor -= HandleOnIthanoLoaded;
            }

            if (bb8Loader)
            {
                bb8Loader.OnLoadedActor -= HandleOnBB8Loaded;
            }
        }

        protected void HandleOnHanLoaded(GameObject _instance)
        {
            hanController = _instance.GetComponent<AbstractIdleActorController>();
            CheckAllCharactersLoaded();
        }

        protected void HandleOnFinnLoaded(GameObject _instance)
        {
            finnController = _instance.GetComponent<AbstractIdleActorController>();
            CheckAllCharactersLoaded();
        }

        protected void HandleOnIthanoLoaded(GameObject _instance)
        {
            ithanoController = _instance.GetComponent<AbstractIdleActorController>();
            CheckAllCharactersLoaded();
        }

        protected void HandleOnBB8Loaded(GameObject _instance)
        {
            // BB8's controller sits on a child object, unlike the others.
            bb8Controller = _instance.GetComponentInChildren<AbstractIdleActorController>();
            CheckAllCharactersLoaded();
        }

        /// <summary>
        /// Player won, so happy players run.
        /// </summary>
        public void HandleOnWin()
        {
            // Only stops new walks; walks already started are left to finish.
            haveWon = true;
        }

        /// <summary>
        /// Controller of hawn animator calls this event exactly in the
        /// frame befor walk begins.
        /// </summary>
        public void HanWalked()
        {
            StartCoroutine(WaitAndWalk(finnController, reactionToFinn));
        }

        /// <summary>
        /// Controller of finn animator calls this event exactly in the
        /// frame befor walk begins.
        /// </summary>
        public void FinnWalked()
        {
            StartCoroutine(WaitAndWalk(ithanoController, reactionToIthano));
        }

        /// <summary>
        /// Controller of ithano animator calls this event exactly in the
        /// frame befor walk begins.
        /// </summary>
        public void IthanoWalked()
        {
            StartCoroutine(WaitAndWalk(hanController, reactionToHan));
        }

        /// <summary>
        /// Check if all actors are loaded and in that case start the
        /// winning animation
        /// </summary>
        private void CheckAllCharactersLoaded()
        {
            if (allLoaded)
            {
                return;
            }

            // The chain needs all four actors, including BB8 for the dodges; allLoaded makes sure
            // it starts only once.
            if (hanLoader.Loaded && finnLoader.Loaded &&
                ithanoLoader.Loaded && bb8Loader.Loaded)
            {
                StartCoroutine(WaitAndWalk(hanController, reactionToHan));
                allLoaded = true;
            }
        }

        /// <summary>
        /// Wait a random amount of time if bb consider that we have
        /// win, then walk normally, wait a little bit and move bb8
        /// if actor is on his way
        /// </summary>
        private IEnumerator WaitAndWalk(AbstractIdleActorController actor, float reactionDelay)
        {
            // Float range, so the wait is anywhere from x to y seconds of randomWaitTimeRange.
            yield return new WaitForSeconds(Random.Range(randomWaitTimeRange.x, randomWaitTimeRange.y));

            if (!haveWon)
            {
                 actor.myAnimator.SetTrigger("Walk");

                yield return new WaitForSeconds(reactionDelay);

                // BB8 dodges according to which side of the walker its loader sits.
                if (bb8Loader.transform.position.x < actor.transform.position.x)
                {
                    bb8Controller.myAnimator.SetTrigger("DodgeLeft");
                }
                else
                {
                    bb8Controller.myAnimator.SetTrigger("DodgeRight");
                }
            }
        }
    }
}
