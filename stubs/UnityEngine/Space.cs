// Stand-in for the Unity engine (UnityEngine): Space. Only the values the project's code names.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1,
	}
}
