// Stand-in for OldMoatGames' AnimatedGifPlayer: there is nothing to decode or play; OnReady, which the loading UI only
// unsubscribes from, is never raised.
using System;
using UnityEngine;

namespace OldMoatGames
{
    public class AnimatedGifPlayer : MonoBehaviour
    {
        public event Action OnReady;
    }
}
