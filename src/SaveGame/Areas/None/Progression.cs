/*
 * Reads and edits per-chapter progression kept in the slot's progression dictionary. Each chapter
 * key maps to a list of ProgressionSlot entries, found by name, and each entry holds a lock flag
 * and an ordered list of LevelSlot results. The constructor fills the dictionary from the
 * "progression" part of a parsed save. The public methods then look entries up, create them on
 * demand and record level results, firing the static OnUpdatedProgression event after changes. A
 * result's level index is its position in the list, so the farthest finished level is the last one
 * appended.
 */
using System;
using System.Collections.Generic;
using SaveGame.Slots.None;
using Core.Json;
using System.Linq;
using ObnoNex.AppManager;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

namespace SaveGame.Areas.None
{
    public class Progression
    {
        private ObbeNia_None slot;
        /// <summary>
        /// Static, so one subscriber list is shared by every Progression instance. AddProgression
        /// invokes it on both of its paths, and AddOrUpdateProgression invokes it after a
        /// successful write.
        /// </summary>
        public static Action OnUpdatedProgression;

        public Progression(ObbeNia_None slot, Dictionary<string, System.Object> jsonDict)
        {
            this.slot = slot;
            // With no saved data the slot is left as it is. When a dictionary is given it must
            // contain a "progression" entry, and an empty one also skips deserializing.
            if (jsonDict == null) return;
            if((jsonDict["progression"] as Dictionary<string, System.Object>).Count == 0) return;

            Deserialize(jsonDict["progression"] as Dictionary<string, System.Object>);
        }

        private void Error(string sender)
        {
            throw new System.ArgumentException(sender + ": Progression is not ready");
        }

        /// <summary>
        /// Each key is a chapter and each value must be an array of dictionaries, one per
        /// progression entry. Chapters are added with Add, so a chapter already in the slot throws
        /// ArgumentException. Entries with no name are dropped, and the "isLocked" lookup is passed
        /// true as its default.
        /// </summary>
        public void Deserialize(Dictionary<string, System.Object> planets)
        {
            string planetKey;
            ProgressionSlot tmpPlanet;
            LevelSlot tmpLevel;
            string tmpPlanetName;

            foreach (KeyValuePair<string, System.Object> _planet in planets)
            {
                planetKey = _planet.Key;
                Dictionary<string, System.Object>[] planetTmp = _planet.Value as Dictionary<string, System.Object>[];
                slot.progression.Add(planetKey, new List<ProgressionSlot>());
                foreach (Dictionary<string, System.Object> _dictPlanet in planetTmp)
                {
                    tmpPlanetName = RenneZoUtils.TryGetValue(_dictPlanet, "name", string.Empty);
                    if (tmpPlanetName != string.Empty)
                    {
                        tmpPlanet = new ProgressionSlot(tmpPlanetName);
                        tmpPlanet.isLocked = RenneZoUtils.TryGetValue(_dictPlanet, "isLocked", true);

                        // Every named entry must carry a "levels" key. When its value is not an
                        // array of dictionaries, the entry is kept with no levels, which makes its
                        // farthest finished level -1.
                        System.Object levelsArray = _dictPlanet["levels"];

                        if (levelsArray.GetType() == typeof(Dictionary<string, System.Object>[]))
                        {
                            Dictionary<string, System.Object>[] levels = (Dictionary<string, System.Object>[])levelsArray;
                            foreach (Dictionary<string, System.Object> _level in levels)
                            {
                                tmpLevel = new LevelSlot();
                                // List position becomes the level index, so the third dictionary
                                // in the array is level 2.
                                tmpLevel.score = RenneZoUtils.TryGetValue(_level, "score", 0);
                                tmpLevel.stars = RenneZoUtils.TryGetValue(_level, "stars", 0);
                                tmpPlanet.levels.Add(tmpLevel);
                            }
                        }
                        slot.progression[planetKey].Add(tmpPlanet);
                    }
                }
            }
        }

        public string[] GetProgressionNames()
        {
            return slot.progression.Keys.ToArray();
        }

        /// <summary>
        /// Creates the entry first when it is missing, so locking or unlocking an unknown key
        /// always succeeds and returns true.
        /// </summary>
        public bool LockProgression(string chapter, string progressionKey, bool isLocked)
        {
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
            }

            GetProgression(chapter, progressionKey).isLocked = isLocked;

            return true;
        }

        /// <summary>
        /// Querying an unknown key is not read-only: it creates the entry through AddProgression,
        /// which fires the update event. The new ProgressionSlot then reports false, since its
        /// isLocked is never set.
        /// </summary>
        public bool IsLockedProgression(string chapter, string progressionKey)
        {
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
            }
            return GetProgression(chapter, progressionKey).isLocked;
        }

        /// <summary>
        /// Returns -1 both for an unknown key and for an entry with no levels, because
        /// farthestLevelFinished is the level count minus one. With 4 recorded levels it returns 3.
        /// </summary>
        public int FarthestLevelFinished(string chapter, string progressionKey)
        {
            if (ExistProgression(chapter, progressionKey))
            {
                return GetProgression(chapter, progressionKey).farthestLevelFinished;
            }

            return -1;
        }

        /// <summary>
        /// Returns true only when a new progression was added. The update event fires on both
        /// paths.
        /// </summary>
        public bool AddProgression(string chapter, string progressionKey)
        {
            // Adds the chapter on demand so the new entry below always has a list to join.
            if (!slot.progression.ContainsKey(chapter))
                slot.progression.Add(chapter, new List<ProgressionSlot>());

            if (!ExistProgression(chapter, progressionKey))
            {
                slot.progression[chapter].Add(new ProgressionSlot(progressionKey));
                if (OnUpdatedProgression != null)
                    OnUpdatedProgression();
                return true;
            }
            else
            {
                if (OnUpdatedProgression != null)
                    OnUpdatedProgression();
                return false;
            }
        }

        /// <summary>
        /// Names are compared with ==, an exact ordinal match, and lookups stop at the first
        /// matching entry.
        /// </summary>
        public bool ExistProgression(string chapter, string progressionKey)
        {
            if (!slot.progression.ContainsKey(chapter))
                return false;

            for (int i = 0; i < slot.progression[chapter].Count; i++)
            {
                if (slot.progression[chapter][i].name == progressionKey) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the chapter or name is absent, so callers either create the entry
        /// first or require it to exist.
        /// </summary>
        private ProgressionSlot GetProgression(string chapter, string progressionKey)
        {
            if (slot.progression.ContainsKey(chapter))
            {
                for (int i = 0; i < slot.progression[chapter].Count; i++)
                {
                    if (slot.progression[chapter][i].name == progressionKey)
                        return slot.progression[chapter][i];
                }
            }

            return null;
        }

        
        // int returned is the index into the array of gates
        private int GetIndexGateFromOrder(string[] gates, int order)
        {
            // Only the first character of each gate string is read, parsed as a single digit, and
            // a non-digit throws FormatException. For gates {"1a","3b","5c"} and order 2, the
            // first digit above 2 is 3, so 1 is returned. A result of -1 means no gate lies beyond
            // order.
            for (int i = 0; i < gates.Length; i++)
            {
                if (int.Parse(gates[i][0].ToString()) > order) return i;
            }
            return -1;
        }

        private int GetLastIndexGate(string[] gates)
        {
            // Finds the gate with the largest leading digit and keeps the first one on a tie, so
            // {"2x","7y","7z"} gives 1. An empty array returns 0.
            int index = 0;
            int maxVal = -1;
            for (int i = 0; i < gates.Length; i++)
            {
                if (int.Parse(gates[i][0].ToString()) > maxVal)
                {
                    maxVal = int.Parse(gates[i][0].ToString());
                    index = i;
                }
            }
            
            return index;
        }

        // returns 0 if no level has been finished yet
        public int GetNextLevelFromChapter(string chapter, out bool isHeroic, out int difficulty)
        {
            // difficulty stays 0 on every path through this method.
            isHeroic    = false;
            difficulty  = 0;

            object levelsData = Singleton<DordaTo>.Instance.gameLevels;

            // Reads this instance's "coreMemories" entry for the chapter, where -1 means the entry
            // is missing or has no levels.
            int finishedLvl = FarthestLevelFinished(chapter, "coreMemories");

            if (finishedLvl == -1)
            {
                return 0;
            }

            // The finished index is looked up in the game's level data, and the following level is
            // taken from that record's own index.
            Level level = LevelDataController.GetCoreMemory(levelsData, chapter, finishedLvl);

            // if the finished level is the highest in this chapter, then return it
            if (level.index + 1 >= LevelDataController.GetCoreLevelsCount(levelsData, chapter))
            {
                return finishedLvl;
            }

            // Example: with 10 core levels and level.index 3, the next level is index 4, and if
            // that level is blocked it is flagged heroic.
            Level nextLevel    = LevelDataController.GetCoreMemory(levelsData, chapter, level.index + 1);

            if (nextLevel.isBlocked)
            {
                isHeroic = true;
            }

            return nextLevel.index;
        }

        public int GetFirstExpertLevel(string chapter, int maxlevelIndex)
        { 
            // Scans indexes 0 to maxlevelIndex - 1 for the first level recorded with exactly one
            // star, and returns maxlevelIndex if none has one. Every scanned index must have a
            // recorded level, because GetLevelInfo returns null past the end of the list.
            for (int i = 0; i < maxlevelIndex; i++)
            {
                if (GetLevelInfo(chapter, "coreMemories", i).stars == 1)
                {
                    return i;
                }
            }

            return maxlevelIndex;
        }

        public int GetStarsAchievedUntilFarthestLevel(string chapter, string progression)
        {
            // Goes through the DordaTo singleton instead of this instance, and counts stars from
            // the progression whose key is passed.
            int farthestLevelIndex = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(chapter, progression);
            // A farthest index of -1 makes the sum 0.
            int starsAchived = GetStarsAchievedUntilLevel(chapter, progression, farthestLevelIndex);
            return starsAchived;
        }

        // Returns the total stars achieved from 0 until farthestLevelIndex
        public int GetStarsAchievedUntilLevel(string chapter, string progressionKey, int farthestLevelIndex)
        { 
            int starsAchived = 0;
            LevelSlot level; 
            // The bound is inclusive: stars 3, 2 and 1 with farthestLevelIndex 2 sum to 6, and -1
            // runs no iterations. Each index up to the bound must have a recorded level.
            for (int i = 0; i <= farthestLevelIndex; i++)
            { 
                level = GetLevelInfo(chapter, progressionKey, i);
                starsAchived += level.stars;
            }

            return starsAchived;
        }

        public LevelSlot GetLevelInfo(string chapter, string progressionKey, int levelIndex)
        {
            // The entry must exist, since GetProgression returns null for an unknown key. An index
            // at or past the level count returns null.
            ProgressionSlot progression = GetProgression(chapter, progressionKey);
            if (progression.levels.Count > levelIndex)
            {
                return progression.levels[levelIndex];
            }

            return null;
        }

        public void ClearAllLevels(string chapter, string progressionKey)
        {
        }

        public bool AddOrUpdateProgression(string chapter, string progressionKey, int levelIndex, int stars, int score)
        {
            // Creates a missing entry first, which fires the update event once before the write
            // below fires it again.
            if (!ExistProgression(chapter, progressionKey))
            {
                AddProgression(chapter, progressionKey);
            }

            ProgressionSlot progression = GetProgression(chapter, progressionKey);
            // Results can only be appended at the next free index or overwrite an existing one.
            // With 3 levels, index 3 appends and index 1 replaces stars and score outright, even
            // with lower values. Index 5 returns false without firing the event.
            if (progression.levels.Count == levelIndex)
            {
                progression.levels.Add(new LevelSlot{ stars = stars, score = score });
            }
            else if (progression.levels.Count > levelIndex)
            {
                progression.levels[levelIndex].stars = stars;
                progression.levels[levelIndex].score = score;
            }
            else {
                return false;
            }

            if (OnUpdatedProgression != null)
                OnUpdatedProgression();

            return true;
        }

    }

}
