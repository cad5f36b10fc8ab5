/*
 * GameEffect is the base of the effect components, and its static lookup finds one in the scene by
 * type or subtype. The generic base caches GameEffectsBase.Instance cast to T, and retries on each
 * access while the cast yields null.
 */
using UnityEngine;

namespace Classes.Core.Effects
{
	public class GameEffect : MonoBehaviour
	{
		public static T GetInstanceInScene<T>() where T : GameEffect
		{
			return FindObjectOfType<T>();
		}
	}

	public abstract class GameEffectsImplementationBase<T> : GameEffectsBase where T : class
	{
		private static T implementationInstance;
		public static T ImplementationInstance
		{
			get
			{
				T instance = implementationInstance;
				if (instance == null)
				{
					instance = GameEffectsBase.Instance as T;
					implementationInstance = instance;
				}
				return instance;
			}
		}
	}

}
