// Stand-in for the Unbiased Time plugin: the clock that the game reads through UnbiasedTime.Instance.Now().
// The plugin corrects the device clock against the system uptime on a phone; here the system clock is the
// time source.
using System;

public class UnbiasedTime
{
    static UnbiasedTime s_Instance;

    public static UnbiasedTime Instance
    {
        get
        {
            if (s_Instance == null) s_Instance = new UnbiasedTime();
            return s_Instance;
        }
    }

    /// <summary>The current local date and time.</summary>
    public DateTime Now()
    {
        return DateTime.Now;
    }
}
