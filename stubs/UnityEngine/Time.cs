// Stand-in for Unity's Time: clocks advanced by the host's frames (Engine.Step), scaled by timeScale.
namespace UnityEngine
{
    public class Time
    {
        private static double s_Time, s_UnscaledTime;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        /// <summary>
        /// In this stub this is the sum of the frame steps passed to Advance, so it stands still
        /// between frames; Unity's realtimeSinceStartup reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            s_UnscaledTime += dt;
            s_Time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
