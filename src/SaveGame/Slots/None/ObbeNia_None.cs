/*
 * Old-format save root that groups user, health, currency, progression, purchases, items, inbox,
 * analytics, tutorials, store and character data. The constructor creates all of these except
 * characterSlot, which stays null on a new instance until something assigns it. Progression maps a
 * name to a list of progression slots, and characterSlot maps a name to a list of character
 * states. The Space attributes only add gaps between fields in the Unity inspector.
 */
using System.Collections.Generic;
using SaveGame.Slots;
using System;

namespace SaveGame.Slots.None
{
    [System.Serializable]
    public class ObbeNia_None
    {
        [UnityEngine.Space(5)]public UserSlot user;
        [UnityEngine.Space(5)]public HealthSlot health;
        [UnityEngine.Space(5)]public CurrencySlot currencies;
        [UnityEngine.Space(5)]public Dictionary<string, List<ProgressionSlot>> progression;
        [UnityEngine.Space(5)]public List<PurchaseSlot> purchases;
        [UnityEngine.Space(5)]public ItemsSlot items;
        [UnityEngine.Space(5)]public List<InboxSlot> inbox;
        [UnityEngine.Space(5)]public AnalyticsSlot analytics;
        [UnityEngine.Space(5)]public TutorialsSlot tutorials;
        [UnityEngine.Space(5)]public StoreSlot store;
        [UnityEngine.Space(5)]public Dictionary<string, List<CharactersInMapSlot>> characterSlot;

        public ObbeNia_None ()
        {
            user = new UserSlot ();
            health = new HealthSlot ();
            currencies = new CurrencySlot ();
            progression = new Dictionary<string, List<ProgressionSlot>> ();
            purchases = new List<PurchaseSlot> ();
            items = new ItemsSlot ();
            inbox = new List<InboxSlot> ();
            analytics = new AnalyticsSlot ();
            tutorials = new TutorialsSlot ();
            store = new StoreSlot();
        }
    }

    /// <summary>
    /// Has no constructor, so currentMissions is null until it is assigned.
    /// </summary>
    [System.Serializable]
    public class CharactersInMapSlot
    {
        public string name;
        public int currentLevel;
        public int currentXp;
        public Dictionary<int, int> currentMissions;
    }
}
