/*
 * A tutorial entry for a level that adds a difficulty value; Clone returns a shallow copy.
 */
using System;


namespace Core.Json.Levels
{
	[Serializable]
	public class LevelTutorialData: TutorialDataAbstract
	{
		public int difficulty;

		public LevelTutorialData() : base()
		{
		}

		public override object Clone()
		{
			LevelTutorialData cloneObj = (LevelTutorialData)MemberwiseClone();
			return cloneObj;
		}
	}
}
