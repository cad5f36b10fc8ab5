using System.Globalization;
using Classes.Core.Effects;
using Classes.Impl.Customization;
using Classes.Impl.VirtualCurrency;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Classes.Impl.Overlay.Windows.Shop
{
    /// <summary>
    /// A shop item view: its name, price while locked, and state. A click selects an unlocked
    /// item, or buys a locked one when there are enough gems, then unlocks and selects it.
    /// </summary>
    public abstract class OverlayShopItemViewBase : MonoBehaviour
    {
        public OverlayShopWindow ShopWindow;

        public Text NameLabel;
        public Text PriceLabel;
        public Text StateLabel;

        protected abstract CustomizationItemBase ViewItem { get; }

        /// <summary>
        /// Refreshes every view of this item's tab, since selecting one item deselects another.
        /// </summary>
        protected abstract void InvalidateShopTab();

        private string StateText => ViewItem.IsSelected ? "SELECTED" : ViewItem.IsUnlocked ? "OWNED" : "LOCKED";

        /// <summary>
        /// With scaleWithAnimation, a view whose state text changed pops in again.
        /// </summary>
        public virtual void Invalidate(bool scaleWithAnimation = false)
        {
            var state = StateText;

            if (scaleWithAnimation && StateLabel.text != state)
            {
                var scale = transform.localScale;
                transform.localScale = scale * 0.8f;
                transform.DOScale(scale, 0.25f).SetEase(Ease.OutBack).SetUpdate(true);
            }

            NameLabel.text = ViewItem.DisplayNameLocalizationKey;
            PriceLabel.gameObject.SetActive(!ViewItem.IsUnlocked);
            PriceLabel.text = ViewItem.Gems.ToString(CultureInfo.InvariantCulture);
            StateLabel.text = state;
        }

        public void OnClick()
        {
            var item = ViewItem;
            var currency = VirtualCurrencyController.Instance;

            if (!item.IsUnlocked)
            {
                if (!currency.IsEnoughCurrencyToPurchaseItem(item))
                {
                    return;
                }

                currency.PurchaseItem(item);
                item.Unlock(null);
            }

            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            CustomizationController.Instance.SelectItem(item);
            InvalidateShopTab();
        }
    }
}
