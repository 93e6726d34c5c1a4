/*
 * Base type for tutorial entries that name a prefab, a group and a chapter, with helpers that turn
 * the chapter into folder paths under Application.dataPath. GetTutorialsPath gives either the
 * bundle folder or the in-build Resources folder, GetTutorialPrefabNames scans both folders for
 * .prefab files, and GetCurrentPrefabTutorialIndex finds prefab in the cached name array. The path
 * helpers return null when chapter is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;


namespace Core.Json.Levels
{
	[Serializable]
	public abstract class TutorialDataAbstract: ICloneable
	{
		public static string TUTORIALS_BUNDLE_PATH = "/Data/Assets Bundles Data/Tutorials/";
		
		public static string TUTORIALS_IN_BUILD_PATH = "/Data/InBuild/Tutorials/";
	
		public string prefab;
		public string groupId;
		public string chapter;

		public TutorialDataAbstract()
		{
		}

		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Lists prefab names from the bundle folder first and then from the in-build folder, after
		/// an empty first entry. For example, a.prefab in the bundle folder and b.prefab in the
		/// build folder give {"", "a", "b"}. Returns null when chapter is empty, and skips a folder
		/// that does not exist.
		/// </summary>
		private string[] GetTutorialPrefabNames()
		{
			if (string.IsNullOrEmpty(this.chapter))
			{
				return null;
			}
			
			List<string> allTutorialNamesList = new List<string>();
			
			allTutorialNamesList.Add(string.Empty);

			FileInfo[] tutorialInfoArray;
			DirectoryInfo tutorialDir;
			
			string tutorialsPath = GetTutorialsPath(true);
			if (Directory.Exists(tutorialsPath))
			{
				tutorialDir = new DirectoryInfo(tutorialsPath);
				tutorialInfoArray = tutorialDir.GetFiles("*.prefab");
				for (int i = 0; i < tutorialInfoArray.Length; i++)
				{
					allTutorialNamesList.Add(tutorialInfoArray[i].Name.Replace(".prefab", string.Empty));
				}
			}
			tutorialsPath = GetTutorialsPath(false);
			if (Directory.Exists(tutorialsPath))
			{
				tutorialDir = new DirectoryInfo(tutorialsPath);
				tutorialInfoArray = tutorialDir.GetFiles("*.prefab");
				for (int i = 0; i < tutorialInfoArray.Length; i++)
				{
					allTutorialNamesList.Add(tutorialInfoArray[i].Name.Replace(".prefab", string.Empty));
				}
			}

			return allTutorialNamesList.ToArray();
		}

		private string[] tutorialPrefabNames;
		private string lastSavedGroupId;
		private int tutorialPrefabPopUpIndex = -1;

		/// <summary>
		/// Returns the index of prefab in tutorialPrefabNames, or 0 when the array is null or
		/// nothing matches.
		/// </summary>
		private int GetCurrentPrefabTutorialIndex()
		{
			if (tutorialPrefabNames == null)
			{
				return 0;
			}

			for (int i = 0; i < tutorialPrefabNames.Length; i++)
			{
				if (tutorialPrefabNames[i] == prefab)
				{
					return i;
				}
			}

			return 0;
		}

		/// <summary>
		/// For chapter "c1", the in-build path is dataPath +
		/// "/Data/InBuild/Tutorials/c1/Resources"; the bundle path leaves off the "/Resources"
		/// suffix.
		/// </summary>
		protected string GetTutorialsPath(bool isBundle)
		{
			if (string.IsNullOrEmpty(chapter))
			{
				return null;
			}
			else if (isBundle)
			{
				return Application.dataPath + TUTORIALS_BUNDLE_PATH + chapter;
			}
			else
			{
				return Application.dataPath + TUTORIALS_IN_BUILD_PATH + chapter + "/Resources";
			}
		}

		/// <summary>
		/// Builds a project-relative path in the bundle folder. For example, chapter "c1" and
		/// prefab "p" give "Assets/Data/Assets Bundles Data/Tutorials/c1/p.prefab". Returns null if
		/// either value is empty.
		/// </summary>
		protected string GetTutorialsAssetPath()
		{
			if (string.IsNullOrEmpty(chapter) || string.IsNullOrEmpty(prefab))
			{
				return null;
			}
			return "Assets" + TUTORIALS_BUNDLE_PATH + chapter + "/" + prefab + ".prefab";
		}
	}
}
