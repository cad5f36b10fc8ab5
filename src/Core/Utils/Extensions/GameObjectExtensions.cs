/*
 * Returns the object's component of type T, adding one when absent.
 */
using UnityEngine;

namespace Classes.Core.Utils.Extensions
{
	public static class GameObjectExtensions
	{
		public static T GetOrAddComponent<T>(this GameObject go) where T : Component
		{
			// Only this game object is searched, not its children or parents.
			T component = go.GetComponent<T>();
			if (component == null)
				component = go.AddComponent<T>();
			return component;
		}
	}
}
