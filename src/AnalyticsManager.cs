/*
 * Sends game analytics events to whichever tracking backends are switched on in the shared
 * BlackBoard settings. Init must run before events are recorded: it builds the backend list, gives
 * each backend this manager and the log flag, and then latches so that later calls change nothing.
 * Each event method then passes its arguments to every backend in list order, and before Init, or
 * with no backends, it does nothing. The AnalyticsSwrve backend is also kept in its own field, so
 * the user id and acquisition calls reach only it. Destroying the component raises a static event
 * for listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;

public class AnalyticsManager : MonoBehaviour
{
	/// <summary>
	/// Key given to DebugController.ShowLogs to decide whether backends log the events they send.
	/// </summary>
	public const string LOG_PARAM_ANALYTICS = "Analytics";	
	
	/// <summary>
	/// Set only at the end of Init's first complete run, and it stops the backends from being added
	/// a second time.
	/// </summary>
	protected bool initialized = false;
	/// <summary>
	/// Backends in the order Init adds them: AnalyticsSwrve first, then AnalyticsDMO, each only
	/// when enabled. Every event method walks this list.
	/// </summary>
	private List<IAnalytics> analytics = new List<IAnalytics>();
	
	/// <summary>
	/// Init fills this only when its BlackBoard flag is enabled. GetUserId and
	/// UpdateUserAdcquisition treat null as having no such backend and return early.
	/// </summary>
	public AnalyticsSwrve analyticsSwerve;

	#region Events
	/// <summary>
	/// Static, so subscribers stay attached across instances and must remove themselves. It is
	/// raised from OnDestroy.
	/// </summary>
	public static event Action OnAnalyticsManagerDestroyed;
	/// <summary>
	/// Unity calls this when the component is destroyed. It only notifies listeners and does not
	/// shut the backends down.
	/// </summary>
	protected void OnDestroy()
	{
		if (OnAnalyticsManagerDestroyed != null)
		{
			OnAnalyticsManagerDestroyed();
		}
	}
	#endregion
	
	/// <summary>
	/// Only the first call builds the backends. Later calls still work out the log flag but then
	/// skip everything, so a debug setting changed after the first run never reaches the backends.
	/// </summary>
	public void Init()
	{
		bool showLog = false;
		
		// Logging stays off when there is no valid DebugController, so a missing instance is never
		// asked.
		if (Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs(LOG_PARAM_ANALYTICS))
		{
			showLog = true;
		}
		
		if (!initialized)
		{		
			 // Each backend is added only when its BlackBoard flag is enabled. With both flags off
			 // the list stays empty and every event method does nothing.
			 if (Singleton<BlackBoard>.Instance.Swrve.enabled)
			{
				analyticsSwerve = new AnalyticsSwrve();
				analytics.Add(analyticsSwerve);
			}		

			if (Singleton<BlackBoard>.Instance.DMO.enabled)
			{
				analytics.Add(new AnalyticsDMO());
			}
			
			// Backends are initialized only after the list is complete, in the order they were
			// added, and each gets the same log flag.
			foreach (var item in analytics)
			{
				item.Init(this);
				item.SetLogEvents(showLog);			
			}
			
			// Set only after every backend's Init has returned, so an exception from a backend
			// leaves it false and leaves the list as far as it was built.
			initialized = true;
		}
	}
	
	/// <summary>
	/// Returns an empty string, not null, when there is no AnalyticsSwrve backend, and otherwise
	/// whatever that backend reports.
	/// </summary>
	public string GetUserId()
	{		
		if(analyticsSwerve == null)
		{
			return string.Empty;
		}
		
		return analyticsSwerve.GetUserId();
	}
	
	/// <summary>
	/// Goes only to AnalyticsSwrve, and is dropped without notice when that backend is absent.
	/// </summary>
	public void UpdateUserAdcquisition(string referrerId)
	{
		if (analyticsSwerve == null)
		{
			return;
		}
		analyticsSwerve.UserAdcquisition(referrerId);				
	}

	#region Game Action Events
	/// <summary>
	/// Session events take separate values that mirror AnalyticsUserData's fields rather than the
	/// object itself. Session_End has the same list without playerId.
	/// </summary>
	public void Session_Start(string playerId, int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
	{		
		// Every backend gets the same values, including the same powerUps_balance dictionary
		// instance.
		foreach (var item in analytics)
		{
			item.Session_Start(playerId, hardCoins_balance, softCoins_balance, powerUps_balance, maxLevel, maxLevelTier, overallTierTally, consecutiveFailCount, facebookConnected, planetName, notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);
		}		
	}
	
	public void Session_End(int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
	{
		foreach (var item in analytics)
		{
			item.Session_End(hardCoins_balance, softCoins_balance, powerUps_balance, maxLevel, maxLevelTier, overallTierTally, consecutiveFailCount, facebookConnected, planetName, notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);				
		}	
	}
	
	/// <summary>
	/// Like the other forwarding methods, this does no checking or defaulting, so backends receive
	/// values such as level and tier exactly as the caller sent them.
	/// </summary>
	public void GameAction_Start(string playerId, string mapID, int level, int tier, int num_powerups_used, string missionId)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Start(playerId, mapID, level, tier, num_powerups_used, missionId);	
		}	
	}

	public void GameAction_Fail(string playerId, string mapID, int level, int moves_remaining, float percent_completed, int tier, int num_powerups_used, string missionId)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Fail(playerId, mapID, level, moves_remaining, percent_completed, tier, num_powerups_used, missionId);				
		}
	}
	
	public void GameAction_Success(string playerId, string mapID, int level, int moves_remaining, int tier, int num_powerups_used, string missionId)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Success(playerId, mapID, level, moves_remaining, tier, num_powerups_used, missionId);
		}
	}

	/// <summary>
	/// Unlike GameAction_Fail and GameAction_Abandon, a soft fail sends no moves remaining value.
	/// </summary>
	public void GameAction_SoftFail(string playerID, string mapID, int level, float percent_completed, int tier, int num_powerups_used, string missionId)
	{
		foreach (var item in analytics)
		{
			item.GameAction_SoftFail(playerID, mapID, level, percent_completed, tier, num_powerups_used, missionId);
		}		
	}
	
	public void GameAction_Abandon(string playerID, string mapID, int level, int moves_remaing, float percent_completed, int tier, int num_powerups_used, string missionId)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Abandon(playerID, mapID, level, moves_remaing, percent_completed, tier, num_powerups_used, missionId);		
		}	
	}
	

	public void GameAction_UsePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier)
	{
		foreach (var item in analytics)
		{
			item.GameAction_UsePowerUp(playerID, mapID, powerup_name, level, percent_completed, tier);
		}
	}

	public void GameAction_ChargePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier)
	{
		foreach (var item in analytics)
		{
			item.GameAction_ChargePowerUp(playerID, mapID, powerup_name, level, percent_completed, tier);
		}		
	}

	/// <summary>
	/// Pass or fail is decided here by IsAdultByAge, and the age is sent as text. For example, age
	/// 13 calls GameAction_AgeGate_Passed with "13", while age 12 calls GameAction_AgeGate_NoPassed
	/// with "12".
	/// </summary>
	public void GameAction_AgeGate(string playerID, int age)
	{
		bool success = IsAdultByAge(age);
		if (success)
		{
			foreach (var item in analytics)
			{
				item.GameAction_AgeGate_Passed(playerID, age.ToString());
			}	
		}
		else
		{
			foreach (var item in analytics)
			{
				item.GameAction_AgeGate_NoPassed(playerID, age.ToString());
			}	
		}
	}

	public void GameAction_Notification(string playerID, bool accepted)
	{
		foreach (var item in analytics)
		{
			// Backends receive the text "Accept" for true and "Deny" for false, not the bool.
			item.GameAction_Notification(playerID, accepted ? "Accept" : "Deny");
		}		
	}

	public void GameAction_FTUE_Start(string playerID, string version)
	{
		foreach (var item in analytics)
		{
			item.GameAction_FTUE_Start(playerID, version);
		}
	}

	public void GameAction_FTUE_Step(string playerID, string version, string wich_ftue, string stepNumber)
	{
		foreach (var item in analytics)
		{
			item.GameAction_FTUE_Step(playerID, version, wich_ftue, stepNumber);
		}		
	}

	public void GameAction_FTUE_End(string playerID, string version)
	{
		foreach (var item in analytics)
		{
			item.GameAction_FTUE_End(playerID, version);
		}
	}

	public void GameAction_Store_Visited(string playerID, string location_where_store_was_launched, string map_ID, int max_level)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Store_Visited(playerID, location_where_store_was_launched, map_ID, max_level);
		}
	}

	public void GameAction_Purchase_Restored(string playerID, string itemID)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Purchase_Restored(playerID, itemID);
		}		
	}

	/// <summary>
	/// The three viral methods share one signature and differ only in which backend method receives
	/// the call.
	/// </summary>
	public void GameAction_Viral_Sent(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Viral_Sent(playerID, sent_location, sent_item, otherSocialID, level);
		}
	} 
	
	public void GameAction_Viral_Received(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Viral_Received(playerID, sent_location, sent_item, otherSocialID, level);
		}		
	}
	
	public void GameAction_Viral_Request(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Viral_Request(playerID, sent_location, sent_item, otherSocialID, level);
		}
	}

	/// <summary>
	/// Mission and character events carry missionID as an int, while the level game actions carry
	/// missionId as a string.
	/// </summary>
	public void GameAction_Mission_Assigned(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Mission_Assigned(playerID, mapID, missionID, characterName, type, maxLevel, levelNumber);
		}
	}
	
	public void GameAction_Mission_Progress(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber, float percentOfGoalCompleted)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Mission_Progress(playerID, mapID, missionID, characterName, type, maxLevel, levelNumber, percentOfGoalCompleted);
		}
	}
	
	public void GameAction_Mission_Complete(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Mission_Complete(playerID, mapID, missionID, characterName, type, maxLevel, levelNumber);
		}
	}
	
	public void GameAction_Mission_RewardCollect(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Mission_RewardCollect(playerID, mapID, missionID, characterName, type, maxLevel, levelNumber);
		}
	}
	
	public void GameAction_Character_LevelUp(string playerID, string mapID, int characterLevel, string characterName, int missionID, int maxLevel, int levelNumber)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Character_LevelUp(playerID, mapID, characterLevel, characterName, missionID, maxLevel, levelNumber);
		}
	}
	
	/// <summary>
	/// The DLC calls each pass along only the player and DLC ids, and GameAction_Fail_Dlc adds a
	/// failure reason.
	/// </summary>
	public void GameAction_View_Dlc(string playerID, string dlcID)
	{
		foreach (var item in analytics)
		{
			item.GameAction_View_Dlc(playerID, dlcID);
		}
	}
	
	public void GameAction_Cancel_Dlc(string playerID, string dlcID)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Cancel_Dlc(playerID, dlcID);
		}
	}
	
	public void GameAction_Initiate_Dlc(string playerID, string dlcID)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Initiate_Dlc(playerID, dlcID);
		}
	}
	
	public void GameAction_Complete_Dlc(string playerID, string dlcID)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Complete_Dlc(playerID, dlcID);
		}
	}
	
	public void GameAction_Fail_Dlc(string playerID, string dlcID, string failureReason)
	{
		foreach (var item in analytics)
		{
			item.GameAction_Fail_Dlc(playerID, dlcID, failureReason);
		}
	}
	#endregion
	
	#region Timing Events
	/// <summary>
	/// elapsed_time is passed through as an int, and the caller sets its unit.
	/// </summary>
	public void Timing_Step_Timing(string playerID, int elapsed_time, string map_ID, int player_level, int tier)
	{
		foreach (var item in analytics)
		{
			item.Timing_Step_Timing(playerID, elapsed_time, map_ID, player_level, tier);
		}	
	}
	#endregion

	#region Navigation Events
	/// <summary>
	/// Navigation events carry no player id, unlike most of the game actions.
	/// </summary>
	public void Page_View(string screen_name, string from_location)
	{
		foreach (var item in analytics)
		{
			item.Page_View(screen_name, from_location);
		}
	}

	public void Navigation_Action(string button_pressed, string from_location, string to_location)
	{
		foreach (var item in analytics)
		{
			item.Navigation_Action(button_pressed, from_location, to_location);	
		}
	}
	#endregion

	#region AdAction
	public void AdAction_FreeGiftAvailable(string playerID, string placement, string action)
	{
		foreach (var item in analytics)
		{
			item.AdAction_FreeGiftAvailable(playerID, placement, action);
		}	
	}

	public void AdAction_RateUs(string playerID, string placement, string action)
	{
		foreach (var item in analytics)
		{
			item.AdAction_RateUs(playerID, placement, action);
		}	
	}
	#endregion

	#region SocialFunctions
	/// <summary>
	/// The social notification calls take no arguments, so backends learn only that the event
	/// happened.
	/// </summary>
	public void SocialFunctions_NotificationLauchApp()
	{		
		foreach (var item in analytics)
		{
			item.SocialFunctions_NotificationLauchApp();
		}
	}

	public void SocialFunctions_SubscribeNotificationAccepted()
	{
		foreach (var item in analytics)
		{
			item.SocialFunctions_SubscribeNotificationAccepted();
		}	
	}

	public void SocialFunctions_SubscribeNotificationDenied()
	{
		foreach (var item in analytics)
		{
			item.SocialFunctions_SubscribeNotificationDenied();
		}
	}
	#endregion

	#region VirtualEconomy
	public void VirtualEconomy_UserPurchase(string itemName, string currency, int cost, int quantity)
	{
		foreach (var item in analytics)
		{
			item.VirtualEconomy_UserPurchase(itemName, currency, cost, quantity);
		}
	}

	/// <summary>
	/// The amount here is a double, unlike the int amounts of CurrencyPurchase and CurrencyEarned,
	/// and it is passed on without conversion.
	/// </summary>
	public void VirtualEconomy_CurrencyGiven(string givenCurrency, double amount, string reason)
	{
		foreach (var item in analytics)
		{
			item.VirtualEconomy_CurrencyGiven(givenCurrency, amount, reason);
		}
	}

	public void VirtualEconomy_ItemPurchase(string item_name, int level, string location)
	{
		foreach (var item in analytics)
		{
			item.VirtualEconomy_ItemPurchase(item_name, level, location);
		}
	}
	
	public void VirtualEconomy_CurrencyPurchase(string playerID, string currencyName, int level, string location, int amount, string appStoreProductId, float coinsBalance, string appStoreCost, string appStoreCurrency, string appStoreId, string durability, string purchaseLocationContext, string mapId, int levelTier)
	{
		foreach (var item in analytics)
		{
			item.VirtualEconomy_CurrencyPurchase(playerID, currencyName, level, location, amount, appStoreProductId, coinsBalance, appStoreCost, appStoreCurrency, appStoreId, durability, purchaseLocationContext, mapId, levelTier);
		}
	}

	public void VirtualEconomy_CurrencyUsed(string playerID, string currencyName, int level, string location, int cost, string item_coin_used_for, string itemCategory, float coinsBalance, string durability, string purchaseLocationContext, string mapId, int levelTier)
	{
		foreach (var item in analytics)
		{
			item.VirtualEconomy_CurrencyUsed(playerID, currencyName, level, location, cost, item_coin_used_for, itemCategory, coinsBalance, durability, purchaseLocationContext, mapId, levelTier);
		}
	}
	
	public void VirtualEconomy_CurrencyEarned(string playerID, string currencyName, int level, string location, int amount, float coinsBalance, string purchaseLocationContext, string mapId, int levelTier)
	{
		foreach (var item in analytics)
		{
			item.VirtualEconomy_CurrencyEarned(playerID, currencyName, level, location, amount, coinsBalance, purchaseLocationContext, mapId, levelTier);
		}
	}
	#endregion

	#region PlayerInfo
	/// <summary>
	/// Sends one power-up total, unlike Session_Start, which sends a dictionary keyed by name.
	/// </summary>
	public void PlayerInfo_SendPlayerInfo(string playerID, int powerUpBalance, int hardCurrencyBalance, int softCurrencyBalance, int level, string mapId)
	{
		foreach (var item in analytics)
		{
			item.PlayerInfo_SendPlayerInfo(playerID, powerUpBalance, hardCurrencyBalance, softCurrencyBalance, level, mapId);
		}
	}
	#endregion

	#region ABTest
	public void TestImpression(string playerID, int control, string test, int variant, string description)
	{
		foreach (var item in analytics)
		{
			item.TestImpression(playerID, control, test, variant, description);
		}
	}
	#endregion

	#region Payment
	/// <summary>
	/// The receipt string and price values go to every enabled backend as given, and nothing here
	/// decodes or checks them.
	/// </summary>
	public void PaymentAction(string playerID, string map_ID, string location_bought, int tier, int quantity, string productId, string productName, double productPrice, string currency, float amount_paid, bool isConsumable, int level, string locale, string base64Receipt)
	{ 
		foreach (var item in analytics)
		{			
			item.PaymentAction(playerID, map_ID, location_bought, tier, quantity, productId, productName, productPrice, currency, amount_paid, isConsumable, level, locale, base64Receipt);	
		}
	}
	#endregion

	/// <summary>
	/// The error code is passed on as an int, and each backend decides what it means.
	/// </summary>
	public void ReceiptValidation(string playerID, string itemId, string receiptId, int errorCode)
	{
		foreach (var item in analytics)
		{
			item.ReceiptValidation(playerID, itemId, receiptId, errorCode);
		}
	}

	#region Auxiliary Methods
	/// <summary>
	/// Maps 0 to "easy", 1 to "medium" and 2 to "hard". Any other value, for example 3 or -1, gives
	/// an empty string.
	/// </summary>
	private string GetDifficultyString(int diff)
	{
		string result = string.Empty;
		switch (diff)
		{
		case 0:
			result = "easy";
			break;
		case 1:
			result = "medium";
			break;
		case 2:
			result = "hard";
			break;
		}
		return result;
	}

	/// <summary>
	/// The threshold includes 13: ages 13 and up pass, and 12 and below, negatives included, fail.
	/// </summary>
	private bool IsAdultByAge(int age)
	{
		bool success = false;
		if (age >= 13)
		{
			success = true;
		}
		return success;
	}
	#endregion
}
