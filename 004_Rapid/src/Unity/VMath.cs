using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Vector maths on Unity vectors: products, component-wise helpers, rectangle tests, curves.
	/// </summary>
	public static class VMath
	{
		public static float Dot(Vector2 a, Vector2 b) { return Vector2.Dot(a, b); }
		public static float Dot(Vector3 a, Vector3 b) { return Vector3.Dot(a, b); }

		/// <summary>
		/// The z of the 3D cross product; positive when b turns counter-clockwise from a.
		/// </summary>
		public static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return Vector3.Cross(a, b); }

		/// <summary>
		/// Unsigned angle in degrees.
		/// </summary>
		public static float Angle(Vector2 from, Vector2 to) { return Radians2.Angle(from, to) * Mathf.Rad2Deg; }

		public static Vector2 Multiply(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
		public static Vector2 Max(Vector2 a, Vector2 b) { return new Vector2(Mathr.Max(a.x, b.x), Mathr.Max(a.y, b.y)); }

		public static void MinMax(Vector2 a, Vector2 b, out Vector2 min, out Vector2 max)
		{
			min = new Vector2(Mathr.Min(a.x, b.x), Mathr.Min(a.y, b.y));
			max = new Vector2(Mathr.Max(a.x, b.x), Mathr.Max(a.y, b.y));
		}

		public static Vector2 Clamp(Vector2 min, Vector2 max, Vector2 value)
		{
			return new Vector2(Mathr.Clamp(value.x, min.x, max.x), Mathr.Clamp(value.y, min.y, max.y));
		}

		public static bool Approximately(Vector2 a, Vector2 b) { return Mathr.Approximately(a.x, b.x) && Mathr.Approximately(a.y, b.y); }
		public static bool IsZero(Vector2 v, float tolerance) { return Mathr.Abs(v.x) <= tolerance && Mathr.Abs(v.y) <= tolerance; }

		public static Vector3 Lerp3(float t, Vector3 a, Vector3 b) { return a + (b - a) * t; }

		/// <summary>
		/// The velocity's part along the surface (across the normal), as a length.
		/// </summary>
		public static float GetDrag(Vector3 velocity, Vector3 normal) { return (velocity - normal * Dot(velocity, normal)).magnitude; }

		/// <summary>
		/// Offset from a rectangle's center to the anchor, given half its size.
		/// </summary>
		public static Vector2 GetOffset(RectangleAnchor2 anchor, Vector2 halfSize)
		{
			return new Vector2(anchor.GetOffsetX(halfSize.x), anchor.GetOffsetY(halfSize.y));
		}

		/// <summary>
		/// Cuts min..max to the part the scissor rect covers; the scissor is in fractions (0 to 1)
		/// of the span, so vertices and uvs cut alike.
		/// </summary>
		public static void Scissor(ref Vector2 min, ref Vector2 max, Rect scissor)
		{
			Vector2 size = max - min;
			max = new Vector2(min.x + size.x * scissor.xMax, min.y + size.y * scissor.yMax);
			min = new Vector2(min.x + size.x * scissor.xMin, min.y + size.y * scissor.yMin);
		}

		/// <summary>
		/// Edges count as inside.
		/// </summary>
		public static bool PointInsideRect2(Vector2 point, Vector2 min, Vector2 max)
		{
			return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
		}

		public static bool RectIntersectsRect2(Vector2 minA, Vector2 maxA, Vector2 minB, Vector2 maxB)
		{
			return minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y;
		}

		public static Vector2 QuadraticBezierCurve(Vector2 start, Vector2 control, Vector2 end, float t)
		{
			float u = 1f - t;
			return start * (u * u) + control * (2f * u * t) + end * (t * t);
		}

		public static Vector2 CubicBezierCurve(Vector2 start, Vector2 anchor1, Vector2 anchor2, Vector2 end, float t)
		{
			float u = 1f - t;
			return start * (u * u * u) + anchor1 * (3f * u * u * t) + anchor2 * (3f * u * t * t) + end * (t * t * t);
		}
	}
}
