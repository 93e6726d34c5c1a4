/*
 * Serializable DMO settings holding a key, secret, bundle id and app version per store;
 * GetCurrentPlatformConfig returns the Google Play entry on every platform.
 */
using UnityEngine;

[System.Serializable]
public class AnalyticsDMOConfig
{
	[System.Serializable]
	public class DMOPlatformConfig
	{
		public string key;
		public string secret;
		public string bundleId = string.Empty;
		public string appVersion = string.Empty;
	}

    public DMOPlatformConfig iosConfig;
	public DMOPlatformConfig googlePlayConfig;
	public DMOPlatformConfig amazonConfig;
	public bool enabled = true;

	public DMOPlatformConfig GetCurrentPlatformConfig ()
	{
		DMOPlatformConfig config = null;
		config = googlePlayConfig;
		
		return config;
	}
}
