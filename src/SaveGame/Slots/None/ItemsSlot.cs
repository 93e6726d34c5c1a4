/*
 * Old-format item data. ItemsSlot holds empty lists of power-up counts, key totals and key
 * purchases, while the droid types describe named droids whose power-ups carry a colour, a charge
 * amount and charged, locked and active flags. Every type keeps a parameterless constructor, and
 * each argument constructor chains to it, so lists and dictionaries exist before the arguments are
 * assigned.
 */
namespace SaveGame.Slots.None
{
    using System.Collections.Generic;

    [System.Serializable]
    public class ItemsSlot
    {
        public List<PowerUpsSlot> powerUps;
        public List<HeroicMemoryKeysSlot> heroicMemoryKeys;
        public List<HeroicMemoryPurchases> heroicMemoryKeysPurchases;

        public ItemsSlot ()
        {
            powerUps = new List<PowerUpsSlot> ();
            heroicMemoryKeys = new List<HeroicMemoryKeysSlot>();
            heroicMemoryKeysPurchases = new List<HeroicMemoryPurchases>();
        }
    }

    [System.Serializable]
    public class DroidSlot
    {
        public string name;
        public List<DroidPowerUpSlot> droidPowerUps;

        public DroidSlot ()
        {
            droidPowerUps = new List<DroidPowerUpSlot> ();
        }

        public DroidSlot (string name) : this ()
        {
            this.name = name;
        }
    }

    [System.Serializable]
    public class DroidPowerUpSlot
    {
        public string name;
        public int color;
        public int chargeAmmount;
        public bool isCharged;
        public bool isLocked;
        public bool isActive;


        public DroidPowerUpSlot ()
        { }

        /// <summary>
        /// The islocked parameter goes into isLocked, and the arguments follow the order of the
        /// fields.
        /// </summary>
        public DroidPowerUpSlot (string name, int color, int chargeAmmount, bool isCharged, bool islocked, bool isActive) : this ()
        {
            this.name = name;
            this.color = color;
            this.chargeAmmount = chargeAmmount;
            this.isCharged = isCharged;
            this.isLocked = islocked;
            this.isActive = isActive;
        }
    }

    [System.Serializable]
    public class PowerUpsSlot 
    {
        public string name;
        public int quantity;

        public PowerUpsSlot ()
        { }

        public PowerUpsSlot (string name, int quantity) : this ()
        {
            this.name = name;
            this.quantity = quantity;
        }
    }

    [System.Serializable]
    public class HeroicMemoryKeysSlot 
    {
        public string name;
        public int total;

        /// <summary>
        /// The name starts as an empty string rather than null, so a slot made without a name still
        /// has a usable name.
        /// </summary>
        public HeroicMemoryKeysSlot()
        {
            name = string.Empty;
            total = 0;
        }

        public HeroicMemoryKeysSlot (string name) : this ()
        {
            this.name = name;
        }

        /// <summary>
        /// Chains through the one-argument constructor, so name is assigned twice with the same
        /// value, and total replaces the default of 0.
        /// </summary>
        public HeroicMemoryKeysSlot (string name, int total) : this (name)
        {
            this.name = name;
            this.total = total;
        }
    }

    [System.Serializable]
    public class HeroicMemoryPurchases 
    {
        public string name;
        /// <summary>
        /// Maps an int key to a bool array. The dictionary starts empty, and no arrays are created
        /// here.
        /// </summary>
        public Dictionary<int, bool[]> purchases;

        public HeroicMemoryPurchases()
        {
            name = string.Empty;
            purchases = new Dictionary<int, bool[]>();
        }

        public HeroicMemoryPurchases (string name) : this ()
        {
            this.name = name;
        }
    }
}
