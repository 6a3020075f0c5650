using UnityEngine;

namespace Rapid.Sprites
{
	/// <summary>
	/// Editor variant of SpriteQuad that persists its size across serialization.
	/// </summary>
	[AddComponentMenu("Rapid/Sprites/Sprite Quad Edit")]
	public class SpriteQuadEdit : SpriteQuad
	{
		[HideInInspector, SerializeField]
		protected Vector2 Size					= Vector2.one;

		public override Vector2 Size2
		{
			get { return Size; }
			set
			{
				Size = value;
				base.Size2 = value;
			}
		}

		protected override void Awake()
		{
			// The stored size is restored before the quad is built.
			_size = Size;
			base.Awake();
		}
	}
}
