// Stand-in for the Android local notifications plugin (AndroidLocalNotification). Nothing is shown: what the
// game schedules is kept in Scheduled (by id; scheduling an id again replaces it) and what it cancels is
// listed in Cancelled, for a test to read.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidLocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact = 0,
        Exact = 1,
        ExactAndAllowWhileIdle = 2
    }

    public class Notification
    {
        public int Id;
        public long DelaySeconds;
        public DateTime Due;
        public string Title;
        public string Message;
        public Color32 BgColor;
        public bool Sound;
        public bool Vibrate;
        public bool Lights;
        public string BigIcon;
        public NotificationExecuteMode ExecuteMode;
    }

    /// <summary>The notifications waiting to be shown, by id.</summary>
    public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

    /// <summary>The ids the game cancelled, in order.</summary>
    public static readonly List<int> Cancelled = new List<int>();

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        Scheduled[id] = new Notification
        {
            Id = id, DelaySeconds = delay, Due = DateTime.Now.AddSeconds(delay), Title = title, Message = message, BgColor = bgColor,
            Sound = sound, Vibrate = vibrate, Lights = lights, BigIcon = bigIcon, ExecuteMode = executeMode
        };
    }

    public static void CancelNotification(int id)
    {
        Scheduled.Remove(id);
        Cancelled.Add(id);
    }
}
