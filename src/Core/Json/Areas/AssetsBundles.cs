/*
 * Query layer over AssetsBundleJson. It answers exclusion lookups, download sizes, per-chapter
 * bundle lists and chapter-download state. Chapter state lives in a lazily created in-memory list
 * that starts with "Jakku". NeedDownloadPlanetAssets checks PlayerPrefs flags to decide whether to
 * open the download view. AutoLoadBundles uses the player's progression to load the bundles of
 * each chapter that is unlocked or about to unlock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;
using Core.Json;

using ElmeNex.Core.Utils;

namespace Core.Json.Areas
{
	public class AssetsBundles
	{
		private AssetsBundleJson assetsbundles;

		public AssetsBundles(AssetsBundleJson data)
		{
			this.assetsbundles = data;
		}

		/// <summary>
		/// The input is lowercased before an exact comparison, so only lowercase entries in the
		/// list can ever match.
		/// </summary>
		public bool IsCharacterExcluded(string bundle)
		{
			bundle = bundle.ToLower();
			for (int i = 0; i < assetsbundles.charactersExcludedFromBundles.Count; i++)
			{
				if (assetsbundles.charactersExcludedFromBundles[i] == bundle)
				{
					return true;
				}
			}
			return false;
		}
        
        /// <summary>
        /// This is the only exclusion check that guards its inputs. It logs an error and returns
        /// false when the bundle, the data or the atlas list is null.
        /// </summary>
        public bool IsAtlasExcluded(string bundle)
        {
            if(bundle == null)
            {
                Debug.LogError("[AssetBundles] Bundle is null");
                return false;
            }

            if(assetsbundles == null)
            {
                Debug.LogError("[AssetBundles] assetsbundles is null");
                return false;
            }

            if(assetsbundles.AtlasExcludedFromBundles == null)
            {
                Debug.LogError("[AssetBundles] assetsbundles.AtlasExcludedFromBundles is null");
                return false;
            }

            bundle = bundle.ToLower();
            for (int i = 0; i < assetsbundles.AtlasExcludedFromBundles.Count; i++)
			{
				if (assetsbundles.AtlasExcludedFromBundles[i] == bundle)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsTutorialExcluded(string bundle)
		{
			bundle = bundle.ToLower();
			for (int i = 0; i < assetsbundles.TutorialsExcludedFromBundles.Count; i++)
			{
				if (assetsbundles.TutorialsExcludedFromBundles[i] == bundle)
				{
					return true;
				}
			}
			return false;
		}
        
		public bool IsLayoutExcluded(string bundle)
		{
			bundle = bundle.ToLower();
			for (int i = 0; i < assetsbundles.LayoutsExcludedFromBundles.Count; i++)
			{
				if (assetsbundles.LayoutsExcludedFromBundles[i] == bundle)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsPrefabsExcluded(string bundle)
		{
			bundle = bundle.ToLower();
			for (int i = 0; i < assetsbundles.prefabsExcludedFromBundles.Count; i++)
			{
				if (assetsbundles.prefabsExcludedFromBundles[i] == bundle)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsRewardExcluded(string bundle)
		{
			bundle = bundle.ToLower();
			for (int i = 0; i < assetsbundles.RewardsExcludedFromBundles.Count; i++)
			{
				if (assetsbundles.RewardsExcludedFromBundles[i] == bundle)
				{
					return true;
				}
			}
			return false;
		}

		public List<SoundManagerFabric.AudioAssetData> GetSFXBundles()
		{
			return assetsbundles.SFXBundles;
		}

		/// <summary>
		/// Returns the names in list order. Sizes are looked up separately through
		/// GetSizeOfABundle.
		/// </summary>
		public string[] GetBundlesToDownload()
		{
			return assetsbundles.bundlesToDownload.Select(p => p.name).ToArray();
		}

		/// <summary>
		/// Name match is exact and case-sensitive, with no lowercasing. An unknown bundle reports a
		/// size of 0.
		/// </summary>
		public long GetSizeOfABundle(string bundle)
		{
			for (int i = 0; i < assetsbundles.bundlesToDownload.Count; i++)
			{
				if (assetsbundles.bundlesToDownload[i].name == bundle)
				{
					return assetsbundles.bundlesToDownload[i].size;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns null when no chapter has that name.
		/// </summary>
		public string[] GetBundlesNeeded(string chapter)
		{
			for (int i = 0; i < assetsbundles.bundlesPerPlanets.Count; i++)
			{
				if (assetsbundles.bundlesPerPlanets[i].name == chapter)
				{
					return assetsbundles.bundlesPerPlanets[i].bundlesNeeded;
				}
			}
			return null;
		}

		/// <summary>
		/// Created on first use by IsChapterLoaded or AddChapterLoaded, and always seeded with
		/// "Jakku". It exists only in memory.
		/// </summary>
		List<string> chaptersDownloaded;

		public bool IsChapterLoaded(string chapter)
		{
			if (chaptersDownloaded == null)
			{
				chaptersDownloaded = new List<string>();
				chaptersDownloaded.Add("Jakku"); // Add Jakku by default
			}
			return chaptersDownloaded.Contains(chapter);
		}

		/// <summary>
		/// Duplicates are ignored, so adding the same chapter twice leaves one entry.
		/// </summary>
		public void AddChapterLoaded(string chapter)
		{
			if (chaptersDownloaded == null)
			{
				chaptersDownloaded = new List<string>();
				chaptersDownloaded.Add("Jakku"); // Add Jakku by default
			}
			if (!chaptersDownloaded.Contains(chapter))
				chaptersDownloaded.Add(chapter);
		}

		public List<BundlesPerPlanet> GetAllBundlesPerChapter()
		{
			return assetsbundles.bundlesPerPlanets;
		}

		public BundlesPerPlanet GetBundlesPerChapter(string chapter)
		{
			for (int i = 0; i < assetsbundles.bundlesPerPlanets.Count; i++)
			{
				if (assetsbundles.bundlesPerPlanets[i].name == chapter)
				{
					return assetsbundles.bundlesPerPlanets[i];
				}
			}
			return null;
		}

		/// <summary>
		/// A bundle counts as downloaded when its PlayerPrefs int is non-zero. A missing key reads
		/// as 0. The first missing bundle opens the download view and returns true. For example,
		/// with ["a","b"] where only "a" is set, LaunchView("b") runs. The chapter is recorded as
		/// loaded only when every bundle is present. A null or empty list returns false without
		/// recording anything.
		/// </summary>
		public bool NeedDownloadPlanetAssets(string chapter, string[] bundlesNeeded)
		{
			if (bundlesNeeded == null || bundlesNeeded.Length == 0)
				return false;

			foreach (string bundle in bundlesNeeded)
			{
				if (PlayerPrefs.GetInt(bundle, 0) == 0)
				{
					AssetBundles.AssetBundleDownloadManager.LaunchView(bundle);
					return true;
				}
			}

			// All assets downloaded
			AddChapterLoaded(chapter);

			return false;
		}

		public void AutoLoadBundles()
		{
			var bundlesPerChapter = GetAllBundlesPerChapter();
			foreach (BundlesPerPlanet chapter in bundlesPerChapter)
			{
				// The threshold is one level below the unlock level. With levelNumberToUnlock 5,
				// bundles load once the farthest finished level in chapterToUnlock is 4 or more.
				if (ObnoNex.AppManager.DordaTo.Instance.memoryCard.progression.FarthestLevelFinished(chapter.chapterToUnlock, "coreMemories") >= chapter.levelNumberToUnlock - 1)
				{
					ObnoNex.AppManager.DordaTo.Instance.externalDataController.bundlesController.LoadBundles(chapter.bundlesNeeded);
				}
			}
		}
	}
}
