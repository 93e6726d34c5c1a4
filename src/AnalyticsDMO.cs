/*
 * Translates the game's analytics calls into events for the DMO SDK. Init creates one child
 * GameObject carrying a DMOComponent, hands it the platform config from the blackboard, and keeps
 * it in dmo; every SDK access goes through that component, so nothing can be sent before Init.
 * Each event method builds a fresh string-keyed dictionary, mostly reusing the keys context,
 * action, type, message, level and player_id, with numbers shaped by the two formatting helpers.
 * It then passes the dictionary and an event name to SendEvent, which adds a method entry,
 * optionally logs, and forwards both to the SDK.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using ObnoNex.blackBoard;
using ElmeNex.Core.Utils;

public class AnalyticsDMO : IAnalytics
{
    private const char LEVEL_PADDING_CHARACTER = '0';

    public AnalyticsDMO ()
    {
    }

    /// <summary>
    /// Assigned by Init and null until then, so the SDK property and every send method throw
    /// NullReferenceException if used before Init.
    /// </summary>
    protected DMOComponent dmo;
    /// <summary>
    /// Read through dmo on each access, which returns the shared SDK instance that DMOComponent
    /// exposes.
    /// </summary>
    protected Cytera.DMOAnalytics.DMOAnalytics SDK { get{ return dmo.SDK; }}

    /// <summary>
    /// Name of the child object; each AnalyticsDMO creates its own, so two instances give two
    /// objects with this name.
    /// </summary>
    protected const string goName = "Analytics_DMO"; 
    /// <summary>
    /// Guards Init so repeated calls reuse the first child object instead of adding another
    /// GameObject and component; base.Init still runs on every call.
    /// </summary>
    private bool initialized = false;

    public override void Init (AnalyticsManager _manager)
    {
        base.Init (_manager);

        if (!initialized)
        {
            // Parented under the manager's transform so the component and its Unity callbacks
            // share the manager's lifetime; destroying the manager destroys this child too.
            GameObject go = new GameObject (goName);
            go.transform.parent = manager.transform;
            dmo = go.AddComponent<DMOComponent> ();

            // The blackboard's DMO entry holds per-store settings; the store used is whatever
            // GetCurrentPlatformConfig returns.
            AnalyticsDMOConfig config = ObnoNex.blackBoard.BlackBoard.Instance.DMO;
            dmo.Init (config.GetCurrentPlatformConfig ());

            // The instance check comes first so ShowLogs is reached only when a DebugController
            // exists; if it reports Analytics logs enabled, the SDK's own debug output is switched
            // on.
            if(DebugController.IsInstanceValid && ElmeNex.Core.Utils.Singleton<DebugController>.Instance.ShowLogs("Analytics")){
                SDK.DebugLogging = true;
            }

            initialized = true;
        }
    }

    /// <summary>
    /// Every public event method funnels here. The dictionary is changed in place by adding a
    /// method entry that repeats the event name; Dictionary.Add throws ArgumentException on a
    /// duplicate key, so no payload may already contain method.
    /// </summary>
    private void SendEvent (string eventName, Dictionary<string, object> dict)
    {
        dict.Add("method", eventName);

        // When the inherited logEvents flag is set, each entry is rendered as key=JSON value and
        // the pairs are joined with semicolons, so a level of "70" and a message of 2 appear as
        // level="70" and message=2, printed in cyan in the Unity console.
        if(logEvents){
            var concatenated = string.Join (";", 
                                            dict.Select (x => x.Key + "=" + JsonWriter.Serialize(x.Value))
                                                .ToArray ());
            Debug.Log("<color=cyan>[Analytics DMO] Event: " + eventName + " - " + concatenated + "</color>");
        }

        // The dictionary, now including method, goes to the SDK as the event's context next to the
        // event name.
        SDK.LogAnalyticsEventWithContext (eventName, dict);
    }

    /// <summary>
    /// Appends the character '0' after the number rather than padding in front: level 7 gives "70"
    /// and level 12 gives "120". The result is a string, so level fields built here are strings,
    /// while some other methods put raw ints under the same key.
    /// </summary>
    private string GetFormatedLevel(int level)
    {
        return level.ToString () + LEVEL_PADDING_CHARACTER;
    }

    /// <summary>
    /// Expects a fraction, not a percentage: 0.456 gives RoundToInt(45.6) = 46. Mathf.RoundToInt
    /// sends exact halves to the even neighbour, so 0.125 gives 12, and a value already in 0..100
    /// such as 45 would come out as 4500.
    /// </summary>
    private int GetPercentCompletedFormated(float objectiveCompleted)
    {
        return Mathf.RoundToInt (objectiveCompleted * 100);
    }

    /// <summary>
    /// Identifies the player to the SDK under a fixed id domain string; Session_Start sends this
    /// once per session start.
    /// </summary>
    private void SendUserInfo(string playerId)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("user_id", playerId);
        dict.Add("user_id_domain", "swrve");
        SendEvent ("user_info", dict);
    }

    public override void Session_Start (
        string playerId, 
        int hardCoins_balance, 
        int softCoins_balance, 
        Dictionary<string, int> powerUps_balance, 
        int maxLevel, 
        int maxLevelTier, 
        int overallTierTally, 
        int consecutiveFailCount, 
        bool facebookConnected, 
        string planetName,
        bool notificationsNotPrompted, 
        bool notificationsRejected, 
        bool notificationsAccepted, 
        int lastLevel)
    {
        SendUserInfo (playerId);
    }

    public override void Session_End (
        int hardCoins_balance, 
        int softCoins_balance, 
        Dictionary<string, int> powerUps_balance, 
        int maxLevel, 
        int maxLevelTier, 
        int overallTierTally, 
        int consecutiveFailCount, 
        bool facebookConnected, 
        string planetName,
        bool notificationsNotPrompted, 
        bool notificationsRejected, 
        bool notificationsAccepted, 
        int lastLevel)
    {
    }

    //GameAction
    public override void GameAction_Start (string playerID, string mapID, int level, int tier, int num_powerups_used, string missionId)
    {
        // The level events share one shape: context is the map, action names the outcome, type
        // packs tier and mission id joined by underscores, message carries the power-up count as
        // an int, and level goes through GetFormatedLevel. For tier 3, mission "m5" and level 7
        // this sends type "3_m5" and level "70".
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", mapID);
        dict.Add("action", "game_start");
        dict.Add("type", string.Format("{0}_{1}", tier.ToString(), missionId));
        dict.Add("message", num_powerups_used);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
    
        SendEvent ("game_action", dict);
    }

    public override void GameAction_Fail (string playerID, string mapID, int level, int moves_remaining, float percent_completed, int tier, int num_powerups_used, string missionId)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", mapID);
        dict.Add("action", "fail");
        // A failure adds the rounded percent as a third part of type: tier 3, mission "m5" and
        // percent_completed 0.456 give "3_m5_46".
        dict.Add("type", string.Format("{0}_{1}_{2}", tier.ToString(), missionId, GetPercentCompletedFormated(percent_completed).ToString()));
        dict.Add("message", num_powerups_used);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        
        SendEvent("game_action", dict);
    }

    public override void GameAction_Success (string playerID, string mapID, int level, int moves_remaining, int tier, int num_powerups_used, string missionId)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", mapID);
        dict.Add("action", "success");
        // Success puts the moves remaining in the third slot instead of a percent, so tier 2,
        // mission "m1" and 4 moves give "2_m1_4"; only the action field tells a reader which
        // number the slot holds.
        dict.Add("type", string.Format("{0}_{1}_{2}", tier.ToString(), missionId, moves_remaining.ToString()));
        dict.Add("message", num_powerups_used);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);

        SendEvent("game_action", dict);
    }

    public override void GameAction_SoftFail (string playerID, string mapID, int level, float percent_completed, int tier, int num_powerups_used, string missionId)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", mapID);
        dict.Add("action", "soft_fail");
        // Same layout as the hard failure, told apart only by the action "soft_fail".
        dict.Add("type", string.Format("{0}_{1}_{2}", tier.ToString(), missionId, GetPercentCompletedFormated(percent_completed).ToString()));
        dict.Add("message", num_powerups_used);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);

        SendEvent("game_action", dict);
    }

    public override void GameAction_Abandon (string playerID, string mapID, int level, int moves_remaing, float percent_completed, int tier, int num_powerups_used, string missionId)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", mapID);
        dict.Add("action", "abandon");
        // Abandon reports percent completed in the third slot of type, using the same layout as a
        // failure.
        dict.Add("type", string.Format("{0}_{1}_{2}", tier.ToString(), missionId, GetPercentCompletedFormated(percent_completed).ToString()));
        dict.Add("message", num_powerups_used);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);

        SendEvent("game_action", dict);
    }

    public override void GameAction_UsePowerUp (string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", mapID);
        dict.Add("action", "use_powerup");
        // Power-up events put tier and power-up name in type, such as "3_bomb", and send an empty
        // message; powerup_name must not be null because ToString is called on it.
        dict.Add("type", string.Format("{0}_{1}", tier.ToString(), powerup_name.ToString()));
        dict.Add("message", string.Empty);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);

        SendEvent("game_action", dict);
    }

    public override void GameAction_ChargePowerUp (string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", mapID);
        dict.Add("action", "charge_powerup");
        // Differs from the use event only in its action value.
        dict.Add("type", string.Format("{0}_{1}", tier.ToString(), powerup_name.ToString()));
        dict.Add("message", string.Empty);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_AgeGate_Passed (string playerID, string age)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // Age gate events use the fixed context "age_gate" and the age string as type; level here
        // is the int 1, not a formatted game level.
        dict.Add("context", "age_gate");
        dict.Add("action", "pass");
        dict.Add("type", age);
        dict.Add("level", 1);
        dict.Add("player_id", playerID);
        
        SendEvent("game_action", dict);
    }

    public override void GameAction_AgeGate_NoPassed (string playerID, string age)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", "age_gate");
        dict.Add("action", "no_pass");
        dict.Add("type", age);
        // A failed gate sends level 0 in the same slot.
        dict.Add("level", 0);
        dict.Add("player_id", playerID);
        
        SendEvent("game_action", dict);
    }

    public override void GameAction_Notification (string playerID, string accepted)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // Context and action are both "notification"; accepted passes through unchanged as type,
        // and no level is sent.
        dict.Add("context", "notification");
        dict.Add("action", "notification");
        dict.Add("type", accepted);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    //FTUE
    public override void GameAction_FTUE_Start (string playerID, string version)
    {
    }

    public override void GameAction_FTUE_Step (string playerID, string version, string wich_ftue, string stepNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // A step is keyed by step number and then FTUE name, so step "3" of "intro" gives type
        // "3_intro"; the level slot carries the version string instead of a level.
        dict.Add("context", "ftue");
        dict.Add("action", "ftue");
        dict.Add("type", string.Format("{0}_{1}", stepNumber, wich_ftue));
        dict.Add("level", version);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_FTUE_End (string playerID, string version)
    {
    }

    //Store
    public override void GameAction_Store_Visited (string playerID, string location_where_store_was_launched, string map_ID, int max_level)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", "store");
        dict.Add("action", "store_launch");
        // Type holds the location the store was opened from.
        dict.Add("type", location_where_store_was_launched);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Purchase_Restored (string playerID, string itemID)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // Restored purchases use the item id as type with a fixed context and action.
        dict.Add("context", "purchase");
        dict.Add("action", "restored");
        dict.Add("type", itemID);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    //Viral
    public override void GameAction_Viral_Sent (string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // Viral events take context from the sent location and put the other player's social id in
        // message; the sent, received and request variants differ only in action.
        dict.Add("context", sent_location);
        dict.Add("action", "viral_sent");
        dict.Add("type", sent_item);
        dict.Add("message", otherSocialID);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Viral_Received (string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", sent_location);
        dict.Add("action", "viral_received");
        dict.Add("type", sent_item);
        dict.Add("message", otherSocialID);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Viral_Request (string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", sent_location);
        dict.Add("action", "viral_request");
        dict.Add("type", sent_item);
        dict.Add("message", otherSocialID);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    //Payment Action
    public override void PaymentAction (
        string playerID, 
        string map_ID, 
        string location_bought, 
        int tier, 
        int quantity, 
        string productId, 
        string productName, 
        double productPrice, 
        string currency, 
        float amount_paid, 
        bool isConsumable, 
        int level, 
        string locale, 
        string base64Receipt)
    {
        // Nested item dictionary with string values, so a quantity of 3 is sent as "3".
        Dictionary<string, string> item = new Dictionary<string, string> ();
        item.Add("item_id", productId);
        item.Add("item_count", quantity.ToString());

        string subType = null;

        // Consumability picks the subtype: true gives "consumable" and false gives "durable".
        if (isConsumable) 
        {
            subType = "consumable";
        }
        else
        {
            subType = "durable";
        }

        //The amount should be negative because money is being lost
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("currency", currency);
        dict.Add("locale", locale);
        // The negated amount is sent as text: 4.99 becomes the string form of -4.99, not a number.
        dict.Add("amount_paid", (amount_paid * -1).ToString());
        dict.Add("item", item);
        dict.Add("type", productName);
        dict.Add("subtype", subType);
        // Context joins map, purchase location and tier, e.g. "m2_store_1".
        dict.Add("context", string.Format("{0}_{1}_{2}", map_ID, location_bought, tier));
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        // Sent under its own payment_action event name rather than game_action.
        SendEvent("payment_action", dict);
    }

    //Receipt Analytics
    public override void ReceiptValidation (
        string playerID,
        string itemId, 
        string receiptId, 
        int errorCode)
    {
        // Receipt failures go out as their own failed_receipt event, whose action repeats that
        // name; receiptId travels in message and the int errorCode in the level slot.
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("player_id", playerID);
        dict.Add("context", "IAP");
        dict.Add("action", "failed_receipt");
        dict.Add("type", itemId);
        dict.Add("message", receiptId);
        dict.Add("level", errorCode);
        SendEvent("failed_receipt", dict);
    }

    //Timing
    public override void Timing_Step_Timing (string playerID, int elapsed_time, string map_ID, int player_level, int tier)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // Location packs map, formatted level and tier: map "m1", level 7 and tier 2 give
        // "m1_70_2"; elapsed_time is sent as an int.
        dict.Add("location", string.Format("{0}_{1}_{2}", map_ID, GetFormatedLevel(player_level), tier));
        dict.Add("elapsed_time", elapsed_time);
        dict.Add("player_id", playerID);
        SendEvent("step_timing", dict);
    }

    public override void Page_View (string screen_name, string from_location)
    {
        // Page views and navigation actions carry no player_id, unlike most events in this class.
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("location", screen_name);
        dict.Add("message", from_location);
        SendEvent("page_view", dict);
    }

    public override void Navigation_Action (string button_pressed, string from_location, string to_location)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("button_pressed", button_pressed);
        dict.Add("from_location", from_location);
        dict.Add("to_location", to_location);
        SendEvent("navigation_action", dict);
    }

    public override void AdAction_FreeGiftAvailable (string playerID, string placement, string action)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // Ad events name the prompt in creative and put the caller's action string in type; the
        // free-gift and rate-us variants differ only in creative.
        dict.Add("creative", "free_gift_available");
        dict.Add("placement", placement);
        dict.Add("type", action);
        dict.Add("player_id", playerID);
        SendEvent("ad_action", dict);
    }

    public override void AdAction_RateUs (string playerID, string placement, string action)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("creative", "rate_us");
        dict.Add("placement", placement);
        dict.Add("type", action);
        dict.Add("player_id", playerID);
        SendEvent("ad_action", dict);
    }

    public override void SocialFunctions_NotificationLauchApp ()
    {
        
    }

    public override void SocialFunctions_SubscribeNotificationAccepted ()
    {
        
    }

    public override void SocialFunctions_SubscribeNotificationDenied ()
    {
        
    }

    public override void VirtualEconomy_UserPurchase (string item, string currency, int cost, int quantity)
    {
        
    }

    public override void VirtualEconomy_CurrencyGiven (string givenCurrency, double amount, string reason)
    {
        
    }

    public override void VirtualEconomy_ItemPurchase (string item_name, int level, string location)
    {
        
    }

    public override void GameAction_Mission_Assigned (
        string playerID, 
        string mapID, 
        int missionID, 
        string characterName,
        string type,
        int maxLevel,
        int levelNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // Mission and character events share a context of map, character, mission id and level
        // number joined by underscores, e.g. "m1_hero_4_12"; level here is maxLevel as a raw int,
        // not passed through GetFormatedLevel.
        dict.Add("context", string.Format("{0}_{1}_{2}_{3}", mapID, characterName, missionID.ToString(), levelNumber.ToString()));
        dict.Add("action", "mission_assigned");
        dict.Add("type", type);
        dict.Add("level", maxLevel);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Mission_Progress (
        string playerID, 
        string mapID, 
        int missionID,
        string characterName,
        string type,
        int maxLevel,
        int levelNumber,
        float percentOfGoalCompleted)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", string.Format("{0}_{1}_{2}_{3}", mapID, characterName, missionID.ToString(), levelNumber.ToString()));
        dict.Add("action", "mission_progress");
        // Progress appends the rounded percent to the mission type: type "collect" with 0.5 gives
        // "collect_50".
        dict.Add("type", string.Format("{0}_{1}", type, GetPercentCompletedFormated(percentOfGoalCompleted).ToString()));
        dict.Add("level", maxLevel);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Mission_Complete (
        string playerID, 
        string mapID, 
        int missionID,
        string characterName,
        string type,
        int maxLevel,
        int levelNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", string.Format("{0}_{1}_{2}_{3}", mapID, characterName, missionID.ToString(), levelNumber.ToString()));
        dict.Add("action", "mission_complete");
        dict.Add("type", type);
        dict.Add("level", maxLevel);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Mission_RewardCollect (
        string playerID, 
        string mapID, 
        int missionID,
        string characterName,
        string type,
        int maxLevel,
        int levelNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", string.Format("{0}_{1}_{2}_{3}", mapID, characterName, missionID.ToString(), levelNumber.ToString()));
        dict.Add("action", "mission_reward_collect");
        dict.Add("type", type);
        dict.Add("level", maxLevel);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Character_LevelUp (
        string playerID, 
        string mapID, 
        int characterLevel, 
        string characterName,
        int missionID,
        int maxLevel,
        int levelNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // The level-up payload holds context, action, level and player_id only, with no type
        // entry.
        dict.Add("context", string.Format("{0}_{1}_{2}_{3}", mapID, characterName, missionID.ToString(), levelNumber.ToString()));
        dict.Add("action", "character_level_up");
        dict.Add("level", maxLevel);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    //DLC
    public override void GameAction_View_Dlc (string playerID, string dlcID)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        // DLC events share the context "dlc" with the DLC id as type; only the fail variant adds
        // message, holding the failure reason.
        dict.Add("context", "dlc");
        dict.Add("action", "view_dlc");
        dict.Add("type", dlcID);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Cancel_Dlc (string playerID, string dlcID)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", "dlc");
        dict.Add("action", "cancel_dlc");
        dict.Add("type", dlcID);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Initiate_Dlc (string playerID, string dlcID)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", "dlc");
        dict.Add("action", "initiate_dlc");
        dict.Add("type", dlcID);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Complete_Dlc (string playerID, string dlcID)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", "dlc");
        dict.Add("action", "complete_dlc");
        dict.Add("type", dlcID);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    public override void GameAction_Fail_Dlc (string playerID, string dlcID, string failureReason)
    {
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("context", "dlc");
        dict.Add("action", "fail_dlc");
        dict.Add("type", dlcID);
        dict.Add("message", failureReason);
        dict.Add("player_id", playerID);
        SendEvent("game_action", dict);
    }

    //Coin Analytics
    public override void VirtualEconomy_CurrencyPurchase (
        string playerID, 
        string currencyName, 
        int level, 
        string location, 
        int amount, 
        string appStoreProductId, 
        float coinsBalance, 
        string appStoreCost, 
        string appStoreCurrency, 
        string appStoreId, 
        string durability,
        string purchaseLocationContext, 
        string mapId,
        int levelTier)
    {
        // A currency purchase reports the store product as a single item whose count is the string
        // "1", while amount stays a positive int.
        Dictionary<string, string> item = new Dictionary<string, string> ();
        item.Add("item_id", appStoreProductId);
        item.Add("item_count", "1");
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("action", "buy");
        dict.Add("currency", currencyName);
        dict.Add("amount", amount);
        dict.Add("item", item);
        // Context is map, location and tier, e.g. "m1_shop_2"; balance is the float balance turned
        // into a string, and type repeats the currency name.
        dict.Add("context", string.Format("{0}_{1}_{2}", mapId, location, levelTier.ToString()));
        dict.Add("balance", coinsBalance.ToString());
        dict.Add("type", currencyName);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        SendEvent("in_app_currency_action", dict);
    }

    public override void VirtualEconomy_CurrencyUsed (
        string playerID, 
        string currencyName, 
        int level, 
        string location, 
        int cost, 
        string item_coin_used_for, 
        string itemCategory, 
        float coinsBalance, 
        string durability,
        string purchaseLocationContext, 
        string mapId,
        int levelTier)
    {
        Dictionary<string, string> item = new Dictionary<string, string> ();
        item.Add("item_id", item_coin_used_for);
        item.Add("item_count", "1");
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("action", "use");
        dict.Add("currency", currencyName);
        // Spending is sent as a negative int, so a cost of 50 gives -50; type here is the item
        // category instead of the currency.
        dict.Add("amount", (-1*cost));
        dict.Add("item", item);
        dict.Add("context", string.Format("{0}_{1}_{2}", mapId, location, levelTier.ToString()));
        dict.Add("balance", coinsBalance.ToString());
        dict.Add("type", itemCategory);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        SendEvent("in_app_currency_action", dict);
    }

    public override void VirtualEconomy_CurrencyEarned (
        string playerID, 
        string currencyName, 
        int level, 
        string location,
        int amount, 
        float coinsBalance, 
        string purchaseLocationContext, 
        string mapId,
        int levelTier)
    {
        Dictionary<string, string> item = new Dictionary<string, string> ();
        // Earned currency has no item id of its own, so one is built from amount and currency: 100
        // of "gold" gives "100_gold".
        item.Add("item_id", string.Format("{0}_{1}", amount, currencyName));
        item.Add("item_count", "1");
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("action", "earn");
        dict.Add("currency", currencyName);
        dict.Add("amount", amount);
        dict.Add("item", item);
        dict.Add("context", string.Format("{0}_{1}_{2}", mapId, location, levelTier.ToString()));
        dict.Add("balance", coinsBalance.ToString());
        dict.Add("type", currencyName);
        dict.Add("level", GetFormatedLevel(level));
        dict.Add("player_id", playerID);
        SendEvent("in_app_currency_action", dict);
    }

    public override void PlayerInfo_SendPlayerInfo (
        string playerID, 
        int powerUpBalance, 
        int hardCurrencyBalance, 
        int softCurrencyBalance, 
        int level, 
        string mapId)
    {
        // Balances are nested as string dictionaries: the soft group holds silver from
        // powerUpBalance and gold from softCurrencyBalance, and the hard group holds gems from
        // hardCurrencyBalance.
        Dictionary<string, string> soft_currency = new Dictionary<string, string> ();
        soft_currency.Add("silver", powerUpBalance.ToString());
        soft_currency.Add("gold", softCurrencyBalance.ToString());

        Dictionary<string, string> hard_currency = new Dictionary<string, string> ();
        hard_currency.Add("gems", hardCurrencyBalance.ToString());

        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("soft_currency", soft_currency);
        dict.Add("hard_currency", hard_currency);
        // Score is map plus formatted level, so map "m3" at level 5 gives "m3_50", not a numeric
        // score.
        dict.Add("score", string.Format("{0}_{1}", mapId, GetFormatedLevel(level)));
        dict.Add("player_id", playerID);
        SendEvent("player_info", dict);
    }

    public override void TestImpression (
        string playerID, 
        int control, 
        string test, 
        int variant, 
        string description)
    {
        // control and variant stay ints, and description is sent as message.
        Dictionary<string, object> dict = new Dictionary<string, object> ();
        dict.Add("control", control);
        dict.Add("test", test);
        dict.Add("variant", variant);
        dict.Add("message", description);
        dict.Add("player_id", playerID);
        SendEvent("test_impression", dict);
    }
}
