// Stand-in for DOTween's extension methods (DG.Tweening: shortcuts DOFade/DOScale/DOLocalMoveY/DOPunchScale, settings, Kill).
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.color.a;
                return t =>
                {
                    var c = target.color;
                    c.a = Lerp.Float(from, endValue, t);
                    target.color = c;
                };
            });
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.volume;
                return t => target.volume = Lerp.Float(from, endValue, t);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return t => target.localScale = Lerp.Vector(from, endValue, t);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t =>
                {
                    var p = target.localPosition;
                    p.y = Lerp.Float(from, endValue, t);
                    target.localPosition = p;
                };
            });
        }

        // Shakes the scale by up to `punch` with `vibrato` swings, dying out and ending at the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                // Elasticity is used unclamped here, so values above 1 swing further back, unlike
                // DOTween, which clamps it to 0..1.
                return t => target.localScale = from + punch * Lerp.Punch(t, vibrato, elasticity);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(s.Duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(s.LastAt, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Stops the tween without completing it (null or finished tweens are ignored).
        public static void Kill(this Tween t, bool complete = false)
        {
            // The complete argument is ignored: the tween is only removed, with no jump to its end
            // value and no OnComplete call, unlike DOTween, where Kill(true) completes the tween
            // first.
            if (t != null && t.active)
            {
                Core.TweenManager.Remove(t);
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    // How values move between start and end.
    internal static class Lerp
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Vector(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        internal static float Punch(float t, int vibrato, float elasticity)
        {
            float s = (float)Math.Sin(Math.PI * Math.Max(vibrato, 1) * t) * (1f - t);
            return s < 0f ? s * elasticity : s;
        }
    }
}
