/*
 * Loads lives and two timestamps from the health section of a parsed JSON dictionary into the
 * slot, then exposes them as properties that read and write slot.health directly.
 */
using SaveGame.Slots;
using System;
using System.Collections.Generic;

namespace SaveGame.Areas
{
    public class Health
    {
        private ObbeNia slot;

        public Health(ObbeNia slot, Dictionary<string, object> jsonDict)
        {
            this.slot = slot;
            if (jsonDict == null)
                return;
            Deserialize(jsonDict["health"] as Dictionary<string, object>);
        }

        private void Deserialize(Dictionary<string, object> health)
        {
            slot.health.lives = (int)health["lives"];
            // DateTime.Parse reads the text and ToUniversalTime converts the result to UTC,
            // treating an unmarked time as local; a missing or non-string value makes Parse throw.
            slot.health.timeToRefill = DateTime.Parse ( health["timeToRefill"] as string ).ToUniversalTime();
            slot.health.timeToEndOfInfiniteLives = DateTime.Parse( health["timeToEndOfInfiniteLives"] as string ).ToUniversalTime();
        }

        public int Lives
        {
            get { return slot.health.lives; }
            set { slot.health.lives = value; }
        }

        public DateTime TimeToRefill
        {
            get { return slot.health.timeToRefill; }
            // Stored as given, with no conversion to UTC.
            set {
                slot.health.timeToRefill = value;
            }
        }

        public DateTime TimeToEndOfInfiniteLives
        {
            get { return slot.health.timeToEndOfInfiniteLives; }
            set {
                slot.health.timeToEndOfInfiniteLives = value;
            }
        }
    }
}
