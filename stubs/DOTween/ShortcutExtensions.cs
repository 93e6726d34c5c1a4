// Stand-in for DOTween's shortcut extensions on Transform (DOMove*, DOLocalMove*, DOScale*, DORotate*,
// DOLocalRotate, DOLookAt, DOPath, DOShakePosition, DOPunchScale). Start values are read when the tween
// starts (after its delay), as DOTween does.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Vector3(target, () => target.position, x => target.position = x, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Axis(target, () => target.position, x => target.position = x, 1, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Vector3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Axis(target, () => target.localPosition, x => target.localPosition = x, 0, endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Vector3(target, () => target.localScale, x => target.localScale = x, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return TweenManager.Axis(target, () => target.localScale, x => target.localScale = x, 0, endValue, duration, false);
        }

        /// <summary>Rotates to the given euler angles (world) the shortest way.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DORotate takes a RotateMode argument. Here there is none: the euler angles
            // become a single quaternion and the turn is always the shortest slerp, so turns of
            // more than 360 degrees cannot be asked for.
            Quaternion end = Quaternion.Euler(endValue);
            return TweenManager.Rotation(target, () => target.rotation, x => target.rotation = x, () => end, duration);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return TweenManager.Rotation(target, () => target.rotation, x => target.rotation = x, () => endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            // As with DORotate, there is no RotateMode argument, unlike DOTween's DOLocalRotate.
            Quaternion end = Quaternion.Euler(endValue);
            return TweenManager.Rotation(target, () => target.localRotation, x => target.localRotation = x, () => end, duration);
        }

        /// <summary>Turns the transform's forward towards a world point (as seen when the tween starts).</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            // DOTween's DOLookAt also takes an axis constraint and an up vector. Here all axes
            // turn, and up is always Vector3.up.
            return TweenManager.Rotation(target, () => target.rotation, x => target.rotation = x,
                () =>
                {
                    Vector3 dir = towards - target.position;
                    return dir == Vector3.zero ? target.rotation : Quaternion.LookRotation(dir, Vector3.up);
                }, duration);
        }

        /// <summary>Moves along the waypoints, starting from the current position; speed is constant along the path.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // gizmoColor is ignored here. In DOTween it only sets the color of the path gizmo
            // drawn in the editor.
            var t = new TweenerCore<Vector3, Path, PathOptions>();
            t.getter = () => target.position;
            t.setter = x => target.position = x;
            t.endValue = new Path(pathType, (Vector3[])path.Clone(), resolution);
            t.plugOptions.mode = pathMode;
            t.toStart = v =>
            {
                t.endValue.StartFrom(v);
                return t.endValue;
            };
            t.evaluate = (tw, e) => tw.endValue.GetPoint(e);
            t.distance = tw => tw.endValue.length;
            return TweenManager.Setup(t, target, duration);
        }

        /// <summary>Shakes the local position around where it is, strength fading out, vibrato shakes a second.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10)
        {
            // DOTween's DOShakePosition also takes randomness, snapping and fadeOut arguments.
            // Here randomness is fixed at 90, there is no snapping, and the strength always fades
            // out.
            const float randomness = 90f;
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count];
            Vector3 dir = UnityEngine.Random.onUnitSphere;
            for (int i = 0; i < count - 1; i++)
            {
                if (i > 0)
                {
                    Vector3 axis = Vector3.Cross(dir, UnityEngine.Random.onUnitSphere);
                    if (axis == Vector3.zero) axis = Vector3.up;
                    dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-randomness, randomness), axis) * -dir;
                }
                offsets[i] = dir.normalized * (strength * (count - 1 - i) / (count - 1));
            }
            offsets[count - 1] = Vector3.zero;
            return TweenManager.Offsets(target, () => target.localPosition, x => target.localPosition = x, offsets, duration);
        }

        /// <summary>Punches the scale towards start + punch and springs back, elasticity scaling the swings back.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                float decay = (float)(count - 1 - i) / (count - 1);
                offsets[i] = i % 2 == 0 ? punch * decay : -punch * (decay * Mathf.Clamp01(elasticity));
            }
            offsets[count - 1] = Vector3.zero;
            return TweenManager.Offsets(target, () => target.localScale, x => target.localScale = x, offsets, duration);
        }
    }
}
