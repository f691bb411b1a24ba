/*
 * Adds a Color extension that returns a copy with only alpha replaced.
 */
using UnityEngine;

namespace WELSAVAN.Utilities
{
	public static class ColorUtility
	{
		public static Color ColorWithAlpha(this Color color, float alpha)
		{
			color.a = alpha;
			return color;
		}
	}
}
