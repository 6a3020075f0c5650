/*
 * Describes a 2D quad that is colorable, renderable and has a mesh, with a layer, an offset and a
 * winding direction. SpriteFlags bits are read or changed one at a time through GetFlags, SetFlags
 * and ToggleFlag, or all at once through Flags.
 */
using System;
using UnityEngine;
using Rapid.Collections;
using Rapid.Unity;

namespace Rapid.Sprites
{
	public interface ISpriteQuad : IObject2D, IColorable, IRenderable, IMeshable
	{
		int Layer {get;set;}
		float Rotation2 {get;}
		
		bool GetFlags(SpriteFlags flag);
		void SetFlags(SpriteFlags flag, bool on);
		void ToggleFlag(SpriteFlags flag);
		bool CompareFlag(SpriteFlags flags, SpriteFlags position);
		void OverwriteAnchorFlag(SpriteFlags flag);
		
		Vector3 Offset {get;}
		
		SpriteFlags Flags {get;set;}
		bool ClockwiseWinding {get;set;}
		
		bool TryInitialize();
		void UpdateQuad();
		void SetSize(float width, float height);
		void AnchorRelative(ref Vector2 vector);
		void FlipWinding();
		void FlipOffset();
		void FlipLocalPosition();
	}
}
