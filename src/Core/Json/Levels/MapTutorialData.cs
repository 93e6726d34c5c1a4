/*
 * A tutorial entry for a map level and a difficulty, where difficulty starts at -1; Clone returns
 * a shallow copy.
 */
using System;


namespace Core.Json.Levels
{
	[Serializable]
	public class MapTutorialData: TutorialDataAbstract
	{
		public int level;
		public int difficulty = -1;

		public MapTutorialData() : base()
		{
		}

		public override object Clone()
		{
			MapTutorialData cloneObj = (MapTutorialData)MemberwiseClone();
			return cloneObj;
		}

		private int lastSavedDifficulty = 0;
		private int lastSavedLevel = 0;
		private string lastSavedChapter;
	}
}
