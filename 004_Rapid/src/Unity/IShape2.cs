/*
 * 2D shape with an area and a bounding box that tests containment, distance and line hits,
 * optionally returning the hit point, and draws itself for debugging.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface IShape2
	{
		float Area {get;}
		Aabb2 BoundingBox {get;}
		bool Contains(Vector2 point);
		float Distance(Vector2 point);
		bool Linecast(Vector2 start, Vector2 end);
		bool Linecast(Vector2 start, Vector2 end, out Vector2 hit);
		void DebugDraw(Color color, float duration);
	}
}
