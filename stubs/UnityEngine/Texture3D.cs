// Stand-in for the Unity engine (UnityEngine): Texture3D. Nothing is rendered; the project only files it among its resources.
namespace UnityEngine
{
	public class Texture3D : Texture
	{
	}
}
