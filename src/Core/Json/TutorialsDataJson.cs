/*
 * Serializable tutorial lists: each scene name paired with its tutorial item keys.
 */
using System;

namespace Core.Json
{
	[Serializable]
	public class TutorialsDataJson
	{
		public SceneTutorials[] scenesTutorials;
	}

	[Serializable]
	public class SceneTutorials
	{
		public string scene;
		public string[] tutorialItems;
	}
}
