// Stand-in for the Unity engine (UnityEngine): Debug, writing the log to the console. Only the members the project's code calls.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Console.Out.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("[Error] " + message); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("[Exception] " + exception); }

		// Lines are drawn in the editor's scene view only: nothing to draw here.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
