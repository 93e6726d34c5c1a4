/*
 * Holds the player's age and adult flag in the slot, reads them from the "user" part of a save,
 * and updates both through SetAge.
 */
using System;
using System.Collections.Generic;
using SaveGame.Slots.None;
using ObnoNex.Utils;

namespace SaveGame.Areas.None
{
    public class User
    {
        private ObbeNia_None slot;

        public User(ObbeNia_None slot, Dictionary<string, System.Object> jsonDict)
        {
            this.slot = slot;
            if (jsonDict == null) return;

            Deserialize(jsonDict["user"] as Dictionary<string, object>);
        }

        void Deserialize(Dictionary<string, System.Object> user)
        {
            // isAdult and age are read independently with defaults of false and 1, so a loaded
            // flag need not match the age.
            slot.user.isAdult = RenneZoUtils.TryGetValue(user, "isAdult", false);
            slot.user.age = RenneZoUtils.TryGetValue(user, "age", 1);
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
            // The flag is derived from the age: 17 gives false and 18 gives true.
            slot.user.isAdult = newAge >= 18;
        }
    }
}
