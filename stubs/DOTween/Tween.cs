// Stand-in for DOTween (DG.Tweening: Tween, Tweener, Sequence, Ease, DOTween): tweens run on the simulated frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutCubic, OutCirc, OutExpo }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float delay, elapsed;
        internal int loops = 1, loopIndex;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true, done;

        /// <summary>
        /// Internal here and one loop long, so game code cannot read it, unlike DOTween, whose
        /// public Duration(includeLoops) extension counts the loops by default.
        /// </summary>
        internal abstract float Duration { get; }
        internal abstract bool TargetGone { get; }
        internal abstract void Apply(float t);   // t: raw progress 0..1 within one loop
        internal virtual void Rewind() { }

        // One frame for a tween that runs by itself (not inside a Sequence).
        internal void Tick(float dt)
        {
            if (TargetGone)
            {
                TweenManager.Remove(this);
                return;
            }
            elapsed += dt;
            float pos = elapsed - delay, d = Duration;
            if (pos < 0f)
            {
                return;
            }
            if (d <= 0f || (loops >= 0 && pos >= d * loops - 1e-5f))
            {
                Complete();
                return;
            }
            int index = (int)(pos / d);
            while (loopIndex < index)
            {
                Apply(1f);
                Rewind();
                loopIndex++;
            }
            Apply((pos - index * d) / d);
        }

        internal void Complete()
        {
            Apply(1f);
            TweenManager.Remove(this);
            onComplete?.Invoke();
        }

        internal static float Eased(Ease ease, float t)
        {
            float u = 1f - t;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutCubic: return 1f - u * u * u;
                case Ease.OutCirc: return (float)Math.Sqrt(1f - u * u);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                default: return t * (2f - t);
            }
        }
    }

    // A tween of one value; the start value is read when the tween starts (after its delay).
    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Func<Action<float>> begin;
        Action<float> setter;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            TweenManager.Add(this);
        }

        internal override float Duration => duration;
        internal override bool TargetGone => target == null;

        internal override void Apply(float t)
        {
            setter ??= begin();
            setter(Eased(ease, Math.Clamp(t, 0f, 1f)));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastAt, duration;

        internal Sequence()
        {
            ease = Ease.Linear;
            TweenManager.Add(this);
        }

        internal override float Duration => duration;
        internal float LastAt => lastAt;

        internal override bool TargetGone
        {
            get
            {
                foreach (var item in items)
                {
                    if (item.tween.TargetGone)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal void Insert(float at, Tween tween)
        {
            TweenManager.Remove(tween);
            tween.active = true;
            items.Add((at, tween));
            lastAt = at;
            duration = Math.Max(duration, at + tween.delay + tween.Duration);
        }

        internal override void Apply(float t)
        {
            float pos = Eased(ease, t) * duration;
            foreach (var (at, tween) in items)
            {
                float local = pos - at - tween.delay;
                if (tween.done || local < 0f)
                {
                    continue;
                }
                float d = tween.Duration;
                float p = d <= 0f ? 1f : Math.Min(local / d, 1f);
                tween.Apply(p);
                if (p >= 1f)
                {
                    tween.done = true;
                    tween.onComplete?.Invoke();
                }
            }
        }

        // Back to the start of a loop: later tweens first, so the earliest start values win.
        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var tween = items[i].tween;
                tween.Apply(0f);
                tween.done = false;
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }
}

namespace DG.Tweening.Core
{
    // Runs every tween that is not inside a Sequence, once per frame after the coroutines.
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            EngineLoop.AfterCoroutines += Update;
            EngineLoop.OnReset += () =>
            {
                foreach (var t in tweens)
                {
                    t.active = false;
                }
                tweens.Clear();
            };
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            t.active = false;
            tweens.Remove(t);
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                try
                {
                    t.Tick(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
