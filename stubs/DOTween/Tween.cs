// Stand-in for DOTween's Tween, Tweener and Sequence, and the settings/control extensions the game calls
// (SetEase, SetDelay, SetLoops, SetSpeedBased, OnStart/OnUpdate/OnComplete, Play, Kill, Rewind, Complete,
// IsPlaying, IsComplete, Elapsed, WaitForCompletion). Times are in seconds; loops restart.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        /// <summary>What the tween animates (a Transform, an Image…); null for DOTween.To.</summary>
        public object target;

        internal float duration;
        internal float delay;
        internal float elapsedDelay;
        internal bool delayComplete = true;
        internal int loops = 1;
        internal int completedLoops;
        internal float position;
        internal Ease easeType = TweenManager.DefaultEase;
        internal AnimationCurve customEase;
        internal bool isSpeedBased;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal Sequence sequenceParent;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        /// <summary>The whole length with its loops, without the delay (infinite for endless loops).</summary>
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal float FullPosition
        {
            get { return completedLoops * duration + position; }
        }

        /// <summary>Captures the start values; false when the target is gone.</summary>
        internal abstract bool Startup();

        /// <summary>Renders the tween at a time inside one loop, after wraps loop ends; false when the target is gone.</summary>
        internal abstract bool Render(float loopPosition, int wraps);

        internal abstract void RewindValues();

        internal float EaseAt(float loopPosition)
        {
            float f = duration > 0f ? loopPosition / duration : 1f;
            if (customEase != null)
            {
                float len = customEase.length == 0 ? 0f : customEase[customEase.length - 1].time;
                return customEase.Evaluate(f * len);
            }
            return TweenManager.Evaluate(easeType, f);
        }

        internal bool TargetGone
        {
            get
            {
                var o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        /// <summary>One frame of a top-level tween: delay first, then time.</summary>
        internal void Update(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                delayComplete = true;
            }
            Advance(FullPosition + dt);
        }

        /// <summary>Moves to a time as the playing clock does (startup and OnStart on the first move).</summary>
        internal void Advance(float to)
        {
            if (!startupDone && !DoStartup()) return;
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onStart);
                if (!active) return;
            }
            Goto(to);
        }

        internal bool DoStartup()
        {
            if (!Startup())
            {
                DoKill();
                return false;
            }
            startupDone = true;
            return true;
        }

        /// <summary>Goes to a time (loops included, delay excluded), renders it and fires OnUpdate/OnComplete.</summary>
        internal void Goto(float to)
        {
            bool wasComplete = isComplete;
            int newLoops;
            float pos;
            if (loops >= 0 && to >= FullDuration)
            {
                newLoops = loops;
                pos = duration;
                isComplete = true;
            }
            else if (duration <= 0f)
            {
                newLoops = completedLoops;
                pos = 0f;
            }
            else
            {
                newLoops = (int)(to / duration);
                pos = to - newLoops * duration;
            }
            int wraps = Math.Max(0, (isComplete ? newLoops - 1 : newLoops) - completedLoops);
            completedLoops = isComplete ? newLoops - 1 : newLoops;
            position = pos;
            if (!Render(pos, wraps)) return;
            if (isComplete)
            {
                completedLoops = loops;
                position = 0f;
                if (sequenceParent == null) isPlaying = false;
            }
            Fire(onUpdate);
            if (isComplete && !wasComplete)
            {
                Fire(onComplete);
                if (sequenceParent == null && active) DoKill();
            }
        }

        /// <summary>Brings the values back to the start; the time goes back to 0.</summary>
        internal void GotoStart()
        {
            completedLoops = 0;
            position = 0f;
            isComplete = false;
            if (startupDone) RewindValues();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
            var s = this as Sequence;
            if (s != null)
            {
                foreach (var e in s.entries) e.tween.DoKill();
            }
        }

        internal void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Host.Report(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        /// <summary>Gives new start and end values (and a new duration if positive), and goes back to the start without pausing.</summary>
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1);
    }

    public sealed class Sequence : Tween
    {
        internal class Entry
        {
            public float at;
            public Tween tween;
        }

        internal readonly List<Entry> entries = new List<Entry>();

        internal Sequence()
        {
            duration = 0f;
            easeType = Ease.Linear;
        }

        /// <summary>Places a tween at the sequence's end.</summary>
        public Sequence Append(Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || startupDone) return this;
            TweenManager.Remove(t);
            t.sequenceParent = this;
            t.isPlaying = false;
            entries.Add(new Entry { at = duration, tween = t });
            duration += t.delay + (t.loops < 0 ? t.duration : t.FullDuration);
            return this;
        }

        internal override bool Startup() { return true; }

        internal override bool Render(float loopPosition, int wraps)
        {
            float ease = EaseAt(loopPosition) * duration;
            for (int i = 0; i < wraps; i++)
            {
                RenderChildren(duration);
                RewindValues();
            }
            RenderChildren(ease);
            return active;
        }

        void RenderChildren(float pos)
        {
            foreach (var e in entries)
            {
                var t = e.tween;
                if (!t.active) continue;
                float start = e.at + t.delay;
                if (pos < start || (t.isComplete && t.startupDone)) continue;
                float full = t.loops < 0 ? t.duration : t.FullDuration;
                int savedLoops = t.loops;
                if (t.loops < 0) t.loops = 1;
                t.Advance(Math.Min(pos - start, full));
                t.loops = savedLoops;
                if (!active) return;
            }
        }

        internal override void RewindValues()
        {
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                if (entries[i].tween.active) entries[i].tween.GotoStart();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease;
            t.customEase = null;
            return t;
        }

        /// <summary>Eases with a curve, its time scaled to the tween's duration.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.customEase = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || t.startupDone) return t;
            t.delay = delay;
            t.elapsedDelay = 0f;
            t.delayComplete = delay <= 0f;
            return t;
        }

        /// <summary>Number of cycles (-1 endless); each loop restarts from the start values.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t == null || !t.active || t.startupDone) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            return t;
        }

        /// <summary>The duration given at creation becomes a speed (units, or degrees, per second).</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            if (t == null || !t.active || t.startupDone) return t;
            t.isSpeedBased = isSpeedBased;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete, it first goes to its end (OnComplete fires).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (complete)
            {
                Complete(t);
                if (!t.active) return;
            }
            t.DoKill();
        }

        /// <summary>Goes to the end (no effect on endless loops); OnComplete fires and the tween is killed.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t.loops < 0 || t.isComplete) return;
            if (!t.startupDone && !t.DoStartup()) return;
            t.delayComplete = true;
            t.Goto(t.FullDuration);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            if (!t.isComplete) t.isPlaying = true;
            return t;
        }

        /// <summary>Back to the start values, paused.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            t.isPlaying = false;
            if (includeDelay)
            {
                t.elapsedDelay = 0f;
                t.delayComplete = t.delay <= 0f;
            }
            t.GotoStart();
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }

        /// <summary>False once the tween has been killed (a completed tween is killed unless it is in a Sequence).</summary>
        public static bool IsComplete(this Tween t)
        {
            return t != null && t.active && t.isComplete;
        }

        /// <summary>Length in seconds, delay excluded (a speed-based tween knows it once started).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            return includeLoops ? t.FullDuration : t.duration;
        }

        /// <summary>Seconds played, delay excluded.</summary>
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            return includeLoops ? t.FullPosition : t.position;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTween(t);
        }

        class WaitForTween : CustomYieldInstruction
        {
            readonly Tween m_Tween;

            public WaitForTween(Tween t) { m_Tween = t; }

            public override bool keepWaiting
            {
                get { return m_Tween != null && m_Tween.active && !m_Tween.isComplete; }
            }
        }
    }
}
