/*
 * Loads the sprite at ResourcePath into the SpriteRenderer on each enable. On disable it unloads
 * that asset and clears the sprite.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;

namespace ZalteVio {
	public class USpriteResourced : MonoExtended {
		
		public string ResourcePath;
		private SpriteRenderer _sprite;

		public void OnEnable() {
			_sprite = gameObject.GetComponent<SpriteRenderer>();
			if (_sprite != null)
				_sprite.sprite = Resources.Load<Sprite>(ResourcePath);
		}


		void OnDisable() {
			if (_sprite == null) return;
			Resources.UnloadAsset(_sprite.sprite);
			_sprite.sprite = null;
		}

	}
}
