/*
 * Old-format lives and refill time. The constructor sets timeToRefill one day before UTC now, and
 * UpdateWithRealTime does the same using the UnbiasedTime clock instead.
 */
namespace SaveGame.Slots.None
{
    using System;
	
    [System.Serializable]
    public class HealthSlot
    {
        public int lives;
        public DateTime timeToRefill;

        public HealthSlot ()
        {
            lives = 0;
			timeToRefill = DateTime.UtcNow.AddDays (-1);
        }

        public void UpdateWithRealTime ()
        {
            timeToRefill = UnbiasedTime.Instance.Now().AddDays (-1);
        }
    }
}
