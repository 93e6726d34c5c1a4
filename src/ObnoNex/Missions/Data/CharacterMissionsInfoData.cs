/*
 * Three field-only classes carry mission data with no behaviour of their own: a per-character
 * summary with display text, icons, state and level progress; the text, audio and prefab details
 * of a mission activation; and the outcome of a collected mission with XP figures, a level-up flag
 * and rewards.
 */
namespace ObnoNex.Missions.Data
{	
	using System.Collections.Generic;
	using UnityEngine;

	public class CharacterMissionsInfoData
	{
		public string nameToShow;
		public string characterName;
		public string characterKey;
		public string chapterName;
		public string iconUnlocked;
		public string iconLocked;
		public string iconUnknown;
		public string textForActivate;
		public CharacterMissionsState state;
		public string infoText;
		
		public int level;
		public int currentXP;
		public int totalXP;

	}
	
	public class MissionActivationInfo
	{
		public string id;
		public int activationLevelNumber;
		public string activationText;
		public string activationAudioVO;
		public string activationCharacterPrefabBundle;
		public string activationCharacterPrefabName;
	}

	public class CollectedMissionInfo
	{
		public string missionId;
		public int characterLevel;
		public string characterBio;
		public int currentXP;
		public int rewardXP;
		public int targetXP;
		
		public string characterName;
		public string characterKey;
		public string chapterName;
		
		/// <summary>
		/// Stored as given; nothing in this class derives it from the XP fields.
		/// </summary>
		public bool levelUp;
		
		public string characterPrefabBundle;
		public string characterPrefabName;
		
		public List<Core.Json.MissionReward> rewards;
	}
}
