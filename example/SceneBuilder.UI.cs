// The start's scene, its UI: level popup (menu, completed, tutorial), shop and settings windows, info panel, mission
// panel, scrollbar, in-level buttons, wind selector, preview skip label, preloader, toast, blink and loading screen.
// Texts are UI Text or TextMesh Pro as each script's field says; hidden parts start inactive.
using System.Collections.Generic;
using Classes.Core.Utils.UI;
using Classes.Impl.Levels.UI;
using Classes.Impl.Loading;
using Classes.Impl.Missions;
using Classes.Impl.Overlay.Windows;
using Classes.Impl.Overlay.Windows.Settings;
using Classes.Impl.Overlay.Windows.Shop;
using Classes.Impl.Utils;
using Classes.Impl.VirtualCurrency;
using DG.Tweening;
using OldMoatGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Example
{
    public partial class SceneBuilder
    {
        // The popup comes first, so `click Hide` reaches it before the other parts that can hide.
        void BuildUI(Transform ui)
        {
            // Ui parents each new object as the last child, so the order of these calls is the
            // hierarchy order. Commands.Click walks that order and takes the first enabled script
            // with the method, so building the popup before the overlay, info panel and the rest
            // makes it the first match.
            BuildPopup(ui);
            // The shop and settings windows are built under this object, so both sit under the
            // OverlayWindowsController's transform.
            Transform overlay = Ui("Overlay", ui).AddComponent<OverlayWindowsController>().transform;
            BuildShop(overlay);

            var settings = Ui("Settings", overlay).AddComponent<OverlaySettingsWindow>();
            settings.TitleLabel = Label(settings.transform, "Title");
            settings.HapticsLabel = Label(settings.transform, "HapticsButton");
            settings.SoundLabel = Label(settings.transform, "SoundButton");
            // The restore button is stored as its GameObject, not as the Text that Label returns.
            settings.RestorePurchasesButton = Label(settings.transform, "RestorePurchasesButton", "RESTORE PURCHASES").gameObject;
            Label(settings.transform, "CloseButton", "CLOSE");
            // The settings window starts inactive. GetComponentsInChildren skips inactive objects
            // by default, so `click` cannot reach OverlaySettingsWindow until something activates
            // it.
            settings.gameObject.SetActive(false);

            var info = Ui("InfoPanel", ui).AddComponent<UILevelInfoPanel>();
            // Root starts inactive, so the two tabs below it are inactive in the hierarchy even
            // though Group creates them active.
            info.Root = Group(info.transform, "Root", false);
            info.LevelInfoTab = Group(info.Root.transform, "LevelInfoTab");
            info.LevelNumber = Tmp(info.LevelInfoTab.transform, "LevelNumber");
            info.TryNumber = Tmp(info.LevelInfoTab.transform, "TryNumber");
            info.CurrentScoreTab = Group(info.Root.transform, "ScoreTab");
            info.CurrentScore = Tmp(info.CurrentScoreTab.transform, "Score");
            info.CurrentScoreContext = Tmp(info.CurrentScoreTab.transform, "ScoreContext");

            // The mission panel slides its root between the anchors' heights.
            var missions = Ui("MissionPanel", ui).AddComponent<UIMissionPanel>();
            // Ui creates every object with a RectTransform, so these casts always succeed. The
            // shown anchor sits at y 4 and the hidden anchor at y 6.
            missions.ShownAnchor = (RectTransform) Ui("ShownAnchor", missions.transform, 4f).transform;
            missions.HidedAnchor = (RectTransform) Ui("HidedAnchor", missions.transform, 6f).transform;
            missions.Root = (RectTransform) Ui("Root", missions.transform, 6f).transform;
            missions.MissionActiveRoot = Ui("Active", missions.Root);
            missions.HeaderText = Label(missions.MissionActiveRoot.transform, "Header");
            missions.MissionInfoText = Label(missions.MissionActiveRoot.transform, "Info");
            missions.ProgressionImage = Ui("Progress", missions.MissionActiveRoot.transform).AddComponent<Image>();
            // The completed banner is a sibling of the Active root under Root, and it starts
            // inactive on its own.
            missions.MissionCompletedRoot = Label(missions.Root, "Completed", "MISSION COMPLETED").gameObject;
            missions.MissionCompletedRoot.SetActive(false);
            missions.CompletedRootShowSound = Sound("mission");
            // Both show delays are 1 s.
            missions.ShowDelay = missions.ShowDelayEx = 1f;
            missions.Root.gameObject.SetActive(false);

            GameObject scrollbar = Ui("Scrollbar", ui);
            var levelScrollbar = scrollbar.AddComponent<UILevelScrollbar>();
            levelScrollbar.UICanvasGroup = scrollbar.AddComponent<CanvasGroup>();
            // Alpha 0 only makes the scrollbar invisible. The Scroll command checks the
            // Scrollbar's interactable flag instead, so this value does not decide whether
            // `scroll` works.
            levelScrollbar.UICanvasGroup.alpha = 0f;
            levelScrollbar.UIScrollbar = scrollbar.AddComponent<Scrollbar>();

            Transform buttons = Ui("ContextButtons", ui).transform;
            // The list order is Menu, Restart, Wind. Button defaults to inactive, so all three
            // start hidden.
            buttons.gameObject.AddComponent<UILevelContextButtons>().Buttons = new List<CanvasGroup>
            {
                Button(buttons, "MenuButton", "MENU"), Button(buttons, "RestartButton", "RESTART"), Button(buttons, "WindButton", "WIND")
            };

            var wind = Ui("WindSelector", ui).AddComponent<UILevelWindSelector>();
            // The panel holding the LEFT and RIGHT labels starts inactive.
            wind.CanvasGroup = Group(wind.transform, "Panel", false);
            Label(wind.CanvasGroup.transform, "LeftButton", "LEFT");
            Label(wind.CanvasGroup.transform, "RightButton", "RIGHT");

            TextMeshProUGUI skipLabel = Tmp(ui, "PreviewSkipLabel", "DOUBLE TAP TO SKIP");
            // The text component is disabled while its object stays active, so
            // UILevelPreviewSkipLabel is still found by `click` and holds a reference to this same
            // component.
            skipLabel.enabled = false;
            skipLabel.gameObject.AddComponent<UILevelPreviewSkipLabel>().UILabel = skipLabel;

            // A developer's readout, kept off the screen (its group is transparent).
            var gyroscope = Ui("Gyroscope", ui).AddComponent<UIGyroscopeOutputLabel>();
            gyroscope.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            gyroscope.Text = Label(gyroscope.transform, "Output");
            gyroscope.RotationVisualization = Ui("Rotation", gyroscope.transform).AddComponent<Image>();

            var preloader = Ui("Preloader", ui).AddComponent<UIPreloader>();
            preloader.Overlay = Label(preloader.transform, "Overlay", "PLEASE WAIT").gameObject;
            // The preloader and toast scripts stay active while only their child labels start
            // inactive.
            preloader.Overlay.SetActive(false);
            var toast = Ui("Toast", ui).AddComponent<UIToast>();
            toast.Label = Label(toast.transform, "Label");
            // The toast's label starts with empty text and is inactive.
            toast.Label.gameObject.SetActive(false);

            squareAdPosition = (RectTransform) Ui("SquareAdPosition", ui).transform;
            // The banner panel is created and then deactivated at once.
            bannerPanel = Ui("IPhoneXBannerPanel", ui);
            bannerPanel.SetActive(false);
            blinkImage = Ui("Blink", ui).AddComponent<Image>();
            ((RectTransform) blinkImage.transform).anchorMax = Vector2.one; // stretched over the screen
            ((RectTransform) blinkImage.transform).anchorMin = Vector2.zero;
            // The blink image starts inactive.
            blinkImage.gameObject.SetActive(false);

            // Shown at start: the first level fades it out.
            loadingScreen = Group(ui, "LoadingScreen");
            Label(loadingScreen.transform, "Label", "LOADING");
            GameObject animation = Ui("Animation", loadingScreen.transform);
            // The video player, the GIF player and the script that drives them share one object.
            // The picture and spinner groups under it both start active.
            var player = animation.AddComponent<VideoPlayerWithLoadingUI>();
            player.VideoPlayer = animation.AddComponent<VideoPlayer>();
            player.GifPlayer = animation.AddComponent<AnimatedGifPlayer>();
            player.VideoRendererRoot = Group(animation.transform, "Picture");
            player.LoadingRoot = Group(animation.transform, "Spinner");
        }

        // The contents sit under the Background (inactive while hidden), so a hidden popup shows no text.
        static void BuildPopup(Transform ui)
        {
            var popup = Ui("Popup", ui).AddComponent<UILevelPopupController>();
            // The Background image is black at 60 % opacity and starts inactive. Window is its
            // child, so every popup page is hidden with it.
            popup.Background = Ui("Background", popup.transform).AddComponent<Image>();
            popup.Background.color = new Color(0f, 0f, 0f, 0.6f);
            popup.Background.gameObject.SetActive(false);
            popup.Popup = Ui("Window", popup.Background.transform);
            // Showing takes 0.3 s with an OutBack ease and the popup sound. Hiding takes 0.2 s
            // with InBack and no sound.
            popup.ShowMotion = new UILevelPopupController.MotionInfo { Time = 0.3f, Ease = Ease.OutBack, Sound = Sound("popup") };
            popup.HideMotion = new UILevelPopupController.MotionInfo { Time = 0.2f, Ease = Ease.InBack };
            // The gems label hangs from the popup itself, not from Background, so it does not
            // follow Background's state. It starts inactive on its own.
            popup.GemsAmountLabel = Label(popup.transform, "Gems").gameObject;
            popup.GemsAmountLabel.AddComponent<UIVirtualCurrencyAmountLabel>();
            popup.GemsAmountLabel.SetActive(false);
            Transform window = popup.Popup.transform;

            var menu = Ui("Menu", window).AddComponent<UILevelMenuPopup>();
            // Both titles exist on the menu page at once; which one is visible is left to
            // UILevelMenuPopup.
            menu.UIPauseTitle = Label(menu.transform, "PauseTitle", "PAUSE");
            menu.UIGameOverTitle = Label(menu.transform, "GameOverTitle", "GAME OVER");
            // The PLAY, SHOP and SETTINGS labels are assigned to no field.
            Label(menu.transform, "PlayButton", "PLAY");
            menu.UIRWButton = Ui("RWButton", menu.transform);
            menu.UIRWButtonText = Label(menu.UIRWButton.transform, "Label");
            menu.UICloseButton = Label(menu.transform, "CloseButton", "CLOSE").gameObject;
            menu.UIRemoveAdsButton = Label(menu.transform, "RemoveAdsButton", "REMOVE ADS").gameObject;
            Label(menu.transform, "ShopButton", "SHOP");
            Label(menu.transform, "SettingsButton", "SETTINGS");
            // Each page, like this menu, also starts inactive under the inactive Window.
            menu.gameObject.SetActive(false);

            var completed = Ui("Completed", window).AddComponent<UILevelCompletedPopup>();
            completed.LevelCompletedLabel = Label(completed.transform, "Title");
            completed.LevelCompletedRewardLabel = Label(completed.transform, "Reward");
            completed.SuccessSound = Source(Ui("SuccessSound", completed.transform).transform, Clip("success"));
            var next = Ui("NextButton", completed.transform).AddComponent<Image>();
            // The NEXT image gets the shine material and a UIImageShine script on the same object.
            next.material = Mat("UI/Shine");
            next.gameObject.AddComponent<UIImageShine>();
            Label(next.transform, "Label", "NEXT");
            Label(completed.transform, "ShopButton", "SHOP");
            Label(completed.transform, "ShareButton", "SHARE");
            completed.gameObject.SetActive(false);

            // A page per tutorial id of the level data.
            var tutorial = Ui("Tutorial", window).AddComponent<UILevelTutorialPopup>();
            // Only one page is listed, so the tutorial popup has a single entry.
            tutorial.Pages = new List<GameObject> { Label(tutorial.transform, "Dig", "SWIPE TO DIG THE SAND").gameObject };
            Label(tutorial.transform, "OkButton", "OK");
            tutorial.gameObject.SetActive(false);
        }

        // Item views and tier labels are copied from the inactive templates, next to them.
        static void BuildShop(Transform overlay)
        {
            var shop = Ui("Shop", overlay).AddComponent<OverlayShopWindow>();
            shop.TitleLabel = Label(shop.transform, "Title");
            // The tab buttons pass true because Button's default is inactive. Both tabs are
            // visible whenever the shop is.
            shop.FluidTabButton = Button(shop.transform, "FluidTabButton", "FLUID", true).gameObject;
            shop.MusicsTabButton = Button(shop.transform, "MusicsTabButton", "MUSIC", true).gameObject;
            // The selected tab keeps full scale while the other is drawn at 0.85.
            shop.TabButtonSelectedScale = 1f;
            shop.TabButtonNotSelectedScale = 0.85f;
            shop.TabItemShowDuration = 0.25f;
            shop.TabItemShowInterval = 0.05f;
            shop.TabItemShowInitialDelay = 0.2f;

            shop.FluidTabContent = Ui("FluidTab", shop.transform);
            var scroll = Ui("Scroll", shop.FluidTabContent.transform).AddComponent<ScrollRect>();
            scroll.viewport = (RectTransform) Ui("Viewport", scroll.transform).transform;
            // The hierarchy is Scroll, then Viewport, then Content. The fluid show root is that
            // Content, so the templates are built inside the scrolled area.
            scroll.content = (RectTransform) Ui("Content", scroll.viewport).transform;
            shop.FluidTabContentsScrollRect = scroll;
            shop.FluidTabShowRoot = scroll.content.gameObject;
            shop.FluidTierLabelTemplate = Label(scroll.content, "TierLabelTemplate");
            // The tier label template starts inactive, like the item view templates ItemView
            // returns.
            shop.FluidTierLabelTemplate.gameObject.SetActive(false);
            shop.FluidItemViewTemplate = ItemView<OverlayShopFluidItemView>(scroll.content, "FluidItemTemplate", shop);
            shop.FluidItemViewTemplate.ColorImage = Ui("Color", shop.FluidItemViewTemplate.transform).AddComponent<Image>();
            // The colour list has three entries in this order: white, blue and violet.
            shop.FluidTiersColors = new List<Color> { Color.white, new Color(0.3f, 0.6f, 1f), new Color(0.7f, 0.3f, 1f) };

            shop.MusicsTabContent = Ui("MusicsTab", shop.transform);
            // The music tab has no ScrollRect; its show root is a plain object.
            shop.MusicsTabShowRoot = Ui("Content", shop.MusicsTabContent.transform);
            shop.MusicsItemViewTemplate = ItemView<OverlayShopMusicsView>(shop.MusicsTabShowRoot.transform, "MusicItemTemplate", shop);
            Label(shop.transform, "CloseButton", "CLOSE");
            // The whole shop starts inactive, so its scripts are out of `click`'s reach until it
            // is shown.
            shop.gameObject.SetActive(false);
        }

        static T ItemView<T>(Transform parent, string name, OverlayShopWindow shop) where T : OverlayShopItemViewBase
        {
            // The view gets a back reference to the shop window and three text labels. It is
            // deactivated before it is returned, so only the copies made from it can appear.
            var view = Ui(name, parent).AddComponent<T>();
            view.ShopWindow = shop;
            view.NameLabel = Label(view.transform, "Name");
            view.PriceLabel = Label(view.transform, "Price");
            view.StateLabel = Label(view.transform, "State");
            view.gameObject.SetActive(false);
            return view;
        }

        /// <summary>
        /// The RectTransform is passed to the constructor, which every RectTransform cast in this
        /// file relies on. SetParent with false keeps the local values, and the position sets only
        /// y, leaving x and z at 0 in the parent's space.
        /// </summary>
        static GameObject Ui(string name, Transform parent, float y = 0f)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(0f, y, 0f);
            return go;
        }

        static Text Label(Transform parent, string name, string text = "")
        {
            // These are UI Text labels. Tmp below gives TextMesh Pro ones for the fields that need
            // that type. Both default to empty text.
            var label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        static TextMeshProUGUI Tmp(Transform parent, string name, string text = "")
        {
            var label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        static CanvasGroup Group(Transform parent, string name, bool active = true)
        {
            var group = Ui(name, parent).AddComponent<CanvasGroup>();
            // Deactivating the group's object also hides every child added under it later,
            // whatever their own active flags.
            group.gameObject.SetActive(active);
            return group;
        }

        // A button the scripts fade or hide: a canvas group with its label.
        static CanvasGroup Button(Transform parent, string name, string text, bool active = false)
        {
            // The label is a child of the group, so fading or deactivating the group hides the
            // label with it.
            CanvasGroup button = Group(parent, name, active);
            Label(button.transform, "Label", text);
            return button;
        }
    }
}
