using System;
using Classes.Core.Utils.Extensions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Classes.Core.Effects
{
	/// <summary>
	/// Flashes a full-screen image: it fades in to the blink colour, then out, on unscaled time, so it
	/// also plays while gameplay is paused. The image's object is active only while blinking, so it
	/// should not be the object holding this effect.
	/// </summary>
	public class BlinkEffect : GameEffect
	{
		[Serializable]
		public class BlinkPhase
		{
			public float Time = 0.2f;
		}

		[Serializable]
		public class BlinkInfo
		{
			/// <summary>
			/// The colour at the peak of the blink, its alpha included.
			/// </summary>
			public Color Color = Color.white;
			public BlinkPhase FadeIn = new BlinkPhase();
			public BlinkPhase FadeOut = new BlinkPhase();
		}

		public Image Image;

		private Tween currentTween;

		/// <summary>
		/// A blink started while another runs replaces it, starting from the current alpha.
		/// </summary>
		public void Play(BlinkInfo info)
		{
			if (currentTween != null)
				currentTween.Kill();

			bool wasActive = Image.gameObject.activeSelf;
			Image.gameObject.SetActive(true);
			Image.color = info.Color.WithAlpha(wasActive ? Image.color.a : 0f);

			currentTween = Image.DOFade(info.Color.a, info.FadeIn.Time).SetUpdate(true).OnComplete(() =>
			{
				currentTween = Image.DOFade(0f, info.FadeOut.Time).SetUpdate(true).OnComplete(() =>
				{
					currentTween = null;
					Image.gameObject.SetActive(false);
				});
			});
		}
	}
}
