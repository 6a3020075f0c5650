/*
 * Tells whether a frame is solid, non-solid or not yet known.
 */
namespace Rapid.Sprites
{
	public enum FrameOpacity : byte
	{
		Unknown, Solid, NonSolid
	}
}
