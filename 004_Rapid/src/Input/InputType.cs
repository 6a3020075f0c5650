/*
 * Kinds of input: a key, an axis, or a dual key.
 */
namespace Rapid.Input
{
	public enum InputType : byte
	{
		Key,
		Axis,
		DualKey
	}
}
