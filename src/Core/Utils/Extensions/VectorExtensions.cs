/*
 * Gives a copy of the vector with only x replaced.
 */
using UnityEngine;

namespace Classes.Core.Utils.Extensions
{
	public static class VectorExtensions
	{
		public static Vector3 WithX(this Vector3 v, float x)
		{
			return new Vector3(x, v.y, v.z);
		}
	}
}
