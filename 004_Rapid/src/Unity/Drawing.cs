/*
 * Draws 2D shapes as line segments through Debug.DrawLine: a box from its four corners at depth z,
 * and ellipse arcs approximated by equal angle steps, with a full circle drawn as a 0 to 2π arc. A
 * duration of 0 shows the lines for one frame.
 */
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Debug line drawing of 2D shapes through Debug.DrawLine.
	/// </summary>
	public static class Drawing
	{
		public static void DebugDrawBox2(Vector2 min, Vector2 max, Color color, float z = 0f, float duration = 0f)
		{
			// Corners in order min, (max.x, min.y), max, (min.x, max.y), joined in that loop back
			// to the start.
			Vector3 a = new Vector3(min.x, min.y, z), b = new Vector3(max.x, min.y, z);
			Vector3 c = new Vector3(max.x, max.y, z), d = new Vector3(min.x, max.y, z);
			Debug.DrawLine(a, b, color, duration);
			Debug.DrawLine(b, c, color, duration);
			Debug.DrawLine(c, d, color, duration);
			Debug.DrawLine(d, a, color, duration);
		}

		public static void DebugDrawCircle2(Vector2 center, float radius, Color color, float duration = 0f, int segments = 12)
		{
			DebugDrawPartialEllipse2(center, new Vector2(radius, radius), 0f, 2f * Mathf.PI, color, duration, segments);
		}

		/// <summary>
		/// The arc of an ellipse from one angle to another (radians, counter-clockwise from +x).
		/// </summary>
		public static void DebugDrawPartialEllipse2(Vector2 center, Vector2 radius, float fromAngle, float toAngle, Color color, float duration = 0f, int segments = 12)
		{
			// With 12 segments over 2π each step is π/6; points 1 to segments are computed from
			// fromAngle, so the last lands on toAngle and a full circle closes. Arcs are always
			// drawn at z 0.
			float step = (toAngle - fromAngle) / segments;
			Vector3 prev = new Vector3(center.x + Mathf.Cos(fromAngle) * radius.x, center.y + Mathf.Sin(fromAngle) * radius.y, 0f);
			for (int i = 1; i <= segments; i++)
			{
				float a = fromAngle + step * i;
				Vector3 next = new Vector3(center.x + Mathf.Cos(a) * radius.x, center.y + Mathf.Sin(a) * radius.y, 0f);
				Debug.DrawLine(prev, next, color, duration);
				prev = next;
			}
		}
	}
}
