/*
 * Two-component vector of flong values with value semantics. Constructors accept flong, int
 * through flong.FromWholeNumber, float through flong.FromFloat, or another FLong2. Every
 * arithmetic, modulo and shift operator applies the matching flong operator to x and y separately.
 * The ordering operators compare the sum of absolute components, while == and Equals compare
 * components exactly, and Point2 conversion goes through each component's IntValue.
 */
namespace Rapid {
	public struct FLong2 {
		public flong x;
		public flong y;

		/// <summary>
		/// Plain static fields, not readonly, so assigning to one changes the value every user
		/// sees.
		/// </summary>
		public static FLong2 Zero = new FLong2(0, 0);
		public static FLong2 One = new FLong2(1, 1);
		public static FLong2 Right = new FLong2(1, 0);
		public static FLong2 Up = new FLong2(0, 1);


		#region Initialization
		public FLong2(flong x, flong y) {
			this.x = x;
			this.y = y;
		}

		public FLong2(int x, int y) {
			this.x = flong.FromWholeNumber(x);
			this.y = flong.FromWholeNumber(y);
		}

		public FLong2(FLong2 p) {
			this.x = p.x;
			this.y = p.y;
		}

		public FLong2(float x, float y) {
			this.x = flong.FromFloat(x);
			this.y = flong.FromFloat(y);
		}
		#endregion

		#region Functions
		public bool IsZero {
			get {
				return x == 0 && y == 0;
			}
		}

		/// <summary>
		/// Sum of absolute components, the Manhattan length used by the ordering operators: (3,-4)
		/// gives 7.
		/// </summary>
		public flong AbsComponents {
			get {
					return flong.Abs(x) + flong.Abs(y);
				}
		}

		public flong BiggestComponent {
			get {
					return flong.Max(x, y);
				}
		}

		public flong SmallestComponent {
			get {
					return flong.Min(x, y);
				}
		}


		public flong SquaredMagnitude {
			get{ return (x * x) + (y * y); }
		}

		public flong Magnitude {
			get { return flong.Sqrt((x * x) + (y * y)); }
		}
		
		/// <summary>
		/// Returns the normalized version of this vector.
		/// </summary>
		public FLong2 Normal {
			get {
				// Divides both components by the same Magnitude; the zero vector gives a zero
				// divisor, whose outcome is left to flong division.
				return this / Magnitude;
			}
		}



		public void FromPoint(int x, int y) {
			// Overwrites this instance in place, converting each int through a long cast to flong
			// rather than through FromWholeNumber.
			this.x = (flong)(long)x;
			this.y = (flong)(long)y;
		}
		public void FromPoint(ref Point2 p) {
			this.x = (flong)(long)p.x;
			this.y = (flong)(long)p.y;
		}

		public Point2 ToPoint() {
			return new Point2(this.x.IntValue, this.y.IntValue);
		}
		public void ToPoint(out Point2 p) {
			p.x = x.IntValue;
			p.y = y.IntValue;
		}

		public override bool Equals(System.Object obj) {
			// ValueType.Equals compares the fields of a boxed FLong2 and returns false for any
			// other type.
			return base.Equals(obj);
		}

		public bool Equals(FLong2 p) {
			// Return true if the fields match:
			return (x == p.x) && (y == p.y);
		}

		public override int GetHashCode() {
			// Built only from x and y, so vectors equal under == get the same hash; y is shifted
			// before the XOR so the two components do not enter symmetrically.
			return (int)(x ^ (y << 10));
		}
		#endregion

		#region Operations
		public static FLong2 operator -(FLong2 value) {
			FLong2 vector;
			vector.x = -value.x;
			vector.y = -value.y;
			return vector;
		}
		
		public static FLong2 operator +(FLong2 value1, FLong2 value2) {
			FLong2 vector;
			vector.x = value1.x + value2.x;
			vector.y = value1.y + value2.y;
			return vector;
		}

		public static FLong2 operator -(FLong2 value1, FLong2 value2) {
			FLong2 vector;
			vector.x = value1.x - value2.x;
			vector.y = value1.y - value2.y;
			return vector;
		}

		//Component-wise Multiplication
		public static FLong2 operator *(FLong2 value1, FLong2 value2) {
			FLong2 vector;
			vector.x = value1.x * value2.x;
			vector.y = value1.y * value2.y;
			return vector;
		}

		public static FLong2 operator /(FLong2 val, int div) {
			FLong2 vector;
			vector.x = val.x / div;
			vector.y = val.y / div;
			return vector;
		}

		public static FLong2 operator /(FLong2 val, flong div) {
			FLong2 vector;
			vector.x = val.x / div;
			vector.y = val.y / div;
			return vector;
		}

		public static FLong2 operator *(FLong2 val, int mult) {
			FLong2 vector;
			vector.x = val.x * mult;
			vector.y = val.y * mult;
			return vector;
		}
		public static FLong2 operator *(FLong2 val, flong mult) {
			FLong2 vector;
			vector.x = val.x * mult;
			vector.y = val.y * mult;
			return vector;
		}

		public static FLong2 operator %(FLong2 val, int mod) {
			FLong2 vector;
			vector.x = val.x % mod;
			vector.y = val.y % mod;
			return vector;
		}
		public static FLong2 operator %(FLong2 val, flong mod) {
			FLong2 vector;
			vector.x = val.x % mod;
			vector.y = val.y % mod;
			return vector;
		}

		public static FLong2 operator >>(FLong2 val, int bin) {
			FLong2 vector;
			vector.x = val.x >> bin;
			vector.y = val.y >> bin;
			return vector;
		}

		public static FLong2 operator <<(FLong2 val, int bin) {
			FLong2 vector;
			vector.x = val.x << bin;
			vector.y = val.y << bin;
			return vector;
		}

		/// <summary>
		/// Ordering uses AbsComponents, not magnitude: (3,-4) &gt; (5,1) since 7 &gt; 6, though
		/// their lengths are 5 and about 5.1; (1,0) and (0,1) are neither less nor greater yet not
		/// equal.
		/// </summary>
		public static bool operator <(FLong2 value1, FLong2 value2) {
			return value1.AbsComponents < value2.AbsComponents;
		}
		public static bool operator >(FLong2 value1, FLong2 value2) {
			return value1.AbsComponents > value2.AbsComponents;
		}

		public static bool operator <=(FLong2 value1, FLong2 value2) {
			return value1.AbsComponents <= value2.AbsComponents;
		}
		public static bool operator >=(FLong2 value1, FLong2 value2) {
			return value1.AbsComponents >= value2.AbsComponents;
		}


		public static bool operator ==(FLong2 p, FLong2 p2) {
			return p.x == p2.x && p.y == p2.y;
		}
		public static bool operator !=(FLong2 p, FLong2 p2) {
			return p.x != p2.x || p.y != p2.y;
		}
		#endregion
	}
}
