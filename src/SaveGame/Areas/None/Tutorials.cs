/*
 * Exposes the lists of executed tutorial items and groups stored in the slot, filling them from
 * the "tutorials" part of a parsed save when one is given.
 */
using System.Collections.Generic;
using ObnoNex.Utils;
using SaveGame.Slots.None;

namespace SaveGame.Areas.None
{
    public class Tutorials
    {
        private ObbeNia_None slot;

        public Tutorials(ObbeNia_None slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;
            if (jsonDict == null) return;

            // When a dictionary is present the "tutorials" key must exist, and a value that is not
            // a dictionary skips deserializing.
            Deserialize(jsonDict["tutorials"] as Dictionary<string, object>);
        }

        void Deserialize(Dictionary<string, object> tutorials)
        {
            if (tutorials == null)
                return;

            // Once the tutorials dictionary exists both keys must be present, and values that are
            // not string arrays become empty lists.
            slot.tutorials.executedTutorialItems    = DeserializeStringList(tutorials["executedTutorialItems"] as string[]);
            slot.tutorials.executedTutorialGroups   = DeserializeStringList(tutorials["executedTutorialGroups"] as string[]);
        }

        List<string> DeserializeStringList(string[] stringArray)
        {
            if (stringArray == null)
                return new List<string>();

            return new List<string>(stringArray);
        }

        /// <summary>
        /// Returns the slot's own list, so changes made through it go straight into the save data.
        /// </summary>
        public List<string> ExecutedTutorialItems
        { 
            get { return slot.tutorials.executedTutorialItems; } 
        }

        public List<string> ExecutedTutorialGroups 
        { 
            get { return slot.tutorials.executedTutorialGroups; } 
        }
    }
}
