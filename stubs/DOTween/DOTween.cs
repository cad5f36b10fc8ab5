// Stand-in for DOTween's entry points (DG.Tweening): a replacement that really tweens, driven by a hidden updater behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    /// <summary>DOTween's numbering; Unset means the default ease (OutQuad for tweeners, Linear for sequences).</summary>
    public enum Ease
    {
        Unset, Linear,
        OutQuad = 6,
        InBack = 26, OutBack, InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        /// <summary>Each loop starts where the previous one ended.</summary>
        Incremental
    }

    public enum RotateMode
    {
        /// <summary>Each axis turns the short way (at most 180 degrees).</summary>
        Fast,
        /// <summary>Each axis turns by the whole difference, beyond 360 degrees too.</summary>
        FastBeyond360
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenUpdater updater;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Float(null, () => getter(), v => setter(v), endValue, duration);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static Tweener Float(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Vector(target, () => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);
        }

        internal static Tweener Vector(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue,
            float duration, bool shortRotation = false, bool snapping = false)
        {
            return Add(new VectorTweener(target, getter, setter, endValue, duration, shortRotation, snapping));
        }

        /// <summary>Registers a new tween (it plays from now on) and creates the updater on first use.</summary>
        internal static T Add<T>(T tween) where T : Tween
        {
            if (updater == null)
            {
                updater = new GameObject("[DOTween]").AddComponent<DOTweenUpdater>();
            }

            tweens.Add(tween);
            return tween;
        }

        /// <summary>One frame: every playing top-level tween moves by its own clock; killed and nested ones leave the list.</summary>
        internal static void Update()
        {
            float scaled = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;

            // Callbacks may create or kill tweens, so the frame works on a copy.
            foreach (var tween in tweens.ToArray())
            {
                if (tween.isActive && tween.IsTargetDestroyed)
                {
                    tween.isActive = false;
                }

                if (tween.isActive && tween.isPlaying && !tween.isNested)
                {
                    // As DOTween's safe mode: a tween whose setter or callback throws is killed, the others go on.
                    try
                    {
                        tween.Advance(tween.isIndependentUpdate ? unscaled : scaled);
                    }
                    catch (Exception e)
                    {
                        tween.isActive = false;
                        Debug.LogException(e);
                    }
                }
            }

            tweens.RemoveAll(t => !t.isActive || t.isNested);
        }

        /// <summary>Kills every tween that animates target; returns how many.</summary>
        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            var killed = tweens.FindAll(t => t.isActive && ReferenceEquals(t.target, target));
            killed.ForEach(t => t.Kill(complete));
            return killed.Count;
        }

        internal static void Drop(DOTweenUpdater destroyed)
        {
            if (ReferenceEquals(updater, destroyed))
            {
                updater = null;
                tweens.Clear();
            }
        }
    }

    /// <summary>The hidden behaviour that advances every tween each frame; destroying it (Engine.Reset) drops all tweens.</summary>
    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update();
        }

        private void OnDestroy()
        {
            DOTween.Drop(this);
        }
    }
}
