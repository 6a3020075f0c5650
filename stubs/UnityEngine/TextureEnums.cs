// Stand-in for the Unity engine (UnityEngine): FilterMode, TextureWrapMode, TextureFormat. Only the values the project's code names.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		PVRTC_RGB4 = 32,
	}
}
