/*
 * Button that puts its Sprite component on the NormalSprite type at rest and on PressedSprite from
 * input until release; the component is fetched in CacheComponents, which Start relies on.
 */
using UnityEngine;
using Rapid.Sprites;

namespace Rapid.Unity.Gui
{
	[AddComponentMenu("Rapid/Gui/Sprite Button")]
	public class SpriteButton : Button
	{
		private Rapid.Sprites.Sprite _sprite;
		public string NormalSprite;
		public string PressedSprite;

		public override void CacheComponents()
		{
			base.CacheComponents();
			_sprite = GetComponent<Rapid.Sprites.Sprite>();
		}

		protected override void Start()
		{
			base.Start();
			_sprite.SetType(NormalSprite);
		}
		
		public override void OnInput ()
		{
			base.OnInput();
			_sprite.SetType(PressedSprite);
		}

		public override void Release(WorldPointer pointer)
		{
			base.Release(pointer);
			_sprite.SetType(NormalSprite);
		}
	}
}
