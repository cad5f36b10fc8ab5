/*
 * Runs the customize window's fluid and music tabs. Each tab builds its item views from the
 * CustomizationController the first time it opens, and later openings only refresh them. Opening
 * the window selects the fluid tab. Selecting a tab toggles the content, fades and scales the tab
 * buttons, and replays a staggered pop-in over the active items. Item views are clones of template
 * objects parented under the template's parent, so that parent decides layout. The fluid tab
 * scrolls to the selected fluid, and music items that can be unlocked are unlocked whenever their
 * views are built or refreshed.
 */
using Classes.Core.Utils.Extensions;
using Classes.Impl.Customization;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Classes.Impl.Overlay.Windows.Shop
{
    public class OverlayShopWindow : OverlayWindowBase
    {
        /**
         * Public
         */

        public override OverlayWindowType Type => OverlayWindowType.Shop;

        public override string Title => "CUSTOMIZE";

        public enum OverlayShopWindowTab
        {
            Fluid,
            Musics,
        }

        public OverlayShopWindowTab CurrentTab { get; private set; }

        // Groups

        public GameObject FluidTabContent;
        public GameObject MusicsTabContent;

        // Buttons

        public GameObject FluidTabButton;
        public GameObject MusicsTabButton;

        // Props

        public float TabButtonNotSelectedScale;
        public float TabButtonSelectedScale;

        /// <summary>
        /// The selected button fades to full alpha and TabButtonSelectedScale, and the other to
        /// half alpha and the unselected scale. Both run over 0.34s on unscaled time. Each button
        /// needs a CanvasGroup component.
        /// </summary>
        private void UpdateTabButtonScale(GameObject tabButton, bool isActive)
        {
            var reqScale = isActive ? TabButtonSelectedScale : TabButtonNotSelectedScale;
            var reqAlpha = isActive ? 1f : .5f;
            tabButton.GetComponent<CanvasGroup>().DOFade(reqAlpha, .34f).SetUpdate(true);
            tabButton.transform.DOScale(reqScale, .34f).SetEase(Ease.InOutBack).SetUpdate(true);
        }

        /// <summary>
        /// Clicking the tab that is already open is ignored, so its items don't pop in again.
        /// </summary>
        public void OnFluidTabClick()
        {
            if (CurrentTab != OverlayShopWindowTab.Fluid)
            {
                SetCurrentTab(OverlayShopWindowTab.Fluid, false);
            }
        }

        public void OnMusicsTabClick()
        {
            if (CurrentTab != OverlayShopWindowTab.Musics)
            {
                SetCurrentTab(OverlayShopWindowTab.Musics, false);
            }
        }

        /// <summary>
        /// isInitialSetup only chooses whether the pop-in waits TabItemShowInitialDelay. OnShow
        /// passes true and tab clicks pass false.
        /// </summary>
        public void SetCurrentTab(OverlayShopWindowTab t, bool isInitialSetup)
        {
            CurrentTab = t;
            FluidTabContent.gameObject.SetActive(CurrentTab == OverlayShopWindowTab.Fluid);
            MusicsTabContent.gameObject.SetActive(CurrentTab == OverlayShopWindowTab.Musics);
            UpdateTabButtonScale(FluidTabButton, CurrentTab == OverlayShopWindowTab.Fluid);
            UpdateTabButtonScale(MusicsTabButton, CurrentTab == OverlayShopWindowTab.Musics);

            // Initialize Fluid tab contens
            if (CurrentTab == OverlayShopWindowTab.Fluid)
            {
                SetupFluidTabContents(isInitialSetup);
            }

            // Initialize Musics tab contens
            if (CurrentTab == OverlayShopWindowTab.Musics)
            {
                SetupMusicsContents(isInitialSetup);
            }
        }

        /**
         * Fluids Tab Page
         */

        // Sliding tabs stuff
        public float TabItemShowDuration;
        public float TabItemShowInterval;
        public float TabItemShowInitialDelay;
        private void StartTabItemsShowAnimation(GameObject itemsParent, bool withInitialDelay)
        {
            // Items start one interval apart. For example, with initial delay 0.2 and interval
            // 0.05, the first three active children start at 0.2, 0.25 and 0.3. Inactive children
            // take no slot.
            float childShowDelay = withInitialDelay ? TabItemShowInitialDelay : 0f;
            int itemsShown = 0;
            for (int childIndex = 0; childIndex < itemsParent.transform.childCount; childIndex++)
            {
                var child = itemsParent.transform.GetChild(childIndex);
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                // A previous pop-in still tweening is finished first, so the target scale read
                // before zeroing it is the full one.
                child.transform.DOKill(true);
                var reqScale = child.transform.localScale;
                var delay = childShowDelay + itemsShown * TabItemShowInterval;
                // The scale read above becomes the tween target, and the item is zeroed so it
                // grows from nothing.
                child.transform.localScale = Vector3.zero;
                child.transform.DOScale(reqScale, TabItemShowDuration).SetEase(Ease.OutBack).SetDelay(delay).SetUpdate(true);
                itemsShown++;
            }
        }

        public OverlayShopFluidItemView FluidItemViewTemplate;
        public Text FluidTierLabelTemplate;
        public List<Color> FluidTiersColors;

        public GameObject FluidTabShowRoot;
        public ScrollRect FluidTabContentsScrollRect;

        private bool isFluidContentsCreated = false;

        private void CreateFluidTabContents()
        {
            // Items are filtered by runtime type, so only fluid items get views here.
            var fluidItems = CustomizationController.Instance.Items.Where(item => item is FluidCustomizationItem).Cast<FluidCustomizationItem>().ToList();
            // Each tier name gets a label followed by that tier's items. Tiers are matched by
            // their position in the name list, so enum values must run 0, 1, 2 in declaration
            // order, and FluidTiersColors needs one color per tier.
            var tierNames = Enum.GetNames(typeof(FluidCustomizationItem.FluidCustomizationItemTier));

            for (int tierIndex = 0; tierIndex < tierNames.Length; tierIndex++)
            {
                var tierName = tierNames[tierIndex];
                var tierLabel = Instantiate(FluidTierLabelTemplate);
                // SetParent appends the clone as the last child, so labels and items appear in
                // creation order.
                tierLabel.transform.SetParent(FluidTierLabelTemplate.transform.parent);
                tierLabel.gameObject.name = tierName + "Label";
                tierLabel.gameObject.SetActive(true);
                tierLabel.text = tierName.ToUpper();
                // Scale is copied after parenting because SetParent keeps world scale and can
                // change the local scale.
                tierLabel.transform.localScale = FluidTierLabelTemplate.transform.localScale;
                tierLabel.color = FluidTiersColors[tierIndex].WithAlpha(tierLabel.color.a);

                var itemsForCurrentTier = fluidItems.Where(item => (int)item.Tier == tierIndex);
                foreach (var fluidItem in itemsForCurrentTier)
                {
                    var itemView = Instantiate(FluidItemViewTemplate.gameObject).GetComponent<OverlayShopFluidItemView>();

                    itemView.Item = fluidItem;
                    itemView.ShopWindow = this;
                    itemView.transform.SetParent(FluidItemViewTemplate.transform.parent);
                    itemView.gameObject.name = fluidItem.DisplayNameLocalizationKey + "View";
                    itemView.gameObject.SetActive(true);
                    itemView.transform.localScale = FluidItemViewTemplate.transform.localScale;
                    itemView.Invalidate();
                }
            }
        }

        /// <summary>
        /// Only active views under this window are found, because GetComponentsInChildren skips
        /// inactive objects by default.
        /// </summary>
        public void InvalidateFluidTabContents(bool scaleWithAnimation = false)
        {
            foreach (var itemView in GetComponentsInChildren<OverlayShopFluidItemView>())
            {
                itemView.Invalidate(scaleWithAnimation);
            }
        }
 
        public void SetupFluidTabContents(bool isInitialSetup)
        {
            // Setup stuff
            if (!isFluidContentsCreated)
            {
                // Views are created once per window instance and only refreshed on later openings.
                CreateFluidTabContents();
            }
            else
            {
                InvalidateFluidTabContents();
            }

            // We need to scroll panner to scroll to the current item.
            int currentChosenItemIndex = -1;
            RectTransform currentChosenItemTransform = null;
            var allItems = GetComponentsInChildren<OverlayShopFluidItemView>();
            // If several items report IsSelected, the last one in child order is used.
            for (int i = 0; i < allItems.Length; i++)
            {
                var item = allItems[i];
                if (item.Item.IsSelected)
                {
                    currentChosenItemIndex = i;
                    currentChosenItemTransform = item.transform as RectTransform;
                }
            }
            if (currentChosenItemIndex >= 0 && currentChosenItemTransform != null)
            {
                // The scroll content jumps straight to the position that brings the selected fluid
                // into view, with no animation.
                FluidTabContentsScrollRect.content.localPosition = FluidTabContentsScrollRect.GetSnapToPositionToBringChildIntoView(currentChosenItemTransform);
            }

            // Tabs items items sliding animation, it starts here, because the content is instantiated once per scene, so we need to re-run animation every time shop is called.
            const int maxItemsToSlide = 2;
            // The pop-in replays only when the selected view is among the first three (index 0 to
            // 2) or when none is selected (index -1).
            if (currentChosenItemIndex <= maxItemsToSlide)
            {
                StartTabItemsShowAnimation(FluidTabShowRoot, isInitialSetup);
            }

            isFluidContentsCreated = true;
        }

        /**
         * Musics Tab Page
         */

        public GameObject MusicsTabShowRoot;

        public OverlayShopMusicsView MusicsItemViewTemplate;

        private bool isMusicsTabContentsCreated = false;

        public void InvalidateMusicsTabContents(bool scaleWithAnimation = false)
        {
            foreach (var musicView in GetComponentsInChildren<OverlayShopMusicsView>())
            {
                // A music item that can be unlocked but isn't yet is unlocked here, on every
                // refresh, before its view is redrawn.
                if (!musicView.Item.IsUnlocked && musicView.Item.CanUnlock)
                {
                    musicView.Item.Unlock(null);
                }
                musicView.Invalidate(scaleWithAnimation);
            }
        }

        private void CreateMusicsTabContents()
        {
            var musicItems = CustomizationController.Instance.Items.Where(item => item is MusicsCustomizationItem).Cast<MusicsCustomizationItem>().ToList();
            foreach (var musicItem in musicItems)
            {
                var itemView = Instantiate(MusicsItemViewTemplate.gameObject).GetComponent<OverlayShopMusicsView>();

                // The same unlock step runs before each view is first drawn, so new views already
                // show the item unlocked.
                if (!musicItem.IsUnlocked && musicItem.CanUnlock)
                {
                    musicItem.Unlock(null);
                }
                itemView.Item = musicItem;
                itemView.ShopWindow = this;
                itemView.transform.SetParent(MusicsItemViewTemplate.transform.parent);
                itemView.gameObject.name = musicItem.DisplayNameLocalizationKey + "View";
                itemView.gameObject.SetActive(true);
                itemView.transform.localScale = MusicsItemViewTemplate.transform.localScale;
                itemView.Invalidate();
            }
        }

        private void SetupMusicsContents(bool isInitialSetup)
        {
            // Setup stuff
            if (!isMusicsTabContentsCreated)
            {
                CreateMusicsTabContents();
            }
            else
            {
                InvalidateMusicsTabContents();
            }

            // Unlike on the fluid tab, the music pop-in replays on every setup, whatever the
            // scroll position.
            StartTabItemsShowAnimation(MusicsTabShowRoot, isInitialSetup);

            isMusicsTabContentsCreated = true;
        }

        /*
         * Common shit
         */

        public override void OnShow()
        {
            // Each opening resets to the fluid tab before the base window's OnShow runs.
            SetCurrentTab(OverlayShopWindowTab.Fluid, true);
            base.OnShow();
        }
    }
}
