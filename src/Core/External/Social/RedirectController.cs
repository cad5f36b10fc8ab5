using UnityEngine;

namespace Classes.Core.External.Social
{
	/// <summary>
	/// Opens the store pages the game links to.
	/// </summary>
	public class RedirectController : SingletonBehaviour<RedirectController>
	{
		/// <summary>
		/// The address of the game's rating page in the store.
		/// </summary>
		public string RatingPageUrl;

		/// <summary>
		/// The context names the screen that asked, for the log.
		/// </summary>
		public void Redirect(RedirectType type, string context)
		{
			string url = type == RedirectType.RatingPage ? RatingPageUrl : null;
			if (string.IsNullOrEmpty(url))
			{
				Debug.LogWarning("No address to open for " + type + " (from " + context + ")");
				return;
			}
			Application.OpenURL(url);
		}
	}
}
