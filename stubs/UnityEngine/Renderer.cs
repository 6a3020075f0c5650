// Stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, SpriteRenderer, MeshFilter. Nothing is drawn; the values are kept. Only the members the project's code calls.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _shared;
		bool _instanced;

		internal override void AfterClone() { _instanced = false; }

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return _shared; }
			set { _shared = value; _instanced = false; }
		}

		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!_instanced)
				{
					_shared = _shared != null ? new Material(_shared) { name = _shared.name + " (Instance)" } : new Material(Shader.Find("Diffuse"));
					_instanced = true;
				}
				return _shared;
			}
			set { _shared = value; _instanced = true; }
		}

		public Material[] materials
		{
			get { return new[] { material }; }
			set { material = value != null && value.Length > 0 ? value[0] : null; }
		}

		internal virtual Bounds LocalBounds()
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : default(Bounds);
		}

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 w = m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
					b.SetMinMax(Vector3.Min(b.min, w), Vector3.Max(b.max, w));
				}
				return b;
			}
		}

		// Visible when enabled, active and inside the view of an enabled camera.
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera cam in Camera.allCameras)
				{
					if ((cam.cullingMask & (1 << gameObject.layer)) == 0) continue;
					Vector3 mn = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), mx = -mn;
					for (int i = 0; i < 8; i++)
					{
						Vector3 v = cam.WorldToViewportPoint(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z));
						mn = Vector3.Min(mn, v);
						mx = Vector3.Max(mx, v);
					}
					if (mx.x >= 0f && mn.x <= 1f && mx.y >= 0f && mn.y <= 1f && mx.z >= cam.nearClipPlane && mn.z <= cam.farClipPlane) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override Bounds LocalBounds() { return sprite == null ? default(Bounds) : sprite.bounds; }
	}

	public sealed class MeshFilter : Component
	{
		Mesh _shared;
		bool _instanced;

		internal override void AfterClone() { _instanced = false; }

		public Mesh sharedMesh
		{
			get { return _shared; }
			set { _shared = value; _instanced = false; }
		}

		// As in Unity, reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (!_instanced)
				{
					_shared = _shared != null ? (Mesh)Object.Instantiate(_shared) : new Mesh();
					_instanced = true;
				}
				return _shared;
			}
			set { _shared = value; _instanced = true; }
		}
	}
}
