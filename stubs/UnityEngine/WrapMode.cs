// Stand-in for the Unity engine (UnityEngine): WrapMode. Only the values the project's code names.
namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Loop = 2,
		PingPong = 4,
	}
}
