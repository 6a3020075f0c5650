// Stand-in for the Unity engine (UnityEngine): PrimitiveType. Only the values the project's code names.
namespace UnityEngine
{
	public enum PrimitiveType
	{
		Capsule = 1,
	}
}
