/*
 * Defines the contract for an analytics back end. Init stores the owning AnalyticsManager and
 * SetLogEvents toggles a flag. Every event is an abstract method that a concrete subclass must
 * supply: sessions, level outcomes, power-ups, FTUE progress, missions, downloadable content,
 * payments, currency flows, navigation, ad prompts and tests. IAnalyticsConfig is a serializable
 * base for per-back-end settings that carries an enabled flag.
 */
using System.Collections.Generic;

public abstract class IAnalytics {
    /// <summary>
    /// Null until Init runs; a subclass that overrides Init needs to call the base version for it
    /// to be set.
    /// </summary>
    protected AnalyticsManager manager = null;
    /// <summary>
    /// Off by default and written only through SetLogEvents; reading it is left to subclasses.
    /// </summary>
    protected bool logEvents = false;

    public virtual void Init(AnalyticsManager _manager) {
        this.manager = _manager;
    }

    public void SetLogEvents(bool active) {
		this.logEvents = active;
    }

    /// <summary>
    /// Receives a snapshot of balances, progress and social state at session start, with power-up
    /// counts keyed by name and the notification prompt state as three separate flags.
    /// </summary>
    public abstract void Session_Start(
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
        int lastLevel);

    /// <summary>
    /// Takes the same snapshot as Session_Start, without the player id.
    /// </summary>
    public abstract void Session_End(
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
        int lastLevel);

    /// <summary>
    /// The level outcome events share the map, level, tier, power-up and mission fields; only fail,
    /// soft fail and abandon carry a completion percentage, and soft fail has no remaining-moves
    /// count.
    /// </summary>
    public abstract void GameAction_Start(string playerId, string mapID, int level, int tier, int num_powerups_used, string missionId);
    public abstract void GameAction_Fail(string playerId, string mapID, int level, int moves_remaining, float percent_completed, int tier, int num_powerups_used, string missionId);
    public abstract void GameAction_Success(string playerId, string mapID, int level, int moves_remaining, int tier, int num_powerups_used, string missionId);
    public abstract void GameAction_SoftFail(string playerID, string mapID, int level, float percent_completed, int tier, int num_powerups_used, string missionId);
    public abstract void GameAction_Abandon(string playerID, string mapID, int level, int moves_remaing, float percent_completed, int tier, int num_powerups_used, string missionId);

    /// <summary>
    /// Power-up use and charge report the same fields, including the completion percentage at that
    /// moment.
    /// </summary>
    public abstract void GameAction_UsePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier);
    public abstract void GameAction_ChargePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier);

    public abstract void GameAction_AgeGate_Passed(string playerID, string age);
    public abstract void GameAction_AgeGate_NoPassed(string playerID, string age);
    public abstract void GameAction_Notification(string playerID, string accepted);

    /// <summary>
    /// FTUE start, step and end each carry a version string; Step also carries which FTUE and the
    /// step number, both as strings.
    /// </summary>
    public abstract void GameAction_FTUE_Start(string playerID, string version);
    public abstract void GameAction_FTUE_Step(string playerID, string version, string wich_ftue, string stepNumber);
    public abstract void GameAction_FTUE_End(string playerID, string version);

    public abstract void GameAction_Store_Visited(string playerID, string location_where_store_was_launched, string map_ID, int max_level);
    public abstract void GameAction_Purchase_Restored(string playerID, string itemID);

    public abstract void GameAction_Viral_Sent(string playerID, string sent_location, string sent_item, string otherSocialID, int level);
    public abstract void GameAction_Viral_Received(string playerID, string sent_location, string sent_item, string otherSocialID, int level);
    public abstract void GameAction_Viral_Request(string playerID, string sent_location, string sent_item, string otherSocialID, int level);

    /// <summary>
    /// The mission events share one field set; Progress adds percentOfGoalCompleted, and
    /// Character_LevelUp swaps the mission type for the character level.
    /// </summary>
    public abstract void GameAction_Mission_Assigned(
        string playerID,
        string mapID,
        int missionID,
        string characterName,
        string type,
        int maxLevel,
        int levelNumber);

    public abstract void GameAction_Mission_Progress(
        string playerID,
        string mapID,
        int missionID,
        string characterName,
        string type,
        int maxLevel,
        int levelNumber,
        float percentOfGoalCompleted);
    
    public abstract void GameAction_Mission_Complete(
        string playerID,
        string mapID,
        int missionID,
        string characterName,
        string type,
        int maxLevel,
        int levelNumber);

    public abstract void GameAction_Mission_RewardCollect(
        string playerID,
        string mapID,
        int missionID,
        string characterName,
        string type,
        int maxLevel,
        int levelNumber);

    public abstract void GameAction_Character_LevelUp(
        string playerID,
        string mapID,
        int characterLevel,
        string characterName,
        int missionID,
        int maxLevel,
        int levelNumber);

    /// <summary>
    /// The downloadable-content events take only the player and content id; only Fail_Dlc adds a
    /// failure reason.
    /// </summary>
    public abstract void GameAction_View_Dlc(string playerID, string dlcID);
    public abstract void GameAction_Cancel_Dlc(string playerID, string dlcID);
    public abstract void GameAction_Initiate_Dlc(string playerID, string dlcID);
    public abstract void GameAction_Complete_Dlc(string playerID, string dlcID);
    public abstract void GameAction_Fail_Dlc(string playerID, string dlcID, string failureReason);

    /// <summary>
    /// Carries productPrice as a double and amount_paid as a float, together with the store receipt
    /// in base64 and whether the item is consumable.
    /// </summary>
    public abstract void PaymentAction(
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
        string base64Receipt);
    
	public abstract void ReceiptValidation(string playerID, string itemId, string receiptId, int errorCode);

    public abstract void Timing_Step_Timing(string playerID, int elapsed_time, string map_ID, int player_level, int tier);
    public abstract void Page_View(string screen_name, string from_location);
    public abstract void Navigation_Action(string button_pressed, string from_location, string to_location);

    public abstract void AdAction_FreeGiftAvailable(string playerID, string placement, string action);
    public abstract void AdAction_RateUs(string playerID, string placement, string action);

    public abstract void SocialFunctions_NotificationLauchApp();
    public abstract void SocialFunctions_SubscribeNotificationAccepted();
    public abstract void SocialFunctions_SubscribeNotificationDenied();

    /// <summary>
    /// UserPurchase and ItemPurchase are short forms; CurrencyPurchase, CurrencyUsed and
    /// CurrencyEarned add the player, coin balance, location context, map and level tier.
    /// </summary>
    public abstract void VirtualEconomy_UserPurchase(string item, string currency, int cost, int quantity);
	public abstract void VirtualEconomy_CurrencyGiven(string givenCurrency, double amount, string reason);
    public abstract void VirtualEconomy_ItemPurchase(string item_name, int level, string location);
    public abstract void VirtualEconomy_CurrencyPurchase(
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
        int levelTier);

	public abstract void VirtualEconomy_CurrencyUsed(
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
        int levelTier);
    
	public abstract void VirtualEconomy_CurrencyEarned(
        string playerID,
        string currencyName,
        int level,
        string location,
        int amount,
        float coinsBalance, 
	    string purchaseLocationContext,
        string mapId,
        int levelTier);

    /// <summary>
    /// Sends power-ups as one total count, unlike the per-name dictionary in the session events.
    /// </summary>
    public abstract void PlayerInfo_SendPlayerInfo(string playerID, int powerUpBalance, int hardCurrencyBalance, int softCurrencyBalance, int level, string mapId);

    public abstract void TestImpression(string playerID, int control, string test, int variant, string description);
}

[System.Serializable]
public abstract class IAnalyticsConfig {
    /// <summary>
    /// Defaults to true, so a config left unset counts as enabled.
    /// </summary>
    public bool enabled = true;    
}
