/*
 * Turns the untyped object graph that JsonFx builds from the Json/Levels resource into Level,
 * BoardData, reward and tutorial objects. Callers get the graph from GetChaptersObject and pass it
 * as father to each query. Each query walks father["chapter"][chapterKey]["coreMemories"] and
 * parses the requested entry again on every call, with no caching. GetLevel does the full parse,
 * covering boards through GetPuzzle, win conditions and characters through type lookups, and map
 * tutorials; GetMinimumInfoLevel reads only scalar settings and rewards. While
 * Application.isPlaying is true, missing move offsets and currency rewards are filled from the
 * progression configuration, so results differ between play mode and the editor.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using JsonFx.Json;
using ObnoNex.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using Core.Json.Levels.CharactersSerializer;
using Core.Json.Levels.WinConditionsSerializer;
using UnityEngine;

namespace Core.Json.Levels
{
	public static class LevelDataController
	{
		/// <summary>
		/// Builds one Chapter for each key in father["chapter"] and fills its coreMemories with
		/// fully parsed levels. A chapter whose coreMemories isn't an array of dictionaries keeps
		/// an empty list, but a chapter without that key makes the indexer throw. The gates field
		/// is not filled here.
		/// </summary>
		public static Dictionary<string, Chapter> GetChapterList (object father)
		{
			Dictionary<string, Chapter>  chapterList= new Dictionary<string, Chapter>();
			foreach (KeyValuePair<string, object> chapter in GetBase (father)) 
			{
				Chapter c = new Chapter ();
				if (((Dictionary<string, object>)chapter.Value)["coreMemories"].GetType () == typeof(Dictionary<string, object>[]))
				{
					foreach (Dictionary<string, object> level in (Dictionary<string, object>[])((Dictionary<string, object>)chapter.Value)["coreMemories"]) 
					{
						c.coreMemories.Add (GetLevel (level));
					}
				}
				chapterList.Add (chapter.Key, c);
			}

			return chapterList;
		}



		/// <summary>
		/// Returns 0 when the root has no version key. A version value that isn't a boxed int makes
		/// the cast throw.
		/// </summary>
		public  static int Version(object father)
		{
			if (((Dictionary<string, object>)father).ContainsKey("version"))
			{
				return (int)((Dictionary<string, object>)father)["version"];
			}

			return 0;
		}

		/// <summary>
		/// Uses 'as', so a chapter node of another type yields null. The root cast and the
		/// "chapter" key lookup still throw if the root is the wrong type or the key is missing.
		/// </summary>
		static  Dictionary<string,object> GetBase(object father)
		{
			return ((Dictionary<string, object>)father)["chapter"] as Dictionary<string,object>;

		}

		/// <summary>
		/// An unknown chapter key throws KeyNotFoundException rather than returning null.
		/// </summary>
		static  Dictionary<string,object> GetChapter (object father, string chapter)
		{
			return GetBase (father) [chapter] as Dictionary<string, object>;
		}

		public static Level GetCoreMemory(object father, string chapter, int index)
		{
			// Returns null when index is at or past the end of coreMemories; GetTotalKeysCount and
			// GetLevelHeroicMemoryPrefabName test for that null. The chapter lookup runs twice on
			// each call.
			if (index   < ((Dictionary<string, object>[])GetChapter (father, chapter)["coreMemories"]).Length)
			{
				return GetLevel(((Dictionary<string, object>[])GetChapter (father, chapter)["coreMemories"])[index]);
			}

			return null;
		}



		public static string[] GetCoreNamesFromChapter(object father, string chapter)
		{
			List<string>  levelsName = new List<string>();
			// Reads description straight from each raw entry without parsing the level, using an
			// empty string when the key is absent. The result keeps the order of coreMemories.
			foreach (Dictionary<string, object> coreLevel in (Dictionary<string, object>[])GetChapter(father, chapter)["coreMemories"])
			{
				levelsName.Add(coreLevel.TryGetValue("description", string.Empty));
			}
			return levelsName.ToArray () ;
		}

		public static Level GetMinimumInfoCoreMemory(object father, string chapter, int index)
		{
			// Same bounds rule as GetCoreMemory, but the entry goes through the lighter
			// GetMinimumInfoLevel parse.
			if (index   < ((Dictionary<string, object>[])GetChapter (father, chapter)["coreMemories"]).Length)
			{
				return GetMinimumInfoLevel(((Dictionary<string, object>[])GetChapter (father, chapter)["coreMemories"])[index]);
			}
			
			return null;
		}

		public static int GetCoreLevelsCount(object father, string chapter)
		{
			return ((Dictionary<string, object>[])GetChapter (father, chapter)["coreMemories"]).Length;
		}

		/// <summary>
		/// index, difficulty and layoutPrefab are required and cast directly; every other field
		/// falls back to the default given here. inProgress, description, music, puzzle and map
		/// tutorials are not read, so they keep the constructor values, which include one empty
		/// BoardData in puzzle. Unlike GetLevel, this leaves the -999 move offsets unchanged even
		/// in play mode.
		/// </summary>
		static  Level GetMinimumInfoLevel (Dictionary<string, object> dictionary)
		{
			Level lvl = new Level ();
			lvl.index = (int)dictionary ["index"];
			lvl.difficulty = (int)dictionary ["difficulty"];
			lvl.layoutPrefab = (string)dictionary ["layoutPrefab"];
			lvl.costByKey = dictionary.TryGetValue(  "costByKey", 0);
			lvl.isBlocked = dictionary.TryGetValue(  "isBlocked", false);
			lvl.quantityKey = dictionary.TryGetValue(  "quantityKey", 0);
			lvl.heroicMemoryPrefabName = dictionary.TryGetValue(   "heroicMemoryPrefabName", string.Empty);
			lvl.movesToComplete = dictionary.TryGetValue(  "movesToComplete", 1);
			lvl.movesOffsetEasy = dictionary.TryGetValue(  "movesOffsetEasy", -999);
			lvl.movesOffsetMedium = dictionary.TryGetValue(  "movesOffsetMedium", -999);
			lvl.isHorizontalInOut = dictionary.TryGetValue(  "isHorizontalInOut", false);
			lvl.isOnlyOneTier = dictionary.TryGetValue(  "isOnlyOneTier", false);
			lvl.canBuyWithHardCoins = dictionary.TryGetValue(  "canBuyWithHardCoins", true);
			// timeToUnlock defaults to 60 here and in GetLevel, while the constructor leaves it at
			// 0.
			lvl.timeToUnlock = dictionary.TryGetValue("timeToUnlock", 60);

			// These flags record whether the tier already lists each currency, so the defaults
			// further down are added only for the missing ones. They are reset before tier2 is
			// read.
			bool memory = false;
			bool gems = false;
			
			
			Reward reward;
			// When tier1 is not an array of dictionaries, no listed rewards are read, but the
			// play-mode defaults below are still added. A missing tier1 key throws from the
			// indexer.
			if(dictionary ["tier1"] is Dictionary<string, object>[])
			{
				foreach (Dictionary<string, object> c in dictionary["tier1"] as Dictionary<string, object>[])
				{
					reward = new Reward ();
					// An entry with no name counts as Gems and sets the gems flag.
					reward.name = c.TryGetValue( "name", "Gems");
					reward.quantity = c.TryGetValue( "quantity", 1);
					reward.family = c.TryGetValue( "family", "Currency");
					
					if(reward.name == "MemoryDiscs")
					{
						memory = true;
					}
					
					if(reward.name == "Gems")
					{
						gems = true;
					}
					
					// In play mode, entries with a quantity of 0 or less are dropped but still set
					// their flag, so an explicit Gems entry with quantity 0 suppresses the default
					// Gems reward. Outside play mode every entry is kept.
					if(reward.quantity > 0 || !Application.isPlaying){
						lvl.tier1.Add (reward);
					}
					
				}
			}
			
			
			// For example, in play mode with tier1 holding only {name: Gems, quantity: 5}, the
			// Gems entry is kept and memory stays false. A MemoryDiscs reward using
			// normalSoftCoinsRewards is then appended if that value is above 0, and no second Gems
			// entry is added.
			if(Application.isPlaying)
			{
				if(!memory)
				{
					reward = new Reward();
					reward.name = "MemoryDiscs";
					reward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalSoftCoinsRewards;
					reward.family = "Currency";
					if(reward.quantity > 0){
						lvl.tier1.Add(reward);
					}
				}
				
				if(!gems)
				{
					reward = new Reward();
					reward.name = "Gems";
					reward.quantity =  Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalHardCoinsRewards;
					reward.family = "Currency";
					
					if(reward.quantity > 0){
						lvl.tier1.Add (reward);
					}
				}
				
			}
			
			
			
			memory = false;
			gems = false;
			
			
			
			if(dictionary ["tier2"] is Dictionary<string, object>[])
			{
				foreach (Dictionary<string, object> c in dictionary["tier2"] as Dictionary<string, object>[])
				{
					reward = new Reward ();
					reward.name = c.TryGetValue( "name", "Gems");
					reward.quantity = c.TryGetValue( "quantity", 1);
					reward.family = c.TryGetValue( "family", "Currency");
					
					if(reward.name == "MemoryDiscs")
					{
						memory = true;
					}
					
					if(reward.name == "Gems")
					{
						gems = true;
					}
					
					if(reward.quantity > 0 || !Application.isPlaying){
						lvl.tier2.Add ( reward );
					}
					
				}
			}
			
			
			// tier2 takes its defaults from the expert values, whereas tier1 uses the normal ones.
			if(Application.isPlaying)
			{
				if(!memory)
				{
					reward = new Reward();
					reward.name = "MemoryDiscs";
					reward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertSoftCoinsRewards;
					reward.family = "Currency";
					
					if(reward.quantity > 0){
						
						lvl.tier2.Add(reward);
					}
				}
				
				if(!gems)
				{
					reward = new Reward();
					reward.name = "Gems";
					reward.quantity =  Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertHardCoinsRewards;
					reward.family = "Currency";
					
					if(reward.quantity > 0){
						lvl.tier2.Add (reward);
					}
				}
			}

			return lvl;
		}

		/// <summary>
		/// Full parse of one coreMemories entry. index, inProgress, description, difficulty,
		/// layoutPrefab, tier1, tier2 and puzzle are required and read with direct casts or
		/// indexers, so a missing key or a wrong type throws. All other keys are optional.
		/// </summary>
		static  Level GetLevel (Dictionary<string, object> dictionary)
		{
			Level lvl = new Level ();
			lvl.index = (int)dictionary ["index"];
			lvl.inProgress = (bool)dictionary ["inProgress"];
			lvl.description =  (string)dictionary["description"];
			if(dictionary.ContainsKey("descriptionText"))
			{
				lvl.descriptionText =  (string)dictionary["descriptionText"];
			}

			// When musicKey is present, musicQuantity defaults to 1 and musicKeyOverrided to
			// false. Without musicKey, all three music fields are reset to empty or zero.
			if (dictionary.ContainsKey("musicKey"))
			{
				lvl.musicKey =  (string)dictionary["musicKey"];
				lvl.musicQuantity = dictionary.ContainsKey("musicQuantity") ? (int)dictionary["musicQuantity"] : 1;
				lvl.musicKeyOverrided =  dictionary.ContainsKey("musicKeyOverrided") ? (bool)dictionary["musicKeyOverrided"] : false;;
			}
			else
			{
				lvl.musicKey = string.Empty;
				lvl.musicQuantity = 0;
				lvl.musicKeyOverrided = false;
			}
			lvl.difficulty = (int)dictionary ["difficulty"];

			lvl.layoutPrefab = (string)dictionary ["layoutPrefab"];
			lvl.costByKey = dictionary.TryGetValue(  "costByKey", 0);
			lvl.isBlocked = dictionary.TryGetValue(  "isBlocked", false);
			lvl.quantityKey = dictionary.TryGetValue(  "quantityKey", 0);
			lvl.heroicMemoryPrefabName = dictionary.TryGetValue(   "heroicMemoryPrefabName", string.Empty);
			lvl.movesToComplete = dictionary.TryGetValue(  "movesToComplete", 1);
			lvl.movesOffsetEasy = dictionary.TryGetValue(  "movesOffsetEasy", -999);
			lvl.movesOffsetMedium = dictionary.TryGetValue(  "movesOffsetMedium", -999);
			lvl.isHorizontalInOut = dictionary.TryGetValue(  "isHorizontalInOut", false);
			lvl.isOnlyOneTier = dictionary.TryGetValue(  "isOnlyOneTier", false);
			lvl.canBuyWithHardCoins = dictionary.TryGetValue(  "canBuyWithHardCoins", true);
			lvl.timeToUnlock = dictionary.TryGetValue("timeToUnlock", 60);


			bool memory = false;
			bool gems = false;
			
			// The -999 marker is replaced only in play mode: movesOffsetEasy takes
			// normalMovesOffset and movesOffsetMedium takes expertTierMovesOffset. An explicit
			// value in the JSON is kept as it is.
			if(Application.isPlaying)
			{
				if(lvl.movesOffsetEasy == -999)
				{
					lvl.movesOffsetEasy = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalMovesOffset;
				}
				
				if(lvl.movesOffsetMedium == -999)
				{
					lvl.movesOffsetMedium = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertTierMovesOffset;
				}
			}
			
			
			Reward reward;
			// The reward handling from here to the puzzle parse matches GetMinimumInfoLevel step
			// for step, so both parses give the same tiers for the same entry.
			if(dictionary ["tier1"] is Dictionary<string, object>[])
			{
				foreach (Dictionary<string, object> c in dictionary["tier1"] as Dictionary<string, object>[])
				{
					reward = new Reward ();
					reward.name = c.TryGetValue( "name", "Gems");
					reward.quantity = c.TryGetValue( "quantity", 1);
					reward.family = c.TryGetValue( "family", "Currency");
					
					if(reward.name == "MemoryDiscs")
					{
						memory = true;
					}
					
					if(reward.name == "Gems")
					{
						gems = true;
					}
					
					if(reward.quantity > 0 || !Application.isPlaying){
						lvl.tier1.Add (reward);
					}
					
				}
			}
			
			
			if(Application.isPlaying)
			{
				if(!memory)
				{
					reward = new Reward();
					reward.name = "MemoryDiscs";
					reward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalSoftCoinsRewards;
					reward.family = "Currency";
					if(reward.quantity > 0){
						lvl.tier1.Add(reward);
					}
				}
				
				if(!gems)
				{
					reward = new Reward();
					reward.name = "Gems";
					reward.quantity =  Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.normalHardCoinsRewards;
					reward.family = "Currency";
					
					if(reward.quantity > 0){
						lvl.tier1.Add (reward);
					}
				}
				
			}
			
			
			
			memory = false;
			gems = false;
			
			
			
			if(dictionary ["tier2"] is Dictionary<string, object>[])
			{
				foreach (Dictionary<string, object> c in dictionary["tier2"] as Dictionary<string, object>[])
				{
					reward = new Reward ();
					reward.name = c.TryGetValue( "name", "Gems");
					reward.quantity = c.TryGetValue( "quantity", 1);
					reward.family = c.TryGetValue( "family", "Currency");
					
					if(reward.name == "MemoryDiscs")
					{
						memory = true;
					}
					
					if(reward.name == "Gems")
					{
						gems = true;
					}
					
					if(reward.quantity > 0 || !Application.isPlaying){
						lvl.tier2.Add ( reward );
					}
					
				}
			}
			
			
			if(Application.isPlaying)
			{
				if(!memory)
				{
					reward = new Reward();
					reward.name = "MemoryDiscs";
					reward.quantity = Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertSoftCoinsRewards;
					reward.family = "Currency";
					
					if(reward.quantity > 0){
						
						lvl.tier2.Add(reward);
					}
				}
				
				if(!gems)
				{
					reward = new Reward();
					reward.name = "Gems";
					reward.quantity =  Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertHardCoinsRewards;
					reward.family = "Currency";
					
					if(reward.quantity > 0){
						lvl.tier2.Add (reward);
					}
				}
			}
			// GetPuzzle returns null when puzzle isn't an array of dictionaries, and that null
			// replaces the constructor's one-board list.
			lvl.puzzle = GetPuzzle (dictionary["puzzle"]);

			// Map tutorial lists are replaced only when their key exists; otherwise the empty
			// lists from the constructor remain.
			if (dictionary.ContainsKey("beforeLevelMapTutorials")) {
				lvl.beforeLevelMapTutorials =  GetMapTutorials(dictionary["beforeLevelMapTutorials"]);
			}
			if (dictionary.ContainsKey("afterLevelWonMapTutorials")) {
				lvl.afterLevelWonMapTutorials =  GetMapTutorials(dictionary["afterLevelWonMapTutorials"]);
			}

			return lvl;
		}

		/// <summary>
		/// Builds one BoardData for each dictionary in the puzzle array, keeping array order. Each
		/// board needs characters and objectives keys: a missing key throws from the indexer, and
		/// objectives that aren't a dictionary leave the foreach iterating over null.
		/// </summary>
		static List<BoardData> GetPuzzle (object puzzle)
		{
			List<BoardData>  puzzles = new List<BoardData>();
			if (puzzle.GetType () != typeof(Dictionary<string, object>[])) return null;
			foreach (Dictionary<string, object>  d in (Dictionary<string, object>[])puzzle)
			{
				BoardData b = new BoardData();
				b.boardBackground = d.TryGetValue(   "boardBackground", "SWBackgroundBeveled");
				b.boardColor = d.TryGetValue(   "boardColor", "Jakku Desert");

				// Each element goes through GetCharacter, which picks the serializer type from the
				// character configuration.
				if (d["characters"].GetType () == typeof(Dictionary<string, object>[]))
				{
					foreach (Dictionary<string, object> ch in (Dictionary<string, object>[])d["characters"])
					{
						AbstractCharacterSerializer c = GetCharacter (ch);
						b.characters.Add (c);
					}
				}
			

				// charactersV2 holds each character as a JSON string. The raw string goes into
				// charactersV2 and the parsed CharacterTemplate into charactersTemplate, at the
				// same position. LevelInfo.UpdateCharacters later regenerates the strings from the
				// templates.
				if (d.ContainsKey("charactersV2") && d["charactersV2"].GetType () == typeof(string[]))
				{
					foreach (string ch in (string[])d["charactersV2"])
					{
						b.charactersV2.Add(ch);
						CharacterTemplate asd = JsonReader.Deserialize<CharacterTemplate>(ch);
						asd.DeserializeContent();
						// actionsSerialized is emptied once DeserializeContent has run on the
						// template.
						asd.actionsSerialized.Clear();
						b.charactersTemplate.Add(asd);
					}
				}
				// Each objective key is a type name and its value is the serialized data; both go
				// to GetWinCondition. The keys also become the keys of b.objectives.
				foreach (object  d2 in d["objectives"] as Dictionary<string, object>)
				{
					AbstractWinConditionSerializer o = GetWinCondition((KeyValuePair<string,object>)d2);
					b.objectives.Add(((KeyValuePair<string,object>)d2).Key, o);
				}

				if (d.ContainsKey("tutorials") )
				{
					object tutorialsAux = d["tutorials"];
					if(tutorialsAux != null && tutorialsAux is Dictionary<string, object>[])
					{
						foreach (Dictionary<string, object>  tutorialDataDict in (Dictionary<string, object>[])tutorialsAux)
						{
							LevelTutorialData tutorialData = new LevelTutorialData();

							tutorialData.prefab = tutorialDataDict.TryGetValue("prefab", (string)null);
							// Tutorial entries with no prefab or no chapter are skipped without
							// notice. groupId may stay null, and difficulty defaults to 0.
							if(string.IsNullOrEmpty(tutorialData.prefab))
							{
								continue;
							}

							tutorialData.chapter = tutorialDataDict.TryGetValue("chapter", (string)null);
							if(string.IsNullOrEmpty(tutorialData.chapter))
							{
								continue;
							}

							tutorialData.groupId = tutorialDataDict.TryGetValue("groupId", (string)null);
							tutorialData.difficulty = tutorialDataDict.TryGetValue("difficulty", (int)0);

							b.tutorials.Add(tutorialData);
						}
					}
				}

				puzzles.Add (b);
			}

			return puzzles;
		}

		/// <summary>
		/// Entries without a prefab key are skipped. The other keys are optional and otherwise stay
		/// at MapTutorialData defaults, but any value present must match its cast type exactly.
		/// Input that isn't an array of dictionaries gives an empty list, never null.
		/// </summary>
		static List<MapTutorialData> GetMapTutorials(object mapTutorialsArrayDict){
			List<MapTutorialData> r =  new List<MapTutorialData>();

			if(mapTutorialsArrayDict != null && mapTutorialsArrayDict is Dictionary<string, object>[])
			{
				foreach(Dictionary<string, object> curMapTutDataValue in (Dictionary<string, object>[])mapTutorialsArrayDict)
				{
					object nValue;
					MapTutorialData cMapTutData = new MapTutorialData();
					if(curMapTutDataValue.TryGetValue("prefab", out nValue)) {
						cMapTutData.prefab = (string)nValue;
						if(curMapTutDataValue.TryGetValue("groupId", out nValue)) {
							cMapTutData.groupId = (string)nValue;
						}
						if(curMapTutDataValue.TryGetValue("difficulty", out nValue)) {
							cMapTutData.difficulty = (int)nValue;
						}
						if(curMapTutDataValue.TryGetValue("level", out nValue)) {
							cMapTutData.level = (int)nValue;
						}
						if(curMapTutDataValue.TryGetValue("chapter", out nValue)) {
							cMapTutData.chapter = (string)nValue;
						}
						r.Add(cMapTutData);
					}
				}
			}

			return r;
		}

		/// <summary>
		/// Loads the Json/Levels text asset from Resources and returns the JsonFx object graph,
		/// which the other methods take as father and cast to Dictionary&lt;string, object&gt;. A
		/// missing asset makes reading .text throw.
		/// </summary>
		public static object GetChaptersObject ()
		{
			TextAsset rootTextAsset = Resources.Load<TextAsset>( "Json/Levels"  );
			return JsonReader.Deserialize(rootTextAsset.text);
		}

		/// <summary>
		/// The objective key must be a type name that Type.GetType can resolve, and that type needs
		/// a public parameterless constructor. Deserialize receives the raw value and the game
		/// sprites from the atlas loader.
		/// </summary>
		public static AbstractWinConditionSerializer GetWinCondition(KeyValuePair<string,object> obj)
		{
			System.Type type =  System.Type.GetType(obj.Key);
			object instance = System.Activator.CreateInstance(type);
			return (instance as AbstractWinConditionSerializer).Deserialize(obj.Value, Singleton<DordaTo>.Instance.atlasLoader.gameSprites);
		}

		public static AbstractCharacterSerializer GetCharacter(Dictionary<string,object> ch)
		{
			string prefabName;
			// A character entry without a prefab uses NightWatcherWorm. Both the serializer type
			// and the CharacterInfo come from the character configuration for that prefab.
			prefabName = ch.TryGetValue("prefab", "NightWatcherWorm");

			System.Type typeToSerialize = typeof(CharacterCollectSerializer);
			CharacterInfo characterInfo = null;

			characterInfo = Singleton<DordaTo>.Instance.configuration.characters.GetCharacterInfo(prefabName);

			typeToSerialize = Singleton<DordaTo>.Instance.configuration.characters.GetCharacterType(characterInfo.name);

			object instance = System.Activator.CreateInstance(typeToSerialize);
	
			return (instance as AbstractCharacterSerializer).Deserialize(ch, characterInfo, Singleton<DordaTo>.Instance.atlasLoader.gameSprites);

		}
		
		/// <summary>
		/// Returns the index of the first core level flagged isBlocked. It also returns 0 when no
		/// level is blocked, so a result of 0 doesn't show whether level 0 is blocked. Each pass of
		/// the loop re-reads the count and fully parses the level again.
		/// </summary>
		public static int GetFirstHeroic(object father, string chapter)
		{

			for(int i=0; i < GetCoreLevelsCount(father,chapter); i++)
			{
				Level level = GetCoreMemory(father,chapter,i);
				if(level.isBlocked)
				{
					return i;
				}
			}
			
			return 0;
		}
		
		/// <summary>
		/// Sums MemoryDiscs quantities over core levels 0 to levelNumber-1, taking only the first
		/// MemoryDiscs reward in each tier. In play mode these sums include the defaults from the
		/// configuration. For example, levelNumber 3 with each level giving 2 in tier1 and 3 in
		/// tier2 yields 15. Indices past the end return null from GetCoreMemory and are skipped.
		/// </summary>
		public static int GetTotalKeysCount(object father, string chapter, int levelNumber)
		{
			Level level;
			int numKeys=0;
			for (int i = 0; i < levelNumber; i++) {
				level = GetCoreMemory (father, chapter, i);
				if(level == null) continue;
				
				Reward reward;
				
				reward = GetReward(level.tier1,"MemoryDiscs");
				if(reward != null){
					numKeys+= reward.quantity;
				}
				reward = GetReward(level.tier2,"MemoryDiscs");
				if(reward != null){
					numKeys+= reward.quantity;
				}
				
			}
			return numKeys;
		}
		/// <summary>
		/// Linear search by exact name that returns the first match, or null when nothing matches.
		/// A null tier throws.
		/// </summary>
		public static Reward GetReward(List<Reward> tier, string key){
			for(int i= 0;i<tier.Count;i++)
			{
				if(tier[i].name == key)
				{
					return tier[i];
				}
			}
			return null;
		}	
		
		public static string GetLevelHeroicMemoryPrefabName(object father, string chapter, int index)
		{
			// Returns null for an index past the end. Otherwise it returns the parsed prefab name,
			// which defaults to an empty string.
			var level = GetCoreMemory(father,chapter,index);

			if(null == level)
			{
				return null;
			}

			return level.heroicMemoryPrefabName;
		}
		
		/// <summary>
		/// Obtiene una lista de prefabs de los tutoriales que deben ser descargados (assetbundles) para probar la visualización del tutorial.
		/// </summary>
		/// <returns>The tutorial names in level.</returns>
		/// <param name="father">Father.</param>
		/// <param name="chapter">Chapter.</param>
		/// <param name="index">Index.</param>
		/// <param name="difficulty">Difficulty.</param>
		public static List<string> GetTutorialNamesInLevel(object father, string chapter, int index, int difficulty) 
		{
			var targetLevel = GetCoreMemory(father,chapter,index);
			if(targetLevel == null) return null;

			List<BoardData> levelBoards = targetLevel.puzzle;
			if(levelBoards == null) return null;

			List<string> tutorialNames = new List<string>();
			int levelBoardsCount = levelBoards.Count;
			for(int i=0; i < levelBoardsCount; i++) {
				BoardData cBoard = levelBoards[i];
				if(cBoard == null) continue;

				List<LevelTutorialData> boardTutorials = cBoard.tutorials;
				if(boardTutorials == null) continue;

				int boardTutorialsCount = boardTutorials.Count;
				for(int j=0; j < boardTutorialsCount; j++) {
					LevelTutorialData cBoardTutorial = boardTutorials[j];
					// Only tutorials whose difficulty equals the argument are listed, and
					// duplicates across boards are kept. An empty list means nothing matched,
					// while null means the level or its puzzle was missing.
					if(cBoardTutorial != null && cBoardTutorial.difficulty == difficulty) {
						if(!string.IsNullOrEmpty(cBoardTutorial.prefab)) {
							tutorialNames.Add(cBoardTutorial.prefab);
						}
					}
				}
			}
			return tutorialNames;
		}

		/// <summary>
		/// Collects the before-level and after-win map tutorial prefabs of every core level in
		/// level order, with before entries first, and repeats names used by several levels. It
		/// returns null when the chapter node isn't a dictionary or lacks coreMemories. Every level
		/// is fully parsed with GetLevel, so board, character and win condition errors surface here
		/// too.
		/// </summary>
		public static List<string> GetMapTutorialNamesInChapter(object father, string chapter) 
		{
			Dictionary<string, object> chapterAsDict = GetChapter(father,chapter);
			if(chapterAsDict == null || !chapterAsDict.ContainsKey("coreMemories")) return null;

			Dictionary<string, object>[] chapterLevelsList = (Dictionary<string, object>[])chapterAsDict["coreMemories"];
			if(chapterLevelsList == null) return null;

			List<string> mapTutorialNames = new List<string>();
			int chapterLevelsListCount = chapterLevelsList.Length;
			for(int i=0; i < chapterLevelsListCount; i++) {

				var cChapterLevelDict = chapterLevelsList[i];
				Level cChapterLevel = GetLevel(cChapterLevelDict);
				if(cChapterLevel == null) continue;

				List<MapTutorialData> curMapTutDataBeforeList = cChapterLevel.beforeLevelMapTutorials;
				if(curMapTutDataBeforeList != null) {
					int curMapTutDataBeforeListCount = curMapTutDataBeforeList.Count;
					for(int j=0; j < curMapTutDataBeforeListCount; j++) {
						MapTutorialData cCurMapTutDataBefore = curMapTutDataBeforeList[j];
						if(!string.IsNullOrEmpty(cCurMapTutDataBefore.prefab)) {
							mapTutorialNames.Add(cCurMapTutDataBefore.prefab);
						}
					}
				}

				List<MapTutorialData> curMapTutDataAfterList = cChapterLevel.afterLevelWonMapTutorials;
				if(curMapTutDataAfterList != null) {
					int curMapTutDataAfterListCount = curMapTutDataAfterList.Count;
					for(int j=0; j < curMapTutDataAfterListCount; j++) {
						MapTutorialData cCurMapTutDataAfter = curMapTutDataAfterList[j];
						if(!string.IsNullOrEmpty(cCurMapTutDataAfter.prefab)) {
							mapTutorialNames.Add(cCurMapTutDataAfter.prefab);
						}
					}

				}


			}
			return mapTutorialNames;
		}

	}
}
