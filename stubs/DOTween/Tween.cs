// Stand-in for DOTween's Tween, Tweener and Sequence: a replacement that really tweens (ease, delay, loops, speed-based, callbacks).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween plays from its creation. Its clock (position) counts from creation, delay included; the start value is
    /// captured when the delay has passed (OnStart then). loops counts plays, -1 plays forever.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Multiplies the time the tween receives each frame.</summary>
        public float timeScale = 1;

        // Float frame times summed over a tween's duration may fall short of it by a rounding error.
        private const float Epsilon = 1e-4f;

        internal Ease ease;
        internal int loops = 1;
        internal LoopType loopType;
        internal float delay;
        internal bool isIndependentUpdate;
        internal bool isSpeedBased;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal bool isActive = true;
        internal bool isPlaying = true;
        internal bool isNested;
        internal bool isStarted;
        internal bool isCompleted;
        // One play; a speed-based tweener holds its speed here until it starts.
        internal float duration;
        internal float position;

        internal Tween(Ease defaultEase)
        {
            ease = defaultEase;
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal bool IsTargetDestroyed => !ReferenceEquals(target, null) && target == null;

        /// <summary>Captures the start values (and the speed-based duration).</summary>
        protected abstract void Startup();

        /// <summary>Applies eased progress e (0 = start, 1 = end) of the given play (Incremental loops add a change per play).</summary>
        protected abstract void Apply(float e, int play);

        internal void Advance(float dt)
        {
            Goto(position + dt * timeScale);
            if (isActive && position >= FullDuration - Epsilon)
            {
                Complete();
            }
        }

        /// <summary>Jumps to the end, then fires OnComplete; the tween is dead afterwards.</summary>
        internal void Complete()
        {
            Goto(FullDuration);
            isActive = false;
            isCompleted = true;
            onComplete?.Invoke();
        }

        /// <summary>Shows the tween at the given time of its clock (used by the updater and by a Sequence for its children).</summary>
        internal void Goto(float time)
        {
            position = time;
            if (!isStarted)
            {
                if (time < delay)
                {
                    return;
                }

                isStarted = true;
                Startup();
                onStart?.Invoke();
                if (!isActive)
                {
                    return;
                }
            }

            float t = Math.Max(0, Math.Min(time, FullDuration) - delay);
            int play = 0;
            float p = 1;
            if (duration > 0)
            {
                play = (int)(t / duration);
                p = t / duration - play;
                if (loops >= 0 && play >= loops)
                {
                    play = loops - 1;
                    p = 1;
                }
            }
            else if (loops > 0)
            {
                play = loops - 1;
            }

            // A Yoyo play backwards retraces the forward curve.
            bool backwards = loopType == LoopType.Yoyo && play % 2 == 1;
            float e = Evaluate(ease, backwards ? 1 - p : p);
            Apply(e, loopType == LoopType.Incremental ? play : 0);
        }

        /// <summary>The standard easing curves: Out(t) = 1 - In(1 - t); InOut joins In and Out halves.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear || t <= 0 || t >= 1)
            {
                return Math.Max(0, Math.Min(1, t));
            }

            switch (ease)
            {
                case Ease.InBack:
                    return In(t);
                case Ease.OutBack:
                    return 1 - In(1 - t);
                case Ease.InOutBack:
                    return t < 0.5f ? In(2 * t) / 2 : 1 - In(2 - 2 * t) / 2;
                default: // Unset and OutQuad
                    return 1 - (float)Math.Pow(1 - t, 2);
            }
        }

        // Back, overshoot 1.70158
        private static float In(float t)
        {
            return t * t * (2.70158f * t - 1.70158f);
        }
    }

    /// <summary>A tween of one value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad)
        {
        }
    }

    /// <summary>
    /// Children are placed on the sequence's timeline with Insert and moved by it (not by the updater); each child starts
    /// (captures its start value) when the timeline reaches it. The sequence lasts until its last child ends.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();

        internal Sequence() : base(Ease.Linear)
        {
        }

        internal Sequence Insert(float atPosition, Tween tween)
        {
            tween.isNested = true;
            int i = children.FindLastIndex(c => c.Key <= atPosition) + 1;
            children.Insert(i, new KeyValuePair<float, Tween>(atPosition, tween));
            return this;
        }

        protected override void Startup()
        {
            duration = 0;
            foreach (var child in children)
            {
                if (child.Value.loops < 0)
                {
                    child.Value.loops = 1;
                }

                duration = Math.Max(duration, child.Key + child.Value.FullDuration);
            }
        }

        protected override void Apply(float e, int play)
        {
            float time = e * duration;
            foreach (var child in children)
            {
                var tween = child.Value;
                if (!tween.isActive)
                {
                    continue;
                }

                tween.Goto(time - child.Key);
                bool ended = time - child.Key >= tween.FullDuration;
                if (ended && !tween.isCompleted)
                {
                    tween.isCompleted = true;
                    tween.onComplete?.Invoke();
                }
                else if (!ended)
                {
                    tween.isCompleted = false;
                }
            }
        }
    }

    /// <summary>Tweens a Vector3 (a float tween uses x) from the getter's value at start to endValue through the setter.</summary>
    internal sealed class VectorTweener : Tweener
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Vector3 endValue;
        private readonly bool shortRotation;
        private readonly bool snapping;
        private Vector3 start;
        private Vector3 change;

        internal VectorTweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue,
            float duration, bool shortRotation, bool snapping)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.shortRotation = shortRotation;
            this.snapping = snapping;
        }

        protected override void Startup()
        {
            start = getter();
            change = endValue - start;
            if (shortRotation)
            {
                for (int i = 0; i < 3; i++)
                {
                    float angle = change[i] % 360;
                    change[i] = angle > 180 ? angle - 360 : angle < -180 ? angle + 360 : angle;
                }
            }

            if (isSpeedBased)
            {
                duration = duration > 0 ? change.magnitude / duration : 0;
            }
        }

        protected override void Apply(float e, int play)
        {
            // The exact end value at the end of the first play (float sums could miss it by a rounding error).
            var value = play == 0 && e == 1 && !shortRotation ? endValue : start + change * (play + e);
            if (snapping)
            {
                value = new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z));
            }

            setter(value);
        }
    }

    /// <summary>
    /// Shakes a transform's local position through random offsets (UnityEngine.Random, per axis within ±strength),
    /// vibrato of them per second, shrinking towards the end with fadeOut, and ends back at the start position.
    /// </summary>
    internal sealed class ShakeTweener : Tweener
    {
        private readonly Transform transform;
        private readonly Vector3 strength;
        private readonly int vibrato;
        private readonly bool fadeOut;
        private Vector3[] points;

        internal ShakeTweener(UnityEngine.Object target, Transform transform, float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            this.target = target;
            this.transform = transform;
            this.duration = duration;
            this.strength = strength;
            this.vibrato = vibrato;
            this.fadeOut = fadeOut;
        }

        protected override void Startup()
        {
            int count = Math.Max(2, (int)Math.Round(vibrato * duration));
            points = new Vector3[count + 1];
            var origin = transform.localPosition;
            points[0] = points[count] = origin;
            for (int i = 1; i < count; i++)
            {
                float scale = fadeOut ? 1 - (float)i / count : 1;
                points[i] = origin + scale * new Vector3(
                    UnityEngine.Random.Range(-strength.x, strength.x),
                    UnityEngine.Random.Range(-strength.y, strength.y),
                    UnityEngine.Random.Range(-strength.z, strength.z));
            }
        }

        protected override void Apply(float e, int play)
        {
            int last = points.Length - 1;
            float f = Mathf.Clamp(e, 0, 1) * last;
            int i = Math.Min((int)f, last - 1);
            transform.localPosition = Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
        }
    }
}
