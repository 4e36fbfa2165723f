// Stand-in for DOTween, not DOTween's code: a small tween runner written from the calls the
// project's scripts make, driven by the Unity stand-in's frames.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A callback without arguments, run when a tween completes.</summary>
    public delegate void TweenCallback();

    /// <summary>The curves a tween's value can follow from its start to its end.</summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        OutBack,
        InOutBack,
        OutBounce
    }

    /// <summary>How DORotate reaches its end angles: Fast the shortest way, FastBeyond360 by the full difference.</summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    /// <summary>
    /// One value animated on the engine's frames: after its delay it takes its start value, eases
    /// to the end over its duration, then runs its OnComplete once and is gone (or kept, paused at
    /// the end, for DOTween.Restart when SetAutoKill(false)).
    /// </summary>
    public class Tweener
    {
        internal readonly UnityEngine.Object target;
        internal object id;
        internal bool playing = true;
        internal bool killed;
        internal int stamp;
        private readonly float duration;
        private readonly System.Action begin;
        private readonly System.Action<float> apply;
        private float delay;
        private float time;
        private bool captured;
        private bool autoKill = true;
        private Ease ease = Ease.OutQuad;
        private TweenCallback onComplete;

        /// <summary>Makes a playing tween of target; begin takes the start value, apply sets the value at an eased fraction.</summary>
        internal Tweener(UnityEngine.Object target, float duration, System.Action begin, System.Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            stamp = DOTween.frame;
            DOTween.Add(this);
        }

        /// <summary>Sets the curve the value follows (OutQuad when not set).</summary>
        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>Waits this many seconds before starting.</summary>
        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        /// <summary>Runs action once when the tween reaches its end.</summary>
        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>Names the tween for DOTween.Restart.</summary>
        public Tweener SetId(object id)
        {
            this.id = id;
            return this;
        }

        /// <summary>With false the tween is kept after its end, for DOTween.Restart.</summary>
        public Tweener SetAutoKill(bool autoKill)
        {
            this.autoKill = autoKill;
            return this;
        }

        /// <summary>Stops advancing until restarted.</summary>
        public Tweener Pause()
        {
            playing = false;
            return this;
        }

        /// <summary>Advances by deltaTime; at the end sets the end value, stops, and runs OnComplete.</summary>
        internal void Advance(float deltaTime)
        {
            time += deltaTime;
            if (time < delay)
            {
                return;
            }
            if (!captured)
            {
                begin();
                captured = true;
            }
            float t = duration > 0f ? (time - delay) / duration : 1f;
            if (t < 1f)
            {
                apply(Evaluate(ease, t));
                return;
            }
            apply(1f);
            playing = false;
            if (autoKill)
            {
                DOTween.Kill(this);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>Puts the value back to the start taken at the first start and plays again.</summary>
        internal void Rewind(bool includeDelay, float changeDelayTo)
        {
            if (changeDelayTo >= 0f)
            {
                delay = changeDelayTo;
            }
            time = includeDelay ? 0f : delay;
            if (captured)
            {
                apply(0f);
            }
            playing = true;
            stamp = DOTween.frame;
        }

        /// <summary>The eased fraction at time fraction t (0..1) of the given curve.</summary>
        private static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            const float backInOut = back * 1.525f;
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutBack:
                    t -= 1f;
                    return 1f + (back + 1f) * t * t * t + back * t * t;
                case Ease.InOutBack:
                    t *= 2f;
                    if (t < 1f)
                    {
                        return t * t * ((backInOut + 1f) * t - backInOut) / 2f;
                    }
                    t -= 2f;
                    return (t * t * ((backInOut + 1f) * t + backInOut) + 2f) / 2f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default:
                    return t;
            }
        }
    }

    /// <summary>All tweens alive; the engine steps them each frame.</summary>
    public static class DOTween
    {
        internal static int frame;
        private static readonly List<Tweener> tweens = new List<Tweener>();

        /// <summary>Plays again from its start every kept tween with this id; returns how many.</summary>
        public static int Restart(object id, bool includeDelay = true, float changeDelayTo = -1f)
        {
            int count = 0;
            foreach (Tweener tween in tweens)
            {
                if (tween.id != null && tween.id.Equals(id) && tween.target != null)
                {
                    tween.Rewind(includeDelay, changeDelayTo);
                    count++;
                }
            }
            return count;
        }

        /// <summary>Whether a tween of target is playing (its delay included; a paused or finished one is not).</summary>
        public static bool IsTweening(object target)
        {
            foreach (Tweener tween in tweens)
            {
                if (tween.playing && ReferenceEquals(tween.target, target) && tween.target != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Engine hook, once a frame: advances every playing tween by deltaTime and runs OnCompletes.
        /// Tweens of destroyed targets are dropped; tweens made or restarted during this step wait for the next.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            frame++;
            foreach (Tweener tween in tweens.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                if (tween.target == null)
                {
                    Kill(tween);
                }
                else if (tween.playing && tween.stamp != frame)
                {
                    try
                    {
                        tween.Advance(deltaTime);
                    }
                    catch (System.Exception e)
                    {
                        // Logged like an exception in a script's message, so the frame goes on.
                        World.errors.Add(e);
                        Debug.LogException(e);
                    }
                }
            }
        }

        /// <summary>Engine hook on a world reset: forgets every tween.</summary>
        internal static void Clear()
        {
            tweens.Clear();
        }

        /// <summary>Registers a new tween.</summary>
        internal static void Add(Tweener tween)
        {
            tweens.Add(tween);
        }

        /// <summary>Removes a tween without completing it.</summary>
        internal static void Kill(Tweener tween)
        {
            tween.killed = true;
            tweens.Remove(tween);
        }

        /// <summary>Removes every tween of target without completing them.</summary>
        internal static void KillTarget(UnityEngine.Object target)
        {
            for (int i = tweens.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(tweens[i].target, target))
                {
                    Kill(tweens[i]);
                }
            }
        }
    }

    /// <summary>The DO* calls on Transform and SpriteRenderer that start tweens.</summary>
    public static class TweenShortcuts
    {
        /// <summary>Moves the world position to endValue.</summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return ToVector(target, () => target.position, v => target.position = v, endValue, duration, true, true, true);
        }

        /// <summary>Moves the world x to endValue.</summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return ToVector(target, () => target.position, v => target.position = v, new Vector3(endValue, 0f, 0f), duration, true, false, false);
        }

        /// <summary>Moves the world y to endValue.</summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return ToVector(target, () => target.position, v => target.position = v, new Vector3(0f, endValue, 0f), duration, false, true, false);
        }

        /// <summary>Moves the local position to endValue.</summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return ToVector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, true, true, true);
        }

        /// <summary>Moves the local x to endValue.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return ToVector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(endValue, 0f, 0f), duration, true, false, false);
        }

        /// <summary>Moves the local y to endValue.</summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return ToVector(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0f, endValue, 0f), duration, false, true, false);
        }

        /// <summary>Scales localScale to endValue on every axis.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Scales localScale to endValue.</summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return ToVector(target, () => target.localScale, v => target.localScale = v, endValue, duration, true, true, true);
        }

        /// <summary>Turns eulerAngles to endValue: the shortest way (Fast) or by the full difference (FastBeyond360).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = Vector3.zero;
            Vector3 to = endValue;
            return new Tweener(target, duration, () =>
            {
                from = target.eulerAngles;
                if (mode == RotateMode.Fast)
                {
                    to = from + new Vector3(Turn(from.x, endValue.x), Turn(from.y, endValue.y), Turn(from.z, endValue.z));
                }
            }, e => target.eulerAngles = from + (to - from) * e);
        }

        /// <summary>
        /// Shakes the z rotation around its start, about vibrato swings a second of up to strength
        /// degrees (cut at random by up to randomness / 180, weaker over time when fadeOut), back to the start at the end.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Vector3 from = Vector3.zero;
            float[] points = null;
            return new Tweener(target, duration, () =>
            {
                from = target.eulerAngles;
                int swings = Mathf.Max(1, Mathf.RoundToInt(vibrato * duration));
                float spread = Mathf.Clamp(randomness / 180f, 0f, 1f);
                points = new float[swings + 2];
                for (int i = 1; i <= swings; i++)
                {
                    float fade = fadeOut ? 1f - (i - 1f) / swings : 1f;
                    points[i] = (i % 2 == 1 ? strength : -strength) * fade * Random.Range(1f - spread, 1f);
                }
            }, e =>
            {
                float at = e * (points.Length - 1);
                int i = Mathf.Min((int)at, points.Length - 2);
                float z = points[i] + (points[i + 1] - points[i]) * (at - i);
                target.eulerAngles = new Vector3(from.x, from.y, from.z + z);
            }).SetEase(Ease.Linear);
        }

        /// <summary>Stops every tween of this transform without completing it.</summary>
        public static void DOKill(this Transform target)
        {
            DOTween.KillTarget(target);
        }

        /// <summary>Fades the color's alpha to endValue.</summary>
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.color.a, e =>
            {
                Color color = target.color;
                color.a = from + (endValue - from) * e;
                target.color = color;
            });
        }

        /// <summary>Changes the color to endValue.</summary>
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = endValue;
            return new Tweener(target, duration, () => from = target.color, e => target.color = from + (endValue - from) * e);
        }

        /// <summary>Tweens the chosen axes of a Vector3 property; the other axes keep their current value.</summary>
        private static Tweener ToVector(Transform target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 endValue, float duration, bool x, bool y, bool z)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = get(), e =>
            {
                Vector3 now = get();
                Vector3 value = from + (endValue - from) * e;
                set(new Vector3(x ? value.x : now.x, y ? value.y : now.y, z ? value.z : now.z));
            });
        }

        /// <summary>The shortest signed turn in degrees from one angle to another.</summary>
        private static float Turn(float from, float to)
        {
            float turn = (to - from) % 360f;
            return turn > 180f ? turn - 360f : turn < -180f ? turn + 360f : turn;
        }
    }
}
