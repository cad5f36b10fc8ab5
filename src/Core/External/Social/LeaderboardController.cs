/*
 * Opens the platform's leaderboard screen through EasyMobile's game services.
 */
using EasyMobile;

namespace Classes.Core.External.Social
{
	public static class LeaderboardController
	{
		public static void OpenUI()
		{
			GameServices.ShowLeaderboardUI();
		}
	}
}
