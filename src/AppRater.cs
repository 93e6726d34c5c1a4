/*
 * Decides when to offer the rate-the-app popup and records what the player did with it, all in
 * PlayerPrefs. IsTimeToShowRate reads the remote rate settings, the level, a day count and a win
 * count; ShowRate stores the day and win totals as the new baseline and opens the popup;
 * OpenRateUrl marks rating done for the configured minVersion and opens the store page. Both
 * static events fire after their action so other code can react.
 */
using UnityEngine;
using ObnoNex.AppManager;
using System;
using ElmeNex.Core.Utils;
using Core.Json;

public class AppRater : MonoBehaviour
{
	private const string PP_LAST_RATE = "Rate_AppLastRate";
	private const string PP_LAST_RATE_WINS = "Rate_AppLastRate_Wins";
	private const string PP_NEVER_RATE = "Rate_AppRateNever";
	private const string PP_RATE_DONE = "Rate_AppRateDone";

	public static Action OnRateShowed;
	public static Action OnRateClicked;

	/// <summary>
	/// Shows only if a level minimum is set and reached, the player has not opted out, rating is
	/// not done for this minVersion, and either enough days or enough wins have passed since the
	/// last show.
	/// </summary>
	public static bool IsTimeToShowRate()
	{
		RateSettings rateSettings = Singleton<DordaTo>.Instance.configuration.settings.Rate;

		if (rateSettings == null)
		{
			return false;
		}

		int version = rateSettings.minVersion;

		bool NeverRate = PlayerPrefs.GetInt(PP_NEVER_RATE, 0) == 1;
		// Done is tied to the stored version, so raising minVersion in settings lets the popup
		// return.
		bool RateDone = PlayerPrefs.GetInt(PP_RATE_DONE, 0) == version;


		//Day
		int lastRate = PlayerPrefs.GetInt(PP_LAST_RATE, -1);
		int lastRateWins = PlayerPrefs.GetInt(PP_LAST_RATE_WINS, 0);

		//Level
		int minLevel = rateSettings.minLevel;
		// A minLevel of -1 turns the popup off entirely, because the final test requires this
		// flag.
		bool useLevelMinimum = (minLevel != -1);
		bool isLevelOkForRate = Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.LevelNumber >= minLevel;



		//DayMinimum
		int minDaysToShow = rateSettings.minDaysToShow;
		int currentDays = GetCurrentDays();

		int daysTransition = currentDays - lastRate;
		// Example: lastRate 4000, today 4002, minDaysToShow 3 gives 2 < 3, so only the win count
		// can trigger it.
		bool showRateByDays = daysTransition >= minDaysToShow;

		//wins
		int currentWins = Singleton<DordaTo>.Instance.memoryCard.user.GetTotalWins() - lastRateWins;
		bool showRateByWins = currentWins >= rateSettings.levelsWinThreshold;


		bool show = useLevelMinimum && isLevelOkForRate && !NeverRate && !RateDone && (showRateByDays || showRateByWins);

		return show;
	}

	public static void ShowRate()
	{
		int currentDays = GetCurrentDays();

		PlayerPrefs.SetInt(PP_LAST_RATE, currentDays);
		PlayerPrefs.SetInt(PP_LAST_RATE_WINS, Singleton<DordaTo>.Instance.memoryCard.user.GetTotalWins());

		Singleton<WindowManager>.Instance.NavigateTo(WindowId.RatePopup, null, NavigationActionPriority.ExecuteIfReady);

		if (OnRateShowed != null)
		{
			OnRateShowed();
		}
	}

	public static void OpenRateUrl()
	{
		RateSettings rateSettings = Singleton<DordaTo>.Instance.configuration.settings.Rate;

		if (rateSettings == null)
		{
			return;
		}

		int version = rateSettings.minVersion;
		string appId = string.Empty;

		{
			appId = rateSettings.androidAppId;
		}

		// Saved before the URL is built or opened, so a tap counts as done even if nothing opens.
		PlayerPrefs.SetInt(PP_RATE_DONE, version);

		string url = GetRateUrl(appId);

		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		Application.OpenURL(url);

		if (OnRateClicked != null)
		{
			OnRateClicked();
		}
	}

	/// <summary>
	/// Whole days since a fixed UTC date, floored; 36.7 days gives 36. Uses UnbiasedTime rather
	/// than the device clock.
	/// </summary>
	private static int GetCurrentDays()
	{
		DateTime epoch = new DateTime(2013, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		return Mathf.FloorToInt((float)(UnbiasedTime.Instance.Now().Subtract(epoch)).TotalDays);
	}

	private static string GetRateUrl(string appId)
	{
		string appUrl = string.Empty;

		appUrl = GetRateUrl_Android(appId);

		return appUrl;
	}

	private static string GetRateUrl_Android(string appId)
	{
		// The market scheme opens the app's page in the Android store app.
		return "market://details?id=" + appId;
	}
}
