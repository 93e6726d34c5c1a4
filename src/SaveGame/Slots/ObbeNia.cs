/*
 * Defines the serializable object graph that is written to and read from the save file. A root
 * slot holds header strings and one sub-slot per game area, alongside the small record types those
 * areas keep. Most constructors create their lists and sub-objects, so a new slot starts populated
 * rather than with null members.
 */
namespace SaveGame.Slots
{
    using System;
    using System.Collections.Generic;
    using ObnoNex.RewardsSystem;
    using UnityEngine;

    /// <summary>
    /// Root of the save. SWMemoryCard.SaveGame stamps the four strings, and a save whose version
    /// reads empty is routed through the upgrade path.
    /// </summary>
    [Serializable]
    public class ObbeNia
    {
        /// <summary>
        /// Space only changes the layout of the Unity inspector.
        /// </summary>
        [Space(5)]
        public string version;
        [Space(5)]
        public string deviceId;
        [Space(5)]
        public string saveGameCloudId;
        [Space(5)]
        public string date;

        [Space(5)]
        public UserSlot user;
        [Space(5)]
        public HealthSlot health;
        [Space(5)]
        public CurrencySlot currencies;
        /// <summary>
        /// Keyed by chapter; each list holds progression entries that are looked up by their name
        /// field.
        /// </summary>
        [Space(5)]
        public Dictionary<string, List<ProgressionSlot>> progression;
        [Space(5)]
        public List<PurchaseSlot> purchases;
        [Space(5)]
        public ItemsSlot items;
        [Space(5)]
        public List<InboxSlot> inbox;
        [Space(5)]
        public AnalyticsSlot analytics;
        [Space(5)]
        public TutorialsSlot tutorials;
        [Space(5)]
        public StoreSlot store;
        [Space(5)]
        public MissionsSlot missions;

        /// <summary>
        /// Creates every member, so a slot built here has no null areas.
        /// </summary>
        public ObbeNia()
        {
            user = new UserSlot();
            health = new HealthSlot();
            currencies = new CurrencySlot();
            progression = new Dictionary<string, List<ProgressionSlot>>();
            purchases = new List<PurchaseSlot>();
            items = new ItemsSlot();
            inbox = new List<InboxSlot>();
            analytics = new AnalyticsSlot();
            tutorials = new TutorialsSlot();
            store = new StoreSlot();
            missions = new MissionsSlot();
        }
    }

    [Serializable]
    public class MissionsSlot 
    {
        public List<CharacterMissionSlot>           charactersMissions;

        //Contains the id of all active missions that have been shown in screen
        public List<string>                         processedActiveMissionIds;
        //Contains the id of all completed missions that have been processed
        public List<string>                         processedCompletedMissionIds;

        //Contains the id of all missions that are collected/completed and already popped out
        public List<string>                         collectedMissionIds;

        //Contains the percentage progress and if the mission has been shown initially
        public List<CharacterMissionAnimationProgress>   characterMissionsAnimationProgress;

        //Contains the number of collected tiles/power ups per mission
        public List<MissionCollectTile> missionsTilesCollected;

        /// <summary>
        /// All six lists start empty.
        /// </summary>
        public MissionsSlot() {
            charactersMissions = new List<CharacterMissionSlot>();
            processedActiveMissionIds = new List<string>();
            processedCompletedMissionIds = new List<string>();
            collectedMissionIds = new List<string>();
            characterMissionsAnimationProgress = new List<CharacterMissionAnimationProgress>();
            missionsTilesCollected = new List<MissionCollectTile>();
        }

    }

    [Serializable]
    public class CharacterMissionSlot
    {
        public string characterName;
        public List<CharacterChapterMissionSlot> chapters;
        public List<string> activeChapters;

        /// <summary>
        /// Starts with empty chapter and active-chapter lists, and characterName stays null until
        /// it is set.
        /// </summary>
        public CharacterMissionSlot()
        {
            chapters = new List<CharacterChapterMissionSlot>();
            activeChapters = new List<string>();
        }
    }

    [Serializable]
    public class CharacterMissionAnimationProgress
    {
        public string                   animatedButtonMissionId;
        public float                    actualPercentageProgress;
        public bool                     hasShownInitialAppear;

        public CharacterMissionAnimationProgress() { }

        /// <summary>
        /// hasShownInitialAppear starts false for a newly tracked mission.
        /// </summary>
        public CharacterMissionAnimationProgress(string _id, float _percentageProgress)
        {
            animatedButtonMissionId     = _id;
            actualPercentageProgress    = _percentageProgress;
            hasShownInitialAppear       = false;
        }
    }

    [Serializable]
    public class CharacterChapterMissionSlot
    {
        public string chapterName;
        public bool wasUnlockedInDroidBay;
        public List<int> levelsAchievedXP;
        public List<string> dialoguesShownId;
        public bool wasLockedInAlbum;
        public bool wasUnlockedInAlbum;

        public CharacterChapterMissionSlot()
        {
            levelsAchievedXP = new List<int>();
            dialoguesShownId = new List<string>();
        }

        /// <summary>
        /// The given XP list is stored as it is, not copied, so later changes to it show in the
        /// slot. The chapter flags keep their false defaults.
        /// </summary>
        public CharacterChapterMissionSlot(string chapterName, List<int> levelsAchievedXP)
        {
            this.chapterName = chapterName;
            this.levelsAchievedXP = levelsAchievedXP;
            this.dialoguesShownId = new List<string>();
        }
    }

    [Serializable]
    public class MissionCollectTile 
    {
        public string missionId;
        public List<CollectTileSlot> previousTilesCollected;            //Contains the tiles achieved for that mission in the last round        
        public List<CollectTileSlot> tilesCollected;                    //Contains the total tiles achieved for that mission since was active

        /// <summary>
        /// Only tilesCollected is created here.
        /// </summary>
        public MissionCollectTile()
        {
            tilesCollected = new List<CollectTileSlot>();
        }
    }

    [Serializable]
    public class CollectTileSlot 
    {
        [TileTypeAttribute]
        public int tileType = 0;
        [ColorsAttribute]
        public int color = 0;
        public int count;

        public CollectTileSlot(){}
    }

    [Serializable]
    public class UserSlot
    {
        public int age;
        public string currentMap;
        public bool isAdult;
        public int timesBoot;
        public int totalWins;

        /// <summary>
        /// A default slot has age 0, while User.Deserialize falls back to 1 when the key is
        /// missing.
        /// </summary>
        public UserSlot()
        {
            age = 0;
            isAdult = false;
        }
    }

    [Serializable]
    public class HealthSlot
    {
        public int lives;
        public DateTime timeToRefill;
        public DateTime timeToEndOfInfiniteLives;

        /// <summary>
        /// Both times are set one day before the current UTC time, so a new slot starts with them
        /// already in the past.
        /// </summary>
        public HealthSlot()
        {
            lives = 0;
            timeToRefill = System.DateTime.UtcNow.AddDays(-1);
            timeToEndOfInfiniteLives = System.DateTime.UtcNow.AddDays(-1);
        }
    }

    [Serializable]
    public class CurrencySlot
    {
        public int softCoins;
        public int hardCoins;
        public CurrencySlot()
        {
            this.softCoins = 0;
            this.hardCoins = 0;
        }
    }

    [Serializable]
    public class ProgressionSlot
    { 
        public string name;
        public bool isLocked;
        public List<LevelSlot> levels;
        public List<GateWithSkipSlot> gatesWithSkip;

        /// <summary>
        /// Starts with empty level and gate lists, and a new entry has isLocked false.
        /// </summary>
        public ProgressionSlot()
        {
            this.levels = new List<LevelSlot>();
            this.gatesWithSkip = new List<GateWithSkipSlot>();
        }

        public ProgressionSlot(string name)
            : this()
        {
            this.name = name;
        }

        /// <summary>
        /// Index of the last recorded level: 5 levels give 4, and none gives -1.
        /// </summary>
        public int farthestLevelFinished
        { 
            get { return this.levels.Count - 1; }
        }
    }

    public class GateWithSkipSlot
    { 
        public int levelIndex;
        public DateTime time;
    }

    /// <summary>
    /// One result per level, whose index comes from its position in ProgressionSlot.levels.
    /// </summary>
    [Serializable]
    public class LevelSlot
    { 
        public int stars;
        public int score;
    }

    [Serializable]
    public class PurchaseSlot
    {
        public string name;
        public int quantity;
    }

    // It is just a trick to have the dictionary serialize correctly
    [Serializable]
    public class ItemsSlot
    {
        public List<PowerUpsSlot> powerUps;
        public List<PowerUpsSlot> consumibles;
        public Dictionary<string, int> keys;

        /// <summary>
        /// Creates both power-up lists and the keys dictionary empty.
        /// </summary>
        public ItemsSlot()
        {
            this.powerUps = new List<PowerUpsSlot>();
            this.consumibles = new List<PowerUpsSlot>();
            this.keys = new Dictionary<string, int>();
        }
    }

    [Serializable]
    public class PowerUpsSlot
    {
        public string name;
        public int quantity;

        public PowerUpsSlot()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then sets name and quantity.
        /// </summary>
        public PowerUpsSlot(string name, int quantity)
            : this()
        {
            this.name = name;
            this.quantity = quantity;
        }
    }

    [Serializable]
    public class InboxSlot
    {
        public string location;
        public List<Reward> rewards;

        /// <summary>
        /// The rewards list is created empty, and the location overload chains here before setting
        /// location.
        /// </summary>
        public InboxSlot()
        {
            rewards = new List<Reward>();
        }

        public InboxSlot(string location)
            : this()
        {
            this.location = location;
        }
    }
}
