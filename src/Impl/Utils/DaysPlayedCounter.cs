/*
 * Counts the distinct calendar days the game has been launched on, keeping the count and the last
 * launch date in the game database.
 */
using System;
using Classes.Core;
using Classes.Core.Storage;

namespace Classes.Impl.Utils
{
	public class DaysPlayedCounter : SingletonBehaviour<DaysPlayedCounter>
	{
		public int DaysPlayed
		{
			get
			{
				// Until a count is stored, reads report 1.
				if (!GameDatabaseController.Database.ContainsKey("DaysPlayed"))
					return 1;
					
				return GameDatabaseController.Database.GetInt("DaysPlayed");
			}
			set => GameDatabaseController.Database.SetInt("DaysPlayed", value);
		}

		private void Awake()
		{
			const string prevLaunchDateKey = "RetentionsUtils.PrevLaunchDate";
			if (!GameDatabaseController.Database.ContainsKey(prevLaunchDateKey))
			{
				// On the first launch, seed both values and stop.
				DaysPlayed = 1;
				GameDatabaseController.Database.SetDate(prevLaunchDateKey, DateTime.Now);
				return;
			}

			var date = GameDatabaseController.Database.GetDate(prevLaunchDateKey);
			// If the stored date cannot be read, nothing changes.
			if (date.HasValue)
			{
				var now = DateTime.Now;
				// Only local calendar dates are compared, so extra launches on the same day add
				// nothing, while a launch just past midnight counts as a new day.
				if (now.Date != date.Value.Date)
				{
					DaysPlayed++;
					GameDatabaseController.Database.SetDate(prevLaunchDateKey, DateTime.Now);
				}
			}
		}
	}
}
