using UnityEngine;

namespace Classes.Core.Utils.iPhoneXSpecific
{
	/// <summary>
	/// Tells a tall notched screen (height to width about 2.16, as 2436 x 1125) from the others.
	/// </summary>
	public class IPhoneXDetection : SingletonBehaviour<IPhoneXDetection>
	{
		private const float IPhoneXAspect = 2.16f;
		private const float AspectTolerance = 0.02f;

		public bool IsPlayingOnIPhoneX
		{
			get
			{
				if (Screen.width <= 0)
					return false;
				return Mathf.Abs((float)Screen.height / Screen.width - IPhoneXAspect) <= AspectTolerance;
			}
		}
	}
}
