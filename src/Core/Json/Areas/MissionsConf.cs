using UnityEngine;
using System.Collections.Generic;

using System;
using JsonFx.Json;


namespace Core.Json.Areas
{
	/// <summary>
	/// Read-only lookups over a MissionsDataJson tree of characters, chapters, levels and missions.
	/// Every lookup returns null, -1, 0 or false when the data is null or a name is empty, instead
	/// of throwing.
	/// </summary>
	public class MissionsConf
	{
		private MissionsDataJson data;
		
		public MissionsConf(MissionsDataJson data)
		{
			this.data = data;
		}
		
		public MissionsDataJson MissionData
		{
			get
			{
				return this.data;
			}
		}

		/// <summary>
		/// Retornar la info general del Character
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <returns>Retorna PoolCharacterMission si encuntra el Character, sino retornar null</returns>
		public PoolCharacterMission GetPoolCharacterMission(string characterName)
		{
			// The data null check does not cover poolCharacterMission itself, so a null list
			// throws on the Count access below.
			if (this.data == null || string.IsNullOrEmpty(characterName))
			{
				return null;
			}
			
			PoolCharacterMission currentPoolcharacter = null;
			
			for (int i = 0; i < this.data.poolCharacterMission.Count; i++)
			{
				currentPoolcharacter = this.data.poolCharacterMission[i];
				// Entries with no name are skipped, so a malformed entry cannot match and cannot
				// throw on ToLower.
				if (currentPoolcharacter == null || string.IsNullOrEmpty(currentPoolcharacter.characterName))
				{
					continue;
				}
				
				// Matching ignores case through ToLower on both sides. With duplicate names, the
				// first entry in list order wins.
				if (currentPoolcharacter.characterName.ToLower() == characterName.ToLower())
				{
					return currentPoolcharacter;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Same search as GetPoolCharacterMission, but it matches characterKey case-insensitively
		/// instead of characterName.
		/// </summary>
		public PoolCharacterMission GetPoolCharacterMissionFromCharacterKey(string characterKey)
		{
			if (this.data == null || string.IsNullOrEmpty(characterKey))
			{
				return null;
			}
			
			PoolCharacterMission currentPoolcharacter = null;
			
			for (int i = 0; i < this.data.poolCharacterMission.Count; i++)
			{
				currentPoolcharacter = this.data.poolCharacterMission[i];
				if (currentPoolcharacter == null || string.IsNullOrEmpty(currentPoolcharacter.characterKey))
				{
					continue;
				}
				
				if (currentPoolcharacter.characterKey.ToLower() == characterKey.ToLower())
				{
					return currentPoolcharacter;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Retornar la informacion interna de un capitulo deterninado
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <returns>Retorna ChapterMissions si encuntra el Capitulo, sino retornar null</returns>
		private ChapterMissions GetCharacterChapterMissions(string characterName, string chapterName)
		{
			// Delegates the character search to GetPoolCharacterMission, so the character name is
			// also matched case-insensitively here.
			if (this.data == null || string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(chapterName))
			{
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission(characterName);
			if (poolCharacterMission == null)
			{
				return null;
			}
			
			List<ChapterMissions> chapters = poolCharacterMission.chapters;
			if (chapters == null)
			{
				return null;
			}
			
			ChapterMissions currentChapter = null;
			
			for (int i = 0; i < chapters.Count; i++)
			{
				currentChapter = chapters[i];
				if (currentChapter == null || string.IsNullOrEmpty(currentChapter.chapterName))
				{
					continue;
				}
				
				// The chapter name is compared case-insensitively, and the first matching chapter
				// of that character wins.
				if (currentChapter.chapterName.ToLower() == chapterName.ToLower())
				{
					return currentChapter;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Retornar la informacion de un determinado nivel de un capitulo
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <param name="levelIndex">Data del nivel que quiero obtener con el indice especificado</param>
		/// <returns>Retorna LevelMissions si encuntra la informacion, caso contrario retornar null</returns>
		private LevelMissions GetCharacterLevelMissions(string characterName, string chapterName, int levelIndex)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(chapterName) || levelIndex < 0)
			{
				return null;
			}
			
			List<LevelMissions> characterLevel = this.GetCharacterLevels(characterName, chapterName);
			// levelIndex is zero-based. Any value at or past the level count gives null rather
			// than an out-of-range exception.
			if (characterLevel == null || levelIndex >= characterLevel.Count)
			{
				return null;
			}
			
			return characterLevel[levelIndex];
		}

		/// <summary>
		/// Retornar todos los niveles de un capitulo
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <returns>Retorna una lista de LevelMissions, sino retornar null</returns>
		public List<LevelMissions> GetCharacterLevels(string characterName, string chapterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(chapterName))
			{
				return null;
			}
			
			ChapterMissions poolCharacterMission = this.GetCharacterChapterMissions(characterName, chapterName);
			if (poolCharacterMission == null)
			{
				return null;
			}
			
			// The chapter's own list is returned, not a copy, so callers that change it change the
			// configuration.
			return poolCharacterMission.levelMissions;
		}

		/// <summary>
		/// Retornar el valor del nivel donde se tiene que activar una quest.
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <returns>Retorna un int, si hay valor superior a -1 el numero de nivel, sino retornar -1</returns>
		public int GetCharacterLevelNumberToActivate(string characterName, string chapterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(chapterName))
			{
				return -1;
			}
			
			ChapterMissions poolCharacterMission = this.GetCharacterChapterMissions(characterName, chapterName);
			if (poolCharacterMission == null)
			{
				return -1;
			}
			
			// The stored value is returned unchecked. -1 only marks a missing character or
			// chapter, so a configured -1 reads the same way.
			return poolCharacterMission.levelNumberToActivate;
		}
		/// <summary>
		/// Retornar el texto que se muestra para activar una quest.
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <returns>Retorna un string con el texto, sino retornar null</returns>
		public string GetCharacterTextForActivate(string characterName, string chapterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(chapterName))
			{
				return null;
			}
			
			ChapterMissions poolCharacterMission = this.GetCharacterChapterMissions(characterName, chapterName);
			if (poolCharacterMission == null)
			{
				return null;
			}
			
			return poolCharacterMission.GetTextForActivate();
		}

		/// <summary>
		/// Retornar cuantos niveles tiene un capitulo
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <returns>Retorna un int superior a 0 sino retorna 0</returns>
		public int GetCharacterLevelsCount(string characterName, string chapterName)
		{
			List<LevelMissions> characterLevel = this.GetCharacterLevels(characterName, chapterName);
			if (characterLevel == null)
			{
				return 0;
			}
			
			return characterLevel.Count;
		}

		/// <summary>
		/// Retornar todas las misiones para un nivel determinado
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <param name="levelIndex">Nivel que quiero obtener</param>
		/// <returns>Retorna una lista de Missions especificando todas las misiones del nivel especicifcado, sino retorna null</returns>
		public List<Mission> GetCharacterMissionsForLevel(string characterName, string chapterName, int levelIndex)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(chapterName) || levelIndex < 0)
			{
				return null;
			}
			
			LevelMissions characterLevel = this.GetCharacterLevelMissions(characterName, chapterName, levelIndex);
			if (characterLevel == null)
			{
				return null;
			}
			
			// Missions are gathered in a fixed order: progress, then expert, then collect-tile.
			// GetMissionOrderId counts in the same order.
			List<Mission> result = new List<Mission>();
			
			List<ProgressMission> progressMissions = characterLevel.progressMissions;
			if (progressMissions != null)
			{
				for (int i = 0; i < progressMissions.Count; i++)
				{
					// Null mission entries are not filtered out here, so the list and its Count
					// can include nulls.
					result.Add(progressMissions[i]);
				}
			}
			
			List<ExpertMission> expertMissions = characterLevel.expertMissions;
			if (expertMissions != null)
			{
				for (int i = 0; i < expertMissions.Count; i++)
				{
					result.Add(expertMissions[i]);
				}
			}
			
			List<CollectTileMission> collectMissions = characterLevel.collectTileMissions;
			if (collectMissions != null)
			{
				for (int i = 0; i < collectMissions.Count; i++)
				{
					result.Add(collectMissions[i]);
				}
			}
			
			return result;
		}

		/// <summary>
		/// Retornar todas las misiones de un character y capitulo determinado.
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <returns>Retorna una lista de Missions con todas las misiones de todos los niveles, sino retorna null</returns>
		public List<Mission> GetAllCharacterMissions(string characterName, string chapterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(chapterName))
			{
				return null;
			}
			
			List<LevelMissions> characterLevel = this.GetCharacterLevels(characterName, chapterName);
			if (characterLevel == null)
			{
				return null;
			}
			
			List<Mission> result = new List<Mission>();
			
			LevelMissions currentLevel = null;
			// Flattens every level of the chapter in level order. Within each level it keeps the
			// progress, expert, collect-tile order. Null levels are skipped.
			for (int i = 0; i < characterLevel.Count; i++)
			{
				currentLevel = characterLevel[i];
				if (currentLevel == null)
				{
					continue;
				}
				
				List<ProgressMission> progressMissions = currentLevel.progressMissions;
				if (progressMissions != null)
				{
					for (int indexMission = 0; indexMission < progressMissions.Count; indexMission++)
					{
						result.Add(progressMissions[indexMission]);
					}
				}
				
				List<ExpertMission> expertMissions = currentLevel.expertMissions;
				if (expertMissions != null)
				{
					for (int indexMission = 0; indexMission < expertMissions.Count; indexMission++)
					{
						result.Add(expertMissions[indexMission]);
					}
				}
				
				List<CollectTileMission> collectMissions = currentLevel.collectTileMissions;
				if (collectMissions != null)
				{
					for (int indexMission = 0; indexMission < collectMissions.Count; indexMission++)
					{
						result.Add(collectMissions[indexMission]);
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Retornar cuantas misiones tiene un capitulo de un character.
		/// </summary>
		/// <param name="characterName">Character que quiero obtener</param>
		/// <param name="chapterName">Capitulo que quiero obtener</param>
		/// <returns>Retorna un int superior a 0 sino retorna 0</returns>
		public int GetAllCharacterMissionsCount(string characterName, string chapterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName) || string.IsNullOrEmpty(chapterName))
			{
				return 0;
			}
			
			// This builds the full flattened list just to read its Count. It counts the same
			// entries, nulls included, that GetAllCharacterMissions returns.
			List<Mission> characterLevel = this.GetAllCharacterMissions(characterName, chapterName);
			if (characterLevel == null)
			{
				return 0;
			}
			
			return characterLevel.Count;
		}

		/// <summary>
		/// Retornar el nombre del mapa icono de un character
		/// </summary>
		/// <param name="characterName">nombre interno del character que quiero obtener la info</param>
		/// <returns>Retorna un string con el nombre del mapIcon sino retorna null</returns>
		public string GetCharacterMapIconName(string characterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName))
			{
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission(characterName);
			if (poolCharacterMission == null)
			{
				return null;
			}
			
			return poolCharacterMission.mapIcon;
		}

		/// <summary>
		/// Retornar el nombre del Icono Locked para el Droid Bay de un Character
		/// </summary>
		/// <param name="characterName">nombre interno del character que quiero obtener la info</param>
		/// <returns>Retorna un string con el nombre del icono sino retorna null</returns>
		public string GetCharacterDroidBayLockedIconName(string characterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName))
			{
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission(characterName);
			if (poolCharacterMission == null)
			{
				return null;
			}
			
			return poolCharacterMission.droidBayLockedIcon;
		}

		/// <summary>
		/// Retornar el nombre del Icono Unlocked para el Droid Bay de un Character
		/// </summary>
		/// <param name="characterName">nombre interno del character que quiero obtener la info</param>
		/// <returns>Retorna un string con el nombre del icono sino retorna null</returns>
		public string GetCharacterDroidBayUnlockedIconName(string characterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName))
			{
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission(characterName);
			if (poolCharacterMission == null)
			{
				return null;
			}
			
			return poolCharacterMission.droidBayUnlockedIcon;
		}

		/// <summary>
		/// Retornar la key interna de un Character.
		/// </summary>
		/// <param name="characterName">nombre interno del character que quiero obtener la info</param>
		/// <returns>Retorna un string con characterKey sino retorna null</returns>
		public string GetCharacterKey(string characterName)
		{
			if (this.data == null || string.IsNullOrEmpty(characterName))
			{
				return null;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission(characterName);
			if (poolCharacterMission == null)
			{
				return null;
			}
			
			return poolCharacterMission.characterKey;
		}
		
		/// <summary>
		/// Retornar si un droid esta forzado a estar en estado Unknown
		/// </summary>
		/// <param name="characterName">nombre interno del character que quiero obtener la info</param>
		/// <returns>Retorna un true sino esta forzado a estar Unknown, retorna false si esta forzado a estar Known.</returns>
		public bool IsForceUnknown(string characterName)
		{
			// With no data, an empty name or an unknown character, the result is true. Only a
			// configured entry can return false.
			if (this.data == null || string.IsNullOrEmpty(characterName))
			{
				return true;
			}
			
			PoolCharacterMission poolCharacterMission = GetPoolCharacterMission(characterName);
			if (poolCharacterMission == null)
			{
				return true;
			}
			
			return poolCharacterMission.forceUnknown;
		}

		/// <summary>
		/// Retornar todos los character que tiene un capitulo determinado.
		/// </summary>
		/// <param name="chapterName">Nombre del capitulo que quiero obtener.</param>
		/// <returns>Retorna una lista de string con los nombres del charcater</returns>
		public List<string> GetCharacterNamesForChapter(string chapterName)
		{
			if (this.data == null || string.IsNullOrEmpty(chapterName))
			{
				return null;
			}
			
			List<string> characters = new List<string>();
			
			PoolCharacterMission pool = null;
			for (int indexCharacter = 0; indexCharacter < this.data.poolCharacterMission.Count; indexCharacter++)
			{
				pool = this.data.poolCharacterMission[indexCharacter];
				// Characters without a name are skipped. Each matching name is listed once even if
				// duplicate pool entries exist.
				if (pool == null || string.IsNullOrEmpty(pool.characterName))
				{
					continue;
				}
				
				string charName = pool.characterName;
				if (string.IsNullOrEmpty(charName))
				{
					continue;
				}
				
				// Lista de capitulos que pertenecen al character
				List<ChapterMissions> chapters = pool.chapters;
				if (chapters == null)
				{
					continue;
				}
				
				bool isChapterLocated = false;
				ChapterMissions chapter = null;
				// The loop stops at the first chapter whose name matches case-insensitively, since
				// a single hit is enough to include the character.
				for (int indexChapter = 0; indexChapter < chapters.Count && !isChapterLocated; indexChapter++)
				{
					chapter = chapters[indexChapter];
					if (chapter == null || string.IsNullOrEmpty(chapter.chapterName))
					{
						continue;
					}
					
					if (chapter.chapterName.ToLower() == chapterName.ToLower())
					{
						isChapterLocated = true;
					}
				}
				
				if (isChapterLocated && !characters.Contains(charName))
				{
					characters.Add(charName);
				}
			}
			
			return characters;
		}

		/// <summary>
		/// Retornar todas la info referente segun el missionId que se le pase.
		/// </summary>
		/// <param name="missionId">missionId que quiero obtener.</param>
		/// <param name="missionOut">out Mission</param>
		/// <param name="levelMisionOut">out LevelMissions</param>
		/// <param name="chapterOut">out ChapterMissions</param>
		/// <param name="poolCharacterMissionOut">out PoolCharacterMission</param>
		/// <returns>Retorna un bool de true si el missionId esta registrado en la misionData, false sino esta registrado o si la missionData no existe.</returns>
		public bool GetMissionInfo(string missionId, out Mission missionOut, out LevelMissions levelMisionOut, out ChapterMissions chapterOut, out PoolCharacterMission poolCharacterMissionOut)
		{
			// The out parameters are cleared first, so on a false return all four are null.
			missionOut = null;
			levelMisionOut = null;
			chapterOut = null;
			poolCharacterMissionOut = null;
			
			if (this.data == null)
			{
				return false;
			}
			
			PoolCharacterMission pool = null;
			// Search order is character, chapter, level, then progress, expert, collect-tile. If
			// an id repeats, the first hit in this order wins. The id comparison is exact and
			// case-sensitive.
			for (int indexCharacter = 0; indexCharacter < this.data.poolCharacterMission.Count; indexCharacter++)
			{
				pool = this.data.poolCharacterMission[indexCharacter];
				if (pool == null)
				{
					continue;
				}
				
				// Lista de capitulos que pertenecen al character
				List<ChapterMissions> chapters = pool.chapters;
				if (chapters == null)
				{
					continue;
				}
				
				for (int indexChapter = 0; indexChapter < chapters.Count; indexChapter++)
				{
					ChapterMissions chapter = chapters[indexChapter];
					if (chapter == null)
					{
						continue;
					}
					
					List<LevelMissions> levels = chapter.levelMissions;
					if (levels == null)
					{
						continue;
					}
					
					for (int indexLevel = 0; indexLevel < levels.Count; indexLevel++)
					{
						LevelMissions level = levels[indexLevel];
						if (level == null)
						{
							continue;
						}
						
						List<ProgressMission> progressMissions = level.progressMissions;
						// A null progress or expert list is treated as empty, so the other mission
						// lists of that level are still searched.
						if (progressMissions == null)
						{
							progressMissions = new List<ProgressMission>();
						}
						
						for (int indexProgress = 0; indexProgress < progressMissions.Count; indexProgress++)
						{
							Mission progressMission = progressMissions[indexProgress];
							if (progressMission == null)
							{
								continue;
							}
							
							if (progressMission.id == missionId)
							{
								missionOut = progressMission;
								levelMisionOut = level;
								chapterOut = chapter;
								poolCharacterMissionOut = pool;
								return true;
							}
						}
						
						List<ExpertMission> expertMissions = level.expertMissions;
						if (expertMissions == null)
						{
							expertMissions = new List<ExpertMission>();
						}
						
						for (int indexExpert = 0; indexExpert < expertMissions.Count; indexExpert++)
						{
							Mission expertMission = expertMissions[indexExpert];
							if (expertMission == null)
							{
								continue;
							}
							
							if (expertMission.id == missionId)
							{
								missionOut = expertMission;
								levelMisionOut = level;
								chapterOut = chapter;
								poolCharacterMissionOut = pool;
								return true;
							}
						}
						
						List<CollectTileMission> collectMissions = level.collectTileMissions;
						if (collectMissions == null)
						{
							continue;
						}
						
						for (int indexCollect = 0; indexCollect < collectMissions.Count; indexCollect++)
						{
							Mission collectMission = collectMissions[indexCollect];
							if (collectMission == null)
							{
								continue;
							}
							
							if (collectMission.id == missionId)
							{
								missionOut = collectMission;
								levelMisionOut = level;
								chapterOut = chapter;
								poolCharacterMissionOut = pool;
								return true;
							}
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Retornar la lista de todos los capitulos en la misionData
		/// </summary>
		/// <returns>retorna una lista de string con cada capitulo registrado. Sino retorna null.</returns>
		public List<string> GetAllChapterNames()
		{
			if (this.data == null)
			{
				return null;
			}
			
			List<string> chapterNames = new List<string>();

			PoolCharacterMission pool = null;
			for (int indexCharacter = 0; indexCharacter < this.data.poolCharacterMission.Count; indexCharacter++)
			{
				pool = this.data.poolCharacterMission[indexCharacter];
				// Chapters are taken only from characters with a non-empty name. Names are
				// deduplicated with case-sensitive Contains, so "A" and "a" both appear.
				if (pool == null || string.IsNullOrEmpty(pool.characterName))
				{
					continue;
				}
				
				// Lista de capitulos que pertenecen al character
				List<ChapterMissions> chapters = pool.chapters;
				if (chapters == null)
				{
					continue;
				}
				
				ChapterMissions chapter = null;
				for (int indexChapter = 0; indexChapter < chapters.Count; indexChapter++)
				{
					chapter = chapters[indexChapter];
					if (chapter == null)
					{
						continue;
					}
					
					string currentChapterName = chapter.chapterName;
					if (string.IsNullOrEmpty(chapter.chapterName))
					{
						continue;
					}
					
					if (!chapterNames.Contains(currentChapterName))
					{
						chapterNames.Add(currentChapterName);
					}
				}
			}
			
			return chapterNames;
		}

		/// <summary>
		/// Retornar la posicion exacta en la que esta el missionId en la informacion general de misiones <MissionData>
		/// </summary>
		/// <param name="missionId">Mission Id que quiere obtener de la data general.</param>
		/// <returns>Retorna un int con la posicion. Retorna -1 si el missionId no esta registrado en la info general o si la data general no existe.</returns>
		public int GetMissionOrderId(string missionId)
		{
			Mission outMission;
			LevelMissions outLevelMisionOut;
			ChapterMissions outChapterOut;
			PoolCharacterMission outPoolCharacterMissionOut;
			
			// Obtener toda la info de la mision
			if (!this.GetMissionInfo(missionId, out outMission, out outLevelMisionOut, out outChapterOut, out outPoolCharacterMissionOut))
			{
				return -1;
			}
			
			// The result is a 1-based position across the whole chapter. Example: level 0 holds 2
			// progress missions and 1 expert mission, and the id is level 1's first progress
			// mission, so the result is 4.
			int result = 0;
			bool isIdFound = false;
			
			// Basandome en la info del capitulo, buscar toda la info.
			List<LevelMissions> levels = outChapterOut.levelMissions;
			// Like GetMissionInfo, this pass skips null levels and treats null mission lists as
			// empty.
			for (int indexLevel = 0; indexLevel < levels.Count; indexLevel++)
			{
				LevelMissions level = levels[indexLevel];
				if (level == null)
				{
					continue;
				}
				
				List<ProgressMission> progressMissions = level.progressMissions;
				for (int indexProgress = 0; progressMissions != null && indexProgress < progressMissions.Count; indexProgress++)
				{
					Mission progressMission = progressMissions[indexProgress];
					result++;
					if (progressMission.id == missionId)
					{
						isIdFound = true;
						// A break leaves only the inner loop. The later loops check isIdFound, so
						// later mission types of the same level are not counted.
						break;
					}
				}

				List<ExpertMission> expertMissions = level.expertMissions;
				for (int indexExpert = 0; !isIdFound && expertMissions != null && indexExpert < expertMissions.Count; indexExpert++)
				{
					Mission expertMission = expertMissions[indexExpert];
					result++;
					if (expertMission.id == missionId)
					{
						isIdFound = true;
						break;
					}
				}

				List<CollectTileMission> collectMissions = level.collectTileMissions;
				for (int indexCollect = 0; !isIdFound && collectMissions != null && indexCollect < collectMissions.Count; indexCollect++)
				{
					Mission collectMission = collectMissions[indexCollect];
					result++;
					if (collectMission.id == missionId)
					{
						isIdFound = true;
						break;
					}
				}
				
				if (isIdFound)
				{
					break;
				}
			}
			
			if (!isIdFound)
			{
				return -1;
			}
			
			return result;
		}
	}
}
