using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Loads an asset of the given type from a bundle: it waits for the bundle, then asks the bundle for the
    /// asset asynchronously. A bundle that fails ends the operation with the error (hasError).
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected System.Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
                return m_Request.asset as T;
            return null;
        }

        /// <summary>
        /// Returns true while waiting for the bundle; false once the asset request is made or the bundle
        /// failed.
        /// </summary>
        public override bool Update()
        {
            if (m_Request != null)
                return false;

            LoadedAssetBundle bundle = AssetBundleDownloadManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
            {
                m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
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

    /// <summary>
    /// In simulation there are no bundles: the asset comes straight from the project's Resources.
    /// </summary>
    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        private Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            return m_SimulatedObject as T;
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }
}
