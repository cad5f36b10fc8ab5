/*
 * Fills the level menu popup for two contexts, a pause menu and a game-over screen, and handles
 * its buttons. SetupModel resolves the context, and SetupContext uses it to set the titles and the
 * close, remove-ads and skip/revive buttons; on game over it also asks for a square ad. Most
 * button handlers hide that square ad before leaving the screen, and the play and skip handlers
 * guard on IsInputEnabled so one tap acts only once. The remove-ads button is also hidden when the
 * ads-removed event fires while the popup exists.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Classes.Core;
using Classes.Core.Effects;
using Classes.Core.External.Social;
using Classes.Impl.Ads;
using Classes.Impl.Levels;
using Classes.Impl.Overlay.Windows;

namespace Classes.Impl.Levels.UI
{
    public class UILevelMenuPopup : UILevelPopupContent
    {
        public enum LevelMenuContext
        {
            Pause,
            GameOver
        }
        
        public Text UIPauseTitle;
        public Text UIGameOverTitle;
        
        [FormerlySerializedAs("UISkinButton")]
        public GameObject UIRWButton;
        public Text UIRWButtonText;

        public GameObject UICloseButton;
        public GameObject UIRemoveAdsButton;
        
        
        public LevelMenuContext CurrentContext { get; private set; }
        public enum RWShowContext
        {
            DontShow,
            Skip,
            Revive
        }
        public RWShowContext CurrentRWContext { get; private set; } = RWShowContext.DontShow;
        
        public void SetupContext(LevelMenuContext c)
        {
            CurrentContext = c;

            // Every visibility is recomputed on each call, so the same popup can be reused across
            // contexts.
            UIPauseTitle.gameObject.SetActive(c == LevelMenuContext.Pause);
            UIGameOverTitle.gameObject.SetActive(c == LevelMenuContext.GameOver);
            
            UICloseButton.gameObject.SetActive(c == LevelMenuContext.Pause);
            // The remove-ads button is shown only while ads are not yet removed and in-app
            // purchasing is initialized.
            UIRemoveAdsButton.gameObject.SetActive(!EasyMobile.Advertising.IsAdRemoved());

            if (!EasyMobile.InAppPurchasing.IsInitialized())
            {
                UIRemoveAdsButton.gameObject.SetActive(false);
            }

            CurrentRWContext = LevelsController.Instance.GetRWShowContextForCurrentLevel();
            // Revive is never offered from the pause menu, only on game over; Skip is offered in
            // both contexts.
            if (CurrentRWContext == RWShowContext.Revive && CurrentContext == LevelMenuContext.Pause)
            {
                CurrentRWContext = RWShowContext.DontShow;
            }
            UIRWButton.gameObject.SetActive(CurrentRWContext != RWShowContext.DontShow);
            if (CurrentRWContext != RWShowContext.DontShow)
            {
                UIRWButtonText.text = CurrentRWContext == RWShowContext.Revive ? "REVIVE" : "SKIP LEVEL";
            }

            if (c == LevelMenuContext.GameOver)
            {
                GameAdsController.Instance.TryShowSquare();
            }
        }
        
        public void OnPlayClick()
        {
            if (!IsInputEnabled)
            {
                return;
            }
            GameAdsController.Instance.HideSquareIfNeeded();
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            
            // Try to show an interstitial
            GameAdsController.Instance.ShowInterstitialIfNeeded(GameAdsController.InterstitialShowContext.GameOver, isShown =>
            {
                LevelsController.Instance.CreateAndStartCurrentLevelWithLoadingScreen(true, () =>
                {
                    // Only a game-over restart submits and resets the score; restarting from pause
                    // does not submit it here.
                    if (CurrentContext == LevelMenuContext.GameOver)
                    {
                        ScoreController.Instance.SubmitAndResetCurrentScore();
                    }
                    
                    UILevelPopupController.Instance.HideWithoutAnimation();
                }, true);
            });
        
            DisableInput();
        }

        public void OnSkipClick()
        {
            if (!IsInputEnabled)
            {
                return;
            }
            
            GameAdsController.Instance.HideSquareIfNeeded();
            DisableInput();

            // Skip moves past the level and hides the popup in its callback. Any other context,
            // which for a visible button means Revive, hides the popup and calls
            // ResumeCurrentLevel.
            if (CurrentRWContext == RWShowContext.Skip)
            {
                LevelsController.Instance.SkipCurrentLevel(() =>
                {
                    UILevelPopupController.Instance.HideWithoutAnimation();
                });
            }
            else
            {
                UILevelPopupController.Instance.Hide();
                LevelsController.Instance.ResumeCurrentLevel();
            }
        }

        public void OnCustomizeClick()
        {
            GameAdsController.Instance.HideSquareIfNeeded();
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            
            // Game over reports LevelCompletedPopup as the shop's source, and pause reports
            // External.
            OverlayWindowsController.Instance.ShowWindow(OverlayWindowType.Shop, CurrentContext == LevelMenuContext.GameOver ? OverlayWindowTranslationSource.LevelCompletedPopup : OverlayWindowTranslationSource.External);
        }
        
        public void OnRateClick()
        {
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            
            RedirectController.Instance.Redirect(RedirectType.RatingPage, "UILevelMenuPopup");
        }

        public void OnRemoveAdsClick()
        {
            GameAdsController.Instance.RemoveAds();
        }

        public void OnLeaderboardClick()
        {
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);

            LeaderboardController.OpenUI();
        }

        public void OnShareClick()
        {
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            
            // Falls back to level 1 when no level is current.
            var levelNumber = Level.Current != null ? Level.Current.Metadata.Number : 1;
            ShareController.Instance.ShareScoreWithScreenshot(levelNumber);
        }

        public void OnSettingsClick()
        {
            GameAdsController.Instance.HideSquareIfNeeded();
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            
            OverlayWindowsController.Instance.ShowWindow(OverlayWindowType.Settings, CurrentContext == LevelMenuContext.GameOver ? OverlayWindowTranslationSource.LevelCompletedPopup : OverlayWindowTranslationSource.External);
        }

        public override UILevelPopupContentType Type => UILevelPopupContentType.Menu;
        /// <summary>
        /// The info panel appears only behind the pause menu, where it shows the current level
        /// info.
        /// </summary>
        public override bool ShouldShowUIInfoPanel => CurrentContext == LevelMenuContext.Pause;

        public override UILevelInfoPanel.InfoPanelBehavior UIInfoPanelShowBehaviour => UILevelInfoPanel.InfoPanelBehavior.ShowCurrentLevelInfo;

        public override void SetupModel(object model)
        {
            // A boxed LevelMenuContext is used as is; null or any other model type falls back to
            // Pause.
            SetupContext((model as LevelMenuContext?) ?? LevelMenuContext.Pause);

            base.SetupModel(model);
        }

        public override void OnShowStarted()
        {
            base.OnShowStarted();
        }

        public override void OnHideStarted()
        {
            base.OnHideStarted();
        }

        // Unity callbacks

        private void Awake()
        {
            // Subscribed for the popup's lifetime and removed in OnDestroy, so the static event
            // keeps no handler on a destroyed object.
            EasyMobile.Advertising.AdsRemoved += OnAdsRemoved;
        }

        private void OnDestroy()
        {
            EasyMobile.Advertising.AdsRemoved -= OnAdsRemoved;
        }

        private void OnAdsRemoved()
        {
            UIRemoveAdsButton.gameObject.SetActive(false);
        }
    }
}
