/*
 * Old-format inbox entry made of a location and its rewards. Both constructors create an empty
 * rewards list, so rewards is never null on a new entry.
 */
namespace SaveGame.Slots.None
{
    using System.Collections.Generic;
    using ObnoNex.RewardsSystem;

    [System.Serializable]
    public class InboxSlot
    {
        public string location;
        public List<Reward> rewards;
        public InboxSlot ()
        {
            rewards = new List<Reward> ();
        }

        public InboxSlot (string location) : this ()
        {
            this.location = location;
        }
    }
}
