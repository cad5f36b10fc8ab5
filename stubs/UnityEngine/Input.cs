// Stand-in for Unity's Input: keys and the gyroscope as the host (Engine.SetKey, Engine.Gyroscope*) sets them.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_DownThisFrame = new HashSet<KeyCode>();

        public static Gyroscope gyro { get; } = new Gyroscope();

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);

        // True during the frame after the key went down.
        public static bool GetKeyDown(KeyCode key) => s_DownThisFrame.Contains(key);

        internal static void SetKey(KeyCode key, bool down)
        {
            if (!down) s_Held.Remove(key);
            else if (s_Held.Add(key)) s_Pressed.Add(key);
        }

        internal static void NewFrame()
        {
            s_DownThisFrame.Clear();
            s_DownThisFrame.UnionWith(s_Pressed);
            s_Pressed.Clear();
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_Pressed.Clear();
            s_DownThisFrame.Clear();
            gyro.m_Enabled = false;
        }
    }

    // The device stays still: only the attitude the host sets changes; rates and user acceleration are zero.
    public class Gyroscope
    {
        internal bool m_Enabled;

        public bool enabled
        {
            get => m_Enabled && Engine.GyroscopeSupported;
            set => m_Enabled = value && Engine.GyroscopeSupported;
        }

        public Quaternion attitude => enabled ? Engine.GyroscopeAttitude : Quaternion.identity;
        public Vector3 gravity => enabled ? Quaternion.Inverse(attitude) * new Vector3(0f, 0f, -1f) : Vector3.zero;
        public Vector3 rotationRate => Vector3.zero;
        public Vector3 rotationRateUnbiased => Vector3.zero;
        public Vector3 userAcceleration => Vector3.zero;
    }
}
