/*
 * Tracks which tutorial items and tutorial groups have run, as two string lists in the shared
 * slot.tutorials object. The constructor loads them from the "tutorials" section of a parsed JSON
 * dictionary. The Set, Remove and Is methods then add, drop and look up ids in those lists.
 */
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
	public class Tutorials
	{
        ObbeNia slot;

		public Tutorials(ObbeNia slot, Dictionary<string, object> jsonDict)
		{
            this.slot = slot;
          
			if (jsonDict == null)
			{
				return;
			}

			// A value that is not a dictionary becomes null through the as-cast, and Deserialize
			// then keeps the existing lists.
			Deserialize(jsonDict["tutorials"] as Dictionary<string, object>);
		}

		void Deserialize(Dictionary<string, object> tutorials)
        {
            if(tutorials == null)
            {
                return;
            }
			// Non-array values become empty lists through DeserializeStringList.
			slot.tutorials.executedTutorialItems = DeserializeStringList(tutorials["executedTutorialItems"] as string[]);
            slot.tutorials.executedTutorialGroups = DeserializeStringList(tutorials["executedTutorialGroups"] as string[]);
        }

        List<string> DeserializeStringList(string[] stringArray)
        {
            if(stringArray == null)
            {
                return new List<string>();
            }

            return new List<string>(stringArray);
        }

        public void SetExecutedTutorialItem(string itemId)
        {
            // Ids already present are skipped, so each id appears once and Remove, which drops
            // only the first occurrence, clears it fully.
            if(!slot.tutorials.executedTutorialItems.Contains(itemId))
            {
                slot.tutorials.executedTutorialItems.Add(itemId);
            }
        }

        public void RemoveExecutedTutorialItem(string itemId)
        {
            slot.tutorials.executedTutorialItems.Remove(itemId);
        }

        public bool IsExecutedTutorialItem(string itemId)
        {
            // A null list counts as nothing executed.
            if(slot.tutorials.executedTutorialItems == null)
            {
                return false;
            }

            for(int i = 0; i < slot.tutorials.executedTutorialItems.Count; i++)
            {
                if(slot.tutorials.executedTutorialItems[i] == itemId)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetExecutedTutorialGroup(string groupId)
        {
            if (!slot.tutorials.executedTutorialGroups.Contains(groupId))
            {
                slot.tutorials.executedTutorialGroups.Add(groupId);
            }
        }

        public void RemoveExecutedTutorialGroup(string groupId)
        {
            slot.tutorials.executedTutorialGroups.Remove(groupId);
        }

        public bool IsExecutedTutorialGroup(string groupId)
        {
            if (slot.tutorials.executedTutorialGroups == null)
            {
                return false;
            }

            for (int i = 0; i < slot.tutorials.executedTutorialGroups.Count; i++)
            {
                if (slot.tutorials.executedTutorialGroups[i] == groupId)
                {
                    return true;
                }
            }
            return false;
        }
	}
}
