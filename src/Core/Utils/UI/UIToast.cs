using UnityEngine;
using UnityEngine.UI;

namespace Classes.Core.Utils.UI
{
	/// <summary>
	/// A short message that shows for a while, on unscaled time.
	/// </summary>
	public class UIToast : SingletonBehaviour<UIToast>
	{
		public Text Label;
		public float Duration = 2f;

		private DelayedEvent hideEvent;

		/// <summary>
		/// A new toast replaces the shown one and restarts the duration.
		/// </summary>
		public void ShowToast(string message)
		{
			Label.text = message;
			Label.gameObject.SetActive(true);

			GameScheduler.Cancel(ref hideEvent);
			hideEvent = GameScheduler.Schedule(Duration, () =>
			{
				hideEvent = null;
				Label.gameObject.SetActive(false);
			});
		}
	}
}
