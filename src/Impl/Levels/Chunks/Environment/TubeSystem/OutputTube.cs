/*
 * Tube at an emitter's outlet. It opts out of fluid collision handling and drives its shake and
 * looping sound from whether ConnectedEmitter is enabled with a speed above zero. Once
 * FluidEmitterBase zeroes the speed after all particles are active, both stop. Without a connected
 * emitter neither update changes anything.
 */
using Classes.Impl.Fluid;
using UnityEngine;

namespace Classes.Impl.Levels.Chunks.Environment.TubeSystem {
    public class OutputTube : TubeBase {
        public override bool IsCollisionDetectionEnabled {
            get {
                return false;
            }
        }

        public FluidEmitterBase ConnectedEmitter;

        public int ShakePowerWhenEmitting;

        protected override void UpdateShake() {

            if (ConnectedEmitter == null) {
                return;
            }

            var isEmitting = ConnectedEmitter.ObiEmitter.enabled && ConnectedEmitter.ObiEmitter.speed > 0;
            // ShakePower is set every frame before the base shake reads it. TubeBase clears it
            // again in LateUpdate.
            ShakePower = isEmitting ? ShakePowerWhenEmitting : 0;

            base.UpdateShake();
            
        }

        protected override void UpdateFluidSound()
        {
            if (ConnectedEmitter == null) {
                return;
            }
            var isEmitting = ConnectedEmitter.ObiEmitter.enabled && ConnectedEmitter.ObiEmitter.speed > 0;
            if (isEmitting && !IsFluidSoundPlaying) {
                StartFluidSound();
            } else if (!isEmitting && IsFluidSoundPlaying) {
                StopFluidSound();
            }
        }
    }
}
