using UnityEngine;

public class TestCloudManager : MonoBehaviour {

	IFileDownloader cloudDownloader;

	void Awake()
	{
#if UNITY_ANDROID && !UNITY_EDITOR
		cloudDownloader = new CloudAndroidFileDownloader();
#else
		cloudDownloader = new CloudSimulatedFileDownloader();
#endif
		Debug.LogError("------DEVTEST. Create cloudDownloader: "+cloudDownloader);
	}

	public void LoadFromCloud()
	{
		Debug.LogError("------DEVTEST. LoadFile");
		// Awake picks the downloader the way CloudManager does: Play Games on a device, the
		// simulated one elsewhere.
		StartCoroutine(cloudDownloader.LoadFile("fileTest", HandleLoadFile));
	}

	public void SaveInCloud()
	{
		// The saved text includes the current time, so each save writes different content.
		StartCoroutine(cloudDownloader.SaveFile("fileTest", "test "+System.DateTime.Now.ToString(), HandleSaveFile));
	}

	private void HandleLoadFile(bool success, string fileConent, LoadErrorType errorType)
	{
		Debug.LogError("------DEVTEST. HandleLoadFile: success = "+success + ". fileContent = "+fileConent);
	}

	private void HandleSaveFile(bool success)
	{
		Debug.LogError("------DEVTEST. HandleSaveFile: success = "+success);
	}
}
