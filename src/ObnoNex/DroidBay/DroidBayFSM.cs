using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Windows;
using ObnoNex.Menu.Loading;
using Core.Json;
using AssetBundles;
using ObnoNex.Utils;
using UnityEngine.SocialPlatforms;

using ElmeNex.StatesMachine;

namespace ObnoNex.DroidBay
{
    public class DroidBayFSM : Singleton<DroidBayFSM>
    {
        [Header("References")]
        [SerializeField]
        private Camera          mainCamera;
        [SerializeField]
        private Animator        planet;
        [SerializeField]
        private Animator        galaxy;
        [SerializeField]
        private Animator        _light;
        [SerializeField]
        private Animator        planetDistorsion;
        public Transform        worldTransform;
        [SerializeField]
        private Animator        r2d2Animator;
        [SerializeField]
        private Animator        bb8Animator;

        [Header("Reference for camera on Planet position")]
        public Camera           endCamera;

        [Header("Data")]
        public bool isFTUE;
        public List<DroidMemory> memories;
        public Material         unlockedMapMaterial;
        public Material         lockedMapMaterial;
        public Renderer         planetRenderer;
        public Transform        planetDummy;
        public PortraitAtlasLoader portraitAtlas;
        private GameObject[]    memoryPlanets;

        public DroidMemoryData  CurrentMemoryData {get{return memories[CurrentMemoryIndex].droidMemoryData;}}

        // Sounds
        public string ambienceAudioEvent = "DroidBayAmbience";
        public string changePlanetAudioEvent = "DroidBayPlanetChange";
        public string loadedPlanetAudioEvent = "DroidBayGoButton";

        // Events
        public static Action OnDroidBayFSMChangedState;             // Event launched when we change state
        public static Action<int> OnChangedCurrentMemoryIndex;      // Event launched when we change memory
        public static Action<string> OnStartLoadingPlanet;          // Event launched when we start loading a planet
        public static Action<string> OnEndLoadingPlanet;            // Event launched when we end loading a planet
        public static Action<string> OnUnloadedPlanet;              // Event launched when we unload a planet

        // Attributes
        public int CurrentMemoryIndex
        {
            get {return currentMemoryIndex;}
            set
            {
                currentMemoryIndex = value;
                if (OnChangedCurrentMemoryIndex != null)
                    OnChangedCurrentMemoryIndex(currentMemoryIndex);
            }
        }
        private int currentMemoryIndex;
        private float bcompleted = 0;
        private int currentBundlesLoaded = 0;
        private string atlasPortraitBundle;
        private string oldAtlasPortraitBundle;

        // FSM
        [Space(5)][Header("FSM")]
        public FSM              fsm;
        public DroidBayState    droidBayState;
        public LoadingState     loadingState;
        public PlanetState      planetState;
        public UnloadingState   unloadingState;

        // To travel
        // N.B: don't rely on currentCameraPath to determ. distance/progression (distance doesn't account for dist and has addition nodes at start and end)
        private GameObject      currentCameraPath;

        public Camera MainCamera {get{return mainCamera;}}
        private Vector3         targetPosition;
        private Quaternion      targetRotation;
        private float           targetDistance;
        private bool            islockNode;

        private bool finishedLoading;
        private bool finishedTransition;
        private bool isChecking = false;
        private Coroutine progressBarCoroutine;

        public DroidBayFSM() : base() {}

        #region Memory functions
        /// <summary>
        /// This function Update the materials of the galaxyPlanets depending on if the planets has been unlocked or not,
        /// also update the planets which are rendering it.
        /// </summary>
        public void UpdatePlanetRender()
        {
            ActivateCurrentPlanet();
            ChangePlanetMaterial(!CurrentMemoryData.Locked);
        }

        public float GetPercentageOfStarsArchievedForCurrentMemory()
        {
            // Each node is worth 2 stars. For example, 10 nodes with 15 stars gives 15 / 20 =
            // 0.75. Zero nodes would divide by zero.
            int maxStars = DordaTo.Instance.configuration.progression.GetNodeCount(CurrentMemoryData.memoryName) * 2;
            return DordaTo.Instance.memoryCard.progression.GetStarsAchievedUntilFarthestLevel(CurrentMemoryData.memoryName, "coreMemories") / (float)maxStars;
        }

        public void OnEnterIdlePlanet()
        {
            UpdatePlanetRender();
            CheckBundles();

            if (planetDistorsion != null)
                planetDistorsion.enabled = true;
        }

        /// <summary>
        /// Wraps around: going back from index 0 selects the last memory. The new map is saved
        /// before the portrait atlas for it is loaded.
        /// </summary>
        public void SelectPreviousMemory()
        {
            // Change index memory
            if(CurrentMemoryIndex - 1 < 0)
                CurrentMemoryIndex = memories.Count - 1;
            else
                CurrentMemoryIndex--;

            // Start animations
            QuickHideHologram();
            // The short 0.1 second delay lets the quick-hide animation start before the
            // quick-appear flags are set on the same animators.
            RenneZoUtils.Instance.Invoke(this, () => QuickAppearHologram(), 0.1f, false);
            StartCoroutine(CheckEnterOnScreen());

            // Save game config
            DordaTo.Instance.memoryCard.user.SetCurrentMap(memories[CurrentMemoryIndex].droidMemoryData.memoryName);
            // LoadPortraitAtlas builds the bundle name from the saved current map, so
            // SetCurrentMap has to run before the atlas coroutine starts.
            DordaTo.Instance.SaveGame();

            // Load new atlas portrait
            StopCoroutine("LoadPortraitAtlas");
            StartCoroutine("LoadPortraitAtlas");
        }
        /// <summary>
        /// Wraps around: going forward from the last memory selects index 0.
        /// </summary>
        public void SelectNextMemory()
        {
            // Change index memory
            if(CurrentMemoryIndex + 1 >= memories.Count)
                CurrentMemoryIndex = 0;
            else
                CurrentMemoryIndex++;

            // Start animations
            QuickHideHologram();
            RenneZoUtils.Instance.Invoke(this, () => QuickAppearHologram(), 0.1f, false);
            StartCoroutine(CheckEnterOnScreen());

            // Save game config
            DordaTo.Instance.memoryCard.user.SetCurrentMap(memories[CurrentMemoryIndex].droidMemoryData.memoryName);
            DordaTo.Instance.SaveGame();

            // Load new atlas portrait
            StopCoroutine("LoadPortraitAtlas");
            StartCoroutine("LoadPortraitAtlas");
        }

        /// <summary>
        /// Shows the droid that belongs to the selected memory. When R2D2 is picked, it waits one
        /// second before checking the selection again, because the player may have switched memory
        /// during the wait.
        /// </summary>
        IEnumerator CheckEnterOnScreen(bool doWait = true)
        {
            if (r2d2Animator == null || bb8Animator == null)
                yield break;

            // A droid other than R2D2 enters straight away, with no wait.
            if (memories[CurrentMemoryIndex].droidMemoryData.droidName != "R2D2")
            {
                r2d2Animator.SetBool("Enter", false);
                bb8Animator.SetBool("Enter", true);
            }
            else
            {
                if (doWait)
                    yield return new WaitForSeconds(1.0f);

                if (memories[CurrentMemoryIndex].droidMemoryData.droidName == "R2D2")
                {
                    r2d2Animator.SetBool("Enter", true);
                    bb8Animator.SetBool("Enter", false);
                }
                else
                {
                    r2d2Animator.SetBool("Enter", false);
                    bb8Animator.SetBool("Enter", true);
                }
            }
        }

        /// <summary>
        /// Control of the showing planet. Active or deactive the galaxy/planet.
        /// </summary>
        /// <param name="_active">Show or hide hologram</param>
        public void SetActiveHolo(bool _active)
        {
            if(planet != null)
                planet.gameObject.SetActive(_active);

            if (galaxy != null)
                galaxy.gameObject.SetActive(_active);

            // _light is used without a null check, unlike planet and galaxy, so it must be
            // assigned.
            _light.gameObject.SetActive(_active);
        }

        /// <summary>
        /// This function change the material from the galaxy planet depending on if the memory is unlocked or locked time
        /// </summary>
        /// <param name="unlocked">If the planet is unlocked or not</param>
        private void ChangePlanetMaterial(bool unlocked)
        {
            if(unlocked)
                CurrentMemoryData.memoryPlanet.GetComponent<Renderer>().material = CurrentMemoryData.unlockedMaterial;
            else
                CurrentMemoryData.memoryPlanet.GetComponent<Renderer>().material = CurrentMemoryData.lockedMaterial;
        }
        #endregion

        #region FSM functions
        /// <summary>
        /// Function launched when the FSM change its state
        /// </summary>
        public void RaiseOnDroidBayFSMChangedState()
        {
            if (OnDroidBayFSMChangedState != null)
                OnDroidBayFSMChangedState();
        }

        /// <summary>
        /// Comprobe if the FSM is on planet state
        /// </summary>
        /// <returns>A bool which is true if the FSM is on planet state</returns>
        public bool IsFsmInPlanetState()
        {
            return fsm.GetCurrentState() == (FSM.FSMState)planetState;
        }

        /// <summary>
        /// Comprobe if the FSM is on droid bay state
        /// </summary>
        /// <returns>A bool which is true if the FSM is on droid bay state</returns>
        public bool IsFsmInDroidBayState()
        {
            return fsm.GetCurrentState() == (FSM.FSMState)droidBayState;
        }

        /// <summary>
        /// Comprobe if the FSM is on loading state
        /// </summary>
        /// <returns>A bool which is true if the FSM is on loading state</returns>
        public bool IsFsmInLoadingState()
        {
            return fsm.GetCurrentState() == (FSM.FSMState)loadingState;
        }

        /// <summary>
        /// Comprobe if the FSM is on unloading state
        /// </summary>
        /// <returns>A bool which is true if the FSM is on unloading state</returns>
        public bool IsFsmInUnloadingState()
        {
            return fsm.GetCurrentState() == (FSM.FSMState)unloadingState;
        }

        /// <summary>
        /// Function which change the FSM to droid state
        /// </summary>
        /// <param name="hashtable">The param which has to arrive to the other state</param>
        public void ChangeStateToDroidBay(Hashtable hashtable = null)
        {
            fsm.ChangeState(droidBayState, hashtable);
        }

        /// <summary>
        /// Function which change the FSM to loading state
        /// </summary>
        /// <param name="hashtable">The param which has to arrive to the other state</param>
        public void ChangeStateToLoading(Hashtable hashtable = null)
        {
            fsm.ChangeState(loadingState, hashtable);
        }

        /// <summary>
        /// Function which change the FSM to planet state
        /// </summary>
        /// <param name="hashtable">The param which has to arrive to the other state</param>
        public void ChangeStateToPlanet(Hashtable hashtable = null)
        {
            fsm.ChangeState(planetState, hashtable);
        }

        /// <summary>
        /// Function which change the FSM to unloading state
        /// </summary>
        /// <param name="hashtable">The param which has to arrive to the other state</param>
        public void ChangeStateToUnloading(Hashtable hashtable = null)
        {
            fsm.ChangeState(unloadingState, hashtable);
        }
        #endregion

        #region singleton
        private void Awake()
        {
            // If the manager is not ready yet, initialisation waits for its ready event. OnDestroy
            // removes that subscription again.
            if (DordaTo.IsInstanceValid && DordaTo.isReady)
                InitComponent();
            else
            {
                DordaTo.OnDordaToReady += HandleOnDordaToReady;
                DordaTo.Instance.InitDordaTo();
            }
        }

        protected override void OnDestroy()
        {
            DordaTo.OnDordaToReady -= HandleOnDordaToReady;
            LoadingScreen.OnEndedLoadingScreen -= HandleOnEndedLoadingScreen;
            BundlesController.OnAssetBundleDownloaded -= BundlesController_OnAssetBundleDownloaded;
            
            // Releases the portrait bundle when this object is destroyed. It checks the manager
            // and its configuration first, because they may already be gone during shutdown.
            if (DordaTo.IsInstanceValid && DordaTo.Instance.configuration != null && DordaTo.Instance.configuration.assetBundles != null
                && !DordaTo.Instance.configuration.assetBundles.IsAtlasExcluded(atlasPortraitBundle))
                AssetBundleDownloadManager.UnloadAssetBundle(atlasPortraitBundle);
            
            base.OnDestroy();
        }

        #region Init
        private void InitComponent()
        {
            // Caches each memory's planet object so ActivateCurrentPlanet can compare by reference
            // in a single pass.
            memoryPlanets = new GameObject[memories.Count];
            for (int i = 0; i < memories.Count; i++)
                memoryPlanets[i] = memories[i].droidMemoryData.memoryPlanet;

            // The FSM must exist before anything queries it, for example UpdatePlanetRender and
            // HandleOnEndedLoadingScreen calling IsFsmInDroidBayState.
            InitFSM();
            // Sets the memory index before UpdatePlanetRender, because CurrentMemoryData depends
            // on it.
            InitCurrentMemory();
            UpdatePlanetRender();
            InitWindow();

            StopCoroutine("LoadPortraitAtlas");
            StartCoroutine("LoadPortraitAtlas");

            if (BlackBoard.Instance.cameFromGame)
                DordaTo.Instance.configuration.assetBundles.AutoLoadBundles();

            // If a loading screen is showing, the hologram appears only when it finishes.
            // Otherwise it appears immediately.
            if (LoadingScreen.isInstanced())
                LoadingScreen.OnEndedLoadingScreen += HandleOnEndedLoadingScreen;
            else
                HandleOnEndedLoadingScreen();
        }

        /// <summary>
        /// This IEnumerator Loads the correspondent atlas if it is needed, and it unloads the last atlas if it was loaded before.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        IEnumerator LoadPortraitAtlas()
        {
            // Cleared first so callers never use the previous memory's atlas while the new one
            // loads. It stays null if loading fails.
            portraitAtlas = null;
            if (!DordaTo.IsInstanceValid)
            {
                Debug.LogError("[DroidBayFSM] - LoadPortraitAtlas: DordaTo is null");
                yield break;
            }

            // The previous portrait bundle is released before the next one is requested. Excluded
            // atlases come from Resources and are never unloaded here.
            if (!string.IsNullOrEmpty(oldAtlasPortraitBundle) && 
                !DordaTo.Instance.configuration.assetBundles.IsAtlasExcluded(oldAtlasPortraitBundle))
                AssetBundleDownloadManager.UnloadAssetBundle(oldAtlasPortraitBundle);

            // The bundle path is "textures/atlas/portrait/" followed by the current map name in
            // lower case, so map names must match the bundle names apart from case.
            if (DordaTo.Instance.memoryCard != null)
                atlasPortraitBundle = "textures/atlas/portrait/" + DordaTo.Instance.memoryCard.user.GetCurrentMap().ToLower();
            else
                yield break;

            if (DordaTo.Instance.configuration.assetBundles == null)
                yield break;

            if (!DordaTo.Instance.configuration.assetBundles.IsAtlasExcluded(atlasPortraitBundle))
            {
                yield return StartCoroutine(RenneZoUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(atlasPortraitBundle, "PortraitAtlas", (go) =>
                    {
                        if (go != null)
                        {
                            portraitAtlas = go.GetComponent<PortraitAtlasLoader>();
                        }
                        else
                            Debug.LogError("[DroidBayFSM] - LoadPortraitAtlas: LoadAssetAsync return a NULL object!");
                    }
                ));
            }
            else
            {
                // Excluded atlases are loaded from Resources under the fixed name "PortraitAtlas"
                // and not from a bundle.
                GameObject atlasGo = Resources.Load<GameObject>("PortraitAtlas");
                if (atlasGo != null)
                {
                    portraitAtlas = atlasGo.GetComponent<PortraitAtlasLoader>();
                }
                else
                    Debug.LogError(string.Format("[DroidBayFSM] - LoadPortraitAtlas: Unable to load {0}", "PortraitAtlas"));
            }

            // Recorded only after a successful pass, so the next call knows which bundle to
            // release.
            oldAtlasPortraitBundle = atlasPortraitBundle;
        }

        private void InitFSM()
        {
            fsm = FSM.CreateFSM(this);
            fsm.fsmName = "DroidBay FSM";
            fsm.AddFSMState(droidBayState, loadingState, planetState, unloadingState);

            //we go to droid state
            ChangeStateToDroidBay();
        }

        private void InitCurrentMemory()
        {
            // Search the index of our current memory
            int indexMemory = 0;
            for (int i = 0; i < memories.Count; i++)
            {
                // If no memory matches the saved map, index 0 is used.
                if (memories[i].droidMemoryData.memoryName == DordaTo.Instance.memoryCard.user.GetCurrentMap())
                {
                    indexMemory = i;
                    break;
                }
            }

            // Set it
            CurrentMemoryIndex = indexMemory;

            // Play the music
            PlayPlanetMusic();
        }

        private void InitWindow()
        {
            if (!WindowManager.Instance.Initialized)
                WindowManager.Instance.Init(WindowId.Empty, new Vector3(0f, 10000f, 0f), null, 1);
            
            WindowManager.Instance.NavigateTo(WindowId.DroidBayMain, null, NavigationActionPriority.ExecuteIfReady);
        }

        public IEnumerator PreLoadSoundsForMap(string map)
        {
            List<string> audioPacks = new List<string>();
            audioPacks.Add(map + "Map");

            yield return MasterSoundManager.Instance.PreLoadSoundEventLists(audioPacks.ToArray());
        }
        #endregion

        private void HandleOnDordaToReady()
        {
            InitComponent();
        }

        private void HandleOnEndedLoadingScreen()
        {
            if (IsFsmInDroidBayState())
            {
                AppearHologram();
            }

            StartCoroutine(CheckEnterOnScreen(false));
        }
        #endregion

        #region Travel
        public bool LoadCameraPath(string planet)
        {
            // The path prefab is instantiated at the origin. GetCurrentPathInfo depends on this
            // instance having a PathInfo component.
            GameObject go = Instantiate(CurrentMemoryData.pathInfoPrefab, Vector3.zero, Quaternion.identity);
            if (go == null)
            {//no pathinfo has been found

                Debug.LogError("CurrentMemoryData pathInfoPrefab not loaded");
                return (false);
            }
            currentCameraPath = go;
            return (true);
        }

        public PathInfo GetCurrentPathInfo()
        {//used by CameraTravelState to get distance/endpos of the camera
            return (currentCameraPath.GetComponent<PathInfo>());
        }

        public void UnloadCurrentCameraPath()
        {
            if (currentCameraPath != null)
            {
                Destroy(currentCameraPath);
            }
        }

        /// <summary>
        /// Deactive the galaxy object in the droid bay state.
        /// </summary>
        public void DisableGalaxyObject()
        {
            if(galaxy != null)
                galaxy.gameObject.SetActive(false);
        }

        public void ZoomToPlanet()
        {
            // Fixed world position used to zoom the camera onto the planet.
            mainCamera.transform.position = new Vector3(8.8717f, 66.764f, 100.39f);
        }

        public void ActivateCurrentPlanet()
        {
            AudioEventsBroadcaster.SendAudioEvent(ambienceAudioEvent, MasterSoundManager.EventOption.PLAY);
            // The selected planet is placed under planetDummy at local position zero and scale
            // one. All the others are hidden and returned to their own memory's transform.
            for (int i = 0; i < memoryPlanets.Length; i++)
            {
                if (memoryPlanets[i] == CurrentMemoryData.memoryPlanet)
                {
                    // this will activate the stars in the next memory planet 
                    memoryPlanets[i].SetActive(true);
                    memoryPlanets[i].transform.SetParent(planetDummy);
                    memoryPlanets[i].transform.localPosition = Vector3.zero;
                    memoryPlanets[i].transform.localScale = Vector3.one;
                }
                else
                {
                    // this will deactivate the stars in the current memory planet 
                    memoryPlanets[i].SetActive(false);
                    memoryPlanets[i].transform.SetParent(memories[i].transform);
                }
            }
        }
        #region Hologram

        /// <summary>
        /// Appear the hologram on the Droid State
        /// </summary>
        public void AppearHologram()
        {
            AudioEventsBroadcaster.SendAudioEvent(changePlanetAudioEvent, MasterSoundManager.EventOption.PLAY);
            //Activate the hologram
            SetActiveHolo(true);

            if (planet != null)
            {
                planet.SetBool("Quick", false);
                planet.SetBool("In", true);
            }

            if(galaxy != null)
                galaxy.SetTrigger("Start");

            _light.SetBool("In", true);
            _light.SetBool("Quick", false);
        }

        /// <summary>
        /// Hide the hologram on the Droid State
        /// </summary>
        public void HideHologram()
        {
            planet.SetBool("Quick", false);
            planet.SetBool("In", false);

            if(galaxy != null)
                galaxy.SetTrigger("Exit");

            _light.SetBool("In", false);
            _light.SetBool("Quick", false);
        }

        /// <summary>
        /// Quick appear the hologram on the Droid State
        /// </summary>
        public void QuickAppearHologram()
        {
            AudioEventsBroadcaster.SendAudioEvent(changePlanetAudioEvent, MasterSoundManager.EventOption.PLAY);
            //Activate the hologram
            planet.SetBool("Quick", true);
            planet.SetBool("In", true);

            _light.SetBool("In", true);
            _light.SetBool("Quick", true);
        }

        /// <summary>
        /// Quick hide the hologram on the Droid State
        /// </summary>
        public void QuickHideHologram()
        {
            // Stops the download tracking for the memory being left before the hologram changes.
            // Otherwise the old chapter's events would keep filling a bar that is now hidden.
            BundlesController.OnAssetBundleDownloaded -= BundlesController_OnAssetBundleDownloaded;
            if (progressBarCoroutine != null)
                StopCoroutine(progressBarCoroutine);
            (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).progressBarGo.SetActive(false);

            if (planetDistorsion != null)
                planetDistorsion.enabled = false;

            planet.SetBool("Quick", true);
            planet.SetBool("In", false);

            _light.SetBool("In", false);
            _light.SetBool("Quick", true);
        }

        private void DroidGoToTable()
        {
            AudioEventsBroadcaster.SendAudioEvent(DroidBayFSM.Instance.ambienceAudioEvent, MasterSoundManager.EventOption.STOP);
            for (int i = 0; i < memories.Count; i++)
            {
                if (memories[i].droidMemoryData.memoryDroid == memories[currentMemoryIndex].droidMemoryData.memoryDroid)
                    memories[i].droidMemoryData.memoryDroid.GoForward();
                else
                    memories[i].droidMemoryData.memoryDroid.GoBack();
            }
        }
        private void DroidsAwayTable()
        {
            for (int i = 0; i < memories.Count; i++)
            {
                memories[i].droidMemoryData.memoryDroid.GoBack();
            }
        }
        #endregion
        #region Load planet
        /// <summary>
        /// Check if we are in the droid bay, change the state to loading and load the planet associated to this state.
        /// </summary>
        /// <param name="planet">Planet to load</param>
        /// <param name="avoidState">When true, only starts loading if currently in the droid bay (pass false to allow starting loading from game)</param>
        public void StartLoadingPlanet(string planet, bool avoidState = true, bool reloadSoundAssets = true)
        {
            // With avoidState true, loading starts only from the droid bay state. LoadNextChapter
            // passes false so that it can load while inside a map.
            if (fsm.GetCurrentState() != (FSM.FSMState)droidBayState && avoidState)
                return;

            DroidGoToTable();
            //Load the current camera path
            bool hasPath = LoadCameraPath(planet);

            if (hasPath)
            {//we have found a camera path and instantiated it

                //check if planet should open at specific node or not
                if (islockNode)
                { //is locked to node position

                    //set end of travel camera to locked point

                    endCamera.transform.position = targetPosition;
                    endCamera.transform.rotation = targetRotation;

                    GetCurrentPathInfo().distance = targetDistance;
                    islockNode = false;
                }
                else
                { //no locked to node position
                    Quaternion targetQ;
                    endCamera.transform.position = GetCurrentPathInfo().GetFirstPointPositionOnPath(out targetQ);

                    // An identity rotation is treated as "no rotation given", so the end camera
                    // keeps its current rotation.
                    if (targetQ != Quaternion.identity)
                    {
                        endCamera.transform.rotation = targetQ;
                    }
                }
            }

            // Tell the background loader (in the loading window) to maintain the background if possible
            DordaTo.Instance.UpdateLoadingImageBackgroud(false);

            // Update the atlas of the current planet
            DordaTo.Instance.UpdateAtlas();

            // The FSM moves to the loading state inside the coroutine. OnStartLoadingPlanet fires
            // after the coroutine has started.
            StartCoroutine(LoadPlanetAsync(planet, reloadSoundAssets));

            if (OnStartLoadingPlanet != null)
                OnStartLoadingPlanet(planet);
        }

        public void LockEndNodePosition(string chapter, int node)
        {//lock the target of our camera travel, this allows us to move the camera to node x in the planet progression
            islockNode = true;
            // The node number starts at 1, but the progression lookup starts at 0, hence node - 1.
            // This also fills in targetDistance and targetRotation.
            targetPosition = DordaTo.Instance.configuration.progression.GetNodePosition(chapter, node - 1, out targetDistance, out targetRotation);
        }

        #endregion

        #region UNLOAD
        public void UnloadCurrentPlanet()
        {
            // Unloads only from the planet state. Calls made in any other state do nothing,
            // including the droid and path cleanup.
            if (fsm.GetCurrentState() != (FSM.FSMState)planetState)
                return;

            string currentMap = DordaTo.Instance.memoryCard.user.GetCurrentMap();
            if (!string.IsNullOrEmpty(currentMap))
            {
                ChangeStateToUnloading();
                bool hasBeenUnloaded = SceneManager.UnloadScene(currentMap);

                // Jakku is loaded as a plain scene and not from the "maps/" bundle, so no bundle
                // is released for it. The comparison ignores case.
                if (currentMap.ToLower() != "Jakku".ToLower())
                    AssetBundleDownloadManager.UnloadAssetBundle("maps/" + currentMap.ToLower());

            }

            DroidsAwayTable();

            UnloadCurrentCameraPath();

            if (OnUnloadedPlanet != null)
                OnUnloadedPlanet(currentMap);
        }
        #endregion
        /// <summary>
        /// Load the auto loaded map with a little wait.
        /// </summary>
        public IEnumerator AutoLoadLastPlanet()
        {
            // The map is read before waiting a frame, so the planet loaded is the one saved at the
            // moment of the call.
            string mapToLoad = DordaTo.Instance.memoryCard.user.GetCurrentMap();

            yield return new WaitForEndOfFrame();

            if (!string.IsNullOrEmpty(mapToLoad))
            {
                // Sounds are not reloaded here.
                StartLoadingPlanet(mapToLoad, true, false);
            }
        }

        public void SetAsFinishedLoading()
        {
            finishedLoading = true;
        }

        public void SetAsFinishedTransition()
        {
            finishedTransition = true;
        }

        public void ResetLoadingFlags()
        {
            finishedLoading = false;
            finishedTransition = false;
        }

        /// <summary>
        /// The planet state needs two signals: the scene has finished loading, and the camera
        /// transition has finished. Whichever arrives second triggers the change, and the flags are
        /// then reset for the next load.
        /// </summary>
        private bool CheckEndOfLoading()
        {
            return finishedLoading && finishedTransition;
        }

        public void TryToChangeToStatePlanet()
        {
            if (CheckEndOfLoading())
            {
                ResetLoadingFlags();
                ChangeStateToPlanet();
            }
        }
        #endregion

        public void LoadNextChapter(string chapter)
        {
            //first make sure this chapter exists in progression of mem card
            if (!DordaTo.Instance.memoryCard.progression.ExistProgression(chapter, "coreMemories"))
                DordaTo.Instance.memoryCard.progression.AddProgression(chapter, "coreMemories");

            for (int i = 0; i < memories.Count; i++)
            {
                if (memories[i].droidMemoryData.memoryName == chapter)
                {
                    CurrentMemoryIndex = i;
                    break;
                }
            }

            // Load if needed the assets of the next planet and return IEnumerator with the progress of the loading assets.
            if (DordaTo.Instance.configuration.assetBundles.NeedDownloadPlanetAssets(
                        chapter,
                        DordaTo.Instance.configuration.assetBundles.GetBundlesNeeded(chapter)))
            {
                // Unload current Planet
                UnloadCurrentPlanet();

                // Load the new planet
                DordaTo.Instance.memoryCard.user.SetCurrentMap(chapter);
                return;
            }

            //We asume the required level is already loaded (if user enter in the planet it does not need to Unload the planet)
            // Stop loading assetbundles
            RenneZoUtils.Instance.QuitParentOf(DroidBayFSM.Instance.MainCamera.transform);
            DroidBayFSM.Instance.MainCamera.transform.SetParent(DroidBayFSM.Instance.worldTransform);

            // Unload the map if wasn't Jakku
            bool hasBeenUnloaded = SceneManager.UnloadScene(DordaTo.Instance.memoryCard.user.GetCurrentMap());

            if (DordaTo.Instance.memoryCard.user.GetCurrentMap().ToLower() != "Jakku".ToLower())
                AssetBundleDownloadManager.UnloadAssetBundle("maps/" + DordaTo.Instance.memoryCard.user.GetCurrentMap().ToLower());

            // We save the planet that we have choosen
            DordaTo.Instance.memoryCard.user.SetCurrentMap(chapter);

            // comming from within map to new map
            BlackBoard.Instance.Reset();
            BlackBoard.Instance.cameFromMap = true;

            StopCoroutine("LoadPortraitAtlas");
            StartCoroutine("LoadPortraitAtlas");

            //activate the loading
            StartLoadingPlanet(chapter, false);
        }

        protected IEnumerator LoadPlanetAsync(string planet, bool reloadSoundAssets = true)
        {
            ChangeStateToLoading();

            // Wait to load the AssetBundleManifest
            while (!GalsaTec.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor)
                yield return new WaitForSeconds(0.1f);

            // Load the scene
            if (planet.ToLower() != "Jakku".ToLower())
                yield return StartCoroutine(GalsaTec.Instance.LoadLevelAsync("maps/" + planet.ToLower(), planet, true));
            else
            {
                AsyncOperation asyncLoadLevel = SceneManager.LoadSceneAsync(planet, LoadSceneMode.Additive);
                yield return asyncLoadLevel;
            }        

            // Tell to other FSM that the character of current map is choosed
            BlackBoard.Instance.droidSelectedName = CurrentMemoryData.droidName;
            BlackBoard.Instance.droidPowerUpName  = CurrentMemoryData.droidPowerUp;

            // Play the music of the planet
            if (reloadSoundAssets)
                PlayPlanetMusic();

            SetAsFinishedLoading();
            TryToChangeToStatePlanet();

            // Tell the MapSelectWidget to update the widget
            RaiseOnEndLoadingPlanet(planet);
        }

        public void PlayPlanetMusic()
        {
            // The music switches only after the map sound assets have finished reloading.
            StartCoroutine(ReloadSoundAssets(SoundLocationType.MAP, () =>
            {
                AudioEventsBroadcaster.SendMusicEvent(Instance.CurrentMemoryData.musicAudioEvent, MasterSoundManager.EventOption.SWITCH);
            }));
        }

        public void ForceReloadSoundAssets(SoundLocationType location, Action OnReloaded = null)
        {
            StartCoroutine(ReloadSoundAssets(location, OnReloaded));
        }

        protected IEnumerator ReloadSoundAssets(SoundLocationType location, Action OnReloaded = null)
        {
            // Locked memories load no sounds and never invoke OnReloaded.
            if (CurrentMemoryData.Locked)
                yield break;

            if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                Debug.Log("DROIDBAYFSM - LoadPlanetAsync - reloadSoundAssets...");

            string[] soundNeeded = location.Equals(SoundLocationType.MAP) ? CurrentMemoryData.soundsNeededInMap : CurrentMemoryData.soundsNeededInGame;
            // With an empty or null list, nothing is unloaded or loaded, and OnReloaded is still
            // called.
            if (soundNeeded != null && soundNeeded.Length > 0)
            {
                List<string> needUnloadSounds = new List<string>();
                List<string> needLoadSounds = new List<string>();

                // Loaded sounds that the new set does not need are unloaded. Sounds that are
                // needed and not on the unload list are then loaded.
                string[] currentSounds = MasterSoundManager.Instance.GetLoadedAssetsNames();

                // Compare with the new assets that we needs for the new planet
                foreach (var sound in currentSounds)
                    if (!soundNeeded.Contains(sound))
                        needUnloadSounds.Add(sound);

                // Generate the sounds to load
                foreach (var sound in soundNeeded)
                    if (!needUnloadSounds.Contains(sound))
                        needLoadSounds.Add(sound);

                if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                    Debug.Log("DROIDBAYFSM - LoadPlanetAsync - reloadSoundAssets - unloading sound assets: " + needUnloadSounds.Count);

                foreach (var cue in needUnloadSounds)
                    MasterSoundManager.Instance.UnloadAsset(cue);

                if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                    Debug.Log("DROIDBAYFSM - LoadPlanetAsync - reloadSoundAssets - loading sound assets: " + needLoadSounds.Count);

                // Each load callback decrements this counter, and the coroutine waits until it
                // reaches zero. If a callback never fires, the wait never ends.
                int pending = needLoadSounds.Count;
                foreach (var cue in needLoadSounds)
                    MasterSoundManager.Instance.LoadAsset(cue, () =>
                    {
                        pending--;
                        if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                            Debug.Log("DROIDBAYFSM - LoadPlanetAsync - reloadSoundAssets - pending: " + pending);
                    });

                // Wait until all are loaded                
                while (pending > 0)
                    yield return null;

                if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                    Debug.Log("DROIDBAYFSM - LoadPlanetAsync - reloadSoundAssets - all: " + pending);
                
                while (pending > 0)
                {
                    if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                        Debug.Log("DROIDBAYFSM - LoadPlanetAsync - reloadSoundAssets - finished: " + pending);

                    yield return null;
                }

                if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("SoundFabric"))
                    Debug.Log("DROIDBAYFSM - LoadPlanetAsync - reloadSoundAssets - ALL LOADED!!!");
            }

            // Tell the loaded        
            if (OnReloaded != null)
                OnReloaded();
        }
        
        private void RaiseOnEndLoadingPlanet(string PlanetState)
        {
            AudioEventsBroadcaster.SendAudioEvent(loadedPlanetAudioEvent, MasterSoundManager.EventOption.PLAY);

            if (OnEndLoadingPlanet != null)
                OnEndLoadingPlanet(PlanetState);
        }

        private void CheckBundles()
        {
            string chapter = memories[CurrentMemoryIndex].droidMemoryData.memoryName;

            BundlesPerPlanet bundles = DordaTo.Instance.configuration.assetBundles.GetBundlesPerChapter(chapter);
            if (bundles == null)

                return;

            // Downloads start only once the unlocking chapter's farthest finished level reaches
            // levelNumberToUnlock - 1. For example, with levelNumberToUnlock = 5, finishing level
            // 4 is enough.
            if (DordaTo.Instance.memoryCard.progression.FarthestLevelFinished(bundles.chapterToUnlock, "coreMemories") < (bundles.levelNumberToUnlock - 1))
                return;

            // The counter restarts for each chapter. Bundles already flagged in PlayerPrefs are
            // then counted as loaded, so the bar starts partway filled instead of at zero.
            currentBundlesLoaded = 0;
            if (DordaTo.Instance.configuration.assetBundles.NeedDownloadPlanetAssets(chapter, bundles.bundlesNeeded))
            {
                // This subscribes before LoadBundles is called, so a download that finishes right
                // away is still counted.
                BundlesController.OnAssetBundleDownloaded += BundlesController_OnAssetBundleDownloaded;
                (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).progressBarGo.SetActive(true);
                for (int i = 0; i < bundles.bundlesNeeded.Length; i++)
                {
                    if (PlayerPrefs.GetInt(bundles.bundlesNeeded[i], 0) != 0)
                        currentBundlesLoaded++;
                }

                DordaTo.Instance.externalDataController.bundlesController.LoadBundles(bundles.bundlesNeeded);
                
                progressBarCoroutine = StartCoroutine(LoadProgressBar(chapter, bundles.bundlesNeeded));
            }
        }

        /// <summary>
        /// Polls every 1.5 seconds instead of every frame. The bar shows bundles counted so far
        /// divided by bundles needed: 2 of 4 gives a fill of 0.5 and the text "50%". Once the count
        /// reaches the total, the download listener is removed and the Go button waits for the
        /// levels-downloaded callback.
        /// </summary>
        private IEnumerator LoadProgressBar(string chapter, string[] bundlesNeeded)
        {
            DroidBayWindow window = WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
            BundlesController bundlesController = DordaTo.Instance.externalDataController.bundlesController;

            // Update the GFX
            window.progressBarImage.fillAmount = currentBundlesLoaded / (float)(bundlesNeeded.Length);

            var wait = new WaitForSeconds(1.5f);
            while (true)
            {
                // The float cast stops integer division, which would leave the bar at 0 until the
                // download finished. The value can exceed 1 if more download events arrive than
                // bundles are listed.
                window.progressBarImage.fillAmount = currentBundlesLoaded / (float)(bundlesNeeded.Length);
                window.progressBarText.text = string.Format("{0}%", (int)(window.progressBarImage.fillAmount * 100f));

                // Using >= rather than == lets the loop end even if the download event fires more
                // often than expected.
                if (currentBundlesLoaded >= bundlesNeeded.Length)
                {
                    // unregister to update not needed
                    BundlesController.OnAssetBundleDownloaded -= BundlesController_OnAssetBundleDownloaded;
                    // This callback can arrive after the player has moved to another memory, so it
                    // reads CurrentMemoryData at that moment and not at the moment the loop
                    // started.
                    DordaTo.Instance.externalDataController.bundlesController.AreLevelsDownloaded(chapter, (areDownloaded) =>
                    {
                        if (areDownloaded)
                        {
                            if (!CurrentMemoryData.Locked)
                            {
                                StopCoroutine("LoadPortraitAtlas");
                                StartCoroutine("LoadPortraitAtlas");
                                (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).goButton.gameObject.SetActive(true);
                            }

                            (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).progressBarGo.SetActive(false);
                        }
                    });
                    yield break;
                }

                yield return wait;
            }
        }

        /// <summary>
        /// Each downloaded bundle adds one, whatever its name. QuickHideHologram removes this
        /// handler when the selection changes, so events for another chapter do not reach a new
        /// bar.
        /// </summary>
        private void BundlesController_OnAssetBundleDownloaded(string obj)
        {
            currentBundlesLoaded++;
        }
    }
}
