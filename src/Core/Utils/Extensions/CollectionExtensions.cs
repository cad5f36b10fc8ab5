using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Classes.Core.Utils.Extensions
{
	public static class CollectionExtensions
	{
		/// <summary>
		/// A random element (UnityEngine.Random), or the default value for an empty list.
		/// </summary>
		public static T SimpleRandom<T>(this List<T> list)
		{
			if (list.Count == 0)
				return default(T);
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// A random element that differs from the previous pick from this same list, when the list holds
		/// another value to pick.
		/// </summary>
		public static T NonRecurringRandom<T>(this List<T> list)
		{
			if (list.Count == 0)
				return default(T);

			StrongBox<T> previous;
			bool hasPrevious = PreviousPicks<T>.Table.TryGetValue(list, out previous);

			var candidates = new List<T>(list.Count);
			foreach (T item in list)
			{
				if (!hasPrevious || !EqualityComparer<T>.Default.Equals(item, previous.Value))
					candidates.Add(item);
			}
			if (candidates.Count == 0)
				candidates = list;

			T pick = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			PreviousPicks<T>.Table.AddOrUpdate(list, new StrongBox<T>(pick));
			return pick;
		}

		// The last pick per list instance; an entry goes away with its list.
		private static class PreviousPicks<T>
		{
			public static readonly ConditionalWeakTable<List<T>, StrongBox<T>> Table = new ConditionalWeakTable<List<T>, StrongBox<T>>();
		}
	}
}
