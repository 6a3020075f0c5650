// Stand-in for the Unity engine (UnityEngine): Font. Nothing is rendered. Only the members the project's code calls.
namespace UnityEngine
{
	public class Font : Object
	{
		public Material material { get; set; }
	}
}
