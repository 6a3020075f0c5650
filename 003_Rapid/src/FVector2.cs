/*
 * Two-component fint vector with plane geometry helpers: dot and cross products, conversion
 * between an angle and a unit direction, unsigned and signed angles between vectors, and an octile
 * distance. Arithmetic applies fint operators per component, except that scaling by an int first
 * converts it to fint and dividing multiplies by a reciprocal. SquaredMagnitude and Magnitude move
 * the raw component values into flong for squaring and the square root. The ordering operators
 * compare AbsComponents as FLong2 does.
 */
using System;
using System.Runtime.InteropServices;

namespace Rapid {
	///<summary>
	///Represents a two-dimensional vector, using fixed-point arithmetic for determinism.
	///</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FVector2 {
		/// <summary>
		/// Sequential layout keeps x before y in memory.
		/// </summary>
		public fint x;
		public fint y;

		public static fint Dot(FVector2 a, FVector2 b) {
			return a.x * b.x + a.y * b.y;
		}

		public static fint Cross(FVector2 a, FVector2 b) {
			// The z component of the 3D cross product; with x right and y up it is positive when b
			// turns counterclockwise from a, as (1,0) to (0,1) gives 1.
			return a.x * b.y - a.y * b.x;
		}

		public static fint ToRadians(FVector2 normal) {
			return fint.Atan2(normal.x, normal.y);
		}

		public static FVector2 ToVector(fint radians) {
			// Returns (Sin, Cos), so radians 0 maps to (0,1), which is Up, and a quarter turn maps
			// to (1,0), which is Right.
			return new FVector2(fint.Sin(radians), fint.Cos(radians));
		}

		public static void ToVector(fint radians, out FVector2 v) {
			v.x = fint.Sin(radians);
			v.y = fint.Cos(radians);
		}

		public static fint Angle(FVector2 from, FVector2 to) {
			// Each input is rescaled to unit length unless its squared magnitude is already
			// exactly fint.One, which spares a square root for normals.
			fint sqrMagnitude = from.SquaredMagnitude;
			if( sqrMagnitude != fint.One ) {
				from *= fint.One / fint.Sqrt(sqrMagnitude);
			}
			sqrMagnitude = to.SquaredMagnitude;
			if( sqrMagnitude != fint.One ) {
				to *= fint.One / fint.Sqrt(sqrMagnitude);
			}
			// Rounding in the normalized vectors can make the dot product stray past the range
			// Acos accepts, so it is clamped between fint.OneMinus and fint.One first.
			return fint.Acos( fint.Clamp( Dot(from, to),  fint.OneMinus, fint.One) );
		}

		public static fint AngleNormals(FVector2 fromNormal, FVector2 toNormal) {
			// Skips normalization, so inputs must already be unit length or the dot product, and
			// with it the angle, is wrong.
			return fint.Acos( fint.Clamp( Dot(fromNormal, toNormal),  fint.OneMinus, fint.One) );
		}

		public static fint AngleDifference(FVector2 from, FVector2 to) {
			fint ang = Angle(from, to);
			// The cross product's sign picks the direction: (1,0) to (0,1) is positive, so the
			// angle stays positive; a zero cross, as for opposite vectors, also counts as
			// positive.
			return Cross(from, to) >= fint.Zero ? ang : -ang;
		}

		public static fint AngleDifferenceNormals(FVector2 fromNormal, FVector2 toNormal) {
			fint ang = AngleNormals(fromNormal, toNormal);
			return Cross(fromNormal, toNormal) >= fint.Zero ? ang : -ang;
		}

		public static fint CardinalDistance(FVector2 distance) {
			fint absx = fint.Abs(distance.x);
			fint absy = fint.Abs(distance.y);

			fint minxy = fint.Min(absx, absy);
			// Octile distance: the shorter axis is covered diagonally at Sqrt2 per unit and the
			// rest straight, e.g. (3,-1) gives 1*1.414 + 3 - 1, about 3.414.
			return minxy * fint.Sqrt2 + fint.Max(absx, absy) - minxy;
		}

		public static readonly FVector2 Zero = new FVector2(0, 0);
		public static readonly FVector2 One = new FVector2(1, 1);
		public static readonly FVector2 Right = new FVector2(1, 0);
		public static readonly FVector2 Up = new FVector2(0, 1);

		#region Initialization
		public FVector2(fint x, fint y) {
			this.x = x;
			this.y = y;
		}

		public FVector2(fint x, int y) {
			this.x = x;
			this.y = fint.FromWholeNumber(y);
		}

		public FVector2(int x, fint y) {
			this.x = fint.FromWholeNumber(x);
			this.y = y;
		}

		public FVector2(int x, int y) {
			this.x = fint.FromWholeNumber(x);
			this.y = fint.FromWholeNumber(y);
		}

		public FVector2(FVector2 p) {
			this.x = p.x;
			this.y = p.y;
		}

		public FVector2(float x, float y) {
			this.x = fint.FromFloat(x);
			this.y = fint.FromFloat(y);
		}
		#endregion

		#region Functions
		public bool IsZero {
			get {
				return x.raw == fint.Zero.raw && y == fint.Zero.raw;
			}
		}

		public fint AbsComponents {
			get {
					return fint.Abs(x) + fint.Abs(y);
				}
		}

		public fint BiggestComponent {
			get {
					return fint.Max(x, y);
				}
		}

		public fint SmallestComponent {
			get {
					return fint.Min(x, y);
				}
		}


		public fint SquaredMagnitude {
			get{ 
				// Squares are taken in flong values built from the components' raw values, and the
				// sum's raw value is put back into a fint, so it must fit there.
				flong xx = new flong(x.raw);
				flong yy = new flong(y.raw);
				return new fint( ( flong.Abs(xx * xx) + flong.Abs(yy * yy) ).raw );
			}
		}

		public fint Magnitude {
			get { 
				flong xx = new flong(x.raw);
				flong yy = new flong(y.raw);
				return new fint( flong.Sqrt( flong.Abs(xx * xx) + flong.Abs(yy * yy) ).raw );
			}
		}
		
		/// <summary>
		/// Returns the normalized version of this vector.
		/// </summary>
		public FVector2 Normal {
			get {
				return this / Magnitude;
			}
		}



		public void FromPoint(int x, int y) {
			this.x = (fint)x;
			this.y = (fint)y;
		}
		public void FromPoint(ref Point2 p) {
			this.x = (fint)p.x;
			this.y = (fint)p.y;
		}

		public Point2 ToPoint() {
			return new Point2(this.x.IntValue, this.y.IntValue);
		}
		public void ToPoint(out Point2 p) {
			p.x = x.IntValue;
			p.y = y.IntValue;
		}

		public override bool Equals(System.Object obj) {
			return base.Equals(obj);
		}

		public bool Equals(FVector2 p) {
			// Return true if the fields match:
			return (x == p.x) && (y == p.y);
		}

		public override int GetHashCode() {
			return (int)(x ^ (y << 10));
		}

		public override string ToString() {
			// Doubled braces print literal braces, giving {x:<x> y:<y>}.
			return String.Format("{{x:{0} y:{1}}}", x.ToString(), y.ToString());
		}
		#endregion

		#region Operations
		public static FVector2 operator -(FVector2 value) {
			FVector2 vector;
			vector.x = -value.x;
			vector.y = -value.y;
			return vector;
		}
		
		public static FVector2 operator +(FVector2 a, FVector2 b) {
			FVector2 vector;
			vector.x = a.x + b.x;
			vector.y = a.y + b.y;
			return vector;
		}

		public static FVector2 operator -(FVector2 a, FVector2 b) {
			FVector2 vector;
			vector.x = a.x - b.x;
			vector.y = a.y - b.y;
			return vector;
		}

		//Component-wise Multiplication
		public static FVector2 operator *(FVector2 a, FVector2 b) {
			FVector2 vector;
			vector.x = a.x * b.x;
			vector.y = a.y * b.y;
			return vector;
		}

		public static FVector2 operator /(FVector2 val, int div) {
			FVector2 vector;
			// Division is done as multiplication by the fint reciprocal of div, so div 0 leads to
			// fint.One divided by zero.
			fint factor = fint.One / fint.FromWholeNumber(div);
			vector.x = val.x * factor;
			vector.y = val.y * factor;
			return vector;
		}

		public static FVector2 operator /(FVector2 val, fint div) {
			FVector2 vector;
			fint factor = fint.One / div;
			vector.x = val.x * factor;
			vector.y = val.y * factor;
			return vector;
		}

		public static FVector2 operator *(FVector2 val, int mult) {
			FVector2 vector;
			// The int is converted to fint first, so the product uses fint-by-fint multiplication.
			fint factor = fint.FromWholeNumber(mult);
			vector.x = val.x * factor;
			vector.y = val.y * factor;
			return vector;
		}
		public static FVector2 operator *(FVector2 val, fint mult) {
			FVector2 vector;
			vector.x = val.x * mult;
			vector.y = val.y * mult;
			return vector;
		}

		public static FVector2 operator %(FVector2 val, int mod) {
			FVector2 vector;
			vector.x = val.x % mod;
			vector.y = val.y % mod;
			return vector;
		}
		public static FVector2 operator %(FVector2 val, fint mod) {
			FVector2 vector;
			vector.x = val.x % mod;
			vector.y = val.y % mod;
			return vector;
		}

		public static FVector2 operator >>(FVector2 val, int bin) {
			FVector2 vector;
			vector.x = val.x >> bin;
			vector.y = val.y >> bin;
			return vector;
		}

		public static FVector2 operator <<(FVector2 val, int bin) {
			FVector2 vector;
			vector.x = val.x << bin;
			vector.y = val.y << bin;
			return vector;
		}

		/// <summary>
		/// Ordering compares AbsComponents, so (2,2) &gt; (3,0) because 4 &gt; 3, and vectors with
		/// equal sums are neither less nor greater even when not ==.
		/// </summary>
		public static bool operator <(FVector2 a, FVector2 b) {
			return a.AbsComponents < b.AbsComponents;
		}
		public static bool operator >(FVector2 a, FVector2 b) {
			return a.AbsComponents > b.AbsComponents;
		}

		public static bool operator <=(FVector2 a, FVector2 b) {
			return a.AbsComponents <= b.AbsComponents;
		}
		public static bool operator >=(FVector2 a, FVector2 b) {
			return a.AbsComponents >= b.AbsComponents;
		}


		public static bool operator ==(FVector2 a, FVector2 b) {
			return a.x == b.x && a.y == b.y;
		}
		public static bool operator !=(FVector2 a, FVector2 b) {
			return a.x != b.x || a.y != b.y;
		}
		#endregion
	}
}
