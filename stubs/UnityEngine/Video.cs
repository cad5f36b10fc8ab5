// Stand-in for Unity's VideoPlayer: no decoding; Prepare completes on the player's next frame, Play sets the state.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        private bool m_Preparing, m_Prepared;

        public event EventHandler prepareCompleted;
        /// <summary>
        /// Nothing in this stub raises this event; Unity raises it when the player hits an error.
        /// </summary>
        public event ErrorEventHandler errorReceived;

        public bool isPlaying { get; private set; }

        public void Prepare()
        {
            if (!m_Prepared) m_Preparing = true;
        }

        public void Play()
        {
            Prepare();
            isPlaying = true;
        }

        private void Update()
        {
            if (!m_Preparing) return;
            m_Preparing = false;
            m_Prepared = true;
            prepareCompleted?.Invoke(this);
        }
    }
}
