/*
 * Keeps per-chapter level progress for a save slot: each chapter key maps to a list of named
 * ProgressionSlot entries, and each entry holds ordered LevelSlot records (stars and score) plus
 * timed gates tied to a level index. The constructor loads this from the "progression" section of
 * a parsed JSON dictionary into the shared slot object. The query and update methods then work on
 * that same slot.progression dictionary. Progressions are found by a linear name search within a
 * chapter, and several methods create a missing progression on demand. Writes that add
 * progressions or level results raise the static OnUpdatedProgression event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;


namespace SaveGame.Areas
{
    public class Progression
    {
        /// <summary>
        /// Shared save state whose progression dictionary maps a chapter key to its list of
        /// progressions; this class keeps no other state.
        /// </summary>
        ObbeNia slot;

        /// <summary>
        /// Static, so subscribers are shared by every Progression instance; AddProgression and a
        /// successful AddOrUpdateProgression raise it.
        /// </summary>
        public static Action OnUpdatedProgression;

        public Progression(ObbeNia slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            // A null dictionary or an empty progression section leaves slot.progression exactly as
            // the caller supplied it.
            if (jsonDict == null || (jsonDict["progression"] as Dictionary<string, object>).Count == 0)
            {
                return;
            }

            Deserialize(jsonDict["progression"] as Dictionary<string, object>);
        }

        /// <summary>
        /// Throws ArgumentException with a message that begins with the caller-supplied sender
        /// name.
        /// </summary>
        void Error(string sender)
        {
            throw new ArgumentException(sender + ": Progression is not ready");
        }

        #region JSON
        /// <summary>
        /// Each top-level key is a chapter, and its value must be an array of progression
        /// dictionaries. Position in the "levels" array becomes the level index, so order in the
        /// JSON matters.
        /// </summary>
        public void Deserialize(Dictionary<string, object> planets)
        {
            foreach (KeyValuePair<string, object> planet in planets)
            {
                // A fresh list is created for each chapter before its entries are read, so a
                // chapter with no valid entries still appears as a key.
                slot.progression.Add(planet.Key, new List<ProgressionSlot>());

                foreach (Dictionary<string, object> progression in planet.Value as Dictionary<string, object>[])
                {
                    string nameProgression = RenneZoUtils.TryGetValue<string>(progression, "name", string.Empty);

                    // Entries without a name are skipped entirely, including their levels and
                    // gates, since every lookup matches by name.
                    if (nameProgression != string.Empty)
                    {
                        var prog = new ProgressionSlot(nameProgression);
                        prog.isLocked = RenneZoUtils.TryGetValue<bool>(progression, "isLocked", true);

                        // Levels are read only when the value is exactly a dictionary array; any
                        // other shape leaves the progression with no levels.
                        if (progression["levels"].GetType() == typeof(Dictionary<string, object>[]))
                        {
                            foreach (Dictionary<string, object> lvl in progression["levels"] as Dictionary<string, object>[])
                            {
                                var level = new LevelSlot();

                                level.score = RenneZoUtils.TryGetValue<int>(lvl, "score", 0);
                                level.stars = RenneZoUtils.TryGetValue<int>(lvl, "stars", 0);

                                prog.levels.Add(level);
                            }
                        }

                        // Gates
                        if (progression.ContainsKey("gatesWithSkip") && progression["gatesWithSkip"].GetType() == typeof(Dictionary<string, object>[]))
                        {
                            foreach (Dictionary<string, object> gate in progression["gatesWithSkip"] as Dictionary<string, object>[])
                            {
                                var gateSlot = new GateWithSkipSlot();
                                gateSlot.levelIndex = RenneZoUtils.TryGetValue<int>(gate, "levelIndex", 0);
                                // A gate without a stored time gets the load time, so the
                                // countdown methods treat it as already elapsed.
                                gateSlot.time = RenneZoUtils.TryGetValue<DateTime>(gate, "time", UnbiasedTime.Instance.Now());

                                prog.gatesWithSkip.Add(gateSlot);
                            }
                        }

                        // A named entry is kept even when it ends up with no levels or gates.
                        slot.progression[planet.Key].Add(prog);
                    }
                }
            }
        }
        #endregion

        #region GET SET
        public string[] GetProgressionNames()
        {
            // Returns the chapter keys, not progression names, in dictionary enumeration order.
            return slot.progression.Keys.ToArray();
        }

        /// <summary>
        /// An unknown progression is created first and passed to the singleton's memoryCard to be
        /// locked. The requested isLocked value is applied last, and the method returns true on
        /// both paths.
        /// </summary>
        public bool LockProgression(string chapter, string progressionKey, bool isLocked)
        {
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
                Singleton<DordaTo>.Instance.memoryCard.progression.LockProgression(chapter, progressionKey, true);
            }

            GetProgression(chapter, progressionKey).isLocked = isLocked;

            return true;
        }

        /// <summary>
        /// Querying an unknown progression creates it, which raises OnUpdatedProgression, and
        /// passes it to the singleton's memoryCard to be locked before its flag is read.
        /// </summary>
        public bool IsLockedProgression(string chapter, string progressionKey)
        {
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
                Singleton<DordaTo>.Instance.memoryCard.progression.LockProgression(chapter, progressionKey, true);
            }

            return GetProgression(chapter, progressionKey).isLocked;
        }

        /// <summary>
        /// -1 means the progression does not exist; GetNextLevelFromChapter relies on this to start
        /// from level 0.
        /// </summary>
        public int FarthestLevelFinished(string chapter, string progressionKey)
        {
            if (ExistProgression(chapter, progressionKey))
            {
                return GetProgression(chapter, progressionKey).farthestLevelFinished;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns true only when a new progression is added; the update event fires on both paths.
        /// </summary>
        public bool AddProgression(string chapter, string progressionKey)
        {
            if (!slot.progression.ContainsKey(chapter))
            {
                slot.progression.Add(chapter, new List<ProgressionSlot>());
            }

            // Si no existe añadimos la progresión
            if (!ExistProgression(chapter, progressionKey))
            {
                slot.progression[chapter].Add(new ProgressionSlot(progressionKey));
                if (OnUpdatedProgression != null)
                {
                    OnUpdatedProgression();
                }
                return true;
            }

            if (OnUpdatedProgression != null)
            {
                OnUpdatedProgression();
            }

            return false;
        }

        /// <summary>
        /// Linear search within the chapter list, comparing names exactly.
        /// </summary>
        public bool ExistProgression(string chapter, string progressionKey)
        {
            if (!slot.progression.ContainsKey(chapter))
            {
                return false;
            }

            for (int i = 0; i < slot.progression[chapter].Count; i++)
            {
                if (slot.progression[chapter][i].name == progressionKey)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first entry whose name matches, or null when the chapter or name is missing.
        /// Callers below that dereference the result need the progression to exist.
        /// </summary>
        ProgressionSlot GetProgression(string chapter, string progressionKey)
        {
            if (slot.progression.ContainsKey(chapter))
            {
                for (int i = 0; i < slot.progression[chapter].Count; i++)
                {
                    if (slot.progression[chapter][i].name == progressionKey)
                    {
                        return slot.progression[chapter][i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each gate string must start with a single digit, which is read as its order. Returns the
        /// index of the first gate whose order exceeds the given one, or -1; for {"1a","3b","2c"}
        /// and order 1 the result is 1.
        /// </summary>
        int GetIndexGateFromOrder(string[] gates, int order)
        {
            for (int i = 0; i < gates.Length; i++)
            {
                if (int.Parse(gates[i][0].ToString()) > order)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Finds the gate with the highest leading digit. Ties keep the earliest because the
        /// comparison is strict, and an empty array gives 0. For {"1a","3b","3c"} the result is 1.
        /// </summary>
        int GetLastIndexGate(string[] gates)
        {
            int index = 0;
            int order = -1;

            for (int i = 0; i < gates.Length; i++)
            {
                if (int.Parse(gates[i][0].ToString()) > order)
                {
                    order = int.Parse(gates[i][0].ToString());
                    index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// Picks the next level in the chapter's "coreMemories" progression. With no progress it
        /// returns 0, and if the farthest finished level is the last one it returns that same
        /// index. Otherwise it returns the following level and sets isHeroic when that level is
        /// marked isBlocked. With 10 core levels and farthest 9, 9 + 1 &gt;= 10, so 9 is returned.
        /// </summary>
        public int GetNextLevelFromChapter(string chapter, out bool isHeroic, out int difficulty)
        {
            isHeroic = false;
            difficulty = 0;

            var levelsSO = Singleton<DordaTo>.Instance.gameLevels;

            var farthestLevelIndex = FarthestLevelFinished(chapter, "coreMemories");

            if(farthestLevelIndex == -1)
            {
                return 0;
            }

            var farthestLevelInfo = Core.Json.Levels.LevelDataController.GetCoreMemory(levelsSO, chapter, farthestLevelIndex);

            // Check if the farthest level is the last one.
            if(farthestLevelInfo.index + 1 >= Core.Json.Levels.LevelDataController.GetCoreLevelsCount(levelsSO, chapter))
            {
                return farthestLevelIndex;
            }

            var newLevel = Core.Json.Levels.LevelDataController.GetCoreMemory(levelsSO, chapter, farthestLevelInfo.index + 1);
            // Check if the next level is a heroic level.
            if(newLevel.isBlocked)
            {
                isHeroic = true;
            }

            return newLevel.index;
        }

        /// <summary>
        /// Scans coreMemories levels 0 to maxlevelIndex - 1 for the first with exactly one star,
        /// else returns maxlevelIndex; stars [3, 2, 1, 1] with max 4 give 2. Every scanned index
        /// needs a recorded LevelSlot, because GetLevelInfo returns null past the end.
        /// </summary>
        public int GetFirstExpertLevel(string chapter, int maxlevelIndex)
        {
            for (int i = 0; i < maxlevelIndex; i++)
            {
                if(GetLevelInfo(chapter, "coreMemories", i).stars == 1)
                {
                    return i;
                }
            }

            return maxlevelIndex;
        }

        public int GetStarsAchievedUntilFarthestLevel(string chapter, string progression)
        {
            // The farthest level comes from the given progression, and stars are summed over the
            // same progression.
            int farthestLevelIndex = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(chapter, progression);

            return GetStarsAchievedUntilLevel(chapter, progression, farthestLevelIndex);
        }

        /// <summary>
        /// Sums stars for levels 0 through farthestLevelIndex inclusive; for stars [3, 1, 2] and
        /// index 1 the total is 4.
        /// </summary>
        public int GetStarsAchievedUntilLevel(string chapter, string progressionKey, int farthestLevelIndex) {
            int result = 0;

            for (int i = 0; i <= farthestLevelIndex; i++)
            {
                LevelSlot l = GetLevelInfo(chapter, progressionKey, i);

                result += l.stars;
            }

            return result;
        }

        public LevelSlot GetLevelInfo(string chapter, string progressionKey, int levelIndex)
        {
            // Only the level index is range-checked, giving null at or beyond the recorded count;
            // the progression itself must exist.
            ProgressionSlot p = GetProgression(chapter, progressionKey);

            if (p.levels.Count > levelIndex)
            {
                return p.levels[levelIndex];
            }
            else
            {
                return null;
            }
        }

        public void ClearAllLevels(string chapter, string progressionKey)
        {
        }

        /// <summary>
        /// Levels stay contiguous. With 3 recorded levels, index 3 appends, index 1 overwrites
        /// stars and score, and index 5 returns false without changes or an event. For a new
        /// progression, AddProgression has already raised OnUpdatedProgression, so subscribers get
        /// two notifications.
        /// </summary>
        public bool AddOrUpdateProgression(string chapter, string progressionKey, int levelIndex, int stars, int score)
        {
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
            }

            ProgressionSlot progress = GetProgression(chapter, progressionKey);

            // Create levelSlot
            if (progress.levels.Count == levelIndex)
            {
                progress.levels.Add(new LevelSlot { stars = stars, score = score });
            }
            // Replace levelSlot
            else if (progress.levels.Count > levelIndex)
            {
                progress.levels[levelIndex].stars = stars;
                progress.levels[levelIndex].score = score;
            }
            // Do not try to force create the levelSlot without creating the others first
            else
            {
                return false;
            }

            // Notificamos que se ha actualizado el progreso
            if (OnUpdatedProgression != null)
            {
                OnUpdatedProgression();
            }

            return true;
        }

        /// <summary>
        /// Returns an empty string when no gate exists for the level, otherwise the remaining
        /// minutes and seconds; 125 seconds left gives "02m 05s".
        /// </summary>
        public string PrintTimeSkip(string chapter, string progressionKey, int levelIndex)
        {
            DateTime time = UnbiasedTime.Instance.Now();

            // Check if gate is active
            if (!ExistTimeForAGate(chapter, progressionKey, levelIndex, out time))
            {
                return string.Empty;
            }

            int secs = GetSecondsToRefillLives(time);
            string result = string.Empty;


            // If is 0 (in this state should have been removed)
            secs = GetSecondsToRefillLives(time);
            if (secs <= 0)
            {
                result = "00m 00s";
            }
            else
            {
                // Only the Minutes and Seconds components of the span are printed.
                var ts = new TimeSpan(0, 0, secs);

                result = ts.Minutes.ToString("00m") + " " + ts.Seconds.ToString("00s");
            }

            return result;
        }

        /// <summary>
        /// Retorna los segundos que hay hasta que se refrescan las vidas 
        /// </summary>
        public int GetSecondsToRefillLives(DateTime time)
        {
            // Seconds from now until the given time. More than int.MaxValue becomes 1800, zero or
            // past becomes 0, and anything else is rounded to the nearest whole second by
            // Convert.ToInt32.
            double seconds = (time - UnbiasedTime.Instance.Now()).TotalSeconds;

            if (seconds > int.MaxValue)
            {
                return 1800; // fixed half hour
            }

            // Comprueba que sea mayor que 0
            if (seconds <= 0)
            {
                return 0;
            }

            return Convert.ToInt32(seconds);
        }

        public bool ExistTimeForAGate(string chapter, string progressionKey, int levelIndex, out DateTime time)
        {
            // Defaults to the current time so the out value is set even when nothing matches; the
            // first gate for the level wins.
            time = UnbiasedTime.Instance.Now();

            ProgressionSlot progression = GetProgression(chapter, progressionKey);

            for (int i = 0, max = progression.gatesWithSkip.Count; i < max; i++)
            {
                if (progression.gatesWithSkip[i].levelIndex == levelIndex)
                {
                    time = progression.gatesWithSkip[i].time;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Appends a gate timed at now plus the level's timeToUnlock minutes and returns that time.
        /// It adds an entry even if the level already has a gate, and ExistTimeForAGate and
        /// RemoveGate act only on the first match.
        /// </summary>
        public DateTime StartTimeForAGate(string chapter, string progressionKey, int levelIndex)
        {
            ProgressionSlot progression = GetProgression(chapter, progressionKey);

            var levelsSO = Singleton<DordaTo>.Instance.gameLevels;
            
            var levelInfo = Core.Json.Levels.LevelDataController.GetMinimumInfoCoreMemory(levelsSO, 
                chapter, levelIndex);

            DateTime date = UnbiasedTime.Instance.Now().AddMinutes(levelInfo.timeToUnlock);

            // Create gate
            GateWithSkipSlot gate = new GateWithSkipSlot();
            gate.levelIndex = levelIndex;
            gate.time = date;

            progression.gatesWithSkip.Add(gate);

            return date;
        }

        public bool HasGates(string chapter, string progressionKey)
        {
            if (slot.progression.ContainsKey(chapter))
            {
                ProgressionSlot p = GetProgression(chapter, progressionKey);

                // The null check lets an unknown progression in a known chapter simply report no
                // gates.
                if (p != null && p.gatesWithSkip.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public void GetGatesFromChapter(string chapter, string progressionKey, ref List<GateWithSkipSlot> gates)
        {
            // The incoming reference is discarded. Callers get null for an unknown chapter,
            // otherwise the progression's own list, so changes through it alter the saved gates.
            gates = null;
            if (slot.progression.ContainsKey(chapter))
            {
                var p = GetProgression(chapter, progressionKey);
                gates = p.gatesWithSkip;
            }
        }

        public void RemoveGate(string chapter, string progressionKey, int levelIndex)
        {
            ProgressionSlot progression = GetProgression(chapter, progressionKey);

            // Returns right after RemoveAt, so the cached count never outlasts the shortened list;
            // only the first gate for the level is removed.
            for (int i = 0, max = progression.gatesWithSkip.Count; i < max; i++)
            {
                if (progression.gatesWithSkip[i].levelIndex == levelIndex)
                {
                    progression.gatesWithSkip.RemoveAt(i);
                    return;
                }
            }
        }
        #endregion

    }

}
