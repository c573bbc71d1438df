// Stand-in for DOTween (DG.Tweening): not its code. Tweens and sequences that run over the frames
// of the stand-in engine, with the calls the game uses. A tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InBack, OutBack, OutElastic, OutBounce }

    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed, nested;

        /// <summary>Moves to this time; true once the end is reached.</summary>
        internal abstract bool Goto(float time);

        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (complete && Goto(duration)) onComplete?.Invoke();
        }

        internal static float Eval(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.OutElastic: return t <= 0 || t >= 1 ? t : MathF.Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * 2 * MathF.PI / 3) + 1;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t * (2 - t);
            }
        }
    }

    /// <summary>Tweens one value of a target from its value at the first step (or a From value) to an end.</summary>
    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Func<Vector3, Vector3, float, Vector3> blend;
        Vector3 start, end;
        bool begun, hasFrom;

        internal Tweener(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end,
            Func<Vector3, Vector3, float, Vector3> blend = null)
        {
            this.target = target; this.duration = duration; this.get = get; this.set = set; this.end = end;
            this.blend = blend ?? Vector3.Lerp;
            DOTween.Add(this);
        }

        /// <summary>Starts from this value (every axis) instead of the current one.</summary>
        public Tweener From(float fromValue)
        {
            start = new Vector3(fromValue, fromValue, fromValue);
            hasFrom = begun = true;
            set(start);
            return this;
        }

        internal override bool Goto(float time)
        {
            if (target == null) { killed = true; return false; }
            if (!begun) { start = get(); begun = true; }
            elapsed = Math.Min(time, duration);
            float t = duration <= 0 ? 1 : elapsed / duration;
            set(blend(start, end, Eval(ease, t)));
            return elapsed >= duration;
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        readonly HashSet<int> finished = new HashSet<int>();
        float lastStart;

        internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

        /// <summary>
        /// Insert is private in this stub, so only Append, Join, AppendCallback and AppendInterval
        /// place items; DOTween's Sequence offers a public Insert at any time position.
        /// </summary>
        Sequence Insert(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null) { tween.nested = true; duration = Math.Max(duration, at + tween.duration); }
            items.Add((at, tween, callback));
            lastStart = at;
            return this;
        }

        public Sequence Append(Tween tween) => Insert(duration, tween, null);
        public Sequence Join(Tween tween) => Insert(lastStart, tween, null);
        public Sequence AppendCallback(TweenCallback callback) => Insert(duration, null, callback);
        public Sequence AppendInterval(float interval) { lastStart = duration; duration += interval; return this; }

        internal override bool Goto(float time)
        {
            elapsed = Math.Min(time, duration);
            for (int i = 0; i < items.Count && !killed; i++)
            {
                var (at, tween, callback) = items[i];
                if (at > elapsed || finished.Contains(i)) continue;
                if (callback != null) { finished.Add(i); callback(); }
                else if (tween.killed || tween.Goto(elapsed - at)) finished.Add(i);
            }
            return elapsed >= duration;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
                tweens.Clear();
            }
            tweens.Add(tween);
        }

        /// <summary>Plays every tween that is not inside a sequence, once a frame.</summary>
        internal class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var tween in tweens.ToArray())
                {
                    if (!tween.killed && !tween.nested && tween.Goto(tween.elapsed + Time.deltaTime) && !tween.killed)
                    {
                        tween.killed = true;
                        tween.onComplete?.Invoke();
                    }
                }
                tweens.RemoveAll(t => t.killed || t.nested);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween { tween.ease = ease; return tween; }
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween { tween.onComplete = action; return tween; }
        public static T Play<T>(this T tween) where T : Tween => tween;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, () => target.localScale, v => target.localScale = v, Vector3.one * endValue);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () => target.position, v => target.position = v, endValue);

        /// <summary>
        /// The mode argument is ignored in this stub, which lerps the Euler angles. In DOTween,
        /// Fast takes the shortest rotation and FastBeyond360 can turn past 360 degrees.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue);

        /// <summary>Shakes around the start position with a strength that dies away, and ends where it began.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90) =>
            new Tweener(target, duration, () => target.localPosition, v => target.localPosition = v, Vector3.zero,
                (start, _, t) => t >= 1 ? start : start + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * strength * (1 - t))
            { ease = Ease.Linear };

        /// <summary>Moves to the end in numJumps hops of jumpPower height.</summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            new Tweener(target, duration, () => target.position, v => target.position = v, endValue,
                (start, end, t) => Vector3.Lerp(start, end, t) + Vector3.up * jumpPower * MathF.Abs(MathF.Sin(MathF.PI * numJumps * t)));

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            new Tweener(target, duration, () => new Vector3(target.color.a, 0), v => target.color = new Color(target.color.r, target.color.g, target.color.b, v.x), new Vector3(endValue, 0));

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, () => new Vector3(target.alpha, 0), v => target.alpha = v.x, new Vector3(endValue, 0));
    }
}
