/*
 * A singleton background that follows the camera vertically with parallax once a level starts.
 * Each frame it moves by the camera's change in y, times ParallaxVelocity, in the opposite
 * direction, and then stores the new camera y for the next frame.
 */
using Classes.Core;
using Classes.Core.States;
using Classes.Core.Utils.Extensions;
using UnityEngine;

namespace Classes.Impl.Levels.Chunks.Environment
{
    public class LevelBackground : SingletonBehaviour<LevelBackground>
    {
        #region --- Parallax ---
        public float ParallaxVelocity = 0.2f;

        public bool IsParallaxActive;

        private float previousCameraPosition;

        public void DisableParallax()
        {
            IsParallaxActive = false;
        }

        public void EnableParallax()
        {
            IsParallaxActive = true;

            // The baseline is reset to the current camera y, so the first update after enabling
            // produces no jump.
            previousCameraPosition = GameplayController.Instance.Camera.transform.GetPositionY();

            transform.SetPositionY(GameplayController.Instance.Camera.transform.GetPositionY());
        }

        private void InitializeParallax()
        {
            // Every LevelStartedEN broadcast enables the parallax again and re-centres the
            // background; the bool argument is ignored.
            GameMessenger.AddEventListener<bool>(Level.LevelStartedEN, b => EnableParallax());
        }

        private void UpdateParallaxIfNeeded()
        {
            if (!IsParallaxActive)
            {
                return;
            }

            float newPos = GameplayController.Instance.Camera.transform.GetPositionY();
            // For example, if the camera rises from 10 to 12 with a velocity of 0.2, the offset is
            // -0.4 and the background moves down slightly.
            float offset = (previousCameraPosition - newPos) * ParallaxVelocity;
            transform.Translate(0f, offset, 0f);

            previousCameraPosition = newPos;
        }
        #endregion

        #region --- MonoBehaviour ---
        private void Awake()
        {
            InitializeParallax();
        }

        private void Update()
        {
            UpdateParallaxIfNeeded();
        }
        #endregion
    }
}
