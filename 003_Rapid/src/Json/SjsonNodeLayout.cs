/*
 * Byte-sized enum that picks either a default or a packed node layout.
 */
namespace Rapid.Json
{
	public enum SjsonNodeLayout : byte
	{
		Default = 0,
		Packed = 1
	}
}
