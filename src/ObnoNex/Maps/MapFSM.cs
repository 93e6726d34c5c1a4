/*
 * Singleton that sets up and runs the map scene. Awake reparents the current path info and keeps
 * the map camera off; Start calls InitComponent, which, once DordaTo is ready, builds the
 * three-state FSM, opens the DroidBayMain window, registers the camera for raycasts, loads the
 * heroic bundle, starts the camera fade at frame end, hooks window events and enters initState.
 * Input is locked by a counter: every DisableInput needs one EnableInput before camera movement
 * and isInputLock are released. OnDestroy undoes the subscriptions, 3D audio, raycast camera and
 * bundle load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.StatesMachine;
using ElmeNex.Core.Utils;
using ObnoNex.Maps.MapStates;
using ObnoNex.DroidBay;
using ObnoNex.blackBoard;
using ObnoNex.UI.Windows;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.AppManager;
using Core.Json;
using AssetBundles;

namespace ObnoNex.Maps
{
	public class MapFSM : Singleton<MapFSM>
	{
		public static event System.Action OnEnterFreeState;
		public static event System.Action OnEnterScanningState;
		public static event System.Action OnInputEnabled;
		public static event System.Action<FTUEProgressionTweak> OnCustomEnter;

		#region References
		[Header("References")]
		public Camera cameraMap;
		public MovePathCameraBehaviour moveCameraBehaviour;
		public PathDrawer pathDrawer;
		public MeshRenderer floorRenderer;
		public CustomActionEnterMapListener customActionEnterMapListener;
		#endregion

		#region FSM
		[Space(5)]
		[Header("FSM")]
		public FSM fsm;
		public InitMapState initState;
		public AnimationMapState animationMapState;
		public FreeMapState freeState;
		/// <summary>
		/// True while inputDisableLock is above zero; set only by DisableInput and EnableInput.
		/// </summary>
		public bool isInputLock { get; private set; }
		#endregion

		#region Vars
		int inputDisableLock;
		List<FTUEProgressionTweak> customActions;

		/// <summary>
		/// Created on first access, so callers never get null.
		/// </summary>
		public List<FTUEProgressionTweak> CustomActions
		{
			get
			{
				if (customActions == null)
				{
					customActions = new List<FTUEProgressionTweak>();
				}
				return customActions;
			}
		}

		string heroicImagesBundle;
		#endregion

		#region MonoBehaviour references
		void Awake()
		{
			InitAwake();
		}

		void Start()
		{
			InitComponent();
		}

		void InitAwake()
		{
			PathInfo currentPathInfo = DroidBayFSM.Instance.GetCurrentPathInfo();
			currentPathInfo.transform.SetParent(pathDrawer.transform.parent);
			currentPathInfo.transform.localPosition = Vector3.zero;

			BlackBoard.Instance.isRestart = false;

			cameraMap.enabled = false;

			// The camera starts at the distance stored in the current path info.
			moveCameraBehaviour.T_CurrentDistance = currentPathInfo.distance;
		}
		#endregion

		/// <summary>
		/// Needs a ready DordaTo; otherwise it subscribes to the ready event and starts
		/// initialisation instead.
		/// </summary>
		public void InitComponent()
		{
			if (DordaTo.IsInstanceValid && DordaTo.isReady)
			{
				InitFSM();
				InitWindow();
				// InitVars ends with DisableInput, so the map starts with one input lock held.
				InitVars();
				SetActive3dAudio(true);
				InitBundles();

				moveCameraBehaviour.InitComponent();

				// The camera was disabled in Awake and is only turned on and faded in at the end
				// of the frame.
				StartCoroutine(ActiveMapCameraNextFrame());

				RenneZoWindowLogic.OnEnter += HandleOnEnterWindow;
				RenneZoWindowLogic.OnExit += HandleOnExitWindow;

				// Entering initState needs the FSM built by InitFSM above.
				fsm.ChangeState(initState, null);
			}
			else
			{
				DordaTo.OnDordaToReady += HandleOnDordaToReady;
				DordaTo.Instance.InitDordaTo();
			}
		}

		void InitBundles()
		{
			//Heroic info texture bundle
			heroicImagesBundle = "maps/heroicinfo/" + pathDrawer.name.ToLower();

			// OnDestroy repeats this exclusion check, so the unload matches this load.
			if (!DordaTo.Instance.configuration.assetBundles.IsAtlasExcluded(heroicImagesBundle))
			{
				AssetBundleDownloadManager.LoadAssetBundle(heroicImagesBundle, false, null);
			}
		}

		IEnumerator ActiveMapCameraNextFrame()
		{
			yield return new WaitForEndOfFrame();
			cameraMap.GetComponent<MapCameraController>().InitCamera();
		}

		/// <summary>
		/// When disabling, null is passed to Disable3DAudio if the camera is already gone.
		/// </summary>
		void SetActive3dAudio(bool active)
		{
			if (active)
			{
				if (MasterSoundManager.IsInstanceValid)
				{
					MasterSoundManager.Instance.Enable3DAudio(cameraMap.gameObject);
				}
			}
			else
			{
				if (MasterSoundManager.IsInstanceValid)
				{
					if (cameraMap != null)
					{
						MasterSoundManager.Instance.Disable3DAudio(cameraMap.gameObject);
					}
					else
					{
						MasterSoundManager.Instance.Disable3DAudio(null);
					}
				}
			}
		}

		void InitFSM()
		{
			fsm = FSM.CreateFSM(this);
			fsm.fsmName = "Map FSM";
			fsm.AddFSMState(initState, animationMapState, freeState);
		}

		void InitWindow()
		{
			if (!WindowManager.Instance.Initialized)
			{
				WindowManager.Instance.Init(WindowId.Empty, new Vector3(0, 10000f, 0), null);
			}

			WindowManager.Instance.NavigateTo(WindowId.DroidBayMain, null, NavigationActionPriority.ExecuteIfReady);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Removing a handler that was never added does nothing, so these lines are harmless
			// when InitComponent took the other branch.
			DordaTo.OnDordaToReady -= HandleOnDordaToReady;

			PathDrawer.OnUpdatingEnded -= PathDrawer_OnUpdatingEnded;

			RenneZoWindowLogic.OnEnter -= HandleOnEnterWindow;
			RenneZoWindowLogic.OnExit -= HandleOnExitWindow;

			// Raises the counter during teardown, keeping camera movement off.
			DisableInput(this);
			SetActive3dAudio(false);
			if (BradeVan.IsInstanceValid)
			{
				BradeVan.Instance.RemoveCameraForRaycast(cameraMap);
				BradeVan.Instance.CleanNullCameras();
			}
			if (DordaTo.IsInstanceValid)
			{
				if (!DordaTo.Instance.configuration.assetBundles.IsAtlasExcluded(heroicImagesBundle))
				{
					AssetBundleDownloadManager.UnloadAssetBundle(heroicImagesBundle);
				}
			}
		}

		#region Handles
		void HandleOnDordaToReady()
		{
		}

		void HandleOnEnterWindow(WindowId windowId)
		{
			// These two popups neither lock here nor unlock on exit.
			if (windowId == WindowId.BoxUpTutorialPopup)
				return;
			if (windowId == WindowId.MissionsPopup)
				return;
			DisableInput(this);
		}

		/// <summary>
		/// Runs on every window exit except the two popups that did not lock, so each unlock
		/// matches a lock; EnableInput clamps the counter at zero.
		/// </summary>
		void HandleOnExitWindow(WindowId windowId)
		{
			if (windowId == WindowId.BoxUpTutorialPopup)
				return;
			if (windowId == WindowId.MissionsPopup)
				return;
			// The unlock runs one frame after the window exit rather than inside the callback.
			StartCoroutine(ExitWindowDelayed());
		}

		IEnumerator ExitWindowDelayed ()
		{
			yield return null;
			EnableInput(this);
		}

		#endregion

		#region Navigation
		void InitVars()
		{
			BradeVan.Instance.RemoveCameraForRaycast(cameraMap);
			BradeVan.Instance.CleanNullCameras();
			BradeVan.Instance.AddNewCameraForRaycast(cameraMap);
			DisableInput(this);
		}
		#endregion

		#region On Launch
		public void LaunchOnFreeState()
		{
			if (OnEnterFreeState != null)
			{
				OnEnterFreeState();
			}
		}

		public void LaunchOnCustomEnter()
		{
			if (OnCustomEnter != null)
			{
				// Raises OnCustomEnter once per stored action in insertion order; the list is not
				// cleared, so a later call sends them all again.
				foreach (var item in CustomActions)
				{
					OnCustomEnter(item);
				}
			}
		}

		public void LaunchOnScanningState()
		{
			if (OnEnterScanningState != null)
			{
				OnEnterScanningState();
			}
		}
		#endregion

		#region Input
		/// <summary>
		/// Example: two windows open give a count of 2; the first exit leaves 1 and input stays
		/// locked, the second reaches 0, re-enables camera movement and raises OnInputEnabled.
		/// </summary>
		public void DisableInput(object Sender)
		{
			inputDisableLock++;
			if (inputDisableLock > 0)
			{
				if (moveCameraBehaviour != null)
				{
					moveCameraBehaviour.isEnable = false;
				}
				isInputLock = true;
			}
		}

		public void EnableInput(object Sender)
		{
			inputDisableLock--;
			if (inputDisableLock <= 0)
			{
				inputDisableLock = 0;

				if (moveCameraBehaviour != null)
				{
					moveCameraBehaviour.isEnable = true;
				}
				isInputLock = false;

				if (OnInputEnabled != null)
				{
					OnInputEnabled();
				}
			}
		}
		#endregion

		#region PathRefresh
		int forcedPrelevelLevelIndex = 0; 
		/// <summary>
		/// Holds one input lock until PathDrawer.OnUpdatingEnded fires; the handler releases it and
		/// unsubscribes itself, so it runs once per call.
		/// </summary>
		public void ForceOpenPrelevelAfterPathUpdate(int levelIndex)
		{
			DisableInput(this);
			forcedPrelevelLevelIndex = levelIndex;
			PathDrawer.OnUpdatingEnded += PathDrawer_OnUpdatingEnded;
		}

		void PathDrawer_OnUpdatingEnded()
		{
			EnableInput(this);
			AbstractLevelButton levelButton = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(forcedPrelevelLevelIndex);
			PathDrawer.OnUpdatingEnded -= PathDrawer_OnUpdatingEnded;
		}
		#endregion

		#region Custom Enter
		public void SetCustomEnter(FTUEProgressionTweak action)
		{
			CustomActions.Add(action);
		}

		#endregion

		#region Change State
		public void ChangeStateToAnimationMap(Hashtable hashtable = null)
		{
			fsm.ChangeState(animationMapState, hashtable);
		}

		public void ChangeStateToFree(Hashtable hashtable = null) {
			fsm.ChangeState(freeState, hashtable);
		}
		#endregion

		public bool IsInFreeState()
		{
			// False before InitFSM has created the machine.
			if (fsm == null)
			{
				return false;
			}
			return fsm.GetCurrentState() == freeState;
		}
	}
}
