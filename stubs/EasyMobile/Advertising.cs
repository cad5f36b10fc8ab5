// Stand-in for EasyMobile's Advertising: only the ads-removed flag (cleared on Engine.Resetting).
using System;
using UnityEngine.Host;

namespace EasyMobile
{
    public static class Advertising
    {
        public static event Action AdsRemoved;

        private static bool isAdRemoved;

        static Advertising()
        {
            Engine.Resetting += () =>
            {
                AdsRemoved = null;
                isAdRemoved = false;
            };
        }

        public static bool IsAdRemoved()
        {
            return isAdRemoved;
        }

        /// <summary>Sets the flag and raises AdsRemoved.</summary>
        public static void RemoveAds()
        {
            isAdRemoved = true;
            AdsRemoved?.Invoke();
        }
    }
}
