/*
 * Loads key totals and per-level purchase records from the items section of saved JSON and appends
 * them to the slot's two lists. Afterwards it answers lookups by name. Totals live in
 * HeroicMemoryKeysSlot entries, and each purchase entry maps level numbers to bool arrays. Every
 * lookup scans its list linearly and takes the first entry with an equal name.
 */
using System;
using System.Collections.Generic;
using SaveGame.Slots.None;


namespace SaveGame.Areas.None
{
    public class HeroicMemoryKeys
    {
        private ObbeNia_None slot;

        public HeroicMemoryKeys (ObbeNia_None slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            if (jsonDict == null)
                return;

            // Both lists are read from the dictionary passed in, which Items supplies as its
            // "items" entry. A missing key makes the indexer throw, and a value of the wrong type
            // becomes null and is skipped.
            DeserializeKeys (jsonDict ["heroicMemoryKeys"] as Dictionary<string, object>[]);
            DeserializeKeysPurchased (jsonDict ["heroicMemoryKeysPurchases"] as Dictionary<string, object>[]);
        }

        private void Error (string sender)
        {
            throw new ArgumentException (sender + ": HeroicMemoryKeys is not ready");
        }

        /// <summary>
        /// Appends rather than replaces, so entries already in slot.items.heroicMemoryKeys stay in
        /// place and the loaded ones follow them.
        /// </summary>
        private void DeserializeKeys (Dictionary<string, object>[] keys)
        {
            if (keys == null) {
                return;
            }
            HeroicMemoryKeysSlot slotHeroicMemoryKey;
            foreach (Dictionary<string, object> item in keys) {
                slotHeroicMemoryKey = new HeroicMemoryKeysSlot ((string)item ["name"], (int)item ["total"]);
                slot.items.heroicMemoryKeys.Add (slotHeroicMemoryKey);
            }
        }

        private void DeserializeKeysPurchased (Dictionary<string, object>[] keys)
        {
            if (keys == null) {
                return;
            }
            HeroicMemoryPurchases slotHeroicMemoryKey;
            foreach (Dictionary<string, object> item in keys) {
                slotHeroicMemoryKey = new HeroicMemoryPurchases ((string)item ["name"]);
                // This is an exact type check. Purchases stored as anything other than
                // Dictionary<string, object> leave the entry with no levels, but the entry itself
                // is still added.
                if (item ["purchases"].GetType () == typeof(Dictionary<string, object>)) {
                    foreach (KeyValuePair<string, object> levelPurchased in item ["purchases"] as Dictionary<string, object>) {
                        // Each dictionary key is a level number held as text, so "3" becomes 3. A
                        // non-numeric key makes int.Parse throw, and a value that is not a bool[]
                        // throws InvalidCastException. Two keys that parse to the same level, such
                        // as "3" and "03", make Add throw ArgumentException.
                        slotHeroicMemoryKey.purchases.Add (int.Parse (levelPurchased.Key), (bool[])levelPurchased.Value);
                    }
                }
                slot.items.heroicMemoryKeysPurchases.Add (slotHeroicMemoryKey);
            }
        }

        #region KEYS

        public bool ExistKey (string name)
        {
            for (int i = 0; i < slot.items.heroicMemoryKeys.Count; i++) {
                if (slot.items.heroicMemoryKeys [i].name == name) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unknown names are not created: the method returns false and changes nothing, so only
        /// names already in the list can be incremented.
        /// </summary>
        public bool AddKey (string name, int quantity)
        {
            if (!ExistKey (name)) {
                return false;
            }
            GetKeySlot (name).total += quantity;
            return true;
        }

        public int GetKeyCurrentQuantity (string name)
        {
            if (ExistKey (name)) {
                return GetKeySlot (name).total;
            }
            return 0;
        }

        /// <summary>
        /// Returns the same stored total as GetKeyCurrentQuantity, or 0 for an unknown name.
        /// </summary>
        public int GetKeyTotalQuantity (string name)
        {
            if (ExistKey (name)) {
                return GetKeySlot (name).total;
            }
            return 0;
        }

        private HeroicMemoryKeysSlot GetKeySlot (string name)
        {
            for (int i = 0; i < slot.items.heroicMemoryKeys.Count; i++) {
                if (slot.items.heroicMemoryKeys [i].name == name) {
                    return slot.items.heroicMemoryKeys [i];
                }
            }
            return null;
        }

        #endregion

        #region PURCHASES

        /// <summary>
        /// Returns true only when the name has a purchase entry and that entry holds the level.
        /// </summary>
        public bool WasLevelPurchased (string name, int level)
        {
            if (!ExistChaterPurchasedKey (name))
                return false;
            HeroicMemoryPurchases slotHeroicMemoryKey = GetPurchasedKeySlot (name);
            if (slotHeroicMemoryKey.purchases.ContainsKey (level)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For an unknown name the method returns a fresh array of three false values. For a known
        /// name it returns the stored array itself, so writing to it changes the slot. A level with
        /// no entry makes the indexer throw KeyNotFoundException, so WasLevelPurchased is the check
        /// to run first.
        /// </summary>
        public bool[] GetStartingStarsKeyPurchased (string name, int level)
        {
            if (!ExistChaterPurchasedKey (name)) {
                return new bool[] { false, false, false };
            }
            HeroicMemoryPurchases slotHeroicMemoryKey = GetPurchasedKeySlot (name);
            return slotHeroicMemoryKey.purchases [level];
        }

        private HeroicMemoryPurchases GetPurchasedKeySlot (string name)
        {
            for (int i = 0; i < slot.items.heroicMemoryKeysPurchases.Count; i++) {
                if (slot.items.heroicMemoryKeysPurchases [i].name == name) {
                    return slot.items.heroicMemoryKeysPurchases [i];
                }
            }
            return null;
        }

        public bool ExistChaterPurchasedKey (string name)
        {
            for (int i = 0; i < slot.items.heroicMemoryKeysPurchases.Count; i++) {
                if (slot.items.heroicMemoryKeysPurchases [i].name == name) {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
