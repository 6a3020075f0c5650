// Stand-in for the Unity engine (UnityEngine): Time, advanced by Engine.Step. Only the members the project's code calls.
namespace UnityEngine
{
	/// <summary>
	/// realtimeSinceStartup adds up the step each frame is given instead of reading the wall clock
	/// as in Unity.
	/// </summary>
	public static class Time
	{
		static float _deltaTime, _time, _fixedTime, _realtime;
		static int _frameCount;
		static bool _inFixed;
		static float _timeScale = 1f;
		static float _fixedDeltaTime = 0.02f;

		public static float deltaTime { get { return _inFixed ? _fixedDeltaTime : _deltaTime; } }
		public static float time { get { return _inFixed ? _fixedTime : _time; } }
		public static float fixedTime { get { return _fixedTime; } }
		public static float realtimeSinceStartup { get { return _realtime; } }
		public static int frameCount { get { return _frameCount; } }

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = Mathf.Max(0f, value); }
		}

		public static float fixedDeltaTime
		{
			get { return _fixedDeltaTime; }
			set { _fixedDeltaTime = value; }
		}

		internal static void BeginFrame(float dt)
		{
			_frameCount++;
			_realtime += dt;
			_deltaTime = dt * _timeScale;
			_time += _deltaTime;
		}

		internal static void BeginFixed()
		{
			_fixedTime += _fixedDeltaTime;
			_inFixed = true;
		}

		internal static void EndFixed() { _inFixed = false; }

		internal static void Reset()
		{
			_deltaTime = _time = _fixedTime = _realtime = 0f;
			_frameCount = 0;
			_inFixed = false;
			_timeScale = 1f;
			_fixedDeltaTime = 0.02f;
		}
	}
}
