using Classes.Core.Effects;
using Classes.Core.Sound;
using Classes.Core;
using Classes.Core.Utils.Extensions;
using Classes.Impl.Customization;
using Classes.Impl.Fluid;
using DG.Tweening;
using static Oni;
using UnityEngine;

namespace Classes.Impl.Levels.Chunks.Environment
{
    /// <summary>
    /// A level item that fills with fluid particles and is collected once TargetFluids of them have
    /// hit it.
    /// </summary>
    public class Gem : LevelCollideableItem
    {
        /// <summary>
        /// Params: <see cref="Gem"/> - gem that just collected.
        /// </summary>
        public const string CollectedEN = "GemCollected";

        public const string CollectedState = "GemCollected";

        public SoundData CollectSound;
        public BlinkEffect.BlinkInfo CollectBlinkEffect;

        /// <summary>
        /// Indicates whether this Gem is collected, or not.
        /// </summary>
        public bool IsCollected { get; private set; }

        public override void LoadState(string state)
        {
            if (state == CollectedState)
            {
                // A gem already collected in saved state is removed on load, without effects.
                Destroy(gameObject);
            }
        }

        public void Collect()
        {
            if (IsCollected)
            {
                return;
            }

            IsCollected = true;
            // Colliders are switched off at once, so no more particles hit the gem while it scales
            // down.
            IsCollidersEnabled = false;

            transform.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                                                                        {
                                                                            Destroy(gameObject);
                                                                        });

            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            SoundController.Instance.Play(CollectSound);
            GameEffectsBase.GetEffectInstanceInInstance<BlinkEffect>().Play(CollectBlinkEffect);

            // Saved before the broadcast, so listeners see the collected state already stored.
            SaveState(CollectedState);
            GameMessenger.Broadcast(CollectedEN, this);
        }

        /// <summary>
        /// Number of fluid particles needed to collect this Gem.
        /// </summary>
        public int TargetFluids;

        /// <summary>
        /// This is renderer that will be used to update 'filling-level' of Gem based on how many fluids were used to collect this Gem
        /// </summary>
        public SpriteRenderer FillRenderer;

        /// <summary>
        /// This will show you how much fluids are already inside this Gem.
        /// </summary>
        public int CurrentFluids { get; private set; }

        public float Fill01
        {
            get
            {
                // With TargetFluids of 0 this divides by zero. A float division gives infinity or
                // NaN here, not an exception.
                return CurrentFluids / (float) TargetFluids;
            }
        }

        public override void OnFluidCollisionWithItemCollider(Contact c)
        {
            if (IsCollected || (LevelsController.Instance.CurrentLevel != null && !LevelsController.Instance.CurrentLevel.IsLevelActivated))
            {
                return;
            }

            CurrentFluids++;

            // Uses >=, so a gem with TargetFluids 3 is collected on the third particle.
            if (CurrentFluids >= TargetFluids)
            {
                Collect();
            }

            // Runs after Collect too, so the fill shows full while the gem shrinks away.
            FillRenderer.color = FluidController.Instance.GetFluidColor();
            FillRenderer.transform.SetScaleY(Fill01);
        }

        #region --- Fluid Customization Interaction ---

        private void OnCustomizationItemApplied(CustomizationItemBase item)
        {
            if (item is FluidCustomizationItem)
            {
                FillRenderer.color = FluidController.Instance.GetFluidColor();
            }
        }

        private void InitializeFluidCustomizationInteraction()
        {
            FillRenderer.color = FluidController.Instance.GetFluidColor();

            // Skins
            GameMessenger.AddEventListener<CustomizationItemBase>(CustomizationController.ItemAppliedEN, OnCustomizationItemApplied);
        }

        private void ShutdownFluidCustomizationInteraction()
        {
            GameMessenger.RemoveEventListener<CustomizationItemBase>(CustomizationController.ItemAppliedEN, OnCustomizationItemApplied);
        }

        #endregion

        #region --- MonoBehaviour ---

        protected override void Awake()
        {
            InitializeFluidCustomizationInteraction();

            base.Awake();
        }

        private void OnDestroy()
        {
            ShutdownFluidCustomizationInteraction();
        }

        #endregion
    }
}
