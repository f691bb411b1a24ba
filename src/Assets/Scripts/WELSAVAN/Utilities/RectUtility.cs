using UnityEngine;

namespace WELSAVAN.Utilities
{
	public static class RectUtility
	{
		/// The world rect that a viewport rect covers, seen through the camera.
		public static Rect ViewportRectToWorldRect(this Rect viewportRect, Camera camera)
		{
			// The corners become Vector3 with z 0, the distance from the camera.
			Vector3 min = camera.ViewportToWorldPoint(viewportRect.min);
			Vector3 max = camera.ViewportToWorldPoint(viewportRect.max);
			return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}
	}
}
