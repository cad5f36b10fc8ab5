/*
 * Drives a full-screen distortion pulse with one DOTween sequence that tweens the renderer's
 * Displacement up to a target, holds it, then eases it back to zero. Starting a new pulse first
 * kills any running one and resets the displacement, so pulses never overlap. When the sequence
 * completes it runs the same reset, after which IsActive reads false.
 */
using DG.Tweening;
using UnityEngine;

using System;

namespace Classes.Core.Effects
{
	public class FishEyeEffect : GameEffect
	{
		public bool IsSupported
		{
			get
			{
				return true;
			}
		}

		public FishEyeEffectRenderer Renderer;

		public bool IsActive
		{
			get
			{
				return currentEffectTween != null;
			}
		}

		private Sequence currentEffectTween;

		public void StopCurrentEffect()
		{
			Renderer.Displacement = 0;

			if (currentEffectTween != null)
			{
				currentEffectTween.Kill();
				currentEffectTween = null;
			}
		}

		public void StartEffect(FishEyeInfo info)
		{
			StopCurrentEffect();
			Renderer.enabled = true;

			currentEffectTween = DOTween.Sequence();
			// With InTime 0.2, StopTime 0.5 and OutTime 0.3, the ramp-down is inserted at 0.7 and
			// the sequence ends at 1.0.
			currentEffectTween
				.Insert(0, DOTween.To(() => Renderer.Displacement, (value) => { Renderer.Displacement = value; }, info.DisplacementAmount, info.InTime).SetEase(info.InEase))
				.Insert(info.InTime + info.StopTime, DOTween.To(() => Renderer.Displacement, (value) => { Renderer.Displacement = value; }, 0, info.OutTime).SetEase(info.OutEase))
				.OnComplete(StopCurrentEffect);
		}

		[Serializable]
		public class FishEyeInfo
		{
			public float DisplacementAmount;
			public float InTime;
			public float OutTime;
			public float StopTime;
			public Ease InEase = Ease.Linear;
			public Ease OutEase = Ease.Linear;

			public FishEyeInfo()
			{
			}

			public FishEyeInfo(float displacementAmount, float inTime, float outTime, float stopTime)
			{
				DisplacementAmount = displacementAmount;
				InTime = inTime;
				OutTime = outTime;
				StopTime = stopTime;
			}
		}
	}
}
