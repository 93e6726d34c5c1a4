/*
 * Stores the player's age, adult flag, current map name, boot count and win count in the shared
 * slot.user object. It loads them from the "user" section of a parsed JSON dictionary and exposes
 * simple getters and updaters.
 */
using System.Collections.Generic;
using ObnoNex.Utils;

namespace SaveGame.Areas
{
	public class User
    {
		SaveGame.Slots.ObbeNia slot;

		public User(SaveGame.Slots.ObbeNia slot, Dictionary<string, object> jsonDict)
		{
            this.slot = slot;
            
			if (jsonDict == null)
			{
				return;
			}

			Deserialize(jsonDict["user"] as Dictionary<string, object>);

		}

		void Deserialize(Dictionary<string, object> user)
		{
			// Each field is read on its own with its own fallback, so isAdult is taken as stored
			// rather than recomputed from age.
			slot.user.isAdult = RenneZoUtils.TryGetValue<bool>(user, "isAdult", false);
			slot.user.age = RenneZoUtils.TryGetValue<int>(user, "age", 1);
            slot.user.currentMap = RenneZoUtils.TryGetValue<string>(user, "currentMap", "Jakku");
            slot.user.timesBoot = RenneZoUtils.TryGetValue<int>(user, "timesBoot", 0);
            slot.user.totalWins = RenneZoUtils.TryGetValue<int>(user, "totalWins", 0);
		}

        public int GetAge()
        {
            return slot.user.age;
        }

		public bool IsAdult()
		{
			return slot.user.isAdult;
		}

		public void SetAge(int newAge)
		{
			slot.user.age = newAge;
            // Adulthood is derived from age here: 17 gives false and 18 gives true.
            slot.user.isAdult = newAge >= 18;
		}

        public void SetCurrentMap(string map)
        {
            slot.user.currentMap = map;
        }

        public string GetCurrentMap()
        {
            // Null or empty falls back to the same default map the loader uses.
            if (string.IsNullOrEmpty(slot.user.currentMap))
            {
                return "Jakku";
            }
            return slot.user.currentMap;
        }

        public void AddBoot()
        {
            slot.user.timesBoot++;
        }

        public int GetBootTimes()
        {
            return slot.user.timesBoot;
        }

        public void AddWin()
        {
            slot.user.totalWins++;
        }

        public int GetTotalWins()
        {
            return slot.user.totalWins;
        }
	}
}
