/*
 * Each method reads or replaces one axis of a transform, keeping the others as they were.
 */
using UnityEngine;

namespace Classes.Core.Utils.Extensions
{
	/// <summary>
	/// Single-axis access: positions and rotations in world space, scales local.
	/// </summary>
	public static class TransformExtensions
	{
		public static float GetPositionX(this Transform t)
		{
			return t.position.x;
		}

		public static float GetPositionY(this Transform t)
		{
			return t.position.y;
		}

		public static void SetPositionX(this Transform t, float x)
		{
			// Transform.position returns a copy, so the whole changed vector is assigned back.
			Vector3 p = t.position;
			t.position = new Vector3(x, p.y, p.z);
		}

		public static void SetPositionY(this Transform t, float y)
		{
			Vector3 p = t.position;
			t.position = new Vector3(p.x, y, p.z);
		}

		public static void SetPositionZ(this Transform t, float z)
		{
			Vector3 p = t.position;
			t.position = new Vector3(p.x, p.y, z);
		}

		public static void SetRotationY(this Transform t, float y)
		{
			// The kept x and z come back converted from the stored rotation, so they may read as
			// equal angles such as 270 for -90.
			Vector3 e = t.eulerAngles;
			t.eulerAngles = new Vector3(e.x, y, e.z);
		}

		public static void SetRotationZ(this Transform t, float z)
		{
			Vector3 e = t.eulerAngles;
			t.eulerAngles = new Vector3(e.x, e.y, z);
		}

		/// <summary>
		/// Parent scaling is not included in localScale.
		/// </summary>
		public static float GetScaleX(this Transform t)
		{
			return t.localScale.x;
		}

		public static void SetScaleX(this Transform t, float x)
		{
			Vector3 s = t.localScale;
			t.localScale = new Vector3(x, s.y, s.z);
		}

		public static void SetScaleY(this Transform t, float y)
		{
			Vector3 s = t.localScale;
			t.localScale = new Vector3(s.x, y, s.z);
		}
	}
}
