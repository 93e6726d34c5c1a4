/*
 * Wraps the analytics section of a save slot: the constructor copies values out of a parsed JSON
 * dictionary into slot.analytics, and the rest of the class reads and writes that same object
 * directly, so there is no separate cache to keep in step. Per-level difficulty tiers, executed
 * step timings and FTUE button counts are kept as lists keyed by strings built from chapter,
 * progression, level and similar inputs; lookups scan those lists linearly, and setters update the
 * first match or append a new entry. Absent entries read as 0 or false.
 */
using SaveGame.Slots;
using System.Collections.Generic;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
    public class Analytics
    {
        /// <summary>
        /// Save slot whose analytics object every property and method here reads and mutates.
        /// </summary>
        private ObbeNia slot;

        /// <summary>
        /// With a null dictionary only the slot is stored, so slot.analytics keeps whatever it
        /// already held; otherwise the analytics key must be present, since the indexer throws when
        /// it is missing.
        /// </summary>
        public Analytics(ObbeNia slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;
            if (jsonDict == null)
                return;
            Deserialize(jsonDict["analytics"] as Dictionary<string, object>);
        }

        private void Deserialize(Dictionary<string, object> analytics)
        {
            // Each (int) or (bool) cast unboxes, so the stored value must be boxed as exactly that
            // type or an InvalidCastException is thrown.
            slot.analytics.lastLevelPlaying = (int)analytics["lastLevelPlaying"];
            slot.analytics.maxLevelPlaying = (int)analytics["maxLevelPlaying"];
            slot.analytics.overallTierTally = (int)analytics["overallTierTally"];
            slot.analytics.consecutiveFailCount = (int)analytics["consecutiveFailCount"];

            // The as casts yield null when the value is not exactly the expected array type, and
            // the helpers then return empty lists instead of failing.
            slot.analytics.levelPlayingTierSlots = DeserializeLevelTierSlots(analytics["levelPlayingTierSlots"] as Dictionary<string, object>[]);
            slot.analytics.levelWinTierSlots = DeserializeLevelTierSlots(analytics["levelWinTierSlots"] as Dictionary<string, object>[]);
            slot.analytics.levelsStepTiming = DeserializeStringList(analytics["levelsStepTiming"] as string[]);
            slot.analytics.ftueFinished = (bool)analytics["ftueFinished"];
            slot.analytics.ftueLevelButtonsTimes = DeserializeActionTimesSlot(analytics["ftueLevelButtonsTimes"] as Dictionary<string, object>[]);
            slot.analytics.ftuePlayButtonsTimes = DeserializeActionTimesSlot(analytics["ftuePlayButtonsTimes"] as Dictionary<string, object>[]);
            slot.analytics.ftueNextStep = (int)analytics["ftueNextStep"];
        }

        /// <summary>
        /// Builds one LevelTierSlot per entry from its levelTierKey and difficulty values; a null
        /// array gives an empty list.
        /// </summary>
        private List<LevelTierSlot> DeserializeLevelTierSlots(Dictionary<string, object>[] levelPlayingTierSlots)
        {
            if (levelPlayingTierSlots == null)
                return new List<LevelTierSlot>();
            List<LevelTierSlot> levelTierSlots = new List<LevelTierSlot>();
            LevelTierSlot levelTierSlot;
            foreach (Dictionary<string, object> tsData in levelPlayingTierSlots)
            {
                levelTierSlot = new LevelTierSlot((string)tsData["levelTierKey"], (int)tsData["difficulty"]);
                levelTierSlots.Add(levelTierSlot);
            }
            return levelTierSlots;
        }

        /// <summary>
        /// Copies the array into a new list so later appends do not touch the parsed data; null
        /// gives an empty list.
        /// </summary>
        private List<string> DeserializeStringList(string[] stringArray)
        {
            if (stringArray == null)
                return new List<string>();
            else
            {
                return new List<string>(stringArray);
            }
        }

        /// <summary>
        /// Same pattern as the tier list, reading actionKey and times for each ActionTimesSlot.
        /// </summary>
        private List<ActionTimesSlot> DeserializeActionTimesSlot(Dictionary<string, object>[] actionTimes)
        {
            if (actionTimes == null)
                return new List<ActionTimesSlot>();
            List<ActionTimesSlot> actionTimesSlots = new List<ActionTimesSlot>();
            ActionTimesSlot actionTimesSlot;
            foreach (Dictionary<string, object> tsData in actionTimes)
            {
                actionTimesSlot = new ActionTimesSlot((string)tsData["actionKey"], (int)tsData["times"]);
                actionTimesSlots.Add(actionTimesSlot);
            }
            return actionTimesSlots;
        }

        /// <summary>
        /// These properties pass straight through to slot.analytics with no validation, so any
        /// value, including negatives, is accepted.
        /// </summary>
        public int LastLevelPlaying
        {
            get { return slot.analytics.lastLevelPlaying; }
            set { slot.analytics.lastLevelPlaying = value; }
        }

        public int MaxLevelPlaying
        {
            get { return slot.analytics.maxLevelPlaying; }
            set { slot.analytics.maxLevelPlaying = value; }
        }

        public int OverallTierTally
        {
            get { return slot.analytics.overallTierTally; }
            set { slot.analytics.overallTierTally = value; }
        }

        public int ConsecutiveFailCount
        {
            get { return slot.analytics.consecutiveFailCount; }
            set { slot.analytics.consecutiveFailCount = value; }
        }

        #region LevelPlayingTierSlots

        /// <summary>
        /// Updates the difficulty of the matching entry in place or appends a new one, so this
        /// method never adds a second entry for a key. For chapter c1, progression main, level 3
        /// the key is c1_main_level_3.
        /// </summary>
        public void SetLevelPlayingTier(string chapter, string progression, int level, int difficulty)
        {
            string levelTierKey = GetLevelTierParam(chapter, progression, level);

            LevelTierSlot levelTier = GetLevelPlayingTierSlot(levelTierKey);
            if (levelTier != null)
                levelTier.difficulty = difficulty;
            else
                slot.analytics.levelPlayingTierSlots.Add(new LevelTierSlot(levelTierKey, difficulty));
        }

        /// <summary>
        /// Returns 0 when no entry exists for the key, which also covers a null list.
        /// </summary>
        public int GetLevelPlayingTier(string chapter, string progression, int level)
        {
            string levelTierKey = GetLevelTierParam(chapter, progression, level);
            LevelTierSlot levelTier = GetLevelPlayingTierSlot(levelTierKey);
            if (levelTier == null)
                return 0;
            return levelTier.difficulty;
        }

        /// <summary>
        /// Linear scan returning the first entry whose key matches exactly, or null when the list
        /// is null or has no match.
        /// </summary>
        private LevelTierSlot GetLevelPlayingTierSlot(string key)
        {
            if (slot.analytics.levelPlayingTierSlots == null)
                return null;
            LevelTierSlot levelTierSlot;
            for (int i = 0; i < slot.analytics.levelPlayingTierSlots.Count; i++)
            {
                levelTierSlot = slot.analytics.levelPlayingTierSlots[i];
                if (levelTierSlot.levelTierKey == key)
                    return levelTierSlot;
            }
            return null;
        }

        /// <summary>
        /// Key shared by the playing and win tier lists; since they are separate lists, the same
        /// key can hold different difficulties in each.
        /// </summary>
        private string GetLevelTierParam(string chapter, string progression, int level)
        {
            return chapter + "_" + progression + "_level_" + level;
        }

        #endregion

        #region LevelWinTierSlots

        /// <summary>
        /// Same upsert as SetLevelPlayingTier, but against levelWinTierSlots.
        /// </summary>
        public void SetLevelWinTier(string chapter, string progression, int level, int difficulty)
        {
            string levelTierKey = GetLevelTierParam(chapter, progression, level);

            LevelTierSlot levelTier = GetLevelWinTierSlot(levelTierKey);
            if (levelTier != null)
                levelTier.difficulty = difficulty;
            else
                slot.analytics.levelWinTierSlots.Add(new LevelTierSlot(levelTierKey, difficulty));
        }

        public int GetLevelWinTier(string chapter, string progression, int level)
        {
            string levelTierKey = GetLevelTierParam(chapter, progression, level);
            LevelTierSlot levelTier = GetLevelWinTierSlot(levelTierKey);
            if (levelTier == null)
                return 0;
            return levelTier.difficulty;
        }

        /// <summary>
        /// Counterpart of GetLevelPlayingTierSlot for the win list, with the same first-match and
        /// null rules.
        /// </summary>
        private LevelTierSlot GetLevelWinTierSlot(string key)
        {
            if (slot.analytics.levelWinTierSlots == null)
                return null;
            LevelTierSlot levelTierSlot;
            for (int i = 0; i < slot.analytics.levelWinTierSlots.Count; i++)
            {
                levelTierSlot = slot.analytics.levelWinTierSlots[i];
                if (levelTierSlot.levelTierKey == key)
                    return levelTierSlot;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Appends the key without checking for an existing one, so repeated calls store
        /// duplicates; IsExecutedStepTiming still just reports presence.
        /// </summary>
        public void SetExecutedStepTiming(string chapter, string progression, int level, int difficulty)
        {
            string stepTimingKey = GetStepTimingParam(chapter, progression, level, difficulty);
            slot.analytics.levelsStepTiming.Add(stepTimingKey);
        }

        /// <summary>
        /// True only if some stored key equals the built key exactly, so a different difficulty for
        /// the same level counts as not executed.
        /// </summary>
        public bool IsExecutedStepTiming(string chapter, string progression, int level, int difficulty)
        {
            if (slot.analytics.levelsStepTiming == null)
                return false;
            string stepTimingKey = GetStepTimingParam(chapter, progression, level, difficulty);
            for (int i = 0; i < slot.analytics.levelsStepTiming.Count; i++)
            {
                if (slot.analytics.levelsStepTiming[i] == stepTimingKey)
                    return true;
            }
            return false;
        }

        private string GetStepTimingParam(string chapter, string progression, int level, int difficulty)
        {
            // For c1, main, level 3, difficulty 2 this yields c1_main_level_3_tier_2.
            return chapter + "_" + progression + "_level_" + level + "_tier_" + difficulty;
        }

        /// <summary>
        /// Read and set directly on slot.analytics; the constructor fills it from the ftueFinished
        /// value.
        /// </summary>
        public bool FtueFinished
        {
            get { return slot.analytics.ftueFinished; }
            set { slot.analytics.ftueFinished = value; }
        }

        #region Ftue level buttons

        /// <summary>
        /// Overwrites the count stored for the key rather than adding to it; callers that want to
        /// increment must read it with GetFTUELevelButtonTimes first.
        /// </summary>
        public void SetFTUELevelButtonTimes(string objectName,int levelNumber, int times)
        {
            string actionKey = GetFTUELevelButtonParam(objectName, levelNumber);

            ActionTimesSlot actionTimes = GetFTUELevelButtonTimesSlot(actionKey);
            if (actionTimes != null)
                actionTimes.times = times;
            else
                slot.analytics.ftueLevelButtonsTimes.Add(new ActionTimesSlot(actionKey, times));
        }

        /// <summary>
        /// Returns 0 for an unknown key.
        /// </summary>
        public int GetFTUELevelButtonTimes(string objectName, int levelNumber)
        {
            string actionKey = GetFTUELevelButtonParam(objectName, levelNumber);
            ActionTimesSlot actionTimes = GetFTUELevelButtonTimesSlot(actionKey);
            if (actionTimes != null)
                return actionTimes.times;
            return 0;
        }

        /// <summary>
        /// First entry whose actionKey matches, or null.
        /// </summary>
        private ActionTimesSlot GetFTUELevelButtonTimesSlot(string key)
        {
            if (slot.analytics.ftueLevelButtonsTimes == null)
                return null;
            ActionTimesSlot actionTimesSlot;
            for (int i = 0; i < slot.analytics.ftueLevelButtonsTimes.Count; i++)
            {
                actionTimesSlot = slot.analytics.ftueLevelButtonsTimes[i];
                if (actionTimesSlot.actionKey == key)
                    return actionTimesSlot;
            }
            return null;
        }

        /// <summary>
        /// For objectName Play and level 4 the key is Play_level_4; the play-button key uses the
        /// same format, but it is stored in a different list.
        /// </summary>
        private string GetFTUELevelButtonParam(string objectName, int levelNumber)
        {
            return objectName + "_level_" + levelNumber.ToString();
        }
        #endregion

        #region Ftue play buttons

        /// <summary>
        /// Same overwrite behaviour as SetFTUELevelButtonTimes, against ftuePlayButtonsTimes.
        /// </summary>
        public void SetFTUEPlayButtonTimes(string objectName, int levelNumber, int times)
        {
            string actionKey = GetFTUEPlayButtonParam(objectName, levelNumber);

            ActionTimesSlot actionTimes = GetFTUEPlayButtonTimesSlot(actionKey);
            if (actionTimes != null)
                actionTimes.times = times;
            else
                slot.analytics.ftuePlayButtonsTimes.Add(new ActionTimesSlot(actionKey, times));
        }

        public int GetFTUEPlayButtonTimes(string objectName, int levelNumber)
        {
            string actionKey = GetFTUEPlayButtonParam(objectName, levelNumber);
            ActionTimesSlot actionTimes = GetFTUEPlayButtonTimesSlot(actionKey);
            if (actionTimes != null)
                return actionTimes.times;
            return 0;
        }

        private ActionTimesSlot GetFTUEPlayButtonTimesSlot(string key)
        {
            if (slot.analytics.ftuePlayButtonsTimes == null)
                return null;
            ActionTimesSlot actionTimesSlot;
            for (int i = 0; i < slot.analytics.ftuePlayButtonsTimes.Count; i++)
            {
                actionTimesSlot = slot.analytics.ftuePlayButtonsTimes[i];
                if (actionTimesSlot.actionKey == key)
                    return actionTimesSlot;
            }
            return null;
        }

        private string GetFTUEPlayButtonParam(string objectName, int levelNumber)
        {
            return objectName + "_level_" + levelNumber.ToString();
        }

        #endregion

        /// <summary>
        /// Step index stored as given; the setter does not check it against any range.
        /// </summary>
        public int FtueNextStep
        {
            get { return slot.analytics.ftueNextStep; }
            set { slot.analytics.ftueNextStep = value; }
        }
    }
}
