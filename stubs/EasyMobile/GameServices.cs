// Stand-in for EasyMobile's GameServices: it prints the scores it is given and the leaderboard it is asked to show.
using System;
using System.Globalization;
using UnityEngine;

namespace EasyMobile
{
    public static class GameServices
    {
        /// <summary>Prints the score and reports success to the callback.</summary>
        public static void ReportScore(long score, string leaderboardName, Action<bool> callback = null)
        {
            Debug.Log("[leaderboard] score " + score.ToString(CultureInfo.InvariantCulture) + " to " + leaderboardName);
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("[leaderboard] shown");
        }
    }
}
