/*
 * Fits the main orthographic camera's view width to the horizontal gap between the Left and Right
 * markers, once on Awake.
 */
using UnityEngine;

namespace Classes.Impl.Utils
{
	public class CameraFixedWidth : MonoBehaviour
	{
		public Transform Left;
		public Transform Right;

		public void UpdateOrthographicSize()
		{
			var xDist = Mathf.Abs(Left.transform.position.x - Right.transform.position.x);
			// Size is half the view height, and height is width over aspect: gap 10 at aspect 2
			// gives 2.5.
			Camera.main.orthographicSize = 0.5f * (xDist / Camera.main.aspect);
		}

		private void Awake()
		{
			UpdateOrthographicSize();
		}
	}
}
