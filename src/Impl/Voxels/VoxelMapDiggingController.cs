/*
 * Turns touch drags and explosions into dig operations on the registered voxel maps, and drives
 * the dig feedback: looping sound, particles, camera shake and haptics. Maps join and leave
 * VoxelMaps through GameMessenger events. A touch-down digs at the touch point and fills the gap
 * from the previous point with extra digs. A touch-up resets the previous point, stops the
 * feedback and refreshes dirty surfaces. Feedback starts on the first successful dig, animates
 * each Update, and stops on touch-up, a too-small move, level deactivation or application pause.
 */
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;

using Classes.Core;
using Classes.Core.Sound;
using Classes.Core.Effects;
using Classes.Impl.Levels;
using Classes.Impl.Levels.Chunks;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Core.States;
using Classes.Core.Utils.Extensions;


namespace Classes.Impl.Voxels
{
    public class VoxelMapDiggingController : SingletonBehaviour<VoxelMapDiggingController>
    {
        public List<VoxelMapController> VoxelMaps{get;private set;}

        public float MaxThreshold;
        public float InterpolationStep;
        public float CustomFeatureAngle   = -1.0f; // runtime modification by external controllers
        public float CustomParallelAngle  = -1.0f; // runtime modification by external controllers
        public float MinThreshold         = 0.2f;

        public bool IsDiggingEnabled = false;
        public float DefaultDiggingRadius = 0.2f;

        public bool IsDiggingShakeSupported = true;
        public bool IsDiggingTapticSupported = false;

        public float DiggingTapticInterval = 0.2f;
        /// <summary>
        /// Real time of the last haptic pulse; UpdateDiggingFX fires a new pulse only after
        /// DiggingTapticInterval seconds have passed.
        /// </summary>
        private float prevDiggingTapticTime = 0.0f;


        public float DiggingShakeSpeed = 1.0f;
        public float DiggingShakeMultiplier = 1.0f;

        public LoopableSoundFx DiggingSfx;
        public ParticleSystem  DiggingParticleFx;

        public float ExplosionRadius = 0.3f;

        /// <summary>
        /// Handle of the pending delayed particle stop, kept so that a restart can cancel it.
        /// </summary>
        private DelayedEvent diggingFXStopDelayedEvent;

        /// <summary>
        /// Sentinel for "no previous touch". While it holds this far-away value, a touch-down near
        /// the origin has a squared distance well above 1, so it digs without gap filling.
        /// </summary>
        private Vector3 prevTouchPosition = new Vector3(999.0f, 999.0f);

        /// <summary>
        /// Digs on each enabled, active map, or on every map when performOnDisabledMaps is set,
        /// after converting the world point into the map's local space. FX start only for maps
        /// where the dig reports a change, and snapToGrid becomes a snap factor of 1 or 0.
        /// </summary>
        public void PerformDigging(Vector3 worldPosition, float radius, int newState, int stencilIndex = 0, bool shouldRefresh = true, bool withDiggingFx = true, bool performOnDisabledMaps = false, bool snapToGrid = false)
        {
            if (!IsDiggingEnabled)
            {
                return;
            }

            foreach (var voxelMap in VoxelMaps)
            {
                if (!performOnDisabledMaps && !(voxelMap.IsDiggingEnabled && voxelMap.gameObject.activeInHierarchy))
                {
                    continue;
                }

                // Without snapping, a map under a Chunk is skipped unless worldY lies within 0.2
                // of that chunk's anchor span. For example, anchors at 10 and 0 accept y from -0.2
                // to 10.2.
                float worldY = worldPosition.y;
                if (!snapToGrid)
                {
                    var chunk = voxelMap.GetComponentInParent<Chunk>();
                    if (chunk != null)
                    {
                        float topY = chunk.TopAnchor.transform.position.y;
                        float bottomY = chunk.BottomAnchor.transform.position.y;
                        if ((worldY > topY + 0.2f) || (worldY < bottomY - 0.2f))
                        {
                            continue;
                        }
                    }
                }

                Vector3 localPosition = voxelMap.VoxelMap.transform.InverseTransformPoint(worldPosition);
                if (!voxelMap.PerformDigging(localPosition, radius, newState, stencilIndex, shouldRefresh:shouldRefresh, snapToGridFactor:snapToGrid ? 1f : 0f))
                {
                    continue;
                }

                if (withDiggingFx)
                {
                    StartDiggingFXIfNeeded();

                    if (DiggingParticleFx != null)
                    {
                        DiggingParticleFx.transform.position = new Vector3(worldPosition.x, worldPosition.y, DiggingParticleFx.transform.position.z);
                    }
                }
            }
        }

        private void InitializeVoxelMaps()
        {
            VoxelMaps = new List<VoxelMapController>();
            GameMessenger.AddEventListener<VoxelMapController>(VoxelMapController.CreatedEN, OnVoxelMapCreated);
            GameMessenger.AddEventListener<VoxelMapController>(VoxelMapController.DestroyedEN, OnVoxelMapDestroyed);
        }

        private void OnVoxelMapCreated(VoxelMapController controller)
        {
            VoxelMaps.Add(controller);
        }

        private void OnVoxelMapDestroyed(VoxelMapController controller)
        {
            VoxelMaps.Remove(controller);
        }

        // Digging FX

        public bool IsDiggingFXActive{get;private set;}

        /// <summary>
        /// Runs only while a level is active and only once per active period. The cancel keeps a
        /// stop scheduled by an earlier StopDiggingFX from clearing particles that were just
        /// restarted.
        /// </summary>
        private void StartDiggingFXIfNeeded()
        {
            if (Level.Current==null || !Level.Current.IsLevelActivated)
            {
                return;
            }

            if (IsDiggingFXActive)
            {
                return;
            }
            IsDiggingFXActive = true;

            DiggingSfx.Play();

            if (diggingFXStopDelayedEvent != null) GameScheduler.Cancel(ref diggingFXStopDelayedEvent);

            if (DiggingParticleFx!=null)
            {
                DiggingParticleFx.gameObject.SetActive(true);
                DiggingParticleFx.Play(true);
            }
        }

        private void UpdateDiggingFX()
        {
            if (!IsDiggingFXActive)
            {
                return;
            }

            if (IsDiggingShakeSupported)
            {
                // Sine shake on the camera's local x. With speed 1 and multiplier 1, x swings
                // between -1 and 1 with a period of about 6.28 seconds.
                float shakeX = Mathf.Sin(Time.time * DiggingShakeSpeed) * DiggingShakeMultiplier;

                GameplayController.Instance.Camera.transform.localPosition = GameplayController.Instance.Camera.transform.localPosition.WithX(shakeX);
            }

            if (IsDiggingTapticSupported)
            {
                if (Time.realtimeSinceStartup - prevDiggingTapticTime > DiggingTapticInterval)
                {
                    TapticEffect.Trigger(iOSHapticFeedback.iOSFeedbackType.SelectionChange, false);
                    prevDiggingTapticTime = Time.realtimeSinceStartup;
                }
            }
        }

        /// <summary>
        /// State and camera x reset at once, but particles clear only after 0.05 seconds. This can
        /// also run when FX is already off, because touch-up and pause call it unconditionally.
        /// </summary>
        private void StopDiggingFX()
        {
            IsDiggingFXActive = false;

            DiggingSfx.Stop();

            if (IsDiggingShakeSupported)
            {
                GameplayController.Instance.Camera.transform.localPosition = GameplayController.Instance.Camera.transform.localPosition.WithX(0.0f);
            }

            if (DiggingParticleFx != null)
            {
                diggingFXStopDelayedEvent = GameScheduler.Schedule(0.05f,()=>{
                    DiggingParticleFx.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                });
            }
        }

        private void OnExplosiveExploded(Explosive e)
        {
            Vector3 worldPosition = e.transform.position;
            // Explosion digs use stencil 1 and ExplosionRadius, refresh at once, show no dig FX
            // and reach disabled or inactive maps. The chunk height check still applies because
            // snapToGrid is false.
            PerformDigging(worldPosition, ExplosionRadius, 0, 1, true, false, true);
        }

        private void InitializeExplosionInteraction()
        {
            GameMessenger.AddEventListener<Explosive>(Explosive.ExplodedEN, OnExplosiveExploded);
        }

        private void InitializeInput()
        {
            EasyTouch.On_TouchDown += OnTouch;
            EasyTouch.On_TouchUp   += OnTouchFinished;
            EasyTouch.On_TouchStart += OnTouchStarted;
        }

        private void OnTouchStarted(Gesture g)
        {

        }

        private void OnTouchFinished(Gesture g)
        {
            // Resetting to the sentinel keeps the next touch-down from filling a gap back to this
            // touch's last point.
            prevTouchPosition = new Vector3(999.0f, 999.0f);
            StopDiggingFX();

            //refresh surfaces
            for(int i = 0; i < VoxelMaps.Count; i++)
            {
                VoxelMapController controller = VoxelMaps[i];
                // Gap-filling digs skip refreshing, so enabled, active maps get their dirty chunks
                // refreshed here.
                if (!(controller.IsDiggingEnabled && controller.gameObject.activeInHierarchy))
                {
                    continue;
                }
                controller.RefreshDirtySurfaces();
            }
        }

        private void OnTouch(Gesture g)
        {
            Vector3 worldPosition = g.GetTouchToWorldPoint(0.0f);
            // MinThreshold is compared with the squared distance. With the default 0.2, moves
            // shorter than about 0.45 units dig nothing and stop the FX.
            float sqrDistance = (worldPosition-prevTouchPosition).sqrMagnitude;
            if (sqrDistance < MinThreshold)
            {
                if (IsDiggingFXActive)
                {
                    StopDiggingFX();
                }
                return;
            }

            // Performing interpolation to fill gaps between touches

            if (sqrDistance < 1f && sqrDistance > MaxThreshold)
            {
                // Gap filling happens only when the squared distance lies between MaxThreshold and
                // 1. Example: previous (0,0), current (0.6,0), InterpolationStep 0.25 gives
                // distance 0.6 and count 2, so it digs at 0.25 and 0.5 before the main dig at 0.6.
                var distance = (worldPosition - prevTouchPosition).magnitude;
                int interpolationCount = (int)(distance/InterpolationStep);

                if (interpolationCount!=0)
                {
                    Vector3 currentDirection = (worldPosition-prevTouchPosition).normalized;

                    for (int i=1; i<interpolationCount+1; i++)
                    {
                        Vector3 posInterp = prevTouchPosition + currentDirection*InterpolationStep*i;
                        posInterp.z = worldPosition.z;
                        // Extra digs are 0.04 wider and skip both refresh and FX; the touch-up
                        // handler refreshes them later.
                        PerformDigging(posInterp, 0.04f + DefaultDiggingRadius, 0, 0, false, false);
                    }
                }
            }

            PerformDigging(worldPosition, DefaultDiggingRadius, 0);

            // Set only after a dig, so an ignored small move keeps measuring from the last dug
            // point until the drag grows past the threshold.
            prevTouchPosition = worldPosition;
        }

        protected void Awake()
        {
            // VoxelMaps is filled only by the Created events subscribed here, so a map is tracked
            // only if it broadcasts after this runs.
            GameMessenger.AddEventListener(Level.LevelDeactivatedEN, OnLevelDeactivated);
            InitializeInput();
            InitializeVoxelMaps();
            InitializeExplosionInteraction();
        }

        private void OnLevelDeactivated()
        {
            if (IsDiggingFXActive)
            {
                StopDiggingFX();
            }
        }

        protected void Update()
        {
            UpdateDiggingFX();
        }

        protected void OnApplicationPause(bool isPaused)
        {
            // Stops on both pause and resume, because isPaused is not checked.
            StopDiggingFX();
        }

        protected void OnDestroy()
        {
            // The touch events are static and the messenger outlives this object, so a destroyed
            // controller lets go of both.
            EasyTouch.On_TouchDown -= OnTouch;
            EasyTouch.On_TouchUp   -= OnTouchFinished;
            EasyTouch.On_TouchStart -= OnTouchStarted;
            GameMessenger.RemoveEventListener(Level.LevelDeactivatedEN, OnLevelDeactivated);
            GameMessenger.RemoveEventListener<VoxelMapController>(VoxelMapController.CreatedEN, OnVoxelMapCreated);
            GameMessenger.RemoveEventListener<VoxelMapController>(VoxelMapController.DestroyedEN, OnVoxelMapDestroyed);
            GameMessenger.RemoveEventListener<Explosive>(Explosive.ExplodedEN, OnExplosiveExploded);
        }
    }
}
