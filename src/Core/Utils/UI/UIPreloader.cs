using UnityEngine;

namespace Classes.Core.Utils.UI
{
	/// <summary>
	/// A blocking overlay shown while a store operation runs.
	/// </summary>
	public class UIPreloader : SingletonBehaviour<UIPreloader>
	{
		/// <summary>
		/// Covers the screen and takes the touches while shown.
		/// </summary>
		public GameObject Overlay;

		public void Show()
		{
			Overlay.SetActive(true);
		}

		public void Hide()
		{
			Overlay.SetActive(false);
		}
	}
}
