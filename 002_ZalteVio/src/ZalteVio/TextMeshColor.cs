/*
 * Keeps a text color and writes it onto the renderer's per-instance material on Awake and on each
 * enable. The tint and both opacity setters all go through UpdateColor.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Sprites;

namespace ZalteVio {
	public class TextMeshColor : MonoExtended, IColorable {
		public Color TextColor;

		public Color32 Tint {
			get { return renderer.material.color; }
			set {
				TextColor = value;
				UpdateColor();
			}
		}

		public byte Opacity {
			// Alpha 0.5 gives 127, because the cast truncates 127.5.
			get { return (byte)(renderer.material.color.a * 255f); }
			set {
				// Starts from the material's current color, so only the alpha changes.
				TextColor = renderer.material.color;
				TextColor.a = value / 255f;
				UpdateColor();
			}
		}

		public float OpacityPercent {
			get { return renderer.material.color.a; }
			set {
				TextColor = renderer.material.color;
				TextColor.a = value;
				UpdateColor();
			}
		}

		protected override void Awake() {
			base.Awake();
			UpdateColor();
		}

		protected virtual void OnEnable() {
			UpdateColor();
		}

		public void UpdateColor() {
			var r = renderer;
			if (r == null) {
				return;
			}

			// When no material is assigned, the TextMesh font material is set first, before the
			// instance material is read.
			if (r.sharedMaterial == null) {
				r.sharedMaterial = GetComponent<TextMesh>().font.material;
			}
			r.material.color = TextColor;
		}
	}

}
