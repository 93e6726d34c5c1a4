/*
 * Runs the map's opening scan animation as a state of the map state machine. On Enter it resets
 * the shader distances on the floor and building materials, copies several blackboard flags into
 * public fields, and can spawn a projector effect. Each Update advances a 0-to-1 timer, and from
 * it lerps the camera far clip plane, the material "_Distance" and the level-button fallof toward
 * their targets. At 1 it snaps these to their final values and runs the map flow manager. A
 * MovingAndProgression helper handles moving to the next base, and the switch to the free state
 * waits until both the scanning flag and the moving flag are set.
 */
using UnityEngine;
using System.Collections;
using static ElmeNex.StatesMachine.FSM;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.Maps.Bases;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

namespace ObnoNex.Maps.MapStates
{
    [System.Serializable]
    public class AnimationMapState : FSMState
    {
        /// <summary>
        /// Cast from base.owner in Init; every other method dereferences it, so Init must run
        /// before Enter.
        /// </summary>
        private MapFSM myOwner;

        /// <summary>
        /// Read by MovingAndProgression: when true, the camera is not auto-moved to the next level
        /// and no level info popup is opened.
        /// </summary>
        public bool lockAutoMove { get; set; }
        /// <summary>
        /// When true, CheckMoveToCurrentBase skips MoveToNextBase and marks moving as finished
        /// directly.
        /// </summary>
        public bool lockMove { get; set; }

        [Space(5)]
        [Header("Scanning References")]
        public MeshRenderer[] buildsRenderer;

        [Header("Projector References")]
        public GameObject projectorFxPrefab;
        public Transform droidProjector;

        [Header("Scanning Settings")]
        public float timeToFillMap;
        /// <summary>
        /// "_Distance" written once the scan ends; the animation itself lerps toward
        /// maxHologramFloorDistance instead, so the two values may differ at the hand-off.
        /// </summary>
        public float maxHologramDistance;
        public float minHologramFadeDistance = 5f;
        public float maxHologramFloorDistance = 85f;
        /// <summary>
        /// Threshold on the normalized timer, not on seconds: for example, 0.5 with timeToFillMap 4
        /// lets moving start after about 2 seconds.
        /// </summary>
        public float percentAtStartMoving;

        [Header("Moving Settings")]
        public float distanceCameraFromBase = 7.5f;
        public float timeToMoveToNextBase = 1f;
        public float timeToSeeBaseAnimation = 1f;
        
        [Header("Projector Settings")]
        public bool isProjectorEnabled = true;
        
		[HideInInspector]
        public Vector3 cameraPosition;
        [HideInInspector]
        public bool movingWasFinished;
        [HideInInspector]
        public bool cameFromGameBlackBoardCached;
        [HideInInspector]
        public bool isWinBlackboardCached;
        [HideInInspector]
        public bool isFarthestLevelBlackBoardCached;
        [HideInInspector]
        public bool wasAlreadyCompletedBlackBoardCached;
        [HideInInspector]
        public int  levelNumberBlackBoardCached;

        private bool   scanningWasFinished;
        /// <summary>
        /// Captured once in Init, so it is the far clip plane the camera had at that moment, not at
        /// Enter; the scan grows the plane from 0 back to this value.
        /// </summary>
        private float  farPlane;
        private float  currentFarPanel;
        private float  currentFloorHologramDistance;
        /// <summary>
        /// Either read from the floor material or the fixed fallback; it is applied to the building
        /// materials when scanning finishes.
        /// </summary>
        private float  maxHologramFadeDistance;
        private float  scanningTimer;
        private LevelButton[] bases;
        private HeroicLevelButton[] heroics;
        /// <summary>
        /// Target fallof taken from the first LevelButton only, then applied to every base and
        /// heroic button.
        /// </summary>
        private float baseFinalFallof;
        /// <summary>
        /// Gates AnimateScanning; it is cleared in CheckFinishScanning, so the finishing block runs
        /// once per Enter.
        /// </summary>
        private bool  isScanning;
        private GameObject projectorFxInstance;
        private ProjectorFxController projectorFx;

        private MovingAndProgression movingAndProgression;

        public override void Init()
        {
            base.Init();
            myOwner = (MapFSM)base.owner;

            // The helper gets this state so it can read the cached flags and set
            // movingWasFinished.
            movingAndProgression = new MovingAndProgression(this, myOwner);
            
            farPlane = myOwner.cameraMap.farClipPlane;
        }

        public override void Enter(System.Collections.Hashtable _parameters)
        {
            base.Enter(_parameters);

            // The blackboard values below are cached after this call, so anything triggered by
            // LaunchOnScanningState inside it still sees the previous entry's cached values.
            InitScanning();
            
            // Cached states
            cameFromGameBlackBoardCached = Singleton<BlackBoard>.Instance.cameFromGame;
            isWinBlackboardCached = Singleton<BlackBoard>.Instance.isWin;
            isFarthestLevelBlackBoardCached = Singleton<BlackBoard>.Instance.isFarthestLevel;
            wasAlreadyCompletedBlackBoardCached = Singleton<BlackBoard>.Instance.wasAlreadyCompleted;
            levelNumberBlackBoardCached = Singleton<BlackBoard>.Instance.LevelNumber;

            ((DroidBayWindow)Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator).DisableBackButton();
            Singleton<BlackBoard>.Instance.cameFromMap = false;

            if(isProjectorEnabled)
            {
            	InitProjectorFx();
            }
        }

        public override void Update ()
        {
            base.Update ();

            AnimateScanning();
        }

        public override void Exit (FSMState _nextState)
        {
            base.Exit (_nextState);

            // Drops the handlers the helper may have subscribed; removing a delegate that was
            // never added does nothing in C#.
            MovePathCameraBehaviour.OnAutoMovingEnded -= movingAndProgression.HandleOnAutoMovingEnded;
            PathDrawer.OnUpdatingEnded                -= movingAndProgression.PathDrawer_OnUpdatingEnded;

            if(isProjectorEnabled)
            {
            	StopProjectorFx();
            }
        }

        public override void OnDestroy()
        {
            // Reusing Exit ensures event subscriptions are dropped and the projector instance is
            // destroyed when the state object goes away.
            Exit(null);

            base.OnDestroy();
        }

        public void CheckSteps() 
        {
            // CheckFinishScanning never calls this, so the transition fires on a moving-completion
            // call that arrives after scanning is already done; each call with both flags set
            // starts another coroutine.
            if (scanningWasFinished && movingWasFinished) 
            {
                myOwner.StartCoroutine(LaunchNextStep());
            }
        }
        
        public void MoveToNextBase() 
        {
            movingAndProgression.MoveToNextBase();
        }

        public void ManageComingSoonPopUpOpening()
        {
            movingAndProgression.ManageComingSoonPopUpOpening();
        }

        #region PROJECTOR
        private void InitProjectorFx()
        {
            // Spawned at the world origin; SetParent below keeps that world position by default.
            projectorFxInstance = GameObject.Instantiate(projectorFxPrefab, Vector3.zero, Quaternion.identity);

            projectorFxInstance.transform.SetParent(Singleton<MapFSM>.Instance.transform);
            projectorFx = projectorFxInstance.GetComponent<ProjectorFxController>();
            
            // The same map camera is passed twice, along with its transform, and timeToFillMap
            // keeps the effect's length equal to the scan.
            projectorFx.Initialize(Singleton<MapFSM>.Instance.cameraMap, 
                                   Singleton<MapFSM>.Instance.cameraMap, 
                                   Singleton<MapFSM>.Instance.cameraMap.transform, 
                                   droidProjector, 
                                   timeToFillMap);
        }

        private void StopProjectorFx()
        {
            GameObject.Destroy(projectorFxInstance);
        }
        #endregion

        #region SCANNING
        private void InitScanning() 
        {
            // Reset here so every Enter restarts the animation from zero.
            scanningTimer = 0;
            scanningWasFinished = false;

            cameraPosition = myOwner.cameraMap.transform.position;
			myOwner.moveCameraBehaviour.enabled = true;
            myOwner.EnableInput(this);
			
             // Floor stuff
            UpdateDistance(myOwner.floorRenderer.materials, 0.1f);
			// Only the renderer's first material is checked for the property, although the fade
			// distance is written to all of its materials.
			if(myOwner.floorRenderer.material.HasProperty("_FadeDistance"))
			{
            	maxHologramFadeDistance = myOwner.floorRenderer.material.GetFloat("_FadeDistance");
			}
			else
			{
                maxHologramFadeDistance = 177;
				Debug.Log("[Graphic Quality] Floor material does not include _FadeDistance property. Setting default value: " + maxHologramFadeDistance);
			}
            // Floor and buildings start at the minimum fade distance; only the buildings are
            // raised to the maximum when scanning ends.
            UpdateFadeDistance(myOwner.floorRenderer.materials, minHologramFadeDistance);
            
            // Buildings 
            for(int i = 0; i < buildsRenderer.Length; i++) 
            {
                UpdateDistance(buildsRenderer[i].materials, 0.1f);
                UpdateFadeDistance(buildsRenderer[i].materials, minHologramFadeDistance);
            }

            // Without a pathDrawer, bases and heroics keep their earlier values, null on first
            // entry, and the loops in UpdateBases tolerate null.
            if (myOwner.pathDrawer != null)
            {
                bases                = myOwner.pathDrawer.GetComponentsInChildren<LevelButton>();
                heroics              = myOwner.pathDrawer.GetComponentsInChildren<HeroicLevelButton>();
                
                if(bases.Length > 0)
                {
                    // With no bases, baseFinalFallof keeps its previous value (0 at first), so
                    // heroic buttons lerp toward that value.
                    baseFinalFallof  = bases[0].fallof;
                }
            }
			
			AudioEventsBroadcaster.SendAudioEvent("JakkuMap_ProjectionStarts", MasterSoundManager.EventOption.PLAY);
            isScanning = true;
            
            myOwner.LaunchOnScanningState();
        }

        private void AnimateScanning() 
        {
            if (isScanning) 
            {
                // Example: timeToFillMap 2 at 60 fps adds about 0.0083 per frame, reaching 1 after
                // about 120 frames; the timer can pass 1, but Mathf.Lerp clamps its t.
                scanningTimer += Time.deltaTime * 1 / timeToFillMap;
                
                // Example: farPlane 300 and timer 0.25 give a far clip plane of 75.
                currentFarPanel                 = Mathf.Lerp(0, farPlane, scanningTimer);
                currentFloorHologramDistance    = Mathf.Lerp(0, maxHologramFloorDistance, scanningTimer);

                UpdateBases();
                UpdateCameraStuffs();
                UpdateMapElements();
                // Runs last so that, on the final frame, its snapped values replace the lerped
                // ones set above.
                CheckFinishScanning();
            }
        }

        private void UpdateBases()
        {
            // The null checks sit in the loop conditions so a missing pathDrawer simply skips the
            // loops.
            for(int i = 0; bases != null && i < bases.Length; i++) 
            {
                bases[i].fallof = Mathf.Lerp(0, baseFinalFallof, scanningTimer);
            }
            for(int i = 0; heroics != null && i < heroics.Length; i++) 
            {
                heroics[i].fallof = Mathf.Lerp(0, baseFinalFallof, scanningTimer);
            }
        }

        private void UpdateCameraStuffs()
        {
            myOwner.cameraMap.farClipPlane      = currentFarPanel;
        }

        private void UpdateMapElements()
        {
            // Floor and buildings share the same lerped distance during the scan.
            UpdateDistance(myOwner.floorRenderer.materials, currentFloorHologramDistance);
            for(int i = 0; i < buildsRenderer.Length; i++) 
            {
                UpdateDistance(buildsRenderer[i].materials, currentFloorHologramDistance);
            }
        }

        public void CheckMoveToCurrentBase() 
        {            
            // Does nothing until the normalized timer reaches percentAtStartMoving.
            if (scanningTimer >= percentAtStartMoving) 
            {
                if (lockMove) 
                {
                   // Mirrors EndMoving: clears the pending win flags, then checks whether the
                   // state can advance.
                   Singleton<BlackBoard>.Instance.isWin = false;
                   Singleton<BlackBoard>.Instance.cameFromGame = false;
                   movingWasFinished = true;
                   CheckSteps();
                }
                else 
                {
                    movingAndProgression.MoveToNextBase();
                }
            }
        }


        private void CheckFinishScanning() 
        {
            if (scanningTimer >= 1) 
            {
                // Ensure that after map scanning animation the hologram distance is on the maximum
                myOwner.cameraMap.farClipPlane = farPlane;
                // The floor gets only the distance here; its fade distance stays at the minimum
                // until FreeMapState drives it from a curve.
                UpdateDistance(myOwner.floorRenderer.materials, maxHologramDistance);
                for(int i = 0; i < buildsRenderer.Length; i++) 
                {
                    UpdateDistance(buildsRenderer[i].materials, maxHologramDistance);
                    UpdateFadeDistance(buildsRenderer[i].materials, maxHologramFadeDistance);
                }
                
                isScanning = false;
                scanningWasFinished = true;
                // Map input stays off while the map flow runs and is re-enabled in
                // OnMapFlowCompleted.
                Singleton<MapFSM>.Instance.DisableInput(this);
                // Subscribed before ExecuteFlow so a flow that completes at once still reaches the
                // handler.
                Singleton<DordaTo>.Instance.flowManagerController.mapFlowManager.OnFlowCompleted += OnMapFlowCompleted;
                Singleton<DordaTo>.Instance.flowManagerController.mapFlowManager.ExecuteFlow();
            }
        }

        private void OnMapFlowCompleted() 
        {
            // Unsubscribed first so later flow runs don't call this state again.
            Singleton<DordaTo>.Instance.flowManagerController.mapFlowManager.OnFlowCompleted -= OnMapFlowCompleted;

            Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);

            Window droidBayMainWindow = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.DroidBayMain);
            
            // The top panel buttons are re-enabled only when the DroidBayMain window is active and
            // has a DroidBayWindow component.
            if (droidBayMainWindow != null)
            {
                DroidBayWindow droidBayWindow = droidBayMainWindow.GetWindowComponent<DroidBayWindow>();                
                if (droidBayWindow != null)
                {
                    droidBayWindow.InteractableTopPanelButtons(true);
                }                
            }
            
            Singleton<MapFSM>.Instance.EnableInput(this);
        }

        /// <summary>
        /// Writes the property on every material in the array; Renderer.materials returns this
        /// renderer's own instances.
        /// </summary>
        private void UpdateFadeDistance(Material[] materials, float value) 
        {
            foreach (Material material in materials)
            {
                material.SetFloat("_FadeDistance", value);
            }
        }
        
        private void UpdateFadeDistance(Material material, float value) 
        {
            material.SetFloat("_FadeDistance", value);
        }

        private void UpdateDistance(Material[] materials, float value) 
        {
            foreach (Material material in materials) 
            {
                material.SetFloat("_Distance", value);
            }
        }

        private void UpdateDistance(Material material, float value)
        {
            material.SetFloat("_Distance", value);
        }
        #endregion

        private IEnumerator LaunchNextStep()
        {
            // Short pause before handing over to the free state.
            yield return new WaitForSeconds(0.1f);
            myOwner.ChangeStateToFree(null);
        }
    }
}
