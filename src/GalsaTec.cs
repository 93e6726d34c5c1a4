/*
 * Singleton front end to AssetBundleDownloadManager. Initialize must run first to set the bundle
 * source and fetch the manifest within an eight-second limit. Other methods load bundles, scenes
 * or assets, and most of them set the shared downloading flag and assetBundleToDownload while they
 * run. A queued sequence of bundles advances through OnDownloadDone, which can be stopped, paused
 * and resumed through the index and array fields.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using System;

using AssetBundles;

public class GalsaTec : Singleton<GalsaTec>
{
	#region Members

	private bool downloading = false;

	/// <summary>
	/// Name of the bundle currently used by a level or asset load. OnDownloadDone skips unloading a
	/// finished bundle that matches it.
	/// </summary>
	private string assetBundleToDownload;

	private string[] assetBundlesToDownload = null;
	private Action callbackDownloadAssetBundles = null;

	/// <summary>
	/// Position in assetBundlesToDownload. A value of -1 means no sequence is active.
	/// </summary>
	private int assetBundleDownloadingIndex = -1;

	#endregion

	#region Getters && Setter

	public static bool SimulateAssetBundleInEditor
	{
		get { return AssetBundleDownloadManager.SimulateAssetBundleInEditor; }
	}

	public bool Downloading
	{
		get { return downloading; }
	}

	#endregion
    
	#region Init

	/// <summary>
	/// The source is a local directory when isInternal is true and a URL otherwise. Offline, the
	/// manager runs its offline setup and the callback gets false. When the manager returns no
	/// request, no callback is made.
	/// </summary>
	public IEnumerator Initialize(String BundleURL, bool isInternal = false, System.Action<bool> callback = null)
	{
        float timer = 0.0f;

        if (isInternal)
        {
            AssetBundleDownloadManager.SetSourceAssetBundleDirectory(BundleURL);
        }
        else
        {
            AssetBundleDownloadManager.SetSourceAssetBundleURL(BundleURL);
        }

        bool hasInternet = Application.internetReachability == NetworkReachability.NotReachable ? false : true;

        if (hasInternet)
        {
            if (AssetBundleDownloadManager.isLocalManifest)
            {
                AssetBundleDownloadManager.UnloadManifest(AssetBundles.Utility.GetPlatformName());
            }

            AssetBundleLoadManifestOperation request = AssetBundleDownloadManager.Initialize();

            if (request != null)
            {
                StartCoroutine(request);

                // Waits at most about 8 seconds of summed frame time. If the manifest is ready at
                // 2.5 s, the callback gets !hasError(). If 8 s pass first, it gets false, even
                // though the request coroutine started above is not stopped here.
                while (!request.isReady && timer < 8.0f)
                {
                    timer += Time.deltaTime;
                    yield return null;
                }

                if (callback != null)
                    callback(!request.hasError() && timer < 8.0f);
            }
        }
        else
        {
            AssetBundleDownloadManager.OffLineInitialization();
            if (callback != null)
                callback(false);
        }
    }

    public bool ManifestDownloaded
    {
        get { return AssetBundleDownloadManager.AssetBundleManifestObject != null; }
    }

    #endregion

    public IEnumerator LoadAssetBundlesIfNeeded(string[] assetBundles, System.Action<string> callback = null, System.Action<string, float> progressCallback = null)
	{
		// This local shadows the field, so the Downloading property is not affected. It makes the
		// bundles load one at a time: each loop waits until the done callback clears it.
		bool downloading = false;
		foreach(string assetbundle in assetBundles)
		{
			downloading = true;

			AssetBundleDownloadManager.LoadAssetBundle(assetbundle, false, (string assetbundleDone) =>
			{
				// Each bundle is unloaded as soon as it finishes, before the caller is told its
				// name.
				AssetBundleDownloadManager.UnloadAssetBundle(assetbundleDone);
				if (callback != null)
					callback(assetbundleDone);
				downloading = false;
			},
			progressCallback);

			while (downloading)
				yield return null;
		}
	}

	/// <summary>
	/// Starts a single load without waiting. Completion is reported only through the callback.
	/// </summary>
	public void LoadAssetBundlesIfNeeded(string assetBundle, System.Action<string> callback = null, System.Action<string, float> progressCallback = null)
	{
		AssetBundleDownloadManager.LoadAssetBundle(assetBundle, false, (string assetbundleDone) =>
		{
			AssetBundleDownloadManager.UnloadAssetBundle(assetbundleDone);
			if (callback != null)
				callback(assetbundleDone);
		},
		progressCallback);
	}

	/// <summary>
	/// Advances the queued sequence. It unloads the bundle that just finished unless a level or
	/// asset load is using it, then starts the next bundle with this method as its callback. After
	/// the last one, it clears the queue, fires the completion callback once and resets
	/// downloading.
	/// </summary>
	private void OnDownloadDone(string assetBundleName)
	{
		string lastAssetBundleDone = assetBundlesToDownload[assetBundleDownloadingIndex];
		if(assetBundleToDownload != lastAssetBundleDone)
		{
			AssetBundleDownloadManager.UnloadAssetBundle(lastAssetBundleDone);
		}

		assetBundleDownloadingIndex++;
		if(assetBundleDownloadingIndex < assetBundlesToDownload.Length)
			AssetBundleDownloadManager.LoadAssetBundle(assetBundlesToDownload[assetBundleDownloadingIndex], false, OnDownloadDone, null);
		else
		{
			assetBundlesToDownload = null;
			assetBundleDownloadingIndex = -1;
			if (callbackDownloadAssetBundles != null)
			{
				callbackDownloadAssetBundles();
				callbackDownloadAssetBundles = null;
			}
			downloading = false;
		}
	}

	/// <summary>
	/// Clears the queue, index and callback, so ResumeDownloads has nothing to restart.
	/// </summary>
	public void StopDownloads()
	{
		AssetBundleDownloadManager.StopDownloads();
		assetBundlesToDownload = null;
		assetBundleDownloadingIndex = -1;
		callbackDownloadAssetBundles = null;
		downloading = false;
	}

	/// <summary>
	/// Keeps the queue and index, so ResumeDownloads can restart the bundle at the current index
	/// from its beginning.
	/// </summary>
	public void PauseDownloads()
	{
		AssetBundleDownloadManager.StopDownloads();
		downloading = false;
	}

    public void ResumeDownloads()
	{
		// Restarts only when nothing is downloading and the index points inside the queue.
		if(!downloading && assetBundlesToDownload != null && assetBundleDownloadingIndex >= 0 && assetBundleDownloadingIndex < assetBundlesToDownload.Length)
		{
			downloading = true;
            AssetBundleDownloadManager.LoadAssetBundle(assetBundlesToDownload[assetBundleDownloadingIndex], false, OnDownloadDone, null);
		}
	}

	public IEnumerator LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive, System.Action<string,float> progressCallback = null, System.Action callback = null)
	{
		// Marks the bundle as in use, so a queued sequence finishing on it will not unload it
		// mid-load.
		assetBundleToDownload = assetBundleName;
		downloading = true;

		AssetBundleLoadOperation request = AssetBundleDownloadManager.LoadLevelAsync(
			assetBundleName, 
			levelName, 
			isAdditive,
            progressCallback);
		if (request == null)
			yield break;

		
		yield return StartCoroutine(request);

		assetBundleToDownload = null;
		downloading = false;
		if(callback != null)
			callback();
	}

	// Load asset
	public T LoadAsset<T>(string assetBundleName, string assetName, System.Action<string,float> progressCallback = null) where T : UnityEngine.Object
	{
		assetBundleToDownload = assetBundleName;
		downloading = true;

		T asset = AssetBundleDownloadManager.LoadAsset(assetBundleName, assetName, typeof(T),progressCallback) as T;

		assetBundleToDownload = null;
		downloading = false;
		return asset;
	}

	public IEnumerator LoadAssetAsync<T>(string assetBundleName, string assetName, System.Action<T> onDonwloadedCallback, 
        System.Action<string,float> progressCallback = null) where T : UnityEngine.Object
	{
		assetBundleToDownload = assetBundleName;
		downloading = true;

		AssetBundleLoadAssetOperation request = AssetBundleDownloadManager.LoadAssetAsync(assetBundleName, assetName, typeof(T), progressCallback);
		if (request == null)
			yield break;

		// Waits for the operation to finish, then clears the in-use markers before passing the
		// loaded asset to the callback.
		yield return StartCoroutine(request);

		assetBundleToDownload = null;
		downloading = false;
		onDonwloadedCallback(request.GetAsset<T>());

	}


}
