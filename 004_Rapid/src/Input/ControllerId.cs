/*
 * Names eleven gamepads and the keyboard-mouse as bytes 0 to 11, with None set apart at 255.
 */
namespace Rapid.Input
{
	public enum ControllerId : byte
	{
		Gamepad1,
		Gamepad2,
		Gamepad3,
		Gamepad4,
		Gamepad5,
		Gamepad6,
		Gamepad7,
		Gamepad8,
		Gamepad9,
		Gamepad10,
		Gamepad11,
		KeyboardMouse,
		None = 255
	}
}
