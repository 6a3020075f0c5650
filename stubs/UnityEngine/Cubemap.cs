// Stand-in for the Unity engine (UnityEngine): Cubemap. Nothing is rendered; the project only files it among its resources.
namespace UnityEngine
{
	public class Cubemap : Texture
	{
	}
}
