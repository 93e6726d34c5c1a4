/*
 * Enums that identify and describe windows: a category, a dialog context, a numbered window id,
 * and whether a window is a navigation window or a popup. WindowId and WindowType are marked
 * Serializable, and stored fields hold their numbers, so new ids belong at the end with fresh
 * values.
 */
using System;

/// <summary>
/// All is 3, the bitwise OR of Specific 1 and Connected 2, although the enum carries no Flags
/// attribute.
/// </summary>
public enum WindowCategory
{
    None = 0,
    Specific = 1,
    Connected = 2,
    All = 3,
}

/// <summary>
/// None at 0 is the default; the dialog contexts follow from 1 to 9 with no gaps.
/// </summary>
public enum WindowContext
{
    None = 0,
    Dialog_ExitApp = 1,
    DialogOk_PowerUpBought = 2,
    Dialog_QuitLevel = 3,
    Dialog_NoPossibleMatchedFound = 4,
    Dialog_QuitApp = 5,
    Lose_QuitLevel = 6,
    Lose_OutOfMoves = 7,
    Dialog_RetryLevel = 8,
    UI_Android = 9,
}

/// <summary>
/// Ids run without gaps from None at 0 to BoxUptwoLevel0TutorialPopup at 75. Reusing or renumbering
/// a value would change which window any saved value points to.
/// </summary>
[Serializable]
public enum WindowId
{
    None = 0,
    HomeMain = 1,
    FacebookLogin = 2,
    OptionsPopup = 3,
    AgeConfirmMain = 4,
    DroidBayMain = 5,
    HelpFriendsPopup = 6,
    DailyRewardPopup = 7,
    ShopPopup = 8,
    MoreLivesPopup = 9,
    AlbumPopup = 10,
    MessagesPopup = 11,
    LiveEventPopup = 12,
    PausePopup = 13,
    ObjectivePopup = 14,
    DroidInfo = 15,
    RewardsPopup = 16,
    FreeFallPopup = 17,
    LevelInfoPopup = 18,
    GameMain = 19,
    Empty = 20,
    WinPopup = 21,
    LosePopup = 22,
    ChargeDroidPowerUpPopup = 23,
    HeroicMemoryInfoPopup = 24,
    SoftLosePopup = 25,
    TutorialPopup = 26,
    MapTutorialPopup = 27,
    DialogPopup = 28,
    GenericInfoPopup = 29,
    C3POTutorialPopup = 30,
    BoxUpTutorialPopup = 31,
    BoxDownTutorialPopup = 32,
    InAppNotify = 33,
    AboutPopup = 34,
    BoxUptwoTutorialPopup = 35,
    BuyBoosterPopup = 36,
    DialogOkPopup = 37,
    QuitLevelPopup = 38,
    RatePopup = 39,
    ConnectionLostPopup = 40,
    LevelInfoPopup_FB = 41,
    LevelInfoPopup_simple = 42,
    C3POTutorialPopup_alternative = 43,
    PowerUpUnlockedPopup = 44,
    MemoryUnlockedPopup = 45,
    MemoryLockedPopup = 46,
    PowerUpAchievePopup = 47,
    BuzzsawUnlockPopup = 48,
    LaserCanonUnlockPopup = 49,
    BB8UnlockPopup = 50,
    BlasterAchievePopup = 51,
    BuzzsawAchievePopup = 52,
    LaserCanonAchievePopup = 53,
    BB8AchievePopup = 54,
    ComingSoonPopup = 55,
    HowToPlayPopup = 56,
    MissionsPopup = 57,
    CharacterDetailPopup = 58,
    CharacterProgressPopup = 59,
    BuySoftCoinPopup = 60,
    NextPlanetPopup = 61,
    CharacterDialoguePopup = 62,
    CharacterTutorialPopup = 63,
    BackgroundPopup = 64,
    BoxMiddleTutorialPopup = 65,
    Splash = 66,
    SoftLosePopupConsumable = 67,
    LoseMissionExpertPopup = 68,
    MissionCyclePopup = 69,
    BundlePromotionPopup = 70,
    BottomBannerPopup = 71,
    IconBannerPopup = 72,
    InterstitialPopup = 73,
    DataConflictPopup = 74,
    BoxUptwoLevel0TutorialPopup = 75,
}

/// <summary>
/// Navigation is 0, so an unset field counts as a navigation window, not a popup.
/// </summary>
[Serializable]
public enum WindowType
{
    Navigation = 0,
    Popup = 1,
}
