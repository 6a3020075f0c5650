using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Extension methods for Unity vectors, rects, bounds and transforms.
	/// </summary>
	public static class VectorExtensions
	{
		public static float Dot(this Vector2 a, Vector2 b) { return Vector2.Dot(a, b); }
		public static float Dot(this Vector3 a, Vector3 b) { return Vector3.Dot(a, b); }

		/// <summary>
		/// The vector turned a quarter counter-clockwise.
		/// </summary>
		public static Vector2 PerpendicularLeft(this Vector2 v) { return new Vector2(-v.y, v.x); }

		public static float SqrMagnitude(this Vector2 v) { return v.sqrMagnitude; }
		public static float SqrMagnitude(this Vector3 v) { return v.sqrMagnitude; }
		public static float Magnitude(this Vector2 v) { return v.magnitude; }
		public static float Magnitude(this Vector3 v) { return v.magnitude; }

		/// <summary>
		/// 1 / length, or 0 for a zero vector.
		/// </summary>
		public static float InvMagnitude(this Vector2 v) { float sqr = v.SqrMagnitude(); return sqr > 0f ? 1f / Mathf.Sqrt(sqr) : 0f; }
		public static float InvMagnitude(this Vector3 v) { float sqr = v.SqrMagnitude(); return sqr > 0f ? 1f / Mathf.Sqrt(sqr) : 0f; }

		/// <summary>
		/// The sum of the components' absolute values.
		/// </summary>
		public static float AbsComponents(this Vector2 v) { return Mathr.Abs(v.x) + Mathr.Abs(v.y); }

		/// <summary>
		/// The integer point (components floored).
		/// </summary>
		public static Point2 Point(this Vector2 v) { return new Point2(v.x, v.y); }
		public static Point2 Multiply(this Point2 p, Vector2 v) { return new Point2(p.x * v.x, p.y * v.y); }
		public static Vector2 Divide(this Vector2 a, Vector2 b) { return new Vector2(a.x / b.x, a.y / b.y); }
		public static Vector2 Vector(this Point2 p) { return new Vector2(p.x, p.y); }

		public static Vector2 Size(this Rect r) { return new Vector2(r.width, r.height); }

		/// <summary>
		/// True when the point lies strictly inside the rect, off its edges.
		/// </summary>
		public static bool ContainsInside(this Rect r, Vector2 p) { return p.x > r.xMin && p.x < r.xMax && p.y > r.yMin && p.y < r.yMax; }

		public static PointRect2 GetPointRect(this Rect r) { return new PointRect2(r.x, r.y, r.width, r.height); }

		public static Aabb2 Bounds2(this Bounds b)
		{
			Vector3 min = b.min, max = b.max;
			return new Aabb2(new Vector2(min.x, min.y), new Vector2(max.x, max.y));
		}

		/// <summary>
		/// Sets x and y of the position, keeping z.
		/// </summary>
		public static void SetPosition(this Transform t, Vector2 p) { t.position = new Vector3(p.x, p.y, t.position.z); }
		public static void SetPosition(this Transform t, Vector2 p, float z) { t.position = new Vector3(p.x, p.y, z); }

		/// <summary>
		/// Sets x and y of the local position, keeping z.
		/// </summary>
		public static void SetLocalPosition(this Transform t, float x, float y) { t.localPosition = new Vector3(x, y, t.localPosition.z); }
		public static void SetLocalPosition(this Transform t, Vector2 p) { t.SetLocalPosition(p.x, p.y); }
		public static void SetLocalPosition(this Transform t, Vector2 p, float z) { t.localPosition = new Vector3(p.x, p.y, z); }
		public static void SetLocalPositionZ(this Transform t, float z) { Vector3 p = t.localPosition; p.z = z; t.localPosition = p; }

		/// <summary>
		/// Parents the transform and places it at the given local position.
		/// </summary>
		public static void SetParent(this Transform t, Transform parent, Vector3 localPosition) { t.parent = parent; t.localPosition = localPosition; }

		/// <summary>
		/// Puts the object and all its children on the layer.
		/// </summary>
		public static void SetLayerRecursive(this Transform t, int layer)
		{
			t.gameObject.layer = layer;
			for (int i = 0; i < t.childCount; i++) t.GetChild(i).SetLayerRecursive(layer);
		}

		/// <summary>
		/// The first descendant, depth first, whose name matches ignoring case, or null.
		/// </summary>
		public static Transform FindChildAnyCaseRecursive(this Transform t, string name)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				Transform c = t.GetChild(i);
				if (string.Equals(c.name, name, System.StringComparison.OrdinalIgnoreCase)) return c;
				c = c.FindChildAnyCaseRecursive(name);
				if (c != null) return c;
			}
			return null;
		}
	}
}
