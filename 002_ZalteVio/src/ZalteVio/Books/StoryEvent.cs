/*
 * A circular tap area on a page that has a narrow and a wide hotspot and a sound to play.
 */
using System;
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Localization;

namespace ZalteVio.Books
{
	[Serializable]
	public class StoryEvent
	{
		public Vector2 HotSpot;
		public Vector2 HotSpotWide;
		public float Radius;
		public AudioClip Audio;

		public float Volume = 1.0f;

		public bool HitCheck(Vector2 point, bool wide = false)
		{
			if(wide)
			{
				return HitCheckWide(point);
			}

			// Squared distances avoid a square root, and a point exactly Radius away counts as a
			// hit. Both hotspots use the same Radius.
			return (point - HotSpot).SqrMagnitude() <= Radius * Radius;
		}

		public bool HitCheckWide(Vector2 point)
		{
			return (point - HotSpotWide).SqrMagnitude() <= Radius * Radius;
		}

		public void DebugDraw(bool wide = false)
		{
			Drawing.DebugDrawCircle2(wide ? HotSpotWide : HotSpot, Radius, Color.red);
		}
	}
}
