/*
 * Loads saved analytics from the "analytics" entry of a parsed JSON dictionary into the slot. It
 * then exposes keyed records over four lists: playing tiers, win tiers, executed step timings and
 * two sets of tutorial button counts. Each record is found by a string key built from chapter,
 * progression, level and sometimes tier. Each getter and setter pair scans its list linearly. A
 * setter updates a matching entry in place or appends a new one, and a missing entry reads as 0 or
 * false. Deserialize writes into slot.analytics, so that object must exist before the constructor
 * is given data.
 */
using System.Collections.Generic;
using SaveGame.Slots.None;

namespace SaveGame.Areas.None
{
    /// <summary>
    /// Facade over the analytics section of a ObbeNia_None slot; every property and lookup reads
    /// and writes the slot's analytics object directly, so changes land in the shared slot rather
    /// than in a copy held here.
    /// </summary>
    public class Analytics
    {
        /// <summary>
        /// All reads and writes go through slot.analytics, so other objects built over the same
        /// slot see the same values.
        /// </summary>
        private ObbeNia_None slot;

        public Analytics (ObbeNia_None slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            // A null dictionary means there is no saved data, and the slot's analytics fields are
            // left as they already are.
            if (jsonDict == null)
                return;

            // The "analytics" key must be present, or the indexer throws KeyNotFoundException. A
            // value of another type becomes null through the as-cast, and Deserialize then fails
            // on its first lookup.
            Deserialize (jsonDict ["analytics"] as Dictionary<string, object>);
        }
        
        private void Deserialize (Dictionary<string, object> analytics)
        {
            // Each scalar is unboxed with a direct cast, so the stored object must be exactly a
            // boxed int, or a boxed bool for ftueFinished. A boxed long or double throws
            // InvalidCastException, and a missing key makes the indexer throw.
            slot.analytics.lastLevelPlaying = (int)analytics ["lastLevelPlaying"];
            slot.analytics.maxLevelPlaying = (int)analytics ["maxLevelPlaying"];
            slot.analytics.overallTierTally = (int)analytics ["overallTierTally"];
            slot.analytics.consecutiveFailCount = (int)analytics ["consecutiveFailCount"];
            // List values go through as-casts, so a value stored as some other collection type
            // turns into null here. The helpers below then turn that null into an empty list
            // instead of failing.
            slot.analytics.levelPlayingTierSlots = DeserializeLevelTierSlots (analytics ["levelPlayingTierSlots"] as Dictionary<string, object>[]);
            slot.analytics.levelWinTierSlots = DeserializeLevelTierSlots (analytics ["levelWinTierSlots"] as Dictionary<string, object>[]);
            slot.analytics.levelsStepTiming = DeserializeStringList (analytics ["levelsStepTiming"] as string[]);
            slot.analytics.ftueFinished = (bool)analytics ["ftueFinished"];
            slot.analytics.ftueLevelButtonsTimes = DeserializeActionTimesSlot (analytics ["ftueLevelButtonsTimes"] as Dictionary<string, object>[]);
            slot.analytics.ftuePlayButtonsTimes = DeserializeActionTimesSlot (analytics ["ftuePlayButtonsTimes"] as Dictionary<string, object>[]);
            slot.analytics.ftueNextStep = (int)analytics ["ftueNextStep"];
        }

        /// <summary>
        /// Builds one LevelTierSlot per dictionary from its "levelTierKey" and "difficulty"
        /// entries, keeping array order. Duplicate keys stay as separate entries, and the lookups
        /// below only ever return the first of them.
        /// </summary>
        private List<LevelTierSlot> DeserializeLevelTierSlots (Dictionary<string, object>[] levelPlayingTierSlots)
        {
            // Null gives an empty list, so the Add calls in the setters later have a list to
            // append to.
            if (levelPlayingTierSlots == null) {
                return new List<LevelTierSlot> ();
            }

            List<LevelTierSlot> slots = new List<LevelTierSlot> ();
            LevelTierSlot slot;

            foreach (Dictionary<string, object> item in levelPlayingTierSlots) {
                slot = new LevelTierSlot ((string)item ["levelTierKey"], (int)item ["difficulty"]);
                slots.Add (slot);
            }

            return slots;
        }

        /// <summary>
        /// Copies the array into a new list, or returns an empty list for null.
        /// </summary>
        private List<string> DeserializeStringList (string[] stringArray)
        {
            if (stringArray == null) {
                return new List<string> ();
            }

            return new List<string> (stringArray);
        }

        /// <summary>
        /// Uses the same pattern as DeserializeLevelTierSlots, reading "actionKey" and a boxed int
        /// "times" from each entry.
        /// </summary>
        private List<ActionTimesSlot> DeserializeActionTimesSlot (Dictionary<string, object>[] actionTimes)
        {
            if (actionTimes == null) {
                return new List<ActionTimesSlot> ();
            }

            List<ActionTimesSlot> slots = new List<ActionTimesSlot> ();
            ActionTimesSlot slot;

            foreach (Dictionary<string, object> item in actionTimes) {
                slot = new ActionTimesSlot ((string)item ["actionKey"], (int)item ["times"]);
                slots.Add (slot);
            }

            return slots;
        }

        #region PROPERTIES

        /// <summary>
        /// These properties pass straight through to slot.analytics with no validation or clamping.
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

        public bool FtueFinished
        {
            get { return slot.analytics.ftueFinished; }
            set { slot.analytics.ftueFinished = value; }
        }

        public int FtueNextStep
        {
            get { return slot.analytics.ftueNextStep; }
            set { slot.analytics.ftueNextStep = value; }
        }

        #endregion

        #region LEVEL PLAYING TIERS

        /// <summary>
        /// Looks up the entry by key and overwrites its difficulty when found, otherwise appends a
        /// new entry, so this method never adds a second entry for a key already in the list.
        /// Example: ("c1", "p2", 3, 2) stores difficulty 2 under "c1_p2_level_3".
        /// </summary>
        public void SetLevelPlayingTier (string chapter, string progression, int level, int difficulty)
        {
            string key = GetLevelTierParam (chapter, progression, level);

            LevelTierSlot slot = GetLevelPlayingTierSlot (key);
            if (slot != null) {
                slot.difficulty = difficulty;
            } else {
                this.slot.analytics.levelPlayingTierSlots.Add (new LevelTierSlot (key, difficulty));
            }
        }

        /// <summary>
        /// Returns 0 when no entry exists, so an unrecorded level and one stored with difficulty 0
        /// read the same.
        /// </summary>
        public int GetLevelPlayingTier (string chapter, string progression, int level)
        {
            string key = GetLevelTierParam (chapter, progression, level);

            LevelTierSlot slot = GetLevelPlayingTierSlot (key);
            if (slot == null) {
                return 0;
            }

            return slot.difficulty;
        }

        /// <summary>
        /// Scans linearly and returns the first entry whose key is equal under the case-sensitive
        /// string ==. A null list reads as not found.
        /// </summary>
        private LevelTierSlot GetLevelPlayingTierSlot (string key)
        {
            if (slot.analytics.levelPlayingTierSlots == null) {
                return null;
            }

            LevelTierSlot item;
            for (int i = 0; i < slot.analytics.levelPlayingTierSlots.Count; i++) {
                item = slot.analytics.levelPlayingTierSlots [i];
                if (item.levelTierKey == key) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds keys of the form chapter_progression_level_N. Because the parts are joined with
        /// underscores, ("a_b", "c", 1) and ("a", "b_c", 1) both give "a_b_c_level_1" and share one
        /// entry.
        /// </summary>
        private string GetLevelTierParam (string chapter, string progression, int level)
        {
            return chapter + "_" + progression + "_level_" + level;
        }

        #endregion

        #region LEVEL WIN TIERS

        /// <summary>
        /// Mirrors SetLevelPlayingTier but writes to levelWinTierSlots. Both lists use the same
        /// key, so one level can hold a different playing tier and win tier.
        /// </summary>
        public void SetLevelWinTier (string chapter, string progression, int level, int difficulty)
        {
            string key = GetLevelTierParam (chapter, progression, level);

            LevelTierSlot slot = GetLevelWinTierSlot (key);
            if (slot != null) {
                slot.difficulty = difficulty;
            } else {
                this.slot.analytics.levelWinTierSlots.Add (new LevelTierSlot (key, difficulty));
            }
        }

        /// <summary>
        /// Returns 0 when the level has no win entry.
        /// </summary>
        public int GetLevelWinTier (string chapter, string progression, int level)
        {
            string key = GetLevelTierParam (chapter, progression, level);

            LevelTierSlot slot = GetLevelWinTierSlot (key);
            if (slot == null) {
                return 0;
            }

            return slot.difficulty;
        }

        /// <summary>
        /// Scans the win list the same way GetLevelPlayingTierSlot scans the playing list.
        /// </summary>
        private LevelTierSlot GetLevelWinTierSlot (string key)
        {
            if (slot.analytics.levelWinTierSlots == null) {
                return null;
            }

            LevelTierSlot item;
            for (int i = 0; i < slot.analytics.levelWinTierSlots.Count; i++) {
                item = slot.analytics.levelWinTierSlots [i];
                if (item.levelTierKey == key) {
                    return item;
                }
            }

            return null;
        }

        #endregion

        #region LEVEL EXECUTE STEP

        /// <summary>
        /// Appends the key on every call without checking for duplicates, so repeated calls grow
        /// the list. IsExecutedStepTiming only asks whether any copy exists.
        /// </summary>
        public void SetExecutedStepTiming (string chapter, string progression, int level, int difficulty)
        {
            string param = GetStepTimingParam (chapter, progression, level, difficulty);

            slot.analytics.levelsStepTiming.Add (param);
        }

        /// <summary>
        /// A null list reads as not executed. Otherwise the method scans for an exact string match.
        /// </summary>
        public bool IsExecutedStepTiming (string chapter, string progression, int level, int difficulty)
        {
            if (slot.analytics.levelsStepTiming == null) {
                return false;
            }

            string param = GetStepTimingParam (chapter, progression, level, difficulty);

            for (int i = 0; i < slot.analytics.levelsStepTiming.Count; i++) {
                if (slot.analytics.levelsStepTiming [i] == param) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Example: ("c1", "p2", 3, 1) gives "c1_p2_level_3_tier_1". Including the tier lets each
        /// difficulty of a level be tracked separately.
        /// </summary>
        private string GetStepTimingParam (string chapter, string progression, int level, int difficulty)
        {
            return chapter + "_" + progression + "_level_" + level + "_tier_" + difficulty;
        }

        #endregion

        #region FTUE LEVEL BUTTON TIMES

        /// <summary>
        /// When the key exists, the stored count is replaced by times rather than added to.
        /// Otherwise a new entry is appended to ftueLevelButtonsTimes.
        /// </summary>
        public void SetFTUELevelButtonTimes (string objectName, int levelNumber, int times)
        {
            string key = GetFTUELevelButtonParam (objectName, levelNumber);

            ActionTimesSlot slot = GetFTUELevelButtonTimesSlot (key);
            if (slot != null) {
                slot.times = times;
            } else {
                this.slot.analytics.ftueLevelButtonsTimes.Add (new ActionTimesSlot (key, times));
            }

        }

        /// <summary>
        /// Returns 0 when no count has been stored for this button and level.
        /// </summary>
        public int GetFTUELevelButtonTimes (string objectName, int levelNumber)
        {
            string key = GetFTUELevelButtonParam (objectName, levelNumber);

            ActionTimesSlot slot = GetFTUELevelButtonTimesSlot (key);
            if (slot != null) {
                return slot.times;
            }

            return 0;
        }

        /// <summary>
        /// Scans linearly and returns the first entry with an equal actionKey. A null list reads as
        /// not found.
        /// </summary>
        private ActionTimesSlot GetFTUELevelButtonTimesSlot (string key)
        {
            if (slot.analytics.ftueLevelButtonsTimes == null) {
                return null;
            }

            ActionTimesSlot item;
            for (int i = 0; i < slot.analytics.ftueLevelButtonsTimes.Count; i++) {
                item = slot.analytics.ftueLevelButtonsTimes [i];
                if (item.actionKey == key) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Example: ("btn", 4) gives "btn_level_4".
        /// </summary>
        private string GetFTUELevelButtonParam (string objectName, int levelNumber)
        {
            return objectName + "_level_" + levelNumber;
        }

        #endregion

        #region FTUE PLAY BUTTON TIMES

        /// <summary>
        /// Works like SetFTUELevelButtonTimes but on ftuePlayButtonsTimes. The key format is
        /// identical, so the two counts are kept apart only by which list is searched.
        /// </summary>
        public void SetFTUEPlayButtonTimes (string objectName, int levelNumber, int times)
        {
            string key = GetFTUEPlayButtonParam (objectName, levelNumber);

            ActionTimesSlot slot = GetFTUEPlayButtonTimesSlot (key);
            if (slot != null) {
                slot.times = times;
            } else {
                this.slot.analytics.ftuePlayButtonsTimes.Add (new ActionTimesSlot (key, times));
            }

        }

        /// <summary>
        /// Returns 0 when no count has been stored.
        /// </summary>
        public int GetFTUEPlayButtonTimes (string objectName, int levelNumber)
        {
            string key = GetFTUEPlayButtonParam (objectName, levelNumber);

            ActionTimesSlot slot = GetFTUEPlayButtonTimesSlot (key);
            if (slot != null) {
                return slot.times;
            }

            return 0;
        }

        private ActionTimesSlot GetFTUEPlayButtonTimesSlot (string key)
        {
            if (slot.analytics.ftuePlayButtonsTimes == null) {
                return null;
            }

            ActionTimesSlot item;
            for (int i = 0; i < slot.analytics.ftuePlayButtonsTimes.Count; i++) {
                item = slot.analytics.ftuePlayButtonsTimes [i];
                if (item.actionKey == key) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same format as GetFTUELevelButtonParam, for example "btn_level_4".
        /// </summary>
        private string GetFTUEPlayButtonParam (string objectName, int levelNumber)
        {
            return objectName + "_level_" + levelNumber;
        }

        #endregion
    }
}
