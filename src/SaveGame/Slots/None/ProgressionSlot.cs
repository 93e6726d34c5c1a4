/*
 * Old-format progression types: a named, lockable map holding an ordered list of level results,
 * each a stars and score pair, plus a purchase name and quantity pair.
 */
using System.Collections.Generic;
namespace SaveGame.Slots.None
{
    [System.Serializable]
    public class ProgressionSlot
    {
        public string name;
        public bool isLocked;
        public List<LevelSlot> levels;

        public ProgressionSlot ()
        {
            levels = new List<LevelSlot> ();
        }

        public ProgressionSlot (string name) : this ()
        {
            this.name = name;
        }

        /// <summary>
        /// Count minus one, which treats the last entry as the farthest finished level. Three
        /// entries give 2, and an empty list gives -1.
        /// </summary>
        public int farthestLevelFinished {
            get{ return levels.Count - 1; }
        }
    }

    [System.Serializable]
    public class LevelSlot
    {
        public int stars;
        public int score;

        public LevelSlot () {}
    }

    [System.Serializable]
    public class PurchaseSlot
    {
        public string name;
        public int quantity;

        public PurchaseSlot () {}
    }
}
