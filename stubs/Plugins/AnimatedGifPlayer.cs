// Stand-in for OldMoatGames' AnimatedGifPlayer: there is nothing to decode, so the picture is ready at once.
using System;
using UnityEngine;

namespace OldMoatGames
{
    public class AnimatedGifPlayer : MonoBehaviour
    {
        /// <summary>Raised once, on the first frame the player is enabled.</summary>
        public event Action OnReady;

        [NonSerialized]
        private bool isReady;

        private void Update()
        {
            if (!isReady)
            {
                isReady = true;
                OnReady?.Invoke();
            }
        }
    }
}
