/*
 * Wraps the shared DMO SDK instance in a MonoBehaviour. Init stores the config and starts the SDK
 * only when key, secret and bundle id are all non-empty; Unity lifecycle callbacks then log app
 * start, background, foreground and end.
 */
using UnityEngine;

public class DMOComponent : MonoBehaviour
{
	public AnalyticsDMOConfig.DMOPlatformConfig Config;

	public Cytera.DMOAnalytics.DMOAnalytics SDK => Cytera.DMOAnalytics.DMOAnalytics.SharedAnalytics;

	public void Init (AnalyticsDMOConfig.DMOPlatformConfig config)
	{
		Config = config;

		if (Config != null && 
			!string.IsNullOrEmpty (Config.key) && 
			!string.IsNullOrEmpty (Config.secret) && 
			!string.IsNullOrEmpty (Config.bundleId)) {
				SDK.initWithAnalyticsKeySecretAppInfo (this, Config.key, Config.secret, Config.bundleId, Config.appVersion);
		}
	}

	/// <summary>
	/// Unity calls Start after AddComponent returns, not during it, so the Init call that follows
	/// AddComponent has already run by then.
	/// </summary>
	void Start ()
	{
		SDK.LogAppStart ();
	}

	void OnApplicationPause (bool paused)
	{
		if (paused) {
			SDK.LogAppBackground ();
		} else {
			SDK.LogAppForeground ();
		}
	}

	void OnApplicationQuit ()
	{
		SDK.LogAppEnd ();
	}
}
