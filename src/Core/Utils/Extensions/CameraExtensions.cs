using UnityEngine;

namespace Classes.Core.Utils.Extensions
{
	public static class CameraExtensions
	{
		/// <summary>
		/// The world box an orthographic camera sees, centred on its position. The size's absolute value
		/// is used, since upside-down levels turn the view with a negative orthographic size.
		/// </summary>
		public static Bounds OrthographicBounds(this Camera camera)
		{
			float height = 2f * Mathf.Abs(camera.orthographicSize);
			return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0f));
		}
	}
}
