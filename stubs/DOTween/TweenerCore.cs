// Stand-in for DOTween's DG.Tweening.Core (DOGetter/DOSetter, TweenerCore), DG.Tweening.Plugins.Options
// (PathOptions) and DG.Tweening.Plugins.Core.PathCore (Path: the waypoints of DOPath, linear or Catmull-Rom,
// walked at constant speed).
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a value of type T1 read and written through a getter and a setter; T2 is what it moves between.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T2 startValue;
        internal T2 endValue;
        internal TPlugOptions plugOptions;
        internal Func<T1, T2> toStart;
        internal Func<TweenerCore<T1, T2, TPlugOptions>, float, T1> evaluate;
        internal Func<TweenerCore<T1, T2, TPlugOptions>, float> distance;

        internal TweenerCore() { }

        internal override bool Startup()
        {
            if (TargetGone) return false;
            startValue = toStart(getter());
            if (isSpeedBased && sequenceParent == null)
            {
                float speed = duration;
                duration = speed > 0f ? distance(this) / speed : 0f;
            }
            return true;
        }

        internal override bool Render(float loopPosition, int wraps)
        {
            if (TargetGone)
            {
                DoKill();
                return false;
            }
            setter(evaluate(this, EaseAt(loopPosition)));
            return true;
        }

        internal override void RewindValues()
        {
            if (!TargetGone) setter(evaluate(this, 0f));
        }

        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1)
        {
            if (!active || sequenceParent != null) return this;
            startValue = Convert(newStartValue);
            endValue = Convert(newEndValue);
            if (newDuration > 0f) duration = newDuration;
            startupDone = true;
            GotoStart();
            return this;
        }

        static T2 Convert(object value)
        {
            if (value is T2) return (T2)value;
            return (T2)System.Convert.ChangeType(value, typeof(T2), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options of a path tween (the mode it was made with).</summary>
    public struct PathOptions
    {
        internal PathMode mode;
    }

    /// <summary>Options of the tweens that have none.</summary>
    internal struct NoOptions
    {
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>The waypoints of a path tween; the tweened object's position at the start is its first point.</summary>
    public class Path
    {
        internal PathType type;
        internal int subdivisionsXSegment;
        internal Vector3[] wps;
        internal float length;
        Vector3[] m_Points;
        float[] m_Params;
        float[] m_Lengths;

        internal Path(PathType type, Vector3[] waypoints, int subdivisionsXSegment)
        {
            this.type = type;
            this.subdivisionsXSegment = Math.Max(1, subdivisionsXSegment);
            wps = waypoints;
        }

        /// <summary>Starts the path at the given point and measures it.</summary>
        internal void StartFrom(Vector3 from)
        {
            var all = new List<Vector3> { from };
            all.AddRange(wps);
            m_Points = all.ToArray();
            int segments = m_Points.Length - 1;
            int sub = type == PathType.Linear ? 1 : subdivisionsXSegment;
            int samples = segments * sub + 1;
            m_Params = new float[samples];
            m_Lengths = new float[samples];
            Vector3 prev = m_Points[0];
            for (int i = 1; i < samples; i++)
            {
                m_Params[i] = (float)i / sub;
                Vector3 p = PointAt(m_Params[i]);
                m_Lengths[i] = m_Lengths[i - 1] + (p - prev).magnitude;
                prev = p;
            }
            length = m_Lengths[samples - 1];
        }

        /// <summary>The point at a fraction of the path's length (constant speed).</summary>
        internal Vector3 GetPoint(float perc)
        {
            if (m_Points.Length == 1 || length <= 0f) return m_Points[m_Points.Length - 1];
            float d = perc * length;
            int i = Array.BinarySearch(m_Lengths, d);
            if (i < 0) i = ~i;
            if (i <= 0) return PointAt(m_Params[0] + (m_Params[1] - m_Params[0]) * (m_Lengths[1] > 0f ? d / m_Lengths[1] : 0f));
            if (i >= m_Lengths.Length) return PointAt(m_Params[m_Params.Length - 1] + (d - length) / length * (m_Points.Length - 1));
            float span = m_Lengths[i] - m_Lengths[i - 1];
            float u = span > 0f ? (d - m_Lengths[i - 1]) / span : 1f;
            return PointAt(m_Params[i - 1] + (m_Params[i] - m_Params[i - 1]) * u);
        }

        /// <summary>The point at a curve parameter: the segment index plus the fraction inside it.</summary>
        Vector3 PointAt(float param)
        {
            int last = m_Points.Length - 1;
            int seg = Mathf.Clamp((int)Math.Floor(param), 0, last - 1);
            float t = param - seg;
            Vector3 p1 = m_Points[seg], p2 = m_Points[seg + 1];
            if (type == PathType.Linear) return Vector3.LerpUnclamped(p1, p2, t);
            Vector3 p0 = seg > 0 ? m_Points[seg - 1] : p1 + (p1 - p2);
            Vector3 p3 = seg + 2 <= last ? m_Points[seg + 2] : p2 + (p2 - p1);
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }
    }
}
