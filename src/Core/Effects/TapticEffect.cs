/*
 * Gates haptic feedback on a stored on/off preference and chooses between native haptics and a
 * plain vibration.
 */
using UnityEngine;

namespace Classes.Core.Effects
{
	using Classes.Core.Storage;

	public class TapticEffect : GameEffect
	{
		public bool IsTapticEnabled
		{
			get
			{
				// The first read stores true, so the preference defaults to on and every later
				// read sees the saved value.
				if (!GameDatabaseController.Database.ContainsKey("IsTapticEnabled"))
					GameDatabaseController.Database.SetBool("IsTapticEnabled", true);

				return GameDatabaseController.Database.GetBool("IsTapticEnabled");
			}
			set
			{
				GameDatabaseController.Database.SetBool("IsTapticEnabled", value);
			}
		}

		public bool IsTapticSupportedOnDevice
		{
			get
			{
				return false;
			}
		}

		public void SwitchEnabled()
		{
			IsTapticEnabled = !IsTapticEnabled;
		}

		public static void Trigger(iOSHapticFeedback.iOSFeedbackType type, bool vibrationFallback = false)
		{
			GameEffectsBase.GetEffectInstanceInInstance<TapticEffect>().TriggerFeedback(type, vibrationFallback);
		}

		public void TriggerFeedback(
			iOSHapticFeedback.iOSFeedbackType type,
			bool vibrationFallback = false)
		{
			if (!IsTapticEnabled || Application.isEditor)
				return;

			// IsTapticSupportedOnDevice returns false, so only a call with vibrationFallback set
			// does anything, and it vibrates the handheld.
			if (IsTapticSupportedOnDevice)
				iOSHapticFeedback.Instance.Trigger(type);
			else if (vibrationFallback)
				Handheld.Vibrate();
		}
	}
}
