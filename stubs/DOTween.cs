// Stand-in for DOTween (DG.Tweening) and its UI/TextMeshPro shortcuts. Tweens run as DOTween runs
// them: they autoplay, update once a frame in creation order, read their start value at their first
// update (a zero-duration tween lands then), ease OutQuad, run on unscaled time after SetUpdate(true),
// call OnComplete when done (an error there is logged, as safe mode does), and Kill stops one without
// it (Kill(true) first completes it). A tween appended to a Sequence is run by it.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal bool unscaled, started, done, nested;
        internal float elapsed, duration;
        internal TweenCallback onComplete;

        internal virtual bool TargetGone => false;
        internal virtual void Begin() { }
        internal abstract void Apply(float position);

        internal void Goto(float position)
        {
            if (!started) { started = true; Begin(); }
            elapsed = Math.Min(position, duration);
            Apply(elapsed);
            if (elapsed >= duration)
            {
                done = true;
                // Safe mode: an error in a callback is logged and the tweens go on.
                try { onComplete?.Invoke(); }
                catch (Exception e) { Host.LogException(e); }
            }
        }
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly bool hasTarget;
        readonly Func<Action<float>> startup;
        Action<float> set;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.duration = duration;
            this.startup = startup;
            DOTween.tweens.Add(this);
        }

        internal override bool TargetGone => hasTarget && target == null;
        internal override void Begin() => set = startup();

        internal override void Apply(float position)
        {
            if (TargetGone) return;
            // t*(2-t) is OutQuad, fixed for every tween here. DOTween also uses OutQuad by default
            // but lets SetEase choose another ease, and this stub has no way to do that.
            float t = duration <= 0 ? 1 : position / duration;
            set(t * (2 - t));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        internal float lastStart;

        internal Sequence() => DOTween.tweens.Add(this);

        internal void Insert(float start, Tween t)
        {
            t.nested = true;
            DOTween.tweens.Remove(t);
            items.Add((start, t));
            lastStart = start;
            duration = Math.Max(duration, start + t.duration);
        }

        internal override void Apply(float position)
        {
            foreach (var (start, tween) in items)
                if (!tween.done && position >= start) tween.Goto(position - start);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        internal static void Update(float scaled, float unscaled)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.done || t.nested) continue;
                if (t.TargetGone) { t.done = true; continue; }
                t.Goto(t.elapsed + (t.unscaled ? unscaled : scaled));
            }
            tweens.RemoveAll(t => t.done || t.nested);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => new Tweener(null, delay, () => _ => { }) { unscaled = ignoreTimeScale, onComplete = callback };
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Insert(s.lastStart, t); return s; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween => t;
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && !t.done) t.Goto(t.duration);
            t.done = true;
        }
    }

    public static class ShortcutExtensions
    {
        // A float tween: reads its start with get at the first update, then sets the eased value.
        static Tweener To(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float endValue)
            => new Tweener(target, duration, () =>
            {
                float from = get();
                return p => set(from + (endValue - from) * p);
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = from + (endValue - from) * p;
            });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => To(target, duration, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => new Tweener(target, duration, () =>
            {
                Color from = target.color;
                return p => target.color = Color.Lerp(from, endValue, p);
            });

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => To(target, duration, () => target.color.a,
                a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => To(target, duration, () => target.alpha, a => target.alpha = a, endValue);

        public static Tweener DOValue(this Slider target, float endValue, float duration)
            => To(target, duration, () => target.value, v => target.value = v, endValue);
    }
}
