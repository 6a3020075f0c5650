/*
 * Puts a texture from a Resources path onto the renderer material's main texture. The asset is
 * either a Texture2D or a TextAsset whose bytes are decoded into a new texture. It can also size a
 * SpriteQuad to the texture and stretch it over the screen. _isBytes records which kind of asset
 * was loaded, so that Unload can undo it the right way.
 */
using System;
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Sprites;

namespace ZalteVio {
	
	[ExecuteInEditMode]
	public class TextureResourced : MonoExtended {
		
		private Renderer _renderer;
		private bool _isBytes;
		public string ResourcesPath;
		public TextureFormat Format = TextureFormat.ARGB32;
		public FilterMode Filter;
		public TextureWrapMode WrapMode;
		public bool AutoLoadOnStart;
		public bool AutoSize;
		public float SizeScale = 1f;
		public bool AutoLoadOnEnable;
		public bool AutoDestroyOnDisable;
		public bool CoverScreenX;
		public bool CoverScreenY;


		public Point2 TextureSize {
			get { return Texture.GetSize(); }
		}


		public bool Loaded {
			get {
				return CurrentMaterial != null && CurrentMaterial.mainTexture != null;
			}
		}


		private Material CurrentMaterial {
			get {
				_renderer = _renderer ?? this.GetComponent<Renderer>();
				// In the editor outside play mode the shared material is used; otherwise the
				// renderer's own material instance is used.
				return _renderer == null ? null : Application.isEditor && !Application.isPlaying ? _renderer.sharedMaterial : _renderer.material;
			}
		}


		public Texture Texture {
			get {
				var mat = CurrentMaterial;
				return mat != null ? mat.mainTexture : null;
			}
		}


		public override void CacheComponents() {
			base.CacheComponents();
			_renderer = this.GetComponent<Renderer>();
		}


		protected override void Awake() {
			base.Awake();
			if (AutoLoadOnStart) LoadResource();
		}


		void OnEnable() {
			if (AutoLoadOnEnable) LoadResource();
		}


		void OnDisable() {
			// In the editor, disabling leaves the texture loaded.
			if (AutoDestroyOnDisable && !Application.isEditor)
				UnloadResource();
		}


		public void LoadResource() {
			if (_renderer == null) _renderer = this.GetComponent<Renderer>();
			var mat = CurrentMaterial;
			// An existing texture is never replaced here; the method only warns and refits the
			// size.
			if (mat.mainTexture != null) {
				Debug.LogWarning(this.Name + " already has a texture!");
				if (AutoSize) FitAutoSize();
				return;
			}
			_isBytes = false;
			var obj = Resources.Load(ResourcesPath);
			if (obj == null) throw new Exception("Unable to load resource at path \"" + ResourcesPath + "\".");
			var texture = obj as Texture2D;
			// This is true whenever the asset is not a Texture2D. If the asset is neither a
			// Texture2D nor a TextAsset, the main texture is set to null.
			bool built = texture == null;
			if (texture == null) {
				var bytes = obj as TextAsset;
				_isBytes = bytes != null;
				if (_isBytes) {
					// LoadImage replaces the 2x2 size with the decoded image's dimensions.
					texture = new Texture2D(2, 2, Format, false) { filterMode = Filter, wrapMode = WrapMode };
					texture.LoadImage(bytes.bytes);
				}
			}else {
				texture.filterMode = Filter;
				texture.wrapMode = WrapMode;
			}
			mat.mainTexture = texture;
			if (AutoSize) FitAutoSize();
			// Only the source asset is released here; a texture decoded from its bytes is kept.
			if (built) Resources.UnloadAsset(obj);
		}


		void FitAutoSize() {
			var s = this.GetComponent<SpriteQuad>();
			// For example, a 256x128 texture with SizeScale 0.5 gives a size of 128x64.
			s.Size2 = CurrentMaterial.mainTexture.GetSize().Vector() * SizeScale;
			if (CoverScreenX)
				AppUtils.CoverScreenX(this.GetComponent<SpriteQuad>(), AppropriateCamera);
			if (CoverScreenY)
				AppUtils.CoverScreenY(this.GetComponent<SpriteQuad>(), AppropriateCamera);
		}


		public void LoadResource(string path) {
			if (_renderer == null) _renderer = this.GetComponent<Renderer>();
			var mat = CurrentMaterial;
			if (mat.mainTexture != null) {
				// A different path unloads the current texture first, so LoadResource does not
				// stop on its already-loaded check.
				if (path == ResourcesPath) return;
				Unload(mat);
			}
			ResourcesPath = path;
			LoadResource();
		}


		public void UnloadResource() {
			if (_renderer == null) return;
			var mat = CurrentMaterial;
			if (mat == null) return;
			if (mat.mainTexture == null) return;
			Unload(mat);
		}


		void Unload(Material mat) {
			// Textures built from bytes are destroyed, while textures loaded as assets are
			// unloaded through Resources.
			if (_isBytes) {
				UnityEngine.Object.Destroy(mat.mainTexture);
			}else {
				Resources.UnloadAsset(mat.mainTexture);
			}
			mat.mainTexture = null;
		}

	}
}
