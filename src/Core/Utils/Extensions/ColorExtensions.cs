/*
 * Gives a copy of a colour with only its alpha replaced.
 */
using UnityEngine;

namespace Classes.Core.Utils.Extensions
{
	public static class ColorExtensions
	{
		public static Color WithAlpha(this Color c, float alpha)
		{
			return new Color(c.r, c.g, c.b, alpha);
		}
	}
}
