using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Text.RegularExpressions;

using Cytera.DI;
using ElmeNex.Core.Utils;
using Core.Json;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.CurrencySystem;
using ObnoNex.ItemSystem;
using ObnoNex.PowerUps.Abstract;
using ObnoNex.UI.Windows;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using SaveGame;

public class AnalyticsWrapperController : MonoBehaviour {

    private const string STEP_ROOT_NAME = "";
    private const string GO_NAME_FTUE = "FTUEController";

    private const string VIRTUAL_HARD_CURRENCY_NAME = "gems";
    private const string VIRTUAL_SOFT_CURRENCY_NAME = "discs";

    private const string AD_ACTION_IMPRESSION = "impression";
    private const string AD_ACTION_CLICK = "click";

    private const string DEFAULT_REFERRERID = "organic";

    private const string RES_ATT_PARAM_UID = "uid";
    private const string RES_ATT_PARAM_DESC = "description";
    private const string RES_ATT_PARAM_GROUP = "group";
    private const string CONTROL_GROUP_ID = "1";

    private const string APP_STORE_ID_APPLE = "apple";
    private const string APP_STORE_ID_GOOGLE = "google";
    private const string APP_STORE_ID_UNKNOWN = "unknown_store";

    private const string DURABILITY_CONSUM = "consum";

    private const string MISSION_TYPE_PROGRESSION = "Progression";
    private const string MISSION_TYPE_COLLECT = "Character";

    private const string SOFT_GATE_VIRTUAL_PAYMENT_ID = "gate";
    private const string SOFT_GATE_CATEGORY = "gate";

    private const int PAYMENT_QUANTITY = 1;
    private const int INAPP_PURCHASE_VALID_RESULT_CODE = 2010;
    private const int INAPP_PURCHASE_SANDBOX_RESULT_CODE = 0;
    private const string CAMPAIGN_ID = "coreMemories";

    [SerializeField] public AnalyticsManager analyticsManager;

    [SerializeField] public FTUEAnalyticsController ftueController;

    private string lastScreenName = "Init";

    // The System will not sent the event of PageView when the player is in the these windows
    [SerializeField] public List<WindowId> ignoredWindowsIdForPageViewEvent;

    [SerializeField] public ChapterConversion[] chaptersConversions;

    //FTUE
    private FTUEConfig ftueConfig;

    bool ready = false;
    bool readyUserData = false;
    bool blackBoardReady = false;
    bool dordaToReady = false;
    bool startSessionSent = false;
    bool endSessionSent = false;

    CurrencyController currencyController;
    SWMemoryCard memoryCard;
    BlackBoard blackBoard;

    float stepElapsedInit = 0;
    string droidBayScreenName = null;
    int powerUpsUsedInLevel = 0;
    int MAX_DIFFICULTY = 2;
    string currentSceneName;

    bool logAnalytics;
    bool verifying;
    Queue<Prime31.GooglePurchase> pendingValidations = new Queue<Prime31.GooglePurchase>();

    void Awake()
    {
        logAnalytics = DebugController.Instance.ShowLogs("Analytics");
        
        if (analyticsManager == null)
        {
            analyticsManager = GetComponentInChildren<AnalyticsManager>();
        }
        InAppPurchase.Init(gameObject.name);

        SubscribeEvents();
    }

    public void InitComponent()
    {
		analyticsManager.Init();
        ready = true;
        
        ConfigureKochava();

        ConfigureABTest();

        StartCoroutine(Initialize());
    }

    protected void OnDestroy()
    {
        UnsubscribeEvents();
        SendEndSession();
    }

    public void SocialFunctions_NotificationLaunchApp()
    {
        analyticsManager.SocialFunctions_NotificationLauchApp();
    }

    #region MessageFromFSM

    public void SendFTUEStart()
    {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        string ftueVersion = GetFTUEVersion();
        analyticsManager.GameAction_FTUE_Start(playerId, ftueVersion);
    }

    public void SendFTUEEnd()
    {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        string ftueVersion = GetFTUEVersion();
        analyticsManager.GameAction_FTUE_End(playerId, ftueVersion);
    }

    public void SendFTUEStep(int stepOrder, string stepId)
    {
        if (!ready) {
            return;
        }
        if (string.IsNullOrEmpty(stepId)) {
            return;
        }
        string playerId = GetPlayerId();
        string ftueVersion = GetFTUEVersion();
        string stepNumber = GetStepNumber(stepOrder);
        if (string.IsNullOrEmpty(stepNumber)) {
            return;
        }
        analyticsManager.GameAction_FTUE_Step(playerId, ftueVersion, stepId, stepNumber);
    }

    public void FinishFTUE() {
        GetMemoryCard().analytics.FtueFinished = true;
        DestroyImmediate(ftueController.gameObject);
    }

    #endregion

    #region Subscription

    private void SubscribeEvents()
    {
        if (BlackBoard.isReady)
        {
            blackBoardReady = true;
        }
        else
        {
            BlackBoard.OnBlackBoardReady += HandleOnBlackBoardReady;
        }

        if (DordaTo.isReady)
        {
            dordaToReady = true;
        }
        else
        {
            DordaTo.OnDordaToReady += HandleOnDordaToReady;
        }
        Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
        Match3Logic.OnWinGame += HandleOnWinGame;
        SoftLosePanelWindowLogic.OnSoftLoseGame += HandleOnSoftLoseGame;
        SoftLosePanelWindowLogic.OnLoseGame += HandleOnLoseGame;
        LoseMissionExpertWindowLogic.OnLoseGame += HandleOnLoseGame;
        SoftLoseConsumableWindowLogic.OnSoftLoseGame += HandleOnSoftLoseGame;
        SoftLoseConsumableWindowLogic.OnLoseGame += HandleOnLoseGame;
        DialogPanelWindowLogic.OnYesButtonClicked += HandleOnYesButtonClicked;

        AbstractPowerUp.OnLaunchedPowerUp += HandleOnLaunchedPowerUp;

        DordaTo.Instance.paymentsManager.paymentsPopUpsManager.OnStoreOpened += HandleOnStoreOpened;

        PaymentsManager.OnVirtualProductPurchased += HandleOnVirtualProductPurchased;
        PaymentsManager.OnGiftSoftCoins += HandleOnGiftSoftCoins;
        PaymentsManager.OnGiftHardCoins += HandleOnGiftHardCoins;
        PaymentsManager.OnVirtualItemAdded += HandleOnVirtualItemAdded;
        PaymentsManager.OnPurchasedSoftGate += HandleOnPurchasedSoftGate;
        Prime31.GoogleIABManager.purchaseSucceededEvent += HandlePurchaseSuccessfulEvent_Android;

        WindowManager.Instance.OnWindowPreShow += HandleOnWindowPreShow;
        WindowManager.Instance.OnBack += HandleOnBack;

        DroidBayFSM.OnDroidBayFSMChangedState += HandleOnDroidBayChangeState;

        AppRater.OnRateShowed += HandleOnRateShowed;
        AppRater.OnRateClicked += HandleOnRateClicked;

        UnityEngine.SceneManagement.SceneManager.sceneLoaded += HandleSceneLoaded;

        ObnoNex.Missions.MissionsManager.OnActivateMission += HandleOnActivateMission;
        ObnoNex.Missions.MissionsManager.OnCollectedTile += HandleOnCollectedTile;
        ObnoNex.Missions.MissionsManager.OnCompletedMission += HandleOnCompletedMission;
        ObnoNex.Missions.MissionsManager.OnCollectReward += HandleOnCollectReward;
        ObnoNex.Missions.MissionsManager.OnCharacterLevelUp += HandleOnCharacterLevelUp;

        AssetBundles.AssetBundleDownloadManager.OnAssetBundleDownloaded += HandleOnAssetBundleDownloaded;
        AssetBundles.AssetBundleDownloadManager.OnAssetBundleError += HandleOnAssetBundleError;
        AssetBundles.AssetBundleDownloadManager.OnAssetBundleInitialized += HandleOnAssetBundleInitialized;
        AssetBundles.AssetBundleDownloadManager.OnAssetBundleView += HandleOnAssetBundleView;
    }

    private void UnsubscribeEvents()
    {
        DordaTo.OnDordaToReady -= HandleOnDordaToReady;
        BlackBoard.OnBlackBoardReady -= HandleOnBlackBoardReady;

        BlackBoard.OnBlackBoardDestroyed -= HandleOnBlackBoardDestroyed;

        if (currencyController != null)
        {
            currencyController.OnCurrencyControllerDestroy -= HandleOnCurrencyControllerDestroy;
        }

        if (memoryCard != null)
        {
            memoryCard.OnSWMemoryCardDestroy -= HandleOnSWMemoryCardDestroy;
        }

        Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
        Match3Logic.OnWinGame -= HandleOnWinGame;
        SoftLosePanelWindowLogic.OnSoftLoseGame -= HandleOnSoftLoseGame;
        SoftLosePanelWindowLogic.OnLoseGame -= HandleOnLoseGame;
        LoseMissionExpertWindowLogic.OnLoseGame -= HandleOnLoseGame;
        SoftLoseConsumableWindowLogic.OnSoftLoseGame -= HandleOnSoftLoseGame;
        SoftLoseConsumableWindowLogic.OnLoseGame -= HandleOnLoseGame;
        DialogPanelWindowLogic.OnYesButtonClicked -= HandleOnYesButtonClicked;

        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;

        if (DordaTo.IsInstanceValid)
        {
            if (DordaTo.Instance.paymentsManager != null && DordaTo.Instance.paymentsManager.paymentsPopUpsManager != null)
            {
                DordaTo.Instance.paymentsManager.paymentsPopUpsManager.OnStoreOpened -= HandleOnStoreOpened;
            }
        }

        PaymentsManager.OnVirtualProductPurchased -= HandleOnVirtualProductPurchased;
        PaymentsManager.OnGiftSoftCoins -= HandleOnGiftSoftCoins;
        PaymentsManager.OnGiftHardCoins -= HandleOnGiftHardCoins;
        PaymentsManager.OnVirtualItemAdded -= HandleOnVirtualItemAdded;
        PaymentsManager.OnPurchasedSoftGate -= HandleOnPurchasedSoftGate;
        Prime31.GoogleIABManager.purchaseSucceededEvent -= HandlePurchaseSuccessfulEvent_Android;

        if (WindowManager.IsInstanceValid)
        {
            WindowManager.Instance.OnWindowPreShow -= HandleOnWindowPreShow;
            WindowManager.Instance.OnBack -= HandleOnBack;
        }

        DroidBayFSM.OnDroidBayFSMChangedState -= HandleOnDroidBayChangeState;

        AppRater.OnRateShowed -= HandleOnRateShowed;
        AppRater.OnRateClicked -= HandleOnRateClicked;

        Kochava.SetAttributionCallback(null);

        if (analyticsManager != null && analyticsManager.analyticsSwerve != null)
        {
            analyticsManager.analyticsSwerve.SDK.ResourcesUpdatedCallback -= HandleResourcesUpdatedCallback;
        }

        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= HandleSceneLoaded;

        ObnoNex.Missions.MissionsManager.OnActivateMission -= HandleOnActivateMission;
        ObnoNex.Missions.MissionsManager.OnCollectedTile -= HandleOnCollectedTile;
        ObnoNex.Missions.MissionsManager.OnCompletedMission -= HandleOnCompletedMission;
        ObnoNex.Missions.MissionsManager.OnCollectReward -= HandleOnCollectReward;
        ObnoNex.Missions.MissionsManager.OnCharacterLevelUp -= HandleOnCharacterLevelUp;

        AssetBundles.AssetBundleDownloadManager.OnAssetBundleDownloaded -= HandleOnAssetBundleDownloaded;
        AssetBundles.AssetBundleDownloadManager.OnAssetBundleError -= HandleOnAssetBundleError;
        AssetBundles.AssetBundleDownloadManager.OnAssetBundleInitialized -= HandleOnAssetBundleInitialized;
        AssetBundles.AssetBundleDownloadManager.OnAssetBundleView -= HandleOnAssetBundleView;
    }

    #endregion

    #region ForwardingMessages

    private void SendStartSession()
    {
        if (!ready || !readyUserData) {
            return;
        }

        if (startSessionSent) {
            return;
        }

        AnalyticsUserData userData = GetUserData();
        if (userData == null) {
            return;
        }

        analyticsManager.Session_Start(
            userData.playerId,
            userData.hardCoins_balance,
            userData.softCoins_balance,
            userData.powerUps_balance,
            userData.maxLevel,
            userData.maxLevelTier,
            userData.overallTierTally,
            userData.consecutiveFailCount,
            userData.facebookConnected,
            userData.planetName,
            userData.notificationsNotPrompted,
            userData.notificationsRejected,
            userData.notificationsAccepted,
            userData.lastLevel);

        startSessionSent = true;
    }

    private void SendEndSession() {
        if (!ready|| !readyUserData) {
            return;
        }

        if (endSessionSent)
        {
            return;
        }

        AnalyticsUserData userData = GetUserData();
        if (userData == null) {
            return;
        }

        analyticsManager.Session_End(
            userData.hardCoins_balance,
            userData.softCoins_balance,
            userData.powerUps_balance,
            userData.maxLevel,
            userData.maxLevelTier,
            userData.overallTierTally,
            userData.consecutiveFailCount,
            userData.facebookConnected,
            userData.planetName,
            userData.notificationsNotPrompted,
            userData.notificationsRejected,
            userData.notificationsAccepted,
            userData.lastLevel);


        GetMemoryCard().SaveGame(null);

        endSessionSent = true;
    }

    private void SendGameStart() {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        int level = GetLastLevel();
        int difficulty = GetDifficulty();
        int powerUpsUsed = GetPowerUpsUsed();
        string tileId = GetCurrentMissionTileId();
        analyticsManager.GameAction_Start(playerId, mapId, level, difficulty, powerUpsUsed, tileId);
    }

    private void SendGameFail() {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        int level = GetLastLevel();
        int movesRemaining = GetMovesRemaining();
        float objectiveCompleted = GetObjectiveCompleted();
        int difficulty = GetDifficulty();
        int powerUpsUsed = GetPowerUpsUsed();
        string tileId = GetCurrentMissionTileId();
        analyticsManager.GameAction_Fail(playerId, mapId, level, movesRemaining, objectiveCompleted, difficulty, powerUpsUsed, tileId);
    }

    private void SendGameSoftFail() {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        int level = GetLastLevel();
        float objectiveCompleted = GetObjectiveCompleted();
        int difficulty = GetDifficulty();
        int powerUpsUsed = GetPowerUpsUsed();
        string tileId = GetCurrentMissionTileId();
        analyticsManager.GameAction_SoftFail(playerId, mapId, level, objectiveCompleted, difficulty, powerUpsUsed, tileId);
    }

    private void SendGameSuccess() {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        int level = GetLastLevel();
        int movesRemaining = GetMovesRemaining();
        int difficulty = GetDifficulty();
        int powerUpsUsed = GetPowerUpsUsed();
        string tileId = GetCurrentMissionTileId();
        analyticsManager.GameAction_Success(playerId, mapId, level, movesRemaining, difficulty, powerUpsUsed, tileId);
    }

    private void SendGameAbandon() {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        int level = GetLastLevel();
        int movesRemaining = GetMovesRemaining();
        float objectiveCompleted = GetObjectiveCompleted();
        int difficulty = GetDifficulty();
        int powerUpsUsed = GetPowerUpsUsed();
        string tileId = GetCurrentMissionTileId();
        analyticsManager.GameAction_Abandon(playerId, mapId, level, movesRemaining, objectiveCompleted, difficulty, powerUpsUsed, tileId);
    }

    private void SendPowerUpUsed(string powerUpName) {
        if (!ready) {
            return;
        }
        if (string.IsNullOrEmpty(powerUpName)) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        int level = GetLastLevel();
        float objectiveCompleted = GetObjectiveCompleted();
        int difficulty = GetDifficulty();
        analyticsManager.GameAction_UsePowerUp(playerId, mapId, powerUpName, level, objectiveCompleted, difficulty);
    }

    private void SendPowerUpCharged(string powerUpName) {
        if (!ready) {
            return;
        }
        if (string.IsNullOrEmpty(powerUpName)) {
            return;
        }
        if (string.IsNullOrEmpty(powerUpName)) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        int level = GetLastLevel();
        float objectiveCompleted = GetObjectiveCompleted();
        int difficulty = GetDifficulty();
        analyticsManager.GameAction_ChargePowerUp(playerId, mapId, powerUpName, level, objectiveCompleted, difficulty);
    }

    private void ManageStepTimingSending()
    {
        if (!ExecutedLevelStepTiming()) {
            SendStepTiming();
            SetLevelStepTiming();
        }
    }

    private void SendStepTiming() {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        int stepMins = GetStepElapsetTime();
        string mapId = GetMapId();
        int level = GetLastLevel();
        int difficulty = GetDifficulty();
        analyticsManager.Timing_Step_Timing(playerId, stepMins, mapId, level, difficulty);
    }

    private void SendMissionsActivate(List<string> missionIds)
    {
        if (!ready || missionIds == null) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        string missionId, characterName, missionType;
        int missionOrderId, maxLevel, lastLevel;
        for (int i = 0; i < missionIds.Count; i++) {
            missionId = missionIds[i];
            missionOrderId = GetMissionOrderIdForMissionId(missionId);
            characterName = GetCharacterNameForMissionId(missionId);
            missionType = GetMissionType(missionId);
            maxLevel = GetMaxLevel();
            lastLevel = GetLastLevel();
            analyticsManager.GameAction_Mission_Assigned(playerId, mapId, missionOrderId, characterName, missionType, maxLevel, lastLevel);
        }
    }

    private void SendMissionsProgress(string missionId)
    {
        if (!ready || string.IsNullOrEmpty(missionId)) {
            return;
        }
        int missionOrderId = GetMissionOrderIdForMissionId(missionId);
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        string characterName = GetCharacterNameForMissionId(missionId);
        string missionType = GetMissionType(missionId);
        int maxLevel = GetMaxLevel();
        int lastLevel = GetLastLevel();
        float tileCollectedPercentage = GetCollectMissionTilePercentageType(missionId);
        analyticsManager.GameAction_Mission_Progress(playerId, mapId, missionOrderId, characterName, missionType, maxLevel, lastLevel, tileCollectedPercentage);
    }

    private void SendMissionsCompleted(List<string> missionIds)
    {
        if (!ready || missionIds == null) {
            return;
        }
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        string missionId, characterName, missionType;
        int missionOrderId, maxLevel, lastLevel;
        for (int i = 0; i < missionIds.Count; i++) {
            missionId = missionIds[i];
            missionOrderId = GetMissionOrderIdForMissionId(missionId);
            characterName = GetCharacterNameForMissionId(missionId);
            missionType = GetMissionType(missionId);
            maxLevel = GetMaxLevel();
            lastLevel = GetLastLevel();
            analyticsManager.GameAction_Mission_Complete(playerId, mapId, missionOrderId, characterName, missionType, maxLevel, lastLevel);
        }
    }

    private void SendMissionsRewardCollected(string missionId)
    {
        if (!ready || string.IsNullOrEmpty(missionId)) {
            return;
        }
        int missionOrderId = GetMissionOrderIdForMissionId(missionId);
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        string characterName = GetCharacterNameForMissionId(missionId);
        string missionType = GetMissionType(missionId);
        int maxLevel = GetMaxLevel();
        int lastLevel = GetLastLevel();
        analyticsManager.GameAction_Mission_RewardCollect(playerId, mapId, missionOrderId, characterName, missionType, maxLevel, lastLevel);
    }

    private void SendCharacterLevelUp(string characterName, string missionId) {
        if (!ready || string.IsNullOrEmpty(characterName)) {
            return;
        }
        int missionOrderId = GetMissionOrderIdForMissionId(missionId);
        string playerId = GetPlayerId();
        string mapId = GetMapId();
        int characterLevel = GetCharacterLevel(characterName, mapId);
        int maxLevel = GetMaxLevel();
        int lastLevel = GetLastLevel();
        analyticsManager.GameAction_Character_LevelUp(
            playerId, mapId,
            characterLevel, characterName, missionOrderId,
            maxLevel, lastLevel);
    }

    private void SendViewDLC(string dlcId)
    {
        if (!ready || string.IsNullOrEmpty(dlcId)) {
            return;
        }
        string playerId = GetPlayerId();
        analyticsManager.GameAction_View_Dlc(playerId, dlcId);
    }

    private void SendInitiateDLC(string dlcId)
    {
        if (!ready || string.IsNullOrEmpty(dlcId)) {
            return;
        }
        string playerId = GetPlayerId();
        analyticsManager.GameAction_Initiate_Dlc(playerId, dlcId);
    }

    private void SendCompleteDLC(string dlcId)
    {
        if (!ready || string.IsNullOrEmpty(dlcId)) {
            return;
        }
        string playerId = GetPlayerId();
        analyticsManager.GameAction_Complete_Dlc(playerId, dlcId);
    }

    private void SendFailDLC(string dlcId, string reason)
    {
        if (!ready || string.IsNullOrEmpty(dlcId)) {
            return;
        }
        string playerId = GetPlayerId();
        analyticsManager.GameAction_Fail_Dlc(playerId, dlcId, reason);
    }

    private void SendVisitStore() {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        string location = GetCurrentLocation();
        string mapId = GetMapId();
        int maxLevel = GetMaxLevel();
        analyticsManager.GameAction_Store_Visited(playerId, location, mapId, maxLevel);
    }

    #endregion


    #region Virtual Economy

    private void SendVirtualPurchase(string virtualPaymentId, string currencyName, int cost) {
        if (!ready || string.IsNullOrEmpty(virtualPaymentId)) {
            return;
        }
        analyticsManager.VirtualEconomy_UserPurchase(virtualPaymentId, currencyName, cost, PAYMENT_QUANTITY);
    }

    private void SendVirtualCurrencyGiven(string currencyName, int amount) {
        if (!ready) {
            return;
        }
        analyticsManager.VirtualEconomy_CurrencyGiven(currencyName, amount, null);
    }

    private void SendCurrencyPurchased(string currencyName, int amount) {
        if (!ready) {
            return;
        }
        ProductInfo productInfo = GetLastProductInfoPurchased();
        if (productInfo == null) {
            return;
        }
        string playerId = GetPlayerId();
        int lastLevel = GetLastLevel();
        string lastScreenName = GetLastScreenName();
        float currencyBalance = GetCoinsByCurrencyName(currencyName);
        string productId = productInfo.productId;
        string price = productInfo.price;
        string currencyCode = productInfo.currencyCode;
        string appStoreId = GetAppStoreId();
        string transactionDurability = DURABILITY_CONSUM;
        string context = GetCurrentSceneContextType();
        string mapId = GetMapId();
        int levelTier = GetLastLevelTier();
        analyticsManager.VirtualEconomy_CurrencyPurchase(
            playerId, currencyName,
            lastLevel, lastScreenName,
            amount, productId,
            currencyBalance, price, currencyCode, appStoreId, transactionDurability, context, mapId, levelTier);
    }

    private void SendCurrencyUsed(string virtualPaymentId, string currencyName, string itemCategory, int amount) {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        int lastLevel = GetLastLevel();
        string lastScreenName = GetLastScreenName();
        float currencyBalance = GetCoinsByCurrencyName(currencyName);
        string transactionDurability = DURABILITY_CONSUM;
        string context = GetCurrentSceneContextType();
        string mapId = GetMapId();
        int levelTier = GetLastLevelTier();
        analyticsManager.VirtualEconomy_CurrencyUsed(
            playerId, currencyName,
            lastLevel, lastScreenName,
            amount, virtualPaymentId, itemCategory,
            currencyBalance, transactionDurability, context, mapId, levelTier);
    }

    private void SendCurrencyEarned(string currencyName, int amount) {
        if (!ready) {
            return;
        }
        string playerId = GetPlayerId();
        int lastLevel = GetLastLevel();
        string lastScreenName = GetLastScreenName();
        float currencyBalance = GetCoinsByCurrencyName(currencyName);
        string context = GetCurrentSceneContextType();
        string mapId = GetMapId();
        int levelTier = GetLastLevelTier();
        analyticsManager.VirtualEconomy_CurrencyEarned(playerId, currencyName, lastLevel, lastScreenName, amount, currencyBalance, context, mapId, levelTier);
    }
    #endregion

    #region Payments

    private void SendIAPPurchase(string productId, int quantity, string base64Receipt) {
        if (!ready || string.IsNullOrEmpty(productId)) {
            return;
        }

        ProductInfo productInfo = DordaTo.Instance.paymentsManager.GetProductInfo(productId);
        if (productInfo == null) {
            return;
        }

        string playerId = GetPlayerId();
        string mapId = GetMapId();
        string lastScreenName = GetLastScreenName();
        int difficulty = GetDifficulty();
        string productTitle = productInfo.title;
        double productPriceDouble = GetFormatPriceToDoublePrice(productInfo.price);
        string currencyCode = productInfo.currencyCode;
        float currencyPrice = (float)productPriceDouble;
        bool isFirstPurchase = true;
        int level = GetLastLevel();
        string countryCode = productInfo.countryCode;
        analyticsManager.PaymentAction(
            playerId, mapId, lastScreenName, difficulty,
            quantity, productId, productTitle, productPriceDouble, currencyCode,
            currencyPrice, isFirstPurchase, level, countryCode, base64Receipt);
    }

    private double GetFormatPriceToDoublePrice(string price) {
        string priceFormated = Regex.Replace(price, "[^0123456789.]", string.Empty);
        double priceDouble = Convert.ToDouble(priceFormated, System.Globalization.CultureInfo.InvariantCulture);
        return priceDouble;
    }

    private void SendIAPReceiptValidation(bool success, string productId, string receiptId, int errorCode) {
        if (!ready || string.IsNullOrEmpty(productId)) {
            return;
        }
        if (logAnalytics)
        {
            Debug.Log("<color=yellow>[AnalyticsWrapperController] SendIAPReceiptValidation. sucess = " + success + ". productId = " + productId + ". receiptId = " + receiptId + ". errorCode = " + errorCode + "</color>");
        }
        if (success)
        {
            return;
        }

        ProductInfo productInfo = DordaTo.Instance.paymentsManager.GetProductInfo(productId);
        if (productInfo == null) {
            return;
        }

        analyticsManager.ReceiptValidation(GetPlayerId(), productId, receiptId, errorCode);
    }

    #endregion

    #region PageView

    private void SendPageView(string screenName)
    {
        if (!ready || string.IsNullOrEmpty(screenName)) {
            return;
        }
        string lastScreenName = GetLastScreenName();
        analyticsManager.Page_View(screenName, lastScreenName);
        
        SetLastScreen(screenName);
    }

    #endregion

    #region AdActions

    private void SendAdRateAction(string action) {
        if (!ready || string.IsNullOrEmpty(action)) {
            return;
        }
        string playerId = GetPlayerId();
        string lastScreenName = GetLastScreenName();
        analyticsManager.AdAction_RateUs(playerId, lastScreenName, action);
    }

    #endregion

    #region FTUE

    private string GetStepNumber(int stepOrder) {
        return STEP_ROOT_NAME + GetFormatedStepString(stepOrder);
    }

    private string GetFormatedStepString(int stepIndex) {
        return stepIndex.ToString().PadLeft(3, '0');
    }

    #endregion

    private string GetFTUEVersion() {
        return ftueConfig.ftueVersion;
    }

    #region PlayerInfo

    private void SendPlayerInfo()
    {
        if (!ready)
        {
            return;
        }

        string playerId = GetPlayerId();
        int totalPowerUpsBalance = GetTotalPowerUpsBalance();
        int hardCoinsBalance = GetHardCoins();
        int softCoinsBalance = GetSoftCoins();
        int level = GetLastLevel();
        string mapId = GetMapId();
        analyticsManager.PlayerInfo_SendPlayerInfo(
            playerId, totalPowerUpsBalance, hardCoinsBalance, softCoinsBalance, level, mapId);
    }

    #endregion

    #region ABTest

    private void SendTestImpression(int control, string test, int variant, string description)
    {
        if (!ready)
        {
            return;
        }
        string playerId = GetPlayerId();
        test = string.IsNullOrEmpty(test) ? string.Empty : test;
        string configuration = string.IsNullOrEmpty(description) ? string.Empty : description;
        analyticsManager.TestImpression(playerId, control, test, variant, configuration);
    }

    private bool GetABTestInfo(string groupId, out int control, out int variant)
    {
        if (string.IsNullOrEmpty(groupId))
        {
            control = -1;
            variant = -1;
            return false;
        }
        if (groupId == CONTROL_GROUP_ID)
        {
            control = 1;
            variant = 0;
        }
        else
        {
            control = 0;
            int.TryParse(groupId, out variant);
        }
        return true;
    }

    #endregion

    #region Initialization

    private void ConfigureFTUE() {
        if (!IsFTUEActive()) {
            return;
        }
        ftueConfig = DordaTo.Instance.configuration.analytics.GetFTUEConfig();
        if (ftueConfig == null || ftueConfig.ftueSteps == null || ftueConfig.ftueSteps.Length == 0) {
            return;
        }
        GameObject container = new GameObject(GO_NAME_FTUE);
        container.transform.SetParent(transform);
        ftueController = container.AddComponent<FTUEAnalyticsController>();
        ftueController.Configure(this, ftueConfig.ftueSteps);
    }

    private bool IsFTUEActive() {
        return !GetMemoryCard().analytics.FtueFinished;
    }

    private void ConfigureKochava()
    {
        Kochava.AttributionCallback attributionCallback = HandleKochavaAttributionCallback;
        Kochava.SetAttributionCallback(attributionCallback);
    }

    private void ConfigureABTest()
    {
        analyticsManager.analyticsSwerve.SDK.ResourcesUpdatedCallback += HandleResourcesUpdatedCallback;
    }

    IEnumerator Initialize()
    {
        if (!readyUserData)
        {
            while (!IsDataReady())
            {
                yield return null;
            }
            currencyController = DordaTo.Instance.currencyController;
            memoryCard = DordaTo.Instance.memoryCard;
            blackBoard = BlackBoard.Instance;

            BlackBoard.OnBlackBoardDestroyed += HandleOnBlackBoardDestroyed;

            currencyController.OnCurrencyControllerDestroy += HandleOnCurrencyControllerDestroy;
            memoryCard.OnSWMemoryCardDestroy += HandleOnSWMemoryCardDestroy;

            readyUserData = true;

            SendStartSession();
            SendPlayerInfo();
        }
        ConfigureFTUE();
    }

    private bool IsDataReady() {
        return dordaToReady && blackBoardReady;
    }

    private BlackBoard GetBlackBoard() {
        if (blackBoard == null)
        {
            blackBoard = BlackBoard.Instance;
        }
        return blackBoard;
    }

    private SWMemoryCard GetMemoryCard() {
        if (memoryCard == null)
        {
            memoryCard = DordaTo.Instance.memoryCard;
        }
        return memoryCard;
    }

    private AnalyticsUserData GetUserData() {
        AnalyticsUserData userData = new AnalyticsUserData();
        userData.playerId = GetPlayerId();
        userData.hardCoins_balance = GetHardCoins();
        userData.softCoins_balance = GetSoftCoins();
        userData.powerUps_balance = GetPowerUpsBalance();
        userData.maxLevel = GetMaxLevel();
        userData.maxLevelTier = GetMaxLevelTier();
        userData.overallTierTally = GetOverallTierTally();
        userData.consecutiveFailCount = GetConsecutiveFailCount();
        userData.facebookConnected = false;
        userData.planetName = GetMapId();
        userData.notificationsNotPrompted = false;
        userData.notificationsRejected = false;
        userData.notificationsAccepted = false;
        userData.lastLevel = GetLastLevel();
        return userData;
    }

    private int GetCoinsByCurrencyName(string currencyName) {
        int balanceCurrencyType = 0;
        switch (currencyName)
        {
            case VIRTUAL_HARD_CURRENCY_NAME:
                balanceCurrencyType = GetHardCoins();
                break;
            case VIRTUAL_SOFT_CURRENCY_NAME:
                balanceCurrencyType = GetSoftCoins();
                break;
            default:
                break;
        }
        return balanceCurrencyType;
    }

    private int GetHardCoins()
    {
        return GetMemoryCard().currency.GetHardCoins();
    }

    private int GetSoftCoins()
    {
        return GetMemoryCard().currency.GetSoftCoins();
    }

    private int GetTotalPowerUpsBalance() {
        Dictionary<string, int> powerUps = GetPowerUpsBalance();
        if (powerUps == null) {
            return 0;
        }
        int totalPowerUps = 0;
        foreach(int powerUp in powerUps.Values)
        {
            totalPowerUps += powerUp;
        }
        return totalPowerUps;
    }

    private Dictionary<string, int> GetPowerUpsBalance()
    {
        Dictionary<string, int> powerUpsBalance = new Dictionary<string, int>();
        List<PowerUp> powerUps = GetMemoryCard().items.powerUps.GetAllPowerUps();
        if (powerUps == null) {
            return null;
        }
        PowerUp powerUp;
        for (int i = 0; i < powerUps.Count; i++)
        {
            powerUp = powerUps[i];
            powerUpsBalance.Add(powerUp.name, powerUp.quantity);
        }
        return powerUpsBalance;
    }

    private int GetMaxLevel() {
        return GetMemoryCard().analytics.MaxLevelPlaying;
    }

    private int GetMaxLevelTier() {
        return GetLevelPlayingTier(GetMaxLevel());
    }

    private int GetLastLevel() {
        return GetMemoryCard().analytics.LastLevelPlaying;
    }

    private int GetOverallTierTally() {
        return GetMemoryCard().analytics.OverallTierTally;
    }

    private int GetLastLevelTier() {
        return GetLevelPlayingTier(GetLastLevel());
    }

    private int GetConsecutiveFailCount() {
        return GetMemoryCard().analytics.ConsecutiveFailCount;
    }

    private string GetMapId() {
        string chapterName = GetMemoryCard().user.GetCurrentMap();
        string mapId = null;
        ChapterConversion chapterConversion = GetChapterConversion(chapterName);
        if (chapterConversion != null) {
            mapId = chapterConversion.mapId;
        }
        if (!string.IsNullOrEmpty(mapId)) {
            return mapId;
        }
        return chapterName;
    }

    private int GetDifficulty() {
        return (int)GetBlackBoard().Difficulty;
    }

    private string GetPlayerId()
    {
        return analyticsManager.GetUserId();
    }

    private int GetMovesRemaining() {
        if (!Match3Manager.IsInstanceValid) {
            return -1;
        }
        LoseMoves loseMoves = Match3Manager.Instance.LoseCondition as LoseMoves;
        if (loseMoves == null) {
            return -1;
        }
        return loseMoves.RemainingMoves;
    }

    private int GetPowerUpsUsed() {
        return powerUpsUsedInLevel;
    }

    private float GetObjectiveCompleted() {
        if (!Match3Manager.IsInstanceValid) {
            return 0;
        }
        MultipleWinConditions multipleWinConditions = Match3Manager.Instance.WinConditions as MultipleWinConditions;
        if (multipleWinConditions == null) {
            return 0;
        }
        AbstractWinCondition[] winConditions = multipleWinConditions.GetWinConditions();
        float objectiveCompleted = 1;
        float c;
        AbstractWinCondition wc;
        for (int i = 0; i < winConditions.Length; i++) {
            wc = winConditions[i];
            if (wc == null) {
                continue;
            }
            c = wc.CalculateObjectiveProgress();
            if (c <= objectiveCompleted) {
                objectiveCompleted = c;
            }
        }
        return objectiveCompleted;
    }

    private int GetStepElapsetTime() {
        return Mathf.RoundToInt((Time.time - stepElapsedInit) / 60);
    }

    private string GetCurrentLocation()
    {
        return UnityEngine.SceneManagement.SceneManager.GetSceneAt(UnityEngine.SceneManagement.SceneManager.sceneCount - 1).name;
    }

    private string GetLastScreenName()
    {
        return lastScreenName;
    }

    private ProductInfo GetLastProductInfoPurchased() {
        string paymentId = GetLastPaymentIdPurchased();
        if (string.IsNullOrEmpty(paymentId)) {
            return null;
        }
        return DordaTo.Instance.paymentsManager.GetProductInfo(paymentId);
    }

    private string GetLastPaymentIdPurchased() {
        return DordaTo.Instance.paymentsManager.LastSuccessAppStorePaymentId;
    }

    private string GetCategoryForVirtualPayment(string virtualItemId) {
        VirtualPaymentConfig vpConfig = DordaTo.Instance.paymentsManager.GetVirtualProductConfig(virtualItemId);
        if (vpConfig == null) {
            return string.Empty;
        }
        return vpConfig.category;
    }

    private string GetCurrencyForVirtualPayment(string virtualItemId) {
        VirtualPaymentConfig vpConfig = DordaTo.Instance.paymentsManager.GetVirtualProductConfig(virtualItemId);
        if (vpConfig == null) {
            return string.Empty;
        }
        return GetCurrencyForVirtualCurrenyType(vpConfig.currencyType);
    }

    private string GetCurrencyForVirtualCurrenyType(VirtualPaymentCurrencyType currencyType) {
        string currencyName = string.Empty;
        switch (currencyType)
        {
            case VirtualPaymentCurrencyType.HARD_CURRENCY:
                currencyName = VIRTUAL_HARD_CURRENCY_NAME;
                break;
            case VirtualPaymentCurrencyType.SOFT_CURRENCY:
                currencyName = VIRTUAL_SOFT_CURRENCY_NAME;
                break;
            default:
                break;
        }
        return currencyName;
    }

    private string GetSoftGateId(string chapterName, int levelNumber) {
        return "gate_" + chapterName + "_" + levelNumber;
    }

    private string GetAppStoreId()
    {
        string appStoreId = APP_STORE_ID_UNKNOWN;
#if UNITY_IOS
        appStoreId = APP_STORE_ID_APPLE;
#elif UNITY_ANDROID
		appStoreId = APP_STORE_ID_GOOGLE;
#endif
return appStoreId;
    }

    private string GetCurrentSceneContextType()
    {
        string sceneContextName;
        SceneContextType sceneContextEnum = GetCurrentSceneContextTypeEnum();
        if (sceneContextEnum == SceneContextType.NONE) {
            sceneContextName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }
        else {
            sceneContextName = sceneContextEnum.ToString().ToLower();
        }
        return sceneContextName;
    }

    private SceneContextType GetCurrentSceneContextTypeEnum()
    {
        if (MapFSM.IsInstanceValid) {
            return SceneContextType.MAP;
        }
        if (Match3Manager.IsInstanceValid) {
            return SceneContextType.LEVEL;
        }
        return SceneContextType.NONE;
    }

    private int GetMissionOrderIdForMissionId(string missionId)
    {
        return DordaTo.Instance.missionsManager.GetMissionOrderId(missionId);
    }

    private string GetCharacterNameForMissionId(string missionId) {
        return DordaTo.Instance.missionsManager.GetCharacterNameForMissionId(missionId);
    }

    private int GetCharacterLevel(string characterName, string chapterName)
    {
        return DordaTo.Instance.missionsManager.GetCurrentCharacterLevel(characterName, chapterName) + 1;
    }

    #endregion

    #region Handlers

    private void HandleOnDordaToReady()
    {
        DordaTo.OnDordaToReady -= HandleOnDordaToReady;
        dordaToReady = true;
    }

    private void HandleOnBlackBoardReady()
    {
        BlackBoard.OnBlackBoardReady -= HandleOnBlackBoardReady;
        blackBoardReady = true;
    }

    private void HandleOnCurrencyControllerDestroy()
    {
        currencyController.OnCurrencyControllerDestroy -= HandleOnCurrencyControllerDestroy;
        SendEndSession();
    }

    private void HandleOnSWMemoryCardDestroy() {
        memoryCard.OnSWMemoryCardDestroy -= HandleOnSWMemoryCardDestroy;
        SendEndSession();
    }

    private void HandleOnBlackBoardDestroyed()
    {
        BlackBoard.OnBlackBoardDestroyed -= HandleOnBlackBoardDestroyed;
        SendEndSession();
    }

    private void HandleOnLevelLoaded() {
        powerUpsUsedInLevel = 0;
        SetStepElapsedTimeInit();
        SetLastLevel();
        SetLastLevelTier();
        SetMaxLevel();
        SendGameStart();
    }

    private void HandleOnWinGame()
    {
        SetOverallTierTally();
        SetLastLevelTierWin();
        ResetConsecutiveFailCount();
        SendGameSuccess();
        ManageStepTimingSending();
    }

    private void HandleOnSoftLoseGame()
    {
        SendGameSoftFail();
    }

    private void HandleOnLoseGame()
    {
        IncrementCounsecutiveFailCount();
        SendGameFail();
        ManageStepTimingSending();
    }

    private void HandleOnYesButtonClicked(WindowId windowId)
    {
        if (windowId == WindowId.QuitLevelPopup)
        {
            SendGameAbandon();
            ManageStepTimingSending();
        }
    }

    private void HandleOnLaunchedPowerUp(AbstractPowerUp obj) {
        SendPowerUpUsed(obj.powerUpKey);
        powerUpsUsedInLevel++;
    }

    private void HandleOnStoreOpened()
    {
        SendVisitStore();
    }

    private void HandleOnDroidPowerUpCharged(string arg1, string arg2)
    {
        SendPowerUpCharged(arg1 + "_" + arg2);
    }

    private void HandleOnWindowPreShow(Window window, bool forward)
    {
        if (ignoredWindowsIdForPageViewEvent != null && ignoredWindowsIdForPageViewEvent.Contains(window.WindowId))
        {
            return;
        }

        string screenName = window.WindowId.ToString();
        SendPageView(screenName);
    }

    private void HandleOnBack(WindowManager.BackResult result, WindowId lastWindowId, WindowId currentWindowId)
    {
        if (ignoredWindowsIdForPageViewEvent != null && ignoredWindowsIdForPageViewEvent.Contains(currentWindowId))
        {
            return;
        }

        string screenName = currentWindowId.ToString();
        SendPageView(screenName);
    }

    private void HandleOnDroidBayChangeState()
    {
        if (!DroidBayFSM.IsInstanceValid) {
            return;
        }
        if (DroidBayFSM.Instance.IsFsmInPlanetState())
        {
            droidBayScreenName = GetLastScreenName();
            SendPageView(GetMapId());
        }
        else if (DroidBayFSM.Instance.IsFsmInUnloadingState())
        {
            SendPageView(droidBayScreenName);
        }
    }

    private void HandleOnVirtualProductPurchased(string virtualPaymentId, int cost)
    {
        string currencyName = GetCurrencyForVirtualPayment(virtualPaymentId);
        string category = GetCategoryForVirtualPayment(virtualPaymentId);
        SendVirtualPurchase(virtualPaymentId, currencyName, cost);
        SendCurrencyUsed(virtualPaymentId, currencyName, category, cost);
    }

    private void HandleOnGiftHardCoins(int amount)
    {
        string currencyName = VIRTUAL_HARD_CURRENCY_NAME;
        SendVirtualCurrencyGiven(currencyName, amount);
        SendCurrencyEarned(currencyName, amount);
    }

    private void HandleOnGiftSoftCoins(int amount)
    {
        string currencyName = VIRTUAL_SOFT_CURRENCY_NAME;
        SendVirtualCurrencyGiven(currencyName, amount);
        SendCurrencyEarned(currencyName, amount);
    }

    private void HandleOnVirtualItemAdded(VirtualItemData.VirtualItemIds virtualItemId, int amount)
    {
        if (virtualItemId == VirtualItemData.VirtualItemIds.HARD_COIN)
        {
            SendCurrencyPurchased(VIRTUAL_HARD_CURRENCY_NAME, amount);
        }
        else if (virtualItemId == VirtualItemData.VirtualItemIds.SOFT_COIN)
        {
            SendCurrencyPurchased(VIRTUAL_SOFT_CURRENCY_NAME, amount);
        }

        if (virtualItemId == VirtualItemData.VirtualItemIds.MOVES)
        {
            SendPowerUpUsed(virtualItemId.ToString().ToLower());
            powerUpsUsedInLevel++;
        }
    }

    private void HandleOnPurchasedSoftGate(VirtualPaymentCurrencyType currencyType, string chapterName, int levelNumber, int cost)
    {
        string virtualPaymentId = GetSoftGateId(chapterName, levelNumber);
        string currencyName = GetCurrencyForVirtualCurrenyType(currencyType);
        string category = SOFT_GATE_CATEGORY;

        SendVirtualPurchase(virtualPaymentId, currencyName, cost);
        SendCurrencyUsed(virtualPaymentId, currencyName, category, cost);
    }

    private void HandlePurchaseSuccessfulEvent_Android(Prime31.GooglePurchase purchase)
    {
        SendIAPPurchase(purchase.productId, PAYMENT_QUANTITY, purchase.originalJson);
        if (logAnalytics)
        {
            Debug.Log("<color=yellow>[AnalyticsWrapperController] Add pending validation: " + purchase.productId + "</color>");
        }
        pendingValidations.Enqueue(purchase);
        VerifyPurchase();
    }

    private void VerifyPurchase()
    {
        if (!verifying && pendingValidations.Count > 0)
        {
            verifying = true;
            Prime31.GooglePurchase purchase = pendingValidations.Peek();
            if (logAnalytics)
            {
                Debug.Log("<color=yellow>[AnalyticsWrapperController] Verify purchase: " + purchase.productId + "</color>");
            }
            Dictionary<string, object> verificationParameters = new Dictionary<string, object>()
            {
                {"platform", "googlePlayV3"},
                {"appId", "YOUR_GOOGLE_PLAY_APP_ID"},
                {"signed-data", purchase.originalJson},
                {"signature", purchase.signature}
            };
            Cytera.DI.InAppPurchase.VerifyPurchase(verificationParameters);
        }
    }
    
    public void Receive(string responseFromLibrary)//Called from DIAndroid library when the verification result is finished
    {
        if (logAnalytics)
        {
            Debug.Log("<color=yellow>[AnalyticsWrapperController] Receive response for validation: " + responseFromLibrary + "</color>");
        }
        IDictionary<string, object> result = InAppPurchase.VerificationResult(responseFromLibrary);
        Prime31.GooglePurchase pendingProduct = pendingValidations.Dequeue();
        bool success = false;
        int errorCode = -1;
        if (result != null) {
            errorCode = int.Parse(result["code"].ToString());
            if (logAnalytics)
            {
                Debug.Log("<color=yellow>[AnalyticsWrapperController] Received result. code = " + errorCode + "</color>");
            }
            if (errorCode == INAPP_PURCHASE_VALID_RESULT_CODE || errorCode == INAPP_PURCHASE_SANDBOX_RESULT_CODE)
            {
                success = true;
            }
            else
            {
                Debug.LogError(string.Format("[IAP] - VerifyPurchaseResponse: {0}", result["code"].ToString()));
            }
        } else {
            Debug.LogError("[IAP] - VerifyPurchaseResponse: Null Response");
        }
        SendIAPReceiptValidation(success, pendingProduct.productId, pendingProduct.orderId, errorCode);
        verifying = false;
        VerifyPurchase();
    }

    private void HandlePurchaseSuccessfulEvent_UnityEditor(string paymentId)
    {
        SendIAPPurchase(paymentId, PAYMENT_QUANTITY, string.Empty);
    }

    private void HandleOnRateShowed()
    {
        SendAdRateAction(AD_ACTION_IMPRESSION);
    }

    private void HandleOnRateClicked()
    {
        SendAdRateAction(AD_ACTION_CLICK);
    }

    private void HandleKochavaAttributionCallback(string data)
    {
        string referrerId = DEFAULT_REFERRERID;

        if (!string.IsNullOrEmpty(data) && data != "false")
        {
            KochavaAttributionData attributionData = JsonFx.Json.JsonReader.Deserialize<KochavaAttributionData>(data);
            if (attributionData != null && !string.IsNullOrEmpty(attributionData.network) && !string.IsNullOrEmpty(attributionData.campaign))
            {
                referrerId = attributionData.network + "." + attributionData.campaign;
            }
        }

        analyticsManager.UpdateUserAdcquisition(referrerId);
    }

    private void HandleResourcesUpdatedCallback()
    {
        SwrveSDK sdk = DordaTo.Instance.analyticsController.analyticsManager.analyticsSwerve.SDK;
        if (DebugController.IsInstanceValid && DebugController.Instance.ShowLogs("Analytics"))
        {
            Debug.Log("[AnalyticsWrapperController] UserResources: ");
            Prime31.Utils.logObject(sdk.ResourceManager.UserResources);
        }

        string groupId, uid, description;
        int control, variant;
        foreach (KeyValuePair<string, Swrve.ResourceManager.SwrveResource> entry in sdk.ResourceManager.UserResources)
        {
            entry.Value.Attributes.TryGetValue(RES_ATT_PARAM_GROUP, out groupId);
            entry.Value.Attributes.TryGetValue(RES_ATT_PARAM_UID, out uid);
            entry.Value.Attributes.TryGetValue(RES_ATT_PARAM_DESC, out description);

            if (!GetABTestInfo(groupId, out control, out variant))
            {
                continue;
            }
            SendTestImpression(control, uid, variant, description);
        }
    }

    private void HandleSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        currentSceneName = scene.name;
    }

    private void HandleOnActivateMission(List<string> missionIds)
    {
        SendMissionsActivate(missionIds);
    }

    private void HandleOnCollectedTile(string missionId)
    {
        SendMissionsProgress(missionId);
    }

    private void HandleOnCompletedMission(List<string> missionIds)
    {
        SendMissionsCompleted(missionIds);
    }

    private void HandleOnCollectReward(string missionId)
    {
        SendMissionsRewardCollected(missionId);
    }

    private void HandleOnCharacterLevelUp(string characterName, string missionId) {
        SendCharacterLevelUp(characterName, missionId);
    }

    private void HandleOnAssetBundleDownloaded(string dlcId)
    {
        SendCompleteDLC(dlcId);
    }

    private void HandleOnAssetBundleError(string dlcId, string reason)
    {
        SendFailDLC(dlcId, reason);
    }

    private void HandleOnAssetBundleView(string dlcId)    {
        SendViewDLC(dlcId);
    }

    private void HandleOnAssetBundleInitialized(string dlcId)
    {
        SendInitiateDLC(dlcId);
    }

    #endregion

    #region MISC

    private void SetMaxLevel() {
        int lastLevel = GetLastLevel();
        int maxLevel = GetMaxLevel();
        if (lastLevel > maxLevel) {
            GetMemoryCard().analytics.MaxLevelPlaying = lastLevel;
        }
    }

    private void SetLastLevel() {
        string chapterName = GetBlackBoard().chapterName;
        int levelNumber = GetBlackBoard().LevelNumber;
        int level;
        ChapterConversion chapterConversion = GetChapterConversion(chapterName);
        if (chapterConversion != null) {
            level = chapterConversion.GetLevelConversion(levelNumber);
            if (level < 0) {
                level = levelNumber;
            }
        }
        else {
            level = levelNumber;
        }
        GetMemoryCard().analytics.LastLevelPlaying = level;
    }

    private void SetLastLevelTier() {
        SetLevelPlayingTier(GetLastLevel(), GetDifficulty());
    }

    private void SetLevelPlayingTier(int level, int difficulty) {
        string chapterName = GetBlackBoard().chapterName;
        string coreMemorielId = CAMPAIGN_ID;
        GetMemoryCard().analytics.SetLevelPlayingTier(chapterName, coreMemorielId, level, difficulty);
    }

    private int GetLevelPlayingTier(int level) {
        string chapterName = GetBlackBoard().chapterName;
        string coreMemorielId = CAMPAIGN_ID;
        return GetMemoryCard().analytics.GetLevelPlayingTier(chapterName, coreMemorielId, level);
    }

    private void IncrementCounsecutiveFailCount() {
        GetMemoryCard().analytics.ConsecutiveFailCount++;
    }

    private void ResetConsecutiveFailCount() {
        GetMemoryCard().analytics.ConsecutiveFailCount = 0;
    }

    private void SetStepElapsedTimeInit() {
        stepElapsedInit = Time.time;
    }

    private void SetLastScreen(string screenName)
    {
        lastScreenName = screenName;
    }

    private int GetLastLevelTierWin() {
        return GetLevelWinTier(GetLastLevel());
    }

    private void SetLastLevelTierWin() {
        SetLevelWinTier(GetLastLevel(), GetDifficulty());
    }

    private void SetLevelWinTier(int level, int difficulty) {
        string chapterName = GetBlackBoard().chapterName;
        string coreMemorielId = CAMPAIGN_ID;
        GetMemoryCard().analytics.SetLevelWinTier(chapterName, coreMemorielId, level, difficulty);
    }

    private int GetLevelWinTier(int level) {
        string chapterName = GetBlackBoard().chapterName;
        string coreMemorielId = CAMPAIGN_ID;
        return GetMemoryCard().analytics.GetLevelWinTier(chapterName, coreMemorielId, level);
    }

    private void SetOverallTierTally() {
        int lastLevelWinTier = GetLastLevelTierWin();
        if (lastLevelWinTier != MAX_DIFFICULTY) {
            IncrementOverallTierTally();
            SendPlayerInfo();
        }
    }

    private void IncrementOverallTierTally() {
        GetMemoryCard().analytics.OverallTierTally++;
    }

    private bool ExecutedLevelStepTiming() {
        int level = GetLastLevel();
        string chapterName = GetBlackBoard().chapterName;
        string coreMemorielId = CAMPAIGN_ID;
        int difficulty = GetDifficulty();
        return GetMemoryCard().analytics.IsExecutedStepTiming(chapterName, coreMemorielId, level, difficulty);
    }

    private void SetLevelStepTiming() {
        int level = GetLastLevel();
        string chapterName = GetBlackBoard().chapterName;
        string coreMemorielId = CAMPAIGN_ID;
        int difficulty = GetDifficulty();
        GetMemoryCard().analytics.SetExecutedStepTiming(chapterName, coreMemorielId, level, difficulty);
    }

    private string GetMissionType(string missionId)
    {
        if (string.IsNullOrEmpty(missionId))
        {
            return string.Empty;
        }
        ObnoNex.Missions.Data.CharacterLevelMissionData missionData = DordaTo.Instance.missionsManager.missionsDataController.GetMissionData(missionId);
        if (missionData == null)
        {
            return string.Empty;
        }
        string missionType = string.Empty;
        switch (missionData.type)
        {
            case ObnoNex.Missions.Data.CharacterLevelMissionType.PROGRESS:
                missionType = MISSION_TYPE_PROGRESSION;
                break;
            case ObnoNex.Missions.Data.CharacterLevelMissionType.COLLECT:
                missionType = MISSION_TYPE_COLLECT;
                break;
            default:
                break;
        }
        return missionType;
    }

    private float GetCollectMissionTilePercentageType(string missionId)
    {
        if (string.IsNullOrEmpty(missionId))
        {
            return 0f;
        }
        ObnoNex.Missions.Data.CharacterLevelCollectTileMissionData missionData = DordaTo.Instance.missionsManager.missionsDataController.GetMissionData(missionId) as ObnoNex.Missions.Data.CharacterLevelCollectTileMissionData;
        if (missionData == null)
        {
            return 0f;
        }

        //Progress
        int collectedTilesTotal = 0;
        List<ObnoNex.Missions.Data.CollectTileData> collectedTilesCount = missionData.tileTypesCollected;
        ObnoNex.Missions.Data.CollectTileData tileData;
        for (int i = 0; i < collectedTilesCount.Count; i++) {
            tileData = collectedTilesCount[i];
            collectedTilesTotal += tileData.count;
        }
        
        //Total
        int tilesToCollectTotal = 0;
        List<ObnoNex.Missions.Data.CollectTileData> tilesToCollectCount = missionData.tileTypesToCollect;
        for (int i = 0; i < tilesToCollectCount.Count; i++) {
            tileData = tilesToCollectCount[i];
            tilesToCollectTotal += tileData.count;
        }

        if (tilesToCollectTotal == 0) {
            return 0;
        }
        return (float)collectedTilesTotal / (float)tilesToCollectTotal;
    }

    private string GetCurrentMissionTileId()
    {
        string collectTileMissionId = DordaTo.Instance.missionsManager.GetCurrentCollectMissionId();

        if (string.IsNullOrEmpty(collectTileMissionId))
         {
            return "NULL";
        }

        return GetMissionOrderIdForMissionId(collectTileMissionId).ToString();
    }

    private ChapterConversion GetChapterConversion(string chapterName) {
        for (int i = 0; i < chaptersConversions.Length; i++) {
            if (chaptersConversions[i].chapterName == chapterName) {
                return chaptersConversions[i];
            }
        }
        return null;
    }
    #endregion
}
