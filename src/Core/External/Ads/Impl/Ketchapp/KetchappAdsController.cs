/*
 * Tracks the square ad through its loading, loaded and shown states, and handles the interstitial
 * open and close messages, all gated on the no-ads purchase. The message handlers take a string
 * payload. The native calls do nothing except the promo request, which shows once per process.
 */
using System;
using UnityEngine;
using Classes.Core.Storage;
using Classes.Core.External.InApp;
using Classes.Core.Sound;

namespace Classes.Core.External.Ads.Impl.Ketchapp
{
	public class KetchappAdsController : SingletonBehaviour<KetchappAdsController>, IKetchappAdsProvider
	{
		public bool IsSquareAdLoaded { get; private set; }
		public bool IsSquareAdLoading { get; private set; }
		public bool IsSquareAdShowed { get; private set; }
		public Action InterstitielClosedCallback { get; private set; }

		public void Setup(Action interstitialCompletedCallback)
		{
			InterstitielClosedCallback = interstitialCompletedCallback;
		}

		public bool IsInterstitialAndSquareAdsEnabled()
		{
			return !InAppController.Instance.IsNoAdsProductPurchased;
		}

		/// <summary>
		/// Freezes game time and audio while the interstitial is up; OnInterstitielClosed undoes
		/// the freeze.
		/// </summary>
		public void OnInterstitielLoaded(string payload)
		{
			Time.timeScale = 0;
            AudioListener.pause = true;
		}

		public void OnSquareAdFetchStarted(string payload)
		{
			Debug.Log("OnSquareAdFetchStarted");
		}

		public void OnInterstitielClosed(string payload)
		{
			// Sets timeScale back to 1, not to whatever it was before the interstitial.
			Time.timeScale = 1;

			if (InterstitielClosedCallback != null)
				InterstitielClosedCallback();

			SoundController.Instance.InvalidateMuteState();
		}

		public void OnSquareAdLoaded(string payload)
		{
			Debug.Log("OnSquareAdLoaded");

			IsSquareAdLoading = false;
			IsSquareAdLoaded = true;
		}

		public void FetchAndShowInterstitial()
		{
			if (!IsInterstitialAndSquareAdsEnabled())
				return;

			KetchappAdsNativeFunctions.RequestKetchappPromo();
		}

		public bool IsSquareAvailable()
		{
			return IsSquareAdLoaded;
		}

		public void RequestSquareIfNeeded()
		{
			// Skips while a fetch is pending or a loaded ad is waiting, so repeated calls start
			// only one fetch.
			if (!IsInterstitialAndSquareAdsEnabled() || IsSquareAdLoading || IsSquareAdLoaded)
				return;

			IsSquareAdLoaded = false;
			IsSquareAdLoading = true;
			IsSquareAdShowed = false;
			KetchappAdsNativeFunctions.FetchSquareAd();
		}

		public void ShowSquareAt(float x, float y)
		{
			// A loaded ad is shown only once: showing clears loaded and sets shown, so a second
			// show needs HideSquare and a new fetch first.
			if (!IsInterstitialAndSquareAdsEnabled() || !IsSquareAdLoaded || IsSquareAdShowed)
				return;
			
			IsSquareAdLoaded = false;
			IsSquareAdLoading = false;
			IsSquareAdShowed = true;
			// The y coordinate is flipped before the native call, so 0.2 is sent as 0.8.
			KetchappAdsNativeFunctions.ShowSquareAd(x, 1 - y);
		}

		public void HideSquare()
		{
			if (!IsSquareAdShowed)
				return;
			
			IsSquareAdLoaded = false;
			IsSquareAdShowed = false;
			IsSquareAdLoading = false;
			KetchappAdsNativeFunctions.ResetSquareAd();
		}
	}

	public static class KetchappAdsNativeFunctions
	{
		static int showCount = 0;
		
		public static void FetchSquareAd()
		{
		}

		public static void ShowSquareAd(double x, double y)
		{
		}

		public static void ResetSquareAd()
		{
		}

		public static void OpenKetchappGdprWindow()
		{
		}

		public static bool IsKetchappCountryGdpr()
		{
			return false;
		}

		public static bool IsKetchappGdprOptin()
		{
			return true;
		}

        public static void RequestKetchappPromo()
		{
            // The static counter limits the promo to one show per process, however often it is
            // requested.
            if (showCount != 0)
                return;

            showCount++;
			KetchappPromotionAndroid.Show();
		}
	}
}
