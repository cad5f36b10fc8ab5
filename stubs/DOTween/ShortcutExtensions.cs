// Stand-in for DOTween's shortcut extensions (Transform, Camera, UI, audio and TextMesh Pro): tweens of a component's value.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Shakes the camera's local position; randomness is accepted for the signature (offsets are random per axis).</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
        {
            return DOTween.Add(new ShakeTweener(target, target.transform, duration, strength, vibrato, fadeOut));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Vector(target, () => target.position, v => target.position = v, endValue, duration, snapping: snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Vector(target, () => new Vector3(target.position.y, 0, 0), v =>
            {
                var p = target.position;
                p.y = v.x;
                target.position = p;
            }, new Vector3(endValue, 0, 0), duration, snapping: snapping);
        }

        /// <summary>Tweens the world rotation through Euler angles; Incremental loops keep turning by the same amount.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Vector(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration,
                shortRotation: mode == RotateMode.Fast);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.localScale.y, v =>
            {
                var s = target.localScale;
                s.y = v;
                target.localScale = s;
            }, endValue, duration);
        }

        internal static Tweener FadeGraphic(Graphic target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.color.a, a =>
            {
                var c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.FadeGraphic(target, endValue, duration);
        }
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.volume, v => target.volume = v, endValue, duration);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return ShortcutExtensions.FadeGraphic(target, endValue, duration);
        }
    }
}
