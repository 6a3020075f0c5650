// Stand-in for the Unity engine (UnityEngine): Handheld and TouchScreenKeyboard. No movie is played, no device vibrates and no keyboard opens. Only the members the project's code calls.
namespace UnityEngine
{
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return true;
		}

		public static void Vibrate() { }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	// With no on-screen keyboard here, the text, active and done values are set by whoever drives the program.
	public sealed class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
		public static bool visible { get { return false; } }
		public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return new TouchScreenKeyboard { text = text ?? "", active = true };
		}
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }
}
