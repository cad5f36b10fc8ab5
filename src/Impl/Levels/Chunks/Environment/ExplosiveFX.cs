/*
 * Plays an explosion's feedback as soon as an instance is created: a camera shake, a screen blink,
 * a sound and a medium haptic impact, each driven by its serialized settings.
 */
using Classes.Core.Effects;
using Classes.Core.Sound;
using UnityEngine;

namespace Classes.Impl.Levels.Chunks.Environment
{
    public class ExplosiveFX : MonoBehaviour
    {
        public ShakeEffect.ShakeInfo CameraShake;

        public BlinkEffect.BlinkInfo BlinkFx;

        public SoundData SoundFx;

        private void Awake()
        {
            // Camera shake
            GameEffectsBase.GetEffectInstanceInInstance<ShakeEffect>().Shake(CameraShake);

            // Blink
            GameEffectsBase.GetEffectInstanceInInstance<BlinkEffect>().Play(BlinkFx);

            // Sound
            SoundController.Instance.Play(SoundFx);
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
        }
    }
}
