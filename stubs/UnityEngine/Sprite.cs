// Stand-in for the Unity engine (UnityEngine): Sprite, a part of a texture shown by a SpriteRenderer. Only the members the project's code calls.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		internal Texture2D m_Texture;
		internal Rect m_Rect;
		internal Vector2 m_Pivot;
		internal float m_PixelsPerUnit;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = pivot;
			s.m_PixelsPerUnit = pixelsPerUnit;
			return s;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

		public Texture2D texture { get { return m_Texture; } }

		// Local bounds in world units: the rect scaled by pixelsPerUnit, placed so the pivot is at the origin.
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
