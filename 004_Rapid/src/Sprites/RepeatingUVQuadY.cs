/*
 * A sprite quad whose texture coordinates scroll vertically over time, within a horizontal strip
 * chosen by pixel column. InitializeUVs reads the material's main texture and the layer's camera
 * scale to work out the texture-to-world and world-to-UV factors. Update advances a wrapping timer
 * by PulseSpeed and uses it as the V offset. The timer and every property setter lead to
 * UpdateUVs, which rebuilds the four corner UVs and writes them to the mesh.
 */
using Rapid.Unity;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Sprites
{
	public class RepeatingUVQuadY : SpriteQuadEdit
	{
		[SerializeField] private int _xColumn = 0;
		[SerializeField] private int _xColumnWidth = 0;
		[SerializeField] private int _xPixels = 1;
		/// <summary>
		/// XPixels is clamped to at least 1, and setters return early when nothing changes, so
		/// repeated assignments skip the UV rebuild.
		/// </summary>
		public int XPixels { get { return _xPixels; } set { value = Mathr.Max(value, 1); if (value == _xPixels) return; _xPixels = value; UpdateUVs(); } }
		public int XColumn { get { return _xColumn; } set { if (value == _xColumn) return; _xColumn = value; UpdateUVs(); } }
		public int XColumnWidth { get { return _xColumnWidth; } set { if (value == _xColumnWidth) return; _xColumnWidth = value; UpdateUVs(); } }

		private Vector2[] _uvs = null;

		private float _timer = 0;
		[SerializeField] private float _pulseSpeed = 4;
		/// <summary>
		/// A zero speed disables the component, so Update stops scrolling.
		/// </summary>
		public float PulseSpeed { get { return _pulseSpeed; } set { _pulseSpeed = value; enabled = !Mathr.IsZero(_pulseSpeed); } }
		public float UvPositionY { set { _uvY = value; UpdateUVs(); } }

		private Vector2 _textureToWorld = Vector2.zero, _unitsToUvs = Vector2.zero;
		private float _worldScale = 0, _texScaleX = 0;
		private Vector2 _uvScale = Vector2.one;
		private float _uvY = 0;

		public Vector3 Direction3 { get { return transform.right; } }
		public Vector2 Direction2 { get { return transform.right; } }

		protected override void Awake()
		{
			base.Awake();
			_uvs = new Vector2[4];
		}

		protected virtual void Start()
		{
			InitializeUVs();
			PulseSpeed = _pulseSpeed;
		}

		protected void Update()
		{
			_timer += PulseSpeed * RTime.SmoothDelta;
			// Subtracting one keeps the offset in [0,1) while a frame adds less than 1: 0.95 plus
			// 0.1 becomes 0.05.
			if (_timer >= 1) _timer--;
			_uvY = _timer;
			UpdateUVs();
		}

		public virtual void InitializeUVs()
		{
			var mat = renderer.sharedMaterial;
			if (mat == null) return;
			var tex = mat.mainTexture as Texture2D;
			if (tex == null) return;
			var size = tex.GetSize();
			var textureSize = size.Vector();
			var setting = SpriteDatabase.Current.GetCameraSetting(Layer);
			_worldScale = setting.Scale;
			_textureToWorld = textureSize * _worldScale;
			_texScaleX = 1f / textureSize.x;
			_unitsToUvs = new Vector2(1f / _textureToWorld.x, 1f / _textureToWorld.y);

			Width = _worldScale;
			UpdateUVs();
		}

		public virtual void UpdateUVs()
		{
			if (_uvs == null || _uvs.Length != 4) _uvs = new Vector2[4];

			// Converting the height to UV units makes the texture repeat once per world texture
			// height.
			var v = Height * _unitsToUvs.y * _uvScale.y;
			
			// For a 256-pixel-wide texture, XColumn 64 gives a u of 0.25.
			var u = XColumn * _texScaleX;
			var width = _texScaleX * XPixels;

			for (int i = 0; i < 4; i++)
			{
				var vector = FullUVs[i];
				_uvs[i] = new Vector2(u - vector.x * width * _xColumnWidth, _uvY + vector.y * v);
			}

			// Builds the mesh on first use if it does not exist yet.
			if (_mesh == null) Setup();
			if (_mesh != null) _mesh.uv = _uvs;
		}

		public override Rapid.Xml.XmlNode ToXml()
		{
			var node = base.ToXml();
			node.Name = "RepeatingUVQuadY";
			node.CreateAttribute("PulseSpeed", PulseSpeed);
			node.CreateAttribute("XColumn", XColumn);
			node.CreateAttribute("XColumnWidth", XColumnWidth);
			node.CreateAttribute("XPixels", XPixels);
			return node;
		}

		public override void FromXml(XmlNode node)
		{
			base.FromXml(node);
			_pulseSpeed = node.TryGetAttributeFloat("PulseSpeed", PulseSpeed);
			_xColumn = node.TryGetAttributeInt("XColumn", _xColumn);
			_xColumnWidth = node.TryGetAttributeInt("XColumnWidth", _xColumnWidth);
			_xPixels = node.TryGetAttributeInt("XPixels", XPixels);
			// Reassigning through the setter reapplies the enabled state for the loaded speed.
			PulseSpeed = _pulseSpeed;
		}
	}
}
