/*
 * Upgrade passes the save dictionary to area readers, two built over the new ObbeNia and the rest
 * over an old-format ObbeNia_None. It then moves user, health, progression, items, inbox and
 * tutorials into the new slot. Progression is edited in the old slot first, with stars remapped
 * and a second map possibly unlocked, and only then copied. Soft coins are recomputed from
 * MemoryDiscs rewards, while the old coin count becomes hard coins. Inbox rewards other than
 * MemoryDiscs and Gems become power-ups.
 */
using System.Collections.Generic;
using SaveGame.Slots;
using SaveGame.Slots.None;
using ElmeNex.Core.Utils;
using ObnoNex.RewardsSystem;
using ObnoNex.AppManager;

/// <summary>
/// Builds a current-format ObbeNia from an old-format save dictionary. The target slots are created
/// once in the constructor and Upgrade appends into them, so use a new instance for each save.
/// </summary>
public class Version_None
{
    /// <summary>
    /// Map name used as the progression key, as the key counter's key, and as the user's current
    /// map.
    /// </summary>
    const string CHAPTER = "Jakku";

    //areas
    SaveGame.Areas.Analytics analytics;
    SaveGame.Areas.Store store;
    SaveGame.Areas.None.Progression progression;
    SaveGame.Areas.None.Health health;
    SaveGame.Areas.None.Items items;
    SaveGame.Areas.None.Currency currency;
    SaveGame.Areas.None.Inbox inbox;
    SaveGame.Areas.None.Tutorials tutorials;
    SaveGame.Areas.None.User user;
    /// <summary>
    /// Intermediate old-format slot filled by the None area readers. Its progression is what gets
    /// copied into the new slot.
    /// </summary>
    ObbeNia_None slot_none;
    ObbeNia slot;

    public Version_None ()
    {
        slot = new ObbeNia ();
        slot_none = new ObbeNia_None ();
    }

    public ObbeNia Upgrade (Dictionary<string, System.Object> dictSlot)
    {
        LoadData (dictSlot);
        return slot;
    }

    void LoadData (Dictionary<string, System.Object> dictSlot)
    {
        analytics = new SaveGame.Areas.Analytics (slot, dictSlot);
        store = new SaveGame.Areas.Store (slot,dictSlot);
        progression = new SaveGame.Areas.None.Progression (slot_none, dictSlot);
        health = new SaveGame.Areas.None.Health (slot_none, dictSlot);
        user = new SaveGame.Areas.None.User (slot_none, dictSlot);
        inbox = new SaveGame.Areas.None.Inbox (slot_none, dictSlot);
        items = new SaveGame.Areas.None.Items (slot_none, dictSlot);
        currency = new SaveGame.Areas.None.Currency (slot_none, dictSlot);
        tutorials = new SaveGame.Areas.None.Tutorials (slot_none, dictSlot);

        // UpdateItems must run before UpdateInbox. UpdateItems appends every old power-up without
        // merging, while IncreasePowerUp merges inbox rewards into entries already present by
        // name, so the reverse order could leave two entries for one power-up.
        UpdateUser ();
        UpdateHealth ();
        UpdateProgression ();
        UpdateItems ();
        UpdateInbox ();
        UpdateTutorials ();
    }

    void UpdateTutorials ()
    {
        // Entries are appended as they are, with no check for entries already in the list.
        foreach (string key in tutorials.ExecutedTutorialItems) {
            slot.tutorials.executedTutorialItems.Add (key);
        }

        foreach (string key in tutorials.ExecutedTutorialGroups) {
            slot.tutorials.executedTutorialGroups.Add (key);
        }
    }

    void UpdateHealth ()
    {
        slot.health.lives = health.Lives;
        slot.health.timeToRefill = health.TimeToRefill;
        // Infinite lives end one day before the UnbiasedTime now, so an upgraded save starts with
        // them already expired.
        slot.health.timeToEndOfInfiniteLives = UnbiasedTime.Instance.Now().AddDays (-1);
    }

    void UpdateUser ()
    {
        slot.user.age = user.GetAge ();
        slot.user.isAdult = user.IsAdult ();
        slot.user.currentMap = CHAPTER;
    }

    void UpdateProgression ()
    {
        // Stays -1 when the chapter has no coreMemories progression. ChangeStars then loops zero
        // times, and soft coins end at 0.
        int lastLevelFinished = -1;
        if (progression.ExistProgression (CHAPTER, "coreMemories")) {
            lastLevelFinished = progression.FarthestLevelFinished (CHAPTER, "coreMemories");
            // When the farthest finished level is 54 or more, the Takodana coreMemories
            // progression is added to the old slot and unlocked, before the copy in ChangeStars
            // picks it up.
            if (lastLevelFinished >= 54) {
                progression.AddProgression ("Takodana", "coreMemories");
                progression.LockProgression ("Takodana", "coreMemories", false);
            }
        }
        ChangeStars (lastLevelFinished);
    }

    void ChangeStars (int lastLevelFinished)
    {
        int sumStars = 0;
        SaveGame.Slots.None.LevelSlot levelSlot;

        // The bound is inclusive: a lastLevelFinished of 2 processes levels 0, 1 and 2.
        for (int i = 0; i <= lastLevelFinished; i++) {
            levelSlot = progression.GetLevelInfo (CHAPTER, "coreMemories", i);
            Core.Json.Levels.Level level = Core.Json.Levels.LevelDataController.GetMinimumInfoCoreMemory(Singleton<DordaTo>.Instance.gameLevels, CHAPTER, i);

            // A blocked level subtracts its key quantity from the coin total and adds one key for
            // the chapter.
            if(level.isBlocked) {
                sumStars -= level.quantityKey;
                AddKey();
            }

            // Every finished level adds its tier1 MemoryDiscs quantity to the total.
            foreach (Reward reward in level.tier1) {
                if (reward.name == "MemoryDiscs") {
                    sumStars += reward.quantity;
                }
            }

            // Stars are remapped: 1 or 2 become 1, and 3 becomes 2 and also adds the tier2
            // MemoryDiscs quantity, while any other value is kept. Example: a level with 3 stars,
            // 5 discs in tier1 and 4 in tier2 adds 9 and is stored with 2 stars.
            switch (levelSlot.stars) {
                case 1:
                case 2:
                    levelSlot.stars = 1;
                    break;
                case 3:
                    foreach (Reward reward in level.tier2) {
                        if (reward.name == "MemoryDiscs") {
                            sumStars += reward.quantity;
                        }
                    }
                    levelSlot.stars = 2;
                    break;
            }
            // Writes the remapped stars back into the old slot, which the loop below then copies.
            progression.AddOrUpdateProgression (CHAPTER, "coreMemories", i, levelSlot.stars, levelSlot.score);
        }

        // Deep-copies every old progression list into new-format objects. Dictionary.Add throws if
        // slot.progression already holds the same map name.
        foreach (var key in slot_none.progression) {
            List<SaveGame.Slots.ProgressionSlot> listProgressionSlot = new List<SaveGame.Slots.ProgressionSlot> ();
            SaveGame.Slots.ProgressionSlot progressionSlot;
            SaveGame.Slots.LevelSlot levelSlotNone;
            foreach (SaveGame.Slots.None.ProgressionSlot p in key.Value) {
                progressionSlot = new SaveGame.Slots.ProgressionSlot ();
                progressionSlot.name = p.name;
                progressionSlot.isLocked = p.isLocked;
                foreach (SaveGame.Slots.None.LevelSlot l in p.levels) {
                    levelSlotNone = new SaveGame.Slots.LevelSlot ();
                    levelSlotNone.score = l.score;
                    levelSlotNone.stars = l.stars;
                    progressionSlot.levels.Add (levelSlotNone);
                }

                listProgressionSlot.Add (progressionSlot);
            }

            slot.progression.Add (key.Key, listProgressionSlot);
        }

        // The old coin count becomes hard coins, while soft coins are the summed MemoryDiscs.
        int hard = currency.GetCoins ();
        // A negative sum, which happens when key costs exceed rewards, is replaced by the
        // configured default for old saves. For example, -3 becomes that default, while 0 stays 0.
        if (sumStars < 0)
            sumStars = Singleton<DordaTo>.Instance.configuration.settings.OldSavedGameDefaultSoftCoins;

        slot.currencies.softCoins = sumStars;
        slot.currencies.hardCoins = hard;
    }

    void UpdateInbox ()
    {
        foreach (SaveGame.Slots.None.InboxSlot inboxSlot in slot_none.inbox) {
            foreach (Reward r in inboxSlot.rewards) {
                // MemoryDiscs and Gems rewards are dropped; every other reward name creates or
                // adds to a power-up of that name.
                switch (r.name) {
                    case "MemoryDiscs":
                    case "Gems":
                        break;
                    default:
                        IncreasePowerUp (r.name, r.quantity);
                        break;
                }
            }
        }
    }

    void IncreasePowerUp (string powerUp, int quantity)
    {
        // i holds the count. The first entry with a matching name gets the quantity added and the
        // method returns; if none matches, a new entry is appended.
        for (int i = slot.items.powerUps.Count, j = 0; j < i; j++) {
            if (slot.items.powerUps [j].name == powerUp) {
                slot.items.powerUps [j].quantity += quantity;
                return;
            }
        }

        slot.items.powerUps.Add (new SaveGame.Slots.PowerUpsSlot (powerUp, quantity));
    }

    void UpdateItems ()
    {
        // Copies each old power-up as a new entry without merging, which is why IncreasePowerUp
        // has to run after this.
        foreach (SaveGame.Slots.None.PowerUpsSlot p in slot_none.items.powerUps) {
            slot.items.powerUps.Add (new SaveGame.Slots.PowerUpsSlot (p.name, p.quantity));
        }
    }

    void AddKey()
    {
        // Each call adds one key: the first creates the entry with 1, and later calls increment
        // it.
        if(!slot.items.keys.ContainsKey(CHAPTER)) {
            slot.items.keys.Add(CHAPTER, 1);
        } else
            slot.items.keys[CHAPTER]++;
    }
}
