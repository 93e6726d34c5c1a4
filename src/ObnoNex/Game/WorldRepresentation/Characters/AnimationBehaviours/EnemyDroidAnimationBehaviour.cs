/*
 * Animates a droid walking in the world view, driven by its own four-state FSM. It can walk to its
 * anchor (MovingToDestination), stand still (Idle), walk in a fixed direction (Moving), or wait
 * off screen (OutScreen) before being placed back at the left edge. Movement is applied to
 * myAnimator's transform; parentReference is the anchor and graphicReference is the droid's
 * visible position. It listens to static TileValueIncrementerBehaviour and VisibilityBroadcaster
 * events. An increment start stops the droid and plays the electrify animation, and leaving view
 * while Moving sends it off screen. While walking, the states call CheckLockBehaviour so that the
 * tile incrementer's actions and UI panel follow whether the droid is in bounds.
 */
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;
using static ElmeNex.StatesMachine.FSM;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using ObnoNex.Utils;
using System.Collections;
using UnityEngine;

using BlackBoard = ObnoNex.blackBoard.BlackBoard;
using Task = ObnoNex.Utils.Task;

namespace ObnoNex.Game.WorldRepresentation.Characters.AnimationBehaviours
{
    public class GonkDroidAnimationBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Created in Awake, where the serialized state fields are registered in it.
        /// </summary>
        [Header("FSM")] public FSM fsm;
        public IdleState idleState;
        public MovingState movingState;
        public MovingToDestinationState movingToDestinationState;
        public OutScreenState outScreenState;

        [Space(5)]
        [Header("Animation")]
        public Animator myAnimator;
        /// <summary>
        /// Used as a bool parameter name rather than a trigger by the walk animation methods.
        /// </summary>
        public string walkTrigger = "Walk";
        public string chargeTrigger = "Electrify";

        [Space(5)]
        [Header("Movement Parameters")]
        public float walkSpeed;
        [Header("Proportion of width on screen where the droid is going to be active")]
        public float proportionActiveWidth;
        /// <summary>
        /// World-space direction for the Moving state, scaled by walkSpeed and frame time.
        /// </summary>
        public Vector3 movementDirection;

        public VisibilityBroadcaster visibilityBroadcaster;

        public SkinnedMeshRenderer skinnedRenderer;

        public TileValueIncrementerBehaviour tileValueIncrementer;

        [Header("Particles references")]
        public GameObject chargeParticlesPrefab;
        public Transform parentReference;
        public Transform graphicReference;

        #region Initialization
        void Awake()
        {
            // Must run before any state change, because Start and the event handlers all go
            // through fsm.
            fsm = FSM.CreateFSM(this);
            fsm.AddFSMState(new FSMState[] { idleState, movingState, movingToDestinationState, outScreenState });

            // These events are static, so OnDestroy must remove the handlers or the events would
            // keep calling into a destroyed droid.
            TileValueIncrementerBehaviour.OnIncrementStart += HandleOnIncrementStart;
            TileValueIncrementerBehaviour.OnIncrementDone += HandleOnIncrementDone;

            VisibilityBroadcaster.OnVisibleChanged += HandleOnVisibleChanged;
        }

        void Start()
        {
            RenneZoUtils.Instance.Invoke(this, new Task(ChangeStateToMovingToDestination), 0.0f);
        }

        void OnDestroy()
        {
            TileValueIncrementerBehaviour.OnIncrementStart -= HandleOnIncrementStart;
            TileValueIncrementerBehaviour.OnIncrementDone -= HandleOnIncrementDone;

            VisibilityBroadcaster.OnVisibleChanged -= HandleOnVisibleChanged;

            StopAllCoroutines();
        }
        #endregion Initialization

        #region State Behaviours
        public void ChangeStateToIdle()
        {
            DoAnimateStopWalking();
            fsm.ChangeState(idleState);
        }

        public void ChangeStateToMoving()
        {
            DoAnimateStartWalking();
            fsm.ChangeState(movingState);
        }

        public void ChangeStateToMovingToDestination()
        {
            DoAnimateStartWalking();
            fsm.ChangeState(movingToDestinationState);
        }

        public void ChangeStateToOutScreen()
        {
            DoAnimateStopWalking();
            fsm.ChangeState(outScreenState);
        }
        #endregion State Behaviours

        #region Events
        void HandleOnIncrementStart(TileValueIncrementerBehaviour obj)
        {
            // Reacts to any incrementer, since obj is not compared with tileValueIncrementer.
            ChangeStateToIdle();
            DoAnimateElectrify();

            // If the droid is away from its anchor it starts walking there again after 2 seconds;
            // if it is already there it stays idle.
            if(!IsCloseToDestination())
                RenneZoUtils.Instance.Invoke(this, new Task(ChangeStateToMovingToDestination), 2.0f);
        }

        void HandleOnIncrementDone(TileValueIncrementerBehaviour obj)
        {
        }

        void HandleOnVisibleChanged(bool visible, VisibilityBroadcaster _broadcaster)
        {
            // The event is static and shared by all broadcasters, so only this droid's own
            // broadcaster counts.
            if (_broadcaster != visibilityBroadcaster)
                return;

            if (visible == false)
            {
                // Only a droid in the free Moving state goes off screen; leaving view in any other
                // state is ignored.
                if (fsm.GetCurrentState() == movingState)
                {
                    ChangeStateToOutScreen();
                }
            }
        }
        #endregion EVENTS

        #region Animations
        public void DoAnimateStartWalking()
        {
            myAnimator.SetBool(walkTrigger, true);
        }

        public void DoAnimateStopWalking()
        {
            myAnimator.SetBool(walkTrigger, false);
        }

        public void DoAnimateElectrify()
        {
            myAnimator.SetTrigger(chargeTrigger);

            SpawnChargeParticles();
        }

        void SpawnChargeParticles()
        {
            if (chargeParticlesPrefab == null)
                return;

            // Placed at the droid's position and parented under the Match3Manager fxPool, then
            // destroyed 5 seconds later whatever the particles' own duration.
            GameObject spawnedParicles = GameObject.Instantiate(chargeParticlesPrefab);
            spawnedParicles.transform.position = transform.position;
            spawnedParicles.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

            GameObject.Destroy(spawnedParicles, 5.0f);
        }
        #endregion Animations

        public bool IsCloseToDestination()
        {
            // A squared distance below 0.01 means the two points are within 0.1 world units of
            // each other.
            return (graphicReference.position - parentReference.position).sqrMagnitude < 0.01f;
        }

        #region Movement
        public void UpdateMovementToDestination()
        {
            // Moves at walkSpeed units per second toward the anchor; the step is not clamped, so
            // arrival is detected by IsCloseToDestination's 0.1-unit threshold.
            myAnimator.transform.position += (parentReference.position - graphicReference.position).normalized * walkSpeed * Time.deltaTime;
        }

        float CalculateActiveWidth()
        {
            // Example: a 1920-pixel-wide screen with proportionActiveWidth 0.5 gives 1920 × 16 / 9
            // × 0.5 ≈ 1706.7.
            return Screen.width * 16.0f / 9.0f * proportionActiveWidth;
        }

        public void UpdateMovement()
        {
            myAnimator.transform.position = myAnimator.transform.position + movementDirection * walkSpeed * Time.deltaTime;
        }

        public bool IsInBounds(Transform t)
        {
            return true;
        }

        public void CheckLockBehaviour()
        {
            // Called every frame while walking: inside bounds it enables the incrementer's action
            // controller and unlocks its UI panel, outside bounds it disables and blocks both.
            if (IsInBounds(myAnimator.transform))
            {
                tileValueIncrementer.actionController.Enable();
                tileValueIncrementer.UnlockUIPanel();
            }
            else
            {
                tileValueIncrementer.actionController.Disable();
                tileValueIncrementer.BlockUIPanel();
            }
        }

        public IEnumerator WaitAndResetPosition(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            // The state change and the reposition happen in the same frame, so the next
            // MovingToDestination update walks from the new off-screen spot.
            ChangeStateToMovingToDestination();
            ResetPosition(myAnimator.transform);
        }

        public void ResetPosition(Transform t)
        {
            Vector3 position = Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(t.position);
            // Keeps the screen height and depth but moves x to 15% of the screen width past the
            // left edge, for example −288 px on a 1920-pixel screen, then maps the point back to
            // world space with the same camera.
            Vector3 newPosition = Singleton<SWGame>.Instance.worldMiddleGroundCamera.ScreenToWorldPoint(new Vector3(Screen.width * -0.15f, position.y, position.z));
            t.position = newPosition;
        }
        #endregion Movement
    }

    #region FSM States
    [System.Serializable]
    public class IdleState : FSMState
    {
        public override void Init()
        {
            base.Init();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            Debug.Log("[GNK DROID] IDLE STATE");
        }

    }

    [System.Serializable]
    public class MovingState : FSMState
    {
        private GonkDroidAnimationBehaviour myOwner;

        public override void Init()
        {
            base.Init();
            // Caches the owner cast once; Update relies on the owner being a
            // GonkDroidAnimationBehaviour.
            myOwner = owner as GonkDroidAnimationBehaviour;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            Debug.Log("[GNK DROID] MOVE STATE");
        }

        public override void Update()
        {
            // Bounds are checked before moving on every frame; this state never ends on its own
            // and is left only through the visibility handler or another explicit state change.
            myOwner.CheckLockBehaviour();
            myOwner.UpdateMovement();
        }
    }

    [System.Serializable]
    public class MovingToDestinationState : FSMState
    {
        private GonkDroidAnimationBehaviour myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as GonkDroidAnimationBehaviour;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            Debug.Log("[GNK DROID] MOVE TO DESTINATION STATE");
        }

        public override void Update()
        {
            // Walks until within 0.1 units of the anchor, then hands over to Idle, which also
            // stops the walk animation.
            if (!myOwner.IsCloseToDestination())
            {
                myOwner.CheckLockBehaviour();
                myOwner.UpdateMovementToDestination();
            }
            else
            {
                myOwner.ChangeStateToIdle();
            }
        }
    }

    [System.Serializable]
    public class OutScreenState : FSMState
    {
        private GonkDroidAnimationBehaviour myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as GonkDroidAnimationBehaviour;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            Debug.Log("[GNK DROID] OUT STATE");

            // Runs the coroutine on the owner, which after 2 seconds sends the droid back to
            // MovingToDestination from the left edge.
            myOwner.StartCoroutine(myOwner.WaitAndResetPosition(2.0f));
        }
    }
    #endregion
}
