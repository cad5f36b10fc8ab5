using System.Collections.Generic;
using Classes.Core.Utils.Extensions;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using System.Linq;
using UnityEngine;


namespace Classes.Impl.Levels.Chunks.Environment
{
    /// <summary>
    /// Moves MovementTarget along one local axis in proportion to how far RotationSource turns each
    /// frame.
    /// </summary>
    public class Valve : MonoBehaviour
    {
        /// <summary>
        /// Will define rotation that valve will have
        /// </summary>
        public GameObject RotationSource;

        /// <summary>
        /// Object that will be moving. Usually points spot that will move on forces (when valve will be actuated)
        /// </summary>
        public GameObject MovementTarget;

        /// <summary>
        /// Max offset of movement
        /// </summary>
        public float MaxMovementOffset = 99f;

        /// <summary>
        /// Indicates whether speed of MovementTarget depends on the speed of rotation
        /// positive value - if valve is rotating clockwise - MovementTarget will move forward
        /// negative value - if valve is rotating counter clockwise - MovementTarget will be moving back
        /// used for calculation as mVelocity = ValveVelocity * MovementFactor
        /// </summary>
        public float MovementRotationFactor;

        private float previousRotation;

        /// <summary>
        /// Indicates whether MovementTarget moves along the Y axis instead of the X axis
        /// </summary>
        public bool UseYAxis;

        /// <summary>
        /// Indicates whether valve angle should be calculated as delta until 0/360 angle
        /// </summary>
        public bool UseAbsDelta = true;

        /// <summary>
        /// This list of angles is used to make levels look variative - in order to active the tube you need to rotate important valve 360 + rotation to some value from this list
        /// </summary>
        public List<float> InitialRotations;

        #region --- MonoBehaviour ---

        private bool isFirstUpdateCalled;

        private void Update()
        {
            // we need this to prevent levels from resetting to other parameter
            if (Level.Current == null || !Level.Current.IsLevelActivated)
            {
                return;
            }

            if (!isFirstUpdateCalled)
            {
                // The baseline is taken again at the first active frame, so rotation made earlier
                // does not count.
                previousRotation = RotationSource.transform.rotation.eulerAngles.z;
                isFirstUpdateCalled = true;

                if (InitialTube.FindInScene() != null)
                {
                    RotationSource.transform.SetPositionZ(0f);
                    MovementTarget.transform.SetPositionZ(0f);
                }
            }

            // current rotation
            float rotation = RotationSource.transform.rotation.eulerAngles.z;
            float delta = previousRotation - rotation;
            // Wraps the angle difference into -180..180. For example, going from 350° to 10° gives
            // 340, which becomes -20.
            if (delta > 180f)
            {
                delta -= 360f;
            }
            if (delta < -180f)
            {
                delta += 360f;
            }


            // if no rotation - return
            if (Mathf.Abs(delta) < 0.001f)
            {
                return;
            }

            if (UseAbsDelta)
            {
                // With UseAbsDelta, turning either way moves the target in the same direction, set
                // by the sign of MovementRotationFactor.
                delta = Mathf.Abs(delta);
            }

            // A 10° turn with a factor of 2 moves the target 20 units, whatever the frame rate.
            float velocity = delta * MovementRotationFactor;

            if (!UseYAxis)
            {
                // The position is clamped to ±MaxMovementOffset in local space.
                MovementTarget.transform.localPosition = new Vector3(Mathf.Clamp(MovementTarget.transform.localPosition.x + velocity, -MaxMovementOffset, MaxMovementOffset), MovementTarget.transform.localPosition.y, MovementTarget.transform.localPosition.z);
            }
            else
            {
                MovementTarget.transform.localPosition = new Vector3(MovementTarget.transform.localPosition.x, Mathf.Clamp(MovementTarget.transform.localPosition.y + velocity, -MaxMovementOffset, MaxMovementOffset), MovementTarget.transform.localPosition.z);
            }

            previousRotation = rotation;
        }

        private void Awake()
        {
            if (InitialRotations.Any())
            {
                // Starts from a random angle in the list, so each playthrough needs a different
                // amount of turning.
                RotationSource.transform.SetRotationZ(InitialRotations.SimpleRandom());
            }
            previousRotation = RotationSource.transform.rotation.eulerAngles.z;
        }

        #endregion
    }
}
