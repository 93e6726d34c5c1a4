using System;
using UnityEngine;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    /// <summary>
    /// Runner levels: the layout scrolls past a walking actor. Each movement state sets the speed
    /// the terrain eases to and the trigger the actor's animator gets; a change is refused while the
    /// terrain is still easing to the previous speed. The actor (from actorLoader) is optional.
    /// </summary>
    public class SpeedChangerRunnerLevelsController : MonoBehaviour
    {
        [Serializable]
        public class MovementState
        {
            public string name;
            public float environmentSpeed = 1f;
            public float changeTime = 1f;
            public AnimationCurve acelerationCurve;
            public string actorTrigger;
        }

        [Header("References")]
        public TerrainMoverController terrainMover;
        public ActorLoader actorLoader;

        [Header("Movement states")]
        public MovementState[] movementStates;

        protected MovementState currentState;
        protected Animator actorAnimator;

        protected virtual void Awake()
        {
            if (actorLoader != null)
            {
                actorLoader.OnLoadedActor += HandleOnActorLoaded;
            }
        }

        protected virtual void OnDestroy()
        {
            if (actorLoader != null)
            {
                actorLoader.OnLoadedActor -= HandleOnActorLoaded;
            }
        }

        protected virtual void HandleOnActorLoaded(GameObject obj)
        {
            AbstractIdleActorController controller = obj.GetComponent<AbstractIdleActorController>();
            actorAnimator = controller != null ? controller.myAnimator : obj.GetComponentInChildren<Animator>();
        }

        /// <summary>
        /// Changes to the movement state of that name; false when there is none or it is refused.
        /// </summary>
        public bool ChangeMovementState(string stateName)
        {
            for (int i = 0; i < movementStates.Length; i++)
            {
                if (movementStates[i].name == stateName)
                {
                    return ChangeMovementState(i);
                }
            }
            return false;
        }

        protected virtual bool ChangeMovementState(int index)
        {
            if (index < 0 || index >= movementStates.Length || (terrainMover != null && terrainMover.IsInTransition))
            {
                return false;
            }

            currentState = movementStates[index];

            if (terrainMover != null)
            {
                terrainMover.ChangeEnvironmentSpeed(currentState.environmentSpeed, currentState.changeTime, currentState.acelerationCurve);
            }
            if (actorAnimator != null && !string.IsNullOrEmpty(currentState.actorTrigger))
            {
                actorAnimator.SetTrigger(currentState.actorTrigger);
            }
            return true;
        }
    }
}
