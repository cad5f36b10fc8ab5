/*
 * Shakes the main camera with DOTween after snapping the camera's parent back to the world origin,
 * and exposes whether a shake is running and which settings it uses.
 */
using DG.Tweening;
using UnityEngine;

namespace Classes.Core.Effects
{
	using System;
	using Core.Utils;

	public class ShakeEffect : GameEffect
	{
		public bool IsShaking { get; private set; }
		public ShakeInfo ActualShakeInfo { get; private set; }

		public void Shake(ShakeInfo info)
		{
			var parent = Camera.main.transform.parent;
			if (parent != null)
				parent.transform.position = Vector3.zero;

			// A shake still running is finished first, so its completion cannot clear the state
			// of this one.
			Camera.main.DOKill(true);
			// Strength per axis comes from Amount, with vibrato 10, randomness 90 and integer
			// snapping. IsShaking turns true only when the tween starts playing, while
			// ActualShakeInfo is set at once.
			Camera.main
				.DOShakePosition(info.Time, info.Amount, 10, 90, true)
				.OnStart(() =>
				{
					IsShaking = true;
				})
				.OnComplete(() =>
				{
					IsShaking = false;
					ActualShakeInfo = null;
				});

			ActualShakeInfo = info;
		}

		[Serializable]
		public class ShakeInfo
		{
			public static readonly ShakeInfo Default = new ShakeInfo(new Vector3(0.65f, 0.65f, 0.65f), 0.35f);

			public Vector3 Amount;
			public float Time;
			public float Delay;

			public ShakeInfo(Vector3 amount, float time)
			{
				Amount = amount;
				Time = time;
				Delay = 0;
			}
		}
	}
}
