/*
 * A network ad provider whose IsAdsEnabled returns false and whose availability checks also return
 * false, so each load or show call returns without acting. Setup keeps only the
 * rewarded-video-started callback, which ShowRewardedVideo invokes only when IsAdsEnabled is true.
 */
using System;
using UnityEngine;
using EasyMobile;

namespace Classes.Core.External.Ads.Impl
{
	public class EasyMobileNetworkAdsProvider : INetworkAdsProvider
	{
		private Action rewardedVideoStartedAction;

		public void Setup(Action interstitialCompletedCallback, Action rewardedVideoStarted, Action<bool> rewardedVideoCompletedCallback)
		{
			rewardedVideoStartedAction = rewardedVideoStarted;
		}

		public bool IsAdsEnabled()
		{
			return false;
		}

		public void LoadBanner()
		{
			if (!IsAdsEnabled())
				return;
		}

		public void HideBanner()
		{
		}

		public bool IsInterstitialAvailable()
		{
			return false;
		}

		public void ShowInterstitial()
		{
			if (!IsAdsEnabled())
				return;
		}

        public bool IsRewardedVideoAvailable()
		{
			return false;
		}

		public void ShowRewardedVideo()
		{
			if (!IsAdsEnabled())
				return;
			
			rewardedVideoStartedAction();
		}
	}
}
