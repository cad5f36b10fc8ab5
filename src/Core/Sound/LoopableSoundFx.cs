using Classes.Core.Utils.Extensions;
using UnityEngine;

namespace Classes.Core.Sound
{
	/// <summary>
	/// A sound that loops from Play until Stop.
	/// </summary>
	public class LoopableSoundFx : MonoBehaviour
	{
		/// <summary>
		/// The looping source; this object's own source when none is set.
		/// </summary>
		public AudioSource Source;

		public bool IsActive { get; private set; }

		public void Play()
		{
			if (IsActive)
				return;

			IsActive = true;
			Source.loop = true;
			Source.Play();
		}

		public void Stop()
		{
			if (!IsActive)
				return;

			IsActive = false;
			Source.Stop();
		}

		private void Awake()
		{
			if (Source == null)
				Source = gameObject.GetOrAddComponent<AudioSource>();
		}

		private void OnDisable()
		{
			// A disabled source stops playing.
			IsActive = false;
		}
	}
}
