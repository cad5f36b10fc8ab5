/*
 * Counts fluid particles that hit this item while the current level is activated and removes each
 * one through FluidController. Below the FluidsToExplode threshold each hit tints the sprite
 * toward ColorTintEndColor and, the first time, starts the pre-explode shake. Reaching the
 * threshold calls Explode. After ExplosionDelay, Explode spawns the FX prefab, destroys this
 * object and broadcasts ExplodedEN. Only the WaterBomb type reports collision detection as
 * enabled.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

using Classes.Core;
using Classes.Core.Effects;
using Classes.Core.States;
using Classes.Core.Sound;
using Classes.Core.Utils.Extensions;
using Classes.Impl.Fluid;
using static Oni;

namespace Classes.Impl.Levels.Chunks.Environment
{
    /// <summary>
    /// A level item that absorbs fluid particles and explodes once FluidsToExplode of them have
    /// hit it.
    /// </summary>
    public class Explosive : LevelCollideableItem
    {
        /// <summary>
        /// Params: <see cref="Explosive"/> - explosive that just exploded.
        /// </summary>
        public const string ExplodedEN = "ExplosiveExploded";

        public SpriteRenderer Renderer;

        public enum ExplosiveType
        {
            WaterBomb,
            Tnt
        }

        public ExplosiveType Type;

        public ExplosiveFX FXPrefab;

        public int FluidsToExplode;

        public int currentFluids;

        private bool isExploded;

        public float ExplosionDelay;

        public bool ColorTintEnabled;

        public Color ColorTintEndColor;

        public override bool IsCollisionDetectionEnabled
        {
            get
            {
                return Type == ExplosiveType.WaterBomb;
            }
        }

        private void UpdateColorTint()
        {
            if (Renderer == null)
            {
                Debug.Log("UpdateColorTint: Renderer == null");
                return;
            }

            // The tint is the fraction of the threshold reached so far: with FluidsToExplode 4 and
            // currentFluids 1 the colour sits a quarter of the way from white to
            // ColorTintEndColor.
            Renderer.color = Color.Lerp(Color.white, ColorTintEndColor, currentFluids / (float)FluidsToExplode);
        }

        public void Explode()
        {
            // Marked at once, so contacts arriving during the delay cannot schedule more
            // explosions.
            isExploded = true;
            // Explode does not check isExploded itself; repeated contacts are stopped only by the
            // guard in OnFluidCollisionWithItemCollider.
            GameScheduler.Schedule(ExplosionDelay, () =>
                                                   {
                                                       // Destroyed during the delay (the level
                                                       // was retried), it no longer explodes.
                                                       if (this == null)
                                                       {
                                                           return;
                                                       }

                                                       if (FXPrefab != null)
                                                       {
                                                           // The FX becomes a sibling at the explosive's
                                                           // position, and ExplosiveFX plays its effects in
                                                           // Awake, so they fire the moment it is created.
                                                           GameObject fx = Instantiate(FXPrefab.gameObject);
                                                           fx.transform.position = transform.position;
                                                           fx.transform.parent = transform.parent;
                                                       }

                                                       // Unity destroys the object at the end of the frame,
                                                       // so listeners of the broadcast below still receive
                                                       // a usable reference.
                                                       Destroy(gameObject);

                                                       GameMessenger.Broadcast(ExplodedEN, this);
                                                   });

            // Only delays longer than 0.1 seconds play the child tween, which fills the wait
            // before the blast.
            if (ExplosionDelay > 0.1f)
            {
                DOTweenAnimation animation = GetComponentInChildren<DOTweenAnimation>();
                if (animation != null)
                {
                    animation.DOPlay();
                }
            }
        }

        public override void OnFluidCollisionWithItemCollider(Contact c)
        {
            // When there is no current level at all, contacts still count.
            if (isExploded || (LevelsController.Instance.CurrentLevel != null && !LevelsController.Instance.CurrentLevel.IsLevelActivated))
            {
                return;
            }

            currentFluids++;

            FluidController.Instance.KillFluidParticleByContact(c);


            // Like Gem's target: the FluidsToExplode-th particle sets it off.
            if (currentFluids >= FluidsToExplode)
            {
                Explode();

            }
            else
            {
                // The hit that sets off the explosion skips this branch, so the tint stays at its
                // last value.
                UpdateColorTint();

                // The shake is started only once, on the first hit that does not explode the item.
                if (PreExplodeShake != null && !preExplodeShakeStarted)
                {
                    preExplodeShakeStarted = true;
                    PreExplodeShake.DOPlay();
                }
            }
        }

        private bool preExplodeShakeStarted;

        public DOTweenAnimation PreExplodeShake;
    }
}
