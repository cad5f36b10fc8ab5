/*
 * Awake snapshots every GameEffect in the scene into a static list. Lookups match the exact
 * runtime type, not subclasses, and return null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Classes.Core.Effects
{
	public class GameEffectsBase : SingletonBehaviour<GameEffectsBase>
	{
		private static List<GameEffect> Effects { get; set; }

		public static T GetEffectInstanceInInstance<T>() where T : GameEffect
		{
			return Effects.FirstOrDefault(effect => effect.GetType() == typeof(T)) as T;
		}

		protected virtual void Awake()
		{
			Effects = new List<GameEffect>(FindObjectsOfType<GameEffect>());
		}
	}
}
