/*
 * Coordinates character missions between a data controller that holds mission state and a view
 * controller that plays map sequences and popups. InitComponent starts both controllers, waits
 * until the data side reports ready, and then takes per-chapter snapshots of active and completed
 * mission ids. Each map-flow pre-check, or an ExecuteMapMissionsProcess call with
 * updateMapMissionsData set, compares fresh id lists against those snapshots to choose the newly
 * collected-tile, activated or completed mission that the view should show. Before a level loads,
 * the collect-tile missions for that level are looked up and a spawner is created, and
 * CollectTiles then feeds level results into those missions. Collecting a reward runs a coroutine
 * that chains popups by waiting on flags that one-shot event handlers clear, while static events
 * let other systems follow each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;
using ObnoNex.RewardsSystem;
using ObnoNex.UI;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using ObnoNex.Missions.Data;
using ObnoNex.Missions.View;
using UnityEngine;

namespace ObnoNex.Missions{
    
public class MissionsManager : MonoBehaviour {

    #region Constants
    /// <summary>
    /// Name given to the GameObject that CheckCollectTilesInLevel creates to hold the spawner
    /// component for the level being loaded.
    /// </summary>
    public const string GO_NAME_MISSION_SPAWNER = "MissionSpawnerController";
    #endregion

    #region PublicClassMembers
    /// <summary>
    /// Static events raised as the steps below run; every raise is null-checked first, so having no
    /// listeners is allowed.
    /// </summary>
    public static Action OnUpdatedMapMissions;
    /// <summary>
    /// OnActivateMission and OnCompletedMission receive every id found new in one pass, not only
    /// the single id picked for the map sequence.
    /// </summary>
    public static Action<List<string>> OnActivateMission;
    public static Action<List<string>> OnCompletedMission;
    public static Action<string> OnCollectReward;
    public static Action<string, string> OnCharacterLevelUp;
    public static Action<string> OnCharacterLevelUpCompleteSequence;
    public static Action<string> OnCharacterRewardShowed;
    public static Action<string> OnActivateMissionTileCollecting;
    /// <summary>
    /// Arguments are the mission id and the sprite name of the first target tile recorded by
    /// CollectTiles.
    /// </summary>
    public static Action<string, string> OnCollectedTilesInMap;
    public static Action OnStartMapMissionsProcess;
    public static Action OnFinishMapMissionsProcess;
    public static Action<string> OnCollectedTile;
    #endregion

    #region PublicMembers
    /// <summary>
    /// Both the data and view controllers must be assigned before InitComponent, otherwise it
    /// leaves Ready false and starts nothing.
    /// </summary>
    public MissionsDataController missionsDataController;
    public MissionsViewController missionsViewController;
    /// <summary>
    /// Replaced by a new spawner each time a level with a collect-tile mission is pre-loaded; the
    /// getters that read it return 0 or null while it is null.
    /// </summary>
    public MissionSpawnerController missionSpawnerController;

    /// <summary>
    /// Becomes true only once CheckReady sees the data controller ready; the chapter queries return
    /// null or 0 until then.
    /// </summary>
    public bool Ready {
        get {
            return this.ready;
        }
    }

    /// <summary>
    /// True when any of the four pending ids is set; ExecuteMapMissionsProcess uses it to decide
    /// whether the view runs the map sequence at all.
    /// </summary>
    public bool HasMapMissionsToShow {
        get {
            return !string.IsNullOrEmpty(this.newCollectTileMissionId) ||
                !string.IsNullOrEmpty(this.newActiveMissionId) ||
                !string.IsNullOrEmpty(this.newCompletedMissionId) ||
                !string.IsNullOrEmpty(this.newPulsatingMissionId);
        }
    }
    #endregion

    #region ClassMembers
    private bool ready;
    /// <summary>
    /// Set for the whole reward coroutine; while it is true, further reward requests are dropped
    /// rather than queued.
    /// </summary>
    private bool executingCollectMissions;
    /// <summary>
    /// These flags are set before the reward coroutine waits on them, and each is cleared by the
    /// event handler of the matching popup.
    /// </summary>
    private bool enteringBackground;
    private bool closingMissionsPopup;
    private bool showingRewardXP;
    private bool showingReward;
    /// <summary>
    /// Level-up result reported when the character progress popup closes; it decides whether the
    /// rewards popup is shown or the mission is saved at once.
    /// </summary>
    private bool hasLeveledUp;
    /// <summary>
    /// Snapshots of ids per chapter from the last pass; fresh lists are compared against them to
    /// find ids that are new since then.
    /// </summary>
    private Dictionary<string, List<string>> activeMissionsIdByChapterName = new Dictionary<string, List<string>>();
    private Dictionary<string, List<string>> completedMissionsIdByChapterName = new Dictionary<string, List<string>>();
    /// <summary>
    /// Collect-tile missions for the level being played, replaced before every level load;
    /// CollectTiles ignores input while this is null or empty.
    /// </summary>
    private List<CharacterLevelCollectTileMissionData> activeCollectTileMissionDatas;
    /// <summary>
    /// Set by CollectTiles and cleared by ManageMapCollectTileMissions once handed to the map
    /// sequence; the sprite name is left in place.
    /// </summary>
    private string lastTilesColletedMissionId;
    private string lastTilesColletedSpriteName;
    /// <summary>
    /// Pending ids for the next map sequence; each update step clears its own id first, and the
    /// active and completed ids are also cleared once saved as processed.
    /// </summary>
    private string newCollectTileMissionId;
    private string newCollectTileSpriteName;
    private string newActiveMissionId;
    private string newCompletedMissionId;
    public string newPulsatingMissionId;
    /// <summary>
    /// Info for the reward sequence in progress; the rewards popup tap handler reads it to save the
    /// mission.
    /// </summary>
    private CollectedMissionInfo collectedMissionInfo;
    /// <summary>
    /// Id of the first collect-tile mission found at the last level pre-load.
    /// </summary>
    private string lastCollectMissonId;
    #endregion

    #region MonoBehaviourMethods
    /// <summary>
    /// These subscriptions last for the object's lifetime; the map-flow pre-check subscription is
    /// added in InitComponent, and the popup handlers are added per sequence.
    /// </summary>
    void Awake() {
        RewardsPopupWindowView.OnTap += this.RewardsPopupWindowView_OnTap;

        Match3Logic.OnLevelPreLoaded += this.HandleOnPreLevelLoaded;

        MissionsViewController.OnStartMapMissionsProcess += HandleOnStartMapMissionsProcess;
        MissionsViewController.OnFinishMapMissionsProcess += HandleOnFinishMapMissionsProcess;
    }

    /// <summary>
    /// Removes every handler this class may have added, including the one-shot popup handlers;
    /// removing a delegate that is not subscribed has no effect in C#, so teardown works at any
    /// step of a running sequence.
    /// </summary>
    void OnDestroy() {
        RewardsPopupWindowLogic.OnClose -= HandleOnRewardPopUpClosed;
        CharacterProgressPopupWindowLogic.OnClose -= HandleCloseShowRewardXP;

        // The object that owns the map flow may already be gone during teardown, so its validity
        // is checked before unsubscribing.
        if (Singleton<DordaTo>.IsInstanceValid) {
            Singleton<DordaTo>.Instance.flowManagerController.mapFlowManager.OnFlowPreChecks -= OnMapFlowPreChecks;
        }

        BackgroundPopUpWindowLogic.OnOpen -= HandleFinishBackgroundPopUpEntryAnim;
        MissionsPopupWindowLogic.OnCloseMissionsPanel -= HandleOnCloseMissionsPanel;

        RewardsPopupWindowView.OnTap -= this.RewardsPopupWindowView_OnTap;

        Match3Logic.OnLevelPreLoaded -= this.HandleOnPreLevelLoaded;

        MissionsViewController.OnStartMapMissionsProcess -= HandleOnStartMapMissionsProcess;
        MissionsViewController.OnFinishMapMissionsProcess -= HandleOnFinishMapMissionsProcess;
    }
    #endregion

    #region PublicClassMethods
    /// <summary>
    /// The pre-check subscription is made before the controllers are validated, so it exists even
    /// when the method exits early with Ready false. Both coroutines start in the same frame, and
    /// InitDictionaries waits on the flag that CheckReady sets.
    /// </summary>
    public void InitComponent() {
        Singleton<DordaTo>.Instance.flowManagerController.mapFlowManager.OnFlowPreChecks += OnMapFlowPreChecks;

        if (missionsDataController == null || missionsViewController == null) {
            this.ready = false;
            return;
        }

        missionsDataController.InitComponent();
        missionsViewController.InitComponent();

        StartCoroutine(CheckReady());

        StartCoroutine(InitDictionaries());
    }

    /// <summary>
    /// Returns null before Ready or when no current map name is stored; callers must handle null.
    /// </summary>
    public List<CharacterLevelMissionData> GetCurrentMapActiveMissions() {
        if (!this.ready) {
            return null;
        }

        string chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
        if (string.IsNullOrEmpty(chapterName)) {
            return null;
        }

        return missionsDataController.GetActiveMissionsForChapter(chapterName);
    }

    public int GetCurrentMapCompletedActiveMissionsCount() {
        if (!this.ready) {
            return 0;
        }

        string chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
        if (string.IsNullOrEmpty(chapterName)) {
            return 0;
        }

        return missionsDataController.GetCompletedActiveMissionsForChapterCount(chapterName);
    }

    public List<CharacterMissionsInfoData> GetCurrentMapCharactersInfoForChapter() {
        if (!this.ready) {
            return null;
        }

        string chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
        if (string.IsNullOrEmpty(chapterName)) {
            return null;
        }

        return missionsDataController.GetCharactersInfoForChapter(chapterName);
    }

    /// <summary>
    /// Unknown mission ids, calls made before Ready, and calls made while another sequence is
    /// running all return without doing anything.
    /// </summary>
    public void ExecuteRewardsSequenceForMissionId(string missionId, bool showMissionsPopupOnFinish = true) {
        if (!this.ready) {
            return;
        }

        CollectedMissionInfo collectedMissionInfo = missionsDataController.GetCollectedMissionInfoForMissionId(missionId);
        if (collectedMissionInfo == null) {
            return;
        }

        if (!this.executingCollectMissions) {
            StartCoroutine(ExecuteRewardsSequenceForMissionIdLogic(collectedMissionInfo, showMissionsPopupOnFinish));
        }
    }

    /// <summary>
    /// Does nothing while the NextPlanetPopup is current. With updateMapMissionsData false, the
    /// pending ids from the last pre-check are reused. OnUpdatedMapMissions fires even when nothing
    /// ends up being shown.
    /// </summary>
    public void ExecuteMapMissionsProcess(bool updateMapMissionsData = false) {
        if (Singleton<WindowManager>.Instance.CurrentPopup != null && Singleton<WindowManager>.Instance.CurrentPopup.WindowId == WindowId.NextPlanetPopup) {
            return;
        }

        if (updateMapMissionsData) {
            UpdateMapMissionsData();
        }

        if (OnUpdatedMapMissions != null) {
            OnUpdatedMapMissions();
        }

        if (this.HasMapMissionsToShow) {
            missionsViewController.ExecuteMapMissionsProcess(newCollectTileMissionId, newCollectTileSpriteName, newActiveMissionId, newCompletedMissionId, newPulsatingMissionId);
        }
    }

    /// <summary>
    /// These pass-throughs forward straight to the data controller without checking Ready.
    /// </summary>
    public string GetCharacterNameForMissionId(string missionId) {
        return missionsDataController.GetCharacterNameForMissionId(missionId);
    }

    public int GetCurrentCharacterLevel(string characterName, string chapterName) {
        return missionsDataController.GetCurrentCharacterMissionLevel(characterName, chapterName);
    }

    public bool IsRunningMissionProcess() {
        return missionsViewController.RunningMissionProcess;
    }

    public int GetMissionOrderId(string missionId) {
        return missionsDataController.GetMissionOrderId(missionId);
    }

    public int GetLastLevelNumberGoneByMissionId(string missionId) {
        return missionsDataController.GetLastLevelNumberGoneByMissionId(missionId);
    }

    public void SetLastLevelNumberGoneByMissionId(string missionId, int levelNumber) {
        missionsDataController.SetLastLevelNumberGoneByMissionId(missionId, levelNumber);
    }
    #endregion

    #region Collect Tiles
    /// <summary>
    /// Returns early when no collect-tile mission is active for this level or when the summed count
    /// of non-null entries is zero; for example, counts 0 and 0 stop here, while counts 2 and 0 sum
    /// to 2 and continue.
    /// </summary>
    public void CollectTiles(List<CollectTileData> tilesColleted) {
        if (this.activeCollectTileMissionDatas == null ||
            this.activeCollectTileMissionDatas.Count == 0 ||
            tilesColleted == null ||
            tilesColleted.Count == 0) {
            return;
        }

        int count = 0;
        foreach (CollectTileData tile in tilesColleted) {
            if (tile == null) {
                continue;
            }
            count += tile.count;
        }
        if (count == 0) {
            return;
        }

        // The data controller receives every active collect-tile mission, but the map record below
        // tracks only the first mission and its first target tile.
        missionsDataController.AddTilesCollectedToMissions(this.activeCollectTileMissionDatas, tilesColleted);

        CharacterLevelCollectTileMissionData data = this.activeCollectTileMissionDatas[0];
        CollectTileData targetTile = data.tileTypesToCollect[0];
        // Recording the id is what makes the next UpdateMapMissionsData queue a tile-collect map
        // sequence.
        this.lastTilesColletedMissionId = data.id;
        this.lastTilesColletedSpriteName = targetTile.icon;

        if (!string.IsNullOrEmpty(data.id) && OnCollectedTile != null) {
            OnCollectedTile(data.id);
        }
    }

    /// <summary>
    /// True between a CollectTiles call with a non-zero count and the next
    /// ManageMapCollectTileMissions, which consumes the id.
    /// </summary>
    public bool HasTilesToCollectInMap() {
        return !string.IsNullOrEmpty(this.lastTilesColletedMissionId);
    }

    public List<CharacterLevelCollectTileMissionData> GetCurrentActiveCollectTileMissionDatasForLevel(string chapterName, int levelNumber, bool ignoreCompleted = true) {
        return missionsDataController.GetActiveCollectTileMissionDatasForLevel(chapterName, levelNumber, ignoreCompleted);
    }

    /// <summary>
    /// Tiles the current spawner has counted in this level; returns 0 when no spawner exists.
    /// </summary>
    public int GetCurrentCollectedTilesNotSaved() {
        if (missionSpawnerController == null) {
            return 0;
        }
        return missionSpawnerController.CollectedTiles;
    }

    public ObnoNex.UI.MissionTileIndicator GetMissionTileIndicator() {
        if (missionSpawnerController == null) {
            return null;
        }
        return missionSpawnerController.MissionTileIndicator;
    }
    #endregion

    #region Missions UI
    /// <summary>
    /// Both lists are optional and are forwarded as given, including when they are null.
    /// </summary>
    public void ShowMissionsPopup(List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null) {
        missionsViewController.ShowMissionsPopup(missionsIdToShow, missionsIdToDisableEntryAnim);
    }

    public void HideMissionsPopup() {
        missionsViewController.HideMissionsPopup();
    }

    /// <summary>
    /// Returns false when no current map name is stored, without asking the data controller.
    /// </summary>
    public bool HasActiveMissionsInCurrentChapter() {
        string chapterName = GetCurrentChapterName();
        if (string.IsNullOrEmpty(chapterName)) {
            return false;
        }

        return missionsDataController.HasActiveMissionsInChapter(chapterName);
    }

    public void ShowMissionsButton() {
        missionsViewController.ShowMissionsButton();
    }

    /// <summary>
    /// Returns null while no spawner exists; otherwise returns the id recorded at the last level
    /// pre-load.
    /// </summary>
    public string GetCurrentCollectMissionId() {
        if (missionSpawnerController == null) {
            return null;
        }
        return lastCollectMissonId;
    }
    #endregion

    #region PrivateClassMethods
    /// <summary>
    /// Polls once per frame. The flag is reset at the start, so a repeated InitComponent blocks
    /// queries again until the data is ready.
    /// </summary>
    private IEnumerator CheckReady() {
        this.ready = false;
        while (!IsReady()) {
            yield return null;
        }
        this.ready = true;
    }

    private bool IsReady() {
        return missionsDataController.Ready;
    }

    /// <summary>
    /// Waiting on ready means chapter lists are read only from a ready data controller; each run
    /// replaces both dictionaries.
    /// </summary>
    private IEnumerator InitDictionaries() {
        while (!this.ready) {
            yield return null;
        }

        InitActiveMissionsDictionary();
        InitComlpetedMissionsDictionary();
    }

    /// <summary>
    /// Chapters with a null or empty name, or with a null id list, get no entry; the comparison
    /// later treats a missing entry as an empty snapshot, so every current id counts as new.
    /// </summary>
    private void InitActiveMissionsDictionary() {
        this.activeMissionsIdByChapterName = new Dictionary<string, List<string>>();
        List<string> chapterNames = missionsDataController.GetAllChapterNames();
        if (chapterNames == null) {
            return;
        }

        foreach (string chapterName in chapterNames) {
            if (string.IsNullOrEmpty(chapterName)) {
                continue;
            }
            List<string> activeMissions = missionsDataController.GetActiveMissionsIdForChapterName(chapterName);
            if (activeMissions == null) {
                continue;
            }
            // Dictionary.Add throws on a duplicate key, so each chapter name is expected once in
            // the list.
            this.activeMissionsIdByChapterName.Add(chapterName, activeMissions);
        }
    }

    /// <summary>
    /// Same as the active snapshot, but built from the completed active mission lists.
    /// </summary>
    private void InitComlpetedMissionsDictionary() {
        this.completedMissionsIdByChapterName = new Dictionary<string, List<string>>();
        List<string> chapterNames = missionsDataController.GetAllChapterNames();
        if (chapterNames == null) {
            return;
        }

        foreach (string chapterName in chapterNames) {
            if (string.IsNullOrEmpty(chapterName)) {
                continue;
            }
            List<string> completedMissions = missionsDataController.GetCompletedActiveMissionsForChapter(chapterName);
            if (completedMissions == null) {
                continue;
            }
            this.completedMissionsIdByChapterName.Add(chapterName, completedMissions);
        }
    }

    /// <summary>
    /// The cache is cleared and characters that reached their activation level are activated before
    /// the active and completed lists are compared, so the comparisons read state that includes any
    /// activation made in this pass.
    /// </summary>
    private void UpdateMapMissionsData() {
        CleanCurrentMapCachedActiveMissions();

        CheckCurrentMapCharactersActivation();

        ManageMapCollectTileMissions();

        ManageCurrentMapActiveMissions();

        ManageCurrentMapCompletedMissions();
    }

    /// <summary>
    /// Closes the missions popup, opens the background popup, then shows the XP popup, and then
    /// either the rewards popup on a level up or an immediate save. After that it refreshes the UI,
    /// navigates back and reruns the map process, with each wait looping on a flag that an event
    /// handler clears.
    /// </summary>
    private IEnumerator ExecuteRewardsSequenceForMissionIdLogic(CollectedMissionInfo collectedMissionInfo, bool showMissionsPopupOnFinish) {
        this.executingCollectMissions = true;
        this.collectedMissionInfo = collectedMissionInfo;

        CloseMissionsPopup();
        // Hiding is reissued every half second until OnCloseMissionsPanel clears the flag.
        while (this.closingMissionsPopup) {
            yield return new WaitForSeconds(0.5f);
            missionsViewController.HideMissionsPopup();
        }

        this.enteringBackground = true;
        // Subscribing before navigating ensures the open event cannot be missed.
        BackgroundPopUpWindowLogic.OnOpen += HandleFinishBackgroundPopUpEntryAnim;
		Singleton<WindowManager>.Instance.NavigateTo(WindowId.BackgroundPopup);
        while (this.enteringBackground) {
            yield return null;
        }

        ShowRewardXPPopup(collectedMissionInfo);
		while (this.showingRewardXP) {
			yield return null;
		}

        // On a level up, the save happens when the rewards popup is tapped, through
        // RewardsPopupWindowView_OnTap, rather than here.
        if (this.hasLeveledUp) {
            ShowRewardPopup(collectedMissionInfo);
    		while (this.showingReward) {
                yield return null;
            }
        } else {
            // Without a level up no rewards popup is shown, so the mission is saved directly.
            SaveCollectedMissionId(collectedMissionInfo);
        }

        // A running tutorial always suppresses the missions popup at the end of the sequence.
        if (Singleton<DordaTo>.Instance.tutorialsManager.IsPlayingTutorial()) {
            showMissionsPopupOnFinish = false;
        }

        UpdateMissionsUI(showMissionsPopupOnFinish);

        // Cleared before navigating back and rerunning the map process, so a listener reacting to
        // those steps can start a new sequence.
        this.executingCollectMissions = false;

        yield return null;
        Singleton<WindowManager>.Instance.Back(false);

        // Recomputes the pending ids, since collecting may have changed mission state, then plays
        // any resulting map sequence.
        ExecuteMapMissionsProcess(updateMapMissionsData: true);

        if (OnCharacterLevelUpCompleteSequence != null) {
            OnCharacterLevelUpCompleteSequence(collectedMissionInfo.characterName);
        }
    }

    /// <summary>
    /// Returns early for null info, an empty id, or an id already stored as collected, so a
    /// repeated tap saves and raises events only once. On a level up it also stores the target XP
    /// and raises OnCharacterLevelUp.
    /// </summary>
    private void SaveCollectedMissionId(CollectedMissionInfo collectedMissionInfo) {
        if (collectedMissionInfo == null) {
            return;
        }

        string missionId = collectedMissionInfo.missionId;
        if (string.IsNullOrEmpty(missionId)) {
            return;
        }

        if (missionsDataController.IsCollectedMission(missionId)) {
            return;
        }

        missionsDataController.SaveCollectedMissionId(missionId);

        if (OnCollectReward != null) {
            OnCollectReward(missionId);
        }

        if (collectedMissionInfo.levelUp) {
            string characterName = collectedMissionInfo.characterName;
            string chapterName = collectedMissionInfo.chapterName;
            int targetXP = collectedMissionInfo.targetXP;
            missionsDataController.SaveCharacterMissionCompletedXP(characterName, chapterName, targetXP);

            if (OnCharacterLevelUp != null) {
                OnCharacterLevelUp(characterName, missionId);
            }
        }
    }

    /// <summary>
    /// The missions popup is shown only when the chapter still has active missions and the caller
    /// allows it; with no active missions, the map mission UI is hidden.
    /// </summary>
    private void UpdateMissionsUI(bool showMissionsPopup) {
        bool hasActiveMissions = HasActiveMissionsInCurrentChapter();
        if (hasActiveMissions) {
            if (showMissionsPopup) {
                ShowMissionsPopup();
            }
            missionsViewController.UpdateDroidBayUI();
        } else {
            missionsViewController.HideMapMissions();
        }
    }

    /// <summary>
    /// One-shot handler that unsubscribes itself, so later background popups do not touch the flag.
    /// </summary>
    private void HandleFinishBackgroundPopUpEntryAnim() {
        this.enteringBackground = false;
        BackgroundPopUpWindowLogic.OnOpen -= this.HandleFinishBackgroundPopUpEntryAnim;
    }

    /// <summary>
    /// Subscribes before hiding so the close event is caught; the coroutine then waits until
    /// HandleOnCloseMissionsPanel clears the flag.
    /// </summary>
    private void CloseMissionsPopup() {
        MissionsPopupWindowLogic.OnCloseMissionsPanel += HandleOnCloseMissionsPanel;
        missionsViewController.HideMissionsPopup();
        this.closingMissionsPopup = true;
    }

    /// <summary>
    /// Passes the collected info as the only configuration item; the popup's close event reports
    /// whether a level up happened, which is stored in hasLeveledUp.
    /// </summary>
    private void ShowRewardXPPopup(CollectedMissionInfo collectedMissionInfo) {
		List<object> data = new List<object>();
		data.Add(collectedMissionInfo);

		WindowViewConfiguration configuration = new WindowViewConfiguration(data);

        CharacterProgressPopupWindowLogic.OnClose += HandleCloseShowRewardXP;
		Singleton<WindowManager>.Instance.NavigateTo(WindowId.CharacterProgressPopup, configuration, NavigationActionPriority.ExecuteIfReady);
		this.showingRewardXP = true;
    }

    /// <summary>
    /// The configuration is a title string followed by the reward list; each reward carries the
    /// current map name and its family converted to a string.
    /// </summary>
    private void ShowRewardPopup(CollectedMissionInfo collectedMissionInfo) {
		List<object> data = new List<object>();
        List<Reward> rewards = new List<Reward>();
		data.Add("Mission Reward");
        foreach (Core.Json.MissionReward rewardInfo in collectedMissionInfo.rewards) {
            rewards.Add(new Reward(rewardInfo.name, rewardInfo.quantity, rewardInfo.family.ToString(), Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap()));
        }
		data.Add(rewards);
		WindowViewConfiguration configuration = new WindowViewConfiguration(data);

        RewardsPopupWindowLogic.OnClose += HandleOnRewardPopUpClosed;
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.RewardsPopup, configuration, NavigationActionPriority.ExecuteIfReady);

        if (OnCharacterRewardShowed != null) {
            OnCharacterRewardShowed(collectedMissionInfo.missionId);
        }
		this.showingReward = true;
    }

    /// <summary>
    /// Activates each not-yet-active character in the current chapter whose activation level is
    /// non-negative and at most the farthest level reached. For example, activation level 5
    /// activates at farthest level 5 but not at 4, and -1 never activates.
    /// </summary>
    private void CheckCurrentMapCharactersActivation() {
        if (!this.ready) {
            return;
        }

        string chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();

        if (string.IsNullOrEmpty(chapterName)) {
            return;
        }

        List<string> characterNames = missionsDataController.GetCharacterNamesForChapter(chapterName);
        if (characterNames == null) {
            return;
        }

        int currentLevel = missionsDataController.GetFarthestLevelNumber(chapterName);

        foreach (string characterName in characterNames) {
            if (string.IsNullOrEmpty(characterName)) {
                continue;
            }
            if (missionsDataController.IsActiveCharacterMissions(characterName, chapterName)) {
                continue;
            }
            int levelToActivate = missionsDataController.GetCharacterLevelNumberToActivate(characterName, chapterName);
            if (levelToActivate >= 0 && currentLevel >= levelToActivate) {
                missionsDataController.ActivateCharacterMissions(characterName, chapterName);
            }
        }
    }

    /// <summary>
    /// Moves the last collected-tile record into the pending fields; clearing the id means the
    /// sequence plays once per collection.
    /// </summary>
    private void ManageMapCollectTileMissions() {
        this.newCollectTileMissionId = null;
        this.newCollectTileSpriteName = null;
        if (!string.IsNullOrEmpty(this.lastTilesColletedMissionId)) {
            if (OnCollectedTilesInMap != null) {
                OnCollectedTilesInMap(this.lastTilesColletedMissionId, this.lastTilesColletedSpriteName);
            }

            this.newCollectTileMissionId = this.lastTilesColletedMissionId;
            this.newCollectTileSpriteName = this.lastTilesColletedSpriteName;

            this.lastTilesColletedMissionId = null;
        }
    }

    /// <summary>
    /// New ids are the current ids missing from the snapshot; for example, snapshot [a, b] and
    /// current [a, b, c, d] give [c, d]. The last of these that is valid for activation is picked
    /// and dropped if already processed, while the event still receives all new ids.
    /// </summary>
    private void ManageCurrentMapActiveMissions() {
        this.newActiveMissionId = null;

        string chapterName = GetCurrentChapterName();
        if (string.IsNullOrEmpty(chapterName)) {
            return;
        }

        List<string> activeMissionIds = missionsDataController.GetActiveMissionsIdForChapterName(chapterName);
        if (activeMissionIds == null) {
            return;
        }

        List<string> oldActiveMissionIds;
        if (!this.activeMissionsIdByChapterName.TryGetValue(chapterName, out oldActiveMissionIds)) {
            oldActiveMissionIds = new List<string>();
        }

        List<string> newActiveMissionIds = new List<string>();  
        foreach (string activeMissionId in activeMissionIds) {
            if (string.IsNullOrEmpty(activeMissionId)) {
                continue;
            }
            if (!oldActiveMissionIds.Contains(activeMissionId)) {
                newActiveMissionIds.Add(activeMissionId);
            }
        }
        if (newActiveMissionIds != null && newActiveMissionIds.Count > 0) {
            // The snapshot is replaced only when something new appears, so ids that merely drop
            // out of the current list stay in it until the next addition.
            this.activeMissionsIdByChapterName[chapterName] = activeMissionIds;

            List<string> validMissionsForActivation = missionsDataController.GetMissionsValidForActivation(newActiveMissionIds);
            if (validMissionsForActivation != null && validMissionsForActivation.Count > 0) {
                this.newActiveMissionId = validMissionsForActivation[validMissionsForActivation.Count - 1];
                if (missionsDataController.IsProcessedActiveMission(this.newActiveMissionId)) {
                    this.newActiveMissionId = null;
                }
            }

            if (OnActivateMission != null) {
                OnActivateMission(newActiveMissionIds);
            }
        }
    }

    /// <summary>
    /// Same comparison as for active missions, but the last new id is picked directly, with no
    /// validity filter, and dropped if already processed.
    /// </summary>
    private void ManageCurrentMapCompletedMissions() {
        this.newCompletedMissionId = null;

        string chapterName = GetCurrentChapterName();
        if (string.IsNullOrEmpty(chapterName)) {
            return;
        }

        List<string> completedMissionIds = missionsDataController.GetCompletedActiveMissionsForChapter(chapterName);
        if (completedMissionIds == null) {
            return;
        }

        List<string> oldCompletedMissionIds;
        if (!this.completedMissionsIdByChapterName.TryGetValue(chapterName, out oldCompletedMissionIds)) {
            oldCompletedMissionIds = new List<string>();
        }

        List<string> newCompletedMissionIds = new List<string>();  
        foreach (string completedMissionId in completedMissionIds) {
            if (string.IsNullOrEmpty(completedMissionId)) {
                continue;
            }
            if (!oldCompletedMissionIds.Contains(completedMissionId)) {
                newCompletedMissionIds.Add(completedMissionId);
            }
        }
        if (newCompletedMissionIds != null && newCompletedMissionIds.Count > 0) {
            this.completedMissionsIdByChapterName[chapterName] = completedMissionIds;
            this.newCompletedMissionId = newCompletedMissionIds[newCompletedMissionIds.Count - 1];
            if (missionsDataController.IsProcessedCompletedMission(this.newCompletedMissionId)) {
                this.newCompletedMissionId = null;
            }

            if (OnCompletedMission != null) {
                OnCompletedMission(newCompletedMissionIds);
            }
        }
    }

    /// <summary>
    /// The current map name serves as the chapter key for all lookups in this class.
    /// </summary>
    private string GetCurrentChapterName() {
        return Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
    }

    /// <summary>
    /// Runs before each level load, reading chapter and level from BlackBoard. A new spawner
    /// GameObject is created only when the first mission has a target tile.
    /// </summary>
    private void CheckCollectTilesInLevel() {
        if (!Singleton<BlackBoard>.IsInstanceValid) {
            return;
        }
        string chapterName = Singleton<BlackBoard>.Instance.chapterName;
        int levelNumber = Singleton<BlackBoard>.Instance.LevelNumber;

        List<CharacterLevelCollectTileMissionData> missionsDatas = missionsDataController.GetActiveCollectTileMissionDatasForLevel(chapterName, levelNumber);
        // Assigned before the empty check, so a level without collect-tile missions clears the
        // previous level's list and CollectTiles then ignores its input.
        this.activeCollectTileMissionDatas = missionsDatas;
        if (missionsDatas == null || missionsDatas.Count == 0) {
            return;
        }

        MissionTileData tileData = GenerateFirstMissionTileData(missionsDatas);
        if (tileData == null) {
            return;
        }

        GameObject go = new GameObject(GO_NAME_MISSION_SPAWNER);
        this.missionSpawnerController = go.AddComponent<MissionSpawnerController>();
        this.missionSpawnerController.InitData(tileData);

        this.lastCollectMissonId = this.activeCollectTileMissionDatas[0].id;

        if (OnActivateMissionTileCollecting != null) {
            OnActivateMissionTileCollecting(missionsDatas[0].id);
        }
    }

    /// <summary>
    /// Uses only the first mission and its first target tile, with progress taken from the first
    /// collected entry or 0; for example, target count 10 with collected [3] gives count 3 of
    /// target 10.
    /// </summary>
    private MissionTileData GenerateFirstMissionTileData(List<CharacterLevelCollectTileMissionData> missionsDatas) {
        if (missionsDatas == null || missionsDatas.Count == 0) {
            return null;
        }

        CharacterLevelCollectTileMissionData missionsData = missionsDatas[0];
        if (missionsData == null) {
            return null;
        }

        List<CollectTileData> targetTiles = missionsData.tileTypesToCollect;
        if (targetTiles == null || targetTiles.Count == 0) {
            return null;
        }
        CollectTileData tileData = targetTiles[0];
        int targetCount = tileData.count;
        int tileType = tileData.tileType;
        int color = tileData.color;
        string iconName = tileData.icon;

        int count = 0;
        List<CollectTileData> tilesColllected = missionsData.tileTypesCollected;
        if (tilesColllected != null && tilesColllected.Count > 0) {
            CollectTileData collectedData = tilesColllected[0];
            count = collectedData.count;
        }

        MissionTileData missionTileData = new MissionTileData(tileType, count, targetCount, color, iconName);
        return missionTileData;
    }

    /// <summary>
    /// Nothing is cleared when no current map name is stored.
    /// </summary>
    private void CleanCurrentMapCachedActiveMissions() {
        string chapterName = GetCurrentChapterName();
        if (string.IsNullOrEmpty(chapterName)) {
            return;
        }
        missionsDataController.CleanCachedActiveMissions(chapterName);
    }
    #endregion

    #region EventHandlers
    /// <summary>
    /// Saves the mission of the sequence in progress; SaveCollectedMissionId ignores null info and
    /// repeated taps.
    /// </summary>
    private void RewardsPopupWindowView_OnTap() {
        SaveCollectedMissionId(this.collectedMissionInfo);
    }

    /// <summary>
    /// Every map-flow pre-check recomputes the pending ids without playing them; playing is left to
    /// ExecuteMapMissionsProcess.
    /// </summary>
    private void OnMapFlowPreChecks() {
        UpdateMapMissionsData();
    }

    /// <summary>
    /// One-shot handler that unsubscribes itself, ends the XP wait and stores whether the character
    /// levelled up.
    /// </summary>
    private void HandleCloseShowRewardXP(bool isLevelUp) {
        CharacterProgressPopupWindowLogic.OnClose -= HandleCloseShowRewardXP;
        this.showingRewardXP = false;
        this.hasLeveledUp = isLevelUp;
    }

    private void HandleOnCloseMissionsPanel() {
        MissionsPopupWindowLogic.OnCloseMissionsPanel -= this.HandleOnCloseMissionsPanel;
        this.closingMissionsPopup = false;
    }

    private void HandleOnRewardPopUpClosed() {
        RewardsPopupWindowLogic.OnClose -= this.HandleOnRewardPopUpClosed;
        this.showingReward = false;
    }

    private void HandleOnPreLevelLoaded() {
        CheckCollectTilesInLevel();
    }

    private void HandleOnStartMapMissionsProcess() {
        if (OnStartMapMissionsProcess != null) {
            OnStartMapMissionsProcess();
        }
    }

    /// <summary>
    /// Saving the shown ids as processed makes the IsProcessed checks drop them on later passes, so
    /// each active or completed sequence plays once. The tile-collect id is not saved here.
    /// </summary>
    private void HandleOnFinishMapMissionsProcess() {
        if (!string.IsNullOrEmpty(this.newActiveMissionId)) {
            missionsDataController.SaveProcessedActiveMissionId(this.newActiveMissionId);
            this.newActiveMissionId = null;
        }

        if (!string.IsNullOrEmpty(this.newCompletedMissionId)) {
            missionsDataController.SaveProcessedCompletedMissionId(this.newCompletedMissionId);
            this.newCompletedMissionId = null;
        }

        if (OnFinishMapMissionsProcess != null) {
            OnFinishMapMissionsProcess();
        }
    }
    #endregion
}
}
