/*
 * A circle as center and radius, with the axis-aligned box around it: center (1, 2) and radius 3
 * give bounds (-2, -1) to (4, 5).
 */
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// A circle by center and radius.
	/// </summary>
	public struct Circle2
	{
		public Vector2 Center;
		public float Radius;

		public Circle2(Vector2 center, float radius)
		{
			Center = center;
			Radius = radius;
		}

		public Vector2 MinBound { get { return new Vector2(Center.x - Radius, Center.y - Radius); } }
		public Vector2 MaxBound { get { return new Vector2(Center.x + Radius, Center.y + Radius); } }
	}
}
