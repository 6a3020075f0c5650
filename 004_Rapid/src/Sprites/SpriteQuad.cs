/*
 * Renders a four-vertex quad through a MeshRenderer and MeshFilter, using a dynamic mesh the
 * component creates itself, and places its corners from the size, anchor flags and offset. Setup
 * builds that mesh once; it reuses vertices, normals and, with AssignUVs, UVs from the filter's
 * existing mesh when each has exactly four entries, and otherwise uses defaults. Tint, Opacity and
 * Colors keep a per-vertex colour array and write it to the mesh whenever a mesh exists. Awake and
 * TryInitialize call Setup and then UpdateQuad, which recomputes the _min/_max corners that
 * Bounds2 reads. XML saving adds the material name, and loading looks it up in the
 * ResourceDatabase.
 */
using System;
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;
using Color32 = UnityEngine.Color32;
using Vector3 = UnityEngine.Vector3;
using Hashtable = System.Collections.Hashtable;
namespace Rapid.Sprites
{
    [ExecuteInEditMode]
    [AddComponentMenu("Rapid/Sprites/Sprite Quad")]
    public class SpriteQuad : SpriteBase, ISpriteQuad
    {
        /// <summary>
        /// Returns a new value on every call, so callers can change the result freely.
        /// </summary>
        public static Color32 White() { return new Color32(255, 255, 255, 255); }
        public static Color32[] DefaultColors() { return new[] { White(), White(), White(), White() }; }

        /// <summary>
        /// The corners are ordered bottom-left, top-left, top-right, bottom-right, around the
        /// origin.
        /// </summary>
        public static Vector3[] DefaultVerticies()
        {
            return new[]
                {
                    new Vector3(-0.5f, -0.5f),
                    new Vector3(-0.5f, 0.5f),
                    new Vector3(0.5f, 0.5f),
                    new Vector3(0.5f, -0.5f)
                };
        }

        protected MeshFilter _meshFilter = null;
        protected Mesh _mesh = null;
        protected MeshRenderer _renderer = null;
        protected Color32[] _colors = null;
        protected Vector3[] _vertices = null;

        /// <summary>
        /// Corners relative to the position, written by UpdateQuad; Bounds2 adds Position2 to them.
        /// </summary>
        protected Vector2 _min = Vector2.zero;
        protected Vector2 _max = Vector2.zero;

        /// <summary>
        /// Finds or adds the MeshRenderer on first use and caches it.
        /// </summary>
        public override Renderer renderer { get { if (_renderer == null) _renderer = this.GetOrAddComponent<MeshRenderer>(); return _renderer; } }

        /// <summary>
        /// Reads _renderer directly, so components must already be cached.
        /// </summary>
        public override bool RenderEnabled { get { return _renderer.enabled; } set { _renderer.enabled = value; } }
        public override bool IsVisible { get { return _renderer.isVisible; } }

        /// <summary>
        /// A plain quad has no frame, so it reports Null and any attempt to set one throws.
        /// </summary>
        public override SpriteFrameReference Frame { get { return SpriteFrameReference.Null; } set { throw new NotSupportedException(); } }
        public override Mesh Mesh { get { return _mesh; } }
        
        public override Aabb2 Bounds2 { get { Vector2 pos = Position2; return new Aabb2(pos + _min, pos + _max); } }
        
        public Vector2 QuadMin { get { return _min; } }
        public Vector2 QuadMax { get { return _max; } }

        /// <summary>
        /// Size of the material's main texture, or zero if the renderer, material or texture is
        /// missing.
        /// </summary>
        public virtual Point2 SizePixels { get { var r = renderer; return r != null && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null ? r.sharedMaterial.mainTexture.GetSize() : Point2.Zero; } }

        public override Color32 Tint
        {
            get
            {
                if (_colors == null || _colors.Length == 0)
                {
                    // With AssignColors on, reading the tint creates and stores a white colour
                    // array; otherwise white is returned and nothing is stored.
                    if (GetFlags(SpriteFlags.AssignColors)) _colors = new[] { White(), White(), White(), White() };
                    else return White();
                }
                return _colors[0];
            }

            set
            {
                if (_colors == null)
                {
                    // The first assignment turns on AssignColors, so later Setup calls keep
                    // writing colours to the mesh.
                    SetFlags(SpriteFlags.AssignColors, true);
                    _colors = new[] { value, value, value, value };
                }
                for (var i = 0; i < _colors.Length; ++i) _colors[i] = value;
                // Without a mesh the colours are only stored, and Setup applies them when it
                // builds the mesh.
                if (_mesh == null) return;
                _mesh.colors32 = _colors;
            }
        }

        public override byte Opacity
        {
            get
            {
                // The alpha of vertex 0 stands for the whole quad, and 255 is reported when no
                // colour array exists.
                return _colors != null ? _colors[0].a : (byte)255;
            }

            set
            {
                if (_colors == null)
                {
                    SetFlags(SpriteFlags.AssignColors, true);
                    _colors = new[] { White(), White(), White(), White() };
                }
                for (var i = 0; i < _colors.Length; ++i)
                {
                    Color32 c = _colors[i];
                    c.a = value;
                    _colors[i] = c;
                }
                if (_mesh == null) return;
                _mesh.colors32 = _colors;
            }
        }

        public Color32[] Colors
        {
            get
            {
                return _colors;
            }

            set
            {
                // Assigning null turns AssignColors off, so Setup clears the mesh colours.
                SetFlags(SpriteFlags.AssignColors, value != null);
                _colors = value;
                if (_mesh == null) return;
                _mesh.colors32 = _colors;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (_meshFilter == null || _mesh == null) Setup();
            UpdateQuad();
        }

        public override bool TryInitialize()
        {
            if (_meshFilter == null || _mesh == null) Setup();
            UpdateQuad();
            // True only when both the filter and the mesh exist after the attempt.
            return _meshFilter != null && _mesh != null;
        }

        public override void CacheComponents()
        {
            base.CacheComponents();
            _renderer = this.GetOrAddComponent<MeshRenderer>();
            _meshFilter = this.GetOrAddComponent<MeshFilter>();
        }

        public override void Setup()
        {
            // Runs only while there is no mesh, so the calls from Awake, TryInitialize and Clone
            // create it at most once.
            if (_mesh != null) return;
            base.Setup();
            if (_cache == null || _renderer == null || _meshFilter == null) CacheComponents();
            // sharedMesh is only read here, so no per-instance copy is made and the asset is left
            // alone.
            var oldmesh = _meshFilter.sharedMesh;

            _mesh = new Mesh();
            _mesh.MarkDynamic();
            Vector2[] uv = null;
            Vector3[] normals = null;
            if (oldmesh != null)
            {
                _vertices = oldmesh.vertices;
                normals = oldmesh.normals;
                if (GetFlags(SpriteFlags.AssignUVs)) uv = oldmesh.uv;
            }
            // Inherited vertices are used only if there are exactly four of them.
            if (_vertices == null || _vertices.Length != 4) _vertices = DefaultVerticies();

            _mesh.vertices = _vertices;
            // Normals are handled the same way: the inherited ones are used only when there are
            // four of them, otherwise QuadNormals is used.
            _mesh.normals = normals != null && normals.Length == 4 ? normals : QuadNormals();

            // Triangles are set after the vertices, because Unity rejects triangle indices that
            // point past the current vertex count.
            UpdateWinding();
            if (GetFlags(SpriteFlags.AssignUVs))
            {
                if (uv == null || uv.Length != 4) uv = FullUVs;
            }
            else uv = null;
            _mesh.uv = uv;

            if (GetFlags(SpriteFlags.AssignColors))
            {
                if (_colors == null)
                {
                    _colors = DefaultColors();
                }
                _mesh.colors32 = _colors;
            }
            else
            {
                // Dropping the array keeps Tint and Opacity from reporting stale colours while
                // AssignColors is off.
                _colors = null;
                _mesh.colors32 = null;
            }
            // The assigned mesh is the new one made above, so play mode never writes to a shared
            // asset mesh.
            if (Application.isPlaying) _meshFilter.mesh = _mesh;
            else _meshFilter.sharedMesh = _mesh;
        }

        public override void Clone(Unity.ICloneable other)
        {
            Setup();
            base.Clone(other);
        }

        public override void EditorInitialize()
        {
            TryInitialize();
        }

        public virtual void UpdateAnimatedProperties()
        {
            UpdateQuad();
        }

        public override void UpdateWinding()
        {
            _mesh.triangles = ClockwiseWinding ? ClockwiseQuadTris : CounterClockwiseQuadTris;
        }

        public override void UpdateQuad()
        {
            if (_mesh == null) return;
            if ((_flags & SpriteFlags.AnchorImageCenter) == SpriteFlags.AnchorImageCenter)
            {
                // Centre anchoring: a size of 4×2 gives _min (-2,-1) and _max (2,1).
                _max = _size * 0.5f;
                _min = -_max;
            }
            else GetAnchorOffset(_flags, _size, out _min, out _max);
            // A z-skew of 0 keeps the quad flat; Sprite passes the sheet's skew instead.
            AssignVertices(_vertices, _offset, ref _min, ref _max, 0f);
            _mesh.vertices = _vertices;
            _mesh.RecalculateBounds();
        }

        public override Xml.XmlNode ToXml()
        {
            var n = base.ToXml();
            n.Name = "SpriteQuad";
            if (renderer.sharedMaterial != null) n.CreateAttribute("Material", renderer.sharedMaterial.name);
            return n;
        }

        public override void FromXml(Xml.XmlNode node)
        {
            base.FromXml(node);
            var m = node.TryGetAttribute("Material");
            if (m != null)
            {
                Material mm = ResourceDatabase.Current.TryFindMaterial(m.Value);
                // A name that is not found leaves the current material in place.
                if (mm != null) renderer.sharedMaterial = mm;
            }
        }
    }
}
