/*
 * Builds the key area and the power-up area over the same slot and hands both the "items" entry of
 * saved JSON. When there is no saved data, both get null and neither loads anything.
 */
using SaveGame.Slots.None;
using System.Collections.Generic;

namespace SaveGame.Areas.None
{
    public class Items
    {
        private ObbeNia_None slot;

        public HeroicMemoryKeys keys;
        public PowerUps powerUps;

        public Items (ObbeNia_None slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            if (jsonDict == null) {
                keys = new HeroicMemoryKeys (slot, null);
                powerUps = new PowerUps(slot, null);
            } else {
                keys = new HeroicMemoryKeys (slot, jsonDict ["items"] as Dictionary<string, object>);
                powerUps = new PowerUps (slot, jsonDict ["items"] as Dictionary<string, object>);
            }
        }
    }
}
