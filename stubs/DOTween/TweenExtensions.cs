// Stand-in for DOTween's control and settings extensions (Kill/Play/Pause, SetEase/SetLoops/SetUpdate/..., Sequence.Insert).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete it first jumps to its end and fires OnComplete (not for endless loops).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.isActive)
            {
                return;
            }

            if (complete && t.loops >= 0)
            {
                t.Complete();
            }

            t.isActive = false;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.isPlaying = false;
            return t;
        }
    }

    /// <summary>Settings are meant to be chained right after creation, before the tween starts.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops counts plays; -1 plays forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        /// <summary>true: the tween runs on unscaled time, so it keeps moving while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>The duration argument becomes a speed: at start, duration = |end - start| / speed (tweeners only).</summary>
        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            t.isSpeedBased = true;
            return t;
        }

        /// <summary>Fired once, when the delay has passed and the start value is taken.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            return s.Insert(atPosition, t);
        }
    }
}
