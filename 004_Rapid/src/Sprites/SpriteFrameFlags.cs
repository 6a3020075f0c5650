/*
 * Byte flags for a frame; Default marks its solidity as unknown.
 */
using System;

namespace Rapid.Sprites
{
	[Flags]
	public enum SpriteFrameFlags : byte
	{
		None = 0,
		IsSolid = 1<<1,
		IsSolidUnknown = 1<<2,
		IsSubPart = 1<<3,
		IsTile = 1<<4,
		
		Default = SpriteFrameFlags.IsSolidUnknown
	}
}
