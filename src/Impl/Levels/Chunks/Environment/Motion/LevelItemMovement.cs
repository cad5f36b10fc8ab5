/*
 * Moves the object by (XOffset, YOffset) from where it stands when the motion starts, looping as
 * the base class sets up. In the editor a red gizmo line shows the path.
 */
using DG.Tweening;
using UnityEngine;

using Classes.Core.Utils.Extensions;

namespace Classes.Impl.Levels.Chunks.Environment.Motion {

    public class LevelItemMovement : LevelItemMotion {
        public float XOffset = 1;
        public float YOffset = 0;

        private Vector3? initialPosition;

        protected override Tween CreateMotionTween()
        {
            
            // A mirrored chunk (negative x scale) negates the stored XOffset field itself. For
            // example, 1 becomes -1, and the gizmo then draws the mirrored path.
            if (GetComponentInParent<Chunk>().transform.localScale.x < 0) {
                XOffset *= -1;
            }

            var target = transform.position + new Vector3(XOffset, YOffset, 0);
          

            return transform.DOMove(target, Time);
        }


        public override void StartMotion()
        {
            
            // Keeps the starting point, so the gizmo draws the fixed path while the object moves.
            initialPosition = transform.position;
            base.StartMotion();

        }

        private void OnDrawGizmos() {
            Vector3 target = (initialPosition ?? transform.position) + new Vector3(XOffset, YOffset, 0);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position,target);
        }
    }
}
