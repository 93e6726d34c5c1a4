using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;
using JsonFx.Json;
using Core.Json;
using Core.Json.Levels;
using ElmeNex;
using ObnoNex.AppManager;

namespace ObnoNex.RewardsSystem
{
    [RequireComponent(typeof(BundlesController))]
    [RequireComponent(typeof(SwrveResourcesController))]
	public class ExternalDataController : MonoBehaviour
	{
		[Header("References")]
		public BundlesController bundlesController;
		public SwrveResourcesController swrveResourcesController;

		public string url
		{
			get;
			private set;
		}

		public bool externalDataReady
		{
			get;
			private set;
		}

		void Reset()
		{
			if(bundlesController == null)
				bundlesController = GetComponent<BundlesController>();

			if(swrveResourcesController == null)
				swrveResourcesController = GetComponent<SwrveResourcesController>();
		}

		public IEnumerator InitComponent()
		{
			CompleteURL();

			// Configuration and levels must be loaded before LoadOnlineData, which reads the
			// chapter list from configuration.
			yield return StartCoroutine(bundlesController.InitComponent(url));
            StartCoroutine(bundlesController.LoadOnlineData());

			swrveResourcesController.InitComponent(url);

			// Set before the online data and Swrve resources finish; it only means local data is
			// in place.
			externalDataReady = true;
		}


		public IEnumerator WaitForData()
		{
			float timer = 0;

			// This means we didn't get it online, so we wait it for 2.5 seconds
			while((swrveResourcesController.isDownloading || timer < 2.5f && !AreControllersUpdated()) && (Application.internetReachability != NetworkReachability.NotReachable))
			{
				timer += Time.deltaTime;
				yield return null;
			}
		}

		bool AreControllersUpdated()
		{
			return swrveResourcesController.wasSwrveUpdated;
		}

		private void CompleteURL()
		{
			// The final URL has the form base/appVersion/platform/Production/, so each build reads
			// content under its own version folder. The base is a setting of the machine
			// (GAME_CONTENT_URL), e.g. file:///folder/ or a local HTTP listener.
			url = Environment.GetEnvironmentVariable("GAME_CONTENT_URL");
			url += string.Format("{0}/{1}/", Application.version, AssetBundles.Utility.GetPlatformName());
            url += "Production/";
		}
		public void ResourcesLoaded()
		{
			StartCoroutine(swrveResourcesController.UpdateSwrveData());
		}






		public IEnumerator DownloadFile(string url, bool isLocal, Action<byte[], bool> onDonwloadedCallback)
		{
			// Offline requests fail straight away unless isLocal is set, as for files read from
			// StreamingAssets.
			if (Application.internetReachability == NetworkReachability.NotReachable && !isLocal)
			{
				Debug.Log("No Internet to download file: " + url, Color.yellow, Debug.Priority.Low);
				// The callback is always invoked exactly once, with null bytes and true on any
				// failure.
				onDonwloadedCallback(null, true);
			}
			else
			{
				Debug.Log("Downloading file: " + url, Color.yellow, Debug.Priority.Low);

				WWW www = new WWW(url);
				yield return www;

				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.Log(www.error, Color.red, Debug.Priority.High);
					onDonwloadedCallback(null, true);
				}
				else
					onDonwloadedCallback(www.bytes, false);
			}
		}


		public static string LoadDataInPath(string directoryPath, string fileName)
		{
			if (File.Exists(directoryPath + fileName))
			{
				StreamReader streamReader = new StreamReader(directoryPath + fileName);
				string result = streamReader.ReadToEnd();
				streamReader.Close();

				return result;
			}
			else
				Debug.Log("No existe el fichero: " + directoryPath + fileName, Color.red, Debug.Priority.High);

			// Returns an empty string rather than null when the file is missing.
			return string.Empty;
		}

		public static void SaveDataInPath(string directoryPath, string fileName, string data)
		{
			if (!Directory.Exists(directoryPath))
				Directory.CreateDirectory(directoryPath);

			// Overwrites any existing file and creates the folder first if needed.
			StreamWriter sw = new StreamWriter(directoryPath + fileName);
			sw.Write(data);
			sw.Close();
		}




    }
}
