/*
 * Manifest variant of the full asset load operation: each Update runs the base step, then checks
 * whether the underlying request has finished.
 */
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Loads the platform manifest and reports completion through isReady, which
    /// GalsaTec.Initialize polls each frame.
    /// </summary>
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public bool isReady;
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
            : base(bundleName, assetName, type)
        {
            isReady = false;
        }

        public override bool Update()
        {
            base.Update();

            // Once the request is done, the loaded AssetBundleManifest goes into the download
            // manager's static field, which GalsaTec.ManifestDownloaded reads. The method returns
            // false then and true while the request is still pending.
            if (m_Request != null && m_Request.isDone)
            {
                AssetBundleDownloadManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();                

                isReady = true;
                return false;
            }
            else
                return true;
        }

    }
}
