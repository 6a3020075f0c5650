/*
 * Bit flags for sprite anchoring, sizing, winding, vertex data, shadows and scissors.
 */
using System;

namespace Rapid.Sprites
{
	[Flags]
	public enum SpriteFlags
	{
		None = 0,
		AnchorImageCenter = 1<<0,
		AnchorTop = 1<<1,
		AnchorLeft = 1<<2,
		AnchorCenter = 1<<3,
		AnchorRight = 1<<4,
		AnchorBottom = 1<<5,
		FixedSize = 1<<6,
		ClockwiseWinding = 1<<7,
		AssignUVs = 1<<8,
		AssignColors = 1<<9,
		CastShadows = 1<<10,
		ReceiveShadows = 1<<11,
		UseScissors = 1<<12,
		/// <summary>
		/// Default sets bits 0, 7, 8 and 9, so its value is 1 + 128 + 256 + 512 = 897.
		/// </summary>
		Default = AnchorImageCenter|ClockwiseWinding|AssignUVs|AssignColors
	}
}
