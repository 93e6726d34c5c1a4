/*
 * Forwards game analytics calls to the Swrve SDK. Init creates a child GameObject with a
 * SwrveComponent configured from BlackBoard settings, and every later call reaches the SDK through
 * that component, so Init must run first. Most gameplay, store, mission, DLC, tutorial and ad
 * callbacks pack their arguments into a string-keyed dictionary and hand it to SendEvent.
 * SendEvent optionally logs the dictionary and sends it as a named event with each value turned
 * into text. Session start and end instead push player state as user properties through
 * UserUpdate. Payments and some currency calls go straight to SDK.Iap, SDK.Purchase and
 * SDK.CurrencyGiven.
 */
using Swrve;
using ObnoNex.blackBoard;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using ElmeNex.Core.Utils;

/// <summary>
/// Overrides the IAnalytics callbacks. Every call bound for the SDK goes through the swrve
/// component created in Init.
/// </summary>
public class AnalyticsSwrve : IAnalytics
{   

#region SWRVE

	/// <summary>
	/// Assigned only in Init and null until then, so reading SDK or Config before Init throws
	/// NullReferenceException.
	/// </summary>
	protected SwrveComponent swrve = null;
	/// <summary>
	/// Name given to the child GameObject that holds the SwrveComponent.
	/// </summary>
	protected const string goName = "Analytics_Swrve";
	
	//Sdk properties
	public SwrveSDK SDK
	{
		// Reads through swrve on each access instead of keeping its own reference.
		get{return swrve.SDK;}
	} 
	
	protected SwrveConfig Config
	{
		// Exposes the component's SwrveConfig to subclasses and follows the same null rule as SDK.
		get{return swrve.Config;}
	}

	// ------------------------ IAnalytics Interface ------------------------

	bool initialized = false;

/// <summary>
/// base.Init runs on every call, before the guard. The GameObject and SDK setup below happens at
/// most once per instance.
/// </summary>
public override void Init(AnalyticsManager _manager)
{
	base.Init(_manager);

	if(!initialized)//only 1
	{
		//GameObject
		GameObject go = new GameObject(goName);
		// The object is a child of the manager's transform, so destroying the manager in the Unity
		// hierarchy destroys it too.
		go.transform.parent = manager.transform;

		// AddComponent returns the new component at once, so swrve is non-null from here on.
		swrve = go.AddComponent<SwrveComponent>();

		// Initialization configuration    
		string apiKey = string.Empty;
		int gameId = -1;

		// Settings come from the shared BlackBoard singleton. Only its production_ fields are read
		// below, so the development gameId, apiKey and platformConfig have no effect on this path.
		AnalyticsSwrveConfig dev_analyticConfig = BlackBoard.Instance.Swrve;

		apiKey = dev_analyticConfig.production_apiKey;
		gameId = dev_analyticConfig.production_gameId;
		SwrveConfig config = dev_analyticConfig.production_platformConfig;

		// The push listener is attached only after swrve.Init has run with these values.
		swrve.Init(gameId, apiKey, config);

		// Install Push notifications
		SDK.PushNotificationListener = new CustomPushNotificationListener();

		// Set last, once the whole setup has completed.
		initialized = true;
	}
}

/// <summary>
/// Needs Init to have run, because SDK dereferences swrve.
/// </summary>
public string GetUserId()
{
	return SDK.UserId;
}

/// <summary>
/// The referrer is sent as a user property keyed swrve.referrer_id through the same UserUpdate path
/// as session data, not as a named event.
/// </summary>
public void UserAdcquisition(string referrerId)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();
	myDic["swrve.referrer_id"]= referrerId;

	UserUpdate(myDic);
}

// START / END GAME -------------------------------
public override void Session_Start(string playerId, int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, 
	                               int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName,
	                               bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
{		
	// Pushes player state as user properties, not as a named event.
	UserUpdate(hardCoins_balance, softCoins_balance, powerUps_balance, 
	              		   maxLevel, maxLevelTier, overallTierTally, consecutiveFailCount, facebookConnected, planetName,
	              		   notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);

}

public override void Session_End(int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance,
	                             int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName,
	                             bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
{      
	// Sends the same set of properties as Session_Start, built by the same UserUpdate overload.
	UserUpdate(hardCoins_balance, softCoins_balance, powerUps_balance,
	            			   maxLevel, maxLevelTier, overallTierTally, consecutiveFailCount, facebookConnected, planetName,
	            			   notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);
}



// GAMEACTIONS -------------------------------
public override void GameAction_Start(string playerId, string mapID, int level, int tier, int num_powerups_used, string missionId)
{
	// Only map, level, tier and mission go into this payload; the level events below reuse these
	// key names.
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 		= mapID;
	myDic["level_number"] 	= level;
	myDic["level_tier"] 	= tier;
	myDic["mission_ID"] 	= missionId;

	SendEvent("action.start", myDic);
}

public override void GameAction_Fail(string playerID, string mapID, int level, int moves_remaining, float percent_completed, int tier, 
                                     int num_powerups_used, string missionId)
{
	// Progress is bucketed to a multiple of 10 and sent as text, for example 0.47 becomes "50".
	string percentCompletedRounded = GetPercentCompletedFormated(percent_completed).ToString();

	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 					= mapID;
	myDic["level_number"] 				= level;
	myDic["percent_main_goal_complete"] = percentCompletedRounded;
	myDic["level_tier"] 				= tier;
	myDic["number_powerups_used"] 		= num_powerups_used;
	myDic["mission_ID"] 				= missionId;

	SendEvent("action.fail", myDic);
}

public override void GameAction_Success(string playerID, string mapID, int level, int moves_remaining, int tier,
                                        int num_powerups_used, string missionId)
{					
	
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 				= mapID;
	myDic["level_number"] 			= level;
	// Success reports moves_remaining instead of a completion percentage.
	myDic["moves_remaining"] 		= moves_remaining;
	myDic["level_tier"] 			= tier;
	myDic["number_powerups_used"] 	= num_powerups_used;
	myDic["mission_ID"] 			= missionId;

	SendEvent("action.success", myDic);
}

public override void GameAction_SoftFail(string playerID, string mapID, int level, float percent_completed, int tier, int num_powerups_used,
                                         string missionId)
{
	// Carries the same fields as action.fail except number_powerups_used.
	string percentCompletedRounded = GetPercentCompletedFormated(percent_completed).ToString();

	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 					= mapID;
	myDic["level_number"] 				= level;
	myDic["percent_main_goal_complete"] = percentCompletedRounded;
	myDic["level_tier"] 				= tier;
	myDic["mission_ID"] 				= missionId;

	SendEvent("action.soft_fail", myDic);
}

public override void GameAction_Abandon(string playerID, string mapID, int level, int moves_remaing, float percent_completed, int tier,
	                                    int num_powerups_used, string missionId)
{
	string percentCompletedRounded = GetPercentCompletedFormated(percent_completed).ToString();

	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 						= mapID;
	myDic["level_number"] 					= level;
	myDic["percent_main_goal_complete"] 	= percentCompletedRounded;
	myDic["level_tier"] 					= tier;
	// The power-up count uses the key num_powerups_used here, while fail and success use
	// number_powerups_used.
	myDic["num_powerups_used"] 				= num_powerups_used;
	myDic["mission_ID"] 					= missionId;

	SendEvent("action.abandon", myDic);
}

public override void GameAction_UsePowerUp(string playerID, string mapID, string powerup_name,
                                           int level, float percent_completed, int tier)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 							= mapID;
	myDic["level_number"] 						= level;
	myDic["percent_main_goal_complete"] 		= GetPercentCompletedFormated(percent_completed).ToString();
	myDic["level_tier"] 						= tier;
	myDic["power_up_name"] 						= powerup_name;

	SendEvent("action.use_powerup", myDic);
}

public override void GameAction_ChargePowerUp(string playerID, string mapID, string powerup_name,
	                                          int level, float percent_completed, int tier)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["level_number"] 						= level;
	myDic["percent_main_goal_complete"] 		= GetPercentCompletedFormated(percent_completed).ToString();
	myDic["tier"] 								= tier;

	// The event name embeds the lowercased map and power-up names, for example mapID "Forest" and
	// powerup_name "Bomb" give game.forest.bomb.earned. Both must be non-null or ToLower throws.
	// Tier goes under the key tier, not level_tier.
	SendEvent("game." + mapID.ToLower() + "." + powerup_name.ToLower() + ".earned", myDic);
}

public override void GameAction_AgeGate_Passed (string playerID, string age)
{
	// Null payload, so the event goes out with no parameters and age is not included.
	SendEvent("agegate.pass", null);
}

public override void GameAction_AgeGate_NoPassed(string playerID, string age)
{
	SendEvent("agegate.nopass", null);
}

public override void GameAction_Notification(string playerID, string accepted)
{
}

// FTUE [ FIRST TIME USER EXPERIENCE ] --------------------
public override void GameAction_FTUE_Start(string playerID, string version)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();
	myDic["version"]					= version;

	// Start and end of the tutorial carry only the version.
	SendEvent("funnel.ftue.start", myDic);
}

// Received when a new Ftue Step is initiated
public override void GameAction_FTUE_Step(string playerID, string version, string wich_ftue, string stepNumber)
{
	// With stepNumber "3" and wich_ftue "intro" the event name is funnel.ftue.3_intro. The same
	// two values also travel as step_number and step_name.
	Dictionary<string, object> myDic = new Dictionary<string, object>();
	myDic["version"]					= version;
	myDic["type"]						= "ftue";
	myDic["step_number"] 				= stepNumber;
	myDic["step_name"]               	 = wich_ftue;

	//REGISTER AS "funnel.ftue."(step number)_"(wich_ftue)"
	SendEvent("funnel.ftue." + stepNumber + "_" + wich_ftue, myDic);
}

public override void GameAction_FTUE_End(string playerID, string version)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();
	myDic["version"]					= version;

	SendEvent("funnel.ftue.end", myDic);
}

// STORE -------------------------------
public override void GameAction_Store_Visited(string playerID, string location_where_store_was_launched, string map_ID, int max_level)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();
	myDic["location_where_store_was_launched"] 	= location_where_store_was_launched;
	myDic["map_ID"] 							= map_ID;
	myDic["max_level"] 							= max_level;

	SendEvent("action.store_launch", myDic);
}

public override void GameAction_Purchase_Restored(string playerID, string itemID)
{
}

// GAMEMECHANIC -------------------------------
public override void GameAction_Viral_Sent(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
{
}

public override void GameAction_Viral_Received(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
{
}

public override void GameAction_Viral_Request(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
{
}

public override void GameAction_Mission_Assigned(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
{
	// Assigned, complete and reward-collect share this payload layout; only progress adds
	// percent_of_goal_completed.
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 			= mapID;
	myDic["mission_ID"] 		= missionID;
	myDic["character_name"] 	= characterName;
	myDic["type"] 				= type;
	myDic["max_level_number"] 	= maxLevel;
	myDic["level_number"] 		= levelNumber;

	SendEvent("action.mission_assigned", myDic);
}

public override void GameAction_Mission_Progress(string playerID, string mapID, int missionID, string characterName, string type,
                                                 int maxLevel, int levelNumber, float percentOfGoalCompleted)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 					= mapID;
	myDic["mission_ID"] 				= missionID;
	myDic["character_name"] 			= characterName;
	myDic["type"] 						= type;
	myDic["max_level_number"] 			= maxLevel;
	myDic["level_number"] 				= levelNumber;
	// Rounded like the level events: 0.83 × 10 = 8.3 → 8 → "80".
	myDic["percent_of_goal_completed"] 	= GetPercentCompletedFormated(percentOfGoalCompleted).ToString();

	SendEvent("action.mission_progress", myDic);
}

public override void GameAction_Mission_Complete(string playerID, string mapID, int missionID, string characterName, string type,
                                                 int maxLevel, int levelNumber)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 					= mapID;
	myDic["mission_ID"] 				= missionID;
	myDic["character_name"] 			= characterName;
	myDic["type"] 						= type;
	myDic["max_level_number"] 			= maxLevel;
	myDic["level_number"] 				= levelNumber;

	SendEvent("action.mission_complete", myDic);
}

public override void GameAction_Mission_RewardCollect(string playerID, string mapID, int missionID, string characterName, string type,
                                                      int maxLevel, int levelNumber)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 					= mapID;
	myDic["mission_ID"] 				= missionID;
	myDic["character_name"] 			= characterName;
	myDic["type"] 						= type;
	myDic["max_level_number"] 			= maxLevel;
	myDic["level_number"] 				= levelNumber;

	SendEvent("action.mission_reward_collect", myDic);
}

public override void GameAction_Character_LevelUp(string playerID, string mapID, int characterLevel, string characterName, int missionID,
                                                  int maxLevel, int levelNumber)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["map_ID"] 			= mapID;
	// level_number carries characterLevel as a string here, not levelNumber.
	myDic["level_number"] 		= characterLevel.ToString();
	myDic["character_name"] 	= characterName;
	myDic["max_level_number"] 	= maxLevel;

	SendEvent("action.character_level_up", myDic);
}

/// DLC ------------------------
public override void GameAction_View_Dlc(string playerID, string dlcID)
{
	// All five DLC callbacks send the single event action.dlc and tell the stages apart by the
	// action value: view, cancel, initiate, complete or fail. Only fail adds failure_reason.
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["action"] 	= "view";
	myDic["dlc_id"] 	= dlcID;

	SendEvent("action.dlc", myDic);
}

public override void GameAction_Cancel_Dlc(string playerID, string dlcID)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["action"] 	= "cancel";
	myDic["dlc_id"] 	= dlcID;

	SendEvent("action.dlc", myDic);
}

public override void GameAction_Initiate_Dlc(string playerID, string dlcID)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["action"] 	= "initiate";
	myDic["dlc_id"] 	= dlcID;

	SendEvent("action.dlc", myDic);
}

public override void GameAction_Complete_Dlc(string playerID, string dlcID)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["action"] 	= "complete";
	myDic["dlc_id"] 	= dlcID;

	SendEvent("action.dlc", myDic);
}

public override void GameAction_Fail_Dlc(string playerID, string dlcID, string failureReason)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

	myDic["action"] 			= "fail";
	myDic["dlc_id"] 			= dlcID;
	myDic["failure_reason"] 	= failureReason;
	
	SendEvent("action.dlc", myDic);
}


// VIRTUAL ECONOMY -------------------------------
public override void PaymentAction(string playerID, string map_ID, string location_bought, int tier, int quantity,
                                       string productId, string productName, double productPrice, string currency, 
                                       float amount_paid, bool isConsumable, int level, string locale, string base64Receipt)
{
	if(logEvents)
	{
		Debug.Log("<color=yellow>[Analytics SWRVE] SDK.Iap: playerID = "  
	                                     							+ playerID  
	                                     							+ ". map_ID = " + map_ID
						                                            + ". location_bought = " + location_bought
	                                     							+ ". tier = " + tier
	                                    							+ ". quantity = " + quantity
	                                     							+ ". productId = " + productId
	                                     							+ ". productName = " + productName
						                                            + ". productPrice = " + productPrice
	                                    							+ ". currency = " + currency
					                                                + ". amount_paid = " + amount_paid
	                                     							+ ". isConsumable = " + isConsumable
					                                                + ". level = " + level
					                                                + ". locale = " + locale
					                                                + "</color>");
	}

    // Only quantity, productId, productPrice and currency reach SDK.Iap; the remaining arguments
    // are not sent to Swrve.
    SDK.Iap(quantity, productId, productPrice, currency);
}

public override void ReceiptValidation(string playerID, string itemId, string receiptId, int errorCode)
{

}

public override void Timing_Step_Timing(string playerID, int elapsed_time, string map_ID, int player_level, int tier)
{
    Dictionary<string, object> myDic = new Dictionary<string, object>();

    // Values stay ints here; SendEvent turns them into strings.
    myDic["elapsed_time"] = elapsed_time;
    myDic["map_ID"] = map_ID;
    myDic["player_level"] = player_level;
    myDic["level_tier"] = tier;

    SendEvent("timing", myDic);
}

public override void Page_View(string screen_name, string from_location)
{
	// The screen name is both part of the event name and a parameter, with its case kept, for
	// example "Shop" gives action.page_view.Shop. A null screen_name concatenates as empty and
	// gives action.page_view.
	Dictionary<string, object> myDic = new Dictionary<string, object>();
	myDic["screen_name"] = screen_name;
	myDic["from_location"] = from_location;

	/*Metric*/
	SendEvent("action.page_view." + screen_name, myDic);
}

public override void Navigation_Action(string button_pressed, string from_location, string to_location)
{
}




// ADS -------------------------------
public override void AdAction_FreeGiftAvailable(string playerID, string placement, string action)
{
	// Placement and action are passed through unchanged as strings.
	Dictionary<string, object> myDic = new Dictionary<string, object>();

		myDic["placement"] 			= placement;
		myDic["action"] 			= action;
	
	SendEvent("ad_action.free_gift_available", myDic);
}

public override void AdAction_RateUs(string playerID, string placement, string action)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

		myDic["placement"] 			= placement;
		myDic["action"] 			= action;
		
	SendEvent("ad_action.rate_us", myDic);
}

public override void SocialFunctions_NotificationLauchApp()
{
	// No payload. With null, SendEvent skips the conversion and hands null to NamedEvent.
	SendEvent("local_notification.launch_app", null);
}

public override void SocialFunctions_SubscribeNotificationAccepted() 
{
	SendEvent("subscribe_notification.accept", null);
}

public override void SocialFunctions_SubscribeNotificationDenied() 
{
	SendEvent("subscribe_notification.deny", null);
}



public override void VirtualEconomy_UserPurchase(string item, string currency, int cost, int quantity)
{	
	if(logEvents)
	{
    	Debug.Log("<color=yellow>[Analytics SWRVE] SDK.Purchase: item = " + item + 
	                                     			". currency = " + currency + 
	                                     			". cost = " + cost + 
	                                     			". quantity = " + quantity
	                                     			+ "</color>");
	}

	// Goes to the SDK's purchase call rather than a named event.
	SDK.Purchase(item, currency, cost, quantity);
	
}

public override void VirtualEconomy_CurrencyGiven(string givenCurrency, double amount, string reason) 
{
	if(logEvents)
	{
    	Debug.Log("<color=yellow>[Analytics SWRVE] SDK.CurrencyGiven: givenCurrency = " + givenCurrency + 
	                                     			". amount = " + amount + 
	                                     			". reason = " + reason
	                                     			+ "</color>");
	}

	// reason is only logged; the SDK call takes just the currency and amount.
	SDK.CurrencyGiven(givenCurrency, amount);
}

public override void VirtualEconomy_ItemPurchase (string item_name, int level, string location)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

		myDic["level"] = level;
		myDic["location"] = location;

		// item_name is lowercased into the event name, for example "Extra_Moves" gives
		// item_purchase.extra_moves. A null item_name throws here.
		SendEvent("item_purchase." + item_name.ToLower(), myDic);
}

public override void VirtualEconomy_CurrencyPurchase(string playerID, string currencyName, int level, string location, int amount,                                                     
                                                     string appStoreProductId, float coinsBalance, string appStoreCost, string appStoreCurrency, string appStoreId, string durability,
                                                     string purchaseLocationContext, string mapId, int levelTier)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

		// These values are turned into strings before SendEvent, which would convert them anyway,
		// so the output is the same.
		myDic["product_id"] 	= appStoreProductId;
		myDic["cost"] 			= appStoreCost.ToString();
		myDic["quantity"] 		= amount.ToString();
		myDic["local_currency"] = appStoreCurrency;
		myDic["app_store"] 		= appStoreId;
		myDic["durability"] 	= durability;
		myDic["level"] 			= level.ToString();
		myDic["context"] 		= purchaseLocationContext;
		
		// mapId and levelTier go under the generic keys type and subtype, a pair shared by the
		// custom purchase, spend and earn events.
		myDic["type"]			= mapId;
		myDic["subtype"]			= levelTier.ToString();

		SendEvent("iap_custom", myDic);
}

public override void VirtualEconomy_CurrencyUsed(string playerID, string currencyName, int level, string location,
                                                 int cost, string item_coin_used_for, string itemCategory, float coinsBalance, string durability,
                                                 string purchaseLocationContext, string mapId, int levelTier)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();

		// level stays an int while cost is converted here; both end up as text in SendEvent.
		myDic["item"]				= item_coin_used_for;
		myDic["cost"]				= cost.ToString();             
		myDic["quantity"]			= "1";							//Para currency es 1, la cantidad necesaria para comprar la siguiente vida
		myDic["currency"]			= currencyName;                
		myDic["durability"]       	= durability;
		myDic["level"]          	= level;
		myDic["context"] 			= purchaseLocationContext;
		
		myDic["type"]				= mapId;
		myDic["subtype"]			= levelTier.ToString();

		SendEvent ("purchase_custom", myDic);
}


public override void VirtualEconomy_CurrencyEarned(string playerID, string currencyName, int level, string location,
                                                   int amount, float coinsBalance, string purchaseLocationContext, string mapId, int levelTier)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();
		// Earned currency is reported as the named event currency_given_custom, not through
		// SDK.CurrencyGiven as in VirtualEconomy_CurrencyGiven.
		myDic["givenCurrency"]	    = currencyName;
		myDic["givenAmount"]		    = amount.ToString();
		myDic["level"] 			        = level;
		myDic["context"] 			      = purchaseLocationContext;
		
		myDic["type"]			          = mapId;
		myDic["subtype"]			      = levelTier.ToString();

		SendEvent("currency_given_custom", myDic);
}

// PLAYER -------
public override void PlayerInfo_SendPlayerInfo(string playerID, int powerUpBalance, int hardCurrencyBalance, int softCurrencyBalance, int level, string mapId)
{
}

// A/B TEST -------
public override void TestImpression(string playerID, int control, string test, int variant, string description)
{
}

void ConfigurePushNotifications()
{
	
}

/// <summary>
/// Central path for named events. When logEvents is set it logs the payload as key=value pairs
/// joined by semicolons, then converts the object dictionary to a string dictionary for
/// SDK.NamedEvent. A null dict is accepted.
/// </summary>
void SendEvent(string eventName, Dictionary<string, object> dict)
{
    if(logEvents)
    {
	    string eventValues = string.Empty;
	    
	    if(dict != null)
	    {
		    // Produces text such as map_ID=m1;level_number=3.
		    eventValues = string.Join(";", dict.Select(x => x.Key + "=" + x.Value).ToArray());
	    }

	    Debug.Log("<color=yellow>[Analytics SWRVE] Event: " + eventName + " - " + eventValues + "</color>");
    }

	// Stays null when there is no payload, so NamedEvent receives null rather than an empty
	// dictionary.
	Dictionary<string, string> myDic = null;
	                                
	if(dict != null)
	{
		// A null value, such as a null missionId or mapID, is sent as an empty string. Ints become
		// e.g. "5" and bools "True"/"False".
		myDic = dict.ToDictionary(k => k.Key, k => k.Value == null ? string.Empty : k.Value.ToString());
	}              
	
	// Sent whether or not logging is on.
	SDK.NamedEvent(eventName, myDic);	
}

/// <summary>
/// Builds the session user-property set. powerUps_balance must be non-null, because foreach over
/// null throws.
/// </summary>
void UserUpdate (int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, 
	              		   int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected,
	              		   string planetName,
	              		   bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
{
	Dictionary<string, object> myDic = new Dictionary<string, object>();
	
	// gems_balance and disc_balance are written before the power-ups, so a power-up keyed gems or
	// disc overwrites them through the indexer.
	myDic["gems_balance"] = hardCoins_balance;
	myDic["disc_balance"] = softCoins_balance;

	string dicKey;
	foreach(KeyValuePair<string, int> pair in powerUps_balance)
	{
		// A key "bomb" with value 4 becomes bomb_balance=4.
		dicKey = pair.Key + "_balance";
		myDic[dicKey] = pair.Value;
	}
	
	myDic["max_level"] = maxLevel;
	myDic["max_level_tier"] = maxLevelTier; 	
	myDic["overall_tier_tally"] = overallTierTally;	
	myDic["consecutive_fail_count"] = consecutiveFailCount;
	myDic["facebook_connected"] = facebookConnected;
	myDic["planet_name"] = planetName;
	myDic["notifications_not_prompted"] = notificationsNotPrompted;
	myDic["notifications_rejected"] = notificationsRejected;
	myDic["notifications_accepted"] = notificationsAccepted;
	myDic["last_level"] = lastLevel;

	UserUpdate(myDic);
}   

/// <summary>
/// Requires a non-null dict, because Select on null throws ArgumentNullException. The log string is
/// built even when logging is off.
/// </summary>
void UserUpdate(Dictionary<string, object> dict)
{
	string eventValues = string.Join(";", dict.Select(x => x.Key + "=" + x.Value).ToArray());
	
	if(logEvents)
		Debug.Log("<color=yellow>[Analytics SWRVE] UserUpdate: " + eventValues + "</color>");

	// Every value is converted with ToString; a null value (e.g. a null planetName) is sent as an
	// empty string.
	SDK.UserUpdate(dict.ToDictionary(k => k.Key, k => k.Value == null ? string.Empty : k.Value.ToString()));
}

/// <summary>
/// Rounds a completion fraction to the nearest tenth and scales it to a percent: 0.47 × 10 = 4.7 →
/// 5 → 50, and 1.0 gives 100. Mathf.RoundToInt sends exact halves to the even integer, so 0.25 →
/// 2.5 → 2 → 20.
/// </summary>
int GetPercentCompletedFormated(float objectiveCompleted)
{
    return Mathf.RoundToInt(objectiveCompleted * 10f) * 10;
}

#endregion
	
}
