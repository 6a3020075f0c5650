// Stand-in for the Unity engine (UnityEngine): Texture, base of the textures. Only the members the project's code calls.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}
}
