/*
 * 2D object with a position, size, bounding box, width and height, plus a flip.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface IObject2D : IObject
	{
		Vector2 Position2 {get;set;}
		Vector2 Size2 {get;set;}
		Aabb2 Bounds2 {get;}
		float Width {get;}
		float Height {get;}
		void Flip();
	}
}
