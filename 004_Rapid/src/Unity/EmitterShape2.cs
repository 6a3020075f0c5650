/*
 * Byte-sized 2D emitter shapes: point, circle, line or rect.
 */
namespace Rapid.Unity
{
	public enum EmitterShape2 : byte
	{
		Point,
		Circle,
		Line,
		Rect
	}
}
