/*
 * Byte-sized ways to size in pixels, from none to absolute pixels.
 */
namespace Rapid.Unity
{
	public enum PixelSizeMode : byte
	{
		None,
		ScaleRelative,
		AspectRelative,
		AspectClamped,
		ScreenRelative,
		ScreenPercent,
		AbsolutePixels
	}
}
