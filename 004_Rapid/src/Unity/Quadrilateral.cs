using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// This struct represents a quadrilateral.
	/// </summary>
	public struct Quadrilateral
	{
		/// <summary>
		/// The bounds in UV coordinates.
		/// </summary>
		public Aabb2 Bounds;

		/// <summary>
		/// The transition matrix from UV space coordinates to quadrilateral space coordinates.
		/// </summary>
		public Matrix4x4 A;

		/// <summary>
		/// The transition matrix from quadrilateral space coordinates to UV space coordinates.
		/// </summary>
		public Matrix4x4 Ainv;

		/// <summary>
		/// Defines vertices to be interpolated on X axis.
		/// </summary>
		public Vector4 a;

		/// <summary>
		/// Defines vertices to be interpolated on Y axis.
		/// </summary>
		public Vector4 b;

		/// <summary>
		/// The koordinates of the first interpolation value.
		/// </summary>
		public Vector4 px;

		/// <summary>
		/// The koordinates of the second interpolation value.
		/// </summary>
		public Vector4 py;

		/// <summary>
		/// Constructs a new instance of the struct.
		/// </summary>
		/// <param name="dummy">This parameter is required because structs can not have frield initializers.</param>
		public Quadrilateral(float dummy)
		{
			// Each row is the bilinear basis (1, l, m, l*m) at one corner: (0,0), (1,0), (1,1),
			// (0,1). The corner order q1..q4 must follow this order.
			A = new Matrix4x4();
			A.SetRow( 0, new Vector4(1f, 0f, 0f, 0f));
			A.SetRow( 1, new Vector4(1f, 1f, 0f, 0f));
			A.SetRow( 2, new Vector4(1f, 1f, 1f, 1f));
			A.SetRow( 3, new Vector4(1f, 0f, 1f, 0f));
			
			// The inverse exists because the four basis rows are linearly independent.
			Ainv = A.inverse;

			a = Vector4.zero;
			b = Vector4.one;

			px = Vector4.zero;
			py = Vector4.zero;

			// Bounds stays empty until Create is called, and a and b keep placeholder values.
			Bounds = Aabb2.Zero;
		}

		/// <summary>
		/// Constructs a new instance of the struct.
		/// Data must be manually populated like with <see cref="Create(UnityEngine.Vector4,UnityEngine.Vector4)"/>
		/// before calling <see cref="XtoL(UnityEngine.Vector2,float,float)"/> or <see cref="IsInsideQuad(UnityEngine.Vector2)"/>.
		/// </summary>
		public Quadrilateral(Matrix4x4 A, Matrix4x4 Ainv)
		{
			this.A = A;
			this.Ainv = Ainv;

			a = Vector4.zero;
			b = Vector4.one;

			px = Vector4.zero;
			py = Vector4.zero;

			Bounds = Aabb2.Zero;
		}

		/// <summary>
		/// Constructs a new instance of the struct with specified vertices.
		/// </summary>
		public Quadrilateral (Matrix4x4 A, Matrix4x4 Ainv, Vector2 q1, Vector2 q2, Vector2 q3, Vector2 q4)
		{
			this.A = A;
			this.Ainv = Ainv;

			px = new Vector4(q1.x, q2.x, q3.x, q4.x);
			py = new Vector4(q1.y, q2.y, q3.y, q4.y);
			// a and b hold the four coefficients that Interpolate and XtoL read, in the order
			// constant, l, m, l*m.
			a = Ainv * px;
			b = Ainv * py;

			// Bounds is the box around the four corners. A point inside it can still lie outside
			// the quad.
			Mathr.MinMax(px.x, px.y, px.z, px.w, out Bounds.Min.x, out Bounds.Max.x);
			Mathr.MinMax(py.x, py.y, py.z, py.w, out Bounds.Min.y, out Bounds.Max.y);
		}

		/// <summary>
		/// Populates the structure with data.
		/// </summary>
		public void Create (Vector2 q1, Vector2 q2, Vector2 q3, Vector2 q4)
		{
			Create (new Vector4(q1.x, q2.x, q3.x, q4.x), new Vector4(q1.y, q2.y, q3.y, q4.y));
		}

		/// <summary>
		/// Populates the structure with data.
		/// </summary>
		public void Create (Vector4 xCoordinates, Vector4 yCoordinates)
		{
			// The result depends entirely on the Ainv given to the constructor. A default struct has
			// a zero Ainv, which makes a and b all zero.
			a = Ainv * xCoordinates;
			b = Ainv * yCoordinates;
			px = xCoordinates;
			py = yCoordinates;
			
			Mathr.MinMax(px.x, px.y, px.z, px.w, out Bounds.Min.x, out Bounds.Max.x);
			Mathr.MinMax(py.x, py.y, py.z, py.w, out Bounds.Min.y, out Bounds.Max.y);
		}

		/// <summary>
		/// Cross convert a local coordinate point into texture UV space.
		/// This uses the values of a, b, px, and py variables inside this struct.
		/// </summary>
		public void XtoL (Vector2 p, out float l, out float m)
		{
			// These three values are the coefficients of c*m*m + d*m + e = 0. That equation comes
			// from requiring Interpolate(l, m) to equal p in both x and y.
			float c = a.w * b.z - a.z * b.w;
			float d = a.w * b.x - a.x * b.w + a.y * b.z - a.z * b.y + p.x * b.w - p.y * a.w;
			float e = a.y * b.x - a.x * b.y + p.x * b.y - p.y * a.y;
			// If the quad is a parallelogram and d is also 0, m becomes infinite or NaN.
			if (Mathf.Abs(c) < 1e-6f)
			{
				// the quadratic term vanishes (parallelogram), solve the linear equation instead
				m = -e / d;
			}
			else
			{
				float sqrt = Mathr.Sqrt(d * d - 4f * c * e);
				// Only the "+" root is taken. It is the one expected to fall in [0; 1] for a
				// convex quad given in basis order.
				m = (-d + sqrt) / (2f * c);
			}
			// If a.y + a.w*m is 0, l becomes infinite or NaN.
			l = (p.x - a.x - a.z * m) / (a.y + a.w * m);
		}

		/// <summary>
		/// Equal to:
		/// <![CDATA[
		/// float l, m;
		/// XtoL (point, out l, out m);
		/// return m >= 0f && m <= 1f && l >= 0f && l <= 1f;
		/// ]]>
		/// </summary>
		public bool IsInsideQuad (Vector2 point)
		{
			float l, m;
			XtoL (point, out l, out m);
			// Every comparison with NaN is false, so a degenerate solve reports the point as
			// outside.
			return m >= 0f && m <= 1f && l >= 0f && l <= 1f;
		}

		/// <summary>
		/// Interpolate coordinates using current a and b variables in the struct. Usually they have to be
		/// calculated using A, px, py variables and stored in the structure to call this method. See also <see cref="IsInsideQuad"/>.
		/// </summary>
		public Vector2 Interpolate (Vector2 point)
		{
			return new Vector2(a.x + a.y * point.x + a.z * point.y + a.w * point.x * point.y,
			                   b.x + b.y * point.x + b.z * point.y + b.w * point.x * point.y);
		}
		
	}
}
