using System;
using Classes.Core;
using Classes.Core.External.Ads;
using Classes.Core.External.InApp;
using EasyMobile;

namespace Classes.Impl.Ads
{
    /// <summary>
    /// Joins the level menu to AdsController's game-over units and to the NoAds purchase.
    /// </summary>
    public class GameAdsController : SingletonBehaviour<GameAdsController>
    {
        public enum InterstitialShowContext
        {
            GameOver
        }

        private Action<bool> interstitialClosedCallback;

        /// <summary>
        /// Shows the square when this game over is due for one; otherwise a square is requested so
        /// that one can be loaded by the next due game over.
        /// </summary>
        public void TryShowSquare()
        {
            var ads = AdsController.Instance;

            if (ads.GameOverSquareAd.ShouldShowInThisGameOver)
            {
                ads.GameOverSquareAd.Show();
            }
            else
            {
                ads.RequestSquareAdIfNeeded();
            }
        }

        public void HideSquareIfNeeded()
        {
            // The provider ignores the hide when no square is shown.
            AdsController.Instance.HideSquareAd();
        }

        /// <summary>
        /// Calls onFinished(true) once a shown interstitial has closed, or onFinished(false) at
        /// once when none is due.
        /// </summary>
        public void ShowInterstitialIfNeeded(InterstitialShowContext context, Action<bool> onFinished)
        {
            var unit = AdsController.Instance.GameOverInterstitial;

            if (!unit.ShouldShowInThisGameOver)
            {
                onFinished?.Invoke(false);
                return;
            }

            interstitialClosedCallback = onFinished;
            unit.Show();
        }

        private void OnInterstitialCompleted()
        {
            var callback = interstitialClosedCallback;
            interstitialClosedCallback = null;
            callback?.Invoke(true);
        }

        public void RemoveAds()
        {
            InAppController.Instance.PurchaseNoAds();
        }

        /// <summary>
        /// Removing the ads in EasyMobile hides the menu's remove-ads button.
        /// </summary>
        private void RemoveAdsIfNoAdsOwned()
        {
            if (InAppController.Instance.IsNoAdsProductPurchased && !Advertising.IsAdRemoved())
            {
                Advertising.RemoveAds();
            }
        }

        private void OnPurchaseFinished(IAPProduct product, bool successful)
        {
            if (successful && product.Name == InAppController.Instance.NoAdsProductName && !Advertising.IsAdRemoved())
            {
                Advertising.RemoveAds();
            }
        }

        private void Awake()
        {
            GameMessenger.AddEventListener(AdsController.InterstitialCompletedEN, OnInterstitialCompleted);
            GameMessenger.AddEventListener<IAPProduct, bool>(InAppController.PurchaseFinishedEN, OnPurchaseFinished);
            GameMessenger.AddEventListener<bool>(InAppController.RestoreFinishedEN, successful => RemoveAdsIfNoAdsOwned());
        }

        /// <summary>
        /// A NoAds product owned from an earlier purchase removes the ads at start.
        /// </summary>
        private void Start()
        {
            RemoveAdsIfNoAdsOwned();
        }
    }
}
