// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener): playback state and time only, one printed line per call.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;

        public AudioClip clip { get; set; }
        /// <summary>
        /// No clamp to 0..1 is applied here, unlike Unity's AudioSource volume.
        /// </summary>
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying => m_Playing;

        public void Play()
        {
            Print("Play " + ClipName(clip) + " on " + name);
            m_Playing = clip != null;
            time = 0f;
        }

        public void Stop()
        {
            Print("Stop " + name);
            m_Playing = false;
            time = 0f;
        }

        /// <summary>
        /// Only prints, and no sound or playback time follows, unlike Unity, which plays the clip
        /// scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Print("PlayOneShot " + ClipName(clip) + " on " + name);

        // Playback runs in real time at the pitch, held while the listener is paused; a clip that is not looping ends.
        private void Update()
        {
            if (!isPlaying || AudioListener.pause) return;
            float length = clip ? clip.length : 0f;
            // A negative pitch still runs forward here, where Unity plays the clip backwards.
            time += Time.unscaledDeltaTime * Math.Abs(pitch);
            if (time < length) return;
            if (loop && length > 0f) time %= length;
            else
            {
                m_Playing = false;
                time = 0f;
            }
        }

        private static string ClipName(AudioClip c) => c ? c.name : "null";
        internal static void Print(string line) => Console.WriteLine("[audio] " + line);
    }

    public sealed class AudioListener : Behaviour
    {
        private static bool s_Pause;

        public static bool pause
        {
            get => s_Pause;
            set
            {
                if (s_Pause == value) return;
                s_Pause = value;
                AudioSource.Print(value ? "Listener paused" : "Listener resumed");
            }
        }

        internal static void Reset()
        {
            s_Pause = false;
        }
    }
}
