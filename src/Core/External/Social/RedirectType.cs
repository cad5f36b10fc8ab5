/*
 * The store pages RedirectController can open; only the rating page.
 */
namespace Classes.Core.External.Social
{
	public enum RedirectType
	{
		RatingPage
	}
}
