using DG.Tweening;
using UnityEngine;

namespace Classes.Impl.Levels.Chunks.Environment.Motion {
    public class LevelItemRotation : LevelItemMotion {
        public float RotationMultiplier = 1;
        protected override Tween CreateMotionTween()
        {
            // Incremental loops add a further 180 × multiplier each cycle, giving continuous
            // rotation instead of swinging back and forth; the whole turn is kept, not its
            // shortest path.
            LoopType = LoopType.Incremental;

            Vector3 angles = transform.rotation.eulerAngles;
            return transform.DORotate(new Vector3(angles.x, angles.y, angles.z + 180 * RotationMultiplier), Time,
                RotateMode.FastBeyond360);
        }
    }
}
