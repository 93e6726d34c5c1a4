using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    /// <summary>
    /// A load that AssetBundleDownloadManager advances each frame through Update. It is also an IEnumerator,
    /// so a coroutine can yield on it until IsDone.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Returns true while the operation still needs updates.
        /// </summary>
        public abstract bool Update();

        public abstract bool IsDone();
    }

    /// <summary>
    /// Loads one asset out of a bundle.
    /// </summary>
    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    /// <summary>
    /// Loads a scene held in a bundle once the bundle is loaded; it ends with the bundle's error if the
    /// bundle fails.
    /// </summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_LevelName;
        protected bool m_IsAdditive;
        protected string m_DownloadingError;
        protected AsyncOperation m_Request;

        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
        {
            m_AssetBundleName = assetbundleName;
            m_LevelName = levelName;
            m_IsAdditive = isAdditive;
        }

        public override bool Update()
        {
            if (m_Request != null)
                return false;

            LoadedAssetBundle bundle = AssetBundleDownloadManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
            {
                m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
                return false;
            }
            return m_DownloadingError == null;
        }

        public override bool IsDone()
        {
            // A failed bundle ends the operation; the manager has logged and reported the error.
            if (m_Request == null && m_DownloadingError != null)
                return true;
            return m_Request != null && m_Request.isDone;
        }

        public bool hasError()
        {
            return m_DownloadingError != null;
        }
    }
}
