/*
 * Turns the mission configuration held by the DordaTo singleton and the mission save data from its
 * memoryCard into data for the UI: per-mission progress records, character roster entries,
 * level-up info and tile-collection counts. InitComponent must run first; it caches both sources
 * and starts CheckReady, and until the ready flag is set most public queries return null, 0, -1 or
 * false and the save methods do nothing. Reads cross-check each mission id through
 * missionsConfig.GetMissionInfo to find its level, chapter and character. Writes go into
 * missionsSaveGame and are usually followed by a SaveGame call on the singleton.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ObnoNex.Missions;
using Core.Json;
using Core.Json.Areas;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ElmeNex.Core.Utils;
using SaveGame.Areas;
using SaveGame.Slots;

namespace ObnoNex.Missions.Data
{
	/// <summary>
	/// Component that answers mission queries by combining static config with saved player state.
	/// Several members skip the ready check: GetMissionData, GetAllChapterNames, the album methods,
	/// the tile-count queries and the animation-flag read.
	/// </summary>
	public class MissionsDataController : MonoBehaviour
	{
		/// <summary>
		/// Mission configuration, taken from the singleton in InitComponent. IsReady treats a
		/// non-null value here as ready.
		/// </summary>
		private MissionsConf missionsConfig;
		/// <summary>
		/// Mission save area from the singleton's memoryCard. Collected, processed, activation,
		/// album and tile-count state are all read from and written to it.
		/// </summary>
		private SaveGame.Areas.Missions missionsSaveGame;
		/// <summary>
		/// Set only by CheckReady, and set back to false when InitComponent finds no mission
		/// configuration.
		/// </summary>
		private bool ready;
		/// <summary>
		/// Per-mission last level number, kept in memory only and never written to the save.
		/// Missing ids read back as -1 through GetLastLevelNumberGoneByMissionId.
		/// </summary>
		private Dictionary<string, int> lastLevelNumberGoneByMissionId = new Dictionary<string, int>();
		/// <summary>
		/// Per-chapter list cache. It is written only through SetCachedActiveMissions, and clearing
		/// stores null under the chapter key instead of removing the key.
		/// </summary>
		private Dictionary<string, List<CharacterLevelMissionData>> activeMissionsByChapter = new Dictionary<string, List<CharacterLevelMissionData>>();

		public bool Ready {
			get {
				return ready;
			}
		}

		private void Awake ()
		{
			// The event is reached through the type name, so it is static. The handler must be
			// removed in OnDestroy, or the static delegate would keep calling into a destroyed
			// component.
			MissionButtonController.OnMissionButtonNeedsAnimationProgressSave += HandleOnMissionButtonNeedsAnimationProgressSave;
		}

		private void OnDestroy ()
		{
			MissionButtonController.OnMissionButtonNeedsAnimationProgressSave -= HandleOnMissionButtonNeedsAnimationProgressSave;
			// Stops CheckReady if it is still waiting when the object goes away.
			StopAllCoroutines ();
		}

		private void HandleOnMissionButtonNeedsAnimationProgressSave (string _missionId)
		{
			// A button asks for its animation progress to be stored. This forwards to the save
			// path, which records the mission's current completed percentage.
			SaveAnimatedButtonMissionId (_missionId);
		}

		/// <summary>
		/// Any missing link in the chain (singleton, configuration, missionConf) leaves the
		/// component not ready, and every guarded method then returns its fallback value. Calling
		/// this again re-reads both sources, which is how UpdateComponent refreshes them.
		/// </summary>
		public void InitComponent ()
		{
			if (!Singleton<DordaTo>.IsInstanceValid 
				|| Singleton<DordaTo>.Instance.configuration == null 
				|| Singleton<DordaTo>.Instance.configuration.missionConf == null) {
				ready = false;
				return;
			}
			missionsConfig = Singleton<DordaTo>.Instance.configuration.missionConf;
			// The save area is taken without a null check. Only the configuration decides
			// readiness.
			missionsSaveGame = Singleton<DordaTo>.Instance.memoryCard.missions;
			// A Unity coroutine runs synchronously up to its first yield. Because missionsConfig
			// was just assigned, IsReady already passes, so ready normally becomes true before
			// StartCoroutine returns.
			StartCoroutine (CheckReady ());
		}

		public void UpdateComponent ()
		{
			InitComponent ();
		}

		#region PUBLIC METHODS
		public bool HasActiveMissionsInChapter (string chapterName)
		{
			// Depends on the count returning 0 when not ready or when the chapter has no
			// characters, so this gives false in those cases.
			int count = GetActiveMissionsForChapterCount (chapterName);
			bool has = count > 0;
			return has;
		}

		/// <summary>
		/// Because GetActiveMissionsForChapter leaves out collected missions, the ids returned here
		/// are missions whose progress has reached 100% but that have not been collected yet.
		/// </summary>
		public List<string> GetCompletedActiveMissionsForChapter (string chapterName)
		{
			if (!ready) {
				return null;
			}
			List<CharacterLevelMissionData> activeMissions = GetActiveMissionsForChapter (chapterName);
			if (activeMissions == null) {
				return null;
			}
			List<string> completedMissions = new List<string> ();
			CharacterLevelMissionData activeMission;
			string missionId;
			for (int i = 0; i < activeMissions.Count; i++) {
				activeMission = activeMissions [i];
				if (activeMission == null) {
					continue;
				}
				missionId = activeMission.id;
				if (string.IsNullOrEmpty (missionId)) {
					continue;
				}
				// A mission counts as complete at 1.0 or more. Progress percentages are not
				// clamped, so values above 1 also pass.
				if (activeMission.percentageCompleted >= 1.0f) {
					completedMissions.Add (missionId);
				}
			}
			return completedMissions;
		}

		public string GetCharacterTextForActivate (string characterName, string chapterName)
		{
			// No ready check. A null missionsConfig before InitComponent would fail here.
			return missionsConfig.GetCharacterTextForActivate (characterName, chapterName);
		}

		public int GetCompletedActiveMissionsForChapterCount (string chapterName)
		{
			if (!ready) {
				return 0;
			}
			// Counts ids from the completed-not-collected list, so null entries and empty ids
			// already skipped there are not counted.
			List<string> activeMissions = GetCompletedActiveMissionsForChapter (chapterName);
			if (activeMissions == null) {
				return 0;
			}
			return activeMissions.Count;
		}

		public int GetActiveMissionsForChapterCount (string chapterName)
		{
			if (!ready) {
				return 0;
			}
			List<CharacterLevelMissionData> activeMissions = GetActiveMissionsForChapter (chapterName);
			if (activeMissions == null) {
				return 0;
			}
			return activeMissions.Count;
		}

		/// <summary>
		/// Builds the chapter's visible mission list in two passes. All progress missions of
		/// active, unfinished characters come first, then at most one collect-tile mission per
		/// character. Expert missions are not included in either pass.
		/// </summary>
		public List<CharacterLevelMissionData> GetActiveMissionsForChapter (string chapterName)
		{
			if (!ready) {
				return null;
			}
			List<CharacterLevelMissionData> missionsDataList = new List<CharacterLevelMissionData> ();

			// maxMissionsForCharacter of -1 means no cap, so every matching progress mission of
			// every character is added.
			List<CharacterLevelProgressMissionData> progressMissions = SelectActiveMissionsForChapter<CharacterLevelProgressMissionData> (
				chapterName,
				null,
				false,
				false,
				-1);

			if (progressMissions != null) {
				for (int i = 0; i < progressMissions.Count; i++) {
					missionsDataList.Add (progressMissions [i]);
				}
			}

			// A cap of 1 keeps only the first collect-tile mission found per character, searching
			// level by level.
			List<CharacterLevelCollectTileMissionData> collectMissions = SelectActiveMissionsForChapter<CharacterLevelCollectTileMissionData> (
				chapterName,
				null,
				false,
				false,
				1);

			if (collectMissions != null) {
				for (int i = 0; i < collectMissions.Count; i++) {
					missionsDataList.Add (collectMissions [i]);
				}
			}

			return missionsDataList;
		}

		/// <summary>
		/// Walks the chapter's characters in config order and, for each character whose missions
		/// are active but whose mission levels are not all finished, scans every level's active
		/// missions. It keeps those that are of type T and pass the completion filter.
		/// ignoreCompleted wins over onlyCompleted when both are true, because the second is only
		/// checked in the else branch.
		/// </summary>
		public List<T> SelectActiveMissionsForChapter<T> (
			string chapterName, 
			string selectCharacterName = null, 
			bool ignoreCompleted = false, 
			bool onlyCompleted = false,
			int maxMissionsForCharacter = -1
		) where T : CharacterLevelMissionData
		{
			if (!ready) {
				return null;
			}
			List<string> characterNames = missionsConfig.GetCharacterNamesForChapter (chapterName);
			if (characterNames == null) {
				return null;
			}
			List<T> progressMissionsInChapter = new List<T> ();
			string characterName;
			List<CharacterLevelMissionData> progressMissions;
			int counter = 0;
			int levelsCount = 0;
			T progressMission;
			bool excedeMaxForCharacter = false;

			for (int i = 0; i < characterNames.Count; i++) {
				characterName = characterNames [i];
				counter = 0;
				excedeMaxForCharacter = false;
				if (string.IsNullOrEmpty (characterName)) {
					continue;
				}
				// A non-empty selectCharacterName restricts the scan to that one character. Null
				// or empty scans them all.
				if (!string.IsNullOrEmpty (selectCharacterName) && selectCharacterName != characterName) {
					continue;
				}
				if (IsActiveCharacterMissions (characterName, chapterName) 
					&& !IsFinishedCharacterMissionLevels (characterName, chapterName)) {
					levelsCount = missionsConfig.GetCharacterLevelsCount (characterName, chapterName);
					for (int level = 0; level < levelsCount; level++) {
						progressMissions = GetCharacterMissionsForLevel (characterName, chapterName, level, true);
						if (progressMissions != null && progressMissions.Count > 0) {
							for (int j = 0; j < progressMissions.Count; j++) {
								// The as-cast filters by mission data subtype. Records of other
								// subtypes become null and are skipped without counting toward the
								// cap.
								progressMission = progressMissions [j] as T;
								if (progressMission == null) {
									continue;
								}
								if (ignoreCompleted) {
									if (progressMission.percentageCompleted >= 1.0f) {
										continue;
									}
								} else if (onlyCompleted) {
									if (progressMission.percentageCompleted < 1.0f) {
										continue;
									}
								}
								progressMissionsInChapter.Add (progressMission);
								counter++;
								// Only positive caps apply. For example, with a cap of 1 the first
								// kept mission sets the flag, ends this level's loop and then the
								// level loop, so the next character starts with counter reset to
								// 0.
								if ((maxMissionsForCharacter > 0) && counter >= maxMissionsForCharacter) {
									excedeMaxForCharacter = true;
									break;
								}
							}
						}
						if (excedeMaxForCharacter) {
							break;
						}
					}
				}
			}
			return progressMissionsInChapter;
		}

		/// <summary>
		/// Converts one level's config missions for a character into data records. With
		/// onlyActiveMissions it drops missions the player has not reached yet and those already
		/// collected.
		/// </summary>
		public List<CharacterLevelMissionData> GetCharacterMissionsForLevel (
			string characterName, 
			string chapterName, 
			int levelIndex,
			bool onlyActiveMissions
		)
		{
			if (!ready) {
				return null;
			}
			List<Mission> missions = missionsConfig.GetCharacterMissionsForLevel (characterName, chapterName, levelIndex);
			if (missions == null) {
				return null;
			}
			// The farthest number is one past the last finished level, so a mission whose
			// activation level equals it counts as reached. For example, with level 7 finished the
			// farthest is 8: activation 8 is kept and activation 9 is skipped.
			int farthestLevelNumber = GetFarthestLevelNumber (chapterName);
			string characterIcon = missionsConfig.GetCharacterMapIconName (characterName);
			List<CharacterLevelMissionData> missionsData = new List<CharacterLevelMissionData> ();
			Mission missionConfig = null;
			CharacterLevelMissionData missionData;
			string missionId;
			for (int i = 0; i < missions.Count; i++) {
				missionConfig = missions [i];
				if (missionConfig == null) {
					continue;
				}
				missionId = missionConfig.id;
				if (string.IsNullOrEmpty (missionId)) {
					continue;
				}
				if (onlyActiveMissions) {
					if ((missionConfig.activationLevelNumber > farthestLevelNumber) 
						|| IsCollectedMission (missionId)) {
						continue;
					}
				}
				// Each record is rebuilt from config and save data on every call. Nothing here
				// reuses the per-chapter cache.
				missionData = GenerateCharacterLevelMissionData (missionConfig, characterIcon);
				if (missionData != null) {
					missionsData.Add (missionData);
				}
			}
			return missionsData;
		}

		/// <summary>
		/// Looks up a single mission by id without the ready check. It uses the owning character's
		/// mapIcon as the record icon.
		/// </summary>
		public CharacterLevelMissionData GetMissionData (string missionId)
		{
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterPoolMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterPoolMissions)) {
				return null;
			}
			return GenerateCharacterLevelMissionData (mission, characterPoolMissions.mapIcon);
		}

		public bool IsFinishedCharacterMissionLevels (string characterName, string chapterName)
		{
			if (!ready) {
				return false;
			}
			int levelCount = missionsConfig.GetCharacterLevelsCount (characterName, chapterName);
			int levelIndex = missionsSaveGame.GetCharacterFinishedMissionsCount (chapterName, characterName);
			// Finished once the saved count of finished mission levels reaches the configured
			// level count. For example, 3 levels and 3 finished gives true.
			return (levelIndex >= levelCount);
		}

		public int GetCurrentCharacterMissionLevel (string characterName, string chapterName)
		{
			if (!ready) {
				return -1;
			}
			// The saved count of finished mission levels doubles as the 0-based index of the level
			// currently in progress. Display code adds 1.
			int index = missionsSaveGame.GetCharacterFinishedMissionsCount (chapterName, characterName);
			return index;
		}

		public void SaveCharacterMissionCompletedXP (string characterName, string chapterName, int XP)
		{
			if (!ready) {
				return;
			}
			// Records a finished mission level with its XP in the save area and writes the save at
			// once.
			missionsSaveGame.SaveFinishedMissionLevel (chapterName, characterName, XP);
			Singleton<DordaTo>.Instance.SaveGame ();
		}

		public void SaveCharacterMissionDialogueShowed (string characterName, string chapterName, string missionId)
		{
			if (!ready) {
				return;
			}
			missionsSaveGame.SaveDialogueShown (chapterName, characterName, missionId);
			Singleton<DordaTo>.Instance.SaveGame ();
		}

		public bool IsActiveCharacterMissions (string characterName, string chapterName)
		{
			if (!ready) {
				return false;
			}
			return missionsSaveGame.IsActiveCharacterMissions (chapterName, characterName);
		}

		public void ActivateCharacterMissions (string characterName, string chapterName)
		{
			if (!ready) {
				return;
			}
			// Saving only when the state actually changes avoids a redundant SaveGame when the
			// character is already active.
			if (!IsActiveCharacterMissions (characterName, chapterName)) {
				missionsSaveGame.ActivateCharacterMissions (chapterName, characterName);
				Singleton<DordaTo>.Instance.SaveGame ();
			}
		}

		/// <summary>
		/// Same as ActivateCharacterMissions, but resolves the character name from a character key
		/// through the config pool first. An unknown key or an empty name leaves the save
		/// untouched.
		/// </summary>
		public void ActivateCharacterMissionsFromCharacterKey (string characterKey, string chapterName)
		{
			if (!ready) {
				return;
			}
			PoolCharacterMission poolCharacterMissions = missionsConfig.GetPoolCharacterMissionFromCharacterKey (characterKey);
			if (poolCharacterMissions == null) {
				return;
			}
			string characterName = poolCharacterMissions.characterName;
			if (string.IsNullOrEmpty (characterName)) {
				return;
			}
			if (!IsActiveCharacterMissions (characterName, chapterName)) {
				missionsSaveGame.ActivateCharacterMissions (chapterName, characterName);
				Singleton<DordaTo>.Instance.SaveGame ();
			}
		}

		public int GetCharacterLevelNumberToActivate (string characterName, string chapterName)
		{
			if (!ready) {
				return -1;
			}
			return missionsConfig.GetCharacterLevelNumberToActivate (characterName, chapterName);
		}

		public List<string> GetCharacterNamesForChapter (string chapterName)
		{
			if (!ready) {
				return null;
			}
			return missionsConfig.GetCharacterNamesForChapter (chapterName);
		}

		public int GetFarthestLevelNumber (string chapterName)
		{
			// One past the last finished level in the chapter, under the literal progression key
			// used throughout this class. If the last finished level is 7, the result is 8.
			return Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished (chapterName, "coreMemories") + 1;
		}

		/// <summary>
		/// Sorts the chapter's characters into roster groups and returns them in a fixed order.
		/// Active characters come first as UNLOCKED. Then comes at most one LOCKED character: the
		/// first inactive one, and only when the chapter's progression is not locked. Then the
		/// remaining inactive characters as NONE. Config-flagged force-unknown characters go last
		/// as NONE, with a localized display name.
		/// </summary>
		public List<CharacterMissionsInfoData> GetCharactersInfoForChapter (string chapterName)
		{
			List<string> characterNames = GetCharacterNamesForChapter (chapterName);
			if (characterNames == null || characterNames.Count == 0) {
				return null;
			}
			List<string> activeCharacterMissionsNames = new List<string> ();
			string activeLevelMissionsName = null;
			List<string> inactiveCharacterMissionsNames = new List<string> ();
			List<string> forceUnknownCharacterMissionsNames = new List<string> ();
			string characterName = null;
			for (int i = 0; i < characterNames.Count; i++) {
				characterName = characterNames [i];
				if (string.IsNullOrEmpty (characterName)) {
					continue;
				}
				// Reads missionConf from the singleton directly instead of the cached
				// missionsConfig. Force-unknown characters are set aside before their activation
				// state is looked at.
				if (Singleton<DordaTo>.Instance.configuration.missionConf.IsForceUnknown (characterName)) {
					forceUnknownCharacterMissionsNames.Add (characterName);
					continue;
				}
				if (IsActiveCharacterMissions (characterName, chapterName)) {
					activeCharacterMissionsNames.Add (characterName);
				} else if (activeLevelMissionsName == null && !Singleton<DordaTo>.Instance.memoryCard.progression.IsLockedProgression (chapterName, "coreMemories")) {
					activeLevelMissionsName = characterName;
				} else {
					inactiveCharacterMissionsNames.Add (characterName);
				}
			}
			List<CharacterMissionsInfoData> characterInfoList = new List<CharacterMissionsInfoData> ();
			CharacterMissionsInfoData characterData;
			for (int i = 0; i < activeCharacterMissionsNames.Count; i++) {
				characterName = activeCharacterMissionsNames [i];
				characterData = GenerateCharacterInfo (characterName, chapterName, CharacterMissionsState.UNLOCKED);
				if (characterData == null) {
					continue;
				}
				characterInfoList.Add (characterData);
			}
			if (!string.IsNullOrEmpty (activeLevelMissionsName)) {
				characterData = GenerateCharacterInfo (activeLevelMissionsName, chapterName, CharacterMissionsState.LOCKED);
				if (characterData != null) {
					characterInfoList.Add (characterData);
				}
			}
			for (int i = 0; i < inactiveCharacterMissionsNames.Count; i++) {
				characterName = inactiveCharacterMissionsNames [i];
				characterData = GenerateCharacterInfo (characterName, chapterName, CharacterMissionsState.NONE);
				if (characterData == null) {
					continue;
				}
				characterInfoList.Add (characterData);
			}
			for (int i = 0; i < forceUnknownCharacterMissionsNames.Count; i++) {
				characterName = forceUnknownCharacterMissionsNames [i];
				characterData = GenerateCharacterInfo (characterName, chapterName, CharacterMissionsState.NONE);
				if (characterData == null) {
					continue;
				}
				// GenerateCharacterInfo has already set "?" for the NONE state. This overrides it
				// with the localized text for the coming_soon key.
				characterData.nameToShow = Singleton<DordaTo>.Instance.localization.Get ("coming_soon");
				characterInfoList.Add (characterData);
			}
			return characterInfoList;
		}

		/// <summary>
		/// Flattens the chapter's active mission list into ids, skipping null records and empty
		/// ids. It gives null when not ready or when the chapter has no character list.
		/// </summary>
		public List<string> GetActiveMissionsIdForChapterName (string chapterName)
		{
			List<CharacterLevelMissionData> activeMissionsData = GetActiveMissionsForChapter (chapterName);
			if (activeMissionsData == null) {
				return null;
			}
			List<string> missionIds = new List<string> ();
			CharacterLevelMissionData missionData;
			for (int i = 0; i < activeMissionsData.Count; i++) {
				missionData = activeMissionsData [i];
				if (missionData == null || string.IsNullOrEmpty (missionData.id)) {
					continue;
				}
				missionIds.Add (missionData.id);
			}
			return missionIds;
		}

		/// <summary>
		/// Resolves a mission id to its activation dialogue data, null when the id is unknown.
		/// </summary>
		public MissionActivationInfo GetActivationDataForMissionId (string missionId)
		{
			if (!ready) {
				return null;
			}
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			if (mission == null) {
				return null;
			}
			MissionActivationInfo activationInfo = GenerateActivationInfo (mission);
			if (activationInfo == null) {
				return null;
			}
			return activationInfo;
		}

		public string GetCharacterNameForMissionId (string missionId)
		{
			if (!ready) {
				return null;
			}
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			if (characterMissions == null) {
				return null;
			}
			return characterMissions.characterName;
		}

		public string GetChapterNameForMissionId (string missionId)
		{
			if (!ready) {
				return null;
			}
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			if (chapterMissions == null) {
				return null;
			}
			return chapterMissions.chapterName;
		}

		/// <summary>
		/// Returns the activation level of the chapter's missions block that owns the mission, not
		/// the mission's own activationLevelNumber.
		/// </summary>
		public int GetActivationLevelForMissionId (string missionId)
		{
			if (!ready) {
				return -1;
			}
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return -1;
			}
			if (chapterMissions == null) {
				return -1;
			}
			return chapterMissions.levelNumberToActivate;
		}

		public bool IsCollectedMission (string missionId)
		{
			if (!ready) {
				return false;
			}
			return missionsSaveGame.IsMissionCollected (missionId);
		}

		public bool IsProcessedActiveMission (string missionId)
		{
			if (!ready) {
				return false;
			}
			return missionsSaveGame.IsProcessedActiveMission (missionId);
		}

		public bool IsProcessedCompletedMission (string missionId)
		{
			if (!ready) {
				return false;
			}
			return missionsSaveGame.IsProcessedCompletedMission (missionId);
		}

		/// <summary>
		/// Combines the current level index with the XP helper. The level index is passed through,
		/// but the helper's total covers all of the character's collected missions in the chapter.
		/// </summary>
		public int GetCharacterCollectedXPForCurrentLevel (string characterName, string chapterName)
		{
			if (!ready) {
				return 0;
			}
			int characterLevel = GetCurrentCharacterMissionLevel (characterName, chapterName);
			return GetCharacterCollectedXPForLevel (characterName, chapterName, characterLevel);
		}

		/// <summary>
		/// Returns targetXP of the level whose 0-based position equals the current level index. i
		/// is incremented before the comparison, so for index 2 the third entry is returned (i
		/// reaches 3 &gt; 2). When the index is past the last level, it returns 0.
		/// </summary>
		public int GetTargetXPForCharacterLevel (string characterName, string chapterName)
		{
			if (!ready) {
				return -1;
			}
			List<LevelMissions> levelMissionsList = missionsConfig.GetCharacterLevels (characterName, chapterName);
			int index = GetCurrentCharacterMissionLevel (characterName, chapterName);
			int i = 0;
			foreach (LevelMissions levelMissions in levelMissionsList) {
				i++;
				if (i > index) {
					return levelMissions.targetXP;
				}
			}
			return 0;
		}

		public List<MissionReward> GetCurrentRewardsForCharacterLevel (string characterName, string chapterName)
		{
			if (!ready) {
				return null;
			}
			var levelMissionsList = missionsConfig.GetCharacterLevels (characterName, chapterName);
			int index = GetCurrentCharacterMissionLevel (characterName, chapterName);
			// Indexes the level list directly with the current level index, with no bounds or null
			// check.
			return levelMissionsList [index].rewards;
		}

		/// <summary>
		/// Builds one reward list per configured level, in level order. Each config reward is
		/// copied into a Reward with its family converted to a string and the chapter name
		/// attached.
		/// </summary>
		public List<List<Reward>> GetRewardsForCharacterLevel (string characterName, string chapterName)
		{
			if (!ready) {
				return null;
			}
			List<List<Reward>> rewardsTotal = new List<List<Reward>> ();
			Reward reward;
			List<LevelMissions> levelMissionsList = missionsConfig.GetCharacterLevels (characterName, chapterName);
			for (int characterLevel = 0; characterLevel < levelMissionsList.Count; characterLevel++) {
				rewardsTotal.Add (new List<Reward> ());
				for (int rew = 0; rew < levelMissionsList[characterLevel].rewards.Count; rew++) {
					reward = new Reward ();
					reward.name = levelMissionsList [characterLevel].rewards [rew].name;
					reward.quantity = levelMissionsList [characterLevel].rewards [rew].quantity;
					reward.family = levelMissionsList [characterLevel].rewards [rew].family.ToString ();
					reward.chapterName = chapterName;
					rewardsTotal [characterLevel].Add (reward);
				}
			}
			return rewardsTotal;
		}

		/// <summary>
		/// Finds the first level that still has a mission not yet collected, checking progress,
		/// expert and collect-tile lists in that order, and returns the targetXP of the level after
		/// it. For example, with levels A, B, C where A is fully collected and B is not, B is found
		/// and C's targetXP is returned. If no level qualifies, or the found level is the last, the
		/// result is 0.
		/// </summary>
		public int GetTargetXPForCharacterNextLevel (string characterName, string chapterName)
		{
			if (!ready) {
				return -1;
			}
			bool found = false;
			List<LevelMissions> levelMissionsList = missionsConfig.GetCharacterLevels (characterName, chapterName);
			List<string> collectedMissionIds = missionsSaveGame.GetCollectedMissionIds ();
			bool discard = false;
			foreach (LevelMissions levelMissions in levelMissionsList) {
				discard = false;
				if (found) {
					return levelMissions.targetXP;
				}
				// The ?? fallback makes a missing mission list act as empty, so the level counts
				// as fully collected for that type.
				foreach (ProgressMission mission in levelMissions.progressMissions ?? new List<ProgressMission> ()) {
					if (!collectedMissionIds.Contains (mission.id)) {
						found = true;
						discard = true;
						break;
					}
				}
				// discard stops checking the other mission types of this level once one
				// uncollected mission was found. The next loop pass then returns that level's
				// targetXP.
				if (!discard) {
					foreach (ExpertMission mission in levelMissions.expertMissions ?? new List<ExpertMission> ()) {
						if (!collectedMissionIds.Contains (mission.id)) {
							found = true;
							discard = true;
							break;
						}
					}
				}
				if (!discard) {
					foreach (CollectTileMission mission in levelMissions.collectTileMissions ?? new List<CollectTileMission> ()) {
						if (!collectedMissionIds.Contains (mission.id)) {
							found = true;
							discard = true;
							break;
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Adds up rewardXp of every collected mission the character has in the chapter and
		/// subtracts the XP already saved as achieved. This yields the XP gathered toward the
		/// current level. For example, collected rewards 50 + 30 + 20 = 100 with 80 achieved gives
		/// 20.
		/// </summary>
		public int GetCharacterCollectedXPForLevel (string characterName, string chapterName, int levelIndex)
		{
			if (!ready) {
				return 0;
			}
			List<string> collectedMissionIds = missionsSaveGame.GetCollectedMissionIds ();
			List<Mission> missions = missionsConfig.GetAllCharacterMissions (characterName, chapterName);
			if (missions == null) {
				return 0;
			}
			int XPCounter = 0;
			Mission mission;
			for (int i = 0; i < missions.Count; i++) {
				mission = missions [i];
				if (mission == null) {
					continue;
				}
				if (collectedMissionIds.Contains (mission.id)) {
					XPCounter += mission.rewardXp;
				}
			}
			int achievedXP = missionsSaveGame.GetCharacterCurrentAchievedXP (chapterName, characterName);
			return XPCounter - achievedXP;
		}

		/// <summary>
		/// Builds the popup data for collecting a mission. It needs all four lookup results.
		/// characterLevel is shown 1-based, and levelUp is true when the mission's XP would reach
		/// the level target. For example, 70 current + 40 reward against a target of 100 levels up.
		/// </summary>
		public CollectedMissionInfo GetCollectedMissionInfoForMissionId (string missionId)
		{
			if (!ready) {
				return null;
			}
			if (string.IsNullOrEmpty (missionId)) {
				return null;
			}
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			if (mission == null || levelMissions == null || chapterMissions == null || characterMissions == null) {
				return null;
			}
			string characterName = characterMissions.characterName;
			string chapterName = chapterMissions.chapterName;
			int characterLevel = GetCurrentCharacterMissionLevel (characterName, chapterName) + 1;
			int currentXP = GetCharacterCollectedXPForCurrentLevel (characterName, chapterName);
			int rewardXP = mission.rewardXp;
			int targetXP = GetTargetXPForCharacterLevel (characterName, chapterName);
			bool levelUp = false;
			List<MissionReward> rewards = GetCurrentRewardsForCharacterLevel (characterName, chapterName);
			if (rewardXP + currentXP >= targetXP) {
				levelUp = true;
			}
			string characterPrefabBundle = characterMissions.characterPrefabBundleForProgressPopUp;
			string characterPrefabName = characterMissions.characterPrefabNameForProgressPopUp;
			return new CollectedMissionInfo () {
				missionId = missionId,
				characterLevel = characterLevel,
				characterName = characterName,
				characterKey = characterMissions.characterKey,
				currentXP = currentXP,
				rewardXP = rewardXP,
				targetXP = targetXP,
				levelUp = levelUp,
				chapterName = chapterName,
				rewards = rewards,
				characterPrefabBundle = characterPrefabBundle,
				characterPrefabName = characterPrefabName
			};
		}

		/// <summary>
		/// Picks the character's first uncollected mission in config order and reuses the
		/// per-mission builder. When every mission is collected, the empty id makes that builder
		/// return null.
		/// </summary>
		public CollectedMissionInfo GetCollectedMissionInfoForCharacterAndChapter (string _characterName, string _chapterName)
		{
			if (!ready) {
				return null;
			}
			if (string.IsNullOrEmpty (_characterName) || string.IsNullOrEmpty (_chapterName)) {
				return null;
			}
			string missionId = GetFirstNotCollectedMissionIdForCharacterInChapter (_characterName, _chapterName);
			return GetCollectedMissionInfoForMissionId (missionId);
		}

		private string GetFirstNotCollectedMissionIdForCharacterInChapter (string characterName, string chapterName)
		{
			// No ready check and no null check on the mission list. Config order decides which
			// uncollected mission is "first".
			List<string> collectedMissionIds = missionsSaveGame.GetCollectedMissionIds ();
			List<Mission> missions = missionsConfig.GetAllCharacterMissions (characterName, chapterName);
			foreach (Mission mission in missions) {
				if (!collectedMissionIds.Contains (mission.id)) {
					return mission.id;
				}
			}
			// string.Empty, not null, signals that everything is collected. Callers rely on the
			// builder's empty-id check.
			return string.Empty;
		}

		public LevelMissions GetLevelMissionsForMissionId (string missionId)
		{
			if (!ready) {
				return null;
			}
			if (string.IsNullOrEmpty (missionId)) {
				return null;
			}
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			if (levelMissions == null) {
				return null;
			}
			return levelMissions;
		}

		public void SaveCollectedMissionId (string missionId)
		{
			if (!ready) {
				return;
			}
			missionsSaveGame.SaveCollectedMissionId (missionId);
			Singleton<DordaTo>.Instance.SaveGame ();
		}

		public void SaveProcessedActiveMissionId (string missionId)
		{
			if (!ready) {
				return;
			}
			missionsSaveGame.SaveProcessedActiveMissionId (missionId);
			Singleton<DordaTo>.Instance.SaveGame ();
		}

		public void SaveProcessedCompletedMissionId (string missionId)
		{
			if (!ready) {
				return;
			}
			missionsSaveGame.SaveProcessedCompletedMissionId (missionId);
			Singleton<DordaTo>.Instance.SaveGame ();
		}

		public List<string> GetAllChapterNames ()
		{
			return missionsConfig.GetAllChapterNames ();
		}

		/// <summary>
		/// Stores the mission's completed percentage as computed right now.
		/// CalculatePreviousPercentageForMission later reads the mission's animation progress
		/// record to fill percentagePrevious. An unknown id is only logged, and nothing is saved.
		/// </summary>
		public void SaveAnimatedButtonMissionId (string missionId)
		{
			if (!ready) {
				return;
			}
			Mission missionConfig;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out missionConfig, out levelMissions, out chapterMissions, out characterMissions)) {
				Debug.LogError ("Failed to save MissionButton animation progress, missionId: " + missionId);
				return;
			}
			missionsSaveGame.SaveAnimatedButtonMissionId (missionId, CalculateCompletedPercentageForMission (missionConfig));
			Singleton<DordaTo>.Instance.SaveGame ();
		}

		/// <summary>
		/// No ready check. It reads the initial-appear flag from the mission's animation progress
		/// record, obtained through the get-or-create call.
		/// </summary>
		public bool GetIfAppearedAnimHasPlayedForMissionId (string missionId)
		{
			CharacterMissionAnimationProgress missionAnimationProgress = missionsSaveGame.GetOrCreateCharacterMissionAnimationProgress (missionId);
			return missionAnimationProgress.hasShownInitialAppear;
		}

		public void SaveHasPlayedInitialAnimationForMissionId (string missionId)
		{
			if (!ready) {
				return;
			}
			missionsSaveGame.SavePlayerAppearAnimatioForMissionId (missionId);
			Singleton<DordaTo>.Instance.SaveGame ();
		}

		public int GetMissionOrderId (string missionId)
		{
			if (!ready) {
				return -1;
			}
			return missionsConfig.GetMissionOrderId (missionId);
		}

		public int GetLastLevelNumberGoneByMissionId (string missionId)
		{
			int number = 0;
			// -1 marks a mission with no recorded level, which keeps it apart from a stored 0.
			if (!lastLevelNumberGoneByMissionId.TryGetValue (missionId, out number)) {
				return -1;
			}
			return number;
		}

		/// <summary>
		/// Insert-or-overwrite, so calling it repeatedly for the same id keeps only the latest
		/// level number.
		/// </summary>
		public void SetLastLevelNumberGoneByMissionId (string missionId, int levelNumber)
		{
			if (lastLevelNumberGoneByMissionId.ContainsKey (missionId)) {
				lastLevelNumberGoneByMissionId [missionId] = levelNumber;
			} else {
				lastLevelNumberGoneByMissionId.Add (missionId, levelNumber);
			}
		}

		/// <summary>
		/// For each active collect-tile mission, filters the collected tiles down to what that
		/// mission accepts and adds them to its saved counts. The game is saved once after all
		/// missions, not once per mission.
		/// </summary>
		public void AddTilesCollectedToMissions (List<CharacterLevelCollectTileMissionData> activeCollectTileMissionDatas, List<CollectTileData> tilesColleted)
		{
			CharacterLevelCollectTileMissionData activeCollectMission;
			List<CollectTileData> validTilesCollected;
			for (int i = 0; i < activeCollectTileMissionDatas.Count; i++) {
				activeCollectMission = activeCollectTileMissionDatas [i];
				if (activeCollectMission == null) {
					continue;
				}
				validTilesCollected = GenerateValidCollectTileDatas (tilesColleted, activeCollectMission.tileTypesToCollect);
				AddTilesCollectedToMission (activeCollectMission.id, validTilesCollected);
			}
			Singleton<DordaTo>.Instance.SaveGame ();
		}

		/// <summary>
		/// Takes each character's first collect-tile mission in the chapter (by default skipping
		/// completed ones) and keeps those whose target levels include levelNumber.
		/// </summary>
		public List<CharacterLevelCollectTileMissionData> GetActiveCollectTileMissionDatasForLevel (string chapterName, int levelNumber, bool ignoreCompleted = true)
		{
			List<CharacterLevelCollectTileMissionData> collectTileMissions = SelectActiveMissionsForChapter<CharacterLevelCollectTileMissionData> (
				                                                                 chapterName,
				                                                                 null,
				                                                                 ignoreCompleted,
				                                                                 false,
				                                                                 1);
			if (collectTileMissions == null) {
				return null;
			}
			List<CharacterLevelCollectTileMissionData> collectTileMissionDataList = new List<CharacterLevelCollectTileMissionData> ();
			CharacterLevelCollectTileMissionData collectTileMission;
			for (int i = 0; i < collectTileMissions.Count; i++) {
				collectTileMission = collectTileMissions [i];
				if (collectTileMission.levelTargets != null && collectTileMission.levelTargets.Contains (levelNumber)) {
					collectTileMissionDataList.Add (collectTileMission);
				}
			}
			return collectTileMissionDataList;
		}

		/// <summary>
		/// Stores null under the chapter key rather than removing it.
		/// </summary>
		public void CleanCachedActiveMissions (string chapterName)
		{
			SetCachedActiveMissions (chapterName, null);
		}

		/// <summary>
		/// Per configured tile, the count still needed is the target minus the saved count. Entries
		/// whose count is already exceeded are left out, while an exactly met target stays with 0.
		/// For example, target 10 with 12 collected is dropped, and with 10 collected it gives 0.
		/// </summary>
		public List<CollectTileData> GetRemainTilesToCollectForMissionId (string missionId)
		{
			Mission mission;
			LevelMissions levelMissions;
			PoolCharacterMission characterMissions;
			ChapterMissions chapterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			CollectTileMission collectMission = mission as CollectTileMission;
			if (collectMission == null) {
				return null;
			}
			List<CollectTileConfig> tileTypesToCollect = collectMission.tileTypesToCollect;
			if (tileTypesToCollect == null) {
				return null;
			}
			List<CollectTileSlot> tilesCollected = missionsSaveGame.GetTilesCollectedForMission (missionId);
			List<CollectTileData> tilesToCollect = new List<CollectTileData> ();
			CollectTileData tileDataCollect;
			CollectTileConfig tileCollectConfig;
			int tileType;
			int color;
			int targetCount;
			int tilesCollectedCount;
			int remainCount;
			for (int i = 0; i < tileTypesToCollect.Count; i++) {
				tileCollectConfig = tileTypesToCollect [i];
				if (tileCollectConfig == null) {
					continue;
				}
				tileType = tileCollectConfig.tileType;
				color = tileCollectConfig.color;
				targetCount = tileCollectConfig.count;
				tilesCollectedCount = GetCollectedTilesInCollection (tilesCollected, tileType, color);
				remainCount = targetCount - tilesCollectedCount;
				if (remainCount < 0) {
					continue;
				}
				tileDataCollect = new CollectTileData (tileType, color, remainCount);
				tilesToCollect.Add (tileDataCollect);
			}
			return tilesToCollect;
		}

		/// <summary>
		/// Same walk as the remaining-tiles query, but reports the saved collected count for each
		/// configured tile. A tile with no saved slot gives 0.
		/// </summary>
		public List<CollectTileData> GetCollectedTilesForMissionId (string missionId)
		{
			Mission mission;
			LevelMissions levelMissions;
			PoolCharacterMission characterMissions;
			ChapterMissions chapterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			CollectTileMission collectMission = mission as CollectTileMission;
			if (collectMission == null) {
				return null;
			}
			List<CollectTileConfig> tileTypesToCollect = collectMission.tileTypesToCollect;
			if (tileTypesToCollect == null) {
				return null;
			}
			List<CollectTileSlot> tilesCollected = missionsSaveGame.GetTilesCollectedForMission (missionId);
			List<CollectTileData> tilesToCollect = new List<CollectTileData> ();
			CollectTileData tileDataCollect;
			CollectTileConfig tileCollectConfig;
			int tileType;
			int color;
			int tilesCollectedCount;
			for (int i = 0; i < tileTypesToCollect.Count; i++) {
				tileCollectConfig = tileTypesToCollect [i];
				if (tileCollectConfig == null) {
					continue;
				}
				tileType = tileCollectConfig.tileType;
				color = tileCollectConfig.color;
				tilesCollectedCount = GetCollectedTilesInCollection (tilesCollected, tileType, color);
				tileDataCollect = new CollectTileData (tileType, color, tilesCollectedCount);
				tilesToCollect.Add (tileDataCollect);
			}
			return tilesToCollect;
		}

		/// <summary>
		/// Keeps only ids whose activation info has a non-empty prefab bundle, prefab name and
		/// activation text. Ids that are empty, unknown or incomplete are dropped.
		/// </summary>
		public List<string> GetMissionsValidForActivation(List<string> missionIds)
		{
			List<string> missionIdsValidForActivation = new List<string>();
			MissionActivationInfo activationInfo;
			string missionId;
			for (int i = 0; i < missionIds.Count; i++) {
				missionId = missionIds[i];
				if(string.IsNullOrEmpty(missionId))
				{
					continue;
				}
				activationInfo = GetActivationDataForMissionId(missionId);
				if(activationInfo == null)
				{
					continue;
				}
				if(!string.IsNullOrEmpty(activationInfo.activationCharacterPrefabBundle)
					&& !string.IsNullOrEmpty(activationInfo.activationCharacterPrefabName)
					&& !string.IsNullOrEmpty(activationInfo.activationText))
				{
					missionIdsValidForActivation.Add(missionId);
				}
			}
			return missionIdsValidForActivation;
		}

		/// <summary>
		/// A character without a saved chapter mission slot counts as not unlocked in the album.
		/// </summary>
		public bool IsCharacterUnlockedInAlbum(string chapterName, string characterName)
		{
			CharacterChapterMissionSlot chapterMission = missionsSaveGame.GetCharacterChapterMission(chapterName, characterName);
			if(chapterMission == null)
			{
				return false;
			}
			return chapterMission.wasUnlockedInAlbum;
		}

		public bool IsCharacterLockedInAlbum(string chapterName, string characterName)
		{
			CharacterChapterMissionSlot chapterMission = missionsSaveGame.GetCharacterChapterMission(chapterName, characterName);
			if(chapterMission == null)
			{
				return false;
			}
			return chapterMission.wasLockedInAlbum;
		}

		public void SaveCharacterUnlockedInAlbum(string chapterName, string characterName)
		{
			missionsSaveGame.SaveCharacterUnlockedInAlbum(chapterName, characterName);
			Singleton<DordaTo>.Instance.SaveGame();
		}

		public void SaveCharacterLockedInAlbum(string chapterName, string characterName)
		{
			missionsSaveGame.SaveCharacterLockedInAlbum(chapterName, characterName);
			Singleton<DordaTo>.Instance.SaveGame();
		}

		/// <summary>
		/// Counts, across every chapter, roster entries in the UNLOCKED state whose character has
		/// not been marked as unlocked in the album. For UNLOCKED entries nameToShow still equals
		/// the character name, which is what the album lookup receives.
		/// </summary>
		public int GetNumberOfNotSeenUnlockedCharacters()
		{
			int nbrNotSeenUnlockedCharacters = 0;
			List<string> allChapters = GetAllChapterNames();
			List<CharacterMissionsInfoData> chapterInfos;
			bool notSeen;
			CharacterMissionsInfoData characterInfo;
			for (int i = 0; i < allChapters.Count; i++)
			{
				chapterInfos = GetCharactersInfoForChapter(allChapters[i]);
				if(chapterInfos == null)
				{
					continue;
				}
				for (int j = 0; j < chapterInfos.Count; j++)
				{
					characterInfo = chapterInfos[j];
					if(characterInfo == null)
					{
						continue;
					}
					// Only UNLOCKED entries can count. LOCKED and NONE entries are never included,
					// whatever their album flags say.
					notSeen = (characterInfo.state == CharacterMissionsState.UNLOCKED) && (!IsCharacterUnlockedInAlbum(characterInfo.chapterName, characterInfo.nameToShow));
					if(notSeen)
					{
						nbrNotSeenUnlockedCharacters ++;
					}
				}
			}
			return nbrNotSeenUnlockedCharacters;
		}
		#endregion
	
		#region PRIVATE METHODS
		/// <summary>
		/// Builds the subtype record for the mission's kind, then fills the shared fields. The
		/// chapter and character come from a second config lookup by id. Any mission kind other
		/// than progress, expert or collect-tile gives null.
		/// </summary>
		private CharacterLevelMissionData GenerateCharacterLevelMissionData (Mission missionConfig, string characterIcon)
		{
			if (missionConfig == null) {
				return null;
			}
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionConfig.id, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			CharacterLevelMissionData missionData = null;
			CharacterLevelMissionType missionType = GetMissionType (missionConfig);
			switch (missionType) {
			case CharacterLevelMissionType.PROGRESS:
				missionData = GenerateCharacterLevelProgressMissionData (missionConfig as ProgressMission, characterIcon);
				break;
			case CharacterLevelMissionType.EXPERT:
				missionData = GenerateCharacterLevelExpertMissionData (missionConfig as ExpertMission, characterIcon);
				break;
			case CharacterLevelMissionType.COLLECT:
				missionData = GenerateCharacterLevelCollectTileMissionData (missionConfig as CollectTileMission, characterIcon);
				break;
			default:
				break;
			}
			if (missionData == null) {
				return null;
			}
			missionData.id = missionConfig.id;
			missionData.description = missionConfig.GetDescription ();
			missionData.icon = characterIcon;
			missionData.rewardXP = missionConfig.rewardXp;
			missionData.type = missionType;
			missionData.chapterName = chapterMissions.chapterName;
			missionData.characterName = characterMissions.characterName;
			missionData.percentagePrevious = CalculatePreviousPercentageForMission (missionConfig);
			// Stored 1-based: a character with 2 finished mission levels shows level 3.
			missionData.characterLevel = GetCurrentCharacterMissionLevel (missionData.characterName, missionData.chapterName) + 1;
			return missionData;
		}

		/// <summary>
		/// The is-checks run in order, so a type that matches more than one check takes the first.
		/// NONE covers null and any other type.
		/// </summary>
		private CharacterLevelMissionType GetMissionType (Mission missionConfig)
		{
			CharacterLevelMissionType missionType = CharacterLevelMissionType.NONE;
			if (missionConfig is ProgressMission) {
				missionType = CharacterLevelMissionType.PROGRESS;
			} else if (missionConfig is ExpertMission) {
				missionType = CharacterLevelMissionType.EXPERT;
			} else if (missionConfig is CollectTileMission) {
				missionType = CharacterLevelMissionType.COLLECT;
			}
			return missionType;
		}

		/// <summary>
		/// The characterIcon parameter is not read here; the caller sets icon on the shared fields.
		/// </summary>
		private CharacterLevelProgressMissionData GenerateCharacterLevelProgressMissionData (ProgressMission missionConfig, string characterIcon)
		{
			if (missionConfig == null) {
				return null;
			}
			return new CharacterLevelProgressMissionData () {
				levelTarget = missionConfig.targetLevelNumber,
				percentageCompleted = CalculateCompletedPercentageForMission (missionConfig)
			};
		}

		private CharacterLevelCollectTileMissionData GenerateCharacterLevelCollectTileMissionData (CollectTileMission missionConfig, string characterIcon)
		{
			if (missionConfig == null) {
				return null;
			}
			CharacterLevelCollectTileMissionData collectTileMissionData = new CharacterLevelCollectTileMissionData ();
			collectTileMissionData.levelTargets = missionConfig.targetLevelNumbers;
			collectTileMissionData.tileTypesToCollect = GenerateMissionTileDataCollectFromConfig (missionConfig.tileTypesToCollect);
			// Previous tile counts come from a separate save list from the current counts. This
			// lets the record carry both the earlier and the present collected amounts.
			List<CollectTileSlot> previousTilesCollected = missionsSaveGame.GetPreviousTilesCollectedForMission (missionConfig.id);
			collectTileMissionData.previousTileTypesCollected = GenerateCollectTileDatasFromCollecTileSlots (previousTilesCollected);
			collectTileMissionData.tileTypesCollected = GetCollectedTilesForMissionId (missionConfig.id);
			collectTileMissionData.levelNumbersToGo = GetCollectMissionsLevelNumbersToGo (missionConfig);
			collectTileMissionData.percentageCompleted = CalculateCompletedPercentageForMission (missionConfig);
			return collectTileMissionData;
		}

		/// <summary>
		/// Lists the target levels not yet cleared with more than one star. When every target is
		/// cleared, the full target list is returned instead of an empty one.
		/// </summary>
		private List<int> GetCollectMissionsLevelNumbersToGo (CollectTileMission missionConfig)
		{
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionConfig.id, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			if (chapterMissions == null) {
				return null;
			}
			string chapterName = chapterMissions.chapterName;
			List<int> targetLevelNumbers = missionConfig.targetLevelNumbers;
			List<int> remainLevels = GetExpertRemainLevelsInLevelCollection (chapterName, targetLevelNumbers);
			if (remainLevels != null && remainLevels.Count > 0) {
				return remainLevels;
			}
			return targetLevelNumbers;
		}

		private CharacterLevelExpertMissionData GenerateCharacterLevelExpertMissionData (ExpertMission missionConfig, string characterIcon)
		{
			if (missionConfig == null) {
				return null;
			}
			return new CharacterLevelExpertMissionData () {
				levelTargets = missionConfig.targetLevelNumbers,
				remainlevelTargets = GetExpertRemainLevelsTargets (missionConfig),
				percentageCompleted = CalculateCompletedPercentageForMission (missionConfig)
			};
		}


		/// <summary>
		/// Unlike the collect-tile variant, this returns the remaining list as is, so an empty list
		/// means every target level is cleared.
		/// </summary>
		private List<int> GetExpertRemainLevelsTargets (ExpertMission missionConfig)
		{
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionConfig.id, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			if (chapterMissions == null) {
				return null;
			}
			string chapterName = chapterMissions.chapterName;
			List<int> targetLevelNumbers = missionConfig.targetLevelNumbers;
			List<int> remainLevels = GetExpertRemainLevelsInLevelCollection (chapterName, targetLevelNumbers);
			return remainLevels;
		}

		/// <summary>
		/// A target level is still missing when its progression slot is absent or has at most one
		/// star. The slot is read at levelNumber - 1, so level numbers are 1-based and progression
		/// indices 0-based.
		/// </summary>
		private List<int> GetExpertRemainLevelsInLevelCollection (string chapterName, List<int> targetLevelNumbers)
		{
			List<int> missingLevelsList = new List<int> ();
			int missionListCount = targetLevelNumbers.Count;
			LevelSlot levelSlot;
			int levelNumber;
			for (int i = 0; i < missionListCount; i++) {
				levelNumber = targetLevelNumbers [i];
				levelSlot = Singleton<DordaTo>.Instance.memoryCard.progression.GetLevelInfo (chapterName, "coreMemories", levelNumber - 1);
				if (levelSlot == null || levelSlot.stars <= 1) {
					missingLevelsList.Add (levelNumber);
				}
			}
			return missingLevelsList;
		}

		/// <summary>
		/// Fills the icons, key, names and activation text for every state. The state then adds
		/// details: UNLOCKED gets a "Level N" text with the current and target XP, and NONE hides
		/// the name behind "?". LOCKED keeps the real name and no level data.
		/// </summary>
		private CharacterMissionsInfoData GenerateCharacterInfo (string characterName, string chapterName, CharacterMissionsState characterMissionState)
		{
			CharacterMissionsInfoData characterInfo = new CharacterMissionsInfoData ();
			characterInfo.iconUnlocked = missionsConfig.GetCharacterDroidBayUnlockedIconName (characterName);
			characterInfo.iconLocked = missionsConfig.GetCharacterDroidBayLockedIconName (characterName);
			// iconUnknown is filled through the same getter as iconUnlocked.
			characterInfo.iconUnknown = missionsConfig.GetCharacterDroidBayUnlockedIconName (characterName);
			characterInfo.characterKey = missionsConfig.GetCharacterKey (characterName);
			characterInfo.nameToShow = characterName;
			characterInfo.characterName = characterName;
			characterInfo.chapterName = chapterName;
			characterInfo.state = characterMissionState;
			characterInfo.textForActivate = GetCharacterTextForActivate (characterName, chapterName);
			switch (characterMissionState) {
			case CharacterMissionsState.UNLOCKED:
				int level = GetCurrentCharacterMissionLevel (characterName, chapterName) + 1;
				characterInfo.infoText = "Level " + level.ToString ();
				characterInfo.level = level;
				characterInfo.currentXP = GetCharacterCollectedXPForCurrentLevel (characterName, chapterName);
				characterInfo.totalXP = GetTargetXPForCharacterLevel (characterName, chapterName);
				break;
			case CharacterMissionsState.NONE:
				characterInfo.nameToShow = "?";
				break;
			}
			return characterInfo;
		}

		/// <summary>
		/// Returns null unless the config lookup yields all four parts. The dialogue prefab fields
		/// come from the owning character's pool entry.
		/// </summary>
		MissionActivationInfo GenerateActivationInfo (Mission missionConfig)
		{
			if (missionConfig == null) {
				return null;
			}
			string missionId = missionConfig.id;
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionId, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return null;
			}
			if (mission == null || levelMissions == null || chapterMissions == null || characterMissions == null) {
				return null;
			}
			return new MissionActivationInfo () {
				id = missionConfig.id,
				activationLevelNumber = missionConfig.activationLevelNumber,
				activationText = missionConfig.GetActivationText (),
				activationAudioVO = missionConfig.activationAudioVO,
				activationCharacterPrefabBundle = characterMissions.characterPrefabBundleForDialogPopUp,
				activationCharacterPrefabName = characterMissions.characterPrefabNameForDialogPopUp
			};
		}

		/// <summary>
		/// Builds a Reward with quantity fixed at 1 instead of the configured quantity.
		/// </summary>
		Reward GenerateRewardFromConfigReward (MissionReward configReward)
		{
			if (configReward == null) {
				return null;
			}
			return new Reward () {
				name = configReward.name,
				family = configReward.family.ToString (),
				quantity = 1
			};
		}

		/// <summary>
		/// Dispatches on the mission kind. Any kind not handled returns 0.
		/// </summary>
		float CalculateCompletedPercentageForMission (Mission missionConfig)
		{
			float percentage = 0.0f;
			switch (GetMissionType (missionConfig)) {
			case CharacterLevelMissionType.PROGRESS:
				percentage = CalculateCompletedPercentageForProgressMission (missionConfig as ProgressMission);
				break;
			case CharacterLevelMissionType.EXPERT:
				percentage = CalculateCompletedPercentageForExpertMission (missionConfig as ExpertMission);
				break;
			case CharacterLevelMissionType.COLLECT:
				percentage = CalculateCompletedPercentageForCollectTileMission (missionConfig as CollectTileMission);
				break;
			default:
				break;
			}
			return percentage;
		}

		/// <summary>
		/// The ratio of levels progressed since activation to the span from activation to the
		/// target. For example, activation 5, target 15, farthest 10 gives (10 - 5) / (15 - 5) =
		/// 0.5. A negative activation level is treated as 0. The result is not clamped, so it can
		/// pass 1 once the player is beyond the target.
		/// </summary>
		float CalculateCompletedPercentageForProgressMission (ProgressMission missionConfig)
		{
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionConfig.id, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return 0.0f;
			}
			if (chapterMissions == null) {
				return 0.0f;
			}
			string chapterName = chapterMissions.chapterName;
			int farthestLevelNumber = GetFarthestLevelNumber (chapterName);
			int activationLevelNumber = missionConfig.activationLevelNumber;
			float percentage = 0.0f;
			int levelPlayedYet = 0;
			if (activationLevelNumber < 0) {
				activationLevelNumber = 0;
			}
			// Only a farthest value below 0 short-circuits to 0. Any other value goes into the
			// division.
			if (farthestLevelNumber < 0) {
				percentage = 0.0f;
			} else {
				levelPlayedYet = farthestLevelNumber - activationLevelNumber;
				percentage = (float)levelPlayedYet / (float)(missionConfig.targetLevelNumber - activationLevelNumber);
			}
			return percentage;
		}

		/// <summary>
		/// Averages per-tile progress, each tile capped at 1, over every configured tile entry. For
		/// example, targets 10 and 4 with 5 and 6 collected give (0.5 + 1.0) / 2 = 0.75. Entries
		/// with a zero target or nothing collected add 0 but still count in the divisor.
		/// </summary>
		float CalculateCompletedPercentageForCollectTileMission (CollectTileMission missionConfig)
		{
			if (missionConfig == null || string.IsNullOrEmpty (missionConfig.id)) {
				return 0.0f;
			}
			List<CollectTileConfig> tileTypesToCollect = missionConfig.tileTypesToCollect;
			if (tileTypesToCollect == null || tileTypesToCollect.Count == 0) {
				return 0.0f;
			}
			List<CollectTileSlot> tilesCollected = missionsSaveGame.GetTilesCollectedForMission (missionConfig.id);
			if (tilesCollected == null || tilesCollected.Count == 0) {
				return 0.0f;
			}
			CollectTileConfig tileCollect;
			int tileType, targetCount, tileColor, collectedTilesCount;
			float percentageCompleted = 0.0f;
			for (int i = 0; i < tileTypesToCollect.Count; i++) {
				tileCollect = tileTypesToCollect [i];
				if (tileCollect == null) {
					continue;
				}
				tileType = tileCollect.tileType;
				targetCount = tileCollect.count;
				tileColor = tileCollect.color;
				collectedTilesCount = GetCollectedTilesInCollection (tilesCollected, tileType, tileColor);
				if (targetCount == 0 || collectedTilesCount == 0) {
					continue;
				}
				percentageCompleted += Mathf.Min ((float)collectedTilesCount / (float)targetCount, 1.0f);
			}
			float generalPercentageCompleted = percentageCompleted / tileTypesToCollect.Count;
			return Mathf.Min (generalPercentageCompleted, 1.0f);
		}

		/// <summary>
		/// Returns the count of the first saved slot with the same tile type whose color matches. A
		/// wanted color of 0 accepts any color, so with 0 the first slot of that type wins.
		/// </summary>
		int GetCollectedTilesInCollection (List<CollectTileSlot> tilesCollected, int tileType, int tileColor)
		{
			if (tilesCollected == null) {
				return 0;
			}
			int tileCount = 0;

			CollectTileSlot collectedTile;
			for (int i = 0; i < tilesCollected.Count; i++) {
				collectedTile = tilesCollected [i];
				if (collectedTile == null) {
					continue;
				}
				if (collectedTile.tileType == tileType) {
					if (tileColor == 0 || collectedTile.color == tileColor) {
						tileCount = collectedTile.count;
						break;
					}
				}
			}
			return tileCount;
		}

		/// <summary>
		/// The share of target levels cleared with more than one star, reading slots at levelNumber
		/// - 1. For example, targets 3, 7 and 9 with only 3 and 9 above one star give 2 / 3.
		/// </summary>
		float CalculateCompletedPercentageForExpertMission (ExpertMission missionConfig)
		{
			Mission mission;
			LevelMissions levelMissions;
			ChapterMissions chapterMissions;
			PoolCharacterMission characterMissions;
			if (!missionsConfig.GetMissionInfo (missionConfig.id, out mission, out levelMissions, out chapterMissions, out characterMissions)) {
				return 0.0f;
			}
			if (chapterMissions == null) {
				return 0.0f;
			}
			string chapterName = chapterMissions.chapterName;
			List<int> targetLevelNumbers = missionConfig.targetLevelNumbers;
			int missionListCount = targetLevelNumbers.Count;
			int collectedCount = 0;
			LevelSlot levelSlot;
			int levelNumber;
			for (int i = 0; i < missionListCount; i++) {
				levelNumber = targetLevelNumbers [i];
				levelSlot = Singleton<DordaTo>.Instance.memoryCard.progression.GetLevelInfo (chapterName, "coreMemories", levelNumber - 1);
				if (levelSlot != null && levelSlot.stars > 1) {
					collectedCount += 1;

				}
			}
			return (float)collectedCount / (float)missionListCount;
		}

		/// <summary>
		/// Uses the saved animation progress only when a record already exists for the mission.
		/// Otherwise it gives 0, so the get-or-create call below always finds an existing record.
		/// </summary>
		float CalculatePreviousPercentageForMission (Mission missionConfig)
		{
			float previousPercentage = 0;
			if (missionsSaveGame.ExistCharacterMissionAnimationProgress (missionConfig.id)) {
				CharacterMissionAnimationProgress characterProgress = missionsSaveGame.GetOrCreateCharacterMissionAnimationProgress (missionConfig.id);
				previousPercentage = characterProgress.actualPercentageProgress;
			} else {
				previousPercentage = 0;
			}
			return previousPercentage;
		}

		/// <summary>
		/// Copies type, color, count and icon from each config entry, skipping null entries.
		/// </summary>
		List<CollectTileData> GenerateMissionTileDataCollectFromConfig (List<CollectTileConfig> tileTypesToCollect)
		{
			if (tileTypesToCollect == null) {
				return null;
			}
			List<CollectTileData> missionTileDataCollectList = new List<CollectTileData> ();
			CollectTileConfig collectConfig;
			CollectTileData collectTileData;
			for (int i = 0; i < tileTypesToCollect.Count; i++) {
				collectConfig = tileTypesToCollect [i];
				if (collectConfig == null) {
					continue;
				}
				collectTileData = new CollectTileData (collectConfig.tileType, collectConfig.color, collectConfig.count);
				collectTileData.icon = collectConfig.icon;
				missionTileDataCollectList.Add (collectTileData);
			}
			return missionTileDataCollectList;
		}

		/// <summary>
		/// Reverse of the config conversion for save slots: copies type, color and count, and icons
		/// are not carried over.
		/// </summary>
		List<CollectTileSlot> GenerateCollectTileSlotsFromMissionTilesDataCollect (List<CollectTileData> missionTileDataCollectList)
		{
			if (missionTileDataCollectList == null) {
				return null;
			}
			List<CollectTileSlot> collectTileSlotList = new List<CollectTileSlot> ();
			CollectTileSlot collectTileSlot;
			CollectTileData missionTileDataCollect;
			for (int i = 0; i < missionTileDataCollectList.Count; i++) {
				missionTileDataCollect = missionTileDataCollectList [i];
				if (missionTileDataCollect == null) {
					continue;
				}
				collectTileSlot = new CollectTileSlot ();
				collectTileSlot.tileType = missionTileDataCollect.tileType;
				collectTileSlot.color = missionTileDataCollect.color;
				collectTileSlot.count = missionTileDataCollect.count;
				collectTileSlotList.Add (collectTileSlot);
			}
			return collectTileSlotList;
		}

		List<CollectTileData> GenerateCollectTileDatasFromCollecTileSlots (List<CollectTileSlot> missionTileSlotList)
		{
			if (missionTileSlotList == null) {
				return null;
			}
			List<CollectTileData> missionTileDataCollectList = new List<CollectTileData> ();
			CollectTileSlot missionTileSlot;
			CollectTileData tileDataCollect;
			for (int i = 0; i < missionTileSlotList.Count; i++) {
				missionTileSlot = missionTileSlotList [i];
				if (missionTileSlot == null) {
					continue;
				}
				tileDataCollect = new CollectTileData (missionTileSlot.tileType, missionTileSlot.color, missionTileSlot.count);
				missionTileDataCollectList.Add (tileDataCollect);
			}
			return missionTileDataCollectList;
		}

		/// <summary>
		/// A null tile list, from the filter's null inputs, leaves the saved counts untouched.
		/// </summary>
		void AddTilesCollectedToMission (string missionId, List<CollectTileData> tilesColleted)
		{
			List<CollectTileSlot> tilesColletedSlots = GenerateCollectTileSlotsFromMissionTilesDataCollect (tilesColleted);
			if (tilesColletedSlots == null) {
				return;
			}
			missionsSaveGame.AddTilesCollectedToMission (missionId, tilesColletedSlots);
		}

		/// <summary>
		/// Filters collected tiles against a mission's targets by type. A tile whose type has a
		/// non-zero target color must match that color, and is kept with the target's color. Tiles
		/// of a type the mission does not list get color 0 and pass through. For example, with a
		/// target of type 2 in color 5: (2, 5, 3) is kept, (2, 4, 1) is dropped, and (7, 3, 2)
		/// becomes (7, 0, 2).
		/// </summary>
		List<CollectTileData> GenerateValidCollectTileDatas (List<CollectTileData> tilesColleted, List<CollectTileData> targetTilesToCollect)
		{
			if (tilesColleted == null || targetTilesToCollect == null) {
				return null;
			}
			List<CollectTileData> validTilesList = new List<CollectTileData> ();
			CollectTileData tileCollected;
			CollectTileData tileDataCollect;
			int validColor;
			for (int i = 0; i < tilesColleted.Count; i++) {
				tileCollected = tilesColleted [i];
				if (tileCollected == null) {
					continue;
				}
				validColor = GetColorFromType (targetTilesToCollect, tileCollected.tileType);
				if (validColor != 0 && validColor != tileCollected.color) {
					continue;
				}
				tileDataCollect = new CollectTileData (tileCollected.tileType, validColor, tileCollected.count);
				validTilesList.Add (tileDataCollect);
			}
			return validTilesList;
		}

		/// <summary>
		/// Scans the whole list without stopping, so when several targets share a type, the last
		/// one's color wins. No match gives 0.
		/// </summary>
		private int GetColorFromType (List<CollectTileData> targetTilesTo, int tileType)
		{
			int color = 0;
			CollectTileData tile;

			for (int i = 0; i < targetTilesTo.Count; i++) {
				tile = targetTilesTo [i];
				if (tile.tileType == tileType) {
					color = tile.color;
				}
			}
			return color;
		}

		private List<CharacterLevelMissionData> GetCachedActiveMissions (string chapterName)
		{
			List<CharacterLevelMissionData> activeMissions;
			// TryGetValue leaves the out value null when the chapter is missing, so absent and
			// cleared chapters look the same to callers.
			activeMissionsByChapter.TryGetValue (chapterName, out activeMissions);
			return activeMissions;
		}

		private void SetCachedActiveMissions (string chapterName, List<CharacterLevelMissionData> activeMissions)
		{
			if (activeMissionsByChapter.ContainsKey (chapterName)) {
				activeMissionsByChapter [chapterName] = activeMissions;
			} else {
				activeMissionsByChapter.Add (chapterName, activeMissions);
			}
		}

		#endregion
	
		#region COROUTINES
		/// <summary>
		/// Polls once per frame until the configuration reference is present, then opens the
		/// component for queries.
		/// </summary>
		private IEnumerator CheckReady ()
		{
			// Clears the flag first, so queries made during a re-initialisation fall back to their
			// not-ready results until the check passes again.
			ready = false;
			while (!IsReady()) {
				yield return null;
			}
			ready = true;
		}
		#endregion
	
		#region HELPERS
		private bool IsReady ()
		{
			return (missionsConfig != null);
		}
		#endregion
	
	}
}
