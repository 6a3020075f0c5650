// Stand-in for the Unity engine (UnityEngine): Matrix4x4. Only the members the project's code calls.
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		// row-major storage: mRC
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public float this[int row, int column]
		{
			get { return Get(row * 4 + column); }
			set { Put(row * 4 + column, value); }
		}

		float Get(int i)
		{
			switch (i)
			{
				case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
				case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
				case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
				case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
				default: throw new IndexOutOfRangeException("Invalid matrix index!");
			}
		}

		void Put(int i, float v)
		{
			switch (i)
			{
				case 0: m00 = v; break; case 1: m01 = v; break; case 2: m02 = v; break; case 3: m03 = v; break;
				case 4: m10 = v; break; case 5: m11 = v; break; case 6: m12 = v; break; case 7: m13 = v; break;
				case 8: m20 = v; break; case 9: m21 = v; break; case 10: m22 = v; break; case 11: m23 = v; break;
				case 12: m30 = v; break; case 13: m31 = v; break; case 14: m32 = v; break; case 15: m33 = v; break;
				default: throw new IndexOutOfRangeException("Invalid matrix index!");
			}
		}

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = m.m11 = m.m22 = m.m33 = 1f;
				return m;
			}
		}

		public void SetRow(int i, Vector4 v) { this[i, 0] = v.x; this[i, 1] = v.y; this[i, 2] = v.z; this[i, 3] = v.w; }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 r = q * new Vector3(s.x, 0f, 0f);
			Vector3 u = q * new Vector3(0f, s.y, 0f);
			Vector3 f = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = r.x; m.m01 = u.x; m.m02 = f.x; m.m03 = pos.x;
			m.m10 = r.y; m.m11 = u.y; m.m12 = f.y; m.m13 = pos.y;
			m.m20 = r.z; m.m21 = u.z; m.m22 = f.z; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public Vector3 MultiplyPoint(Vector3 v)
		{
			float x = m00 * v.x + m01 * v.y + m02 * v.z + m03;
			float y = m10 * v.x + m11 * v.y + m12 * v.z + m13;
			float z = m20 * v.x + m21 * v.y + m22 * v.z + m23;
			float w = m30 * v.x + m31 * v.y + m32 * v.z + m33;
			w = 1f / w;
			return new Vector3(x * w, y * w, z * w);
		}

		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z + m03, m10 * v.x + m11 * v.y + m12 * v.z + m13, m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public Matrix4x4 inverse
		{
			get
			{
				// Gauss-Jordan elimination with partial pivoting; a singular matrix gives the zero matrix.
				double[,] a = new double[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++) a[r, c] = this[r, c];
					a[r, 4 + r] = 1.0;
				}
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
					if (Math.Abs(a[p, c]) < 1e-12) return new Matrix4x4();
					if (p != c) for (int k = 0; k < 8; k++) { double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t; }
					double d = a[c, c];
					for (int k = 0; k < 8; k++) a[c, k] /= d;
					for (int r = 0; r < 4; r++)
					{
						if (r == c) continue;
						double f = a[r, c];
						if (f == 0.0) continue;
						for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k];
					}
				}
				Matrix4x4 m = new Matrix4x4();
				for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) m[r, c] = (float)a[r, 4 + c];
				return m;
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			return m;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}
	}
}
