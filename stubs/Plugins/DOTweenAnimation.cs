// Stand-in for DOTween Pro's DOTweenAnimation: an inspector-set tween of its own transform, played by DOPlay.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            Move,
            LocalMove,
            Rotate,
            Scale,
            /// <summary>endValueV3 is the strength; 10 shakes a second, fading out.</summary>
            ShakePosition
        }

        public AnimationType animationType;
        public Vector3 endValueV3;
        public float duration = 1;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;

        [field: System.NonSerialized]
        public Tween tween { get; private set; }

        /// <summary>Creates the tween when there is none alive (not yet made, completed or killed), and plays it.</summary>
        public void DOPlay()
        {
            if (tween == null || !tween.isActive)
            {
                tween = Create().SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType);
            }

            tween.Play();
        }

        private Tweener Create()
        {
            switch (animationType)
            {
                case AnimationType.Move:
                    return transform.DOMove(endValueV3, duration);
                case AnimationType.LocalMove:
                    return DOTween.Vector(transform, () => transform.localPosition, v => transform.localPosition = v, endValueV3, duration);
                case AnimationType.Rotate:
                    return transform.DORotate(endValueV3, duration);
                case AnimationType.Scale:
                    return transform.DOScale(endValueV3, duration);
                default:
                    return DOTween.Add(new ShakeTweener(transform, transform, duration, endValueV3, 10, true));
            }
        }
    }
}
