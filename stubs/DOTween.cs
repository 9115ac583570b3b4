// Stand-in for DOTween (DG.Tweening): tweens run on the engine's frame clock, move their target to the
// end value over their duration (linear easing), then run OnComplete; a Sequence runs its parts in order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        InCubic,
        OutCubic,
    }

    public enum LoopType
    {
        Yoyo,
        Incremental,
    }

    public enum PathType
    {
        CatmullRom,
    }

    public enum PathMode
    {
        Full3D,
    }

    public enum RotateMode
    {
        LocalAxisAdd,
    }

    public class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal int loops = 1;
        internal bool killed;
        internal bool nested;
        internal TweenCallback onComplete;
        internal Action start;
        internal Action<float> apply;

        /// <summary>Advances by dt; returns the time left over once the tween is complete, or -1.</summary>
        internal virtual float Advance(float dt)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return -1f;
                }
                dt = -delay;
                delay = 0f;
            }
            if (start != null)
            {
                start();
                start = null;
            }
            elapsed += dt;
            if (duration <= 0f || elapsed >= duration)
            {
                if (apply != null)
                {
                    apply(1f);
                }
                if (loops < 0 || --loops > 0)
                {
                    elapsed = 0f;
                    return -1f;
                }
                float left = duration <= 0f ? dt : elapsed - duration;
                Complete();
                return left;
            }
            if (apply != null)
            {
                apply(elapsed / duration);
            }
            return -1f;
        }

        internal virtual bool TargetDestroyed()
        {
            var target = this.target as UnityEngine.Object;
            return !ReferenceEquals(target, null) && target == null;
        }

        internal void Complete()
        {
            killed = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        readonly List<List<Tween>> groups = new List<List<Tween>>();

        internal void Add(Tween t, bool join)
        {
            t.nested = true;
            DOTween.tweens.Remove(t);
            if (!join || groups.Count == 0)
            {
                groups.Add(new List<Tween>());
            }
            groups[groups.Count - 1].Add(t);
        }

        internal override bool TargetDestroyed()
        {
            return groups.Any(g => g.Any(t => t.TargetDestroyed()));
        }

        internal override float Advance(float dt)
        {
            while (groups.Count > 0)
            {
                var group = groups[0];
                float left = float.MaxValue;
                foreach (var t in group.ToList())
                {
                    if (!t.killed)
                    {
                        float l = t.Advance(dt);
                        left = Math.Min(left, l < 0f ? -1f : l);
                    }
                }
                if (group.Any(t => !t.killed))
                {
                    return -1f;
                }
                groups.RemoveAt(0);
                dt = left == float.MaxValue ? dt : Math.Max(0f, left);
            }
            Complete();
            return dt;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            var s = new Sequence();
            tweens.Add(s);
            return s;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        /// <summary>As DOTween's safe mode: a tween whose target is destroyed dies, and a failing callback is logged.</summary>
        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (!t.killed && t.TargetDestroyed())
                {
                    t.killed = true;
                }
                if (!t.killed)
                {
                    Engine.Safe(() => t.Advance(dt));
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static Tweener To(object target, float duration, Action start, Action<float> apply)
        {
            return Add(new Tweener { target = target, duration = duration, start = start, apply = apply });
        }

        internal static Tweener Move(Transform t, float duration, Func<Vector3> from, Func<Vector3, Vector3> to, Action<Vector3> set)
        {
            Vector3 a = Vector3.zero;
            Vector3 b = Vector3.zero;
            return To(t, duration, () => { a = from(); b = to(a); }, p => set(a + (b - a) * p));
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target)
        {
            return DOKill(target, false);
        }

        public static int DOKill(this Component target, bool complete)
        {
            int n = 0;
            foreach (var t in DOTween.tweens.Where(t => t.target == (object)target && !t.killed).ToList())
            {
                if (complete)
                {
                    t.Complete();
                }
                t.killed = true;
                n++;
            }
            return n;
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Move(target, duration, () => target.localPosition, a => endValue, v => target.localPosition = v);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Move(target, duration, () => target.localPosition, a => new Vector3(endValue, a.y, a.z), v => target.localPosition = v);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Move(target, duration, () => target.localPosition, a => new Vector3(a.x, endValue, a.z), v => target.localPosition = v);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping)
        {
            // The snapping flag is ignored here; DOTween with snapping on rounds the moved values
            // to whole numbers.
            return DOLocalMoveY(target, endValue, duration);
        }

        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // Nothing jumps here: the target moves in a straight line to the end value, whereas
            // DOTween arcs it jumpPower high, numJumps times, on the way.
            return DOLocalMove(target, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Move(target, duration, () => target.position, a => endValue, v => target.position = v);
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            // Only the last waypoint counts: the target moves straight to it, whereas DOTween
            // follows every waypoint along the path type.
            return DOTween.Move(target, duration, () => target.position, a => path.Length > 0 ? path[path.Length - 1] : a, v => target.position = v);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // Nothing turns: the tween only waits out its duration and then completes, whereas
            // DOTween rotates the target to the end value.
            return DOTween.To(target, duration, null, null);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // Like DOLocalRotate here, this waits and completes without rotating.
            return DOTween.To(target, duration, null, null);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Move(target, duration, () => target.localScale, a => endValue, v => target.localScale = v);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Move(target, duration, () => target.localScale, a => new Vector3(a.x, endValue, a.z), v => target.localScale = v);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color a = target.color;
            return DOTween.To(target, duration, () => a = target.color, p => target.color = new Color(a.r + (endValue.r - a.r) * p, a.g + (endValue.g - a.g) * p, a.b + (endValue.b - a.b) * p, a.a + (endValue.a - a.a) * p));
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            float a = target.value;
            return DOTween.To(target, duration, () => a = target.value, p => target.value = a + (endValue - a) * p);
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, false);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(t, true);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // The ease is ignored, so every tween here runs linearly; DOTween shapes the progress
            // with the chosen curve.
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // The loop type is ignored: each loop starts again from the first start value, as
            // DOTween's Restart does, instead of playing back for Yoyo or adding the change for
            // Incremental.
            t.loops = loops;
            return t;
        }
    }
}
