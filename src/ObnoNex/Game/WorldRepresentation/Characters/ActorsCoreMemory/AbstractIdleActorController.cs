using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    /// <summary>
    /// Base of the background actors of a layout (usually loaded by an ActorLoader): it holds the
    /// actor's Animator, plays onWinTrigger when the game is won, and starts the subclass's own
    /// reactions in InitComponent. Animation events reach LaunchTriggerEvent.
    /// </summary>
    public abstract class AbstractIdleActorController : MonoBehaviour
    {
        [Header("Idle Actor")]
        public Animator myAnimator;
        public string onWinTrigger = "Win";

        /// <summary>
        /// Fills the animator from the actor's children.
        /// </summary>
        protected virtual void Reset()
        {
            myAnimator = GetComponentInChildren<Animator>();
        }

        /// <summary>
        /// The animator is there as soon as the actor exists, so whoever receives the loaded actor
        /// can drive it at once.
        /// </summary>
        protected virtual void Awake()
        {
            if (myAnimator == null)
            {
                myAnimator = GetComponentInChildren<Animator>();
            }
        }

        /// <summary>
        /// Initialised once every object of the scene is awake.
        /// </summary>
        void Start()
        {
            InitComponent();
        }

        protected virtual void InitComponent()
        {
            Match3Logic.OnWinGame += Handle_OnWinGame;
        }

        protected virtual void OnDestroy()
        {
            Unsubscribe();
        }

        public virtual void Handle_OnWinGame()
        {
            if (myAnimator != null && !string.IsNullOrEmpty(onWinTrigger))
            {
                myAnimator.SetTrigger(onWinTrigger);
            }
        }

        /// <summary>
        /// Stops the reactions of the base (the win).
        /// </summary>
        protected void Unsubscribe()
        {
            Match3Logic.OnWinGame -= Handle_OnWinGame;
        }

        /// <summary>
        /// The loader's configuration words for this actor (e.g. "still"); the actors that take any
        /// override it.
        /// </summary>
        public virtual void Configure(List<string> _configuration)
        {
        }

        protected bool CheckConfigurationValid(List<string> _configuration)
        {
            return _configuration != null && _configuration.Count > 0 && !string.IsNullOrEmpty(_configuration[0]);
        }

        /// <summary>
        /// Called by the actor's animation events with the event's number; the actors that react to
        /// them override it.
        /// </summary>
        public virtual void LaunchTriggerEvent(int trigger)
        {
        }
    }
}
