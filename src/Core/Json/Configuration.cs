/*
 * Defines the serializable data shapes for the game configuration, rooted at Configuration, which
 * groups one object or list per area such as settings, store, items, FTUE, tutorials and asset
 * bundles. Store, Tutorials and SwrvePromotionConf each wrap one of these section types and keep
 * the object they are given rather than a copy. Header, Space, Range and HideInInspector only
 * shape how fields appear in Unity's Inspector, while the field names are the keys Unity's
 * serializer stores data under. The only behaviour lives in the two notification classes, which
 * resolve stored strings as localization keys through the DordaTo singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.FTUESystem;
using ElmeNex;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

namespace Core.Json
{
    [System.Serializable]
    public class Configuration
    {
        [Space(5)]
        public int version;

        [Space(5)]
        public SettingsDataJson settings;
        [Space(5)]
        public InitialDataJson initialData;
        [Space(5)]
        public ItemsDataJson itemsData;
        /// <summary>
        /// Store's header setters write back into the StoreDataJson they are given, so an instance
        /// shared with a Store changes along with it.
        /// </summary>
        [Space(5)]
        public StoreDataJson storeData;
        /// <summary>
        /// SwrvePromotionConf edits the list it is given in place, so promotions it adds or clears
        /// show up in whichever list was passed to it.
        /// </summary>
        [Space(5)]
        public List<SwrvePromotionJson> swrvePromotions;
        [Space(5)]
        public AnalyticsDataJson analyticsData;
        [Space(5)]
        public FTUEJson ftueData;
        [Space(5)]
        public CharactersJson characters;
        [Space(5)]
        public TutorialsDataJson tutorialsData;
        [Space(5)]
        public AssetsBundleJson assetBundles;
        [Space(5)]
        public ProgressionDataJson progression;
        [Space(5)]
        public MissionsDataJson missions;
    }

    [System.Serializable]
    public class FTUEJson
    {
        [Header("INFO: The levels are inclusive")]
        public List<FTUEGameTweak> ftueGameTweaks;

        [Space(5)]
        public List<FTUEProgressionTweak> ftueProgressionTweaks;
    }

    [System.Serializable]
    public class FTUEGameTweak
    {
        /// <summary>
        /// Picks the game condition; parameters and validationData are stored as given, and nothing
        /// in this class parses them.
        /// </summary>
        public GameFTUE.FTUEGameCondition gameCondition;
        public string[] parameters;
        public ValidationData validationData;
    }

    [System.Serializable]
    public class FTUEProgressionTweak
    {
        public ProgressionFTUE.FTUEProgressionCondition progressionCondition;
        public string[] parameters;
        public ValidationData validationData;
        public bool blockMapFlow;
    }

    /// <summary>
    /// Nothing here enforces consistency between the flags: isOnlyOne, isUntil and isRanged can all
    /// be true at once, and fromLevel is stored whether or not isRanged is set.
    /// </summary>
    [System.Serializable]
    public class ValidationData
    {
        public string chapterName;
        public int levelNumber;
        [Space(5)]
        public bool isOnlyOne;
        public bool isUntil;
        public bool isRanged;
        public int fromLevel;
        public bool onlyAfterLastLevel;
        public bool onlyAfterWinLastLevel;
    }

    [System.Serializable]
    public class ProgressionDataJson
    {
        /// <summary>
        /// Values are kept per tier, normal and expert, and nothing here links a paired field to
        /// its partner.
        /// </summary>
        [Space(5)]
        [Header("SoftCoins Default Rewards")]
        public int normalSoftCoinsRewards;
        public int expertSoftCoinsRewards;

        [Space(5)]
        [Header("HardCoins Default Rewards")]
        public int normalHardCoinsRewards;
        public int expertHardCoinsRewards;

        [Space(5)]
        [Header("Moves Default Offsets")]
        public int normalMovesOffset;
        public int expertTierMovesOffset;

        [Space(5)]
        [Header("Characters Default Offsets")]
        public int expertTierCharactersOffset;

        [Header("Colors of board backgrounds")]
        public List<BackgroundColors> backgroundColors;

        /// <summary>
        /// An array, unlike the neighbouring lists; each entry names its previous and next chapter
        /// as plain strings, with no check that they exist.
        /// </summary>
        [Header("Chapter order")]
        public ChapterSettings[] chapterSettings;


        [Space(5)]
        [Header("Nodes position in Map")]
        public List<MapNodesSetting> mapNodesSettings;
    }

    [System.Serializable]
    public class BonusLevelInfo
    {
        public string name;
        public string planet;
        public string description;
        public int missionNumber;
        public int coolDown;
        public List<RewardLootlInfo> rewardLoot;

        /// <summary>
        /// HideInInspector hides family in the Inspector, but Unity still serializes it. New
        /// instances start as Mission, and stored data can still overwrite that.
        /// </summary>
        [HideInInspector]
        public FamilyRewards family = FamilyRewards.Mission;
    }

    [System.Serializable]
    public class RewardLootlInfo
    {
        public List<MissionReward> rewards;
    }

    [System.Serializable]
    public class BackgroundColors
    {
        public string name;

        /// <summary>
        /// Range limits only the Inspector slider; deserialized values are not clamped by it, so a
        /// stored 1.5 stays 1.5.
        /// </summary>
        [Range(0, 1)]
        public float r;
        [Range(0, 1)]
        public float g;
        [Range(0, 1)]
        public float b;
        [Range(0, 1)]
        public float a;
    }

    [System.Serializable]
    public class ChapterSettings
    {
        public string name;
        public string previousChapterCompleted;
        public string nextChapter;
        public bool isComingSoon;
    }

    [System.Serializable]
    public class MapNodesSetting
    {
        public string name;
        public float baseDistance;
        public float cameraStart;
        public float cameraEnd;
        public float maxPathLength;
        /// <summary>
        /// Each node position carries a distance, a position, a rotation and a separate node
        /// position, all as plain floats.
        /// </summary>
        public List<MapNodePosition> nodesPosition;
    }

    [System.Serializable]
    public class MapNodePosition
    {
        public float distance;
        public float xPos;
        public float yPos;
        public float zPos;
        public float xRot;
        public float yRot;
        public float zRot;
        public float xNodePos;
        public float yNodePos;
        public float zNodePos;
    }

    /// <summary>
    /// The field names, including the capitalised MaxLives group and the spelling of
    /// ItemsQuanitityToImageSettings, are the serialized keys, so renaming one leaves previously
    /// stored values unread.
    /// </summary>
    [System.Serializable]
    public class SettingsDataJson
    {
        [Header("Download Settings")]
        public int bundlesSize;

        [Header("User Settings")]
        public int MaxLives;
        public int RegenerationTimeInSeconds;
        public int CostOfLifeRefill;

        [Space(5)]
        [Header("SoftCoins Default Rewards")]
        public int oldSavedGameDefaultSoftCoins;

        [Header("Match3 Settings")]
        public Match3Settings match3Settings;

        [Header("Image Settings")]
        public AtlasImageSettings[] atlasImageSettings;
        public ItemsQuantityToImageSettings[] ItemsQuanitityToImageSettings;
        public AtlasTileSettings[] atlasTileSettings;
        public AtlasColorSettings[] atlasColorSettings;

        [Header("Rate Settings")]
        public RateSettings rateSettings;

        [Header("Local Notification Settings")]
        public LocalNotificationSettings localNotificationSettings;

        [Header("Tips Settings")]
        public TipsSettings tipSettings;

        [Header("Coming soon Settings")]
        public ComingSoonSettings comingSoonSettings;

        [Header("Gate Settings")]
        public float timeUntilBuyWithHardCoins;
        public float costToBuyWithHardCoins;
        /// <summary>
        /// Stored as a list of time and cost pairs, with no ordering or uniqueness enforced here.
        /// </summary>
        public List<TimeCostGateJson> costHardCoinsPerTime;
        public int blockOfMinutesAfterLimit;
        public int costPerBlock;

        [Header("Mission Settings")]
        public bool autoOpenMissionsPopup;
    }

    [System.Serializable]
    public class TimeCostGateJson
    {
        public int time;
        public int cost;
    }

    [System.Serializable]
    public class AssetsBundleJson
    {
        /// <summary>
        /// Each bundle entry pairs a name with a size; the lists below hold names as plain strings,
        /// and nothing here checks them against these bundles.
        /// </summary>
        [Space(5)]
        public List<BundleDataJson> bundlesToDownload;

        [Space(5)]
        public List<string> charactersExcludedFromBundles;
        [Space(5)]
        public List<string> AtlasExcludedFromBundles;
        [Space(5)]
        public List<SoundManagerFabric.AudioAssetData> SFXBundles;
        [Space(5)]
        public List<string> TutorialsExcludedFromBundles;
        [Space(5)]
        public List<string> LayoutsExcludedFromBundles;
        [Space(5)]
        public List<string> RewardsExcludedFromBundles;
        [Space(5)]
        public List<string> prefabsExcludedFromBundles;
        /// <summary>
        /// Each planet entry gives the chapter and level that unlock it plus the bundle names it
        /// needs.
        /// </summary>
        [Space(5)]
        public List<BundlesPerPlanet> bundlesPerPlanets;
    }

    #region Bundles per planet

    [System.Serializable]
    public class BundlesPerPlanet
    {
        public string name;
        public string chapterToUnlock;
        public int levelNumberToUnlock;
        public string[] bundlesNeeded;
    }

    #endregion

    [System.Serializable]
    public class BundleDataJson
    {
        public string name;
        /// <summary>
        /// Kept as long, so values above int.MaxValue (2,147,483,647) still fit.
        /// </summary>
        public long size;
    }

    [System.Serializable]
    public class TipsSettings
    {
        public List<string> scenesToIgnoreReset;
    }

    [System.Serializable]
    public class Match3Settings
    {
        [Header("Score System")]
        public float multiplierWait;
        public int maxMultiplier;
    }

    [System.Serializable]
    public class AtlasImageSettings
    {
        public string name;
        public string spriteName;
    }

    [System.Serializable]
    public class AtlasTileSettings
    {
        /// <summary>
        /// The attribute does not change the stored type: the serialized value is an int.
        /// </summary>
        [TileType]
        public int tile;
        public string spriteName;
    }

    [System.Serializable]
    public class AtlasColorSettings
    {
        /// <summary>
        /// Like tile above, stored as an int whatever the attribute adds.
        /// </summary>
        [Colors]
        public int color;
        public string spriteName;
    }
    [System.Serializable]
    public class ItemsQuantityToImageSettings
    {
        public string name;
        public int quantity;
        public string key;
    }
    /// <summary>
    /// Holds one store app id per platform as plain strings next to the level, day, version and win
    /// thresholds; nothing here validates them.
    /// </summary>
    [System.Serializable]
    public class RateSettings
    {
        public int minLevel;
        public int minDaysToShow;
        public int minVersion;
        public int levelsWinThreshold;

        public string iosAppId;
        public string androidAppId;
        public string amazonAppId;
    }

    [System.Serializable]
    public class LocalNotificationSettings
    {
        /// <summary>
        /// A localization key, not display text; GetNotificationsTitle turns it into text.
        /// </summary>
        public string notificationsTitle;

        /// <summary>
        /// Declared with the derived type, so each entry serializes its days field along with the
        /// base notification fields.
        /// </summary>
        public List<TemporizedLocalNotificationData> temporizedNotifications;

        public LocalNotificationData livesRefilledNotification;
        public LocalNotificationData gateUnlockNotification;

        /// <summary>
        /// Treats notificationsTitle as a localization key and resolves it at call time, so it
        /// needs the DordaTo singleton and its localization to be ready.
        /// </summary>
        public string GetNotificationsTitle()
        {
            return Singleton<DordaTo>.Instance.localization.Get(notificationsTitle);
        }
    }

    [System.Serializable]
    public class LocalNotificationData
    {
        public string id;
        /// <summary>
        /// A localization key resolved by GetMessage; formatSources and repetitionType are stored
        /// alongside it but are not used by this class.
        /// </summary>
        public string message;
        public List<LocalNotificationFormatSourceType> formatSources;
        public LocalNotificationRepetitionType repetitionType;

        /// <summary>
        /// Treats message as a localization key, resolved on each call through DordaTo.
        /// </summary>
        public string GetMessage()
        {
            return Singleton<DordaTo>.Instance.localization.Get(message);
        }
    }

    /// <summary>
    /// Adds only days; id, message, formatSources, repetitionType and GetMessage are inherited
    /// unchanged.
    /// </summary>
    [System.Serializable]
    public class TemporizedLocalNotificationData : LocalNotificationData
    {
        public int days;
    }

    [System.Serializable]
    public class ComingSoonSettings
    {
        public string chapterName;
        public int levelNumber;
    }


    [System.Serializable]
    public class InitialDataJson
    {
        /// <summary>
        /// Starting balances as plain ints, with no lower bound enforced here.
        /// </summary>
        public int softCoins;
        public int hardCoins;
        [Space(5)]
        public List<InitialPowerUp> powerUps;
    }

    [System.Serializable]
    public class InitialPowerUp
    {
        public string name;
        /// <summary>
        /// Matched by name; initialAmmount keeps that spelling as its serialized key.
        /// </summary>
        public int initialAmmount;
    }

    [System.Serializable]
    public class ItemsDataJson
    {
        [Space(5)]
        public List<ItemReward> itemRewards;
        [Space(5)]
        public List<BasicItemDataJson> powerUps;
        [Space(5)]
        public List<BoxesJson> boxes;
    }

    [System.Serializable]
    public class ItemReward
    {
        public string name;
        /// <summary>
        /// An integer hard-coin value, so fractional amounts cannot be stored.
        /// </summary>
        public int valueInHardCoins;
        public FamilyRewards family;
    }

    [System.Serializable]
    public class BoxesJson
    {
        public string name;
        public string prefabName;
        public string assetBundle;
        public int ammount;
        public List<BoxVariant> boxVariant;
        /// <summary>
        /// Same pattern as BonusLevelInfo.family: hidden in the Inspector but still serialized,
        /// with Chest as the default.
        /// </summary>
        [HideInInspector]
        public FamilyRewards family = FamilyRewards.Chest;
    }
}
