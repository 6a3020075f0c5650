/*
 * Builds and maintains a nine-slice quad: a 36-vertex mesh of nine quads whose corner cells keep
 * the grid's scaled border widths while the edge and centre cells stretch to fill Size2. Setup
 * creates the dynamic mesh and its vertex, normal, uv and colour arrays. UpdateMesh rewrites
 * positions, UpdateUvs asks the Scale9Grid for texture coordinates, and UpdateTint fills the
 * vertex colours. Each Update method calls Setup first when the mesh is missing, so they also work
 * if called before Awake. Start runs all three once so serialized settings reach the new mesh.
 */
using UnityEngine;
using Rapid;
using Rapid.Xml;
using Rapid.IO;
using Rapid.Unity;

namespace Rapid.Sprites
{
	[AddComponentMenu("Rapid/Sprites/Scale 9 Quad")]
	public class Scale9Quad : ComponentExtended, IObject2D
	{
		/// <summary>
		/// Outer width and height in local units, before the edge expansion is added.
		/// </summary>
		[SerializeField] private Vector2 _size = new Vector2(10f,10f);
		/// <summary>
		/// Chooses which point of the rectangle sits at the local origin; Flip mirrors it
		/// horizontally.
		/// </summary>
		[SerializeField] private RectangleAnchor2 _anchor = RectangleAnchor2.Center;
		[SerializeField] private float _z = 0f;
		[SerializeField] private Color32 _tint = new Color32(255,255,255,255);
		/// <summary>
		/// Multiplies the grid's border widths (x for left/right, y for bottom/top), so 2 doubles
		/// the corner cells without changing Size2.
		/// </summary>
		[SerializeField] private Vector2 _edgeScale = Vector2.one;
		/// <summary>
		/// Added to the min and max corners after anchoring; a negative min or positive max grows
		/// the quad outward.
		/// </summary>
		[SerializeField] private Vector2 _edgeExpandMin = Vector2.zero;
		[SerializeField] private Vector2 _edgeExpandMax = Vector2.zero;
		/// <summary>
		/// When set, UpdateMesh shifts the whole rectangle by the scaled border width on the
		/// anchored side or sides.
		/// </summary>
		[SerializeField] private bool _anchorInside = false;
		/// <summary>
		/// Collapses the centre cell to a single point so only the frame is drawn.
		/// </summary>
		[SerializeField] private bool _hideCenter = false;
		[SerializeField] private Scale9Grid _grid; 
		/// <summary>
		/// Local bounds from the last UpdateMesh, read by Bounds2.
		/// </summary>
		private Vector2 _min = Vector2.zero;
		private Vector2 _max = Vector2.zero;
		/// <summary>
		/// Per-vertex buffers kept between updates and reassigned to the mesh; each holds 36
		/// entries once Setup has run.
		/// </summary>
		protected Vector2[] _uvs = null;
        protected Vector3[] _vertices = null;
        protected Color32[] _colors = null;

        protected MeshFilter _meshFilter = null;
        protected Mesh _mesh = null;
        protected MeshRenderer _renderer = null;

		public Scale9Grid Grid
		{
			get { return _grid; }
			set 
			{
				 _grid = value;

				// A null grid is stored but leaves the mesh and material as they are.
				if(_grid == null) return;

				Renderer r = renderer;
				// The material is replaced only when the renderer already has one.
				if(r != null && r.sharedMaterial != null) r.sharedMaterial = _grid.Material;
				// Both positions and UVs depend on the grid's borders and texture, so both are
				// rebuilt.
				UpdateMesh();
				UpdateUvs();
			}
		}

		/// <summary>
		/// Offsets the local min/max from UpdateMesh by the 2D position; these stay at zero until
		/// UpdateMesh has run with a grid.
		/// </summary>
		public override Rapid.Unity.Aabb2 Bounds2 {
            get {
                Vector2 min = Position2;
                return new Rapid.Unity.Aabb2(min + _min, min + _max); 
            }
        }

		/// <summary>
		/// Size setters rebuild positions only; UVs do not depend on size.
		/// </summary>
		public Vector2 Size2 {
			get { return _size; }
			set 
			{
				 _size = value; 
				 UpdateMesh();
			}
		}

		public float Width
		{
			get { return _size.x; }
			set 
			{
				 _size.x = value; 
				 UpdateMesh();
			}
		}

		public float Height
		{
			get { return _size.y; }
			set 
			{
				 _size.y = value; 
				 UpdateMesh();
			}
		}

		public Vector2 EdgeScale {
			get { return _edgeScale; }
			set 
			{
				 _edgeScale = value;
				 UpdateMesh();
			}
		}

		public Color32 Tint
		{
			// Reads the first vertex colour, not _tint, so before Setup it reports opaque white.
			get { return _colors != null ? _colors[0] : new Color32(255,255,255,255); }
			set 
			{
				 _tint = value; 
				 UpdateTint();
				}
		}

		public byte Opacity
		{
			get { return _colors != null ? _colors[0].a : (byte)255; }
			set 
			{
				// Reads the current colour, changes only its alpha and writes it back through
				// Tint, which repaints every vertex.
				Color32 tint = Tint;
				tint.a = value;
				Tint = tint;
			}
		} // same as Tint.a

		public float OpacityPercent 
		{
			get { return Opacity * Mathr.ByteToPercent; }
			// Clamped to 0..1, then truncated by the cast, so 0.5 gives 127.
			set { Opacity = (byte)(Mathr.Clamp01(value) * 255); }
		}

		protected override void Awake () {
			base.Awake ();
			Setup();
		}
		
		/// <summary>
		/// Runs after Awake's Setup, pushing serialized size, UVs and tint into the new mesh.
		/// </summary>
		void Start() {
			UpdateMesh();
			UpdateUvs();
			UpdateTint();
		}

		public void Flip() {
			// Only changes the anchor; the geometry moves on the next UpdateMesh.
			_anchor = AnchorHelper.GetFlippedHorizontal(_anchor);
		}
		
		public void UpdateTint() {
			// Setup also reallocates the colour array when its length no longer matches the vertex
			// count.
			if (_mesh == null || _colors == null || _colors.Length != _vertices.Length) Setup();
			for (var i = 0; i < _colors.Length; i++) _colors[i] = _tint;
			_mesh.colors32 = _colors;
		}
		
		public void UpdateUvs() {
            // Without a texture the existing uvs are left untouched.
            if (_grid == null || _grid.Texture == null) return;
            if (_mesh == null) Setup();

            // AssignAllUvs fills the array by index, so its layout has to match the vertex order
            // written in UpdateMesh.
            _grid.AssignAllUvs(_uvs);
            _mesh.uv = _uvs;
        }

		public void UpdateMesh() {
			// Nothing is built without a grid, because the corner sizes come from its borders.
			if(_grid == null) return;
			if (_mesh == null) Setup();
			Vector2 size = _size;
			// The rectangle is placed relative to the local origin; world placement comes from the
			// transform.
			Vector2 anchorPoint = Vector2.zero;
			
			float minX, maxX, minY, maxY;
			AnchorHelper.GetRectMinMax(_anchor, anchorPoint.x, anchorPoint.y, size.x, size.y, out minX, out maxX, out minY, out maxY);

			minX += _edgeExpandMin.x;
			minY += _edgeExpandMin.y;
			maxX += _edgeExpandMax.x;
			maxY += _edgeExpandMax.y;

			// Per-layer camera scale from SpriteDatabase, left at 1 when there is no database or
			// setting; it multiplies the border widths.
			float scale = 1.0f;
			if(SpriteDatabase.Current != null) {
				SpriteCameraSetting setting = SpriteDatabase.Current.GetCameraSetting(Layer);
				if(setting != null) scale = setting.Scale;
			}

			// Scaled border widths in local units; a left border of 2 with scale 1 and EdgeScale.x
			// 1.5 gives xmin 3.
			float xmin = _grid.Borders.xMin * scale * _edgeScale.x;
			float xmax = _grid.Borders.xMax * scale * _edgeScale.x;
			float ymin = _grid.Borders.yMin * scale * _edgeScale.y;
			float ymax = _grid.Borders.yMax * scale * _edgeScale.y;
			
			if(_anchorInside) {
				if(AnchorHelper.IsLeft(_anchor)) {
					minX -= xmin;
					maxX -= xmin;
				} else if(AnchorHelper.IsRight(_anchor)) {
					minX += xmax;
					maxX += xmax;
				}

				if(AnchorHelper.IsBottom(_anchor)) {
					minY -= ymin;
					maxY -= ymin;
				} else if(AnchorHelper.IsTop(_anchor)) {
					minY += ymax;
					maxY += ymax;
				}
			}

			// x1, x2, y1 and y2 are the inner grid lines; with minX -5 and xmin 3, x1 is -2. If
			// the borders add up to more than the size, x1 passes x2 and the middle cells invert.
			float x1 = minX + xmin;
			float x2 = maxX - xmax;
			float y1 = minY + ymin;
			float y2 = maxY - ymax;
			
			minX = x1 - xmin;
			maxX = x2 + xmax;
			minY = y1 - ymin;
			maxY = y2 + ymax;
			
			_min.x = minX; _min.y = minY;
			_max.x = maxX; _max.y = maxY;

			// Nine quads of four vertices each, rows from bottom to top and cells from left to
			// right; inside each quad the order is bottom-left, bottom-right, top-left, top-right.
			_vertices[0] = new Vector3(minX, minY, _z);
			_vertices[1] = new Vector3(x1, minY, _z);
			_vertices[2] = new Vector3(minX, y1, _z);
			_vertices[3] = new Vector3(x1, y1, _z);

			_vertices[4] = new Vector3(x1, minY, _z);
			_vertices[5] = new Vector3(x2, minY, _z);
			_vertices[6] = new Vector3(x1, y1, _z);
			_vertices[7] = new Vector3(x2, y1, _z);

			_vertices[8] = new Vector3(x2, minY, _z);
			_vertices[9] = new Vector3(maxX, minY, _z);
			_vertices[10] = new Vector3(x2, y1, _z);
			_vertices[11] = new Vector3(maxX, y1, _z);

			_vertices[12] = new Vector3(minX, y1, _z);
			_vertices[13] = new Vector3(x1, y1, _z);
			_vertices[14] = new Vector3(minX, y2, _z);
			_vertices[15] = new Vector3(x1, y2, _z);

			// The centre quad is indices 16-19; sharing one point gives it zero area while the
			// 36-vertex layout stays intact.
			if(_hideCenter) {
				// move out of sight center part
				_vertices[16] = new Vector3(x1, y1, _z);
				_vertices[17] = new Vector3(x1, y1, _z);
				_vertices[18] = new Vector3(x1, y1, _z);
				_vertices[19] = new Vector3(x1, y1, _z);
			} else {
				_vertices[16] = new Vector3(x1, y1, _z);
				_vertices[17] = new Vector3(x2, y1, _z);
				_vertices[18] = new Vector3(x1, y2, _z);
				_vertices[19] = new Vector3(x2, y2, _z);
			}

			_vertices[20] = new Vector3(x2, y1, _z);
			_vertices[21] = new Vector3(maxX, y1, _z);
			_vertices[22] = new Vector3(x2, y2, _z);
			_vertices[23] = new Vector3(maxX, y2, _z);

			_vertices[24] = new Vector3(minX, y2, _z);
			_vertices[25] = new Vector3(x1, y2, _z);
			_vertices[26] = new Vector3(minX, maxY, _z);
			_vertices[27] = new Vector3(x1, maxY, _z);

			_vertices[28] = new Vector3(x1, y2, _z);
			_vertices[29] = new Vector3(x2, y2, _z);
			_vertices[30] = new Vector3(x1, maxY, _z);
			_vertices[31] = new Vector3(x2, maxY, _z);

			_vertices[32] = new Vector3(x2, y2, _z);
			_vertices[33] = new Vector3(maxX, y2, _z);
			_vertices[34] = new Vector3(x2, maxY, _z);
			_vertices[35] = new Vector3(maxX, maxY, _z);

			_mesh.vertices = _vertices;
			// Bounds are recalculated so culling follows the new extent.
			_mesh.RecalculateBounds();
		}

		public override void CacheComponents() {
			base.CacheComponents ();
			// Adds the renderer and filter when missing, so Setup has a filter to read and write.
			_renderer = this.GetOrAddComponent<MeshRenderer>();
			_meshFilter = this.GetOrAddComponent<MeshFilter>();
		}

		public void Setup() {
			if(_cache == null) CacheComponents();
            if(_grid != null) {
                Renderer rdr = renderer;
                if (rdr != null) rdr.sharedMaterial = _grid.Material;
            }

			// sharedMesh is only read here, so no per-instance copy is made and leaked.
			Mesh origMesh = _meshFilter.sharedMesh;
            // A fresh dynamic mesh is made on every Setup; any existing shared mesh only seeds its
            // vertices, normals and uvs.
            _mesh = new Mesh();
            _mesh.MarkDynamic();
            if(origMesh != null) { 
                _vertices = _mesh.vertices = origMesh.vertices; 
                _mesh.normals = origMesh.normals; 
                _mesh.uv = origMesh.uv; 
            }

            // The layout needs exactly 36 vertices; a seed mesh of another size is discarded.
            if(_vertices == null || _vertices.Length != 36) _vertices = new Vector3[36];
			_mesh.vertices = _vertices;
			// Missing or mismatched normals are filled with -Vector3.forward.
			if (_mesh.normals == null || _mesh.normals.Length != _vertices.Length) _mesh.normals = Scale9Grid.CreateVectors(_vertices.Length, -Vector3.forward);
			if(_uvs == null || _uvs.Length != _vertices.Length) _uvs = new Vector2[_vertices.Length];
			if(_colors == null || _colors.Length != _vertices.Length) _colors = Scale9Grid.CreateColors(_vertices.Length, _tint);

			_mesh.colors32 = _colors;
			// Index buffer for nine quads from Scale9Grid, matching the four-vertices-per-quad
			// layout.
			_mesh.triangles = Scale9Grid.CreateQuadTriangles(9);

            // In play mode the filter's instance mesh is set; in the editor the shared mesh is set
            // instead.
            if (Application.isPlaying) _meshFilter.mesh = _mesh;
			else _meshFilter.sharedMesh = _mesh;
		}
	}
}
