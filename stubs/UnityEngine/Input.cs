// Stand-in for Unity's Input: keys and the gyroscope as the host (Engine.SetKey, Engine.GyroscopeSupported) sets them.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum KeyCode
    {
        A = 97, D = 100,
    }

    public class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();

        public static Gyroscope gyro { get; } = new Gyroscope();

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);

        internal static void SetKey(KeyCode key, bool down)
        {
            if (!down) s_Held.Remove(key);
            else s_Held.Add(key);
        }

        internal static void Reset()
        {
            s_Held.Clear();
            gyro.m_Enabled = false;
        }
    }

    // The device stays still: the attitude is the identity; rates and user acceleration are zero.
    public class Gyroscope
    {
        internal bool m_Enabled;

        public bool enabled
        {
            get => m_Enabled && Engine.GyroscopeSupported;
            set => m_Enabled = value && Engine.GyroscopeSupported;
        }

        public Quaternion attitude => Quaternion.identity;
        public Vector3 gravity => enabled ? Quaternion.Inverse(attitude) * new Vector3(0f, 0f, -1f) : Vector3.zero;
        public Vector3 rotationRate => Vector3.zero;
        public Vector3 rotationRateUnbiased => Vector3.zero;
        public Vector3 userAcceleration => Vector3.zero;
    }
}
