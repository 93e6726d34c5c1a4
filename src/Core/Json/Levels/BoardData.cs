/*
 * Holds one board's level settings as JsonFx-serializable fields: background and color strings,
 * characters in two forms, win-condition serializers keyed by string, tutorial entries, and a
 * character-template list that the [JsonIgnore] keeps out of JSON.
 */
using System;
using System.Collections.Generic;
using Core.Json.Levels.WinConditionsSerializer;
using Core.Json.Levels.CharactersSerializer;
using JsonFx.Json;


namespace Core.Json.Levels
{
	[Serializable]
	public class BoardData: ICloneable
	{
		public string boardBackground;
		public string boardColor;
		public List<AbstractCharacterSerializer> characters;
		public List<string> charactersV2;
		public Dictionary<string, AbstractWinConditionSerializer> objectives;
		public List<LevelTutorialData> tutorials;

		[JsonIgnore]
		public List<CharacterTemplate> charactersTemplate;
		
		#region OBJECT_LIFECYCLE

		/// <summary>
		/// Every collection starts empty and every string starts as empty, so code reading a fresh
		/// board needs no null checks.
		/// </summary>
		public BoardData()
		{
			boardBackground = string.Empty;
			boardColor = string.Empty;
			characters = new List<AbstractCharacterSerializer>();
			objectives = new Dictionary<string, AbstractWinConditionSerializer>();
			tutorials = new List<LevelTutorialData>();
			charactersV2 = new List<string>();
			charactersTemplate = new List<CharacterTemplate>();
		}

		#endregion OBJECT_LIFECYCLE

		#region PUBLIC_METHODS


		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone and the original share the same lists
		/// and dictionary.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		#endregion PUBLIC_METHODS
	}
}
