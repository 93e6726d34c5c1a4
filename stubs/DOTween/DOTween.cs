// Stand-in for DOTween (DG.Tweening): the static entry point, the enums and the tween manager.
// Tweens are advanced by the headless frame driver (one updater registered with HeadlessHost.AddUpdater),
// with scaled delta time, as DOTween's default update does.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This enum ends at InOutBounce. DOTween's Ease also has Flash, InFlash, OutFlash and
    /// InOutFlash, so code that names those eases does not compile against this stub.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    /// <summary>
    /// Only To and Sequence exist here. DOTween's static class also has Init, Kill, KillAll and
    /// other global controls.
    /// </summary>
    public static class DOTween
    {
        /// <summary>Tweens a float through a getter and a setter, from its value when the tween starts.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Float(null, getter, setter, endValue, duration);
        }

        /// <summary>A virtual tween: calls the setter with a float going from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var t = new TweenerCore<float, float, NoOptions>();
            t.getter = () => startValue;
            t.setter = setter;
            t.toStart = v => startValue;
            t.endValue = endValue;
            t.evaluate = (tw, e) => Mathf.LerpUnclamped(tw.startValue, tw.endValue, e);
            t.distance = tw => Math.Abs(tw.endValue - tw.startValue);
            return TweenManager.Setup(t, null, duration);
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }
    }

    /// <summary>Keeps the playing tweens and advances them once per frame.</summary>
    internal static class TweenManager
    {
        internal const Ease DefaultEase = Ease.OutQuad;
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Registered;
        static int s_LastFrame;

        internal static void Add(Tween t)
        {
            if (!s_Registered)
            {
                s_Registered = true;
                HeadlessHost.AddUpdater(Update);
            }
            CheckHostReset();
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t) { s_Tweens.Remove(t); }

        /// <summary>HeadlessHost.Reset starts a fresh player (the frame count goes back): the old tweens go with it.</summary>
        static void CheckHostReset()
        {
            // DOTween has no such check and never kills tweens on its own because the frame count
            // moved. This stub kills and drops every tween whenever Time.frameCount is lower than
            // on the previous call.
            if (Time.frameCount < s_LastFrame)
            {
                foreach (var t in s_Tweens.ToArray()) t.DoKill();
                s_Tweens.Clear();
            }
            s_LastFrame = Time.frameCount;
        }

        static void Update()
        {
            CheckHostReset();
            foreach (var t in s_Tweens.ToArray())
            {
                if (t.active && t.isPlaying && t.sequenceParent == null) t.Update(Time.deltaTime);
            }
        }

        internal static T Setup<T>(T t, object target, float duration) where T : Tween
        {
            t.target = target;
            t.duration = duration;
            Add(t);
            return t;
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = new TweenerCore<float, float, NoOptions>();
            t.getter = getter;
            t.setter = setter;
            t.toStart = v => v;
            t.endValue = endValue;
            t.evaluate = (tw, e) => Mathf.LerpUnclamped(tw.startValue, tw.endValue, e);
            t.distance = tw => Math.Abs(tw.endValue - tw.startValue);
            return Setup(t, target, duration);
        }

        internal static Tweener Vector3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            var t = new TweenerCore<Vector3, Vector3, NoOptions>();
            t.getter = getter;
            t.setter = setter;
            t.toStart = v => v;
            t.endValue = endValue;
            t.evaluate = (tw, e) => Snap(UnityEngine.Vector3.LerpUnclamped(tw.startValue, tw.endValue, e), snapping);
            t.distance = tw => (tw.endValue - tw.startValue).magnitude;
            return Setup(t, target, duration);
        }

        /// <summary>Tweens one axis (0 x, 1 y, 2 z) of a Vector3; the other axes keep their current values.</summary>
        internal static Tweener Axis(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration, bool snapping)
        {
            var t = new TweenerCore<Vector3, float, NoOptions>();
            t.getter = getter;
            t.setter = setter;
            t.toStart = v => v[axis];
            t.endValue = endValue;
            t.evaluate = (tw, e) =>
            {
                Vector3 v = tw.getter();
                float f = Mathf.LerpUnclamped(tw.startValue, tw.endValue, e);
                v[axis] = snapping ? (float)Math.Round(f) : f;
                return v;
            };
            t.distance = tw => Math.Abs(tw.endValue - tw.startValue);
            return Setup(t, target, duration);
        }

        internal static Tweener Rotation(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Func<Quaternion> endAtStart, float duration)
        {
            var t = new TweenerCore<Quaternion, Quaternion, NoOptions>();
            t.getter = getter;
            t.setter = setter;
            t.toStart = v =>
            {
                t.endValue = endAtStart();
                return v;
            };
            t.evaluate = (tw, e) => Quaternion.SlerpUnclamped(tw.startValue, tw.endValue, e);
            t.distance = tw => Quaternion.Angle(tw.startValue, tw.endValue);
            return Setup(t, target, duration);
        }

        /// <summary>Moves a Vector3 through offsets from its start value (shakes and punches), ending on the start value.</summary>
        internal static Tweener Offsets(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] offsets, float duration)
        {
            var t = new TweenerCore<Vector3, Vector3, NoOptions>();
            t.getter = getter;
            t.setter = setter;
            t.toStart = v => v;
            t.evaluate = (tw, e) =>
            {
                float f = Mathf.Clamp01(e) * offsets.Length;
                int i = Math.Min((int)f, offsets.Length - 1);
                Vector3 from = i == 0 ? UnityEngine.Vector3.zero : offsets[i - 1];
                return tw.startValue + UnityEngine.Vector3.LerpUnclamped(from, offsets[i], f - i);
            };
            t.distance = tw => 0f;
            return Setup(t, target, duration);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        /// <summary>The eased fraction (0..1 in, possibly beyond 1 out for Back/Elastic) of a standard ease.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const float s = 1.70158f;
            const float halfPi = (float)(Math.PI / 2);
            const float pi = (float)Math.PI;
            float u;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * halfPi);
                case Ease.OutSine: return (float)Math.Sin(t * halfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(pi * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: u = t - 1f; return u * u * u + 1f;
                case Ease.InOutCubic: if (t < 0.5f) return 4f * t * t * t; u = 2f * t - 2f; return 0.5f * u * u * u + 1f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: u = t - 1f; return 1f - u * u * u * u;
                case Ease.InOutQuart: if (t < 0.5f) return 8f * t * t * t * t; u = t - 1f; return 1f - 8f * u * u * u * u;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: u = t - 1f; return 1f + u * u * u * u * u;
                case Ease.InOutQuint: if (t < 0.5f) return 16f * t * t * t * t * t; u = t - 1f; return 1f + 16f * u * u * u * u * u;
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: u = t - 1f; return (float)Math.Sqrt(1 - u * u);
                case Ease.InOutCirc: if (t < 0.5f) return 0.5f * (1f - (float)Math.Sqrt(1 - 4 * t * t)); u = 2f * t - 2f; return 0.5f * ((float)Math.Sqrt(1 - u * u) + 1f);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f;
                case Ease.InOutBack:
                {
                    const float s2 = s * 1.525f;
                    if (t < 0.5f) { u = 2f * t; return 0.5f * u * u * ((s2 + 1f) * u - s2); }
                    u = 2f * t - 2f;
                    return 0.5f * (u * u * ((s2 + 1f) * u + s2) + 2f);
                }
                case Ease.InElastic: return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - 0.075) * 2 * Math.PI / 0.3));
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3)) + 1f;
                case Ease.InOutElastic:
                {
                    double p = 0.45, q = p / 4, v = 2 * t - 1;
                    if (v < 0) return -0.5f * (float)(Math.Pow(2, 10 * v) * Math.Sin((v - q) * 2 * Math.PI / p));
                    return (float)(Math.Pow(2, -10 * v) * Math.Sin((v - q) * 2 * Math.PI / p) * 0.5 + 1);
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
            }
            return t;
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
