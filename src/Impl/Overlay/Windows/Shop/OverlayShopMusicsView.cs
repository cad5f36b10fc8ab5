using Classes.Impl.Customization;

namespace Classes.Impl.Overlay.Windows.Shop
{
    public class OverlayShopMusicsView : OverlayShopItemViewBase
    {
        public MusicsCustomizationItem Item;

        protected override CustomizationItemBase ViewItem => Item;

        protected override void InvalidateShopTab()
        {
            ShopWindow.InvalidateMusicsTabContents(true);
        }
    }
}
