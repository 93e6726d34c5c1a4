/*
 * Old-format record of executed tutorial items and groups as string lists. The constructor creates
 * both empty, so entries can be appended directly.
 */
using System.Collections.Generic;
using System;
using SaveGame.Slots;

namespace SaveGame.Slots.None {
    [System.Serializable]
    public class TutorialsSlot {
        public List<string> executedTutorialItems;
        public List<string> executedTutorialGroups;

        public TutorialsSlot ()
        {
            executedTutorialItems = new List<string>();
            executedTutorialGroups = new List<string>();
        }
    }
}
