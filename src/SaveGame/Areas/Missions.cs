/*
 * Stores mission progress for one save slot: per character and chapter it keeps XP per finished
 * level, shown dialogue ids, album flags and active chapters, plus flat lists of collected and
 * processed mission ids, per-mission button animation state and per-mission tile tallies. The
 * constructor can replace slot.missions with data from a parsed JSON dictionary. Character,
 * chapter and tile lookups run through private Get helpers that match names case-insensitively and
 * skip null or unnamed entries. GetOrCreate wrappers append a new record when a lookup finds none,
 * so writers create records lazily. Getters return the slot's own list references, so callers that
 * change a returned list change the saved data.
 */
namespace SaveGame.Areas
{
	using SaveGame;
	using SaveGame.Slots;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	/// <summary>
	/// Facade over the mission part of an ObbeNia; all reads and writes go through slot.missions, so
	/// the slot passed in is the one this class updates.
	/// </summary>
	public class Missions
	{
		/// <summary>
		/// Holds all mission state through its missions field; most public methods return a default
		/// when it or missions is null.
		/// </summary>
		private SaveGame.Slots.ObbeNia slot;
		/// <summary>
		/// With a null jsonDict the slot's current missions are kept untouched.
		/// </summary>
		public Missions( SaveGame.Slots.ObbeNia slot, Dictionary<string, object> jsonDict )
		{
			this.slot = slot;
			if (jsonDict == null)
				return;
			// The Dictionary indexer throws if the "missions" key is absent; a value that is not a
			// dictionary becomes null through "as" and leaves current data in place.
			Deserialize(jsonDict["missions"] as Dictionary<string, object>);
		}
		private void Deserialize( Dictionary<string, object> missions )
		{
			if (missions == null)
				return;
			// Turns the already-parsed dictionary back into JSON text so JsonFx can map it onto
			// the typed MissionsSlot, which then replaces slot.missions as a whole.
			string json = JsonFx.Json.JsonWriter.Serialize(missions);
			slot.missions = JsonFx.Json.JsonReader.Deserialize<MissionsSlot>(json);
		}
		/// <summary>
		/// Appends one XP entry per call with no duplicate check, so reporting the same level twice
		/// counts it twice; for example, rewards 50 then 30 give [50, 30].
		/// </summary>
		public void SaveFinishedMissionLevel( string chapterName , string characterName , int rewardXP )
		{
			CharacterChapterMissionSlot slot = GetOrCreateCharacterChapterMission(chapterName , characterName);
			if (slot == null)
				return;
			slot.levelsAchievedXP.Add( rewardXP );
		}
		public void SaveDialogueShown( string chapterName , string characterName , string missionId )
		{
			CharacterChapterMissionSlot slot = GetOrCreateCharacterChapterMission(chapterName , characterName);
			if (slot == null)
				return;
			// Ids are appended without a duplicate check, unlike the collected and processed id
			// lists below.
			slot.dialoguesShownId.Add( missionId );
		}
		/// <summary>
		/// Null stands for no slot, no missions or no record for the pair; the XP helpers below
		/// read it as zero.
		/// </summary>
		public List<int> GetCharacterLevelsAchievedXP( string chapterName , string characterName )
		{
			if (slot == null || slot.missions == null)
				return null;
			CharacterChapterMissionSlot chapterSlot = GetCharacterChapterMission(chapterName , characterName);
			if (chapterSlot == null)
				return null;
			return chapterSlot.levelsAchievedXP;
		}
		/// <summary>
		/// Sums the per-level entries; [50, 30] gives 80, and a missing record gives 0.
		/// </summary>
		public int GetCharacterCurrentAchievedXP( string chapterName , string characterName )
		{
			List<int> levels = GetCharacterLevelsAchievedXP(chapterName , characterName);
			if (levels == null)
				return 0;
			int totalAchievedXP = 0;
			for (int i = 0; i < levels.Count; i++)
			{
				totalAchievedXP += levels[ i ];
			}
			return totalAchievedXP;
		}
		public List<string> GetCharacterDialoguesShownIds( string chapterName , string characterName )
		{
			if (slot == null || slot.missions == null)
				return null;
			CharacterChapterMissionSlot chapterSlot = GetCharacterChapterMission(chapterName , characterName);
			if (chapterSlot == null)
				return null;
			return chapterSlot.dialoguesShownId;
		}
		/// <summary>
		/// Counts XP entries, so it equals the number of SaveFinishedMissionLevel calls for the
		/// pair.
		/// </summary>
		public int GetCharacterFinishedMissionsCount( string chapterName , string characterName )
		{
			List<int> levels = GetCharacterLevelsAchievedXP(chapterName , characterName);
			if (levels == null)
				return 0;
			return levels.Count;
		}
		/// <summary>
		/// The character is matched case-insensitively, but the chapter uses List.Contains, an
		/// exact, case-sensitive match.
		/// </summary>
		public bool IsActiveCharacterMissions( string chapterName , string characterName )
		{
			CharacterMissionSlot chapterMissionSlot = GetCharacterMission(characterName);
			if (chapterMissionSlot == null)
				return false;
			List<string> activeChapters = chapterMissionSlot.activeChapters;
			if (activeChapters == null)
				return false;
			return activeChapters.Contains(chapterName);
		}
		/// <summary>
		/// Adds the chapter again on repeated calls; IsActiveCharacterMissions still answers true.
		/// </summary>
		public void ActivateCharacterMissions( string chapterName , string characterName )
		{
			CharacterMissionSlot chapterMissionSlot = GetOrCreateCharacterMission(characterName);
			if (chapterMissionSlot == null)
				return;
			chapterMissionSlot.activeChapters.Add(chapterName);
		}
		/// <summary>
		/// This getter and the three that follow return the stored list itself, or null when the
		/// slot or missions is absent.
		/// </summary>
		public List<string> GetCollectedMissionIds()
		{
			if (slot == null || slot.missions == null)
				return null;
			return slot.missions.collectedMissionIds;
		}
		public List<string> GetProcessedActiveMissionIds()
		{
			if (slot == null || slot.missions == null)
				return null;
			return slot.missions.processedActiveMissionIds;
		}
		public List<string> GetProcessedCompletedMissionIds()
		{
			if (slot == null || slot.missions == null)
				return null;
			return slot.missions.processedCompletedMissionIds;
		}
		public List<CharacterMissionAnimationProgress> GetAnimatedButtonMissionProgress()
		{
			if (slot == null || slot.missions == null)
				return null;
			return slot.missions.characterMissionsAnimationProgress;
		}
		/// <summary>
		/// Exact, case-sensitive match; an absent list counts as not collected.
		/// </summary>
		public bool IsMissionCollected( string missionId )
		{
			List<string> collectedMissionIds = GetCollectedMissionIds();
			if (collectedMissionIds == null)
				return false;
			return collectedMissionIds.Contains(missionId);
		}
		public bool IsProcessedActiveMission( string missionId )
		{
			List<string> processedActiveMissionIds = GetProcessedActiveMissionIds();
			if (processedActiveMissionIds == null)
				return false;
			return processedActiveMissionIds.Contains(missionId);
		}
		public bool IsProcessedCompletedMission( string missionId )
		{
			List<string> processedCompletedMissionIds = GetProcessedCompletedMissionIds();
			if (processedCompletedMissionIds == null)
				return false;
			return processedCompletedMissionIds.Contains(missionId);
		}
		/// <summary>
		/// True only when an entry with this id has progress of at least 1; for example, 0.99 gives
		/// false, and an id with no entry gives false.
		/// </summary>
		public bool IsMissionButtonCompletlyAnimated( string missionId )
		{
			List<CharacterMissionAnimationProgress> progressObjs = GetAnimatedButtonMissionProgress();
			if (progressObjs == null)
				return false;
			foreach (CharacterMissionAnimationProgress progressObj in progressObjs)
			{
				if (string.Equals(progressObj.animatedButtonMissionId , missionId) && progressObj.actualPercentageProgress >= 1)
					return true;
			}
			return false;
		}
		/// <summary>
		/// The membership check comes first, so each id is stored once; the list is created on
		/// first use.
		/// </summary>
		public void SaveCollectedMissionId( string missionId )
		{
			if (slot == null || slot.missions == null)
				return;
			if (!IsMissionCollected(missionId))
			{
				if (slot.missions.collectedMissionIds == null)
					slot.missions.collectedMissionIds = new List<string>();
				slot.missions.collectedMissionIds.Add(missionId);
			}
		}
		public void SaveProcessedActiveMissionId( string missionId )
		{
			if (slot == null || slot.missions == null)
				return;
			if (!IsProcessedActiveMission(missionId))
			{
				if (slot.missions.processedActiveMissionIds == null)
					slot.missions.processedActiveMissionIds = new List<string>();
				slot.missions.processedActiveMissionIds.Add(missionId);
			}
		}
		public void SaveProcessedCompletedMissionId( string missionId )
		{
			if (slot == null || slot.missions == null)
				return;
			if (!IsProcessedCompletedMission(missionId))
			{
				if (slot.missions.processedCompletedMissionIds == null)
					slot.missions.processedCompletedMissionIds = new List<string>();
				slot.missions.processedCompletedMissionIds.Add(missionId);
			}
		}
		/// <summary>
		/// GetOrCreate returns the stored entry, which is updated in place, or a detached new one,
		/// which is appended only if no entry has this id. Progress is overwritten, not added: 0.4
		/// then 1 leaves 1, and the button then counts as fully animated.
		/// </summary>
		public void SaveAnimatedButtonMissionId( string missionId , float progress )
		{
			if (slot == null || slot.missions == null)
				return;
			CharacterMissionAnimationProgress missionAnimationProgress = GetOrCreateCharacterMissionAnimationProgress(missionId);
			missionAnimationProgress.actualPercentageProgress = progress;
			if (slot.missions.characterMissionsAnimationProgress == null)
				slot.missions.characterMissionsAnimationProgress = new List<CharacterMissionAnimationProgress>();
			if (!ExistCharacterMissionAnimationProgress(missionId))
				slot.missions.characterMissionsAnimationProgress.Add(missionAnimationProgress);
		}
		/// <summary>
		/// Follows the same pattern as SaveAnimatedButtonMissionId, so the appear flag and the
		/// progress share one entry per mission id.
		/// </summary>
		public void SavePlayerAppearAnimatioForMissionId( string missionId )
		{
			if (slot == null || slot.missions == null)
				return;
			CharacterMissionAnimationProgress missionAnimationProgress = GetOrCreateCharacterMissionAnimationProgress(missionId);
			missionAnimationProgress.hasShownInitialAppear = true;
			if (slot.missions.characterMissionsAnimationProgress == null)
				slot.missions.characterMissionsAnimationProgress = new List<CharacterMissionAnimationProgress>();
			if (!ExistCharacterMissionAnimationProgress(missionId))
				slot.missions.characterMissionsAnimationProgress.Add(missionAnimationProgress);
		}
		/// <summary>
		/// Uses string.Equals, which is exact and case-sensitive.
		/// </summary>
		public bool ExistCharacterMissionAnimationProgress( string id )
		{
			List<CharacterMissionAnimationProgress> missionProgressObjs = GetAnimatedButtonMissionProgress();
			if (missionProgressObjs == null)
				return false;
			foreach (CharacterMissionAnimationProgress missionProgressObj in missionProgressObjs)
			{
				if (string.Equals(missionProgressObj.animatedButtonMissionId , id))
					return true;
			}
			return false;
		}
		/// <summary>
		/// A new entry is not put in the list here; SaveAnimatedButtonMissionId and
		/// SavePlayerAppearAnimatioForMissionId add it when no entry exists.
		/// </summary>
		public CharacterMissionAnimationProgress GetOrCreateCharacterMissionAnimationProgress( string id )
		{
			List<CharacterMissionAnimationProgress> missionProgressObjs = GetAnimatedButtonMissionProgress();
			if (missionProgressObjs == null)
				return new CharacterMissionAnimationProgress(id , 0);
			foreach (CharacterMissionAnimationProgress missionProgressObj in missionProgressObjs)
			{
				if (string.Equals(missionProgressObj.animatedButtonMissionId , id))
					return missionProgressObj;
			}
			return new CharacterMissionAnimationProgress(id , 0);
		}
		/// <summary>
		/// Compares names exactly with ==, unlike the case-insensitive helpers. It returns the flag
		/// of the first matching chapter under any character with this name, and false when nothing
		/// matches.
		/// </summary>
		public bool IsCharacterUnlockedInDroidBay( string character , string chapterName )
		{
			for (int i = 0; i < slot.missions.charactersMissions.Count; i++)
			{
				if (slot.missions.charactersMissions[ i ].characterName == character)
				{
					for (int j = 0; j < slot.missions.charactersMissions[ i ].chapters.Count; j++)
					{
						if (slot.missions.charactersMissions[ i ].chapters[ j ].chapterName == chapterName)
							return slot.missions.charactersMissions[ i ].chapters[ j ].wasUnlockedInDroidBay;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Current tallies; compare them with GetPreviousTilesCollectedForMission to see what the
		/// latest add changed.
		/// </summary>
		public List<CollectTileSlot> GetTilesCollectedForMission( string missionId )
		{
			MissionCollectTile missionTilesCollected = GetMissionTileCollected(missionId);
			if (missionTilesCollected == null)
				return null;
			return missionTilesCollected.tilesCollected;
		}
		/// <summary>
		/// Snapshot taken just before the latest AddTilesCollectedToMission merge.
		/// </summary>
		public List<CollectTileSlot> GetPreviousTilesCollectedForMission( string missionId )
		{
			MissionCollectTile missionTilesCollected = GetMissionTileCollected(missionId);
			if (missionTilesCollected == null)
				return null;
			return missionTilesCollected.previousTilesCollected;
		}
		/// <summary>
		/// Saves a copy of the current tallies as the previous snapshot, then merges each incoming
		/// tile into the current list. When the mission has no tallies yet, the incoming list
		/// becomes the tally itself and the snapshot is empty.
		/// </summary>
		public void AddTilesCollectedToMission( string missionId , List<CollectTileSlot> tilesCollectedToAdd )
		{
			MissionCollectTile missionTilesCollected = GetOrCreateMissionTileCollected(missionId);
			if (missionTilesCollected == null)
				return;
			List<CollectTileSlot> TilesCollected = missionTilesCollected.tilesCollected;
			if (TilesCollected == null || TilesCollected.Count == 0)
				missionTilesCollected.tilesCollected = tilesCollectedToAdd;
			// Copies field by field so later count changes on the live tiles leave the snapshot as
			// it was.
			List<CollectTileSlot> copy = new List<CollectTileSlot>();
			for (int i = 0; i < TilesCollected.Count; i++)
			{
				CollectTileSlot tile = TilesCollected[ i ];
				if (tile == null)
					continue;
				CollectTileSlot cpTile = new CollectTileSlot();
				cpTile.tileType = tile.tileType;
				cpTile.color = tile.color;
				cpTile.count = tile.count;
				copy.Add(cpTile);
			}
			missionTilesCollected.previousTilesCollected = copy;
			// A new tile only raises an existing entry of the same type and colour and is dropped
			// otherwise. For example, current {type 3, colour 2, count 5} plus {3, 2, 4} gives 9
			// with a previous count of 5, while {7, 1, 1} is ignored.
			for (int i = 0; i < tilesCollectedToAdd.Count; i++)
			{
				CollectTileSlot tileToAdd = tilesCollectedToAdd[ i ];
				if (tileToAdd == null)
					continue;
				AddTilesCollectedToTilesCollection(TilesCollected , tileToAdd.tileType , tileToAdd.color , tileToAdd.count);
			}
		}
		/// <summary>
		/// Both names are compared in lower case; null or unnamed chapters are skipped, and the
		/// first match wins.
		/// </summary>
		public CharacterChapterMissionSlot GetCharacterChapterMission( string chapterName , string characterName )
		{
			if (slot == null || string.IsNullOrEmpty(chapterName) || string.IsNullOrEmpty(characterName))
				return null;
			CharacterMissionSlot CharacterMission = GetCharacterMission(characterName);
			if (CharacterMission == null)
				return null;
			List<CharacterChapterMissionSlot> chapters = CharacterMission.chapters;
			if (chapters == null)
				return null;
			for (int i = 0; i < chapters.Count; i++)
			{
				CharacterChapterMissionSlot chapter = chapters[ i ];
				if (chapter == null || string.IsNullOrEmpty(chapter.chapterName))
					continue;
				if (chapter.chapterName.ToLower() == chapterName.ToLower())
					return chapter;
			}
			return null;
		}
		public void SaveCharacterUnlockedInAlbum( string chapterName , string characterName )
		{
			CharacterChapterMissionSlot chapterMissionSlot = GetOrCreateCharacterChapterMission(chapterName , characterName);
			if (chapterMissionSlot == null)
				return;
			chapterMissionSlot.wasUnlockedInAlbum = true;
		}
		/// <summary>
		/// Sets its own flag and leaves wasUnlockedInAlbum as it is, so a chapter can carry both
		/// flags.
		/// </summary>
		public void SaveCharacterLockedInAlbum( string chapterName , string characterName )
		{
			CharacterChapterMissionSlot chapterMissionSlot = GetOrCreateCharacterChapterMission(chapterName , characterName);
			if (chapterMissionSlot == null)
				return;
			chapterMissionSlot.wasLockedInAlbum = true;
		}
		/// <summary>
		/// Lower-cases both names before comparing and returns the first match, skipping null or
		/// unnamed entries.
		/// </summary>
		private CharacterMissionSlot GetCharacterMission( string characterName )
		{
			if (slot == null || string.IsNullOrEmpty(characterName))
				return null;
			List<CharacterMissionSlot> charactersMissions = slot.missions.charactersMissions;
			if (charactersMissions == null)
				return null;
			for (int i = 0; i < charactersMissions.Count; i++)
			{
				CharacterMissionSlot charecterMission = charactersMissions[ i ];
				if (charecterMission == null || string.IsNullOrEmpty(charecterMission.characterName))
					continue;
				if (charecterMission.characterName.ToLower() == characterName.ToLower())
					return charecterMission;
			}
			return null;
		}

		/// <summary>
		/// Keeps the name's casing as given and does no duplicate check;
		/// GetOrCreateCharacterMission searches before calling it.
		/// </summary>
		private CharacterMissionSlot AddCharacterMission( string characterName )
		{
			CharacterMissionSlot charecterMission = new CharacterMissionSlot();
			charecterMission.characterName = characterName;
			slot.missions.charactersMissions.Add(charecterMission);
			return charecterMission;
		}
		/// <summary>
		/// Creates the character record first when it is missing, then appends the chapter under
		/// it.
		/// </summary>
		private CharacterChapterMissionSlot AddCharacterChapterMission( string characterName , string chapterName )
		{
			CharacterMissionSlot characterMission = GetOrCreateCharacterMission(characterName);
			if (characterMission == null)
				return null;
			CharacterChapterMissionSlot chapter = new CharacterChapterMissionSlot();
			chapter.chapterName = chapterName;
			characterMission.chapters.Add(chapter);
			return chapter;
		}
		private CharacterMissionSlot GetOrCreateCharacterMission( string characterName )
		{
			CharacterMissionSlot charecterMission = GetCharacterMission(characterName);
			if (charecterMission == null)
				charecterMission = AddCharacterMission(characterName);
			return charecterMission;
		}
		private CharacterChapterMissionSlot GetOrCreateCharacterChapterMission( string chapterName , string characterName )
		{
			CharacterChapterMissionSlot chapterMissionSlot = GetCharacterChapterMission(chapterName , characterName);
			if (chapterMissionSlot == null)
				chapterMissionSlot = AddCharacterChapterMission(characterName , chapterName);
			return chapterMissionSlot;
		}
		private MissionCollectTile GetOrCreateMissionTileCollected( string missionId )
		{
			MissionCollectTile missionTilesCollected = GetMissionTileCollected(missionId);
			if (missionTilesCollected == null)
				missionTilesCollected = AddMissionTileCollected(missionId);
			return missionTilesCollected;
		}
		/// <summary>
		/// Besides the search, it gives every scanned entry with a null tilesCollected an empty
		/// list, so callers can rely on a non-null list on any entry it returns.
		/// </summary>
		private MissionCollectTile GetMissionTileCollected( string missionId )
		{
			if (slot == null || string.IsNullOrEmpty(missionId))
				return null;
			List<MissionCollectTile> missionsTilesCollected = slot.missions.missionsTilesCollected;
			if (missionsTilesCollected == null)
				return null;
			for (int i = 0; i < missionsTilesCollected.Count; i++)
			{
				MissionCollectTile tilesCollected = missionsTilesCollected[ i ];
				if (tilesCollected == null || string.IsNullOrEmpty(tilesCollected.missionId))
					continue;
				if (tilesCollected.tilesCollected == null)
					tilesCollected.tilesCollected = new List<CollectTileSlot>();
				if (tilesCollected.missionId.ToLower() == missionId.ToLower())
					return tilesCollected;
			}
			return null;
		}
		/// <summary>
		/// Appends without a duplicate check; GetOrCreateMissionTileCollected searches first.
		/// </summary>
		private MissionCollectTile AddMissionTileCollected( string missionId )
		{
			MissionCollectTile missionCollectTile = new MissionCollectTile();
			missionCollectTile.missionId = missionId;
			slot.missions.missionsTilesCollected.Add(missionCollectTile);
			return missionCollectTile;
		}
		/// <summary>
		/// Colour 0 matches any colour of the given type. Only the first matching entry is raised,
		/// and no match changes nothing. For example, [{1, colour 4, 2}, {1, colour 5, 3}] plus
		/// type 1, colour 0, count 2 gives 4 on the first entry.
		/// </summary>
		private void AddTilesCollectedToTilesCollection( List<CollectTileSlot> tilesCollected , int tileType , int tileColor , int count )
		{
			if (tilesCollected == null)
				return;
			for (int i = 0; i < tilesCollected.Count; i++)
			{
				CollectTileSlot tile = tilesCollected[ i ];
				if (tile == null)
					continue;
				if (tile.tileType == tileType)
				{
					if (tileColor == 0 || tile.color == tileColor)
					{
						tile.count += count;
						break;
					}
				}
			}
		}
	}
}
