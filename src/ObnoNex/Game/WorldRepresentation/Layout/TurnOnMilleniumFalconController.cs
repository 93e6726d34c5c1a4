/*
 * Runs a two-stage button sequence. Stage names arrive through the static
 * ButtonMilleniumFalconBehaviour.OnButtonFalconClicked event; the first stage triggers "LightsOn"
 * on reyAnimator and the second triggers "Win", each at most once. A stage counts only if that
 * button's loaded flag is set, and otherwise a cancel sound plays. The Rey and BB8 animators are
 * replaced by the ones on the instances their loaders report.
 */
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    public class TurnOnMilleniumFalconController : MonoBehaviour
    {
        [Space(5)]

        [Header("")]
        public Animator reyAnimator;
        public Animator bb8Animator;
        public Animator lightsAnimator;

        public Characters.ActorsCoreMemory.ActorLoader reyActorLoader;
        public Characters.ActorsCoreMemory.ActorLoader bb8ActorLoader;
        public Characters.ActorsCoreMemory.ActorLoader lightsActorLoader;

        /// <summary>
        /// These flags are serialized, so besides OnFirstButtonLoaded and OnSecondButtonLoaded,
        /// they can also start out true from scene data.
        /// </summary>
        [SerializeField]
        protected bool firstButtonLoaded = false;
        [SerializeField]
        protected bool secondButtonLoaded = false;
        [SerializeField]
        protected bool lightsOn = false;
        [SerializeField]
        protected bool win = false;

        // Use this for initialization
        void Awake()
        {
            if (reyActorLoader)
            {
                reyActorLoader.OnLoadedActor += HandleOnReyLoaded;
            }      

            if (bb8ActorLoader)
            {
                bb8ActorLoader.OnLoadedActor += HandleOnBB8Loaded;
            }

			// The event is static, so the handler has to be removed in OnDestroy; otherwise the
			// event keeps a reference to this destroyed component and keeps calling it.
			ButtonMilleniumFalconBehaviour.OnButtonFalconClicked += HandleOnButtonFalconClicked;
		}

        private void OnDestroy()
        {
            if (reyActorLoader)
            {
                reyActorLoader.OnLoadedActor -= HandleOnReyLoaded;
            }

            if (bb8ActorLoader)
            {
                bb8ActorLoader.OnLoadedActor -= HandleOnBB8Loaded;
            }

			ButtonMilleniumFalconBehaviour.OnButtonFalconClicked -= HandleOnButtonFalconClicked;
		}

		protected void HandleOnReyLoaded(GameObject rey)
        {
          // Unity's bool check skips a null or destroyed instance and leaves the
          // inspector-assigned animator in place.
          if(rey)
            {
                reyAnimator = rey.GetComponent<Animator>();
            }
        }

        protected void HandleOnBB8Loaded(GameObject bb8)
        {
            if (bb8)
            {
                bb8Animator = bb8.GetComponent<Animator>();
            }
        }

        protected void HandleOnButtonFalconClicked(string eventName)
		{
			// Names are matched exactly, and any other event name is ignored.
			if (eventName == "OnFirstStageCompleted")
			{
				OnFirstButtonClicked();
			}
			else if (eventName == "OnSecondStageCompleted")
			{
				OnSecondButtonClicked();
			}
		}

		protected void OnFirstButtonLoaded()
        {
            firstButtonLoaded = true;
            // bb8Animator must already be set, either from the inspector or by the BB8 loader,
            // before this runs.
            bb8Animator.SetTrigger("Action");
        }

        protected void OnFirstButtonClicked()
        {
			// Once the lights are on, further first-stage clicks do nothing, not even play the
			// cancel sound.
			if (lightsOn)
			{
				return;
			}

            if (firstButtonLoaded)
            {
                reyAnimator.SetTrigger("LightsOn"); 
                lightsOn = true;
            }
            else
            {
				AudioEventsBroadcaster.SendAudioEvent("JakkuLayout_MF_Button_Cancel", MasterSoundManager.EventOption.PLAY);
			}
        }

        protected void OnSecondButtonLoaded()
        {
            secondButtonLoaded = true;
        }

        protected void OnSecondButtonClicked()
        {
			if (win)
			{
				return;
			}

            // The second stage checks only its own loaded flag and not lightsOn, so the win can
            // trigger before the lights.
            if (secondButtonLoaded)
            {
                reyAnimator.SetTrigger("Win");
                win = true;
            }
            else
            {
				AudioEventsBroadcaster.SendAudioEvent("JakkuLayout_MF_Button_Cancel", MasterSoundManager.EventOption.PLAY);
			}
        }
    }
}
