// Stand-in for the Unbiased Time plugin: the clock that the game reads through UnbiasedTime.Instance.Now().
// The plugin corrects the device clock against the system uptime on a phone. Here the uptime is the host's
// (Time.realtimeSinceStartup, which HeadlessHost.Step/Advance drive): the clock is the system clock taken when
// the host's time starts (again after HeadlessHost.Reset) plus the host's time since, so it moves with the frames.
using System;
using UnityEngine;

public class UnbiasedTime
{
    static UnbiasedTime s_Instance;
    static DateTime s_Origin;
    static float s_LastUptime;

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
        float uptime = Time.realtimeSinceStartup;
        if (s_Origin == default(DateTime) || uptime < s_LastUptime)
        {
            s_Origin = DateTime.Now.AddSeconds(-uptime);
        }
        s_LastUptime = uptime;
        return s_Origin.AddSeconds(uptime);
    }
}
