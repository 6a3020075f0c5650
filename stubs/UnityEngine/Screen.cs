// Stand-in for the Unity engine (UnityEngine): Screen, sized by the player. Only the members the project's code calls.
namespace UnityEngine
{
	public static class Screen
	{
		static int s_Width = 1024;
		static int s_Height = 768;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
		}

		// The device is held as the resolution shows it.
		public static ScreenOrientation orientation
		{
			get { return s_Width >= s_Height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait; }
		}

		public static int sleepTimeout { get; set; }
	}
}
