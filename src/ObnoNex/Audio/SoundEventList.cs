using System;
using System.Collections.Generic;
using ElmeNex.Engine.Audio;
using UnityEngine;

namespace ObnoNex.Audio
{
	/// <summary>
	/// Asset holding sound events plus the scenes they are available in.
	/// </summary>
	[Serializable]
	public class SoundEventList : ScriptableObject
	{
		public List<SoundEvent> SoundEvents = new List<SoundEvent>();

		[Serializable]
		public class SceneLifeSpan
		{
			public enum Scene{
				Splash = 0,
				Main = 1,
				DroidBay = 2,
				Game = 3,
				/// <summary>
				/// Planet scenes use 50 and up, apart from the numbered core scenes 0 to 3.
				/// </summary>
				Jakku = 50,
				Takodana = 51
			}
			public Scene scene;
			public override string ToString ()
			{
				// Core scenes get an index prefix, e.g. Game becomes "3_Game"; planet scenes use
				// their bare name. An undefined value logs an error and returns an empty string.
				switch (scene) {
				case Scene.Splash:return "0_Splash";
				case Scene.Main:return "1_Main";
				case Scene.DroidBay:return "2_DroidBay";
				case Scene.Game:return "3_Game";
				case Scene.Jakku:return "Jakku";
				case Scene.Takodana:return "Takodana";
				default :
					Debug.LogError("[SoundEventList] SCENE NOT DEFINED "+scene);
					return string.Empty;
				}
			}
		}
		/// <summary>
		/// Specify which scene this audio list will be available
		/// </summary>
		public List<SceneLifeSpan> lifeSpan;

		/// <summary>
		/// The context name is recomended to name as follows
		/// common for common elements
		/// ui for user interface element
		/// SceneName Scene Specific audio
		/// </summary>
		public string contextName;

		public SoundEventList pointerToList;
	}
}
