/*
 * Tests points against a sprite's 2D bounds after insetting them by AreaInset.
 */
using Rapid.Sprites;
using Sprite = Rapid.Sprites.Sprite;
using Rapid.Unity;
using System;
using System.Linq;
using UnityEngine;

namespace ZalteVio
{
	public class BeadIron : MonoExtended
	{
		public Sprite Sprite;
		/// <summary>
		/// Negated before being passed to Expand, in the same way in both area queries.
		/// </summary>
		public Vector2 AreaInset;

		public BeadIron()
		{
		}

		public bool PointInArea(Vector2 point)
		{
			// The explicit cast throws if Sprite is not a SpriteQuad.
			Aabb2 bounds = ((SpriteQuad)Sprite).Bounds2;
			bounds.Expand(-AreaInset);
			return bounds.Contains(point);
		}

		public float AreaDistance(Vector2 point)
		{
			Aabb2 bounds = ((SpriteQuad)Sprite).Bounds2;
			bounds.Expand(-AreaInset);
			return bounds.GetDistance(point);
		}
	}
}
