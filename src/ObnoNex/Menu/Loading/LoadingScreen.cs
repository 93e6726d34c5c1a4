/*
 * Persistent loading screen that swaps scenes behind a masked transition. LoadScene only records
 * the target scene and transition. EndedIntroTransition then closes open popups, waiting for the
 * WindowManager state event, before KeepDoing loads an empty scene and starts the real load with
 * activation held back. Update lets the scene activate once it is nearly loaded and the minimum
 * time has passed; when the scene, and for the game scene its layout, is ready, it waits
 * postLoadDelay and triggers the outro animation. EndedTransition then tears the screen down and
 * destroys it, and isLoading blocks new requests for the whole run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.Missions;
using ObnoNex.Missions.Data;
using ObnoNex.UI.Windows;
using ElmeNex;
using ObnoNex.Missions.Data;
using AssetBundles;

namespace ObnoNex.Menu.Loading
{
    /// <summary>
    /// Handles the loading of the scenes
    /// </summary>
    public class LoadingScreen : MonoBehaviour
    {
        #region Instance
        /// <summary>
        /// Cached by the Instance getter; set back to null on quit.
        /// </summary>
        private static LoadingScreen _instance;
        /// <summary>
        /// Once true, Instance returns null so nothing is rebuilt while the application shuts down.
        /// </summary>
        private static bool disallowToCreate = false;

        /// <summary>
        /// The instance that stores the information.
        /// </summary>
        public static LoadingScreen Instance
        {
            get
            {
                if (disallowToCreate == true)
                {
                    Debug.LogWarning(string.Format("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(LoadingScreen)));
                    return null;
                }

                if (_instance == null)
                {
                    // FindObjectOfType picks up a screen already present in a scene before any is
                    // created.
                    _instance = (LoadingScreen)FindObjectOfType(typeof(LoadingScreen));

                    // More than one LoadingScreen found is treated as an error and throws.
                    if (FindObjectsOfType(typeof(LoadingScreen)).Length > 1)
                    {
                        throw new System.InvalidOperationException(string.Format("[Singleton] Something went really wrong - there should never be more than 1 singleton! Reopenning the scene might fix it."));
                    }

                    if (_instance == null)
                    {
                        GameObject temp = null;

                        // Falls back to a prefab in Resources at Singleton/LoadingScreen, placed
                        // at (1000,1000,0), and only if that is missing to an empty object with
                        // the component added.
                        GameObject singletonPrefab = Resources.Load(string.Format("Singleton/{0}", typeof(LoadingScreen).Name)) as GameObject;
                        if (singletonPrefab != null)
                        {
                            temp = Instantiate(singletonPrefab, new Vector3(1000, 1000, 0), Quaternion.identity);
                        }
                        else
                        {
                            temp = new GameObject();

                            temp.AddComponent<LoadingScreen>();
                            Debug.Log(string.Format("[PersistentSingleton] An instance of {0} is needed in the scene, so '{1}' was created with DontDestroyOnLoad.", typeof(LoadingScreen), temp));
                        }

                        temp.name = typeof(LoadingScreen).Name;
                        _instance = temp.GetComponent<LoadingScreen>();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Unlike Instance, this never finds or creates a screen.
        /// </summary>
        public static bool isInstanced()
        {
            return _instance != null;
        }
        #endregion

        /// <summary>
        /// Minimum seconds, in unscaled time, from starting the scene load before activation is
        /// allowed.
        /// </summary>
        public float minLoadingTime = 2.0f;

        /// <summary>
        /// Seconds waited with WaitForSeconds, so in scaled time, between the scene being ready and
        /// the outro trigger.
        /// </summary>
        public float postLoadDelay = 2f;

		public Transform BB8Transform;

		public RectTransform tipTransform;

		/// <summary>
		/// Indexed by currentLoadTransition, so it needs at least one entry, and one at index
		/// testLoad when that is set.
		/// </summary>
		public LoadTransition[] loadTransitionsOut;

		public AlphaMask alphaMask;

		/// <summary>
		/// Any value other than -1 forces that transition index.
		/// </summary>
		public int testLoad = -1;

		public Animator transitionAnimator;

		public Camera renderLoadingCamera;

		public GameObject loadingScreenCanvas;

		public Image LoadingImage;

		protected AsyncOperation async = null;

        /// <summary>
        /// True from the start of the scene load until EndedTransition.
        /// </summary>
        protected bool isLoading = false;

	    protected string nextScene;

	    protected int currentLoadTransition = -1;

	    protected float startLoadingTime = 0f;

	    public bool debugLog = false;

        protected ScreenOrientation nextOrientation;

        /// <summary>
        /// Set when the outro wait starts so Update cannot start it twice.
        /// </summary>
        private bool endTransition = false;
        /// <summary>
        /// Set while popups are being closed; the WindowManager state handler continues loading
        /// only when it is set.
        /// </summary>
        private bool clearAllPopups = false;

        /// <summary>
        /// Stops everything we have going on.
        /// </summary>
        void OnDestroy()
        {
            // Stops coroutines run on this component, including a pending outro wait.
            StopAllCoroutines();
        }

        /// <summary>
        /// When the game gets closed
        /// </summary>
        void OnApplicationQuit()
        {
            _instance = null;
            disallowToCreate = true;
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        void Awake()
        {
            // Resets the time scale so the scaled WaitForSeconds delay can complete even if the
            // game was paused at zero.
            Time.timeScale = 1.0f;
            // The screen must survive the scene changes it performs.
            DontDestroyOnLoad(gameObject);

            LoadImage();
            LoadBB8();

            // The canvas and its camera stay hidden until Start shows them.
            renderLoadingCamera.enabled = false;
            loadingScreenCanvas.SetActive(false);

            ShowTip();            

            // OnStart fires from Awake, before any LoadScene request.
            if (OnStart != null)
            {
                OnStart();
            }
        }

        private void OnEnable()
        {
            // Handlers are only attached if a WindowManager already exists; disabling this
            // component in Update also detaches them.
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                WindowManager.Instance.OnStateChanged += WindowManagerOnStateChanged;
            }
        }

        private void OnDisable()
        {
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                WindowManager.Instance.OnStateChanged -= WindowManagerOnStateChanged;
            }
        }

        /// <summary>
        /// Loads the image.
        /// </summary>
        private void LoadImage()
        {
            // Uses the cached loading sprite when there is one; otherwise it asks DordaTo to
            // refresh it and shows the Resources sprite Generic_Loading.
            if (DordaTo.Instance.loadingSprite != null)
            {
                LoadingImage.sprite = DordaTo.Instance.loadingSprite;
            }
            else
            {
                DordaTo.Instance.UpdateLoadingImageBackgroud();
                LoadingImage.sprite = Resources.Load<Sprite>("Generic_Loading");
            }
        }

        private void ShowTip()
        {
            GameObject tip = DordaTo.Instance.tipsController.GetValidTip();
            if (tip != null)
            {
                // The prefab's anchored position, size and scale are copied onto the instance
                // placed under tipTransform.
                var intance = GameObject.Instantiate(tip, tipTransform);

                (intance.transform as RectTransform).anchoredPosition3D = (tip.transform as RectTransform).anchoredPosition3D;
                (intance.transform as RectTransform).sizeDelta = (tip.transform as RectTransform).sizeDelta;
                intance.transform.localScale = tip.transform.localScale;
            }
            else
            {
                // With no tip, the container is removed; LoadScene checks tipTransform for null
                // before touching it.
                Destroy(tipTransform.gameObject);
            }
        }

		private void LoadBB8()
		{
			// Instantiates the bb8-loading prefab from Resources under BB8Transform and resets its
			// local position, rotation and scale so it sits exactly on that anchor.
			var bb8Prefab = Resources.Load("bb8-loading") as GameObject;
			GameObject bb8 = Instantiate(bb8Prefab);
			bb8.transform.SetParent(BB8Transform);
			bb8.transform.localPosition = Vector3.zero;
			bb8.transform.localScale = Vector3.one;
			bb8.transform.localRotation = Quaternion.identity;
		}

        /// <summary>
        /// Loads the scene.
        /// </summary>
        /// <param name="_nextScene">The next scene.</param>
        /// <param name="_nextOrientation">The next orientation.</param>
        /// <param name="loadTransition">The load transition.</param>
        public bool LoadScene(string _nextScene, ScreenOrientation _nextOrientation = ScreenOrientation.Portrait, int loadTransition = -1, bool _showTip = true)
        {
            // Si vamos a entrar en el juego, cargar las ambientaciones cuanto antes!
            if (_nextScene == "3_Game" && !Singleton<BlackBoard>.Instance.isRestart)
            {
                // This runs before the busy check, so sound assets are reloaded for the game scene
                // even if the request is then refused; a restart skips it.
                DroidBayFSM.Instance.ForceReloadSoundAssets(SoundLocationType.GAME);
            }

            // Tip visibility is also applied before the busy check.
            if (tipTransform != null)
            {
                tipTransform.gameObject.SetActive(_showTip);
            }

            if (isLoading)
            {
                return false;
            }
            else if(debugLog)
            {
                Debug.Log("NO ESTOY CARGANDO, VAMOS A CARGAR ALGO");
            }

            // Nothing is loaded here; the request waits for EndedIntroTransition, and the return
            // value only says whether it was accepted.
            nextScene = _nextScene;
            nextOrientation = _nextOrientation;

            // Transition 0 is the default unless testLoad overrides it.
            currentLoadTransition = 0;

            if (testLoad != -1)
            {
                currentLoadTransition = testLoad;
            }

            return true;
        } // end function

        void Start()
        {
            if (debugLog)
            {
                Debug.Log("HE COMENZADO A CARGAR, NO ME DES CALOR A PARTIR DE AHORA");
            }

            // Shows the loading canvas and camera on the first frame after Awake.
            loadingScreenCanvas.SetActive(true);
            renderLoadingCamera.enabled = true;
        }

        IEnumerator StartLoading()
        {
            if (debugLog)
            {
                Debug.Log("START LOADING " + currentLoadTransition);
            }

            // Load first empty scene
            var asyncEmpty = SceneManager.LoadSceneAsync("9_Empty");
            // Passing through an empty scene first lets the old scene unload and
            // Resources.UnloadUnusedAssets free its assets before the next one loads.
            yield return new WaitUntil(() => asyncEmpty.isDone);

            Resources.UnloadUnusedAssets();

            async = SceneManager.LoadSceneAsync(nextScene);
            // While activation is held, the reported progress stops at 0.9 until Update allows it.
            async.allowSceneActivation = false;
            isLoading = true;

            // The minimum-time check uses unscaled time, so it is unaffected by timeScale.
            startLoadingTime = Time.unscaledTime;
        }

        /// <summary>
        /// Checks the droid bay.
        /// </summary>
        /// <returns>The droid bay.</returns>
        IEnumerator CheckDroidBay()
        {
            float count = 0;
            // Waits for the flag for at most 10 seconds of accumulated frame time, then continues
            // anyway.
            while (!DordaTo.Instance.sceneManager.IsDroidBayLoaded && count < 10)
            {
                count += Time.deltaTime;
                yield return null;
            }

            StartCoroutine(WaitForTransitionBack(postLoadDelay));
        }

        void Update()
        {
            if (!isLoading)
            {
                return;
            }

            // Example: with minLoadingTime 2 and a load started at 10 s, activation can't happen
            // before 12 s, even if the scene reached 0.9 earlier.
            if (async.progress >= 0.9f && Time.unscaledTime >= startLoadingTime + minLoadingTime)
            {
                async.allowSceneActivation = true;

                // Activation completes on a later frame, when async.isDone turns true; until then
                // this check repeats each frame.
                if(!endTransition && IsReadyForTransition())
                {
                    StartCoroutine(WaitForTransitionBack(postLoadDelay));
                    if (OnStartVanishing != null)
                    {
                        OnStartVanishing();
                    }

                    // Disabling stops Update but not the coroutine just started, which keeps
                    // running on a disabled MonoBehaviour.
                    this.enabled = false;
                }
            }
        }

        IEnumerator WaitForTransitionBack(float waitTime)
        {
            endTransition = true;

            yield return new WaitForSeconds(waitTime);

            AnimateTransitionBack();
        }

        /// <summary>
        /// Animates the transition back.
        /// </summary>
        void AnimateTransitionBack()
        {
            // The chosen transition's mask goes onto AlphaMask's material, then its animator
            // trigger starts the outro.
            alphaMask.Material.SetTexture("_Mask", loadTransitionsOut[currentLoadTransition].alphaMask);

            transitionAnimator.SetTrigger(loadTransitionsOut[currentLoadTransition].trigger);
        }

        /// <summary>
        /// Animations the finished back.
        /// </summary>
        void EndedIntroTransition()
        {
            // Open popups must close before the scene is left; loading then resumes from the state
            // handler once they are gone.
            if (WindowManager.Instance.CurrentPopup != null)
            {
                CloseAllPopups();
            }
            else
            {
                KeepDoing();
            }
        }

        private void CloseAllPopups()
        {
            clearAllPopups = true;

            // Closes from the top of the stack down, each close queued until the WindowManager is
            // ready.
            for (int i = WindowManager.Instance.PopupStack.Count - 1; i >= 0; i--)
            {
                var popup = WindowManager.Instance.PopupStack[i];
                WindowManager.Instance.ClosePopup(popup.WindowId, NavigationActionPriority.ExecuteWhenReady);
            }
        }

        private void KeepDoing()
        {
            // The empty window is shown before the scene load starts.
            WindowManager.Instance.NavigateTo(WindowId.Empty, null, NavigationActionPriority.ExecuteWhenReady);
            StartCoroutine(StartLoading());
        }

        private void WindowManagerOnStateChanged(bool ready)
        {
            // Fires on each WindowManager state change but continues only once: when a close-all
            // is pending, the manager is ready and no popup is left.
            if (clearAllPopups && ready && WindowManager.Instance.CurrentPopup == null)
            {
                clearAllPopups = false;
                KeepDoing();
            }
        }

        /// <summary>
        /// When the animation ended
        /// </summary>
        void EndedTransition()
        {
            // Clearing isLoading lets LoadScene accept requests again, though this object is
            // destroyed at the end of the method.
            isLoading = false;
            renderLoadingCamera.enabled = false;

            Singleton<MasterSoundManager>.Instance.CleanUnusedLists();

            if (OnEndedLoadingScreen != null)
            {
                OnEndedLoadingScreen();
            }

			AssetBundleDownloadManager.UnloadAssetBundle("characters/bb8");

			// Once destroyed, a later Instance call builds a new screen.
			Destroy(this.gameObject);
        }
        
        /// <summary>
        /// Determines whether this instance is ready for transition.
        /// </summary>
        /// <returns><c>true</c> if this instance is ready for transition; otherwise, <c>false</c>.</returns>
        bool IsReadyForTransition()
        {
            // Ready only once activation has finished; for 3_Game the game layout must also report
            // that it has loaded.
            if (async.isDone)
            {
                if (nextScene == "3_Game")
                {
                    return Singleton<SWGame>.Instance.layoutLoaded;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Occurs when on ended loading screen.
        /// </summary>
        public static event System.Action OnEndedLoadingScreen;

        /// <summary>
        /// Occurs when on start.
        /// </summary>
        public static event System.Action OnStart;

		/// <summary>
		/// Occurs when on start vanishing.
		/// </summary>
		public static event System.Action OnStartVanishing;
    }
}
