using System.Collections.Generic;

namespace ObnoNex.Missions.Data
{
    /// <summary>
    /// Class representing CHARACTER_MISSION mission from the server.
    /// </summary>
    public abstract class CharacterLevelMissionData
    {
        public string id;
        public string description;
        public string icon;
        public string chapterName;
        public string characterName;
        public int characterLevel;
        public CharacterLevelMissionType type;
        public int rewardXP;
        public float percentagePrevious;    // Percentage when first asking for the mission level and it was at this percentage
        public float percentageCompleted;   // Percentage of all levels covered for this kind of mission

        public abstract List<int> GetLevelNumbersToGo();
    }

    // ------------------------------ PROGRESS MISSIONS ------------------------------
    public class CharacterLevelProgressMissionData : CharacterLevelMissionData
    {
        public int levelTarget;

        public override List<int> GetLevelNumbersToGo()
        {
             // A new single-item list is built on each call.
             return new List<int>() { levelTarget };
        }
    }

    // ------------------------------ COLLECT TILES MISSIONS ------------------------------
    public class CharacterLevelCollectTileMissionData : CharacterLevelMissionData
    {
        public List<int> levelTargets;
        public List<CollectTileData> tileTypesToCollect;
        public List<CollectTileData> previousTileTypesCollected; // The tiles the user had collected at the beginning
        public List<CollectTileData> tileTypesCollected;         // The actual tiles the user has collected

        // Collected on the UI, not by the server
        public List<int> levelNumbersToGo;

        public override List<int> GetLevelNumbersToGo()
        {
            // Returns the stored list itself, so callers that change it change the mission data.
            return levelNumbersToGo;
        }
    }

    // ------------------------------ EXPERT MISSIONS ------------------------------
    public class CharacterLevelExpertMissionData : CharacterLevelMissionData
    {
        public List<int> levelTargets;          // All of these have to be done
        public List<int> remainlevelTargets;    // These are level that we do not know, we have to ask!

        public override List<int> GetLevelNumbersToGo()
        {
            // Returns the stored list itself, not a copy.
            return remainlevelTargets;
        }
    }
}
