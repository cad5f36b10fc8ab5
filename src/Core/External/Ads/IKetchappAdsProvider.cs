using System;

namespace Classes.Core.External.Ads
{
	/// <summary>
	/// The publisher's own ads as AdsController drives them: a promo interstitial and a square ad.
	/// </summary>
	public interface IKetchappAdsProvider
	{
		void Setup(Action interstitialCompletedCallback);
		void FetchAndShowInterstitial();
		bool IsSquareAvailable();
		void ShowSquareAt(float x, float y);
		void HideSquare();
		void RequestSquareIfNeeded();
	}
}
