// Stand-in for HedgehogTeam's EasyTouch: static gesture events that the host raises (cleared on Engine.Resetting).
using UnityEngine;
using UnityEngine.Host;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch : MonoBehaviour
    {
        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void TouchDownHandler(Gesture gesture);
        public delegate void TouchUpHandler(Gesture gesture);
        public delegate void DoubleTapHandler(Gesture gesture);

        public static event TouchStartHandler On_TouchStart;
        public static event TouchDownHandler On_TouchDown;
        public static event TouchUpHandler On_TouchUp;
        public static event DoubleTapHandler On_DoubleTap;

        static EasyTouch()
        {
            Engine.Resetting += () =>
            {
                On_TouchStart = null;
                On_TouchDown = null;
                On_TouchUp = null;
                On_DoubleTap = null;
            };
        }

        /// <summary>A finger touches the screen (screen pixels).</summary>
        public static void RaiseTouchStart(Vector2 screenPosition)
        {
            On_TouchStart?.Invoke(new Gesture(screenPosition));
        }

        /// <summary>A finger stays on the screen: raised once per frame it is down.</summary>
        public static void RaiseTouchDown(Vector2 screenPosition)
        {
            On_TouchDown?.Invoke(new Gesture(screenPosition));
        }

        public static void RaiseTouchUp(Vector2 screenPosition)
        {
            On_TouchUp?.Invoke(new Gesture(screenPosition));
        }

        public static void RaiseDoubleTap(Vector2 screenPosition)
        {
            On_DoubleTap?.Invoke(new Gesture(screenPosition));
        }
    }
}
