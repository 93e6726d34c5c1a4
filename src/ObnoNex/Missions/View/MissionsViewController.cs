/*
 * Keeps the missions button and popup on the droid bay window in step with planet loading, mission
 * updates, level info and store events, and plays the map missions sequence.
 * ExecuteMapMissionsProcess starts one coroutine that runs the collect-tile, activate, completed
 * and pulsating steps in that order, skipping each step whose id is null or empty. Each step waits
 * on a private flag that a one-shot handler sets after removing itself from a static event. Input
 * stays locked for the sequence except while the character dialog is open and after a completed
 * mission is focused.
 */
using ObnoNex.Missions.Data;
using ObnoNex.DroidBay;
using ObnoNex.RewardsSystem;
using ObnoNex.Maps.Bases;
using ObnoNex.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.UI.PopUps;
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.Missions.View
{
    public class MissionsViewController : MonoBehaviour
    {
        #region Events
        /// <summary>
        /// Raised at the start and end of MapMissionsProcessLogic; the finish event is skipped when
        /// a planet load stops the sequence.
        /// </summary>
        public static Action OnStartMapMissionsProcess;
        public static Action OnFinishMapMissionsProcess;
        #endregion

        #region Public Fields
        /// <summary>
        /// Instantiated once per collect-tile step; it must carry a CollectTilesReward component,
        /// or the step ends at once.
        /// </summary>
        public GameObject collectTileMissionsRewardPrefab;
        #endregion

        #region Private Fields
        /// <summary>
        /// Taken from the missions manager in InitComponent; while it is null,
        /// ConfigureMapMissionsView, ShowMissionsPopupLogic and ShowCharacterDialogPopup do
        /// nothing.
        /// </summary>
        private MissionsDataController missionsDataController;

        /// <summary>
        /// Passed to ShowMotivator and matched in DroidBayWindow_OnMotivatorEnded, so motivators
        /// shown under other keys don't end the wait.
        /// </summary>
        private const string MOTIVATOR_KEY = "characterDialog";
        /// <summary>
        /// When false, ConfigureMapMissionsView neither refreshes the data nor shows the button.
        /// </summary>
        private bool missionsButtonEnabled = true;

        /// <summary>
        /// Set by ShowMotivator's early exits or by the matching motivator-ended event;
        /// ShowMotivator polls it each frame.
        /// </summary>
        private bool isMotivatorEnded;
        /// <summary>
        /// Set to the count from OnRewardsBegin, decremented once per finished async reward, and
        /// set to -1 when a planet starts loading.
        /// </summary>
        private int playingRewardsCount;
        /// <summary>
        /// Guards ExecuteMapMissionsProcess. It is reset to false when a sequence finishes or a
        /// planet starts loading, so while it is set later calls return early.
        /// </summary>
        private bool runningMissionProcess;
        /// <summary>
        /// Makes LockInput and UnlockInput idempotent, so repeated calls from the step coroutines
        /// lock and release the event system and map input at most once each.
        /// </summary>
        private bool inputLocked;

        /// <summary>
        /// Wait flags for the sequence steps. Each is cleared before its handler subscribes, and
        /// that handler sets it to true; the owning coroutine yields one frame at a time until it
        /// does.
        /// </summary>
        private bool _finishDoobering;
        private bool _entryAnimationFinished;
        private bool _exitCharacterDialog;
        private bool _missionsPopupConfigured;
        private bool _missionsPopupShowed;
        private bool _focusedOnMission;
        #endregion

        #region Properties
        public bool MissionsButtonEnabled { get { return missionsButtonEnabled; } set { missionsButtonEnabled = value; } }
        public bool RunningMissionProcess
        {
            get { return runningMissionProcess; }
        }
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// These subscriptions last for the object's lifetime and are removed in OnDestroy. The
        /// events are static, so without removal they would keep calling into a destroyed instance.
        /// </summary>
        void Awake()
        {
            // DroidBayFSM Events
            DroidBayFSM.OnStartLoadingPlanet += HandleOnStartLoadingPlanet;
            DroidBayFSM.OnUnloadedPlanet += HandleOnUnloadedPlanet;

            // MissionsManager Events
            MissionsManager.OnUpdatedMapMissions += HandleOnUpdatedMapMissions;

            // RewardsController Events
            RewardController.OnRewardsBegin += HandleOnRewardsBegin;
            RewardBehaviour.FinishAsyncExecution += HandleRewardFinishAsyncExecution;

            // LevelButton Events
            LevelButton.OnOpenedLevelInfo += HandleOnOpenedLevelInfo;
            HeroicLevelButton.OnOpenedLevelInfo += HandleOnOpenedLevelInfo;
            // The memory key request goes to the same handler, so it also hides the missions
            // popup.
            HeroicLevelButton.OnOpenedMemoryKeyRequest += HandleOnOpenedLevelInfo;

            // Payments events
            PaymentsManager.OnInitStoreShowing += HandleOnInitStoreShowing;
        }

        /// <summary>
        /// Also drops the motivator handler, which ShowMotivator adds only while a motivator plays,
        /// and any sequence handlers still attached.
        /// </summary>
        void OnDestroy()
        {
            // DroidBayFSM Events
            DroidBayFSM.OnStartLoadingPlanet -= HandleOnStartLoadingPlanet;
            DroidBayFSM.OnUnloadedPlanet -= HandleOnUnloadedPlanet;

            // MissionsManager Events
            MissionsManager.OnUpdatedMapMissions -= HandleOnUpdatedMapMissions;

            // RewardsController Events
            RewardController.OnRewardsBegin -= HandleOnRewardsBegin;
            RewardBehaviour.FinishAsyncExecution -= HandleRewardFinishAsyncExecution;

            // DroidBayWindow Events
            DroidBayWindow.OnMotivatorEnded -= DroidBayWindow_OnMotivatorEnded;

            // LevelButton Events
            LevelButton.OnOpenedLevelInfo -= HandleOnOpenedLevelInfo;
            HeroicLevelButton.OnOpenedLevelInfo -= HandleOnOpenedLevelInfo;
            HeroicLevelButton.OnOpenedMemoryKeyRequest -= HandleOnOpenedLevelInfo;

            // Payments events
            PaymentsManager.OnInitStoreShowing -= HandleOnInitStoreShowing;

            // Removing a delegate that was never added does nothing in C#, so this runs whether or
            // not a sequence was active.
            DesubscribeMapProccessEvents();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Until this runs, ConfigureMapMissionsView and the popup steps of the sequence have no
        /// data controller and return early.
        /// </summary>
        public void InitComponent()
        {
            missionsDataController = Singleton<ObnoNex.AppManager.DordaTo>.Instance.missionsManager.missionsDataController;
        }

        /// <summary>
        /// Each public show and hide helper goes through GetDroidBayUI and does nothing when the
        /// current window is not a DroidBayWindow.
        /// </summary>
        public void HideMissionsPopup()
        {
            DroidBayWindow droidBayUI = GetDroidBayUI();
            if (droidBayUI == null) return;
            droidBayUI.HideMissionPopup(false);
        }

        public void HideMissionsButton()
        {
            DroidBayWindow droidBayUI = GetDroidBayUI();
            if (droidBayUI == null) return;
            droidBayUI.HideMissionsButton(false);
        }

        /// <summary>
        /// Null lists are passed through unchanged. ShowMissionsPopupLogic passes null for the ids
        /// to show and a list of ids whose entry animation is turned off;
        /// FocusOnMissionInMissionsPopupLogic then runs that animation explicitly.
        /// </summary>
        public void ShowMissionsPopup(List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
        {
            DroidBayWindow droidBayUI = GetDroidBayUI();
            if (droidBayUI == null) return;
            droidBayUI.ShowMissionPopup(true, missionsIdToShow, missionsIdToDisableEntryAnim);
        }
        
        /// <summary>
        /// Starts the sequence only when none is running, and each id may be null or empty to skip
        /// its step. Example: with only newCompletedMissionId set, the collect-tile and activate
        /// steps exit at once and only the completed step plays.
        /// </summary>
        public void ExecuteMapMissionsProcess(string newCollectTileMissionId, string newCollectTileSpriteName, string newActiveMissionId, string newCompletedMissionId, string newPulsatingMissionId)
        {
            if (runningMissionProcess) return;

            runningMissionProcess = true;
            StartCoroutine(MapMissionsProcessLogic(newCollectTileMissionId, newCollectTileSpriteName, newActiveMissionId, newCompletedMissionId, newPulsatingMissionId));
        }

        public void UpdateDroidBayUI()
        {
            DroidBayWindow droidBayWindow = GetDroidBayUI();
            if (droidBayWindow != null)
            {
                droidBayWindow.UpdateUI();
            }
        }

        public void HideMapMissions()
        {
            StopMapMissionsView();
        }

        public void ShowMissionsButton()
        {
            DroidBayWindow droidBayUI = GetDroidBayUI();
            if (droidBayUI == null) return;
            droidBayUI.ShowMissionsButton(true);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs when a planet starts loading, before the running sequence is cancelled.
        /// </summary>
        private void StopDroidBayMissionsView()
        {
            DroidBayWindow droidBayUI = GetDroidBayUI();
            if (droidBayUI == null) return;
            droidBayUI.HideCharacterIconsData(true);
        }

        /// <summary>
        /// The data is refreshed first, and the button decision waits until the controller reports
        /// Ready, because StartMapMissionsView reads the chapter's active missions.
        /// </summary>
        private void ConfigureMapMissionsView()
        {
            if (missionsButtonEnabled && missionsDataController != null)
            {
                missionsDataController.UpdateComponent();
                StartCoroutine(StartMapMissionsAfterDataReady());
            }
        }

        /// <summary>
        /// Polls once per frame; each call to ConfigureMapMissionsView starts its own wait.
        /// </summary>
        private IEnumerator StartMapMissionsAfterDataReady()
        {
            while(!missionsDataController.Ready)
            {
                yield return null;
            }

            StartMapMissionsView();
        }

        /// <summary>
        /// Shows the button only when the user has a current map with active missions; this method
        /// never hides it, which is left to StopMapMissionsView.
        /// </summary>
        private void StartMapMissionsView()
        {
            DroidBayWindow droidBayUI = GetDroidBayUI();
            if (droidBayUI == null) return;

            string chapterName = Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.user.GetCurrentMap();

            if (string.IsNullOrEmpty(chapterName))
            {
                return;
            }

            if (missionsDataController.HasActiveMissionsInChapter(chapterName))
            {
                droidBayUI.ShowMissionsButton(true);
            }
        }

        /// <summary>
        /// Hides whichever is open: the popup when DroidBayWindowLogic reports it showing,
        /// otherwise the button.
        /// </summary>
        private void StopMapMissionsView()
        {
            DroidBayWindow droidBayUI = GetDroidBayUI();
            if (droidBayUI == null) return;

            if (IsShowingMissionsPopup())
            {
                droidBayUI.HideMissionPopup(true);
            }
            else
            {
                droidBayUI.HideMissionsButton(true);
            }
        }

        /// <summary>
        /// False when there is no current window or its logic is not DroidBayWindowLogic, so the
        /// steps then treat the popup as closed and open it.
        /// </summary>
        private bool IsShowingMissionsPopup()
        {
            DroidBayWindowLogic uiLogic = GetDroidBayUILogic();
            if (uiLogic == null) return false;
            return uiLogic.ShowingMissionsPopup;
        }

        private void HandleOnStartLoadingPlanet(string planet)
        {
            StopDroidBayMissionsView();
            // Cancels any running sequence mid-wait, then drops its handlers and releases the input
            // lock. The finish event is not raised, so its mission ids stay unsaved and show again.
            StopAllCoroutines();
            DesubscribeMapProccessEvents();
            UnlockInput();
            playingRewardsCount = -1;
            runningMissionProcess = false;
        }

        private void HandleOnUnloadedPlanet(string planet)
        {
            StopMapMissionsView();
        }

        private void HandleOnUpdatedMapMissions()
        {
            ConfigureMapMissionsView();
            UpdateDroidBayUI();
        }

        private void HandleOnRewardsBegin(int rewardsCount)
        {
            playingRewardsCount = rewardsCount;
        }

        private void HandleRewardFinishAsyncExecution()
        {
            playingRewardsCount--;
        }

        /// <summary>
        /// Opening level info, heroic level info or a memory key request closes the missions popup.
        /// </summary>
        private void HandleOnOpenedLevelInfo(int levelNumber)
        {
            HideMissionsPopup();
        }

        private void HandleOnInitStoreShowing()
        {
            HideMissionsPopup();
        }

        /// <summary>
        /// Ignores motivators with other keys and keeps listening. On the matching key it
        /// unsubscribes before setting the flag, so a later motivator can't set it again.
        /// </summary>
        private void DroidBayWindow_OnMotivatorEnded(string obj)
        {
            if (obj != MOTIVATOR_KEY)
            {
                return;
            }

            DroidBayWindow.OnMotivatorEnded -= DroidBayWindow_OnMotivatorEnded;
            isMotivatorEnded = true;
        }

        #region Map Missions Process
        /// <summary>
        /// Each step is chained with yield return StartCoroutine, so it finishes before the next
        /// begins. The cleanup and finish event run only when every step completes.
        /// </summary>
        IEnumerator MapMissionsProcessLogic(string newCollectTileMissionId, string newCollectTileSpriteName, string newActiveMissionId, string newCompletedMissionId, string newPulsatingMissionId)
        {
            if (OnStartMapMissionsProcess != null)
            {
                OnStartMapMissionsProcess();
            }

            // Locked before the first step; later steps may unlock, and the activate step locks
            // again after the dialog closes.
            LockInput();

            // Play collect tile missions
            yield return StartCoroutine(MapCollectTileMissionProcess(newCollectTileMissionId, newCollectTileSpriteName));

            // Play new active mission
            yield return StartCoroutine(MapActivateMissionProcess(newActiveMissionId, newCompletedMissionId));

            // Play new completed mission
            yield return StartCoroutine(MapCompletedMissionProcess(newCompletedMissionId));

            // Play new pulsating mission
            if (!string.IsNullOrEmpty(newPulsatingMissionId))
            {
                // The pulsating mission reuses the completed-mission step: open the popup if
                // needed, focus the mission, then release input.
                yield return StartCoroutine(MapCompletedMissionProcess(newPulsatingMissionId));

                // ShowMissionAvailable runs only while some popup is current and an active
                // missions popup window is found.
                if (Singleton<WindowManager>.Instance.CurrentPopup != null)
                {
                    MissionsPopupWindowLogic missionsPopupLogic = GetMissionsPopupLogic();
                    if (missionsPopupLogic != null)
                        missionsPopupLogic.ShowMissionAvailable(newPulsatingMissionId);
                }

                // Clears the pulsating id held by the missions manager once it has played.
                Singleton<ObnoNex.AppManager.DordaTo>.Instance.missionsManager.newPulsatingMissionId = String.Empty;
            }

            // Does nothing when the completed or pulsating step has already unlocked input.
            UnlockInput();

            // Drops any step handlers still attached, for example when a step exited before its
            // event fired.
            DesubscribeMapProccessEvents();

            runningMissionProcess = false;

            if (OnFinishMapMissionsProcess != null)
            {
                OnFinishMapMissionsProcess();
            }

            yield return null;
        }

        /// <summary>
        /// Opens the popup if it is closed, focuses the mission, then spawns the reward prefab and
        /// waits for its movement to finish. The reward gets -1 where CollectTileRewardTest passes
        /// a level number.
        /// </summary>
        private IEnumerator MapCollectTileMissionProcess(string missionId, string tileSpriteName)
        {
            if (string.IsNullOrEmpty(missionId))
            {
                yield break;
            }

            // Show Missions Popup
            if (!IsShowingMissionsPopup())
            {
                List<string> missionIdsToDisableEntryAnimations = new List<string>();
                missionIdsToDisableEntryAnimations.Add(missionId);
                if (!string.IsNullOrEmpty(missionId))
                {
                    missionIdsToDisableEntryAnimations.Add(missionId);
                }

                yield return StartCoroutine(ShowMissionsPopupLogic(missionIdsToDisableEntryAnimations));
            }

            yield return StartCoroutine(FocusOnMissionInMissionsPopupLogic(missionId));

            GameObject missionRewardInstance = (GameObject)Instantiate(collectTileMissionsRewardPrefab);
            CollectTilesReward collectTilesReward = missionRewardInstance.GetComponent<CollectTilesReward>();
            // Without the component nothing would raise the finish event, so the flag is set and
            // the wait is skipped.
            if (collectTilesReward == null)
            {
                _finishDoobering = true;
                yield break;
            }

            _finishDoobering = false;
            // Subscribed before Execute so that a movement finishing during the call is still
            // caught.
            CollectTilesReward.OnFinishedMovement += HandleOnFinishedMovement_CollectTilesReward;
            collectTilesReward.Execute(tileSpriteName, missionId, -1);

            while (!_finishDoobering)
            {
                yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// Shows the motivator, opens the character dialog, unlocks input once its entry animation
        /// ends and relocks when it exits, then opens the popup and focuses the mission. If the
        /// dialog can't be opened, the step ends early with input still locked.
        /// </summary>
        private IEnumerator MapActivateMissionProcess(string activeMissionId, string completedMissionId)
        {
            if (string.IsNullOrEmpty(activeMissionId))
            {
                yield break;
            }

            yield return StartCoroutine(ShowMotivator());

            _entryAnimationFinished = false;
            _exitCharacterDialog = false;
            // The flags are reset and the handlers attached before navigating, so the dialog's
            // events can't be missed; after an early exit below they stay attached until
            // DesubscribeMapProccessEvents.
            RenneZoWindowLogic.OnEntryAnimationEnded += HandleOnEntryAnimationEnded_CharacterDialogPopup;
            RenneZoWindowLogic.OnExit += HandleOnExit_CharacterDialogPopup;

            bool validOpen = ShowCharacterDialogPopup(activeMissionId);
            if (!validOpen)
            {
                yield break;
            }

            while (!_entryAnimationFinished)
            {
                yield return null;
            }

            // Input is released while the dialog is on screen, letting the player close it; the
            // exit handler then ends the next wait.
            UnlockInput();

            while (!_exitCharacterDialog)
            {
                yield return null;
            }

            LockInput();

            // Show Missions Popup
            if (!IsShowingMissionsPopup())
            {
                List<string> missionIdsToDisableEntryAnimations = new List<string>();
                missionIdsToDisableEntryAnimations.Add(activeMissionId);
                // Also disables the completed mission's entry animation; the completed step that
                // follows focuses that mission and runs its animation.
                if (!string.IsNullOrEmpty(completedMissionId))
                {
                    missionIdsToDisableEntryAnimations.Add(completedMissionId);
                }

                yield return StartCoroutine(ShowMissionsPopupLogic(missionIdsToDisableEntryAnimations));
            }

            yield return StartCoroutine(FocusOnMissionInMissionsPopupLogic(activeMissionId));

            yield return null;
        }

        /// <summary>
        /// Used for both the completed and pulsating ids; passing true to the focus step unlocks
        /// input once the mission is focused.
        /// </summary>
        private IEnumerator MapCompletedMissionProcess(string missionId)
        {
            if (string.IsNullOrEmpty(missionId))
            {
                yield break;
            }

            if (!IsShowingMissionsPopup())
            {
                List<string> missionIdsToDisableEntryAnimations = new List<string>();
                missionIdsToDisableEntryAnimations.Add(missionId);

                yield return StartCoroutine(ShowMissionsPopupLogic(missionIdsToDisableEntryAnimations));
            }

            yield return StartCoroutine(FocusOnMissionInMissionsPopupLogic(missionId, true));

            yield return null;
        }
        #endregion

        #region Helper
        /// <summary>
        /// Waits for the localized new_mission motivator to finish. A missing text or droid bay
        /// window sets the flag and returns without showing anything.
        /// </summary>
        IEnumerator ShowMotivator()
        {
            if (Singleton<WindowManager>.IsInstanceValid && Singleton<ObnoNex.AppManager.DordaTo>.IsInstanceValid)
            {
                string motivatorText = Singleton<ObnoNex.AppManager.DordaTo>.Instance.localization.Get("new_mission");
                if (string.IsNullOrEmpty(motivatorText))
                {
                    isMotivatorEnded = true;
                    yield break;
                }

                DroidBayWindow droidBayWindow = GetDroidBayUI();
                if (droidBayWindow == null)
                {
                    isMotivatorEnded = true;
                    yield break;
                }

                isMotivatorEnded = false;
                // Added before ShowMotivator so the ended event can't fire unobserved; the handler
                // removes itself on the matching key.
                DroidBayWindow.OnMotivatorEnded += DroidBayWindow_OnMotivatorEnded;
                droidBayWindow.ShowMotivator(motivatorText, DroidBayWindow.WindowMotivatorsEnum.LeftToRight, MOTIVATOR_KEY);
            }

            while (!isMotivatorEnded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Waits first for the configurator to report its items configured, then for the panel-open
        /// event. If no missions popup window is active after configuration, it returns without the
        /// second wait.
        /// </summary>
        IEnumerator ShowMissionsPopupLogic(List<string> missionIdsToDisableEntryAnimation = null)
        {
            if (missionsDataController == null || !Singleton<WindowManager>.IsInstanceValid)
            {
                yield break;
            }

            _missionsPopupConfigured = false;
            _missionsPopupShowed = false;

            MissionsPopupConfigurator.OnConfiguredMissionItems += HandleOnConfiguredMissionItems;
            MissionsPopupWindowLogic.OnOpenMissionsPanel += HandleOnOpenMissionsPanel;
            ShowMissionsPopup(null, missionIdsToDisableEntryAnimation);

            while (!_missionsPopupConfigured)
            {
                yield return null;
            }

            var popupLogic = GetMissionsPopupLogic();
            if (popupLogic == null)
            {
                yield break;
            }

            while (!_missionsPopupShowed)
            {
                yield return null;
            }

            yield return null;
        }
        
        /// <summary>
        /// Skips when no popup is current or the droid bay logic doesn't report the missions popup
        /// as showing. Otherwise it focuses the mission, waits for the focus event, optionally
        /// unlocks input, then plays the mission's entry animation.
        /// </summary>
        IEnumerator FocusOnMissionInMissionsPopupLogic(string missionId, bool unlockInputAfterFocused = false)
        {
            if (!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.CurrentPopup == null ||
                !IsShowingMissionsPopup())
            {
                yield break;
            }

            MissionsPopupWindowLogic missionsPopupWindowLogic = GetMissionsPopupLogic();
            if (missionsPopupWindowLogic == null)
            {
                yield break;
            }

            _focusedOnMission = false;
            MissionsPopupWindowLogic.OnFocusOnMission += HandleOnFocusOnMission;
            missionsPopupWindowLogic.FocusOnMission(missionId);

            while (!_focusedOnMission)
            {
                yield return null;
            }

            // When true, the sequence's final UnlockInput later returns early because inputLocked
            // is already false.
            if (unlockInputAfterFocused)
            {
                UnlockInput();
            }

            missionsPopupWindowLogic.ExecuteEntryAnimationForMission(missionId);

            yield return null;
        }

        /// <summary>
        /// Each one-shot handler below removes itself before setting its flag, so a later raise of
        /// the same static event doesn't reach this instance during another step.
        /// </summary>
        private void HandleOnFinishedMovement_CollectTilesReward()
        {
            CollectTilesReward.OnFinishedMovement -= HandleOnFinishedMovement_CollectTilesReward;
            _finishDoobering = true;
        }

        /// <summary>
        /// Other window ids are ignored, and the handler stays attached until the character dialog
        /// reports.
        /// </summary>
        private void HandleOnEntryAnimationEnded_CharacterDialogPopup(WindowId windowId)
        {
            if (windowId != WindowId.CharacterDialoguePopup)
            {
                return;
            }

            RenneZoWindowLogic.OnEntryAnimationEnded -= HandleOnEntryAnimationEnded_CharacterDialogPopup;
            _entryAnimationFinished = true;
        }

        private void HandleOnExit_CharacterDialogPopup(WindowId windowId)
        {
            if (windowId != WindowId.CharacterDialoguePopup)
            {
                return;
            }

            RenneZoWindowLogic.OnExit -= HandleOnExit_CharacterDialogPopup;
            _exitCharacterDialog = true;
        }

        private void HandleOnConfiguredMissionItems(List<GameObject> obj)
        {
            MissionsPopupConfigurator.OnConfiguredMissionItems -= HandleOnConfiguredMissionItems;
            _missionsPopupConfigured = true;
        }

        private void HandleOnOpenMissionsPanel()
        {
            MissionsPopupWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
            _missionsPopupShowed = true;
        }

        private void HandleOnFocusOnMission()
        {
            MissionsPopupWindowLogic.OnFocusOnMission -= HandleOnFocusOnMission;
            _focusedOnMission = true;
        }

        /// <summary>
        /// Removes every step handler except the motivator one. It is called at the end of the
        /// sequence, on planet load and in OnDestroy.
        /// </summary>
        private void DesubscribeMapProccessEvents()
        {
            CollectTilesReward.OnFinishedMovement -= HandleOnFinishedMovement_CollectTilesReward;
            RenneZoWindowLogic.OnEntryAnimationEnded -= HandleOnEntryAnimationEnded_CharacterDialogPopup;
            RenneZoWindowLogic.OnExit -= HandleOnExit_CharacterDialogPopup;
            MissionsPopupConfigurator.OnConfiguredMissionItems -= HandleOnConfiguredMissionItems;
            MissionsPopupWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
            MissionsPopupWindowLogic.OnFocusOnMission -= HandleOnFocusOnMission;
        }
        #endregion

        #region Get DATA
        /// <summary>
        /// Null when WindowManager is gone, there is no current window or configurator, or the
        /// configurator is not a DroidBayWindow.
        /// </summary>
        private DroidBayWindow GetDroidBayUI()
        {
            if (!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.CurrentWindow == null || Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator == null)
            {
                return null;
            }

            return Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow;
        }

        /// <summary>
        /// Null under the same conditions as GetDroidBayUI, checked against the current window's
        /// logic instead of its configurator.
        /// </summary>
        private DroidBayWindowLogic GetDroidBayUILogic()
        {
            if (!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.CurrentWindow == null || Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic == null)
            {
                return null;
            }

            return Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as DroidBayWindowLogic;
        }

        private string GetCurrentChapterName()
        {
            return Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.user.GetCurrentMap();
        }

        private bool IsRunningTutorial()
        {
            return Singleton<ObnoNex.AppManager.DordaTo>.Instance.tutorialsManager.IsPlayingTutorial();
        }

        /// <summary>
        /// Loads a Sprite from Resources and returns its texture, or null when the name loads
        /// nothing.
        /// </summary>
        private Texture2D GetTextureFromResources(string spriteName)
        {
            Sprite texture = Resources.Load<Sprite>(spriteName);

            if (texture == null)
            {
                return null;
            }

            return texture.texture;
        }

        /// <summary>
        /// Looks up the active MissionsPopup window and its logic component, and returns null when
        /// either is missing.
        /// </summary>
        private MissionsPopupWindowLogic GetMissionsPopupLogic()
        {
            Window missionsPopupWindow = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.MissionsPopup);
            if (missionsPopupWindow == null) return null;

            MissionsPopupWindowLogic missionsPopupLogic = missionsPopupWindow.GetWindowComponent<MissionsPopupWindowLogic>();
            if (missionsPopupLogic == null) return null;

            return missionsPopupLogic;
        }
        #endregion

        #region Input lock
        /// <summary>
        /// Locks the blackboard event system and the map input, each only when its singleton
        /// exists; the map call passes this component.
        /// </summary>
        private void LockInput()
        {
            if (inputLocked)
            {
                return;
            }

            inputLocked = true;

            if (Singleton<ObnoNex.blackBoard.BlackBoard>.IsInstanceValid)
            {
                Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.LockEventSystem();
            }

            if (Singleton<ObnoNex.Maps.MapFSM>.IsInstanceValid)
            {
                Singleton<ObnoNex.Maps.MapFSM>.Instance.DisableInput(this);
            }
        }

        /// <summary>
        /// Mirror of LockInput; returns at once when this instance holds no lock.
        /// </summary>
        private void UnlockInput()
        {
            if (!inputLocked)
            {
                return;
            }

            inputLocked = false;

            if (Singleton<ObnoNex.blackBoard.BlackBoard>.IsInstanceValid)
            {
                Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.UnlockEventSystem();
            }

            if (Singleton<ObnoNex.Maps.MapFSM>.IsInstanceValid)
            {
                Singleton<ObnoNex.Maps.MapFSM>.Instance.EnableInput(this);
            }
        }
        #endregion

        #region Character Dialog Popup
        /// <summary>
        /// Returns false without navigating when the controller, mission id or activation info is
        /// missing, or when the character bundle, prefab name or text is empty. Otherwise it closes
        /// the album popup and opens the dialog with the activation info as its only data item.
        /// </summary>
        private bool ShowCharacterDialogPopup(string missionId)
        {
            if (missionsDataController == null || String.IsNullOrEmpty(missionId))
            {
                return false;
            }

            MissionActivationInfo missionActivationInfo = missionsDataController.GetActivationDataForMissionId(missionId);
            if (missionActivationInfo == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(missionActivationInfo.activationCharacterPrefabBundle)
                || string.IsNullOrEmpty(missionActivationInfo.activationCharacterPrefabName)
                || string.IsNullOrEmpty(missionActivationInfo.activationText))
            {
                return false;
            }

            WindowViewConfiguration activationData = new WindowViewConfiguration(new List<object>() { missionActivationInfo });
            Singleton<WindowManager>.Instance.ClosePopup(WindowId.AlbumPopup, NavigationActionPriority.ExecuteWhenReady);
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.CharacterDialoguePopup, activationData, NavigationActionPriority.ExecuteWhenReady);
            return true;
        }
        #endregion
        #endregion
    }
}
