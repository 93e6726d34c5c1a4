/*
 * Prepares the game's data at startup and keeps asset bundles downloading afterwards.
 * InitComponent clears the temp folder and loads the configuration and levels JSON from persistent
 * storage, reseeding them from Resources and StreamingAssets after a build change. When online, it
 * then swaps in newer server copies and refreshes translations, publishing the results on
 * Singleton<DordaTo>.Instance. LoadOnlineData then updates each chapter's level zip by comparing a
 * server Version.txt with the number kept in PlayerPrefs, and starts the asset bundle manager.
 * Bundles are downloaded one at a time from a queue that LoadBundles drains through its own
 * completion callback.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using Core.Json;
using Core.Json.Levels;
using ElmeNex;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using JsonFx.Json;

namespace ObnoNex.RewardsSystem
{
    /// <summary>
    /// Initializes the asset bundle manager.
    /// </summary>
    public class BundlesController : MonoBehaviour
	{	
		[HideInInspector]
		public int index = -1;
		[HideInInspector]
		public string currentBundle;
		[HideInInspector]
		public float currentBundleProgress;
		[HideInInspector]
		public int currentIndexDownloaded;
		/// <summary>
		/// These file names are used in the persistent JSON folder, in the temp folder and after
		/// "Json/" on the server URL.
		/// </summary>
		private string configurationFileName = "Configuration.json";
		private string levelsFileName = "Levels.json";

		/// <summary>
		/// Queue of bundle names still to fetch; index 0 is the one being or about to be
		/// downloaded, and a name leaves the list only when its download callback fires.
		/// </summary>
		private List<string> listToDownload = new List<string>();
		/// <summary>
		/// Every bundle name handed to the download manager in this session; LoadBundles checks it
		/// so a name is never queued twice, even after it has left listToDownload.
		/// </summary>
		private List<string> listDownloaded = new List<string>();

		/// <summary>
		/// Set only when the bundle manager's Initialize reports success; while false, LoadBundles
		/// starts initialization instead of downloading.
		/// </summary>
		private bool isConnected;
		/// <summary>
		/// InitComponent resets this to false, which makes InitializeAssetsBundles use the server
		/// Bundles/ folder.
		/// </summary>
		private bool isInternal = false;
		private string url;
		/// <summary>
		/// True while an initialization attempt is in flight, so a second InitializeAssetsBundles
		/// call returns at once.
		/// </summary>
		private bool tryToConnect;
		/// <summary>
		/// Raised at the end of LoadConfigurationAndLevels; InitComponent polls it.
		/// </summary>
		private bool configurationLoaded;

		/// <summary>
		/// Guards DownloadLevel so only one single-chapter download runs at a time.
		/// </summary>
		private bool isDownloadingLevel;
		/// <summary>
		/// True from handing a bundle to the manager until its completion callback runs; keeps
		/// LoadBundles to one download at a time.
		/// </summary>
		private bool isDownloading;

		/// <summary>
		/// Raised with the bundle name after each bundle finishes and its PlayerPrefs flag is
		/// saved, before the next queued bundle starts.
		/// </summary>
		public static event Action<string> OnAssetBundleDownloaded;

		#region InitializeData
		/// <summary>
		/// Must run before LoadOnlineData, because DownloadLevels reads the chapter list from the
		/// configuration published here. The wait loop holds the caller until configurationLoaded
		/// turns true.
		/// </summary>
		public IEnumerator InitComponent(string url)
		{
			this.url = url;
			isInternal = false;
			configurationLoaded = false;
			yield return StartCoroutine(LoadConfigurationAndLevels());

			while(!configurationLoaded)
				yield return null;
		}

        /// <summary>
        /// Level zips are brought up to date first, and only then is bundle initialization started;
        /// that coroutine is not awaited, so this returns while bundles may still be connecting.
        /// </summary>
        public IEnumerator LoadOnlineData()
        {
			yield return StartCoroutine(DownloadLevels());

            StartCoroutine(InitializeAssetsBundles());
        }



		/// <summary>
		/// The temp folder is deleted and recreated on every start, so files downloaded in earlier
		/// runs never mix with this run's version comparisons.
		/// </summary>
		private IEnumerator LoadConfigurationAndLevels()
		{
			if(Directory.Exists(DordaTo.TEMP_PERSISTENT_FULL_PATH))
                Directory.Delete(DordaTo.TEMP_PERSISTENT_FULL_PATH, true);

			Directory.CreateDirectory(DordaTo.TEMP_PERSISTENT_FULL_PATH);

            if (!Directory.Exists(DordaTo.JSON_PERSISTENT_FULL_PATH))
                Directory.CreateDirectory(DordaTo.JSON_PERSISTENT_FULL_PATH);

            if (!Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH))
                Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH);

            Configuration localConfiguration = null;
            object localLevels = null;
            yield return StartCoroutine(CheckLocalFiles(delegate(Configuration configuration, object levels) {
                localConfiguration = configuration;
                localLevels = levels;
            }));

            // When offline, the local copies become the live data and no server check or
            // translation update is made.
            bool hasInternet = false;
            hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
            Debug.Log("HAS INTERNET: " + hasInternet);
            if(hasInternet){
                // Configuration and levels are resolved before translations. Each replaces what
                // CheckLocalFiles read only when the server copy has a higher version.
                yield return StartCoroutine(CheckOnlineFiles(localConfiguration, localLevels));
                yield return StartCoroutine(CheckTranslations());
            } else {
				Singleton<DordaTo>.Instance.configuration = new Core.Json.DataConf(localConfiguration);
				Singleton<DordaTo>.Instance.gameLevels = localLevels;
			}

			// Marks the two bundled chapters as already present so AreLevelsDownloaded never tries
			// to fetch them online, keeping a newer version DownloadLevels stored; these keys must
			// match the chapter names used for the folders.
			if (PlayerPrefs.GetInt("Jakku_levelsJson", 0) == 0)
				PlayerPrefs.SetInt("Jakku_levelsJson", 1);
            if (PlayerPrefs.GetInt("Jakku Level 0_levelsJson", 0) == 0)
                PlayerPrefs.SetInt("Jakku Level 0_levelsJson", 1);
			PlayerPrefs.Save();

            configurationLoaded = true;
		}

        /// <summary>
        /// Reads the persistent Configuration.json and Levels.json and hands both to the callback,
        /// after two repair steps. First, when the saved APP_VERSION differs from the running build
        /// (including when it is empty), the JSON is overwritten from Resources, and the two
        /// bundled chapter folders and the translations folder are deleted. Second, any bundled
        /// chapter folder that is missing is recreated by extracting its zip from StreamingAssets.
        /// </summary>
        private IEnumerator CheckLocalFiles(Action<Configuration, object> callBack)
        {
            string data = string.Empty;

            if (PlayerPrefs.GetString("APP_VERSION", string.Empty) != Application.version)
            {
                Debug.Log("Update from local the new data", Color.cyan, Debug.Priority.High);

                // Resources.Load takes a path without extension, so this reads the Configuration
                // text asset under Json in a Resources folder.
                TextAsset fromConfig = Resources.Load("Json/Configuration") as TextAsset;
                ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName, fromConfig.text);

                fromConfig = Resources.Load("Json/Levels") as TextAsset;
                ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName, fromConfig.text);

                // Deleting these folders makes the extraction blocks below reinstall the chapters
                // shipped with this build.
                if (Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku"))
                    Directory.Delete(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku", true);

                if (Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku Level 0"))
                    Directory.Delete(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku Level 0", true);

				if (Directory.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH))
					Directory.Delete(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, true);
            }

            data = ExternalDataController.LoadDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName);
			Configuration localConfiguration = JsonReader.Deserialize<Configuration>(data);

            data = ExternalDataController.LoadDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName);
            object localLevels = JsonReader.Deserialize(data);

            // isLocal is true, so DownloadFile reads the StreamingAssets copy even without
            // internet. The zip is staged in the temp folder and unpacked into the chapter folder;
            // on error the folder is not created, so the next launch tries again.
            if (!Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku"))
            {
				yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(AssetBundles.Utility.GetStreamingAssetsPath("/") + "/jakkuLevels.zip", true, delegate (byte[] bytes, bool error) {
                    if (!error)
                    {
                        File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + "jakkuLevels.zip", bytes);

                        Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku");

                        ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + "jakkuLevels.zip", null, DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku");
                    }
                }));
            }

            if (!Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku Level 0"))
            {
                yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(AssetBundles.Utility.GetStreamingAssetsPath("/") + "/jakkuLevel0Levels.zip", true, delegate (byte[] bytes, bool error) {
                    if (!error)
                    {
                        File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + "jakkuLevel0Levels.zip", bytes);

                        Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku Level 0");

                        ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + "jakkuLevel0Levels.zip", null, DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku Level 0");
                    }
                }));
            }

            if (callBack != null)
                callBack(localConfiguration, localLevels);
        }

        /// <summary>
        /// Each download falls back to the local object on error. On success the file is written to
        /// temp, read back as text and deserialized. The server copy wins only if its version is
        /// strictly greater: with local 3 and online 4 the online JSON is saved to the persistent
        /// folder and becomes next launch's local copy, while online 3 keeps local.
        /// </summary>
        private IEnumerator CheckOnlineFiles(Configuration localConfiguration, object localLevels) 
        {
			string data = string.Empty;
			yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(url + "Json/" + configurationFileName, false, delegate (byte[] bytes, bool error) {

				if (error)
					Singleton<DordaTo>.Instance.configuration = new Core.Json.DataConf(localConfiguration);
				else
				{
					File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + configurationFileName, bytes);

					data = ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, configurationFileName);
					Configuration onlineConfiguration = JsonReader.Deserialize<Configuration>(data);

					if (onlineConfiguration.version > localConfiguration.version)
					{
						Debug.Log("Updated Configuration to version: " + onlineConfiguration.version, Color.cyan, Debug.Priority.Low);

						ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, configurationFileName, data);
						Singleton<DordaTo>.Instance.configuration = new Core.Json.DataConf(onlineConfiguration);
					}
					else
					{
						Debug.Log("Keep Configuration in version: " + localConfiguration.version, Color.green, Debug.Priority.Low);
						Singleton<DordaTo>.Instance.configuration = new Core.Json.DataConf(localConfiguration);
					}
					
				}
			}));

            yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(url + "Json/" + levelsFileName, false, delegate (byte[] bytes, bool error) {

				if (error)
					Singleton<DordaTo>.Instance.gameLevels = localLevels;
                else
                {
					File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + levelsFileName, bytes);

					data = ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, levelsFileName);
					object onlineLevels = JsonReader.Deserialize(data);

					// Level versions come from LevelDataController.Version on the untyped
					// deserialized objects, using the same strict greater-than rule as the
					// configuration.
					if (LevelDataController.Version(onlineLevels) > LevelDataController.Version(localLevels))
					{
						ExternalDataController.SaveDataInPath(DordaTo.JSON_PERSISTENT_FULL_PATH, levelsFileName, data);
						Singleton<DordaTo>.Instance.gameLevels = onlineLevels;
					}
					else
						Singleton<DordaTo>.Instance.gameLevels = localLevels;
                }
            }));
        }



		/// <summary>
		/// Takes the local translation version from the persistent TranslationVersion.txt, or from
		/// the Resources copy when none is stored, and uses 1 when the text is not an integer. The
		/// server's version file decides whether translations.csv is downloaded. With local 2 and
		/// server 3, the CSV and the number 3 are stored in the translations folder, so the next
		/// run compares against 3.
		/// </summary>
		private IEnumerator CheckTranslations()
		{
			string translationVersion = "TranslationVersion.txt";
			string translationFileName = "translations.csv";

			int localVersion = 1;
			string localTranslations = string.Empty;

			int externalVersion = 1;

			bool needDownloadTranslations = false;

			bool isWaiting = true;
            
			if (!Directory.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH))
                Directory.CreateDirectory(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH);

			if (!File.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH + translationVersion))
			{
				// Splitting on '.' drops the extension, because Resources.Load expects a path
				// without it.
				TextAsset local = Resources.Load("Localization/" + translationVersion.Split(new char[]{ '.' })[0]) as TextAsset;
				if (!int.TryParse(local.text, out localVersion))
					localVersion = 1;
			}
			else
			{
				if (!int.TryParse(ExternalDataController.LoadDataInPath(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, translationVersion), out localVersion))
					localVersion = 1;
			}


			// isWaiting is cleared inside the callback on both success and error, so the loop
			// below always ends. With no internet, DownloadFile calls back before yielding and the
			// loop exits at once.
			yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(url + "Translation/" + translationVersion, false, delegate (byte[] bytes, bool error) {
				if (!error)
				{
					File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + translationVersion, bytes);

					if (int.TryParse(ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, translationVersion), out externalVersion))
					{
						// A server version file that does not parse leaves
						// needDownloadTranslations false, so the CSV is not fetched.
						needDownloadTranslations = externalVersion > localVersion;
						Debug.Log("Need Download Translation: " + needDownloadTranslations + " Current Version: " + localVersion + " External Version: " + externalVersion, Color.green, Debug.Priority.Medium);
					}
				}
				else
					Debug.Log(error);

				isWaiting = false;
			}));

			while(isWaiting)
				yield return null;

			if (needDownloadTranslations)
			{
				yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(url + "Translation/" + translationFileName, false, delegate (byte[] bytes, bool error) {
                    if (!error)
                    {
						// The version file is written only after the CSV, so a failed CSV download
						// keeps the old version number and the next launch retries.
						File.WriteAllBytes(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH + translationFileName, bytes);
						ExternalDataController.SaveDataInPath(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, translationVersion, externalVersion.ToString());
					}
					else
						Debug.Log(error);

				}));
			}

			// Translations come from the persistent folder when a version file is stored there,
			// and otherwise from the translations text asset in Resources.
			if (!File.Exists(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH + translationVersion))
			{
				TextAsset local = Resources.Load("Localization/" + translationFileName.Split(new char[]{ '.' })[0]) as TextAsset;
				localTranslations = local.text;
			}
			else
				localTranslations = ExternalDataController.LoadDataInPath(DordaTo.TRANSLATION_PERSISTENT_FULL_PATH, translationFileName);


			// Runs on every online start, including when nothing was downloaded, so localization
			// is always reloaded from the chosen text.
			Singleton<DordaTo>.Instance.localization.Reset();
			Singleton<DordaTo>.Instance.localization.SetLoadedText(localTranslations);
		}
		#endregion InitializeData

		#region Levels
		/// <summary>
		/// A chapter counts as downloaded when its PlayerPrefs key, chapter + "_levelsJson", is
		/// non-zero; the two bundled chapters are set to 1 at startup. Otherwise the callback gets
		/// false when offline, or is passed on to DownloadLevel.
		/// </summary>
		public void AreLevelsDownloaded(string chapter, Action<bool> callback)
		{
			if(PlayerPrefs.GetInt(chapter + "_levelsJson", 0) == 0)
			{
				bool hasInternet = false;
				
                hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
                Debug.Log("HAS INTERNET: " + hasInternet);
                if (!hasInternet)
                {
                    if (callback != null)
                        callback(false);
                }
				else
					StartCoroutine(DownloadLevel(chapter, callback));
			}
			else
			{
				if (callback != null)
					callback(true);
			}
		}

        /// <summary>
        /// Downloads the whole chapter zip without a version check, extracts it into the chapter
        /// folder and records version 1 in PlayerPrefs, so a later DownloadLevels replaces it
        /// whenever the server Version.txt is above 1. If another call is already running, this one
        /// ends without calling its callback. isDownloadingLevel is cleared in both branches, so a
        /// failed attempt can be retried.
        /// </summary>
        public IEnumerator DownloadLevel(string chapter, Action<bool> callback)
        {
            if (!isDownloadingLevel)
            {
                string chapterWithOutSpaces = string.Empty;
                bool mustContinue = true;
                int currentVersion = 1;

                isDownloadingLevel = true;

                // Server paths use the chapter name with all whitespace removed, e.g. "Jakku Level
                // 0" becomes "JakkuLevel0", while local folders keep the spaces.
                chapterWithOutSpaces = System.Text.RegularExpressions.Regex.Replace(chapter, @"\s+", string.Empty);

                if (!Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter))
                    Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter);

                yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(url + "Levels/" + chapterWithOutSpaces + "/" + chapterWithOutSpaces + ".zip", false, delegate (byte[] bytes, bool error) {
                    if (error)
                    {
                        Debug.Log(" Cannot Download the levels in chapter: " + chapter, Color.red, Debug.Priority.Medium);
                        isDownloadingLevel = false;
                        if (callback != null)
                            callback(false);
                    }
                    else
                    {
                        File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapterWithOutSpaces + ".zip", bytes);

                        ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapterWithOutSpaces + ".zip", null, DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter);

                        PlayerPrefs.SetInt(chapter + "_levelsJson", currentVersion);
                        PlayerPrefs.Save();

                        isDownloadingLevel = false;
                        if (callback != null)
                            callback(true);
                    }
                }));
            }
        }
        /// <summary>
        /// Walks every chapter in the configuration's progression in order, awaiting each one. For
        /// each, it fetches Levels/&lt;name&gt;/Version.txt and compares it with the PlayerPrefs
        /// number. With stored 1 and online 2, the zip is downloaded, extracted over the chapter
        /// folder and 2 is stored; with online 1 nothing is fetched. A missing version file or an
        /// offline device skips the chapter.
        /// </summary>
        public IEnumerator DownloadLevels()
        {
            int onlineVersion;
            string chapterWithOutSpaces = string.Empty;
            bool mustContinue = true;
            int currentVersion = 0;
            string[] chapters = Singleton<DordaTo>.Instance.configuration.progression.GetChapters();
            foreach (string chapter in chapters)
            {
                // Per-chapter state is reset here because the download callbacks write to these
                // shared locals.
                mustContinue = true;
                currentVersion = 0;
                onlineVersion = 0;

                chapterWithOutSpaces = System.Text.RegularExpressions.Regex.Replace(chapter, @"\s+", string.Empty);

                if (!Directory.Exists(DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter))
                    Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter);

                yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(url + "Levels/" + chapterWithOutSpaces + "/Version.txt", false, delegate (byte[] bytes, bool error) {
                    if (error)
                    {
                        Debug.Log("Not Level Version filename for " + chapterWithOutSpaces, Color.red, Debug.Priority.High);
                        mustContinue = false;
                    }
                    else
                    {
                        int prefVersion = PlayerPrefs.GetInt(chapter + "_levelsJson", 0);

                        File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapter + "_version.txt", bytes);

                        // A version file that is not an integer counts as version 1.
                        if (!int.TryParse(ExternalDataController.LoadDataInPath(DordaTo.TEMP_PERSISTENT_FULL_PATH, chapter + "_version.txt"), out onlineVersion))
                            onlineVersion = 1;

                        if (onlineVersion > prefVersion)
                        {
                            Debug.Log(string.Format("{0} Levels should be updated, local {1} online {2}", chapter, prefVersion, onlineVersion), Color.green, Debug.Priority.Medium);
                            currentVersion = onlineVersion;
                        }
                        else
                        {
                            currentVersion = prefVersion;
                            mustContinue = false;
                        }
                    }
                }));

                if (mustContinue)
                {
                    yield return StartCoroutine(Singleton<DordaTo>.Instance.externalDataController.DownloadFile(url + "Levels/" + chapterWithOutSpaces + "/" + chapterWithOutSpaces + ".zip", false, delegate (byte[] bytes, bool error) {
                        if (error)
                            Debug.Log(" Cannot Download the levels in chapter: " + chapter, Color.red, Debug.Priority.Medium);
                        else
                        {
                            File.WriteAllBytes(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapterWithOutSpaces + ".zip", bytes);

                            ZipUtility.ExtractZipFile(DordaTo.TEMP_PERSISTENT_FULL_PATH + chapterWithOutSpaces + ".zip", null, DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter);

                            // The new number is stored only after extraction, so a failed zip
                            // download keeps the old number and the chapter is retried on the next
                            // call.
                            PlayerPrefs.SetInt(chapter + "_levelsJson", currentVersion);
                            PlayerPrefs.Save();
                        }
                    }));
                }
            }
        }
		#endregion Levels

		#region AssetBundles
		/// <summary>
		/// Connects the bundle manager once. tryToConnect is raised before the awaited Initialize
		/// and lowered after it, so overlapping calls bail out. On success the queued bundles start
		/// through LoadBundles; on failure isConnected stays false and the next LoadBundles call
		/// tries again.
		/// </summary>
		private IEnumerator InitializeAssetsBundles()
		{
			// If we are downloading try again later
			if(isConnected || tryToConnect)
			{
				yield break;
			}

			string bundleUrl = string.Empty;
			// isInternal is false after InitComponent, so the server Bundles/ folder is used.
			if(isInternal)
				bundleUrl = "/";
			else
				bundleUrl = url + "Bundles/";
			

			tryToConnect = true;

			yield return StartCoroutine(Singleton<GalsaTec>.Instance.Initialize(bundleUrl, isInternal, delegate(bool isDone) {
				if (isDone)
				{
					Debug.Log("ASSET BUNDLE INITIALIZED");
					isConnected = isDone;

					LoadBundles();
					AssetBundles.AssetBundleDownloadManager.isLocalManifest = false;
				}
				else
				{
					Debug.Log("ASSET BUNDLE NOT INITIALIZED");
					isConnected = false;

					AssetBundles.AssetBundleDownloadManager.LaunchError("Manifest", "Asset Bundle is not Initialized");
				}
			}));

			tryToConnect = false;
		}

        public void LoadSingleBundle(string _itemToDownload)
        {
            LoadBundles(new string[] { _itemToDownload });
        }

		/// <summary>
		/// Adds new names to the queue, then starts the head item if nothing is downloading. Names
		/// already queued or already handed out are ignored, so LoadBundles(["a","b"]) after "a"
		/// has been handed out only queues "b". Each completion callback removes its bundle and
		/// calls LoadBundles again with no arguments, which starts the next one. The chain stops
		/// when the queue is empty, the manager is not initialized, the device is offline or space
		/// runs short; in those cases the names stay queued for a later call.
		/// </summary>
		public void LoadBundles(string[] _listToDownload = null)
		{
			if(_listToDownload != null)
			{
                for (int i = 0; i < _listToDownload.Length; i++)
                {
                    string item = _listToDownload[i];

                    if(!listToDownload.Contains(item) && !listDownloaded.Contains(item))
					   listToDownload.Add(item);
                }
			}

			if(isDownloading)
				return;

			if(listToDownload.Count == 0)
			{
				return;
			}

			if(!isConnected)
			{
				// If we are in the local path there's not need to try to connect again and it's also not OK to reset the listToDonwload or we will lost critical bundles
				StartCoroutine(InitializeAssetsBundles());
				return;
			}


			bool hasInternet = false;
            hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
            Debug.Log("HAS INTERNET: " + hasInternet);
			if(!hasInternet)
				return;


			// Only the head bundle's size is checked, and only while its PlayerPrefs flag (set to
			// 1 after a finished download) is still 0; a bundle already fetched needs 0 MB. The
			// cast to int drops any fraction of a megabyte.
			int sizeInMB = 0;
			if (PlayerPrefs.GetInt(listToDownload[0], 0) == 0)
				sizeInMB += (int)Singleton<DordaTo>.Instance.configuration.assetBundles.GetSizeOfABundle(listToDownload[0]);

            if (ElmeNex.DiskSpacePlugin.AvailableSpaceMb < sizeInMB)
            {
                WindowViewConfiguration confStorage = new WindowViewConfiguration(new List<object> { Singleton<DordaTo>.Instance.localization.Get("no_space_title"),
                                                                                                  string.Format(Singleton<DordaTo>.Instance.localization.Get("no_space_bundles"), sizeInMB) } );
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogOkPopup, confStorage, NavigationActionPriority.ExecuteWhenReady);

				AssetBundles.AssetBundleDownloadManager.LaunchError("Storage", "Not enough space, bundles auto cancelled");
                return;
            }

			// The name is recorded as handed out before the download starts, so a LoadBundles call
			// during the download cannot queue it again.
			listDownloaded.Add(listToDownload[0]);
			isDownloading = true;
			Singleton<GalsaTec>.Instance.LoadAssetBundlesIfNeeded(listToDownload[0], delegate(string current){
				// isDownloading is cleared before the LoadBundles call below; otherwise that call
				// would return at once and the queue would stall.
				isDownloading = false;
				PlayerPrefs.SetInt(current, 1);
				PlayerPrefs.Save();

				listToDownload.Remove(current);
                if (OnAssetBundleDownloaded != null)
                    OnAssetBundleDownloaded(current);

				LoadBundles();
			});
		}

		void OnApplicationPause(bool pauseStatus)
        {
			// If the game is closed or goes to background for a long time and there were "blocked" bundles we relaunch the controls to allow the game to download the rest
			if(!pauseStatus &&DordaTo.isReady)
			{
				// Only after resume from background, and only once DordaTo is ready, to avoid
				// touching configuration before it is loaded.
				Singleton<DordaTo>.Instance.configuration.assetBundles.AutoLoadBundles();
			}
		}
		#endregion AssetBundles
	}
}
