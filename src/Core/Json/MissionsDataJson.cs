/*
 * Serializable mission data: per-character mission pools, each holding the character's name, key,
 * map and bay icons, bundle and prefab names for three pop-ups, and its chapters of missions, plus
 * a list of bonus levels in maps. Header attributes only label the lists in the Unity inspector.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Core.Json
{
    [Serializable]
    public class MissionsDataJson
    {
        [Header("Mission levels per Characters")]
        public List<PoolCharacterMission> poolCharacterMission;
        [Header("Bonus levels in Maps")]
        public List<BonusLevelInfo> bonusLevels;
    }

    [Serializable]
    public class PoolCharacterMission
    {
        public string characterName;
        public string characterKey;
        public string mapIcon;
        public string droidBayLockedIcon;
        public string droidBayUnlockedIcon;
        public string characterPrefabBundleForDialogPopUp;
        public string characterPrefabNameForDialogPopUp;
        public string characterPrefabBundleForDetailPopUp;
        public string characterPrefabNameForDetailPopUp;
        public string characterPrefabBundleForProgressPopUp;
        public string characterPrefabNameForProgressPopUp;
        public List<ChapterMissions> chapters;
        public bool forceUnknown;

    }

}
