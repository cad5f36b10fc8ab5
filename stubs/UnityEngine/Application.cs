// Stand-in for Unity's Application, Screen and Handheld: a desktop player, screen size and data folder from the host.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13,
    }

    public class Application
    {
        public static bool isEditor => false;
        public static bool isPlaying => true;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath => Engine.PersistentDataPath;

        /// <summary>
        /// Only prints the URL, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
    }

    public class Screen
    {
        public static int width => Engine.ScreenWidth;
        public static int height => Engine.ScreenHeight;
    }

    public class Handheld
    {
        public static void Vibrate() => Console.WriteLine("[haptics] vibrate");
    }
}
