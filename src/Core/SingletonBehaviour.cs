using UnityEngine;

namespace Classes.Core
{
	/// <summary>
	/// Base of the scene's single controllers. Instance is the active object of type T in the scene,
	/// found on first use and kept; once that object is destroyed it is looked up again.
	/// </summary>
	public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				// Unity's == treats a destroyed object as null, so a destroyed instance is replaced.
				if (instance == null)
					instance = FindObjectOfType<T>();
				return instance;
			}
		}
	}
}
