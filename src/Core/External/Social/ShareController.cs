using System.Globalization;
using EasyMobile;

namespace Classes.Core.External.Social
{
	/// <summary>
	/// Shares a screenshot with a message through the platform's share sheet.
	/// </summary>
	public class ShareController : SingletonBehaviour<ShareController>
	{
		public string ScreenshotFileName = "screenshot";

		/// <summary>
		/// {0} is the level number.
		/// </summary>
		public string ScoreMessageFormat = "I reached level {0}! Can you beat it?";

		public void ShareScoreWithScreenshot(int levelNumber)
		{
			Sharing.ShareScreenshot(ScreenshotFileName, string.Format(CultureInfo.InvariantCulture, ScoreMessageFormat, levelNumber));
		}
	}
}
