/*
 * Tube that counts fluid particles reaching its collider until a target count is met. Each contact
 * raises the count, capped at the target, adds shake power for the current frame and stamps the
 * time used by the flow sound. While the tube is filling, the particle is removed from the
 * simulation. The contact that fills the tube triggers OnTubeFilled: it adds score, plays effects,
 * optionally schedules hiding, invokes OnFilledEvent and broadcasts FilledEN with the tube.
 */
using DG.Tweening;
using System;
using Classes.Core;
using Classes.Core.Effects;
using UnityEngine;
using Classes.Impl.Fluid;
using Classes.Core.Sound;
using UnityEngine.Events;
using TMPro;

namespace Classes.Impl.Levels.Chunks.Environment.TubeSystem
{
    public class InputTube : TubeBase
    {
        [Serializable]
        public class InputTubeFillEffects
        {
            public bool BlinkEffectEnabled;
            public bool SoundEffectEnabled;
            public bool TapticEffectEnabled;

            public iOSHapticFeedback.iOSFeedbackType TapticType = iOSHapticFeedback.iOSFeedbackType.ImpactMedium;

            public SoundData Sound;
            public BlinkEffect.BlinkInfo Blink;

            /// <summary>
            /// Each enabled effect plays on its own. Any combination, including none, is allowed.
            /// </summary>
            public void PlayEffects() {

                if (BlinkEffectEnabled) {
                    GameEffectsBase.GetEffectInstanceInInstance<BlinkEffect>().Play(Blink);
                }
                if (SoundEffectEnabled) {
                    SoundController.Instance.Play(Sound);
                }
                if (TapticEffectEnabled) {
                    GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(TapticType, false);
                }
            }
        }

        public int TargetFluidInside;

        public bool RelativeTargetFluidsInside;

        /// <summary>
        /// In relative mode TargetFluidInside is a percentage of the preset's particles per
        /// emitter, truncated. Example: 50 with 120 particles gives 60, and 33 gives 39.6, which
        /// becomes 39.
        /// </summary>
        public int TargetFluidInsideAbsoluteValue {
            get {
                return !RelativeTargetFluidsInside ? TargetFluidInside : (int)(FluidController.Instance.ActiveQualityPreset.NumFluidsInEmitter * (TargetFluidInside / 100.0f));
            }
        }

        public int CurrentFluidsInside;

        /// <summary>
        /// Example: 30 particles in a tube with a target of 60 gives 0.5. The cap in the collision
        /// handler keeps this at 1 or below.
        /// </summary>
        public float Fill01 {
            get {
                return CurrentFluidsInside/(float) TargetFluidInsideAbsoluteValue;
            }
        }

        public bool IsFilled {
            get {
                return CurrentFluidsInside >= TargetFluidInsideAbsoluteValue;
            }
        }

        public bool ReduceFluidFromEndTube = true;

        public int FilledScoreIncrementAmount = 1;

        public bool KillFluidWhenFilled;

        public bool HideAndDestroyWhenFilled;

        public UnityEvent OnFilledEvent;

        public const string FilledEN = "InputTubeFilledBase";

        public InputTubeFillEffects FillEffects;

        public virtual void OnTubeFilled() {
            ScoreController.Instance.IncrementScore(FilledScoreIncrementAmount,true);
            FillEffects.PlayEffects();

            if (HideAndDestroyWhenFilled) {
                // Hiding waits for the blink's fade-in time plus 0.2 seconds.
                GameScheduler.Schedule(FillEffects.Blink.FadeIn.Time + 0.2f, HideAndDestroy);
            }
           

            OnFilledEvent.Invoke();

            GameMessenger.Broadcast(FilledEN, this);
        }


        /// <summary>
        /// The label's CanvasGroup fades over 70% of HideAndDestroyTime, so it is gone before the
        /// base scale-out of the full HideAndDestroyTime ends.
        /// </summary>
        public override void HideAndDestroy()
        {
            if (UIFillPercentageLabel) {
                var canvasGroup = UIFillPercentageLabel.GetComponentInParent<CanvasGroup>();
                if (canvasGroup != null) {
                    canvasGroup.DOFade(0, HideAndDestroyTime * 0.7f);
                }
            }
            base.HideAndDestroy();
        }

        public TextMeshProUGUI UIFillPercentageLabel;

        /// <summary>
        /// Starts at -1, so the first update writes the label for any fill of zero or more.
        /// </summary>
        private float prevFillPercentageLabelValue = -1;
        private void UpdateFillPercentageLabelIfNeeded()
        {
            if (UIFillPercentageLabel == null) {
                return;
            }
        
            var currentFillValue = Fill01;

            // The text is rewritten only when the fill moves by more than 0.001. It shows a
            // truncated percent, for example 0.456 as "45%".
            if (Math.Abs(prevFillPercentageLabelValue - currentFillValue) > 0.001f) {
                prevFillPercentageLabelValue = currentFillValue;
                UIFillPercentageLabel.text = (int) (Fill01 * 100.0f) + "%";   
            }
        }

        /// <summary>
        /// Mirrors KillFluidWhenFilled: only tubes that keep destroying particles after filling
        /// keep shaking.
        /// </summary>
        public bool ShakeWhenFilled {
            get {
                return KillFluidWhenFilled;
            }
        }

        protected override void UpdateShake()
        {
            // A filled tube that does not shake is pinned at its rest position. Otherwise the base
            // shake uses this frame's accumulated ShakePower.
            if (IsFilled && !ShakeWhenFilled) {
                UpdateShake(0, 0);
            }
            else {
                base.UpdateShake();    
            }
            
        }

        public float FluidsSoundMinPitch;
        public float FluidsSoundMaxPitch;
        public float FluidsSoundMaxInterval = 0.02f;

        public bool StopFluidSoundWhenFilled = true;

        protected override void UpdateFluidSound() {
            // && binds tighter than ||, so the sound stops when the tube is filled and
            // StopFluidSoundWhenFilled is set, or when a current level exists but is not
            // activated.
            if (IsFilled && StopFluidSoundWhenFilled || (LevelsController.Instance.CurrentLevel != null && !LevelsController.Instance.CurrentLevel.IsLevelActivated)) {
                if (IsFluidSoundPlaying) {
                    StopFluidSound();
                }
                return;
            }
            // Real time since the last counted contact. The sound runs while contacts arrive
            // within FluidsSoundMaxInterval of each other (0.02 s by default) and stops when the
            // gap grows.
            var deltaTime = Time.realtimeSinceStartup - previousFluidCollisionTime;
            if (deltaTime > FluidsSoundMaxInterval && Sfx.IsActive) {
                StopFluidSound();
            }

            if (deltaTime < FluidsSoundMaxInterval && !Sfx.IsActive) {
                StartFluidSound();
            }
        }

        private float previousFluidCollisionTime;

        public override void OnFluidCollisionWithItemCollider(Oni.Contact c) {

            // Contacts before the level is activated leave the count, shake and sound timing
            // untouched.
            if (!Level.Current.IsLevelActivated) {
                return;
            }

            // The state before this contact is what detects the single transition to filled.
            var filled = IsFilled;

            CurrentFluidsInside++;
            ShakePower++;
            // Keeps the count at the target, so repeated contacts after filling do not push Fill01
            // past 1.
            if (CurrentFluidsInside > TargetFluidInsideAbsoluteValue) {
                CurrentFluidsInside = TargetFluidInsideAbsoluteValue;
            }

            previousFluidCollisionTime = Time.realtimeSinceStartup;

            var filledAfter = IsFilled;

            // Particles are absorbed while filling, the one that fills it too; once filled they
            // are killed only if KillFluidWhenFilled is set, otherwise they stay in the simulation.
            if (!filled || (filledAfter && KillFluidWhenFilled)) {
                FluidController.Instance.KillFluidParticleByContact(c);
            }
            
            // Fires only on the contact that crosses the target, since later contacts see filled
            // already true.
            if (!filled && IsFilled) {
                OnTubeFilled();

            }
        }

        /// <summary>
        /// The label is refreshed before the base shake and sound update.
        /// </summary>
        protected override void Update() {
            UpdateFillPercentageLabelIfNeeded();
            base.Update();
        }
    }
}
