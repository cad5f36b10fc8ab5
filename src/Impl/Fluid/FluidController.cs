using Classes.Core;
using Classes.Core.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Obi;
using Classes.Core.Effects;
using Classes.Impl.Levels;
using UnityEngine.UI;

namespace Classes.Impl.Fluid {
    public class FluidController : SingletonBehaviour<FluidController> {
        
        public ObiSolver Solver;
        public ObiAmbientForceZone FluidWind;
        public ShakeEffect.ShakeInfo WindShake;

        public float FluidWindDuration = 0.3f;

        public bool IsWindActive {
            get {
                return FluidWind.enabled;
            }
        }

        public void StartWind(float direction) {
            if (IsWindActive) {
                return;
            }
            
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium, false);
            GameEffectsBase.GetEffectInstanceInInstance<ShakeEffect>().Shake(WindShake);

            if (Level.Current != null && Level.Current.Metadata.IsUpsideDown) {
                direction *= -1;
            }

            FluidWind.enabled = true;
            var yLook = 90 * direction;
            FluidWind.transform.SetRotationY(yLook);

            GameScheduler.Schedule(FluidWindDuration, () => {
                FluidWind.enabled = false;
            });
        }
        
        public void StartLeftWind() {
            StartWind(-1);
        }

        public void StartRightWind() {
            StartWind(1);
        }

        public ObiAmbientForceZone GyroscopeWind;

        public bool IsGyroscopeWindForceSupported = true;

        public float MaxFluidWindGyroscopeRotation = 25;
        public float GyroscopeWindForceMultiplier;

        public bool IsFakeFluidWindGyroscopeEnabled {
            get {
#if UNITY_EDITOR || !(UNITY_IOS || UNITY_ANDROID)
                return true;
#else
                return false;
#endif
            }
        }

        public float FakeFluidWindGyroscopeRotation;
        public float FakeFluidWindGyroscopeSpeed;

        private float NormalizedYAngle(Quaternion q) {
            float rot = q.eulerAngles.y;
            if (rot >= 180f) {
                rot -= 360f;
            }
            return Mathf.Abs(rot);
        }

        private float GetGyroscopeRotation() {
            if (IsFakeFluidWindGyroscopeEnabled) {
                return FakeFluidWindGyroscopeRotation;
            } else {


                var gyroValue = Input.gyro.attitude.eulerAngles.z;
                // Euler angles run 0..360, so a slight left tilt (near 360) becomes negative.
                if (gyroValue >= 180f) {
                    gyroValue -= 360f;
                }
                gyroValue = Mathf.Clamp(gyroValue, -MaxFluidWindGyroscopeRotation, MaxFluidWindGyroscopeRotation);
                return gyroValue;
            }
        }

        private void UpdateGyroscopeBasedWindForce() {
            if (!IsGyroscopeWindForceSupported) {
                return;
            }

            if (IsFakeFluidWindGyroscopeEnabled) {
                if (Input.GetKey(KeyCode.A)) {
                    FakeFluidWindGyroscopeRotation -= FakeFluidWindGyroscopeSpeed * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.D)) {
                    FakeFluidWindGyroscopeRotation += FakeFluidWindGyroscopeSpeed * Time.deltaTime;
                }
            }
            

            if (!GyroscopeWind.enabled) {
                return;
            }

            GyroscopeWind.intensity = GetGyroscopeRotation() * GyroscopeWindForceMultiplier;
        }

        private void InitializeGyroscopeBasedWind() {
            if (!IsGyroscopeWindForceSupported) {
                return;
            }

            Input.gyro.enabled = true;
            if (!Input.gyro.enabled) {
                return;
            }

            GyroscopeWind.enabled = Input.gyro.enabled;
            GyroscopeWind.intensity = 0;
        }

        public enum FluidType
        {
            Water,
            Smoke
        }

        public FluidType CurrentFluidType {
            get {
                return MainFluidRenderer.fluidMaterial == WaterFluidMaterial ? FluidType.Water : FluidType.Smoke;
            }
        }


        public void SetFluidRenderMode(FluidType t) {
            MainFluidRenderer.fluidMaterial = t == FluidType.Water ? WaterFluidMaterial : SmokeFluidMaterial;
        }

        public ObiSimpleFluidRenderer MainFluidRenderer;
        public Material WaterFluidMaterial;
        public Material SmokeFluidMaterial;

        public ObiSimpleFluidRenderer GetRendererForFluidEmitter(FluidEmitterBase e) {
          return MainFluidRenderer;
        }


        public List<FluidEmitterBase> CurrentEmitters { get; private set; }

        public void OnEmitterCreated(FluidEmitterBase e) {
            CurrentEmitters.Add(e);

            var renderer = GetRendererForFluidEmitter(e);
            renderer.particleRenderers.Add(e.GetComponent<ObiParticleRenderer>());
        }
        public void OnEmitterDestroyed(FluidEmitterBase e) {
            CurrentEmitters.Remove(e);

            var renderer = GetRendererForFluidEmitter(e);
            renderer.particleRenderers.Remove(e.GetComponent<ObiParticleRenderer>());
        }

        private void InitializeEmitters() {
            CurrentEmitters = new List<FluidEmitterBase>();
        }

        public void KillFluidParticleByContact(Oni.Contact c) {
            var actor = Solver.particleToActor[c.particle];

            var emitter = actor.actor as ObiEmitter;

            if (emitter != null) {
                emitter.life[actor.indexInActor] = 0;
            }
            else {
                Debug.LogError("actor as ObiEmitter == null");
            }
        }

        public const string CollisionHandlerCreatedEN = "WaterCollisionHandlerCreated";
        public const string CollisionHandlerDestroyedEN = "WaterCollisionHandlerDestroyed";

        public Material FluidMaterialToColorize {
            get;
            private set;
        }

        private void InitializeFluidMaterialIfNeeded() {
            if (FluidMaterialToColorize == null) {
                FluidMaterialToColorize = WaterFluidMaterial;
            }
        }

        public Color GetFluidColor() {
            InitializeFluidMaterialIfNeeded();
            if (CurrentFluidType == FluidType.Smoke) {
                return SmokeFluidMaterial.GetColor("_Color");
            }

            return FluidMaterialToColorize.GetColor("_Color");
        }

        public void SetFluidColor(Color c) {
            InitializeFluidMaterialIfNeeded();

            FluidMaterialToColorize.SetColor("_Color", c);

           
        }

        public List<IFluidCollisionHandler> CollisionHandlers {
            get; private set;
        }

        private void OnWaterCollision(object sender, ObiSolver.ObiCollisionEventArgs args) {
            for (int i = 0; i < args.contacts.Count; i++) {
                var c = args.contacts[i];
                if (c.distance < 0.01f) {

                    for (int j = 0; j < CollisionHandlers.Count; j++) {
                        if (CollisionHandlers[j].HandleFluidGlobalContact(c)) {
                            break;
                        }
                    }
                }
            }
        }

        private void InitializeCollisions() {
            Solver.OnCollision += OnWaterCollision;
            CollisionHandlers = new List<IFluidCollisionHandler>();
            GameMessenger.AddEventListener<IFluidCollisionHandler>(CollisionHandlerCreatedEN,
                (handler) => {
                    CollisionHandlers.Add(handler);
                });

            GameMessenger.AddEventListener<IFluidCollisionHandler>(CollisionHandlerDestroyedEN,
                (handler) => {
                    CollisionHandlers.Remove(handler);
                });
        }

        public bool IsCollisionCullingSupported;

        private void UpdateCollisionsCulling() {

        }

        private void InitializeCollisionsCulling() {

        }

        public Oni.GridCell[] CurrentFluidGridCells { get; private set; }

        private void UpdateFluidGridCells(object sender, EventArgs e) {
            var gridSize = Oni.GetParticleGridSize(Solver.OniSolver);
            CurrentFluidGridCells = new Oni.GridCell[gridSize];

            Oni.GetParticleGrid(Solver.OniSolver, CurrentFluidGridCells);

            UpdateCollisionsCulling();
        }

        private void InitializeFluidGrid() {
            Solver.OnFrameEnd += UpdateFluidGridCells;
        }

        public List<FluidQualityPreset> QualityPresets;
        public int ActiveQualityPresetIndex;

        public FluidQualityPreset ActiveQualityPreset {
            get {
                return ActiveQualityPresetIndex > QualityPresets.Count - 1 ?
                    QualityPresets.FirstOrDefault() : QualityPresets[ActiveQualityPresetIndex];
            }
        }

        public bool AutoUpdateQuality;

        private void ApplyCurrentQuality() {
            var preset = ActiveQualityPreset;

            Solver.maxParticles = preset.NumFluidsInEmitter + 2;
            Solver.densityConstraintParameters.iterations = preset.SolverDensity;
            Solver.substeps = (uint) preset.SolverSubsteps;
            
            MainFluidRenderer.thicknessCutoff = preset.ThicknessCutoff;

            foreach (var e in CurrentEmitters) {
                e.ObiParticleRenderer.radiusScale = preset.RadiusScale;
                e.ObiEmitter.EmitterMaterial = preset.FluidMaterial;
            }
        }

        private void ApplyCurrentQualityIfNeeded() {
            if (AutoUpdateQuality) {
                ApplyCurrentQuality();
            }
        }


        private void Awake() {
            InitializeEmitters();
            InitializeCollisions();
            InitializeFluidGrid();
            InitializeCollisionsCulling();
            InitializeGyroscopeBasedWind();
            ApplyCurrentQuality();
        }

        private void Update() {
            ApplyCurrentQualityIfNeeded();
            UpdateGyroscopeBasedWindForce();
        }
    }
}
