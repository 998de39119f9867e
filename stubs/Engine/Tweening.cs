// Stand-in for DOTween (DG.Tweening), not the library itself: the tweens that the game's scripts start,
// run in the engine's frame loop over their duration, with delay, ease, loops and OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InQuart, OutQuad, OutSine, OutCirc, OutBack, InBack, InOutBack, OutElastic, OutBounce }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed, overshoot = 1.70158f;
        internal int loops = 1, loopsDone;
        internal Ease ease = Ease.OutQuad;
        internal Action begin;
        internal Action<float, float> apply;   // (eased progress, raw progress)
        internal TweenCallback onComplete;
        internal bool started, killed;
    }

    public class Tweener : Tween
    {
        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener SetEase(Ease e, float overshoot) { ease = e; this.overshoot = overshoot; return this; }
        public Tweener SetDelay(float d) { delay = d; return this; }
        public Tweener SetLoops(int n) { loops = n; return this; }
        public Tweener OnComplete(TweenCallback c) { onComplete = c; return this; }
    }

    public static class DOTween
    {
        static List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action begin, Action<float, float> apply)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Kill(UnityEngine.Object target) { foreach (var t in tweens.Where(t => ReferenceEquals(t.target, target))) t.killed = true; }

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (t.killed || t.target == null) { t.killed = true; continue; }
                t.elapsed += dt;
                if (t.elapsed < t.delay - 1e-5f) continue;
                if (!t.started) { t.started = true; t.begin?.Invoke(); }
                float raw = t.duration <= 0 ? 1 : Math.Min(1, (t.elapsed - t.delay) / t.duration);
                t.apply(Evaluate(t.ease, raw, t.overshoot), raw);
                if (raw < 1) continue;
                if (t.loops < 0 || ++t.loopsDone < t.loops) { t.elapsed = t.delay; continue; }
                t.killed = true;
                try { t.onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Reset() => tweens.Clear();

        static float Evaluate(Ease e, float t, float s)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.InOutBack:
                    s *= 1.525f; t *= 2;
                    if (t < 1) return 0.5f * (t * t * ((s + 1) * t - s));
                    t -= 2; return 0.5f * (t * t * ((s + 1) * t + s) + 2);
                case Ease.OutElastic: return t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Move(Transform t, Func<Vector3> from, Func<Vector3, Vector3> to, Action<Vector3> set, float duration)
        {
            Vector3 start = default, end = default;
            return DOTween.Add(t, duration, () => { start = from(); end = to(start); }, (e, r) => set(Vector3.LerpUnclamped(start, end, e)));
        }
        public static Tweener DOMove(this Transform t, Vector3 to, float duration) => Move(t, () => t.position, s => to, v => t.position = v, duration);
        public static Tweener DOMoveY(this Transform t, float y, float duration) => Move(t, () => t.position, s => new Vector3(s.x, y, s.z), v => t.position = v, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) => Move(t, () => t.localPosition, s => to, v => t.localPosition = v, duration);
        public static Tweener DOScale(this Transform t, Vector3 to, float duration) => Move(t, () => t.localScale, s => to, v => t.localScale = v, duration);

        /// <summary>Punch and shake swing around the start and end where they began.</summary>
        static Tweener Swing(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 amount, float duration, int vibrato, bool random)
        {
            Vector3 start = default;
            return DOTween.Add(t, duration, () => start = get(), (e, r) =>
            {
                if (r >= 1) { set(start); return; }
                float wave = (float)Math.Sin(r * Math.PI * 2 * Math.Max(1, vibrato)) * (1 - r);
                var dir = random ? new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) : Vector3.one;
                set(start + Vector3.Scale(amount, dir) * wave);
            });
        }
        /// <summary>
        /// Elasticity, snapping, randomness and fadeOut are ignored in these punch and shake
        /// tweens, and the swing simply decays linearly, unlike DOTween, which uses them to shape
        /// the motion.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) => Swing(t, () => t.localScale, v => t.localScale = v, punch, duration, vibrato, false);
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) => Swing(t, () => t.localPosition, v => t.localPosition = v, punch, duration, vibrato, false);
        public static Tweener DOShakeRotation(this Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut) => Swing(t, () => t.eulerAngles, v => t.eulerAngles = v, new Vector3(0, 0, strength), duration, vibrato, true);
        public static Tweener DOShakeScale(this Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut) => Swing(t, () => t.localScale, v => t.localScale = v, new Vector3(strength, strength, 0), duration, vibrato, true);

        /// <summary>Moves to the end while rising and falling jumpPower (world units) numJumps times.</summary>
        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = default;
            return DOTween.Add(t, duration, () => start = t.position, (e, r) =>
                t.position = Vector3.LerpUnclamped(start, end, r) + new Vector3(0, jumpPower * (float)Math.Abs(Math.Sin(r * Math.PI * numJumps)), 0)).SetEase(Ease.Linear);
        }

        public static Tweener DOColor(this SpriteRenderer r, Color to, float duration) { Color start = default; return DOTween.Add(r, duration, () => start = r.color, (e, x) => r.color = Color.Lerp(start, to, e)); }
        public static Tweener DOColor(this Image i, Color to, float duration) { Color start = default; return DOTween.Add(i, duration, () => start = i.color, (e, x) => i.color = Color.Lerp(start, to, e)); }
        public static Tweener DOFade(this Image i, float alpha, float duration)
        {
            float start = 0;
            return DOTween.Add(i, duration, () => start = i.color.a, (e, x) => i.color = new Color(i.color.r, i.color.g, i.color.b, start + (alpha - start) * e));
        }

        /// <summary>
        /// The complete argument is ignored, so killed tweens never jump to their end or run
        /// OnComplete; the method also returns 0, while DOTween returns how many tweens it killed.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) { DOTween.Kill(target); return 0; }
    }
}
