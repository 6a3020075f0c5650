/*
 * Draws a sprite as a mesh quad whose material, size and UVs come from a SpriteType looked up in
 * the current SpriteDatabase. Setting a type, by name or by object, takes the type's static frame,
 * applies the sheet material for the current material index and caches the atlas size in world
 * units, creating the mesh first if it is missing. Every frame change goes through
 * SetFrameInternal, which refreshes UVs, then size, then vertices. When UseScissors is set, the
 * scissor rectangle crops both vertices and UVs. Cloning and XML loading copy or read the stored
 * settings first, then call SetType so the derived state is rebuilt.
 */
using System;
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Rect = UnityEngine.Rect;
using Color32 = UnityEngine.Color32;
using Vector3 = UnityEngine.Vector3;
using Hashtable = System.Collections.Hashtable;

namespace Rapid.Sprites
{
	[AddComponentMenu("Rapid/Sprites/Sprite")]
	public class Sprite : SpriteQuad, ISprite
	{
		/// <summary>
		/// Gates the warnings logged by SetType(string); while it is false, a missing database or
		/// an unknown type fails without any log.
		/// </summary>
		public static bool PrintWarnings = false;
		
		public static bool ValidId(string id)
		{
			return String.IsNullOrEmpty(id) == false;
		}

        /// <summary>
        /// Null until SetType runs, and RevertToStatic dereferences it without a check.
        /// </summary>
        protected SpriteType _spriteType = null;
		protected SpriteFrameReference _frame = SpriteFrameReference.Null;
        /// <summary>
        /// Allocated only while UseScissors is on; UpdateUVs sets it back to null when the flag is
        /// off, and the mesh then takes the frame's QuadUvs instead.
        /// </summary>
        protected Vector2[] _uvs = null;

		[HideInInspector][SerializeField] protected Vector2 _scale = Vector2.one;
		[SerializeField][HideInInspector] protected byte _materialIndex = 0;
		/// <summary>
		/// Read only when the UseScissors flag is set, by UpdateVertices, UpdateUVs and ToXml.
		/// </summary>
		[HideInInspector][SerializeField] protected Rect _scissors = new Rect(0.0f, 0.0f, 1.0f, 1.0f); // X, Y, W, H
		
		/// <summary>
		/// World size of the type's texture for the current Layer, set by SetType and
		/// CloneProperties; UpdateSize and SetSize multiply frame UV sizes by it.
		/// </summary>
		protected Vector2 _atlasScale = Vector2.one;

		public SpriteType SpriteType { get { return _spriteType; } set { SetType(value); } }

		public override SpriteFrameReference Frame
		{
			get
			{
				return _frame;
			}

			set
			{
				// An equal frame returns early and skips the UV, size and vertex rebuild.
				if (_frame == value) return;
				SetFrameInternal(value);
			}
		}

		public Vector2 Scale
		{
            get
            {
                return _scale;
            }

            set
            {
                // The size is recomputed before the quad, because the vertices are built from the
                // size.
                _scale = value;
                UpdateSize();
                UpdateQuad();
            }
		}

		public byte MaterialIndex
		{
			get
			{
				return _materialIndex;
			}

			set
			{
				if (value == _materialIndex) return;
				_materialIndex = value;
				// Without a type there is no sheet to take a material from; the index is kept and
				// applied by the next SetType.
				if (_spriteType != null) SetMaterial(_spriteType.Sheet.GetMaterial(_materialIndex));
			}
		}

		/// <summary>
		/// Pixel size of the current frame, or zero when there is none, instead of the texture size
		/// the base class reports.
		/// </summary>
		public override Point2 SizePixels { get { return _frame.IsNull ? Point2.Zero : _frame.PixelRect.Size; } }
		/// <summary>
		/// World size of the type's static frame on this layer, without Scale; when there is no
		/// type, it falls back to the current Size2.
		/// </summary>
		public Vector2 OriginalSize { get { return _spriteType != null ? _spriteType.StaticFrame.GetSizeWorld(Layer) : Size2; } }

		public Rect Scissors
		{
			get
			{
				return _scissors;
			}

			set
			{
				_scissors = value;
				UpdateQuad();
			}
		}

		public void SetScissorsMinMax(Vector2 min, Vector2 max)
		{
			// Setting min and then max leaves exactly the two given corners, because each Rect
			// setter keeps the opposite edges where they are.
			_scissors.min = min;
			_scissors.max = max;
			UpdateQuad();
		}

		public void SetScissorsX(float min, float max)
		{
			_scissors.xMin = min;
			_scissors.xMax = max;
			UpdateQuad();
		}

		public void SetScissorsY(float min, float max)
		{
			_scissors.yMin = min;
			_scissors.yMax = max;
			UpdateQuad();
		}

		public override void Setup()
		{
			// The flags are set before base.Setup so that the new mesh is given UV and colour
			// arrays.
			SetFlags(SpriteFlags.AssignUVs | SpriteFlags.AssignColors, true);
			base.Setup();
			// When SetType runs before the mesh exists, it has already stored _frame, so the new
			// mesh gets the frame's UVs here.
			if (!_frame.IsNull) _mesh.uv = _frame.QuadUvs;
		}

		public virtual bool SetType(string type)
		{
			// Returns false and leaves the sprite unchanged for a null or empty name, a missing
			// database or an unknown type.
			if (String.IsNullOrEmpty(type)) return false;

			if (SpriteDatabase.Current == null)
			{
                if (PrintWarnings) Debug.LogWarning("No SpriteDatabase is setup.");
				return false;
			}

			SpriteType ft = SpriteDatabase.Current.FindSprite(type);
			if (ft == null)
			{
                if (PrintWarnings) Debug.LogWarning("Couldn't find sprite of type \"" + type + "\"");
			}

			else
			{
				SetType(ft);
			}

			return ft != null;
		}

		public virtual void SetType(SpriteType type)
		{
            if (type == null)
            {
                throw new Exception("Can't set null type.");
            }

			_spriteType = type;

			// Stored before the Setup call below, so that Setup can put this frame's UVs on a
			// freshly created mesh.
			_frame = _spriteType.StaticFrame;

			SetMaterial(_spriteType.Sheet.GetMaterial(_materialIndex));
            renderer.castShadows = GetFlags(SpriteFlags.CastShadows);
            renderer.receiveShadows = GetFlags(SpriteFlags.ReceiveShadows);

			// Must come before RevertToStatic, because UpdateSize uses the atlas scale.
			_atlasScale = _spriteType.GetTextureSizeWorld(Layer);

			// Lets SetType run before Awake; Setup returns early when a mesh already exists.
			if (_mesh == null) Setup();
			RevertToStatic();
		}

		public override void OnCreated(Unity.ICloneable source)
		{
            base.OnCreated(source);
			if (source == null) return;
			Sprite srcs = source as Sprite;
			if (srcs != null && srcs.SpriteType != null)
			{
				SetType(srcs.SpriteType);
			}
		}

		public override void Clone(Unity.ICloneable source)
		{
            base.Clone(source);
			Sprite srcs = source as Sprite;
			if (srcs != null && srcs.SpriteType != null)
			{
				SetType(srcs.SpriteType);
			} 
		}

        public override void OnCloned()
        {
            // Running SetType again rebuilds the material, atlas scale and mesh from the copied
            // type.
            if (_spriteType != null) SetType(_spriteType);
        }

        public override void CloneProperties(ISprite other)
        {
            var srcs = other as Sprite;
            if (srcs != null)
            {
                if (_renderer == null) _renderer = this.GetOrAddComponent<MeshRenderer>();
                _spriteType = srcs._spriteType;
                if (_spriteType != null)
                {
                    _materialIndex = srcs._materialIndex; // set the index before we set the property, so the property gets the proper material
                    if (_spriteType != null) SetMaterial(_spriteType.Sheet.GetMaterial(_materialIndex));
                    _scissors = srcs._scissors;
                    _scale = srcs._scale;
                    // The layer is taken from the source, so the atlas scale matches the source
                    // sprite's layer.
                    _atlasScale = _spriteType.GetTextureSizeWorld(other.Layer);
                }
                else if (srcs._renderer != null) SetMaterial(srcs.Material);
            }
            base.CloneProperties(other);
        }

        // Resizes by setting the greatest side to the specified dimension
        public void SetSize(float max)
        {
            // Keeps the aspect ratio: a=2, b=1 and max=4 give scale=2, so the size becomes 4×2.
            float a = _atlasScale.x * _frame.UvSize.x * _scale.x;
            float b = _atlasScale.y * _frame.UvSize.y * _scale.y;
            float scale = 1.0f / Mathr.Max(a, b) * max;
            SetSize(a * scale, b * scale);
        }
		
		public void SetMaterial(Material m)
		{
            if (_renderer == null) CacheComponents();
			_renderer.sharedMaterial = m;
		}

		public Material Material
		{
			get
			{
				return _renderer.sharedMaterial;
			}
		}

		public void RevertToStatic()
		{
			// Fails if no type has been set, since it reads the type's static frame.
			SetFrameInternal(_spriteType.StaticFrame);
		}

		internal void SetFrameInternal(SpriteFrameReference f)
		{
			_frame = f;
			// A null frame only collapses the quad; the UVs and the size keep their last values.
			if (_frame.IsNull)
			{
				UpdateQuad();
			}
			else
			{
				UpdateUVs();
                UpdateSize();
                UpdateQuad();
			}
		}

        public override void UpdateAnimatedProperties()
        {
            if (!_frame.IsNull) UpdateSize();
            UpdateQuad();
        }

        public virtual void UpdateSize()
		{
            // When FixedSize is set, any size the caller assigned is kept.
            if (FixedSize) return;
			// For example, an atlas 10 units wide, a frame UV width of 0.25 and a scale of 2 give
			// a width of 5.
			_size.x = _atlasScale.x * _frame.UvSize.x * _scale.x;
			_size.y = _atlasScale.y * _frame.UvSize.y * _scale.y;
        }

        public override void UpdateQuad()
		{
            if (_mesh == null) return;
            if (_frame.IsNull)
			{
                // All four corners move onto vertex 0, so the quad has no area and draws nothing
                // while the renderer stays enabled.
                _vertices[1] = _vertices[0];
                _vertices[2] = _vertices[0];
                _vertices[3] = _vertices[0];
				_mesh.vertices = _vertices;
            }
            else
            {
                UpdateVertices();
            }
			_mesh.RecalculateBounds();
		}

		protected virtual void UpdateVertices()
		{
			// With scissors, the sheet's frame list clips both the edges and the UVs to _scissors,
			// so the UVs are rewritten on every vertex update; without scissors, only the vertices
			// change.
			if ((_flags & SpriteFlags.UseScissors) == SpriteFlags.UseScissors)
			{
				_frame.Sheet.Frames.CalculateEdges(_frame.Index, _flags, Size2, _scissors, out _min, out _max);
				// Unlike the base quad, which passes 0, the sheet's ZSkew is used here.
				AssignVertices(_vertices, _offset, ref _min, ref _max, _frame.Sheet.ZSkew);
				_mesh.vertices = _vertices;
                if (_uvs == null) _uvs = new Vector2[4];
                _frame.Sheet.Frames.AssignUvs(_frame.Index, _uvs, _scissors);
				_mesh.uv = _uvs;
			}
			else
			{
				_frame.Sheet.Frames.CalculateEdges(_frame.Index, _flags, Size2, out _min, out _max);
				AssignVertices(_vertices, _offset, ref _min, ref _max, _frame.Sheet.ZSkew);
				_mesh.vertices = _vertices;
			}
		}

		protected virtual void UpdateUVs()
		{
			if ((_flags & SpriteFlags.UseScissors) == SpriteFlags.UseScissors)
			{
                if (_uvs == null) _uvs = new Vector2[4];
                _frame.Sheet.Frames.AssignUvs(_frame.Index, _uvs, _scissors);
				_mesh.uv = _uvs;
			}
			else
			{
                _uvs = null;
				_mesh.uv = _frame.QuadUvs;
			}
		}

        public override Xml.XmlNode ToXml()
        {
            var n = SaveBaseSettings();
            n.Name = "Sprite";
            // Writes an empty name when there is no type; on load, SetType("") then returns false.
            n.CreateAttribute("Sprite", _spriteType != null ? _spriteType.Name : "");
            n.CreateAttribute("Scale").SetVector2(_scale);
            n.CreateAttribute("Material", _materialIndex);
            if (GetFlags(SpriteFlags.UseScissors)) n.CreateAttribute("Scissors", _scissors);
            return n;
        }

        public override void FromXml(Xml.XmlNode node)
        {
            var ss = node.TryGetAttribute("Sprite");
            // Without a Sprite attribute nothing is read at all, including the base settings.
            if (ss == null) return;
            var p = node.TryGetAttribute("Scale");
            if (p != null) _scale = p.GetVector2();
            p = node.TryGetAttribute("Material");
            if (p != null) _materialIndex = p.TryGetByte(0);
            p = node.TryGetAttribute("Scissors");
            if (p != null) _scissors = p.GetRect();
            // SetType runs after scale, material index and scissors are read, so the material and
            // size it builds use the loaded values.
            SetType(ss.Value);
            ReadBaseSettings(node);
        }
    }
}
