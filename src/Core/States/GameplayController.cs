using UnityEngine;

namespace Classes.Core.States
{
	/// <summary>
	/// The gameplay state: holds the gameplay camera and pauses or resumes gameplay through the time
	/// scale. GameScheduler and tweens set to update independently keep running while paused.
	/// </summary>
	public class GameplayController : GameState<GameplayController>
	{
		public Camera Camera;

		public void PauseGameplay()
		{
			Time.timeScale = 0f;
		}

		public void ResumeGameplay()
		{
			Time.timeScale = 1f;
		}
	}
}
