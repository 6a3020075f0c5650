/*
 * Maps a Rapid RectangleAnchor2 onto the engine's TextAnchor so text aligns to the same corner or
 * edge as its rectangle.
 */
using Rapid;
using UnityEngine;

namespace ZalteVio.Books
{
	public static class AnchorTextExtensions
	{
		public static TextAnchor ToTextAnchor(this RectangleAnchor2 anchor)
		{
			switch (anchor)
			{
				case RectangleAnchor2.TopLeft: return TextAnchor.UpperLeft;
				case RectangleAnchor2.Top: return TextAnchor.UpperCenter;
				case RectangleAnchor2.TopRight: return TextAnchor.UpperRight;
				case RectangleAnchor2.Left: return TextAnchor.MiddleLeft;
				case RectangleAnchor2.Right: return TextAnchor.MiddleRight;
				case RectangleAnchor2.BottomLeft: return TextAnchor.LowerLeft;
				case RectangleAnchor2.Bottom: return TextAnchor.LowerCenter;
				case RectangleAnchor2.BottomRight: return TextAnchor.LowerRight;
				// Every value not listed above, centre included, falls back to MiddleCenter.
				default: return TextAnchor.MiddleCenter;
			}
		}
	}
}
