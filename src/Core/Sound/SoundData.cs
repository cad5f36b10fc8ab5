using System;
using UnityEngine;

namespace Classes.Core.Sound
{
	/// <summary>
	/// A sound effect as set in the inspector. Without a clip it plays nothing.
	/// </summary>
	[Serializable]
	public class SoundData
	{
		public AudioClip Clip;
		public float Volume = 1f;
		public float Pitch = 1f;
	}
}
