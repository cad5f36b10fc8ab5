/*
 * Base for tubes: a collideable level item whose ShakeTarget wobbles around its rest local
 * position, with an amplitude proportional to ShakePower, and which owns a looping fluid sound.
 * ShakePower is built up by subclasses during a frame and reset to zero in LateUpdate, so each
 * frame's shake reflects only that frame. Update runs the shake, then the sound. HideAndDestroy
 * removes the colliders and shrinks the target before destroying the object.
 */
using DG.Tweening;
using Classes.Core.Sound;
using UnityEngine;

namespace Classes.Impl.Levels.Chunks.Environment.TubeSystem {

    public class TubeBase : LevelCollideableItem {
        public float ShakeSpeed = 1.0f;

        public float ShakeMultiplier = 1.0f;

        public Renderer ShakeTarget;
        private Vector3 defaultShakeTargetLocalPosition;

        protected virtual void UpdateShake()
        {
            // Example: with ShakeMultiplier 1 and ShakePower 4, x swings within ±4 and y within
            // ±2, tracing an ellipse. With power 0 the target sits at rest.
            var x = Mathf.Sin(Time.time * ShakeSpeed) * ShakeMultiplier * ShakePower;
            var y = Mathf.Cos(Time.time * ShakeSpeed) * (ShakeMultiplier / 2.0f) * ShakePower;

            UpdateShake(x, y);
        }

        protected void UpdateShake(float xOffset, float yOffset)
        {
            // Only x and y are offset; the target's current z is kept.
            ShakeTarget.transform.localPosition = new Vector3(defaultShakeTargetLocalPosition.x + xOffset, defaultShakeTargetLocalPosition.y + yOffset, ShakeTarget.transform.localPosition.z);
        }

        private void InitializeShake() {
            // The rest position is captured in Awake, before any shake is applied.
            defaultShakeTargetLocalPosition = ShakeTarget.transform.localPosition;
        }

        public int ShakePower {
            get; protected set;
        }

        private void ResetShakePower()
        {
            ShakePower = 0;
        }

        public float HideAndDestroyTime = 0.3f;

        public virtual void HideAndDestroy() {
            var cs = GetComponentsInChildren<Collider2D>();

            // Obi and Unity 2D colliders are removed first, so the tube stops taking contacts
            // while it scales out.
            foreach (var o in GetComponentsInChildren<Obi.ObiCollider2D>()) {
                Destroy(o);
            }
            foreach (var c in cs) {
                Destroy(c);
            }
                
            // The vertical scale runs linearly to zero over HideAndDestroyTime, then the whole
            // GameObject is destroyed.
            ShakeTarget.transform.DOScaleY(0, HideAndDestroyTime)
                .SetEase(Ease.Linear)
                .OnComplete(()=>Destroy(gameObject));
        }

        public bool IsFluidSoundPlaying {
            get {
                // A missing Sfx counts as not playing.
                return Sfx != null && Sfx.IsActive;
            }
        }

        public void StopFluidSound() {
            Sfx.Stop();
        }

        public void StartFluidSound() {
            Sfx.Play();
        }

        public LoopableSoundFx Sfx;

        protected virtual void UpdateFluidSound()
        {
        }

        protected override void Awake()
        {
            InitializeShake();
            base.Awake();
        }

        protected virtual void Update() {
            UpdateShake();
            UpdateFluidSound();
        }

        protected virtual void LateUpdate()
        {
            ResetShakePower();
        }
    }
}
