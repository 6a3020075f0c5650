// Stand-in for the Unity engine (UnityEngine): TextMesh. Nothing is drawn; the values are kept. Only the members the project's code calls.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public Color color { get; set; } = Color.white;
		public TextAnchor anchor { get; set; }
		public float characterSize { get; set; } = 1f;
		public int fontSize { get; set; }
	}
}
