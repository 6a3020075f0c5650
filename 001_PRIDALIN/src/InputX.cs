using UnityEngine;

namespace PRIDALIN
{
	/// <summary>
	/// The engine's mouse buttons behind one switch, so a game can shut off its buttons and drags at once.
	/// </summary>
	public static class InputX
	{
		public static bool enabled = true;

		public static bool GetMouseButton(int button)
		{
			return enabled && Input.GetMouseButton(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return enabled && Input.GetMouseButtonDown(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return enabled && Input.GetMouseButtonUp(button);
		}
	}
}
