using System;

namespace Rapid {

	/// <summary>
	/// A point of four ints. The ordering operators and CompareTo rank by AbsComponents, while ==
	/// and Equals compare each component. So (1,0,0,0) and (0,1,0,0) are neither less nor greater
	/// than each other, yet they are not equal.
	/// </summary>
	public struct Point4 : IEquatable<Point4> {

		public int x;
		public int y;
		public int z;
		public int w;

		public Point4(int x, int y, int z, int w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	
		/// <summary>
		/// Bytes widen to 0 to 255, so these components are never negative.
		/// </summary>
		public Point4(byte x, byte y, byte z, byte w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	
		public Point4(Point4 p) {
			this.x = p.x;
			this.y = p.y;
			this.z = p.z;
			this.w = p.w;
		}

		/// <summary>
		/// Each float goes through Mathr.FloorInt, and operator *(Point4, float) gets its rounding
		/// from here.
		/// </summary>
		public Point4(float x, float y, float z, float w) {
			this.x = Mathr.FloorInt(x);
			this.y = Mathr.FloorInt(y);
			this.z = Mathr.FloorInt(z);
			this.w = Mathr.FloorInt(w);
		}

		#region Static Properties

		/// <summary>
		/// A Zero Vector (0, 0, 0, 0)
		/// </summary>
		public static readonly Point4 Zero = new Point4(0, 0, 0, 0);

		/// <summary>
		/// A Vector with the points (1, 1, 1, 1)
		/// </summary>
		public static readonly Point4 One = new Point4(1, 1, 1, 1);

		#endregion


		#region Member Properties

		/// <summary>
		/// Indicates if this point is zero.
		/// </summary>
		public bool IsZero { get { return x == 0 && y == 0 && z == 0 && w == 0; } }

		/// <summary>
		/// Returns the squared magnitude of this point.
		/// Useful for sorting, but better use MagnitudeF instead.
		/// </summary>
		public int SquaredMagnitude { get { return x*x + y*y + z*z + w*w; } }

		/// <summary>
		/// Returns the magnitude of this point.
		/// Useful for sorting, but better use MagnitudeF instead.
		/// </summary>
		public float Magnitude { get { return Mathr.Sqrt(SquaredMagnitude); } }

		/// <summary>
		/// Returns the magnitude of this point.
		/// Useful for sorting.
		/// </summary>
		public flong MagnitudeF { get { return flong.Sqrt(SquaredMagnitude); } }

		/// <summary>
		/// Returns the normal of this point i.e. (x, y, z, w) = (sgn(x), sgn(y), sgn(z), sgn(w))
		/// </summary>
		public Point4 Normal { get { return new Point4(Mathr.Clamp(x, -1, 1), Mathr.Clamp(y, -1, 1), Mathr.Clamp(z, -1, 1), Mathr.Clamp(w, -1, 1)); } }

		/// <summary>
		/// Analogous to Manhectan Distances.
		/// Useful for sorting.
		/// </summary>
		public int AbsComponents { get { return x.Abs() + y.Abs() + z.Abs() + w.Abs(); } }

		/// <summary>
		/// Obtains the biggest component
		/// </summary>
		public int BiggestComponent { get { return Mathr.Max(x, y, z, w); } }

		/// <summary>
		/// Obtains the smallest component
		/// </summary>
		public int SmallestComponent { get { return Mathr.Min(x, y, z, w); } }
	
		/// <summary>
		/// Indicates whether each component is a power of two.
		/// </summary>
		public bool IsPowerOfTwo { get { return Mathr.IsPowerOfTwo(x) && Mathr.IsPowerOfTwo(y) && Mathr.IsPowerOfTwo(z) && Mathr.IsPowerOfTwo(w); } }

		/// <summary>
		/// Returns the closest power of two to each component.
		/// </summary>
		public Point4 ClosestPowerOfTwo { get { return new Point4(Mathr.ClosestPowerOfTwo(x), Mathr.ClosestPowerOfTwo(y), Mathr.ClosestPowerOfTwo(z), Mathr.ClosestPowerOfTwo(w));} }

		#endregion


		#region Member Methods

		/// <summary>
		/// Gets a formatted string representing this type.
		/// </summary>
		/// <returns>A terse, but formatted string.</returns>
		public override string ToString() {
			return $"{{x:{x.ToString()} y:{y.ToString()} z:{z.ToString()} w:{w.ToString()}}}";
		}

		/// <summary>
		/// Checks if this point is equals to another, without allocation.
		/// </summary>
		/// <param name="other">The other point to be checked against</param>
		/// <returns>True if both are equal</returns>
		public bool Equals(Point4 other) {
			return x == other.x && y == other.y && z == other.z && w == other.w;
		}

		/// <summary>
		/// Checks if this point is equals to another, with allocation.
		/// </summary>
		/// <param name="obj">The other point to be checked against</param>
		/// <returns>True if both are equal</returns>
		public override bool Equals(object obj) {
			return obj is Point4 && Equals((Point4) obj);
		}

		/// <summary>
		/// Obtains a hashcode for this point.
		/// </summary>
		/// <returns>The generated hashcode</returns>
		public override int GetHashCode() {
			// NOTE: Mathologically, his is not ideal, but it suffices for now.
			return (x ^ (y << 8) ^ (z << 16) ^ (w << 24));
		}
	
		/// <summary>
		/// Gets a delta for sorting
		/// </summary>
		/// <param name="other">The other Point4 to be compared against.</param>
		/// <returns>The signed, uint delta</returns>
		public int CompareTo(Point4 other) {
			// Returns 0 for any two points with the same absolute sum, such as (2,0,0,0) and
			// (1,-1,0,0).
			return AbsComponents.CompareTo(other.AbsComponents);
		}

		#endregion

		#region Operators
		#region Unary Operators

		public static Point4 operator -(Point4 value) {
			Point4 result = new Point4();
			result.x = -value.x;
			result.y = -value.y;
			result.z = -value.z;
			result.w = -value.w;
			return result;
		}

		#endregion
		#region Point4

		public static Point4 operator +(Point4 a, Point4 b) {
			Point4 result = new Point4();
			result.x = a.x + b.x;
			result.y = a.y + b.y;
			result.z = a.z + b.z;
			result.w = a.w + b.w;
			return result;
		}

		public static Point4 operator -(Point4 a, Point4 b) {
			Point4 result = new Point4();
			result.x = a.x - b.x;
			result.y = a.y - b.y;
			result.z = a.z - b.z;
			result.w = a.w - b.w;
			return result;
		}
	
		public static Point4 operator *(Point4 a, Point4 b) {
			Point4 result = new Point4();
			result.x = a.x * b.x;
			result.y = a.y * b.y;
			result.z = a.z * b.z;
			result.w = a.w * b.w;
			return result;
		}

		#endregion
		#region Int

		public static Point4 operator /(Point4 val, int div) {
			// Dividing by zero yields Zero instead of throwing. Other divisors truncate toward
			// zero, so -3 / 2 gives -1.
			if (div == 0) return Zero;

			Point4 result = new Point4();
			result.x = val.x / div;
			result.y = val.y / div;
			result.z = val.z / div;
			result.w = val.w / div;
			return result;
		}

		public static Point4 operator *(Point4 val, int mult) {
			Point4 result = new Point4();
			result.x = val.x * mult;
			result.y = val.y * mult;
			result.z = val.z * mult;
			result.w = val.w * mult;
			return result;
		}

		public static Point4 operator *(Point4 val, float mult) {
			return new Point4(val.x * mult, val.y * mult, val.z * mult, val.w * mult);
		}

		/// <summary>
		/// Unlike /, a zero mod throws DivideByZeroException. Each result takes the sign of its
		/// component, so -3 % 2 is -1.
		/// </summary>
		public static Point4 operator %(Point4 val, int mod) {
			Point4 result = new Point4();
			result.x = val.x % mod;
			result.y = val.y % mod;
			result.z = val.z % mod;
			result.w = val.w % mod;
			return result;
		}

		/// <summary>
		/// This is an arithmetic shift that rounds toward negative infinity, so -3 &gt;&gt; 1 is -2
		/// while -3 / 2 is -1.
		/// </summary>
		public static Point4 operator >>(Point4 val, int bin) {
			Point4 result = new Point4();
			result.x = val.x >> bin;
			result.y = val.y >> bin;
			result.z = val.z >> bin;
			result.w = val.w >> bin;
			return result;
		}
	
		/// <summary>
		/// The shift count is masked to its low 5 bits, so a bin of 32 leaves the point unchanged.
		/// </summary>
		public static Point4 operator <<(Point4 val, int bin) {
			Point4 result = new Point4();
			result.x = val.x << bin;
			result.y = val.y << bin;
			result.z = val.z << bin;
			result.w = val.w << bin;
			return result;
		}

		/// <summary>
		/// The same int mask is applied to all four components.
		/// </summary>
		public static Point4 operator &(Point4 val, int bin) {
			Point4 result = new Point4();
			result.x = val.x & bin;
			result.y = val.y & bin;
			result.z = val.z & bin;
			result.w = val.w & bin;
			return result;
		}
		#endregion

		#region Comparison

		public static bool operator <(Point4 a, Point4 b) {
			return a.AbsComponents < b.AbsComponents;
		}

		public static bool operator >(Point4 a, Point4 b) {
			return a.AbsComponents > b.AbsComponents;
		}

		public static bool operator <=(Point4 a, Point4 b) {
			return a.AbsComponents <= b.AbsComponents;
		}

		public static bool operator >=(Point4 a, Point4 b) {
			return a.AbsComponents >= b.AbsComponents;
		}

		public static bool operator ==(Point4 a, Point4 b) {
			return a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;
		}

		public static bool operator !=(Point4 a, Point4 b) {
			return a.x != b.x || a.y != b.y || a.z != b.z || a.w != b.w;
		}
		#endregion
		#endregion

		/// <summary>
		/// Returns the log of all points, rounded off.
		/// </summary>
		/// <param name="log">The logorithm base</param>
		public Point4 Log(int log) {
			return new Point4(x.LogInt(log), y.LogInt(log), z.LogInt(log), w.LogInt(log));
		}

		/// <summary>
		/// Returns the log of all points.
		/// </summary>
		/// <param name="log">The logorithm base</param>
		public Point4 Log(float log)
		{
			// Each component is rounded on its own by Mathr.RoundInt after the float log.
			return new Point4(Mathr.RoundInt(Mathr.Log(x, log)), Mathr.RoundInt(Mathr.Log(y, log)), Mathr.RoundInt(Mathr.Log(z, log)), Mathr.RoundInt(Mathr.Log(w, log)));
		}
	}
}
