/*
 * Four button states, Pressed, Down, Released and Up, each stored in one byte.
 */
namespace Rapid.Input
{
	public enum ButtonState : byte
	{
		Pressed,
		Down,
		Released,
		Up
	}
}
