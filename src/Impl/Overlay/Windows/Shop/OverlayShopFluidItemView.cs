using Classes.Impl.Customization;
using UnityEngine.UI;

namespace Classes.Impl.Overlay.Windows.Shop
{
    public class OverlayShopFluidItemView : OverlayShopItemViewBase
    {
        public FluidCustomizationItem Item;

        /// <summary>
        /// Shows the item's fluid colour.
        /// </summary>
        public Image ColorImage;

        protected override CustomizationItemBase ViewItem => Item;

        protected override void InvalidateShopTab()
        {
            ShopWindow.InvalidateFluidTabContents(true);
        }

        public override void Invalidate(bool scaleWithAnimation = false)
        {
            ColorImage.color = Item.Color;
            base.Invalidate(scaleWithAnimation);
        }
    }
}
