/*
 * Loads and edits the items section of a save slot: named integer keys in a dictionary, and
 * consumables in a list of name and quantity pairs. The constructor fills slot.items from parsed
 * JSON when an items section exists and always creates a PowerUps helper, passing it the items
 * dictionary or null. After construction the methods work on slot.items directly.
 */
using SaveGame.Slots;
using System.Collections.Generic;

namespace SaveGame.Areas
{
    public class Items
    {
        private ObbeNia slot;
        public PowerUps powerUps;

        public Items(ObbeNia slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;
            if (jsonDict == null)
            {
                // Only the no-data path makes sure the keys dictionary exists, so later AddKey and
                // GetKey calls have something to use.
                if (slot.items.keys == null)
                {
                    slot.items.keys = new Dictionary<string, int>();
                }
                powerUps = new PowerUps(slot, null);
            }
            else if (jsonDict.ContainsKey("items"))
            {
                powerUps = new PowerUps(slot, jsonDict["items"] as Dictionary<string, object>);
                if ((jsonDict["items"] as Dictionary<string, object>).ContainsKey("keys"))
                {
                    foreach (var keys in (jsonDict["items"] as Dictionary<string, object>)["keys"] as Dictionary<string, object>)
                    {
                        // Dictionary.Add throws on a key already present, and the (int) unboxing
                        // needs each value boxed as int.
                        slot.items.keys.Add(keys.Key, (int)keys.Value);
                    }
                }

                if  ((jsonDict["items"] as Dictionary<string, object>).ContainsKey("consumibles"))
                {
                    object consumiblesData = (jsonDict["items"] as Dictionary<string, object>)["consumibles"];
                    // Consumables are read only when the value is exactly Dictionary<string,
                    // object>[]; any other shape is skipped.
                    if (consumiblesData.GetType() == typeof(Dictionary<string, object>[]))
                    {
                        PowerUpsSlot powerUp;
                        foreach (Dictionary<string, object> powerUpData in consumiblesData as Dictionary<string, object>[])
                        {
                            powerUp = new PowerUpsSlot((string)powerUpData["name"], (int)powerUpData["quantity"]);
                            slot.items.consumibles.Add(powerUp);
                        }
                    }
                }
            }
            else
            {
                powerUps = new PowerUps(slot, null);
            }
        }

        /// <summary>
        /// Sets rather than accumulates: AddKey with 2 on a key holding 5 leaves 2.
        /// </summary>
        public void AddKey(string key, int value)
        {
            if (slot.items.keys.ContainsKey(key))
            {
                slot.items.keys[key] = value;
            }
            else
            {
                slot.items.keys.Add(key, value);
            }
        }

        public int GetKey(string key)
        {
            if (slot.items.keys.ContainsKey(key))
            {
                return slot.items.keys[key];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Adds to the first consumable with that name and returns; only when none matches is a new
        /// entry appended.
        /// </summary>
        public void AddConsumible(string key, int value)
        {
            for (int i = 0; i < slot.items.consumibles.Count; i++)
            {
                if (slot.items.consumibles[i].name == key)
                {
                    slot.items.consumibles[i].quantity += value;
                    return;
                }
            }

            slot.items.consumibles.Add(new PowerUpsSlot() { name = key, quantity = value });
        }

        /// <summary>
        /// Subtracts from every entry with that name and clamps at 0, so removing 5 from 3 leaves
        /// 0; an unknown name changes nothing.
        /// </summary>
        public void RemoveConsumible(string key, int value)
        {
            for (int i = 0; i < slot.items.consumibles.Count; i++)
            {
                if (slot.items.consumibles[i].name == key)
                {
                    slot.items.consumibles[i].quantity -= value;
                    if (slot.items.consumibles[i].quantity < 0)
                    {
                        slot.items.consumibles[i].quantity = 0;
                    }
                }
            }
        }

        /// <summary>
        /// First match wins; an unknown name reads as 0.
        /// </summary>
        public int GetConsumibleQuantity(string key)
        {
            for (int i = 0; i < slot.items.consumibles.Count; i++)
            {
                if (slot.items.consumibles[i].name == key)
                {
                    return slot.items.consumibles[i].quantity;
                }
            }
            return 0;
        }
    }
}
