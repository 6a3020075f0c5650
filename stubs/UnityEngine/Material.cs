// Stand-in for the Unity engine (UnityEngine): Material and Shader. Nothing is drawn; the properties are kept. Only the members the project's code calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? "" : shader.name;
		}

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return _colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return _floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return _textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { _scales[propertyName] = scale; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return _scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			shader = mat.shader;
			_colors = new Dictionary<string, Color>(mat._colors);
			_floats = new Dictionary<string, float>(mat._floats);
			_textures = new Dictionary<string, Texture>(mat._textures);
			_offsets = new Dictionary<string, Vector2>(mat._offsets);
			_scales = new Dictionary<string, Vector2>(mat._scales);
		}

		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.CopyPropertiesFromMaterial(this);
			return m;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader s;
			// A shader that was never seen is created and cached under its name, so this stub
			// never returns null, unlike Unity, which returns null when no shader has that name.
			if (!_shaders.TryGetValue(name, out s)) _shaders[name] = s = new Shader { name = name };
			return s;
		}
	}
}
