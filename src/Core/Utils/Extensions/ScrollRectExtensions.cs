using UnityEngine;
using UnityEngine.UI;

namespace Classes.Core.Utils.Extensions
{
	public static class ScrollRectExtensions
	{
		/// <summary>
		/// The content local position that brings the child to the viewport's origin. The child may sit
		/// anywhere below the content; its position is taken in the content's space.
		/// </summary>
		public static Vector2 GetSnapToPositionToBringChildIntoView(this ScrollRect scrollRect, RectTransform child)
		{
			// Without a viewport the scroll rect itself is the viewport.
			Vector3 viewportLocalPosition = scrollRect.viewport != null ? scrollRect.viewport.localPosition : Vector3.zero;
			Vector3 childLocalPosition = scrollRect.content.InverseTransformPoint(child.position);
			return new Vector2(-(viewportLocalPosition.x + childLocalPosition.x), -(viewportLocalPosition.y + childLocalPosition.y));
		}
	}
}
