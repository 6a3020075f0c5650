// Stand-in for the Unity engine (UnityEngine): Physics raycasts against the colliders' world bounds, RaycastHit, Collision. No simulation. Only the members the project's code calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Engine.Colliders())
			{
				if (c._destroyed || !c.enabled || !c.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance)) hits.Add(hit);
			}
			// Unity leaves the order of RaycastAll results undefined, while this stub sorts the
			// hits nearest first, so Raycast and Linecast take the nearest hit.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public PhysicMaterial sharedMaterial { get; set; }
		/// <summary>
		/// In Unity, reading material gives this collider its own copy of a shared material. This
		/// stub returns sharedMaterial itself, so changing it changes every collider that shares
		/// it.
		/// </summary>
		public PhysicMaterial material { get { return sharedMaterial; } set { sharedMaterial = value; } }

		// Local box of the collider (before the transform).
		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

		// A new collider fits the object's renderer, else a unit box.
		internal static Bounds FitBounds(GameObject go)
		{
			Renderer r = go == null ? null : go.GetComponent<Renderer>();
			Bounds b = r != null ? r.LocalBounds() : default(Bounds);
			return b.size != Vector3.zero ? b : new Bounds(Vector3.zero, Vector3.one);
		}

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				Vector3 p = m.MultiplyPoint3x4(c);
				Bounds b = new Bounds(p, Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					Vector3 w = m.MultiplyPoint3x4(corner);
					b.SetMinMax(Vector3.Min(b.min, w), Vector3.Max(b.max, w));
				}
				return b;
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			Vector3 mn = b.min, mx = b.max;
			return new Vector3(Mathf.Clamp(position.x, mn.x, mx.x), Mathf.Clamp(position.y, mn.y, mx.y), Mathf.Clamp(position.z, mn.z, mx.z));
		}

		static float MathSign(float f) { return f >= 0f ? 1f : -1f; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			Bounds b = bounds;
			float d;
			if (!b.IntersectRay(ray, out d) || d > distance) return false;
			Vector3 p = ray.GetPoint(d);
			Vector3 rel = p - b.center, e = b.extents;
			float ax = e.x > 0f ? Mathf.Abs(rel.x) / e.x : 0f, ay = e.y > 0f ? Mathf.Abs(rel.y) / e.y : 0f, az = e.z > 0f ? Mathf.Abs(rel.z) / e.z : 0f;
			Vector3 n = ax >= ay && ax >= az ? new Vector3(MathSign(rel.x), 0f, 0f) : ay >= az ? new Vector3(0f, MathSign(rel.y), 0f) : new Vector3(0f, 0f, MathSign(rel.z));
			if (e.z == 0f) n = -ray.direction.normalized;
			hitInfo = new RaycastHit { collider = this, point = p, normal = n, distance = d };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public BoxCollider()
		{
			Bounds b = FitBounds(gameObject);
			center = b.center;
			size = b.size;
		}

		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * (radius * 2f)); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override Bounds LocalBounds()
		{
			Vector3 s = Vector3.one * (radius * 2f);
			float h = Mathf.Max(height, radius * 2f);
			if (direction == 0) s.x = h; else if (direction == 1) s.y = h; else s.z = h;
			return new Bounds(center, s);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		public MeshCollider()
		{
			MeshFilter mf = gameObject == null ? null : gameObject.GetComponent<MeshFilter>();
			if (mf != null) sharedMesh = mf.sharedMesh;
		}

		internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : default(Bounds); }
	}

	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }

		public float bounciness { get; set; }
		public float dynamicFriction { get; set; } = 0.6f;
		public float staticFriction { get; set; } = 0.6f;
		public float dynamicFriction2 { get; set; }
		public float staticFriction2 { get; set; }
		public Vector3 frictionDirection2 { get; set; }
		public PhysicMaterialCombine frictionCombine { get; set; }
		public PhysicMaterialCombine bounceCombine { get; set; }
	}

	public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }

	public class Collision
	{
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public struct JointMotor
	{
		public float targetVelocity;
		public float force;
		public bool freeSpin;
	}

	public struct JointLimits
	{
		public float min;
		public float max;
		public float minBounce;
		public float maxBounce;
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}
}
