/*
 * Base behaviour for a clickable level node on a map. It spawns a renderer prefab as a child,
 * forwards lock, unlock, activation and star changes to that renderer, and scales itself by camera
 * distance. InitComponent must run first: it shrinks the node and subscribes to MapFSM's scanning
 * state. Entering that state starts a 0.3 second delay, after which Update begins its distance
 * scaling. Clicks pass only when the window manager is ready and map input is not locked; they
 * then raise OnButtonClicked and hand over to the subclass's GotoGame.
 */
using ElmeNex.Core.Utils;
using Core.Json.Levels;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.blackBoard;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using ObnoNex.AppManager;
using System.Collections.Generic;

namespace ObnoNex.Maps.Bases.Abstract
{
    public abstract class AbstractLevelButton : MonoBehaviour, IPointerClickHandler
    {
        #region VARIABLES

        #region Settings
        /// <summary>
        /// Below this camera distance the node shows at full scale; over the next threshold units
        /// it shrinks toward minScale.
        /// </summary>
        [Header("Visual Settings")]
        public float fallof = 48;
        public float threshold = 3;
        public bool isVisible = true;
        /// <summary>
        /// The scale used when the node is far away; InitComponent also sets it as the starting
        /// scale.
        /// </summary>
        protected Vector3 minScale = new Vector3(0.001f, 0.001f, 0.001f);
        #endregion
       
        #region References
        [Header ("References")]
        public GameObject levelbuttonRenderer;
        public WindowId windowIdPopup;
        #endregion

        #region Temporal Vars
        /// <summary>
        /// Set by CheckLevelData; subclasses copy it into BlackBoard before opening a level.
        /// </summary>
        [HideInInspector]
        public bool wasAlreadyCompleted;
        protected AbstractLevelButtonRenderer abtractLevelButtonRenderer;
        [SerializeField]
        protected bool isUnlocked;
        [SerializeField]
        protected bool isActive;
        /// <summary>
        /// Captured in InitComponent before the node is shrunk, so Update can restore the full
        /// size.
        /// </summary>
        protected Vector3 originalScale;
        protected int levelDifficulty;
        [HideInInspector]
        public bool isInitialized = false;
        protected float distance;
        protected float step;
        private bool logShowed;
        #endregion

        #endregion

        #region EVENTS
        /// <summary>
        /// Static events, so a handler receives clicks and animated star counts from every button
        /// instance.
        /// </summary>
        public static event Action<int> OnButtonClicked;
        public static event Action<int> OnNewAnimatedStars;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Parsed from the GameObject name, so "7" gives 7 and an empty name gives -1; a name that
        /// is not a number throws FormatException.
        /// </summary>
        public int levelNumber
        {
            get
            {
                return !string.IsNullOrEmpty(this.name) ? int.Parse(this.name) : -1;
            }
        }

        /// <summary>
        /// The setter calls the renderer's Unlock or Lock on every assignment, even when the value
        /// is unchanged; setUnlockedWithoutAnimation changes only the field.
        /// </summary>
        public bool IsUnlocked
        {
            get { return isUnlocked; }
            set
            {
                isUnlocked = value;
                if (isUnlocked)
                {
                    Unlock();
                }
                else
                {
                    Lock();
                }
            }

        }
        /// <summary>
        /// Like IsUnlocked, every assignment calls Activate or Desactivate, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                if (isActive)
                {
                    Activate();
                }
                else
                {
                    Desactivate();
                }
            }
        }
        #endregion

        #region MONOBEHAVIOUR METHODS

        /// <summary>
        /// The renderer is parented at the node's origin at 0.8 scale, and its InitComponent runs
        /// after the scanning subscription. The node stays at minScale until scanning starts and
        /// the delay has passed.
        /// </summary>
        public virtual void InitComponent(WindowId windowIdPopup = WindowId.LevelInfoPopup)
        {
            isVisible = true;
            var rend = Instantiate(levelbuttonRenderer);
            rend.transform.SetParent(transform);
            rend.transform.localPosition = Vector3.zero;
            rend.transform.localScale = new Vector3(.8f, .8f, .8f);

            originalScale = transform.localScale;
            transform.localScale = minScale;
            isInitialized = false;
            abtractLevelButtonRenderer = rend.GetComponent<AbstractLevelButtonRenderer>();
            MapFSM.OnEnterScanningState += MapFSM_OnEnterScanningState;
            abtractLevelButtonRenderer.InitComponent();
            this.windowIdPopup = windowIdPopup;
        }

        protected virtual void OnDestroy()
        {
            MapFSM.OnEnterScanningState -= MapFSM_OnEnterScanningState;
            StopAllCoroutines();
        }

        /// <summary>
        /// Example with fallof 48 and threshold 3: a distance of 49.5 gives step 0.5, which is
        /// halfway between originalScale and minScale. A distance of exactly 51 gives step 1, which
        /// is minScale; anything under 48 gives full scale.
        /// </summary>
        protected virtual void Update()
        {
            if (!isVisible) { return; }
            if (!isInitialized) { return; }
            distance = Vector3.Distance(Singleton<MapFSM>.Instance.cameraMap.transform.position, this.transform.position);
            if (distance > fallof + threshold)
            {
                gameObject.transform.localScale = minScale;
            }
            else if (distance < fallof)
            {
                gameObject.transform.localScale = originalScale;
            }
            else
            {
                step = (distance - fallof) / threshold;
                gameObject.transform.localScale = Vector3.Lerp(originalScale, minScale, step);
            }
        }

        protected abstract void Activate();
        public abstract void CheckTiers(bool isForced = false);
        protected abstract void GotoGame();

        /// <summary>
        /// OnButtonClicked fires before GotoGame, so its handlers run before the subclass writes to
        /// BlackBoard.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (Singleton<WindowManager>.Instance.IsReady && !Singleton<MapFSM>.Instance.isInputLock)
            {                                                                                                             
                if (OnButtonClicked != null)
                {
                    OnButtonClicked(levelNumber);
                }
                

                GotoGame();
                
            }
        }
        #endregion

        /// <summary>
        /// Every entry into the scanning state starts a new delay coroutine.
        /// </summary>
        private void MapFSM_OnEnterScanningState()
        {
            StartCoroutine(DelayInitUpdate());
        }

        #region PUBLIC

        public virtual void OpenButtonLevelInfo() 
        {
            GotoGame();
        }
        #endregion

        #region AUX

        /// <summary>
        /// Nothing here sets the flag back to false except another call to InitComponent.
        /// </summary>
        private IEnumerator DelayInitUpdate()
        {
            yield return new WaitForSeconds(0.3f);
            isInitialized = true;
        }

        /// <summary>
        /// Sets only the flag, so the renderer's Unlock is not called.
        /// </summary>
        public void setUnlockedWithoutAnimation()
        {
            isUnlocked = true;
        }

        /// <summary>
        /// Looks up the saved entry by chapter (the grandparent's name), the "coreMemories"
        /// progression and a zero-based index. For the level just won, completion comes from
        /// BlackBoard; otherwise it is true only when the saved stars equal 2. A level just won
        /// that was not completed before, without isForced, shows one star fewer: saved stars of 2
        /// show tier 1.
        /// </summary>
        protected void CheckLevelData(bool isForced = false)
        {

            var level = Singleton<DordaTo>.Instance.memoryCard.progression.GetLevelInfo(transform.parent.parent.name, "coreMemories", levelNumber - 1);
            if (level == null)
            {
                return;
            }
            if (Singleton<BlackBoard>.Instance.isWin && Singleton<BlackBoard>.Instance.wasAlreadyCompleted && Singleton<BlackBoard>.Instance.LevelNumber == levelNumber)
            {
                wasAlreadyCompleted = true;
            }
            else if(Singleton<BlackBoard>.Instance.isWin && !Singleton<BlackBoard>.Instance.wasAlreadyCompleted && Singleton<BlackBoard>.Instance.LevelNumber == levelNumber)
            {
                wasAlreadyCompleted = false;
            }
            else
            {
                wasAlreadyCompleted = (level.stars == 2) ? true : false;
            }

            // Saved stars of 0 give 0, and both 1 and 2 give 1; subclasses cast this value to
            // BlackBoard.DifficultEnum.
            levelDifficulty = Mathf.Clamp(level.stars, 0, 1);

            if (Singleton<BlackBoard>.Instance.isWin && Singleton<BlackBoard>.Instance.LevelNumber == levelNumber && !isForced && !wasAlreadyCompleted)
            {
                SetNumberOfStars(level.stars - 1, false);
            }
            else
            {
                SetNumberOfStars(level.stars, false);
            }
        }

        #endregion

        #region API METHODS


        protected virtual void Desactivate()
        {
            abtractLevelButtonRenderer.Desactivate();
        }

        protected virtual void Unlock()
        {
            abtractLevelButtonRenderer.Unlock();            
        }

        protected virtual void Lock()
        {
            abtractLevelButtonRenderer.Lock();
        }

        /// <summary>
        /// The animated path also raises OnNewAnimatedStars with the same tier number.
        /// </summary>
        public void SetNumberOfStars(int number, bool animated)
        {
            if (animated)
            {
                abtractLevelButtonRenderer.SetAnimateTier(number);
                if(OnNewAnimatedStars != null)
                {
                    OnNewAnimatedStars(number);
                }
            }
            else
            {
                abtractLevelButtonRenderer.SetTier(number);
            }
        }

        public virtual void Enable()
        {
            abtractLevelButtonRenderer.Enable();
        }
        public virtual void Disable()
        {
            abtractLevelButtonRenderer.Disable();
        }
        #endregion
    }
}
