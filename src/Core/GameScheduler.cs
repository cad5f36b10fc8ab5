using System;
using System.Collections.Generic;
using UnityEngine;

namespace Classes.Core
{
	/// <summary>
	/// Handle of a scheduled action, for GameScheduler.Cancel.
	/// </summary>
	public class DelayedEvent
	{
		internal Action Action;
		internal bool IsFrameBased;
		internal float DueTime;
		internal int DueFrame;

		internal bool IsDue => IsFrameBased ? Time.frameCount >= DueFrame : Time.unscaledTime + TimeTolerance >= DueTime;

		// Absorbs the rounding of summed frame times, so a 1 s delay is not a frame late after 1 s of frames.
		private const float TimeTolerance = 0.0001f;
	}

	/// <summary>
	/// Runs actions later. Delays count unscaled time, so they keep running while gameplay is paused
	/// (Time.timeScale 0). The actions run from a hidden object's Update; when that object is destroyed
	/// (the scene goes away) the pending actions are dropped. An action scheduled while the actions run
	/// waits at least until the next frame.
	/// </summary>
	public static class GameScheduler
	{
		private static readonly List<DelayedEvent> pending = new List<DelayedEvent>();
		private static GameSchedulerRunner runner;

		public static DelayedEvent Schedule(float delay, Action action)
		{
			return Add(new DelayedEvent { Action = action, DueTime = Time.unscaledTime + delay });
		}

		public static void ScheduleInNextFrame(Action action, int frames = 1)
		{
			Add(new DelayedEvent { Action = action, IsFrameBased = true, DueFrame = Time.frameCount + frames });
		}

		public static void Cancel(ref DelayedEvent delayedEvent)
		{
			if (delayedEvent != null)
				pending.Remove(delayedEvent);
			delayedEvent = null;
		}

		private static DelayedEvent Add(DelayedEvent e)
		{
			if (runner == null)
			{
				// The runner went with the previous scene; that scene's work is dropped.
				pending.Clear();
				runner = new GameObject("[GameScheduler]").AddComponent<GameSchedulerRunner>();
			}
			pending.Add(e);
			return e;
		}

		internal static void Tick()
		{
			if (pending.Count == 0)
				return;

			// Only what was pending when the tick began runs now; actions scheduled meanwhile wait.
			foreach (DelayedEvent e in pending.ToArray())
			{
				// Skips events cancelled by an action that ran earlier in this tick.
				if (!e.IsDue || !pending.Remove(e))
					continue;
				e.Action?.Invoke();
			}
		}
	}

	/// <summary>
	/// Hidden object that ticks GameScheduler every frame.
	/// </summary>
	internal sealed class GameSchedulerRunner : MonoBehaviour
	{
		private void Update()
		{
			GameScheduler.Tick();
		}
	}
}
