using Classes.Core.Storage;
using Classes.Impl.Levels.UI;
using EasyMobile;

namespace Classes.Core
{
	/// <summary>
	/// The score of the current run (filled tubes, across levels until the run ends) and the saved best
	/// score, which is reported to the leaderboard.
	/// </summary>
	public class ScoreController : SingletonBehaviour<ScoreController>
	{
		private const string BestScoreKey = "BestScore";

		public string LeaderboardName = "BestScore";

		public int CurrentScore { get; private set; }

		public int BestScore
		{
			get { return GameDatabaseController.Database.GetInt(BestScoreKey); }
			private set { GameDatabaseController.Database.SetInt(BestScoreKey, value); }
		}

		/// <summary>
		/// With show, the info panel shows the current score with "+amount" for its score show duration.
		/// </summary>
		public void IncrementScore(int amount, bool show)
		{
			CurrentScore += amount;

			var panel = UILevelInfoPanel.Instance;
			if (show && panel != null)
				panel.Show(UILevelInfoPanel.InfoPanelBehavior.ShowCurrentScoreWithIncrementAmount, panel.CurrentScoreShowDuration, amount);
		}

		/// <summary>
		/// Ends the run: the best score takes the current one if higher, is reported, and the current
		/// score starts again from 0.
		/// </summary>
		public void SubmitAndResetCurrentScore()
		{
			if (CurrentScore > BestScore)
				BestScore = CurrentScore;

			GameServices.ReportScore(BestScore, LeaderboardName);
			CurrentScore = 0;
		}
	}
}
