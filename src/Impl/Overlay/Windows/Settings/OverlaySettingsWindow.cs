using Classes.Core.Effects;
using Classes.Core.External.InApp;
using Classes.Core.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Classes.Impl.Overlay.Windows.Settings
{
    /// <summary>
    /// Haptics and sound switches (both saved by their owners) and, where purchases are not
    /// restored automatically, a restore purchases button.
    /// </summary>
    public class OverlaySettingsWindow : OverlayWindowBase
    {
        public override OverlayWindowType Type => OverlayWindowType.Settings;

        public override string Title => "SETTINGS";

        public Text HapticsLabel;
        public Text SoundLabel;
        public GameObject RestorePurchasesButton;

        private static TapticEffect Taptic => GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>();

        private void Invalidate()
        {
            HapticsLabel.text = "HAPTICS: " + (Taptic.IsTapticEnabled ? "ON" : "OFF");
            SoundLabel.text = "SOUND: " + (SoundController.Instance.IsMuted ? "OFF" : "ON");
            RestorePurchasesButton.SetActive(!InAppController.Instance.IsAutoRestoreSupports);
        }

        public void OnHapticsClick()
        {
            Taptic.SwitchEnabled();
            Taptic.TriggerFeedback(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            Invalidate();
        }

        public void OnSoundClick()
        {
            SoundController.Instance.IsMuted = !SoundController.Instance.IsMuted;
            Invalidate();
        }

        public void OnRestorePurchasesClick()
        {
            InAppController.Instance.Restore();
        }

        public override void OnShow()
        {
            Invalidate();
            base.OnShow();
        }
    }
}
