/*
 * Keeps a list of inbox locations in the slot, each holding a list of Reward objects, and loads
 * them from the "inbox" entry of saved JSON. Locations and reward names are matched by exact
 * string equality with linear scans, and the first match wins. AddReward creates the location on
 * demand and merges quantities into rewards with the same name. Both remove methods drop only the
 * first match.
 */
using System;
using System.Collections.Generic;
using SaveGame.Slots.None;
using ObnoNex.RewardsSystem;


namespace SaveGame.Areas.None
{
    public class Inbox
    {
        private ObbeNia_None slot;

        public Inbox (ObbeNia_None slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            if (jsonDict == null)
                return;
            // This is an exact type check. If "inbox" holds anything other than Dictionary<string,
            // object>[], the inbox is left unloaded instead of failing during deserialization.
            if (jsonDict ["inbox"].GetType () != typeof(Dictionary<string, object>[]))
                return;
            Deserialize (jsonDict ["inbox"] as Dictionary<string, object>[]);
        }

        private void Error (string sender)
        {
            throw new ArgumentException (sender + ": Inbox is not ready");
        }

        private void Deserialize (Dictionary<string, object>[] inbox)
        {
            // Appends each loaded location to slot.inbox without merging it with locations already
            // there.
            foreach (Dictionary<string, object> item in inbox) {
                Reward slotLocationItem;
                InboxSlot slotLocation = new InboxSlot ((string)item ["location"]);
                // Rewards not stored as exactly Dictionary<string, object>[] leave the location
                // with an empty reward list. Each reward needs "name", "quantity" and
                // "chapterName", and quantity must be a boxed int.
                if (item ["rewards"].GetType () == typeof(Dictionary<string, object>[])) {
                    foreach (Dictionary<string, object> reward in item ["rewards"] as Dictionary<string, object>[]) {
                        slotLocationItem = new Reward ((string)reward ["name"], (int)reward ["quantity"], (string)reward ["chapterName"]);
                        slotLocation.rewards.Add (slotLocationItem);
                    }
                }
                slot.inbox.Add (slotLocation);
            }
        }

        /// <summary>
        /// count always equals the returned array's length, and the order follows slot.inbox.
        /// </summary>
        public string[] GetAllLocations (out int count)
        {
            string[] locations = new string[slot.inbox.Count];
            for (int i = 0; i < locations.Length; i++) {
                locations [i] = slot.inbox [i].location;
            }
            count = locations.Length;
            return locations;
        }

        public bool ExistLocation (string location)
        {
            for (int i = 0; i < slot.inbox.Count; i++) {
                if (slot.inbox [i].location == location) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the slot's own list, not a copy, so adding to or removing from it changes the
        /// saved inbox. Returns null when the location is absent.
        /// </summary>
        public List<Reward> GetRewardsFromLocation (string location)
        {
            for (int i = 0; i < slot.inbox.Count; i++) {
                if (slot.inbox [i].location == location) {
                    return slot.inbox [i].rewards;
                }
            }
            return null;
        }

        private List<Reward> GetRewardsSlotFromLocation (string location)
        {
            for (int i = 0; i < slot.inbox.Count; i++) {
                if (slot.inbox [i].location == location) {
                    return slot.inbox [i].rewards;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing if the location already exists, so this method never adds the same location
        /// name twice.
        /// </summary>
        public void NewLocation (string location)
        {
            if (!ExistLocation (location)) {
                InboxSlot slotLocation = new InboxSlot (location);
                slot.inbox.Add (slotLocation);
            }
        }

        public void RemoveLocation (string location)
        {
            if (ExistLocation (location)) {
                for (int i = 0; i < slot.inbox.Count; i++) {
                    if (slot.inbox [i].location == location) {
                        slot.inbox.RemoveAt (i);
                        return;
                    }
                }
            }
        }

        private InboxSlot GetLocation (string location)
        {
            for (int i = 0; i < slot.inbox.Count; i++) {
                if (slot.inbox [i].location == location) {
                    return slot.inbox [i];
                }
            }
            return null;
        }

        public bool ExistReward (string location, string key)
        {
            if (!ExistLocation (location))
                return false;
            InboxSlot slotLocation = GetLocation (location);
            for (int i = 0; i < slotLocation.rewards.Count; i++) {
                if (slotLocation.rewards [i].name == key) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Example: if a location holds "gem" with quantity 2, adding "gem" with 3 leaves one "gem"
        /// at 5. A reward with a new name is appended as the passed object itself, so later changes
        /// to that object show up in the inbox.
        /// </summary>
        public void AddReward (string location, Reward reward)
        {
            if (!ExistLocation (location)) {
                NewLocation (location);
            }
            List<Reward> rewards = GetRewardsSlotFromLocation (location);
            if (!ExistReward (location, reward.name)) {
                rewards.Add (reward);
            } else {
                // Adds the quantity to every entry with the matching name. If loaded data holds
                // several entries with that name, each one is increased.
                for (int i = 0; i < rewards.Count; i++) {
                    if (rewards [i].name == reward.name) {
                        rewards [i].quantity += reward.quantity;
                    }
                }
            }

        }

        public void RemoveReward (string location, string key)
        {
            // Removes only the first reward with this key, so any further entries with the same
            // name stay.
            if (ExistLocation (location) && ExistReward (location, key)) {
                List<Reward> rewards = GetRewardsSlotFromLocation (location);
                for (int i = 0; i < rewards.Count; i++) {
                    if (rewards [i].name == key) {
                        rewards.RemoveAt (i);
                        return;
                    }
                }
            }
        }
    }
}
