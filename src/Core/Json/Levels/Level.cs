/*
 * Holds the in-memory shape of the level data: LevelsJson maps chapter keys to Chapter objects,
 * each Chapter keeps an ordered list of Level entries, and each Level carries its board, reward,
 * tutorial and music settings. LevelDataController builds these objects from the deserialized
 * JSON, and LevelInfo wraps a Level together with a cloned copy for editing. Every Clone here is
 * MemberwiseClone, so a clone shares its lists and dictionaries with its source.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.RewardsSystem;
using UnityEngine;
using JsonFx.Json;
using Core.Json.Levels.CharactersSerializer;
using Core.Json.Levels.WinConditionsSerializer;

namespace Core.Json.Levels
{
	[System.Serializable()]
	public class LevelsJson : System.ICloneable
	{
		
		public int version;
		public Dictionary<string, Chapter> chapter;
		
		public LevelsJson ()
		{
			chapter = new Dictionary<string, Chapter> ();
			this.version = 0;
		}
		
		public object Clone()
		{

			return this.MemberwiseClone();
		}

	}
	
	[System.Serializable()]
	public class Chapter : System.ICloneable
	{
		public List<Level> coreMemories;
		public Dictionary<string, List<Level>> gates;
		
		public Chapter()
		{
			coreMemories = new List<Level> ();
			
		}

		public object Clone()
		{
			
			return this.MemberwiseClone();
			
		}
		
	}
	
	[System.Serializable()]
	public class Level: System.ICloneable
	{
		public int index;
		public bool inProgress;
		public int difficulty;                  // 0: EASY, 1:MEDIUM, 2:HARD
		public string description;
		public string descriptionText;
		public bool isBlocked;                  // Indica si el nivel se encuentra bloqueado pendiente de activacion
		public bool canBuyWithHardCoins;
		public int timeToUnlock;
		public int quantityKey;
		public int costByKey;
		public string heroicMemoryPrefabName;
		public string layoutPrefab;
		public int movesToComplete;
		public int movesOffsetEasy;
		public int movesOffsetMedium;
		public bool isHorizontalInOut;
		public bool isOnlyOneTier;
		public List<BoardData> puzzle;
		public List<Reward> tier1;
		public List<Reward> tier2;
		public string musicKey;
		public bool musicKeyOverrided;
		public int  musicQuantity;
		public List<MapTutorialData> beforeLevelMapTutorials;
		public List<MapTutorialData> afterLevelWonMapTutorials;
		
		/// <summary>
		/// Template for the fallback music key; GetDefaultRandomMusic replaces the [X] placeholder
		/// with a number.
		/// </summary>
		private string notFoundMusicKey = "Jakku_Board_Music_[X]";
		
		public Level ()
		{
			this.puzzle = new List<BoardData>();
			// A new Level starts with one empty board, so puzzle is not empty by default; GetLevel
			// replaces this list, while GetMinimumInfoLevel keeps it.
			this.puzzle.Add(new BoardData());
			this.tier1 = new List<Reward>();
			this.tier2 = new List<Reward>();
			this.inProgress = true;
			this.isBlocked = false;
			this.layoutPrefab = string.Empty;
			this.description = string.Empty;
			this.descriptionText = string.Empty;
			this.index = -1;
			this.canBuyWithHardCoins = true;
			this.quantityKey = 0;
			this.heroicMemoryPrefabName = string.Empty;
			this.movesToComplete = 1;
			// -999 marks an offset as not set. GetLevel swaps it for the configured offset only
			// while the game is playing, so in the editor it stays -999.
			this.movesOffsetEasy = -999;
			this.movesOffsetMedium = -999;
			this.musicKey = string.Empty;
			this.beforeLevelMapTutorials = new List<MapTutorialData>();
			this.afterLevelWonMapTutorials = new List<MapTutorialData>();
		}
		
		public Level (int index, bool inProgress, string layoutPrefab) : this()
		{
			this.index = index;
			this.inProgress = inProgress;
			this.layoutPrefab = layoutPrefab;
			this.difficulty = 0;
		}
		
		public Level (int index, bool inProgress, string layoutPrefab, bool blockedByGate) : this(index, inProgress, layoutPrefab)
		{
			this.isBlocked = blockedByGate;
		}
		
		public string MusicKey
		{
			get{
				string music = musicKey;
				
				// If key is overrided: get a random music between the keys from the array
				if(musicKeyOverrided)
				{
					try
					{
						string[] musicArray = JsonReader.Deserialize<string[]>(musicKey);
						if(musicArray != null && musicArray.Length>0)
						{
							// Unity's integer Random.Range excludes the upper bound, so the index
							// always falls inside the array.
							int musicIndex = Random.Range(0, musicArray.Length);
							music = musicArray[musicIndex];
						}
					}
					catch (System.Exception){}
				}
				
				// Check if asset is loaded
				bool isAssetLoaded = false;
				// Falls back to a default track when the sound manager doesn't report the chosen
				// key as loaded, whether the call returns false or the out flag is false.
				if(!Singleton<MasterSoundManager>.Instance.IsAssetLoaded(music, out isAssetLoaded) || !isAssetLoaded) {
					music = GetDefaultRandomMusic();
				}
				
				return music;
			}
		}
		
		/// <summary>
		/// Gets a default music randomly if not found a valid music for the board.
		/// </summary>
		/// <returns>The default random music.</returns>
		private string GetDefaultRandomMusic(){
			// The integer Random.Range(1,3) yields 1 or 2, so [X] becomes one of those two digits.
			return notFoundMusicKey.Replace("[X]", Random.Range(1,3).ToString());
		}

		#region ICloneable implementation
		
		public object Clone ()
		{
			// Shallow copy: the puzzle, tier and tutorial lists are the same instances as in the
			// source Level.
			return this.MemberwiseClone();
		}
		
		#endregion

	}
}
