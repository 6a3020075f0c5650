/*
 * Fills a quad mesh's four UVs so a texture tiles at a fixed world size instead of stretching.
 * InitializeUVs reads the renderer's main texture, or a custom pixel rect of it, and the sprite
 * layer's camera scale to find how many world units one copy of the texture covers. UpdateUVs then
 * turns the quad's Width and Height into a repeat count, applies padding, scale and offset, and
 * writes the result to the mesh. InitializeUVs must run before UpdateUVs gives useful numbers,
 * because until then the unit-to-UV ratios are zero. Start and FromXml go through InitializeUVs,
 * the UVScale and UVOffset setters call UpdateUVs directly, and FromXml and ToXml round-trip the
 * settings as XML attributes.
 */
using UnityEngine;
using Rapid.Xml;

using Rapid.Unity;

namespace  Rapid.Sprites
{
	/// <summary>
	/// Sprite quad which slices the provided texture using UVs. Image does not stretch.
	/// </summary>
	[AddComponentMenu("Rapid/Sprites/Repeating UV quad")]
	public class RepeatingUVQuad : SpriteQuadEdit
	{
		/// <summary>
		/// Multiplies the repeat count on each axis, so a scale of 2 packs twice as many copies of
		/// the texture into the same quad.
		/// </summary>
		[SerializeField] private Vector2    _uvScale            = Vector2.one;
        /// <summary>
        /// Added to every UV after scaling, in UV units, so 0.5 shifts the pattern by half a
        /// texture copy.
        /// </summary>
        [SerializeField] private Vector2    _uvOffset           = Vector2.zero;
        /// <summary>
        /// Insets applied to the base corner UVs before scaling: xMin and yMin move some corners
        /// up, while width and height are subtracted from the others.
        /// </summary>
        [SerializeField] private Rect       _uvPadding          = new Rect(0, 0, 0, 0);

        /// <summary>
        /// When set, UpdateUVs overwrites Width with the world width of one texture copy, so the
        /// quad shows exactly one repeat on that axis.
        /// </summary>
        public bool                         UvsSetWidth         = false;
        public bool                         UvsSetHeight        = false;
        /// <summary>
        /// When set, the repeat count on that axis is fixed at 1, so the texture stretches across
        /// the quad instead of tiling.
        /// </summary>
        public bool                         IgnoreX             = false;
        public bool                         IgnoreY             = false;
        /// <summary>
        /// When set, UpdateUVs wraps the stored offset into (-1, 1) with the C# remainder, which
        /// keeps the sign, so -1.25 becomes -0.25.
        /// </summary>
        public bool                         LoopUVs             = false;

        /// <summary>
        /// Restricts tiling to PixelRect, given in texture pixels, instead of the whole texture.
        /// </summary>
        public bool                         UseCustomPixelRect  = false;
        public Rect                         PixelRect           = new Rect(0, 0, 0, 0);

		private     Vector2[]               _uvs                = null;
		
		public      Vector2                 UVScale
		{
			get {return _uvScale;}
			set {_uvScale = value; UpdateUVs();}
		}

        public      Vector2                 UVOffset
        {
            get { return _uvOffset; }
            set { _uvOffset = value; UpdateUVs(); }
        }

		/// <summary>
		/// World size of one texture copy: texture or pixel-rect size in pixels times the layer's
		/// camera scale.
		/// </summary>
		private     Vector2                 _textureToWorld     = Vector2.zero;
		/// <summary>
		/// Reciprocal of _textureToWorld, giving UV units per world unit; an axis falls back to 1
		/// when its size is zero, so the division never runs on zero.
		/// </summary>
		private     Vector2                 _unitsToUvs         = Vector2.zero;

        /// <summary>
        /// The custom pixel rect's corners in texture UVs, set only when UseCustomPixelRect is on;
        /// UpdateUVs maps each repeat onto them.
        /// </summary>
        private     Vector2                 _uvInsetMin;
        private     Vector2                 _uvInsetMax;


        protected override void Awake()
        {
            base.Awake();

            // Fixed size of four, matching the four corner entries of SpriteBase.FullUVs that
            // UpdateUVs reads.
            _uvs                    = new Vector2[4];
        }

        protected virtual void Start()
        {
            InitializeUVs();
        }

        public virtual void InitializeUVs()
		{
			Renderer renderer = this.renderer;
			if (this.renderer == null)
				return;
			
			Material material = this.renderer.sharedMaterial;
			if (material == null)
				return;
			
			Texture2D tex = material.mainTexture as Texture2D;
			if (tex == null)
				return;

            // With a custom rect, only the rect's pixel size sets the tile size, so a
            // 32-pixel-wide rect tiles every 32 pixels times scale.
            Vector2 texSize = UseCustomPixelRect ? PixelRect.Size() : tex.GetSize().Vector();
			// Falls back to a scale of 1 when no sprite database exists.
			float   scale   = SpriteDatabase.Current != null ? SpriteDatabase.Current.GetCameraSetting(this.Layer).Scale : 1.0f;
			
			_textureToWorld = texSize * scale;
			_unitsToUvs     = new Vector2(_textureToWorld.x > 0 ? 1.0f/_textureToWorld.x : 1.0f, _textureToWorld.y > 0 ? 1.0f/_textureToWorld.y : 1.0f);

            if (UseCustomPixelRect)
            {
                // Converts the pixel rect into normalized texture coordinates: a rect with x 32
                // and width 32 on a 128-pixel texture gives 0.25 to 0.5.
                _uvInsetMin = new Vector2(PixelRect.x / tex.width, PixelRect.y / tex.height);
                _uvInsetMax = new Vector2(PixelRect.xMax / tex.width, PixelRect.yMax / tex.height);
            }
			
            UpdateUVs();
		}

        public virtual void UpdateUVs()
        {
            // Reallocates in case UpdateUVs runs before Awake, for example from FromXml or a
            // property setter.
            if (_uvs == null || _uvs.Length != 4)
				_uvs        = new Vector2[4];
			
			if (UvsSetWidth)
				Width       = _textureToWorld.x;
			if (UvsSetHeight)
				Height      = _textureToWorld.y;

            if (LoopUVs)
            {
                _uvOffset.x = _uvOffset.x % 1.0f;
                _uvOffset.y = _uvOffset.y % 1.0f;
            }

            // Repeat count per axis: with a 64-pixel texture at scale 1, _unitsToUvs.x is 1/64, so
            // a Width of 128 and a _uvScale.x of 1 give 2 copies.
            float   offsetX = IgnoreX ? 1.0f : Width * _unitsToUvs.x * _uvScale.x;
            float   offsetY = IgnoreY ? 1.0f : Height * _unitsToUvs.y * _uvScale.y;

            for (int i = 0; i < 4; ++i)
			{
                Vector2        baseUV = SpriteBase.FullUVs[i];
                switch (i)
                {
                    // Each corner gets its own padding shift by index; the shifted corners are
                    // then scaled by the repeat count, so padding grows with the number of
                    // repeats.
                    case 0:
                        baseUV.x += _uvPadding.xMin;
                        baseUV.y -= _uvPadding.height;
					    break;
                    case 1:
                        baseUV.x += _uvPadding.xMin;
                        baseUV.y += _uvPadding.yMin;
					    break;
                    case 2:
                        baseUV.x -= _uvPadding.width;
                        baseUV.y += _uvPadding.yMin;
					    break;
                    case 3:
                        baseUV.x -= _uvPadding.width;
                        baseUV.y -= _uvPadding.height;
					    break;
                }
                // Offset is added after scaling, so it moves the pattern in texture copies rather
                // than in quad fractions.
                _uvs[i]        = new Vector2(baseUV.x * offsetX, baseUV.y * offsetY) + _uvOffset;
                // Linearly maps each UV into the pixel rect: with insets 0.25 and 0.5, a UV of 1
                // becomes 0.5 and a UV of 0 becomes 0.25.
                if (UseCustomPixelRect)
                    _uvs[i]    = new Vector2(_uvInsetMin.x + _uvs[i].x * (_uvInsetMax.x - _uvInsetMin.x), _uvInsetMin.y + _uvs[i].y * (_uvInsetMax.y - _uvInsetMin.y));
			}

            // Builds the mesh through the base class when it does not exist yet; the UVs are
            // written only if a mesh exists afterwards.
            if (_mesh == null)
                Setup();

            if (_mesh != null)
			    _mesh.uv    = _uvs;
		}
		
		public override void FromXml(XmlNode node)
		{
			_uvScale            = node.TryGetAttributeVector2 ("UvScale",    _uvScale);
            _uvOffset           = node.TryGetAttributeVector2 ("UvOffset",   _uvOffset);
			UvsSetWidth         = node.TryGetAttributeBool    ("UvsSetWidth",UvsSetWidth);
			UvsSetHeight        = node.TryGetAttributeBool    ("UvsSetHeight",UvsSetHeight);
			IgnoreX             = node.TryGetAttributeBool    ("IgnoreX",    IgnoreX);
			IgnoreY             = node.TryGetAttributeBool    ("IgnoreY",    IgnoreY);
			UseCustomPixelRect  = node.TryGetAttributeBool    ("UseCustomPixelRect", UseCustomPixelRect);
			// A missing PixelRect attribute resets the rect to zero instead of keeping the current
			// value, unlike the other attributes.
			PixelRect           = node.TryGetAttributeRect    ("PixelRect",  new Rect(0,0,0,0));
			
			// The base class reads its own attributes after this class's fields are set.
			base.FromXml(node);
			
			// Rebuilds the tile sizes and UVs from the freshly loaded values.
			InitializeUVs();
		}
		
		public override XmlNode ToXml()
		{
			// The base node is built first, and this class's attributes are added to it.
			XmlNode node        = base.ToXml();
			node.CreateAttribute("UvScale",    _uvScale);
			node.CreateAttribute("UvOffset",   _uvOffset);
			node.CreateAttribute("UvsSetWidth",UvsSetWidth);
			node.CreateAttribute("UvsSetHeight",UvsSetHeight);
			node.CreateAttribute("IgnoreX",    IgnoreX);
			node.CreateAttribute("IgnoreY",    IgnoreY);
			node.CreateAttribute("UseCustomPixelRect", UseCustomPixelRect);
			node.CreateAttribute("PixelRect",  PixelRect);
			return node;
		}		
	}
}
