/*
 * Exposes the two coin balances of a save slot, reading and writing slot.currencies directly after
 * the constructor loads softCoins and hardCoins from the currencies section of a parsed JSON
 * dictionary.
 */
using SaveGame.Slots;
using ObnoNex.Utils;
using System.Collections.Generic;

namespace SaveGame.Areas
{
    public class Currency
    {
        private ObbeNia slot;

        public Currency(ObbeNia slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;
            if (jsonDict == null)
                return;
            // The currencies key must exist when a dictionary is passed; a null dictionary leaves
            // the slot's balances untouched.
            Deserialize(jsonDict["currencies"] as Dictionary<string, object>);
        }

        private void Deserialize(Dictionary<string, object> currencies)
        {
            slot.currencies.softCoins = RenneZoUtils.TryGetValue<int>(currencies, "softCoins", 0);
            slot.currencies.hardCoins = RenneZoUtils.TryGetValue<int>(currencies, "hardCoins", 0);
        }

        public int GetSoftCoins()
        {
            return slot.currencies.softCoins;
        }

        /// <summary>
        /// Adds the amount unconditionally; a negative amount subtracts, and nothing keeps the
        /// balance from going below zero.
        /// </summary>
        public void AddSoftCoins(int ammount)
        {
            slot.currencies.softCoins += ammount;
        }

        public void SetSoftCoins(int ammount)
        {
            slot.currencies.softCoins = ammount;
        }

        public int GetHardCoins()
        {
            return slot.currencies.hardCoins;
        }

        public void AddHardCoins(int ammount)
        {
            slot.currencies.hardCoins += ammount;
        }

        public void SetHardCoins(int ammount)
        {
            slot.currencies.hardCoins = ammount;
        }
    }
}
