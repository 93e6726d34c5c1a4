/*
 * Keeps a save slot's inbox as a list of locations, each holding a list of rewards. The
 * constructor reads an array of location entries from the parsed JSON, and the public methods then
 * query and edit slot.inbox in place. Locations are matched by exact string and rewards within a
 * location by name, and AddReward merges quantities when the name already exists.
 */
using System;
using System.Collections.Generic;
using SaveGame.Slots;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
    public class Inbox
    {
        private ObbeNia slot;

        public Inbox(ObbeNia slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;
            if (jsonDict == null)
                return;
            // Only an exact Dictionary<string, object>[] value is loaded; any other type leaves
            // the inbox as it was, while a missing inbox key or a null value throws.
            if (jsonDict["inbox"].GetType() != typeof(Dictionary<string, object>[]))
                return;
            Deserialize(jsonDict["inbox"] as Dictionary<string, object>[]);
        }

        private void Error(string sender)
        {
            throw new System.ArgumentException(sender + ": Inbox is not ready");
        }

        private void Deserialize(Dictionary<string, object>[] inbox)
        {
            Reward reward;
            InboxSlot location;
            foreach (Dictionary<string, object> locationSlot in inbox)
            {
                location = new InboxSlot((string) locationSlot["location"]);
                // A location whose rewards value is not that exact array type is still added, just
                // without rewards read from the data.
                if (locationSlot["rewards"].GetType()==typeof(Dictionary<string, object>[]))
                {
                    Dictionary<string, object>[] rewards = locationSlot["rewards"] as Dictionary<string, object>[];
                    foreach (Dictionary<string, object> reward_param in rewards)
                    {
                        reward = new Reward(RenneZoUtils.TryGetValue<string>(reward_param, "name", "MemoryDiscs"),
                                            RenneZoUtils.TryGetValue<int>(reward_param, "quantity", 0),
                                            RenneZoUtils.TryGetValue<string>(reward_param, "family", "Currency"),
                                            RenneZoUtils.TryGetValue<string>(reward_param, "chapterName","Jakku"));
                        location.rewards.Add(reward);
                    }
                }
                slot.inbox.Add(location);
            }
        }

        /// <summary>
        /// Returns location names in list order; count always equals the array length.
        /// </summary>
        public string[] GetAllLocations(out int count)
        {
            string[] locations = new string[slot.inbox.Count];
            for (int i = 0; i < locations.Length; i++)
            {
                locations[i] = slot.inbox[i].location;
            }
            count = locations.Length;
            return locations;
        }

        public bool ExistLocation(string location)
        {
            for (int i = 0; i < slot.inbox.Count; i++)
            {
                if (slot.inbox[i].location == location)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the stored list itself, so callers that change it change the slot; null when the
        /// location is absent.
        /// </summary>
        public List<Reward> GetRewardsFromLocation(string location)
        {
            for (int i = 0; i < slot.inbox.Count; i++)
            {
                if (slot.inbox[i].location == location)
                {
                    return slot.inbox[i].rewards;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetRewardsFromLocation, used internally by the add and remove paths.
        /// </summary>
        private List<Reward> GetRewardsSlotFromLocation(string location)
        {
            for (int i = 0; i < slot.inbox.Count; i++)
            {
                if (slot.inbox[i].location == location)
                {
                    return slot.inbox[i].rewards;
                }
            }
            return null;
        }

        //Añadir una nueva localización en el inbox
        public void NewLocation(string location)
        {
            // Skips existing names, so NewLocation never adds a second entry for the same
            // location.
            if (!ExistLocation(location))
            {
                slot.inbox.Add(new InboxSlot(location));
            }
        }

        public void RemoveLocation(string location)
        {
            if (ExistLocation(location))
            {
                // Removes only the first entry with that name and stops.
                for (int i = 0; i < slot.inbox.Count; i++)
                {
                    if (slot.inbox[i].location == location)
                    {
                        slot.inbox.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the whole InboxSlot of the first match, or null.
        /// </summary>
        private InboxSlot GetLocation(string location)
        {
            for (int i = 0; i < slot.inbox.Count; i++)
            {
                if (slot.inbox[i].location == location)
                {
                    return slot.inbox[i];
                }
            }
            return null;
        }

        /// <summary>
        /// False for an unknown location; otherwise true when any reward in the first matching
        /// location has that name.
        /// </summary>
        public bool ExistReward(string location, string key)
        {
            if (!ExistLocation(location))
                return false;
            var tempLocation = GetLocation(location);
            for (int i = 0; i < tempLocation.rewards.Count; i++)
            {
                if (tempLocation.rewards[i].name == key)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the location if needed, then either stores the passed Reward object itself or
        /// adds its quantity to every existing reward of the same name; for example, 5 stored plus
        /// 3 incoming gives 8.
        /// </summary>
        public void AddReward(string location, Reward reward)
        {
            if (!ExistLocation(location))
            {
                NewLocation(location);
            }
            List<Reward> rewards = GetRewardsSlotFromLocation(location);
            if (!ExistReward(location, reward.name))
            {
                rewards.Add(reward);
            }
            else
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    if (rewards[i].name == reward.name)
                    {
                        rewards[i].quantity += reward.quantity;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless both the location and a reward with that key exist; then only the
        /// first matching reward is removed.
        /// </summary>
        public void RemoveReward(string location, string key)
        {
            if (ExistLocation(location) && ExistReward(location, key))
            {
                List<Reward> rewards = GetRewardsSlotFromLocation(location);
                for (int i = 0; i < rewards.Count; i++)
                {
                    if (rewards[i].name == key)
                    {
                        rewards.RemoveAt(i);
                        return;
                    }
                }
            }
        }
    }
}
