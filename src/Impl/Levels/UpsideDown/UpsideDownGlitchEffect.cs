/*
 * Plays a short full-screen glitch on the main camera and, at its peak, flips the gameplay camera
 * upside down. PerformGlitch ramps the shader's three noise intensities up and back down, calling
 * back at the start, at the peak and when the shader is turned off.
 * StartGlitchEffectWithCameraFlipping adds the flip and a guard so only one glitch runs at a time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Classes.Core;
using Classes.Core.Effects;
using Classes.Core.External.Social;
using Classes.Core.Sound;
using Classes.Core.States;
using Classes.Impl.Ads;
using Classes.Impl.Levels;
using Classes.Impl.Levels.UI;

namespace Classes.Impl.Levels.UpsideDown
{
    public class UpsideDownGlitchEffect : SingletonBehaviour<UpsideDownGlitchEffect>
    {
        public MobileGlitchCameraShader Shader;
        public float GlitchActionDelay = 0.3f;
        public float GlitchWhiteNoiseIntensity = 1f;
        public float GlitchWaveNoiseIntensity = 1f;
        public float GlitchRGBShiftIntensity = 1f;
        public SoundData GlitchSound;

        public bool IsGlitchActive { get; private set; } = false;

        private void PerformGlitch(System.Action glitchStarted = null, System.Action glitchAction = null, System.Action glitchDisabled = null)
        {
            // Settings are copied at the start, so changing them mid-glitch does not alter a
            // running one.
            var delay = GlitchActionDelay;
            var whiteNoiseIntensity = GlitchWhiteNoiseIntensity;
            var waveNoiseIntensity = GlitchWaveNoiseIntensity;
            var rgbShiftIntensity = GlitchRGBShiftIntensity;

            Shader.WhiteNoiseIntensity = 0f;
            Shader.WaveNoiseIntensity = 0f;
            Shader.RGBShiftIntensity = 0f;

            glitchStarted?.Invoke();
            
            Shader.enabled = true;

            SoundController.Instance.Play(GlitchSound);

            // Each tween rises to its target over delay and, yoyoing twice, falls back over
            // another delay.
            DOTween.To(() => Shader.WhiteNoiseIntensity, (value) => Shader.WhiteNoiseIntensity = value, whiteNoiseIntensity, delay).SetLoops(2, LoopType.Yoyo);
            DOTween.To(() => Shader.WaveNoiseIntensity, (value) => Shader.WaveNoiseIntensity = value, waveNoiseIntensity, delay).SetLoops(2, LoopType.Yoyo);
            DOTween.To(() => Shader.RGBShiftIntensity, (value) => Shader.RGBShiftIntensity = value, rgbShiftIntensity, delay).SetLoops(2, LoopType.Yoyo);

            GameScheduler.Schedule(delay, () =>
            {
                glitchAction?.Invoke();
            });

            // With the default 0.3 s delay the flip runs at 0.3 s and the shader turns off at 0.57
            // s, just before the tweens would reach zero at 0.6 s.
            GameScheduler.Schedule(delay*1.9f, () =>
            {
                Shader.enabled = false;

                glitchDisabled?.Invoke();
            });
        }

        public void StartGlitchEffectWithCameraFlipping(System.Action cameraFlipped = null, System.Action effectDisabled = null)
        {
            if (IsGlitchActive)
            {
                Debug.Log("StartGlitchEffectWithCameraFlipping: IsGlitchActive == true");
                
                // A rejected call still runs effectDisabled, so a caller waiting on it is not left
                // hanging.
                effectDisabled?.Invoke();
                return;
            }
            
            IsGlitchActive = true;
            
            PerformGlitch(null, () =>
            {
                // Using the negative magnitude makes the flip idempotent: repeated calls leave the
                // size negative rather than toggling it back.
                GameplayController.Instance.Camera.orthographicSize = -Mathf.Abs(GameplayController.Instance.Camera.orthographicSize);
                
                cameraFlipped?.Invoke();
            }, () =>
            {
                IsGlitchActive = false;
                
                effectDisabled?.Invoke();
            });
        }

        void Awake()
        {
            // Overrides any inspector assignment with the component on the camera tagged main.
            Shader = Camera.main.GetComponent<MobileGlitchCameraShader>();
        }

    }
}
