// Stand-in for the Unity engine (UnityEngine): Bounds (axis-aligned box). Only the members the project's code calls.
using System;

namespace UnityEngine
{
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 mn = min, mx = max;
			return point.x >= mn.x && point.x <= mx.x && point.y >= mn.y && point.y <= mx.y && point.z >= mn.z && point.z <= mx.z;
		}

		public void Expand(float amount)
		{
			amount *= 0.5f;
			m_Extents += new Vector3(amount, amount, amount);
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 amn = min, amx = max, bmn = bounds.min, bmx = bounds.max;
			return amn.x <= bmx.x && amx.x >= bmn.x && amn.y <= bmx.y && amx.y >= bmn.y && amn.z <= bmx.z && amx.z >= bmn.z;
		}

		public float SqrDistance(Vector3 point)
		{
			Vector3 mn = min, mx = max;
			float d = 0f;
			for (int i = 0; i < 3; i++)
			{
				float v = point[i];
				if (v < mn[i]) d += (mn[i] - v) * (mn[i] - v);
				else if (v > mx[i]) d += (v - mx[i]) * (v - mx[i]);
			}
			return d;
		}

		public bool IntersectRay(Ray ray)
		{
			float distance;
			return IntersectRay(ray, out distance);
		}

		// Slab test; distance is where the ray enters the box (0 when it starts inside).
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 mn = min, mx = max, o = ray.origin, d = ray.direction;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-12f)
				{
					if (o[i] < mn[i] || o[i] > mx[i]) return false;
					continue;
				}
				float t1 = (mn[i] - o[i]) / d[i];
				float t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) tMin = t1;
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (tMax < 0f) return false;
			distance = tMin > 0f ? tMin : 0f;
			return true;
		}

		public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.center == rhs.center && lhs.extents == rhs.extents; }
		public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

		public bool Equals(Bounds other) { return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents); }
		public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
		public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }
		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents); }
	}
}
