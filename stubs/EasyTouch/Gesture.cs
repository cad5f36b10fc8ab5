// Stand-in for HedgehogTeam's EasyTouch Gesture: a touch's screen position.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        /// <summary>Screen pixels.</summary>
        public Vector2 position;

        public Gesture(Vector2 position)
        {
            this.position = position;
        }

        /// <summary>The touch in world space through Camera.main, at depth z.</summary>
        public Vector3 GetTouchToWorldPoint(float z)
        {
            return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, z));
        }
    }
}
