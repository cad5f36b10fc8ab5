using Classes.Core.Storage;
using Classes.Core.Utils.Extensions;
using UnityEngine;

namespace Classes.Core.Sound
{
	/// <summary>
	/// Plays sound effects and keeps the player's mute setting, which pauses the whole audio listener.
	/// </summary>
	public class SoundController : SingletonBehaviour<SoundController>
	{
		private const string IsMutedKey = "IsSoundMuted";

		/// <summary>
		/// The source that plays effects; one is added to this object when none is set.
		/// </summary>
		public AudioSource EffectsSource;

		/// <summary>
		/// Saved. Setting it applies it at once.
		/// </summary>
		public bool IsMuted
		{
			get { return GameDatabaseController.Database.GetBool(IsMutedKey); }
			set
			{
				GameDatabaseController.Database.SetBool(IsMutedKey, value);
				InvalidateMuteState();
			}
		}

		/// <summary>
		/// Plays the clip once at the sound's volume and pitch. A null sound or one without a clip plays
		/// nothing.
		/// </summary>
		public void Play(SoundData sound)
		{
			if (sound == null || sound.Clip == null)
				return;

			EffectsSource.pitch = sound.Pitch;
			EffectsSource.PlayOneShot(sound.Clip, sound.Volume);
		}

		/// <summary>
		/// Applies the mute setting, e.g. after an ad paused the audio.
		/// </summary>
		public void InvalidateMuteState()
		{
			AudioListener.pause = IsMuted;
		}

		private void Awake()
		{
			if (EffectsSource == null)
				EffectsSource = gameObject.GetOrAddComponent<AudioSource>();

			InvalidateMuteState();
		}
	}
}
