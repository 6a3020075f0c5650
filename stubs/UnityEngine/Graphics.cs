// Stand-in for the Unity engine (UnityEngine): Graphics and GUI. Nothing is drawn; GUI.Button reports a click released inside its rectangle. Only the members the project's code calls.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat = null) { }
	}

	public static class GUI
	{
		static bool _released;
		static Vector2 _pressedAt, _releasedAt;

		internal static void BeginFrame()
		{
			if (Input.GetMouseButtonDown(0)) _pressedAt = GuiPoint(Input.mousePosition);
			_released = Input.GetMouseButtonUp(0);
			if (_released) _releasedAt = GuiPoint(Input.mousePosition);
		}

		internal static void Reset() { _released = false; }

		// GUI space has its origin at the top left of the screen.
		static Vector2 GuiPoint(Vector3 mouse) { return new Vector2(mouse.x, Screen.height - mouse.y); }

		public static bool Button(Rect position, string text)
		{
			return _released && position.Contains(_releasedAt) && position.Contains(_pressedAt);
		}
	}
}
