/*
 * Shows the level-completed popup content: it displays the finished level number and the reward,
 * plays a success sound when showing starts, and routes its buttons to the shop, to sharing and to
 * starting the next level. The level number arrives through SetupModel and is kept for the share
 * button, so SetupModel must run before OnShareClick.
 */
using UnityEngine;
using UnityEngine.UI;
using Classes.Core.Effects;
using Classes.Core.External.Social;
using Classes.Impl.Levels;
using Classes.Impl.Overlay.Windows;

namespace Classes.Impl.Levels.UI
{
    public class UILevelCompletedPopup : UILevelPopupContent
    {
        public Text LevelCompletedLabel;
        public Text LevelCompletedRewardLabel;
        public AudioSource SuccessSound;

        private int completedLevel;
        
        public override UILevelPopupContentType Type => UILevelPopupContentType.LevelCompleted;

        /// <summary>
        /// False keeps the level info panel hidden while this popup is up, because the panel's
        /// popup-show listener checks this flag.
        /// </summary>
        public override bool ShouldShowUIInfoPanel => false;

        public override void OnShowStarted()
        {
            SuccessSound.Play();
        }

        public override void SetupModel(object model)
        {
            // The model must be a boxed int; any other type fails the cast.
            completedLevel = (int) model;
            
            LevelCompletedLabel.text = "LEVEL " + (int)model + " COMPLETED";
            LevelCompletedRewardLabel.text = "+" + LevelsController.Instance.LevelCompletedReward;
        }

        public void OnCustomizeClick()
        {
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            
            OverlayWindowsController.Instance.ShowWindow(OverlayWindowType.Shop, OverlayWindowTranslationSource.LevelCompletedPopup);
        }

        public void OnShareClick()
        {
            ShareController.Instance.ShareScoreWithScreenshot(completedLevel);
        }

        public void OnNextLevelClick()
        {
            // The guard plus DisableInput lets only the first tap start the next level; later taps
            // return here.
            if (!IsInputEnabled)
            {
                return;
            }
            DisableInput();
            
            GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            
            LevelsController.Instance.CreateAndStartCurrentLevelWithLoadingScreen(true, () =>
            {
                UILevelPopupController.Instance.HideWithoutAnimation();
            }, false);
        }
    }
}
