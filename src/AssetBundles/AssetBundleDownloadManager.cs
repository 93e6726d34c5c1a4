using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// A bundle in memory and how many loads hold it; it is unloaded when the count reaches zero.
    /// </summary>
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }
    }

    /// <summary>
    /// Downloads, keeps and unloads asset bundles. Bundles come from a local folder (StreamingAssets, set by
    /// SetSourceAssetBundleDirectory) or from a server (SetSourceAssetBundleURL); downloaded bundles are
    /// kept under persistentDataPath so they load again without the network. Initialize loads the
    /// platform manifest, which names each bundle's dependencies; every bundle but the manifest needs it.
    /// Loads are reference counted: each LoadAssetBundle needs one UnloadAssetBundle.
    /// The events report downloads to analytics: started (OnAssetBundleInitialized), finished
    /// (OnAssetBundleDownloaded), failed (OnAssetBundleError) and offered to the player (OnAssetBundleView).
    /// </summary>
    public class AssetBundleDownloadManager : MonoBehaviour
    {
        public const string CACHE_FOLDER = "AssetBundles";

        static string m_BaseDownloadingURL = string.Empty;
        static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
        static List<string> m_PendingLocalLoads = new List<string>();
        static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
        static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();
        static Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();
        static Dictionary<string, Action<string>> m_DoneCallbacks = new Dictionary<string, Action<string>>();
        static Dictionary<string, Action<string, float>> m_ProgressCallbacks = new Dictionary<string, Action<string, float>>();
        static AssetBundleDownloadManager m_Instance;
        static readonly LoadedAssetBundle s_SimulatedBundle = new LoadedAssetBundle(null);

        /// <summary>
        /// True while the manifest in use came from the local folder (set by OffLineInitialization); an
        /// online initialization replaces it.
        /// </summary>
        public static bool isLocalManifest = false;

        /// <summary>
        /// With simulation on there are no bundles: loads finish at once and assets come from Resources, as
        /// the editor reads them from the project. Off by default.
        /// </summary>
        public static bool SimulateAssetBundleInEditor { get; set; }

        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        public static string BaseDownloadingURL
        {
            get { return m_BaseDownloadingURL; }
            set { m_BaseDownloadingURL = value; }
        }

        public static event Action<string> OnAssetBundleInitialized;
        public static event Action<string> OnAssetBundleDownloaded;
        public static event Action<string, string> OnAssetBundleError;
        public static event Action<string> OnAssetBundleView;

        #region Source

        /// <summary>
        /// Bundles are read from the platform folder of StreamingAssets.
        /// </summary>
        public static void SetSourceAssetBundleDirectory(string relativePath)
        {
            BaseDownloadingURL = Utility.GetStreamingAssetsPath(relativePath) + "/";
        }

        /// <summary>
        /// Bundles are downloaded from absolutePath followed by the platform name, e.g. ".../Bundles/Android/".
        /// </summary>
        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            BaseDownloadingURL = absolutePath + Utility.GetPlatformName() + "/";
        }

        #endregion

        #region Init

        /// <summary>
        /// Starts loading the platform manifest from the current source. The operation publishes it in
        /// AssetBundleManifestObject; in simulation there is nothing to load and null is returned.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            return Initialize(Utility.GetPlatformName());
        }

        public static AssetBundleLoadManifestOperation Initialize(string manifestAssetBundleName)
        {
            CreateInstance();
            if (SimulateAssetBundleInEditor)
                return null;

            LoadAssetBundle(manifestAssetBundleName, true);
            AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(manifestAssetBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
            m_InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// With no network the manifest shipped in StreamingAssets is used, so the bundles shipped there load.
        /// </summary>
        public static void OffLineInitialization()
        {
            isLocalManifest = true;
            SetSourceAssetBundleDirectory("/");
            Initialize();
        }

        /// <summary>
        /// Drops the manifest and its bundle, so a new Initialize can load another one.
        /// </summary>
        public static void UnloadManifest(string manifestAssetBundleName)
        {
            AssetBundleManifestObject = null;
            LoadedAssetBundle bundle;
            if (m_LoadedAssetBundles.TryGetValue(manifestAssetBundleName, out bundle))
            {
                bundle.m_AssetBundle.Unload(true);
                m_LoadedAssetBundles.Remove(manifestAssetBundleName);
            }
            m_DownloadingErrors.Remove(manifestAssetBundleName);
        }

        static void CreateInstance()
        {
            if (m_Instance != null)
                return;
            GameObject go = new GameObject("AssetBundleDownloadManager");
            m_Instance = go.AddComponent<AssetBundleDownloadManager>();
            DontDestroyOnLoad(go);
        }

        #endregion

        #region Analytics

        public static void LaunchError(string assetBundleName, string reason)
        {
            if (OnAssetBundleError != null)
                OnAssetBundleError(assetBundleName, reason);
        }

        public static void LaunchView(string assetBundleName)
        {
            if (OnAssetBundleView != null)
                OnAssetBundleView(assetBundleName);
        }

        #endregion

        #region Bundles

        /// <summary>
        /// The bundle if it and all its dependencies are loaded; null while loading or after an error (then
        /// error tells it).
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            error = null;
            if (SimulateAssetBundleInEditor)
                return s_SimulatedBundle;

            if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
                return null;

            LoadedAssetBundle bundle;
            if (!m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
                return null;

            string[] dependencies;
            if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies))
                return bundle;

            foreach (string dependency in dependencies)
            {
                if (m_DownloadingErrors.TryGetValue(dependency, out error))
                    return null;
                LoadedAssetBundle dependentBundle;
                if (!m_LoadedAssetBundles.TryGetValue(dependency, out dependentBundle))
                    return null;
            }
            return bundle;
        }

        /// <summary>
        /// Loads the bundle and its dependencies. callback gets the bundle name once it is loaded (at once if
        /// it already is); it is not called when the load fails, which raises OnAssetBundleError instead.
        /// progressCallback gets the download progress from 0 to 1.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest = false, Action<string> callback = null, Action<string, float> progressCallback = null)
        {
            CreateInstance();

            if (SimulateAssetBundleInEditor)
            {
                if (callback != null)
                    callback(assetBundleName);
                return;
            }

            if (!isLoadingAssetBundleManifest && AssetBundleManifestObject == null)
            {
                string error = "Please initialize AssetBundleManifest by calling AssetBundleDownloadManager.Initialize()";
                Debug.LogError(error);
                LaunchError(assetBundleName, error);
                return;
            }

            if (!isLoadingAssetBundleManifest)
                LoadDependencies(assetBundleName);

            if (LoadAssetBundleInternal(assetBundleName, isLoadingAssetBundleManifest))
            {
                if (callback != null)
                    callback(assetBundleName);
                return;
            }

            if (callback != null)
            {
                Action<string> callbacks;
                m_DoneCallbacks.TryGetValue(assetBundleName, out callbacks);
                m_DoneCallbacks[assetBundleName] = callbacks + callback;
            }
            if (progressCallback != null)
            {
                Action<string, float> callbacks;
                m_ProgressCallbacks.TryGetValue(assetBundleName, out callbacks);
                m_ProgressCallbacks[assetBundleName] = callbacks + progressCallback;
            }
        }

        /// <summary>
        /// Returns true when the bundle was already loaded (its count goes up); otherwise starts reading it
        /// from the local source or the download cache, or downloading it, and returns false.
        /// </summary>
        static bool LoadAssetBundleInternal(string assetBundleName, bool isLoadingAssetBundleManifest)
        {
            LoadedAssetBundle bundle;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                bundle.m_ReferencedCount++;
                return true;
            }

            // Already on its way: a second request waits for the same load.
            if (m_DownloadingWWWs.ContainsKey(assetBundleName) || m_PendingLocalLoads.Contains(assetBundleName))
                return false;

            m_DownloadingErrors.Remove(assetBundleName);

            if (!IsRemote(m_BaseDownloadingURL) || (!isLoadingAssetBundleManifest && File.Exists(GetCachePath(assetBundleName))))
            {
                m_PendingLocalLoads.Add(assetBundleName);
            }
            else
            {
                m_DownloadingWWWs.Add(assetBundleName, new WWW(m_BaseDownloadingURL + assetBundleName));
                if (OnAssetBundleInitialized != null)
                    OnAssetBundleInitialized(assetBundleName);
            }
            return false;
        }

        static void LoadDependencies(string assetBundleName)
        {
            string[] dependencies = AssetBundleManifestObject.GetAllDependencies(assetBundleName);
            if (dependencies == null || dependencies.Length == 0)
                return;

            m_Dependencies[assetBundleName] = dependencies;
            for (int i = 0; i < dependencies.Length; i++)
                LoadAssetBundleInternal(dependencies[i], false);
        }

        /// <summary>
        /// Releases one load of the bundle and of its dependencies; a bundle no load holds is unloaded. The
        /// downloaded file stays in the cache.
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName)
        {
            if (string.IsNullOrEmpty(assetBundleName))
                return;

            UnloadAssetBundleInternal(assetBundleName);

            // Each load also counted the dependencies once; they are kept listed while the bundle stays.
            string[] dependencies;
            if (m_Dependencies.TryGetValue(assetBundleName, out dependencies))
            {
                foreach (string dependency in dependencies)
                    UnloadAssetBundleInternal(dependency);
                if (!m_LoadedAssetBundles.ContainsKey(assetBundleName))
                    m_Dependencies.Remove(assetBundleName);
            }
        }

        static void UnloadAssetBundleInternal(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (!m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
                return;

            if (--bundle.m_ReferencedCount <= 0)
            {
                bundle.m_AssetBundle.Unload(false);
                m_LoadedAssetBundles.Remove(assetBundleName);
            }
        }

        /// <summary>
        /// Cancels the downloads in progress; their callbacks are dropped.
        /// </summary>
        public static void StopDownloads()
        {
            foreach (KeyValuePair<string, WWW> download in m_DownloadingWWWs)
                download.Value.Dispose();
            m_DownloadingWWWs.Clear();
            m_PendingLocalLoads.Clear();
            m_DoneCallbacks.Clear();
            m_ProgressCallbacks.Clear();
        }

        #endregion

        #region Assets and levels

        /// <summary>
        /// Loads an asset at once. A bundle that is not loaded is read from the local source or the download
        /// cache and stays loaded (UnloadAssetBundle releases it); with neither, null is returned.
        /// </summary>
        public static UnityEngine.Object LoadAsset(string assetBundleName, string assetName, Type type, Action<string, float> progressCallback = null)
        {
            if (SimulateAssetBundleInEditor)
                return Resources.Load(assetName, type);

            string error;
            LoadedAssetBundle bundle = GetLoadedAssetBundle(assetBundleName, out error);
            if (bundle == null && error == null && !m_DownloadingWWWs.ContainsKey(assetBundleName) && !m_LoadedAssetBundles.ContainsKey(assetBundleName))
            {
                // Read now rather than on the next frame; whoever waits for it is told at once.
                bool requested = m_PendingLocalLoads.Remove(assetBundleName);
                bundle = LoadFromDisk(assetBundleName, !requested);
            }

            if (progressCallback != null)
                progressCallback(assetBundleName, bundle != null ? 1f : 0f);

            if (bundle == null)
            {
                Debug.LogError(string.Format("[AssetBundleDownloadManager] {0} is not loaded: {1} not found", assetBundleName, assetName));
                return null;
            }
            return bundle.m_AssetBundle.LoadAsset(assetName, type);
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type, Action<string, float> progressCallback = null)
        {
            if (SimulateAssetBundleInEditor)
                return new AssetBundleLoadAssetOperationSimulation(Resources.Load(assetName, type));

            LoadAssetBundle(assetBundleName, false, null, progressCallback);
            AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
            m_InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Loads the bundle, then the scene it holds.
        /// </summary>
        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive, Action<string, float> progressCallback = null)
        {
            AssetBundleLoadOperation operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
            LoadAssetBundle(assetBundleName, false, null, progressCallback);
            m_InProgressOperations.Add(operation);
            return operation;
        }

        #endregion

        #region Update

        void Update()
        {
            // Finished downloads are written to the cache first, then read like local bundles.
            List<string> finished = new List<string>();
            foreach (KeyValuePair<string, WWW> download in m_DownloadingWWWs)
            {
                WWW www = download.Value;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Fail(download.Key, string.Format("Failed downloading bundle {0} from {1}: {2}", download.Key, m_BaseDownloadingURL + download.Key, www.error));
                    finished.Add(download.Key);
                    continue;
                }

                Action<string, float> progress;
                if (m_ProgressCallbacks.TryGetValue(download.Key, out progress))
                    progress(download.Key, www.progress);

                if (!www.isDone)
                    continue;

                string cachePath = GetCachePath(download.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                File.WriteAllBytes(cachePath, www.bytes);
                finished.Add(download.Key);
                m_PendingLocalLoads.Add(download.Key);
                if (OnAssetBundleDownloaded != null)
                    OnAssetBundleDownloaded(download.Key);
            }
            foreach (string key in finished)
            {
                m_DownloadingWWWs[key].Dispose();
                m_DownloadingWWWs.Remove(key);
            }

            foreach (string assetBundleName in m_PendingLocalLoads.ToArray())
            {
                m_PendingLocalLoads.Remove(assetBundleName);
                LoadFromDisk(assetBundleName, false);
            }

            // An operation leaves the list once it needs no more updates or has ended with an error.
            for (int i = 0; i < m_InProgressOperations.Count;)
            {
                AssetBundleLoadOperation operation = m_InProgressOperations[i];
                if (!operation.Update() || operation.IsDone())
                    m_InProgressOperations.RemoveAt(i);
                else
                    i++;
            }
        }

        /// <summary>
        /// Reads the bundle from the download cache (remote source) or the local source and tells whoever
        /// waits for it. A load made only for LoadAsset (not yet counted) counts as one load.
        /// </summary>
        static LoadedAssetBundle LoadFromDisk(string assetBundleName, bool reportMissingQuietly)
        {
            string path = IsRemote(m_BaseDownloadingURL) ? GetCachePath(assetBundleName) : LocalPath(m_BaseDownloadingURL + assetBundleName);
            AssetBundle assetBundle = File.Exists(path) ? AssetBundle.LoadFromFile(path) : null;
            if (assetBundle == null)
            {
                if (!reportMissingQuietly)
                    Fail(assetBundleName, string.Format("{0} is not a valid asset bundle.", path));
                return null;
            }

            LoadedAssetBundle bundle = new LoadedAssetBundle(assetBundle);
            m_LoadedAssetBundles.Add(assetBundleName, bundle);

            Action<string, float> progress;
            if (m_ProgressCallbacks.TryGetValue(assetBundleName, out progress))
            {
                m_ProgressCallbacks.Remove(assetBundleName);
                progress(assetBundleName, 1f);
            }
            Action<string> done;
            if (m_DoneCallbacks.TryGetValue(assetBundleName, out done))
            {
                m_DoneCallbacks.Remove(assetBundleName);
                done(assetBundleName);
            }
            return bundle;
        }

        static void Fail(string assetBundleName, string error)
        {
            m_DownloadingErrors[assetBundleName] = error;
            m_DoneCallbacks.Remove(assetBundleName);
            m_ProgressCallbacks.Remove(assetBundleName);
            Debug.LogError(error);
            LaunchError(assetBundleName, error);
        }

        #endregion

        #region Paths

        static bool IsRemote(string url)
        {
            return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        static string LocalPath(string url)
        {
            return url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
        }

        /// <summary>
        /// Where a downloaded bundle is kept: persistentDataPath/AssetBundles/&lt;platform&gt;/&lt;bundle name&gt;.
        /// </summary>
        public static string GetCachePath(string assetBundleName)
        {
            return Path.Combine(Path.Combine(Path.Combine(Application.persistentDataPath, CACHE_FOLDER), Utility.GetPlatformName() ?? string.Empty), assetBundleName);
        }

        #endregion
    }
}
