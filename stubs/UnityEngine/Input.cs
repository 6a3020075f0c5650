// Stand-in for the Unity engine (UnityEngine): Input, fed by the player or tests through the Set* methods; edges are taken by Engine.Step. Only the members the project's code calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _pendingDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _pendingUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static Vector3 _mousePosition, _lastFramePosition, _mouseDelta;
		static Touch[] _touches = new Touch[0];
		static string _pendingText = "", _text = "";
		static string[] _joystickNames = new string[0];
		static readonly Gyroscope _gyro = new Gyroscope();

		// Feeding (stand-in only)

		public static void SetMousePosition(Vector3 position) { _mousePosition = position; }

		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && _held.Add(key)) _pendingDown.Add(key);
			else if (!pressed && _held.Remove(key)) _pendingUp.Add(key);
		}

		public static void SetTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }

		public static void SetAxis(string axisName, float value) { _axes[axisName] = value; }

		public static void SetInputString(string text) { _pendingText += text; }

		internal static void BeginFrame()
		{
			_down.Clear();
			_up.Clear();
			_down.UnionWith(_pendingDown);
			_up.UnionWith(_pendingUp);
			_pendingDown.Clear();
			_pendingUp.Clear();
			_mouseDelta = _mousePosition - _lastFramePosition;
			_text = _pendingText;
			_pendingText = "";
		}

		// Touches that ended are gone next frame; the others stay where they are.
		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			_text = "";
			_lastFramePosition = _mousePosition;
			List<Touch> left = new List<Touch>();
			foreach (Touch t in _touches)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
				Touch n = t;
				n.phase = TouchPhase.Stationary;
				n.deltaPosition = Vector2.zero;
				left.Add(n);
			}
			_touches = left.ToArray();
		}

		internal static void Reset()
		{
			_held.Clear();
			_pendingDown.Clear();
			_pendingUp.Clear();
			_down.Clear();
			_up.Clear();
			_axes.Clear();
			_mousePosition = _lastFramePosition = _mouseDelta = Vector3.zero;
			_touches = new Touch[0];
			_pendingText = _text = "";
			_joystickNames = new string[0];
		}

		// Queries

		public static Vector3 mousePosition { get { return _mousePosition; } }

		public static bool GetMouseButton(int button) { return _held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return _up.Contains(KeyCode.Mouse0 + button); }

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static bool GetKey(string name) { return _held.Contains(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return _down.Contains(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return _up.Contains(KeyFromName(name)); }

		public static string inputString { get { return _text; } }

		static KeyCode KeyFromName(string name)
		{
			switch (name)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "space": return KeyCode.Space;
				case "return": case "enter": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
			}
			if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z') return (KeyCode)name[0];
			if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') return (KeyCode)name[0];
			KeyCode k;
			// A name that is not listed here and matches no KeyCode member gives KeyCode.None, so
			// the GetKey queries return false instead of throwing an ArgumentException as Unity
			// does.
			return System.Enum.TryParse(name, true, out k) ? k : KeyCode.None;
		}

		/// <summary>
		/// No smoothing is applied, so GetAxis equals GetAxisRaw here, unlike Unity, which eases
		/// keyboard axes toward their target over several frames.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		public static float GetAxisRaw(string axisName)
		{
			float v;
			if (_axes.TryGetValue(axisName, out v)) return v;
			switch (axisName)
			{
				case "Horizontal": return Pair(KeyCode.RightArrow, KeyCode.LeftArrow) + Pair(KeyCode.D, KeyCode.A);
				case "Vertical": return Pair(KeyCode.UpArrow, KeyCode.DownArrow) + Pair(KeyCode.W, KeyCode.S);
				case "Mouse X": return _mouseDelta.x * 0.1f;
				case "Mouse Y": return _mouseDelta.y * 0.1f;
			}
			// An axis that was never set and is not built in gives 0 in this stub, unlike Unity,
			// which throws an ArgumentException for an axis that is not set up.
			return 0f;
		}

		static float Pair(KeyCode positive, KeyCode negative)
		{
			return (_held.Contains(positive) ? 1f : 0f) - (_held.Contains(negative) ? 1f : 0f);
		}

		public static string[] GetJoystickNames() { return (string[])_joystickNames.Clone(); }

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }
		public static bool multiTouchEnabled { get; set; } = true;

		public static Gyroscope gyro { get { return _gyro; } }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
	}

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
			tapCount = 1;
		}

		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
	}
}
