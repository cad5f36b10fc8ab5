/*
 * Wraps the Obi emitter, foam generator and particle renderer on the same object. Awake caches
 * them, attaches the emitter to the FluidController's solver and applies the active quality
 * preset's fluid material, particle count and radius scale. Start registers the emitter with the
 * controller, and OnDestroy unregisters it, so the controller's emitter list and renderer set
 * follow this object's lifetime. Update halts emission by zeroing speed once every particle is
 * active. StartEmitting brings back the speed recorded in Awake one frame later, keeping the
 * particle renderer hidden until then.
 */
using Obi;
using Classes.Core;
using Classes.Impl.Levels;
using UnityEngine;

namespace Classes.Impl.Fluid {
    public class FluidEmitterBase : MonoBehaviour {


        public ObiEmitter ObiEmitter {
            get; private set;
        }

        public ObiFoamGenerator ObiFoamGenerator {
            get; private set;
        }

        public ObiParticleRenderer ObiParticleRenderer {
            get; private set;
        }

        /// <summary>
        /// Turns the foam generator off and destroys the GameObject of the first ParticleAdvector
        /// found among the children. It logs instead when there is no generator, including on a
        /// second call after it has been released.
        /// </summary>
        public void DisableFoamGeneratorIfExist()
        {
            if (ObiFoamGenerator != null) {
                ObiFoamGenerator.enabled = false;
                var advector = GetComponentInChildren<ParticleAdvector>();
                if (advector != null) {
                    Destroy(advector.gameObject);
                }
                // Let go, so enabling the emitter later does not switch the foam back on.
                ObiFoamGenerator = null;
            }
            else {
                Debug.Log("ObiFoamGenerator == null");
            }
        }

        /// <summary>
        /// The setter keeps the foam generator's enabled state in step with the emitter for as long
        /// as the generator has not been released.
        /// </summary>
        public bool IsObiEmitterEnabled {
            get {
                return ObiEmitter.enabled;
            }
            set {
                ObiEmitter.enabled = value;
                if (ObiFoamGenerator != null) {
                    ObiFoamGenerator.enabled = value;
                }
                
            }
        }

        public bool StartAtAwake;

        /// <summary>
        /// Emitter speed as authored, captured in Awake before Update can set it to zero.
        /// StartEmitting restores it.
        /// </summary>
        private float defaultSpeed;

        private DelayedEvent resumeEmittingDelayedEvent;

        public float ResumeEmittingDelay = 2.0f;

        /// <summary>
        /// Re-fetches the emitter and reattaches it to the solver if the reference was lost. The
        /// renderer is switched off at once and comes back in the next frame, together with the
        /// emitter and its speed.
        /// </summary>
        public void StartEmitting() {
            if (ObiEmitter == null) {
                ObiEmitter = GetComponent<ObiEmitter>();
                ObiEmitter.Solver = FluidController.Instance.Solver;
                ObiEmitter.enabled = StartAtAwake;
            }

            var r = ObiEmitter.GetComponent<ObiParticleRenderer>();
            r.enabled = false;

            GameScheduler.ScheduleInNextFrame(()=>{
                IsObiEmitterEnabled = true;
                ObiEmitter.speed = defaultSpeed;
                r.enabled = true;
            });
            
        }

        private void Awake() {
            ObiEmitter = GetComponent<ObiEmitter>();
            ObiFoamGenerator = GetComponent<ObiFoamGenerator>();
            ObiParticleRenderer = GetComponent<ObiParticleRenderer>();

            ObiEmitter.Solver = FluidController.Instance.Solver;
            ObiEmitter.EmitterMaterial = FluidController.Instance.ActiveQualityPreset.FluidMaterial;
            ObiEmitter.NumParticles = FluidController.Instance.ActiveQualityPreset.NumFluidsInEmitter;

            ObiEmitter.GetComponent<ObiParticleRenderer>().radiusScale = FluidController.Instance.ActiveQualityPreset.RadiusScale;

            defaultSpeed = ObiEmitter.speed;
            IsObiEmitterEnabled = StartAtAwake;
        }

        private void Start() {
            FluidController.Instance.OnEmitterCreated(this);

            // Moves the emitter up to be a direct child of the nearest Level among its ancestors,
            // or of its own Level component. Objects without a Level keep their parent.
            var level = GetComponentInParent<Level>();
            if (level != null) {
                transform.parent = level.transform;
            }
        }

        private void Update() {
            // Example: with a preset of 120 fluids, the emitter reaches 120 active particles and
            // its speed drops to 0 while it stays enabled. OutputTube reads this as no longer
            // emitting.
            if (ObiEmitter.enabled && ObiEmitter.speed > 0 && ObiEmitter.ActiveParticles == ObiEmitter.NumParticles) {
                ObiEmitter.speed = 0;


            }
        }

        private void OnDestroy() {
            FluidController.Instance.OnEmitterDestroyed(this);
        }
    }
}
