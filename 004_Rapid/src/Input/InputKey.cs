using System;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Input
{
	/// <summary>
	/// A key, mouse button or joystick button. Joystick buttons know their gamepad and button index.
	/// </summary>
	public sealed class InputKey : InputBase
	{
		/// <summary>
		/// Mouse0 to Mouse6 for 0 to 6, None otherwise.
		/// </summary>
		public static KeyCode GetMouseButton(int index)
		{
			if (index < 0 || index > 6) return KeyCode.None;
			return Enum<KeyCode>.Parse("Mouse" + index);
		}

		public static bool IsJoystickButton(KeyCode code)
		{
			return code.ToString().StartsWith("Joystick");
		}

		/// <summary>
		/// The key of a button on a gamepad; the gamepad index is zero-based (0 gives Joystick1).
		/// </summary>
		public static KeyCode GetJoystickKey(int gamepadIndex, int buttonIndex)
		{
			return Enum<KeyCode>.Parse("Joystick" + (gamepadIndex + 1) + "Button" + buttonIndex);
		}

		/// <summary>
		/// For a joystick button gives the zero-based gamepad index (-1 for any joystick's
		/// JoystickButtonN) and the button index; false for other keys.
		/// </summary>
		public static bool GetControllerButtonIndex(KeyCode code, out int deviceIndex, out int joyIndex)
		{
			deviceIndex = -1;
			joyIndex = -1;
			string name = code.ToString();
			if (!name.StartsWith("Joystick")) return false;
			int button = name.IndexOf("Button");
			if (button > 8) deviceIndex = int.Parse(name.Substring(8, button - 8)) - 1;
			joyIndex = int.Parse(name.Substring(button + 6));
			return true;
		}

		public static ButtonState GetButtonState(KeyCode code)
		{
			return InputManager.GetKeyState(code);
		}

		private readonly KeyCode _code;
		private readonly int _joyIndex;

		public KeyCode Code { get { return _code; } }
		/// <summary>
		/// The button index on the joystick, -1 for keyboard and mouse keys.
		/// </summary>
		public int JoyIndex { get { return _joyIndex; } }

		public override string TypeName { get { return "key"; } }
		public override string Id { get { return _code.ToString(); } }
		public override InputType Type { get { return InputType.Key; } }

		/// <summary>
		/// An empty name gives the key code's name.
		/// </summary>
		public InputKey(KeyCode code, string name)
			: base(string.IsNullOrEmpty(name) ? code.ToString() : name)
		{
			_code = code;
			int deviceIndex;
			if (GetControllerButtonIndex(code, out deviceIndex, out _joyIndex))
				_controller = deviceIndex < 0 ? ControllerId.None : (ControllerId)(byte)deviceIndex;
			else _controller = ControllerId.KeyboardMouse;
		}

		public override ButtonState SampleState()
		{
			return GetButtonState(_code);
		}

		public override XmlNode ToXml()
		{
			return new XmlNode("Key", new XmlAttribute("Inputs", Id));
		}
	}
}
