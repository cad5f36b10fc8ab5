using System;
using System.Collections.Generic;

namespace Classes.Core
{
	/// <summary>
	/// Named events. A broadcast reaches the listeners added under the same name whose handler fits its
	/// arguments (Action, Action&lt;T&gt; or Action&lt;T, U&gt;). Listeners added or removed while a broadcast
	/// runs do not change that broadcast.
	/// </summary>
	public static class GameMessenger
	{
		private static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		public static void AddEventListener(string eventType, Action handler)
		{
			Add(eventType, handler);
		}

		public static void AddEventListener<T>(string eventType, Action<T> handler)
		{
			Add(eventType, handler);
		}

		public static void AddEventListener<T, U>(string eventType, Action<T, U> handler)
		{
			Add(eventType, handler);
		}

		public static void RemoveEventListener(string eventType, Action handler)
		{
			Remove(eventType, handler);
		}

		public static void RemoveEventListener<T>(string eventType, Action<T> handler)
		{
			Remove(eventType, handler);
		}

		public static void Broadcast(string eventType)
		{
			foreach (Delegate d in Snapshot(eventType))
			{
				if (d is Action a)
					a();
			}
		}

		public static void Broadcast<T>(string eventType, T arg1)
		{
			foreach (Delegate d in Snapshot(eventType))
			{
				if (d is Action<T> a)
					a(arg1);
			}
		}

		public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
		{
			foreach (Delegate d in Snapshot(eventType))
			{
				if (d is Action<T, U> a)
					a(arg1, arg2);
			}
		}

		private static void Add(string eventType, Delegate handler)
		{
			if (handler == null)
				return;

			if (!listeners.TryGetValue(eventType, out List<Delegate> list))
			{
				list = new List<Delegate>();
				listeners.Add(eventType, list);
			}
			list.Add(handler);
		}

		private static void Remove(string eventType, Delegate handler)
		{
			// Delegate equality: a new delegate of the same method on the same target removes the listener.
			if (handler != null && listeners.TryGetValue(eventType, out List<Delegate> list))
				list.Remove(handler);
		}

		private static Delegate[] Snapshot(string eventType)
		{
			return listeners.TryGetValue(eventType, out List<Delegate> list) ? list.ToArray() : Array.Empty<Delegate>();
		}
	}
}
