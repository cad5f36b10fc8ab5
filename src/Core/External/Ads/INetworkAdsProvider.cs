using System;

namespace Classes.Core.External.Ads
{
	/// <summary>
	/// An ad network as AdsController drives it: banner, interstitial and rewarded video.
	/// </summary>
	public interface INetworkAdsProvider
	{
		void Setup(Action interstitialCompletedCallback, Action rewardedVideoStarted, Action<bool> rewardedVideoCompletedCallback);
		void LoadBanner();
		void HideBanner();
		bool IsInterstitialAvailable();
		void ShowInterstitial();
		bool IsRewardedVideoAvailable();
		void ShowRewardedVideo();
	}
}
