/*
 * Current-format record of executed tutorial items and groups, created empty. Version_None appends
 * the old lists into it.
 */
using System.Collections.Generic;
using System;
using SaveGame.Slots;

namespace SaveGame.Slots {
    [System.Serializable]
	public class TutorialsSlot {
	   public List<string> executedTutorialItems;
	   public List<string> executedTutorialGroups;

	   public TutorialsSlot()
	   {
	   	executedTutorialItems = new List<string>();
	   	executedTutorialGroups = new List<string>();
	   }
	}
}
