/*
 * A value-type handle to one frame of a sheet: an index plus the sheet, with each frame property
 * read from the sheet's Frames arrays at that index. Equality compares the index and the sheet by
 * reference, so references to two distinct sheet objects never match, even with the same index.
 */
using System;
using UnityEngine;

namespace Rapid.Sprites
{
	/// <summary>
	/// A frame of a sprite sheet, by index. A value type; Null has no sheet.
	/// </summary>
	public struct SpriteFrameReference : IEquatable<SpriteFrameReference>
	{
		public static readonly Type SpriteFrameFlagsType = typeof(SpriteFrameFlags);

		public static readonly SpriteFrameReference Null = new SpriteFrameReference(-1, null);

		public readonly int Index;
		public readonly ISpriteSheet Sheet;

		public SpriteFrameReference(int index, ISpriteSheet sheet)
		{
			Index = index;
			Sheet = sheet;
		}

		/// <summary>
		/// Both a missing sheet and any negative index count as null; the frame properties below
		/// expect a reference that is not null.
		/// </summary>
		public bool IsNull { get { return Sheet == null || Index < 0; } }

		public string Id { get { return Sheet.Frames.Ids[Index]; } }
		public PointRect2 PixelRect { get { return Sheet.Frames.PixelRects[Index]; } }
		public Vector2 UvSize { get { return Sheet.Frames.UvSizes[Index]; } }
		public Vector2[] QuadUvs { get { return Sheet.Frames.QuadUvs[Index]; } }

		public Vector2 GetSizeWorld(int layer) { return Sheet.GetSizeWorld(Index, layer); }

		public bool Equals(SpriteFrameReference other) { return Index == other.Index && ReferenceEquals(Sheet, other.Sheet); }
		public override bool Equals(object obj) { return obj is SpriteFrameReference && Equals((SpriteFrameReference)obj); }
		/// <summary>
		/// The index XORed with the sheet's hash; with no sheet the hash is just the index, so Null
		/// hashes to -1.
		/// </summary>
		public override int GetHashCode() { return Index ^ (Sheet != null ? Sheet.GetHashCode() : 0); }

		public static bool operator ==(SpriteFrameReference a, SpriteFrameReference b) { return a.Equals(b); }
		public static bool operator !=(SpriteFrameReference a, SpriteFrameReference b) { return !a.Equals(b); }
	}
}
