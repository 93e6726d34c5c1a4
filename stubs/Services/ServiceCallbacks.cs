// Not a stand-in of any library: the shared helper of the service stand-ins (billing, sign-in, analytics).
// A real service answers from its native side some frames after the call; the stand-ins answer on the next
// frame of the headless frame driver (queued in frame N, run in frame N+1) in the same way, so code that starts waiting after its call (as the
// store and cloud code do) sees the answer. Answers queued before HeadlessHost.Reset are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
    internal static class ServiceCallbacks
    {
        static readonly List<KeyValuePair<int, Action>> s_Pending = new List<KeyValuePair<int, Action>>();
        static bool s_Registered;
        static int s_LastFrame;

        /// <summary>Runs the answer on the next frame.</summary>
        internal static void NextFrame(Action answer)
        {
            if (!s_Registered)
            {
                s_Registered = true;
                HeadlessHost.AddUpdater(Deliver);
            }
            DropIfReset();
            s_Pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
        }

        static void Deliver()
        {
            DropIfReset();
            if (s_Pending.Count == 0) return;
            var due = s_Pending.FindAll(p => p.Key < Time.frameCount);
            s_Pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due)
            {
                try { p.Value(); }
                catch (Exception e) { Host.Report(e); }
            }
        }

        // the frame count going back means HeadlessHost.Reset ran: what was queued belongs to the old player
        static void DropIfReset()
        {
            if (Time.frameCount < s_LastFrame) s_Pending.Clear();
            s_LastFrame = Time.frameCount;
        }
    }
}
