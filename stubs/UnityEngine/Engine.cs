// Stand-in for the Unity player itself: the host API that drives frames, input, screen and resets (UnityEngine.Host.Engine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine.Host
{
    public static class Engine
    {
        private static string s_PersistentDataPath;
        private static readonly Dictionary<Type, PropertyInfo> s_TextProperties = new Dictionary<Type, PropertyInfo>();

        // Raised first by Reset: stand-ins clear their static state.
        public static event Action Resetting;

        public static int ScreenWidth { get; } = 1080;
        public static int ScreenHeight { get; } = 1920;
        public static bool GyroscopeSupported { get; set; }

        // What Application.persistentDataPath returns; the folder is created on demand.
        public static string PersistentDataPath
        {
            get
            {
                var path = s_PersistentDataPath ?? Path.Combine(Path.GetTempPath(), "UnityStandIn", "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
            set => s_PersistentDataPath = value;
        }

        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);

        // Destroys every object now and puts Time, Input, the gyroscope and Random back to their start.
        public static void Reset()
        {
            Resetting?.Invoke();
            Lifecycle.DestroyAll();
            Time.Reset();
            Input.Reset();
            AudioListener.Reset();
            GyroscopeSupported = false;
            Random.InitState(0);
        }

        // One frame: pending Starts, Update, LateUpdate, then the destroys asked for during the frame.
        public static void Step(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            Lifecycle.RunStarts();
            Lifecycle.RunUpdates(false);
            Lifecycle.RunUpdates(true);
            Lifecycle.RunDestroys();
        }

        // The app goes to the background (true) or comes back (false): scripts hear OnApplicationPause.
        public static void SetApplicationPaused(bool paused) => Lifecycle.SendApplicationPause(paused);

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-3);
            for (int i = 0; i < frames; i++) Step(dt);
        }

        // (hierarchy path, text) of every active, enabled text graphic with text and alpha > 0, under no CanvasGroup at alpha 0
        // and no transform scaled to 0, in hierarchy order: what the screen shows.
        public static List<KeyValuePair<string, string>> VisibleTexts()
        {
            var texts = new List<KeyValuePair<string, string>>();
            foreach (var root in Transform.s_Roots.ToArray()) Visit(root, null, texts);
            return texts;
        }

        private static void Visit(Transform t, string parentPath, List<KeyValuePair<string, string>> texts)
        {
            var go = t.gameObject;
            var scale = t.localScale;
            if (!go.activeSelf || Math.Abs(scale.x) < 1e-6f || Math.Abs(scale.y) < 1e-6f) return;
            foreach (var c in go.m_Components)
                if (c is CanvasGroup g && g.enabled && g.alpha <= 0f) return;
            var path = parentPath == null ? go.name : parentPath + "/" + go.name;
            foreach (var c in go.m_Components)
                if (c is Graphic g && g.enabled && g.color.a > 0f && TextOf(g) is string text && text.Length > 0)
                    texts.Add(new KeyValuePair<string, string>(path, text));
            foreach (var child in t.m_Children) Visit(child, path, texts);
        }

        // Any Graphic with a public string "text" property (UI Text, TextMesh Pro).
        private static string TextOf(Graphic g)
        {
            var type = g.GetType();
            if (!s_TextProperties.TryGetValue(type, out var p))
                s_TextProperties[type] = p = type.GetProperty("text", BindingFlags.Public | BindingFlags.Instance, null, typeof(string), Type.EmptyTypes, null);
            return (string)p?.GetValue(g);
        }
    }
}
