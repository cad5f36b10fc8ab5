/*
 * Animates a shine on a UI Image by sweeping the float _ShineLocation from -0.3 to 1.3 over
 * ShineTime seconds, in an endless loop. Awake gives the image its own material copy and starts
 * the tween; OnDestroy stops the tween and frees that copy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Classes.Core.Utils.Extensions;

namespace Classes.Impl.Utils
{
    public class UIImageShine : MonoBehaviour
    {
        public float ShineTime = 0.7f;

        private Tween shineTween;

        private void OnEnable()
        {

        }

        public Material TargetMaterial { get; private set; }
        public Image TargetImage { get; private set; }

        public float CurrentShineLocation
        {
            get
            {
                // materialForRendering is the material the UI actually draws with, which can
                // differ from Image.material when masking modifies it.
                return TargetImage.materialForRendering.GetFloat("_ShineLocation");
            }
            set
            {
                TargetImage.materialForRendering.SetFloat("_ShineLocation", value);
            }
        }

        private void Awake()
        {
            TargetImage = GetComponent<Image>();
            // A private copy keeps the sweep from moving the shine on other images that share the
            // original material.
            TargetMaterial = new Material(TargetImage.material);
            TargetImage.material = TargetMaterial;
            // Sets the start value before the tween reads it as its starting point.
            CurrentShineLocation = -0.3f;

            // Loops forever, restarting at -0.3 each time; SetUpdate(true) uses unscaled time so
            // it keeps running while the game is paused. OnDestroy kills it.
            shineTween = DOTween.To(() => CurrentShineLocation,
                (value) => CurrentShineLocation = value,
                1.3f, ShineTime)
                .SetLoops(-1)
                .SetUpdate(true);
        }

        private void OnDestroy()
        {
            shineTween.Kill();
            Destroy(TargetMaterial);
        }
    }
}
