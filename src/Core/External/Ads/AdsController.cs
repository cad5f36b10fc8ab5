/*
 * Fronts two ad providers for the game: a network provider for banners, interstitials and rewarded
 * videos, and a second provider for the square ad and an opening promo. Each game-over unit
 * decides from the running game-over count whether its ad is due. Provider callbacks become
 * GameMessenger broadcasts, and a successful purchase hides the banner. The providers are created
 * in Start, so calls made before Start that need a provider find it null.
 */
using Classes.Core.External.InApp;
using Classes.Core.Sound;
using Classes.Core.Utils.iPhoneXSpecific;
using EasyMobile;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

namespace Classes.Core.External.Ads
{
	public class AdsController : SingletonBehaviour<AdsController>
	{
		/// <summary>
		/// The interstitial is due every 5 game overs and the square ad every 3, and neither skips
		/// any opening game overs.
		/// </summary>
		public GameOverAdUnit GameOverInterstitial = new GameOverAdUnit(GameOverAdUnitType.Interstitial, 5, 0);
		public GameOverAdUnit GameOverSquareAd = new GameOverAdUnit(GameOverAdUnitType.Square, 3, 0);
		public RectTransform SquareAdShowPosition;

		public bool IsRewardedVideoAvailableInEditor;

		/// <summary>
		/// Set from outside this class; both ad units compare against it.
		/// </summary>
		public int CurrentGameOverNumber { get; set; }

		public string CurrentRewardedVideoContext { get; private set; }

		private bool isBannerShowCalled;
		private bool isInitialInterstitialLoadCalled;

		public class GameOverAdUnit
		{
			public GameOverAdUnitType Type { get; set; }
			public int ShowGameOversInterval { get; set; }
			public int PreviousShowGameOverNumber { get; private set; }
			public int InitialSkipGameOvers { get; set; }
			
			/// <summary>
			/// A no-ads purchase blocks the unit first. In the editor the unit then counts as
			/// always available; elsewhere the matching provider decides.
			/// </summary>
			public bool IsAvailable
			{
				get
				{
					if (InAppController.Instance.IsNoAdsProductPurchased)
					    return false;
					
					if (Application.isEditor)
						return true;
					
					if (Type == GameOverAdUnitType.Interstitial)
						return AdsController.Instance.IsInterstitialAvailable();

					if (Type == GameOverAdUnitType.Square)
						return AdsController.Instance.IsSquareAdAvailable();

					return false;
				}
			}

			public bool ShouldShowInThisGameOver
			{
				get
				{
					// Needs the count to be past InitialSkipGameOvers and at least the interval
					// since the last Show. With interval 5 and nothing shown yet, game over 4
					// fails (4 - 0 < 5) and game over 5 passes; after a show at 5, the next one is
					// due at 10.
					return (IsAvailable && (
						AdsController.Instance.CurrentGameOverNumber > InitialSkipGameOvers) &&
						(AdsController.Instance.CurrentGameOverNumber - PreviousShowGameOverNumber >= ShowGameOversInterval)
					    );
				}
			}

			public GameOverAdUnit(GameOverAdUnitType type, int interval, int initialSkipGameOvers)
			{
				Type = type;
				ShowGameOversInterval = interval;
				InitialSkipGameOvers = initialSkipGameOvers;
			}

			public void Show()
			{
				if (!IsAvailable)
					return;

				// Recorded before the provider call, so the interval restarts even if the provider
				// then shows nothing.
				PreviousShowGameOverNumber = AdsController.Instance.CurrentGameOverNumber;

				if (Type == GameOverAdUnitType.Interstitial)
					AdsController.Instance.ShowInterstitial();

				if (Type == GameOverAdUnitType.Square)
					AdsController.Instance.ShowSquareAd();
			}
		}

		public enum GameOverAdUnitType
		{
			Interstitial,
			Square,
		}

		/// <summary>
		/// Event names broadcast through GameMessenger when the providers report the matching ad
		/// events.
		/// </summary>
		public const string RewardedVideoStartedEN = "RewardedVideoStartedEN";
		public const string RewardedVideoCompletedEN = "RewardedVideoCompletedEN";
		public const string InterstitialCompletedEN = "InterstitialCompleted";
		public const string KetchappInterstitialCompletedEN = "KInterstitialCompleted";

		public GameObject UIIPhoneXBannerPanel; 
	    
		public void PauseExpensiveWork()
		{}

		public void ResumeExpensiveWork()
		{}

		public bool IsInterstitialAvailable()
		{
			return NetworkAdsProvider.IsInterstitialAvailable();
		}
	    
		public void ShowInterstitial()
		{
			if (InAppController.Instance.IsNoAdsProductPurchased)
				return;
		    
			NetworkAdsProvider.ShowInterstitial();
		}

		public void ShowBanner()
		{
			if (InAppController.Instance.IsNoAdsProductPurchased)
				return;
			
			NetworkAdsProvider.LoadBanner();
		}

		public void ShowBannerIfNeeded()
		{
			// Runs the banner load at most once per controller; when the no-ads product is owned
			// it returns without setting the flag.
			if (isBannerShowCalled)
				return;
			
			if (InAppController.Instance.IsNoAdsProductPurchased)
				return;
			
			isBannerShowCalled = true;
			ShowBanner();
		}

		public void LoadInterstitialIfNeeded()
		{
			if (isInitialInterstitialLoadCalled)
				return;

			isInitialInterstitialLoadCalled = true;
		}

		public void HideBanner()
		{
			NetworkAdsProvider.HideBanner();
			iPhoneXBannerPanelOnBannerHided();
		}

		public bool IsRewardedVideoAvailable()
		{
			return NetworkAdsProvider.IsRewardedVideoAvailable();
		}

		public void ShowRewardedVideo(string context, Dictionary<string, object> extraAnalyticsData = null)
		{
			// Dictionary.Add throws if extraAnalyticsData repeats the Context or TimeSinceStartup
			// key.
			Dictionary<string, object> extraData = new Dictionary<string, object>();
			extraData.Add("Context", context);
			extraData.Add("TimeSinceStartup", Time.realtimeSinceStartup);

			if (extraAnalyticsData != null)
			{
				foreach (var item in extraAnalyticsData)
				{
					extraData.Add(item.Key, item.Value);
				}
			}

			// Kept until the next call, so code that reacts to the completed broadcast can read
			// which context the video was shown for.
			CurrentRewardedVideoContext = context;
			// Audio stays paused until the provider reports that the video completed.
			AudioListener.pause = true;
			NetworkAdsProvider.ShowRewardedVideo();
		}

		public bool IsSquareAdAvailable()
		{
			return KetchappAdsProvider.IsSquareAvailable();
		}

		public void ShowSquareAd()
		{
			// Uses the right and bottom edges of the anchor rectangle, in normalised 0-to-1 anchor
			// coordinates.
			float x = SquareAdShowPosition.anchorMax.x;
			float y = SquareAdShowPosition.anchorMin.y;
			ShowSquareAd(x, y);
		}

		public void ShowSquareAd(RectTransform pos)
		{
			float x = pos.anchorMax.x;
			float y = pos.anchorMin.y;
			KetchappAdsProvider.ShowSquareAt(x, y);
		}

		public void ShowSquareAd(float x, float y)
		{
			KetchappAdsProvider.ShowSquareAt(x, y);
		}

		public void HideSquareAd()
		{
			KetchappAdsProvider.HideSquare();
		}

		public void RequestSquareAdIfNeeded()
		{
			KetchappAdsProvider.RequestSquareIfNeeded();
		}

		public INetworkAdsProvider NetworkAdsProvider { get; private set; }
		public IKetchappAdsProvider KetchappAdsProvider { get; private set; }

		/// <summary>
		/// Completion callbacks are wired here; interstitials from the two providers raise
		/// different events.
		/// </summary>
		private void SetupProviders()
		{
			NetworkAdsProvider = new Impl.EasyMobileNetworkAdsProvider();
			KetchappAdsProvider = SingletonBehaviour<Impl.Ketchapp.KetchappAdsController>.Instance;

			NetworkAdsProvider.Setup(OnNetworkInterstitialCompleted, OnNetworkRewardedVideoStarted, OnNetworkRewardedVideoCompleted);
			KetchappAdsProvider.Setup(OnKetchappInterstitialCompleted);
		}

		private void OnKetchappInterstitialCompleted()
		{
			GameMessenger.Broadcast(KetchappInterstitialCompletedEN);
		}

		private void OnNetworkInterstitialCompleted()
		{
			GameMessenger.Broadcast(InterstitialCompletedEN);
		}

		private void OnNetworkRewardedVideoStarted()
		{
			GameMessenger.Broadcast(RewardedVideoStartedEN);
		}

		/// <summary>
		/// Sound comes back either way; only a video watched to its end is broadcast as completed,
		/// so a skipped one earns no reward.
		/// </summary>
		private void OnNetworkRewardedVideoCompleted(bool finished)
		{
			Debug.Log("OnNetworkRewardedVideoCompleted");

			SoundController.Instance.InvalidateMuteState();

			if (finished)
				GameMessenger.Broadcast(RewardedVideoCompletedEN); 
		}


		void iPhoneXBannerPanelOnBannerHided()
		{
			// The panel is touched only when IPhoneXDetection reports that device, so
			// UIIPhoneXBannerPanel must be assigned in that case.
			if (!IPhoneXDetection.Instance.IsPlayingOnIPhoneX)
				return;
			
			UIIPhoneXBannerPanel.gameObject.SetActive(false);
		}

		void iPhoneXBannerPanelOnBannerShown()
		{
			if (!IPhoneXDetection.Instance.IsPlayingOnIPhoneX)
				return;

			UIIPhoneXBannerPanel.gameObject.SetActive(true);
		}

		private void OnPurchaseFinished(IAPProduct product, bool successful)
		{
			// Any successful purchase hides the banner, not only the no-ads product.
			if (successful) {
				HideBanner ();
			}
		}

		private void Awake()
		{
			GameMessenger.AddEventListener<IAPProduct, bool> (InAppController.PurchaseFinishedEN, OnPurchaseFinished);
		}

		private void Start()
		{
			SetupProviders();

			// The opening promo is requested only when ads are not removed, and the native side
			// then shows it at most once per run.
			if (!InAppController.Instance.IsNoAdsProductPurchased)
			{
				KetchappAdsProvider.FetchAndShowInterstitial();
			}
		}

		private void OnApplicationPause(bool isPaused)
		{
		}
	}
}
