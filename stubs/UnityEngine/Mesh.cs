// Stand-in for the Unity engine (UnityEngine): Mesh, keeping its arrays (copied in and out, as Unity does). Only the members the project's code calls.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Color32[] _colors32 = new Color32[0];
		int[] _triangles = new int[0];

		public Mesh() { }

		public Bounds bounds { get; set; }
		public int vertexCount { get { return _vertices.Length; } }

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = Copy(value); } }
		public Color32[] colors32 { get { return (Color32[])_colors32.Clone(); } set { _colors32 = Copy(value); } }
		/// <summary>
		/// Unity refuses a triangle array whose length is not a multiple of three or that points
		/// past the vertex array. This stub stores any array, and a bad index only fails later in
		/// RecalculateNormals.
		/// </summary>
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = Copy(value); } }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_colors32 = new Color32[0];
			_triangles = new int[0];
			bounds = default(Bounds);
		}

		/// <summary>
		/// The body is empty. In Unity this call only tells the renderer the mesh will change often
		/// and leaves the arrays alone, so nothing here depends on it.
		/// </summary>
		public void MarkDynamic() { }

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = default(Bounds);
				return;
			}
			Vector3 mn = _vertices[0], mx = _vertices[0];
			foreach (Vector3 v in _vertices)
			{
				mn = Vector3.Min(mn, v);
				mx = Vector3.Max(mx, v);
			}
			Bounds b = new Bounds();
			b.SetMinMax(mn, mx);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] += f;
				n[b] += f;
				n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}
	}
}
