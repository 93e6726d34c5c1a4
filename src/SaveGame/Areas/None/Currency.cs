/*
 * Holds the slot's soft-coin balance. The constructor loads "currencies" and "softCoins" from
 * saved JSON when given, and the methods read and change slot.currencies directly.
 */
using SaveGame.Slots.None;
using System.Collections.Generic;


namespace SaveGame.Areas.None
{
    public class Currency
    {
        private ObbeNia_None slot;

        public Currency (ObbeNia_None slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            if (jsonDict == null)
                return;

            Deserialize (jsonDict ["currencies"] as Dictionary<string, object>);
        }

        private void Deserialize (Dictionary<string, object> currencies)
        {
            slot.currencies.softCoins = (int)currencies ["softCoins"];
        }

        public int GetCoins ()
        {
            return slot.currencies.softCoins;
        }

        /// <summary>
        /// A negative amount subtracts, and nothing keeps the balance at or above zero.
        /// </summary>
        public void AddCoins (int ammount)
        {
            slot.currencies.softCoins += ammount;
        }
    }
}
