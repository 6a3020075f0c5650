// Stand-in for the Unity engine (UnityEngine): RenderTexture. Nothing is rendered: it only holds its size. Only the members the project's code calls.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		readonly int m_Width;
		readonly int m_Height;

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
		}

		public override int width { get { return m_Width; } }
		public override int height { get { return m_Height; } }

		public static RenderTexture active { get; set; }
	}
}
