/*
 * Serializable mission configuration: a chapter groups per-level mission sets, and each level
 * holds progress, expert and collect-tile missions plus a target XP and rewards. The three mission
 * kinds share the Mission base (id, texts, activation level, XP and rewards) and differ only in
 * their target fields. Text getters return null for a null or empty key and otherwise look the key
 * up through the localization object of the DordaTo singleton, so that singleton must exist when
 * they are called.
 */
namespace Core.Json
{
    using System.Collections.Generic;
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;

    [System.Serializable]
    public class ChapterMissions
    {
        public string chapterName;
        public List<LevelMissions> levelMissions;
        
        public string textForActivate;
        /// <summary>
        /// Stays -1 unless the serialized data supplies a value.
        /// </summary>
        public int levelNumberToActivate = -1;
        public string GetTextForActivate()
        {
            if (string.IsNullOrEmpty(textForActivate))
                return null;
            
            return Singleton<DordaTo>.Instance.localization.Get(textForActivate);
        }
    }


    [System.Serializable]
    public class LevelMissions
    {
        public List<ProgressMission> progressMissions;
        public List<ExpertMission> expertMissions;
        public List<CollectTileMission> collectTileMissions;
        public int targetXP;
        public List<MissionReward> rewards;
    }

    [System.Serializable]
    public class Mission
    {
        public string id;
        public string description;
        public int activationLevelNumber;
        public string activationText;
        public string activationAudioVO;

        public int rewardXp;
        public List<MissionReward> rewards;

        public string GetDescription()
        {
            if (string.IsNullOrEmpty(description))
                return null;

            return Singleton<DordaTo>.Instance.localization.Get(description);
        }

        public string GetActivationText()
        {
            // Follows the same empty-key rule as GetDescription, so an unset activation text
            // yields null instead of a localization lookup.
            if (string.IsNullOrEmpty(activationText))
            {
                return null;
            }


            return Singleton<DordaTo>.Instance.localization.Get(activationText);
        }
    }

    [System.Serializable]
    public class ProgressMission : Mission
    {
        public int targetLevelNumber;
    }

    [System.Serializable]
    public class ExpertMission : Mission
    {
        /// <summary>
        /// Expert and collect-tile missions take a list of level numbers, whereas a progress
        /// mission takes a single one.
        /// </summary>
        public List<int> targetLevelNumbers;
    }

    [System.Serializable]
    public class CollectTileMission : Mission
    {
        public List<int> targetLevelNumbers;
        public List<CollectTileConfig> tileTypesToCollect;
    }

    [System.Serializable]
    public class MissionReward
    {
        [PossibleRewards]
        public string name;
        public int quantity;
        public FamilyRewards family;
    }

    [System.Serializable]
    public class CollectTileConfig
    {
        [TileType]
        public int tileType;
        [Colors]
        public int color;
        public int count;
        public string icon;
    }
}
