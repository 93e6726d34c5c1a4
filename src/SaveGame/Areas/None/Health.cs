/*
 * Restores the number of lives and the refill time from the "health" entry of saved JSON into the
 * shared slot. Both values are then exposed as pass-through properties.
 */
using System;
using SaveGame.Slots.None;
using System.Collections.Generic;


namespace SaveGame.Areas.None
{
    public class Health
    {
        private ObbeNia_None slot;

        public Health (ObbeNia_None slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;

            if (jsonDict == null)
                return;

            Deserialize (jsonDict ["health"] as Dictionary<string, object>);
        }

        private void Deserialize (Dictionary<string, object> health)
        {
            slot.health.lives = (int)health ["lives"];
            // A string without an offset is parsed as Unspecified and is treated as local time
            // when it is converted to UTC. A null or malformed string makes DateTime.Parse throw.
            slot.health.timeToRefill = DateTime.Parse (health ["timeToRefill"] as string).ToUniversalTime ();
        }

        #region PROPERTIES

        public int Lives
        {
            get { return slot.health.lives; }
            set { slot.health.lives = value; }
        }

        public DateTime TimeToRefill
        {
            get { return slot.health.timeToRefill; }
            set { slot.health.timeToRefill = value; }
        }

        #endregion
    }
}
