/*
 * Works out file locations for asset bundles and JSON resources. It maps the running platform to
 * the folder name used for bundle builds.
 */
using UnityEngine;

namespace AssetBundles
{
	public class Utility
	{
		public const string AssetBundlesOutputPath = "../Builds/AssetBundles";

        /// <summary>
        /// These static fields are built once, on first use of the class. For example, a dataPath
        /// of "/Game/Assets" gives "/Game/Assets/Resources/Json/".
        /// </summary>
        public static string JSonFilesPath = Application.dataPath + "/Resources/"+"Json/";
        public static string LocalizationFilesPath = Application.dataPath + "/Resources/" + "Localization/";

        public static string GetStreamingAssetsPath(string relativePath)
		{
            if (Application.isEditor)
            {
                return "file://" + Application.streamingAssetsPath + relativePath + Utility.GetPlatformName();
            }
			else if (Application.isWebPlayer)
				return System.IO.Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/") + "/StreamingAssets";
			else if (Application.isMobilePlatform || Application.isConsolePlatform)
				return System.IO.Path.Combine(Application.streamingAssetsPath, Utility.GetPlatformName());
			else // For standalone player.
				return "file://" + Application.streamingAssetsPath;
		}

		public static string GetPlatformName()
		{
			return GetPlatformForAssetBundles(Application.platform);
		}

		/// <summary>
		/// Any platform not listed, including the editor's own platform values, returns null. When
		/// a null is concatenated into a path string it adds nothing.
		/// </summary>
		private static string GetPlatformForAssetBundles(RuntimePlatform platform)
		{
			switch (platform) {
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.WebGLPlayer:
				return "WebGL";
			case RuntimePlatform.WindowsPlayer:
				return "Windows";
			case RuntimePlatform.OSXPlayer:
				return "OSX";
				// Add more build targets for your own.
			default:
				return null;
			}
		}
	}
}
