/*
 * Wraps the EasyMobile in-app purchasing API in a scene singleton that turns store calls and store
 * callbacks into GameMessenger broadcasts plus a loading overlay. Purchase and Restore broadcast a
 * start event and show UIPreloader before asking the store to act. The handlers subscribed in
 * Awake broadcast the matching finish event with a success flag and hide the overlay, so the
 * overlay stays up until the store raises a completed or failed event. Ownership checks go
 * straight to the store by product name.
 */
using Classes.Core.Utils;
using Classes.Core.Utils.UI;
using EasyMobile;
using UnityEngine;

namespace Classes.Core.External.InApp
{
    public class InAppController : SingletonBehaviour<InAppController>
    {
        /// <summary>
        /// Listeners must subscribe with these exact strings; purchase events carry the IAPProduct,
        /// and finish events add the success flag.
        /// </summary>
        public const string PurchaseStartedEN = "InAppPurchaseStarted";
        public const string PurchaseFinishedEN = "InAppPurchaseFinished";
        public const string RestoreStartedEN = "InAppRestoreStarted";
        public const string RestoreFinishedEN = "InAppRestoreFinished";

        public string NoAdsProductName = "NoAds";

        /// <summary>
        /// True only when running on Android; nothing in this class reads it.
        /// </summary>
        public bool IsAutoRestoreSupports => Application.platform == RuntimePlatform.Android;

        private void OnPurchaseStarted(IAPProduct p)
        {
            GameMessenger.Broadcast(PurchaseStartedEN, p);
            UIPreloader.Instance.Show();
        }

        private void OnRestoreStarted()
        {
            GameMessenger.Broadcast(RestoreStartedEN);
            UIPreloader.Instance.Show();
        }

        private void OnPurchaseFinished(bool successful, IAPProduct product)
        {
            GameMessenger.Broadcast(PurchaseFinishedEN, product, successful);
            UIPreloader.Instance.Hide();

            // Only a failed purchase shows a toast; a failed restore just broadcasts false.
            if (!successful)
                UIToast.Instance.ShowToast("Purchase failed");
        }

        private void OnRestoreFinished(bool successful)
        {
            GameMessenger.Broadcast(RestoreFinishedEN, successful);
            UIPreloader.Instance.Hide();
        }

        /// <summary>
        /// Making purchase
        /// </summary>
        public void Purchase(string productName)
        {
            var product = InAppPurchasing.GetIAPProductByName(productName);

            // An unknown name returns before any broadcast or overlay, so no start or finish event
            // is sent for it.
            if (product == null)
            {
                Debug.Log($"Purchase: product with name '{productName}' not found");
                return;
            }

            OnPurchaseStarted(product);
            InAppPurchasing.Purchase(product);
        }

        /// <summary>
        /// Restoring product. Not supports on some platforms.
        /// </summary>
        public void Restore()
        {
            OnRestoreStarted();
            InAppPurchasing.RestorePurchases();
        }

        /// <summary>
        /// Checking if product is purchased.
        /// </summary>
        public bool IsPurchased(string productName)
        {
            return InAppPurchasing.IsProductOwned(productName);
        }

        private void Initialize()
        {
            // Both outcomes go through one handler with the flag fixed, so listeners get one
            // finish event per store callback.
            InAppPurchasing.PurchaseCompleted += product => OnPurchaseFinished(true, product);
            InAppPurchasing.PurchaseFailed += product => OnPurchaseFinished(false, product);
            InAppPurchasing.RestoreCompleted += () => OnRestoreFinished(true);
            InAppPurchasing.RestoreFailed += () => OnRestoreFinished(false);
        }

        #region Helpers

        /// <summary>
        /// Get no ads product on on/off. True if product is purchased.
        /// </summary>
        public bool IsNoAdsProductPurchased => IsPurchased(NoAdsProductName);

        /// <summary>
        /// Making purchase for no ads product.
        /// </summary>
        public void PurchaseNoAds()
        {
            Purchase(NoAdsProductName);
        }

        #endregion

        // Use this for initialization
        void Awake()
        {
            // Subscribing in Awake means the store callbacks are wired before other objects' Start
            // code can call Purchase.
            Initialize();
        }
    }
}
