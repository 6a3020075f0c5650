using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Rapid
{
	/// <summary>
	/// Static numeric helpers with one overload per primitive type. Float comparisons that take no
	/// explicit tolerance use Epsilon below.
	/// </summary>
	public static class Mathr
	{
		[ThreadStatic]
		static System.Random _randomNumberGenerator;
		public static System.Random RandomNumberGenerator
		{
			get { return _randomNumberGenerator ?? (_randomNumberGenerator = new System.Random (DateTime.Now.Millisecond + Thread.CurrentThread.GetHashCode ())); }
			set { _randomNumberGenerator = value; }
		}

		#region Constants
		/// <summary>
		/// Pi and Tau are floats. Use Math.PI where double precision matters.
		/// </summary>
		public const float Pi = 3.1415927f;
		public const float Tau = 6.2831855f;

		public const double GoldenRatioD = 1.61803398875;
		public const float GoldenRatio = 1.618034f;

		public const double EulersConstantE_D = 2.718282; 
		public const float EulersConstantE = 2.718282f; 

		/// <summary>
		/// Small float value. Usefull to check equality probabilty
		/// </summary>
		public const float Epsilon = 0.00001f;
		/// <summary>
		/// 0.00001f^2; Most checks uses Sqrt to get the length,
		/// but usually if we want to use the epsilson to check the length,
		/// we can just compare to the sqr epsilon value for performance
		/// </summary>
		public const float EpsilonSquared = 0.00001f * 0.00001f;

		/// <summary>
		/// This is the float Epsilon widened to double, so the double checks use the same tolerance
		/// as the float ones.
		/// </summary>
		public const double EpsilonD = 0.000009999999747378752;

		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;

		public const float Sqrt2 = 1.4142135f;
		public const float Sqrt2Inverse = 0.70710677f;
		public const float Sqrt3 = 1.7320508f;
		public const float Sqrt3Inverse = 0.57735026f;

		public const float Eight = 0.125f;
		public const float Quarter = 0.25f;

		/// <summary>
		/// 0.875. DotHalfQuarterMin is its negation, -0.875.
		/// </summary>
		public const float DotHalfQuarterMax = 1f - 0.5f * Quarter;
		public const float DotHalfQuarterMin = 0.5f * Quarter - 1f;

		/// <summary>
		/// Multiplying by this maps 255 to 1.0 and 0 to 0.
		/// </summary>
		public const float ByteToPercent = 1 / 255f;
		#endregion

		#region Powers of Two

		/// <summary>
		/// x &amp; (x - 1) clears the lowest set bit, so the result is zero only when at most one
		/// bit is set. 0 also gives zero, hence the explicit x != 0. In the signed overloads the
		/// sign bit alone (int.MinValue) also passes.
		/// </summary>
		public static bool IsPowerOfTwo (byte  x) { return (x != 0 && ((x & (x - 1)) == 0)); }

		public static bool IsPowerOfTwo (short x) { return (x != 0 && ((x & (x - 1)) == 0)); }

		public static bool IsPowerOfTwo (int   x) { return (x != 0 && ((x & (x - 1)) == 0)); }

		public static bool IsPowerOfTwo (long  x) { return (x != 0 && ((x & (x - 1)) == 0)); }

		public static int ClosestPowerOfTwo (int x) 
		{
			var next = NextPowerOfTwo (x);
			var prev = PreviousPowerOfTwo (x); 
			return ((x - prev) < (next - x)) ? prev : next;
		}
		public static long ClosestPowerOfTwo (long x) 
		{
			var next = NextPowerOfTwo (x);
			var prev = PreviousPowerOfTwo (x); 
			return ((x - prev) < (next - x)) ? prev : next;
		}

		/// <summary>
		/// NextPowerOfTwo returns a value strictly greater than x (8 gives 16), so exact powers are
		/// returned here before that call. 0 gives 1.
		/// </summary>
		public static int ClosestNextPowerOfTwo (this int x) 
		{ return IsPowerOfTwo (x) ? x : NextPowerOfTwo (x); }
		/// <summary>
		/// Same rule as the int overload: exact powers are returned as they are.
		/// </summary>
		public static long ClosestNextPowerOfTwo (long x) 
		{ return IsPowerOfTwo (x) ? x : NextPowerOfTwo (x); }

		/// <summary>
		/// Smears the highest set bit into every lower bit, then x - (x &gt;&gt; 1) keeps only that
		/// top bit. 6 → 111b → 100b = 4 and 8 → 8. 0 returns 0.
		/// </summary>
		public static uint PreviousPowerOfTwo (uint  x)
		{
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			return x - (x >> 1);
		}
		/// <summary>
		/// For negative input the arithmetic shifts fill every bit with 1, so x becomes -1 and the
		/// result is 0.
		/// </summary>
		public static int  PreviousPowerOfTwo (int   x)
		{
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			return x - (x >> 1);
		}
		/// <summary>
		/// 64-bit values need the extra 32-bit shift to smear across the upper half.
		/// </summary>
		public static ulong  PreviousPowerOfTwo (ulong  x)
		{
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			x |= (x >> 32);
			return x - (x >> 1);
		}
		public static long PreviousPowerOfTwo (long  x)
		{
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			x |= (x >> 32);
			return x - (x >> 1);
		}

		/// <summary>
		/// Smallest power of two strictly above x: 5 → 8, 8 → 16, 0 → 1. Inputs at or above 2^31
		/// wrap to 0 at the increment.
		/// </summary>
		public static uint NextPowerOfTwo (uint x)
		{
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			x++;
			return x;
		}
		/// <summary>
		/// Meaningful for 0 ≤ x &lt; 2^30. Larger values step past int.MaxValue at the increment,
		/// and negative inputs give 0.
		/// </summary>
		public static int  NextPowerOfTwo (int x)
		{
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			x++;
			return x;
		}
		/// <summary>
		/// The extra 32-bit shift covers the upper half of the 64-bit value.
		/// </summary>
		public static ulong NextPowerOfTwo (ulong x)
		{
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			x |= (x >> 32);
			x++;
			return x;
		}
		/// <summary>
		/// Meaningful for 0 ≤ x &lt; 2^62. Negative inputs give 0.
		/// </summary>
		public static long NextPowerOfTwo (long x)
		{
			x |= (x >> 1);
			x |= (x >> 2);
			x |= (x >> 4);
			x |= (x >> 8);
			x |= (x >> 16);
			x |= (x >> 32);
			x++;
			return x;
		}

		/// <summary>
		/// Finds the log 2 out of an integer
		/// Shifts right until 0
		/// </summary>
		/// <param name="n"></param>
		/// <returns></returns>
		public static int Log2 (int n)
		{
			// Expects n ≥ 0. The arithmetic shift of a negative value stops at -1 and never
			// reaches 0. Both 0 and 1 give 0.
			if (n == 0) return 0;

			// Counts the shifts until the value reaches zero: 12 → 6, 3, 1 gives 3, which is
			// floor(log2 12).
			int result = 0; while ((n >>= 1) != 0) result++;
			return result;
		}
		#endregion

		#region Bits
		/// <summary>
		/// Packs 2 bytes value into one, where each one is seperated in 4 bits (nibble).
		/// So for the input a = 7 (0111) and b = 8 (1000), the output will be 0111.1000 (120).
		/// This function should be used to pack colour components, for example, the r and g channels.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static byte PackBytes (byte a, byte b) { return ((byte) ((a << 4) + b)); }
		/// <summary>
		/// Inverse of the two-nibble PackBytes: the low nibble goes to b and the high nibble to a.
		/// Pack expects both inputs to be at most 15, otherwise bits spill between nibbles or are
		/// cut by the byte cast.
		/// </summary>
		public static void UnpackBytes (byte bits, out byte a, out byte b)
		{
			b = ((byte) (bits & 15));
			bits = ((byte) (bits >> 4));
			a = ((byte) (bits & 15));
		}
		/// <summary>
		/// Packs 3 bytes into an integer
		/// </summary>
		/// <param name="r"></param>
		/// <param name="g"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int PackBytes (byte r, byte g, byte b)
		{ return ((((r << 8) + g) << 8) + b); }
		/// <summary>
		/// Inverse of the three-byte PackBytes, which lays r, g, b out from high to low: (1, 2, 3)
		/// packs to 66051 (0x010203).
		/// </summary>
		public static void UnpackBytes (int bits, out byte r, out byte g, out byte b)
		{
			b = ((byte) (bits & 255));
			bits = bits >> 8;
			g = ((byte) (bits & 255));
			bits = bits >> 8;
			r = ((byte) (bits & 255));
		}
		/// <summary>
		/// Packs 4 bytes into an integer
		/// </summary>
		/// <param name="r"></param>
		/// <param name="g"></param>
		/// <param name="b"></param>
		/// <param name="a"></param>
		/// <returns></returns>
		public static int PackBytes (byte r, byte g, byte b, byte a)
		{ return (((((a << 8) + r) << 8) + g) << 8) + b; }
		/// <summary>
		/// Inverse of the four-byte PackBytes, where alpha sits in the top byte above r, g and b.
		/// For alpha ≥ 128 the packed int is negative, and the &amp; 255 masks still recover every
		/// byte despite the sign-filling shifts.
		/// </summary>
		public static void UnpackBytes (int bits, out byte r, out byte g, out byte b, out byte a)
		{
			b = ((byte) (bits & 255));
			bits = bits >> 8;
			g = ((byte) (bits & 255));
			bits = bits >> 8;
			r = ((byte) (bits & 255));
			bits = bits >> 8;
			a = ((byte) (bits & 255));
		}
		#endregion

		#region Convert
		public static byte ClampByte (ushort v) { return (v >= 255) ? (byte) 255 : (byte)v; }
		public static byte ClampByte (short v) { return (v > 0) ? ((v >= 255) ? (byte) 255 : (byte) v) : (byte) 0; }
		public static byte ClampByte (uint v) { return (v >= 255) ? (byte) 255 : (byte)v; }
		public static byte ClampByte (int v) { return (v > 0) ? ((v >= 255) ? (byte) 255 : (byte)v) : (byte) 0; }
		/// <summary>
		/// Floors before clamping, so PercentToByte (0.5f) gives 127 (127.5 floored) and only 1.0
		/// and above reach 255. Negative input gives 0.
		/// </summary>
		public static byte ClampByte (float v) { var v1 = FloorInt (v); return (v1 >= 0) ? ((v1 >= 255) ? (byte) 255 : (byte)v1) : (byte) 0; }

		/// <summary>
		/// Converts 0-1 to 0-255
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public static byte PercentToByte (this float p) { return ClampByte (p * 255); }
		#endregion

		#region NibbleMath
		/// <summary>
		/// Multiplies two bytes together in nibble
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static byte MulBytes (byte a, byte b)
		{ return (byte) ((((a + 1) << 4) * (b << 4)) >> 16); }
		/// <summary>
		/// Computes (a + 1) * b / 256, rounded toward negative infinity by the arithmetic shift.
		/// MulInts (255, 77) = 77 and MulInts (127, 200) = 100. (a + 1) * b * 256 must fit in an
		/// int.
		/// </summary>
		public static int MulInts (int a, int b)
		{ return (((a + 1) << 4) * (b << 4)) >> 16; }
		/// <summary>
		/// Divides two bytes in nibble
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static byte DivBytes (byte a, byte b) { return PercentToByte (DivF (a, b)); }
		/// <summary>
		/// Lerps two bytes in nibble
		/// </summary>
		/// <param name="amount"></param>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <returns></returns>
		public static byte LerpByte (byte  amount, byte start, byte end)
		{
			// Amount 255 must hit end exactly, but MulInts can land one step short when end <
			// start. start 200, end 100 would give 101 through the formula. Amount 0 already
			// yields start, so that case is only a shortcut.
			switch (amount)
			{
				case 0: return start;
				case 255: return end;
			}
			var s = (int)start;
			// v = start + (end - start + 1) * amount / 256, floored.
			var v = s + MulInts (end - s, amount);
			// This clamps to 0..255 before the cast, so the byte conversion never wraps.
			return (v >= 0) ? ((v > 255) ? (byte)255 : (byte)v) : (byte) 0;
		}
		/// <summary>
		/// Lerps a byte in nibble
		/// </summary>
		/// <param name="amount"></param>
		/// <param name="start"></param>
		/// <param name="delta"></param>
		/// <returns></returns>
		public static byte LerpByte (float amount, byte start, byte end)
		{ return (byte) (start + (end - start) * amount); }
		#endregion

		#region Cyclical
		/// <summary>
		/// Returns the difference between two cyclical bytes.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static byte DifferenceCyclical (byte a, byte b)
		{ 
			var diff = Abs (a - b);
			return (byte)((diff > 127) ? (256 - diff) : diff);
		}
		#endregion

		#region DigitAtPosition
		/// <summary>
		/// Counts the digits of an integer number
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
		public static int CountDigits (int number)
		{
			if (number < 0) number = -number;
			if (number <         10) return 1;
			if (number <        100) return 2;
			if (number <       1000) return 3;
			if (number <      10000) return 4;
			if (number <     100000) return 5;
			if (number <    1000000) return 6;
			if (number <   10000000) return 7;
			if (number <  100000000) return 8;
			if (number < 1000000000) return 9;
			return 10;
		}
		/// <summary>
		/// Returns the digit at position of a certain base. Position 0 means LEAST significant
		/// DigitAtPosition (12345, 0) = 5
		/// DigitAtPosition (12345, 1) = 4
		/// DigitAtPosition (12345, 2) = 3
		/// DigitAtPosition (12345, 3) = 2
		/// DigitAtPosition (12345, 4) = 1
		/// </summary>
		/// <param name="number"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		public static int DigitAtPosition (int number, int position)
		{
			if (position < 0) return 0;
			// Single-digit values answer directly, and every position above 0 is 0 for them.
			if (number < 10) return position == 0 ? number : 0;
			if (number == 10) return position == 1 ? 1 : 0;

			int pos = 0;
			int n = 10;

			// n ends as 10^(position + 1). Positions 0 to 8 keep n inside the int range.
			while (pos < position)
			{
				pos++;
				n *= 10;
			}

			// 12345 at position 2: n = 1000, 12345 % 1000 = 345, and 345 / 100 = 3.
			return (number % n) / (n / 10);
		}
		/// <summary>
		/// Returns the digit at position of a certain base, converted into an ascii char.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		public static int CharAtPosition (int number, int position)
		{ return StringTools.ToChar (DigitAtPosition (number, position)); }
		/// <summary>
		/// Returns the digit at position of a certain base
		/// </summary>
		/// <param name="number"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		public static int DigitAtPosition (double number, int position)
		{
			// This overload reads digits after the decimal point. Position 0 is the first
			// fractional digit: 3.14 at position 0 gives 1. A zero remainder ends the loop early
			// with 0.
			if (position < 0) return 0;

			position++;
			// The sign is dropped so that Floor takes its non-negative path.
			if (number < 0) number = Abs (number);

			while (position >= 0)
			{
				number -= Floor (number);
				if (number == 0) return 0;
				if (position == 1) return ((int) (number * 10));
				number *= 10;
				position--;
			}
			return 0;
		}
		/// <summary>
		/// Returns the digit at position of a certain base, converted into an ascii char.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		public static int CharAtPosition (double number, int position)
		{ return StringTools.ToChar (DigitAtPosition (number, position)); }
		#endregion

		#region Buffers
		/// <summary>
		/// Reinterprets the int as a uint, keeping its bits.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static uint RawConvertUint32 (int value)
		{
			// In an unchecked context the cast keeps the bit pattern: -1 becomes 4294967295.
			var output = 0u;
			output = (uint) value;
			return output;
		}
		#endregion

		#region Sign / Abs
		/// <summary>
		/// Returns the absolute value of a value, which
		/// is always a positive value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static sbyte Abs (sbyte val) { return (val < 0) ? ((sbyte)  (-val)) : val; }
		/// <summary>
		/// Returns the absolute value of a value, which
		/// is always a positive value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static short Abs (short val) { return (val < 0) ? ((short) (-val)) : val; }
		/// <summary>
		/// Returns the absolute value of a value, which
		/// is always a positive value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static long Abs (long  val) { return (val < 0) ? (-val) : val; }
		/// <summary>
		/// Returns the absolute value of a value, which
		/// is always a positive value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int Abs (this int   val) { return (val < 0) ? (-val) : val; }
		/// <summary>
		/// Returns the absolute value of a value, which
		/// is always a positive value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static float Abs (this float val) { return (val < 0) ? (-val) : val; }
		/// <summary>
		/// Returns the absolute value of a value, which
		/// is always a positive value
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double Abs (double val) { return (val < 0) ? (-val) : val; }

		/// <summary>
		/// Always returns the negative value of val
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static short  Neg (short x) { return (x > 0) ? ((short)(-x)) : x; }
		/// <summary>
		/// Always returns the negative value of val
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int  Neg (int x) { return (x > 0) ? (-x) : x; }
		/// <summary>
		/// Always returns the negative value of val
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static long Neg (long x) { return (x > 0) ? (-x) : x; }
		/// <summary>
		/// Always returns the negative value of val
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static float Neg (float x) { return (x > 0) ? ((float) (-x)) : x; }
		/// <summary>
		/// Always returns the negative value of val
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double Neg (double x) { return (x > 0) ? ((float) (-x)) : x; }

		/// <summary>
		/// Returns 1 if the value is 0 or positive, -1 otherwise.
		/// If you need a sign function to return 0 properly as well,
		/// consider using ProperSign() instead.
		/// </summary>
		/// <returns></returns>
		public static int Sign (int val) { return (val < 0) ? -1 : 1; }
		/// <summary>
		/// Returns 1 * supplied amount if the value is 0 or positive,
		/// -1 * supplied amount otherwise.
		/// If you need a sign function to return 0 properly as well,
		/// consider using ProperSign() instead.
		/// </summary>
		/// <returns></returns>
		public static int Sign (int val, int amount) { return (val < 0) ? -amount : amount; }
		/// <summary>
		/// Returns 0 if the value is 0, 1 if it's positive, and -1 if it's negative.
		/// If you need a normal sign function, consider using Sign() instead.
		/// </summary>
		/// <returns></returns>
		public static int SignZero (int val) { return (val < 0) ? -1 : (val > 0) ? 1 : 0; }

		/// <summary>
		/// Zero counts as positive here, as in the int overloads above.
		/// </summary>
		public static sbyte Sign (sbyte val) { return (val < 0) ? ((sbyte) (-1)) : ((sbyte) 1); }
		public static sbyte Sign (sbyte val, sbyte amount) { return (val < 0) ? ((sbyte) (-amount)) : amount; }

		public static short Sign (short val) { return (val < 0) ? ((short) (-1)) : ((short) 1); }
		public static short Sign (short val, short amount) { return (val < 0) ? ((short) (-amount)) : amount; }
		public static short SignZero (short val) { return (val < 0) ? ((short) (-1)) : (val > 0) ? (short) (1) : (short) (0); }

		public static long Sign (long val) { return (val < 0) ? -1L : 1L; }
		public static long Sign (long val, long amount) { return (val < 0) ? -amount : amount; }
		public static long SignZero (long val) { return (val < 0) ? -1L : (val > 0) ? 1L : 0L; }

		public static float Sign (float val) { return (val < 0) ? -1f : 1f; }
		public static float Sign (float val, float amount) { return (val < 0) ? -amount : amount; }

		public static double Sign (double val) { return (val < 0) ? -1d : 1d; }
		public static double Sign (double val, double amount) { return (val < 0) ? -amount : amount; }

		/// <summary>
		/// NaN fails the &lt; compare and reports +1.
		/// </summary>
		public static int  SignInt (float  val) { return (val < 0) ? -1 : 1; }
		public static int  SignInt (float  val, int amount) { return (val < 0) ? -amount : amount; }

		public static int  SignInt (double val) { return (val < 0) ? -1 : 1; }
		public static int  SignInt (double val, int amount) { return (val < 0) ? -amount : amount; }

		/// <summary>
		/// The dead zone is Epsilon wide, and values within ±0.00001 report 0.
		/// </summary>
		public static float SignZero (float val) { return (val < -Epsilon) ? -1f : ((val > Epsilon) ? 1f : 0f); }
		public static float SignZero (float val, float amount) { return (val < -Epsilon) ? -amount : ((val > Epsilon) ? amount : 0f); }

		public static int SignZeroInt (float val) { return (val < -Epsilon) ? -1 : ((val > Epsilon) ? 1 : 0); }
		public static int SignZeroInt (float val, int amount) { return (val < -Epsilon) ? -amount : ((val > Epsilon) ? amount : 0); }

		/// <summary>
		/// The dead zone is caller-given and inclusive, so val equal to delta reports 0. A delta of
		/// 0 gives a plain three-way sign.
		/// </summary>
		public static float SignDeltaZero (float val, float delta) { return (val < -delta) ? -1f : ((val > delta) ? 1f : 0f); }
		public static float SignDeltaZero (float val, float delta, float amount) { return (val < -delta) ? -amount : ((val > delta) ? amount : 0f); }

		public static int SignDeltaZeroInt (float val, float delta) { return (val < -delta) ? -1 : ((val > delta) ? 1 : 0); }
		public static int SignDeltaZeroInt (float val, float delta, int amount) { return (val < -delta) ? -amount : ((val > delta) ? amount : 0); }
		#endregion

		#region Min / Max
		/// <summary>
		/// Returns a if a is less than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static sbyte Min (sbyte a, sbyte b) { return (a < b) ? a : b; }
		/// <summary>
		/// Returns a if a is greater than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static sbyte Max (sbyte a, sbyte b) { return (a > b) ? a : b; }
		/// <summary>
		/// Returns a if a is less than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static byte Min (byte a, byte b) { return (a < b) ? a : b; }
		/// <summary>
		/// Returns a if a is greater than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static byte Max (byte a, byte b) { return (a > b) ? a : b; }
		/// <summary>
		/// Returns a if a is less than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static ushort Min (ushort a, ushort b) { return (a < b) ? a : b; }
		/// <summary>
		/// Returns a if a is greater than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static ushort Max (ushort a, ushort b) { return (a > b) ? a : b; }
		/// <summary>
		/// Returns a if a is less than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static short Min (short a, short b) { return (a < b) ? a : b; }
		/// <summary>
		/// Returns a if a is greater than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static short Max (short a, short b) { return (a > b) ? a : b; }
		/// <summary>
		/// Returns a if a is less than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static uint Min (uint a, uint b) { return (a < b) ? a : b; }
		/// <summary>
		/// Returns a if a is greater than or equal to b, b otherwise
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static uint Max (uint a, uint b) { return (a > b) ? a : b; }
		/// <summary>
		/// Returns the least value of the two values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int Min (int a, int b) { return (a < b) ? a : b; }
		/// <summary>
		/// Returns the least value of the three values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public static int Min (int a, int b, int c) { return (a < b) ? ((a < c) ? a : c) : ((b < c) ? b : c); }
		/// <summary>
		/// Returns the least value of the four values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		public static int Min (int a, int b, int c, int d) { return Min (Min (a, b), Min (c, d)); }
		/// <summary>
		/// Returns the greatest value of the two values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int Max (int a, int b) { return (a > b) ? a : b; }
		/// <summary>
		/// Returns the greatest value of the three values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public static int Max (int a, int b, int c) { return (a > b) ? ((a > c) ? a : c) : ((b > c) ? b : c); }
		/// <summary>
		/// Returns the greatest value of the four values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		public static int Max (int a, int b, int c, int d) { return Max (Max (a, b), Max (c, d)); }
		/// <summary>
		/// Returns the least value of the two values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static ulong Min (ulong a, ulong b) { return (a < b) ? a : b; }
		/// <summary>
		/// Returns the greatest value of the two values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static ulong Max (ulong a, ulong b) { return (a > b) ? a : b; }
		/// <summary>
		/// Returns the least value of the two values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static long Min (long a, long b) { return (a < b ? a : b); }
		/// <summary>
		/// Returns the least value of the three values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public static long Min (long a, long b, long c) { return (a < b) ? ((a < c) ? a : c) : ((b < c) ? b : c); }
		/// <summary>
		/// Returns the least value of the four values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		public static long Min (long a, long b, long c, long d) { return Min ((a < b ? a : b), (c < d ? c : d)); }
		/// <summary>
		/// Returns the greatest value of the two values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static long Max (long a, long b) { return (a > b ? a : b); }
		/// <summary>
		/// Returns the greatest value of the three values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public static long Max (long a, long b, long c) { return (a > b) ? ((a > c) ? a : c) : ((b > c) ? b : c); }
		/// <summary>
		/// Returns the greatest value of the four values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		public static long Max (long a, long b, long c, long d) { return Max ((a > b ? a : b), (c > d ? c : d)); }
		/// <summary>
		/// Returns the smallest float between a and b
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static float Min (float a, float b) { return (a < b ? a : b); }
		/// <summary>
		/// Returns the smallest float value between the three values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public static float Min (float a, float b, float c) { return (a < b) ? ((a < c) ? a : c) : ((b < c) ? b : c); }
		/// <summary>
		/// Returns the smallest float value between the four values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		public static float Min (float a, float b, float c, float d) { return Min ((a < b ? a : b), (c < d ? c : d)); }
		/// <summary>
		/// Returns the largest float between a and b
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static float Max (this float a, float b) { return (a > b ? a : b); }
		/// <summary>
		/// Returns the largest float value between the three values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public static float Max (float a, float b, float c) { return (a > b) ? ((a > c) ? a : c) : ((b > c) ? b : c); }
		/// <summary>
		/// Returns the largest float value between the four values supplied
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		public static float Max (float a, float b, float c, float d) { return Max ((a > b ? a : b), (c > d ? c : d)); }
		/// <summary>
		/// Finds min and max of three values in at most three compares.
		/// </summary>
		public static void MinMax (float a, float b, float c, out float min, out float max)
		{
			if (a < b)
			{
				if (a < c) // a is least
				{
					min = a;
					max = (b > c ? b : c);
				}
				else // c is least
				{
					// Here c ≤ a < b, so b is the max without another compare.
					min = c;
					max = b;
				}
			}
			else
			{
				// b ≤ a, so b or c is the min, and a or c is the max.
				min = (b < c ? b : c);
				max = (a > c ? a : c);
			}
		}
		/// <summary>
		/// Covers every ordering of the four values with at most five compares per branch, since
		/// each branch reuses the order it already knows.
		/// </summary>
		public static void MinMax (float a, float b, float c, float d, out float min, out float max)
		{
			if (a < b)
			{
				if (a < c)
				{
					// a < b and a < c, so the only remaining question is a against d.
					if (a < d) { min = a; max = Max (b, c, d); }
					else       { min = d; max = Max (b, c); }
				}
				else
				{
					// Here c ≤ a < b, so min is among c and d, and max is among b and d.
					min = Min (c, d);
					max = Max (b, d);
				}
			}
			else if (a > c)
			{
				// Here b ≤ a and c < a, so max is a or d.
				if (a > d) { min = Min (b, c, d); max = a; }
				else       { min = Min (b, c); max = d; }
			}
			else
			{
				// Here b ≤ a ≤ c, so min is among b and d, and max is among c and d.
				min = Min (b, d);
				max = Max (c, d);
			}
		}

		/// <summary>
		/// Returns the smallest double between a and b
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static double Min (double a, double b) { return (a < b ? a : b); }
		/// <summary>
		/// Returns the largest double between a and b
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static double Max (double a, double b) { return (a > b ? a : b); }

		/// <summary>
		/// Returns the smallest value based in the absolute value (always positive)
		/// of the two values provided.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static int MinMagnitude (int x, int y) { return (Abs (x) <= Abs (y)) ? x : y; }
		/// <summary>
		/// Returns the largest value based in the absolute value (always positive)
		/// of the two values provided.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static int MaxMagnitude (int x, int y) { return (Abs (x) >= Abs (y)) ? x : y; }
		#endregion

		#region Clamp
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static sbyte Clamp (sbyte val, sbyte min, sbyte max) { return (val < min) ? min : ((val > max) ? max : val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static byte Clamp (byte val, byte min, byte max) { return (val < min) ? min : ((val > max) ? max : val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static ushort Clamp (ushort val, ushort min, ushort max) { return (val < min) ? min : ((val > max) ? max : val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static short Clamp (short val, short min, short max) { return (val < min) ? min : ((val > max) ? max : val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static void Clamp (ref short val, short min, short max) { val = (val < min) ? min : ((val > max) ? max : val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static ulong Clamp (ulong val, ulong min, ulong max) { return (val < min) ? min : ((val > max) ? max : val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static long Clamp (long val, long min, long max) { return (val < min ? min : (val > max ? max : val)); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static int ClampInt (uint val, int min, int max) { return (val < min) ? min : ((val > max) ? max : (int)val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static uint Clamp (uint val, uint min, uint max) { return (val < min) ? min : ((val > max) ? max : val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static int Clamp (this int val, int min, int max) { return (val < min ? min : (val > max ? max : val)); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static void Clamp (ref int val, int min, int max) { val = (val < min ? min : (val > max ? max : val)); }

		/// <summary>
		/// Clamps a value in positive way.
		/// <seealso cref="Mathr.ClampNegative"/>
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int ClampPositive (int val) { return (val < 0) ? 0 : val; }
		/// <summary>
		/// Clamps a value in negative way.
		/// <seealso cref="Mathr.ClampPositive"/>
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int ClampNegative (int val) { return (val > 0) ? 0 : val; }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static float Clamp (float val, float min, float max) { return (val < min ? min : (val > max ? max : val)); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static void Clamp (ref float val, float min, float max) { val = (val < min ? min : (val > max ? max : val)); }
		/// <summary>
		/// Clamps a value between 0 and 1.
		/// </summary>
		/// <param name="percent"></param>
		/// <returns></returns>
		public static float Clamp01 (this float val) { return val < 0f ? 0f : val > 1f ? 1f : val; }
		/// <summary>
		/// Clamps a value in positive way.
		/// <seealso cref="Mathr.ClampNegative"/>
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static float ClampPositive (float val) { return (val < 0f) ? 0f : val; }
		/// <summary>
		/// Clamps a value in negative way.
		/// <seealso cref="Mathr.ClampPositive"/>
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static float ClampNegative (float val) { return (val > 0f) ? 0f : val; }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static double Clamp (double val, double min, double max) { return val < min ? min : (val > max ? max : val); }
		/// <summary>
		/// Clamps a value between minimum and maximum values, inclusive.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static void Clamp (ref double val, double min, double max) { val = (val < min ? min : (val > max ? max : val)); }
		/// <summary>
		/// Clamps a value between 0 and 1.
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double Clamp01 (double val) { return val < 0d ? 0d : val > 1d ? 1d : val; }
		/// <summary>
		/// Clamps a value in positive way.
		/// <seealso cref="Mathr.ClampNegative"/>
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double ClampPositive (double val) { return (val < 0d) ? 0d : val; }
		/// <summary>
		/// Clamps a value in negative way.
		/// <seealso cref="Mathr.ClampPositive"/>
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double ClampNegative (double val) { return (val > 0d) ? 0d : val; }
		#endregion
		#region InRange
		/// <summary>
		/// Returns if a value is within a specific min-max range.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static bool InRange (byte   number, byte   min, byte   max) { return number >= min && number <= max; }
		/// <summary>
		/// Returns if a value is within a specific min-max range.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static bool InRange (short  number, short  min, short  max) { return number >= min && number <= max; }
		/// <summary>
		/// Returns if a value is within a specific min-max range.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static bool InRange (int    number, int    min, int    max) { return number >= min && number <= max; }
		/// <summary>
		/// Returns if a value is within a specific min-max range.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static bool InRange (long   number, long   min, long   max) { return number >= min && number <= max; }
		/// <summary>
		/// Returns if a value is within a specific min-max range.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static bool InRange (float  number, float  min, float  max) { return number >= min && number <= max; }
		/// <summary>
		/// Returns if a value is within a specific min-max range.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static bool InRange (double number, double min, double max) { return number >= min && number <= max; }
		#endregion

		#region IsPolar
		/// <summary>
		/// Checks if two magnitudes are both positive or both negative
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static bool IsPolar (int  a, int  b) { return (a >= 0) == (b >= 0); }
		/// <summary>
		/// Checks if two magnitudes are both positive or both negative
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static bool IsPolar (int  a, float  b) { return (a >= 0) == (b >= 0); }
		/// <summary>
		/// Zero counts as positive, so (0, -1) is not polar.
		/// </summary>
		public static bool IsPolar (int  a, double b) { return (a >= 0) == (b >= 0); }
		public static bool IsPolar (float a, float b) { return (a >= 0) == (b >= 0); }
		public static bool IsPolar (float a, double b) { return (a >= 0) == (b >= 0); }
		public static bool IsPolar (double a, double b) { return (a >= 0) == (b >= 0); }
		/// <summary>
		/// Checks if two magnitudes are both positive or both negative
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static bool IsPolarOrZero (int  a, int  b) { return (a >= 0) == (b >= 0) || (a <= 0) == (b <= 0); }
		/// <summary>
		/// Checks if two magnitudes are both positive or both negative
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static bool IsPolarOrZero (float a, float b) { return (a >= 0) == (b >= 0) || (a <= 0) == (b <= 0); }
		/// <summary>
		/// Zero matches either sign: (0, -1) is true and (1, -1) is false, as in the overloads
		/// above.
		/// </summary>
		public static bool IsPolarOrZero (double a, double b) { return (a >= 0) == (b >= 0) || (a <= 0) == (b <= 0); }
		#endregion

		#region Closest
		/// <summary>
		/// Returns the closest number between a and b from input. 
		/// </summary>
		/// <param name="input"></param>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int Closest (int   input, int   a, int   b) { return (Abs (a - input) <= Abs (b - input)) ? a : b; }
		/// <summary>
		/// Returns the closest number between a and b from input. 
		/// </summary>
		/// <param name="input"></param>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int Closest (float input, int   a, int   b) { return (Abs (a - input) <= Abs (b - input)) ? a : b; }
		/// <summary>
		/// Returns the closest number between a and b from input. 
		/// </summary>
		/// <param name="input"></param>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static float Closest (float input, float a, float b) { return (Abs (a - input) <= Abs (b - input)) ? a : b; }
		/// <summary>
		/// Ties go to a, as in the overloads above.
		/// </summary>
		public static double Closest (double input, double a, double b) { return (Abs (a - input) <= Abs (b - input)) ? a : b; }
		#endregion

		#region Odd Equality
		/// <summary>
		/// Checks if two floating point values are approximately equal, in the direction a > b.
		/// Uses a global epsilon for comparision.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static bool Approximately (float a, float b) { return a <= b + Epsilon && a >= b - Epsilon; }
		/// <summary>
		/// Checks if two floating point values are approximately equal, in the direction a > b.
		/// Uses a global epsilon for comparision.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static bool Approximately (float a, float b, float maxDelta) { return a <= b + maxDelta && a >= b - maxDelta; }

		/// <summary>
		/// The bounds are inclusive. NaN on either side fails both compares and is never
		/// approximately equal.
		/// </summary>
		public static bool Approximately (double a, double b) { return a <= b + EpsilonD && a >= b - EpsilonD; }
		public static bool Approximately (double a, double b, double maxDelta) { return a <= b + maxDelta && a >= b - maxDelta; }

		/// <summary>
		/// Returns true if supplied value is approximately 0
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsZero (this float value) { return value <= Epsilon && value >= -Epsilon; }
		/// <summary>
		/// Returns true if supplied value falls in -maxDelta - maxDelta range
		/// </summary>
		/// <param name="value"></param>
		/// <param name="maxDelta"></param>
		/// <returns></returns>
		public static bool IsZero (float value, float maxDelta) { return value <= maxDelta && value >= -maxDelta; }
		/// <summary>
		/// Returns true if supplied value is approximately 1
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsOne (float value) { return value <= 1f + Epsilon && value >= 1f - Epsilon; }
		/// <summary>
		/// Returns true if supplied value falls in 1 - maxDelta - 1 + maxDelta range
		/// </summary>
		/// <param name="value"></param>
		/// <param name="maxDelta"></param>
		/// <returns></returns>
		public static bool IsOne (float value, float maxDelta) { return value <= 1f + maxDelta && value >= 1f - maxDelta; }
		#endregion

		#region Rounding
		/// <summary>
		/// Gets the float ceiling value of the supplied value.
		/// 1.000 -> 1.000
		/// 1.001 -> 2.000
		/// -1.000 -> -1.000
		/// -1.001 -> -1.000
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static float Ceil (float val) { return CeilInt (val); }
		/// <summary>
		/// Gets the int ceiling value of the supplied value.
		/// 1.000 -> 1
		/// 1.001 -> 2
		/// -1.000 -> -1
		/// -1.001 -> -1
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int CeilInt (float val) { return val <= 0f ? ((int)val) : (int)(val - Epsilon) + 1; }
		/// <summary>
		/// Gets the float ceiling value of the supplied value.
		/// 1.000 -> 1.000
		/// 1.001 -> 2.000
		/// -1.000 -> -1.000
		/// -1.001 -> -1.000
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double Ceil (double val) { return CeilInt (val); }
		/// <summary>
		/// Gets the int ceiling value of the supplied value.
		/// 1.000 -> 1
		/// 1.001 -> 2
		/// -1.000 -> -1
		/// -1.001 -> -1
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int CeilInt (double val) { return val <= 0d ? ((int)val) : (int)(val - 0.000001) + 1; }
		/// <summary>
		/// Gets the float absolute floor value of the supplied value.
		/// 1.000 -> 1.000
		/// 1.999 -> 1.000
		/// -1.000 -> -1.000
		/// -1.001 -> -2.000
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static float Floor (float val) { return val < 0f && val != (int)val ? ((int)val) - 1 : ((int)val); }
		/// <summary>
		/// Gets the int absolute floor value of the supplied value.
		/// 1.000 -> 1
		/// 1.999 -> 1
		/// -1.000 -> -1
		/// -1.001 -> -2
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int FloorInt (float val) { return val < 0f && val != (int)val ? ((int)val) - 1 : ((int)val); }
		public static short FloorShort (float val) { return val < 0f && val != (int)val ? ((short)((int)val - 1)) : ((short)val); }
		/// <summary>
		/// Gets the double absolute floor value of the supplied value.
		/// 1.000 -> 1.000
		/// 1.999 -> 1.000
		/// -1.000 -> -1.000
		/// -1.001 -> -2.000
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double Floor (double val) { return val < 0d && val != (long)val ? ((long)val) - 1L : ((long)val); }
		/// <summary>
		/// Gets the int absolute floor value of the supplied value.
		/// 1.000 -> 1
		/// 1.999 -> 1
		/// -1.000 -> -1
		/// -1.001 -> -2
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int FloorInt (double val) { return val < 0d && val != (int)val ? ((int)val) - 1 : ((int)val); }
		/// <summary>
		/// Gets the float nearest value of the supplied value.
		/// 1.5 -> 2.000
		/// 1.4 -> 1.000
		/// -1.000 -> -1.000
		/// -1.001 -> -1.000
		/// -1.499 -> -1.000
		/// -1.5 -> -2.000
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static float Round (float val) { return (int)(val + (val > 0 ? 0.5f : (val < 0 ? -0.5f : 0))); }
		/// <summary>
		/// Gets the double nearest value of the supplied value.
		/// 1.5 -> 2.000
		/// 1.4 -> 1.000
		/// -1.000 -> -1.000
		/// -1.001 -> -1.000
		/// -1.499 -> -1.000
		/// -1.5 -> -2.000
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double Round (double val) { return (int)(val + (val > 0 ? 0.5 : (val < 0 ? -0.5 : 0))); }
		/// <summary>
		/// Gets the int nearest value of the supplied value.
		/// 1.5 -> 2
		/// 1.4 -> 1
		/// -1.000 -> -1
		/// -1.001 -> -1
		/// -1.499 -> -1
		/// -1.5 -> -2
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int RoundInt (float val) { return (int)(val + (val > 0 ? 0.5f : (val < 0 ? -0.5f : 0))); }
		/// <summary>
		/// Gets the int nearest value of the supplied value.
		/// 1.5 -> 2
		/// 1.4 -> 1
		/// -1.000 -> -1
		/// -1.001 -> -1
		/// -1.499 -> -1
		/// -1.5 -> -2
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int RoundInt (double val) { return (int)(val + (val > 0 ? 0.5 : (val < 0 ? -0.5 : 0))); }
		/// <summary>
		/// Gets the long nearest value of the supplied value.
		/// 1.5 -> 2
		/// 1.4 -> 1
		/// -1.000 -> -1
		/// -1.001 -> -1
		/// -1.499 -> -1
		/// -1.5 -> -2
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static long RoundLong (float val) { return (long)(val + (val > 0 ? 0.5f : (val < 0 ? -0.5f : 0))); }
		/// <summary>
		/// Gets the long nearest value of the supplied value.
		/// 1.5 -> 2
		/// 1.4 -> 1
		/// -1.000 -> -1
		/// -1.001 -> -1
		/// -1.499 -> -1
		/// -1.5 -> -2
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static long RoundLong (double val) { return (long)(val + (val > 0 ? 0.5 : (val < 0 ? -0.5 : 0))); }
		/// <summary>
		/// Rounds the value away from zero, to the next integer.
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static float Snap (float val) { return Round (val + (val > 0f ? 0.5f : -0.5f)); }
		/// <summary>
		/// Basically rounds the value to the nearest multiple of the supplied number.
		/// Multiples of that interval are obvious ticks of the value.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="toInterval"></param>
		/// <returns></returns>
		public static float Snap (this float val, float toInterval) { return Round (val / toInterval) * toInterval; }
		/// <summary>
		/// Rounds the value away from zero, to the next integer.
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int SnapInt (float val) { return RoundInt (val + (val > 0f ? 0.5f : -0.5f)); }
		/// <summary>
		/// Rounds the value away from zero, to the next integer.
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static double Snap (double val) { return Round (val + (val > 0 ? 0.5f : -0.5f)); }
		/// <summary>
		/// Basically rounds the value to the nearest multiple of the supplied number.
		/// Multiples of that interval are obvious ticks of the value.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="toInterval"></param>
		/// <returns></returns>
		public static double Snap (double val, double toInterval) { return Round (val / toInterval) * toInterval; }
		/// <summary>
		/// Rounds the value away from zero, to the next integer.
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static int SnapInt (double val) { return RoundInt (val + (val > 0 ? 0.5f : -0.5f)); }
		/// <summary>
		/// Snaps the supplied value to the supplied interval.
		/// </summary>
		/// <param name="val"></param>
		/// <param name="toInterval"></param>
		/// <returns></returns>
		public static int Snap (int val, int toInterval) { return RoundInt ((double)val / toInterval) * toInterval; }
		#endregion

		#region Circular Computation
		/// <summary>
		/// Wraps the number circularly
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public static void CircularWrap (ref int val, int min, int max)
		{
			// max must differ from min, since with a zero span the loops never move val. Each pass
			// shifts by one span, so far-off values take many passes. Both ends are kept: with
			// 0..360, 370 → 10, -10 → 350 and 720 → 360.
			var diff = Abs (max - min);
			while (val < min) val = val + diff;
			while (val > max) val = val - diff;
		}
		/// <summary>
		/// Wraps the number circularly
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public static int CircularWrap (int val, int min, int max)
		{
			// Same rules as the ref overload above.
			var diff = Abs (max - min);
			while (val < min) val += diff;
			while (val > max) val -= diff;
			return val;
		}
		/// <summary>
		/// Wraps the number circularly
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public static void CircularWrap (ref float val, float min, float max)
		{
			// Same rules as the int overloads, with float steps.
			var diff = Abs (max - min);
			while (val < min) val = val + diff;
			while (val > max) val = val - diff;
		}
		/// <summary>
		/// Wraps the number circularly
		/// </summary>
		/// <param name="val"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public static float CircularWrap (float val, float min, float max)
		{
			// Same rules as the ref float overload.
			var diff = Abs (max - min);
			while (val < min) val += diff;
			while (val > max) val -= diff;
			return val;
		}
		/// <summary>
		/// Rounds toward zero to a multiple of to, because % keeps the sign of val: (17, 5) gives
		/// 15 and (-17, 5) gives -15. A zero to throws for int and yields NaN for float and double.
		/// </summary>
		public static int Relative (int val, int to) { return val - val % to; }
		public static float Relative (float val, int to) { return val - val % to; }
		public static float Relative (float val, float to) { return val - val % to; }
		public static double Relative (double val, int to) { return val - val % to; }
		public static double Relative (double val, float to) { return val - val % to; }
		#endregion

		#region Value Computation
		/// <summary>
		/// Returns the positive difference of two values
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static float Difference (float a, float b) { return Abs (a > b ? a - b : b - a); }
		/// <summary>
		/// Returns the positive difference of two values
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static double Difference (double a, double b) { return Abs (a > b ? a - b : b - a); }
		/// <summary>
		/// Returns the positive difference of two values
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int Difference (int a, int b) { return Abs (a > b ? a - b : b - a); }
		/// <summary>
		/// Returns the difference between to cyclical floats,
		/// reduced to at most half of the min-max range.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public static float DifferenceCyclical (float a, float b, float min, float max)
		{ 
			var range = max - min;
			var halfVal = range * 0.5f;
			var diff = Abs (b - a);
			while (diff > halfVal) diff = Abs (range - diff);
			return diff;
		}
		/// <summary>
		/// Gets the avarage of the a and b inputs.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static float Avarage (float a, float b) { return (a + b) * 0.5f; }
		/// <summary>
		/// Gets the avarage of the a, b, and c values
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <returns></returns>
		public static float Avarage (float a, float b, float c) { return (a + b + c) * 0.33333333f; }
		/// <summary>
		/// Gets the avarage of the a, b, c, and d values
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="c"></param>
		/// <param name="d"></param>
		/// <returns></returns>
		public static float Avarage (float a, float b, float c, float d) { return (a + b + c + d) * Quarter; }
		/// <summary>
		/// Calculates the avarage of all the values in supplied array
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public static float Avarage (float[] values)
		{
			// An empty array gives 0 / 0, which is NaN. A null array throws on Length.
			var output = 0f;
			for (int i = 0; i < values.Length; i++)
				output += values[i];
			return output / values.Length;
		}
		/// <summary>
		/// Calculates the avarage of all the values in supplied array
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public static double Avarage (double[] values)
		{
			var output = 0d;
			for (int i = 0; i < values.Length; i++)
				output += values[i];
			return output / values.Length;
		}
		/// <summary>
		/// Checks if the difference between the supplied a and b numbers are small,
		/// if so, regards the avarage of both numbers as the medium value,
		/// otherwise returns the supplied numbers.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static byte MediumValue (byte a, byte b)
		{
			// Both branches step down from the larger value by half the gap, with the half rounded
			// up, so the order does not matter: (2, 5) and (5, 2) both give 3.
			int diff;
			if (a > b)
			{
				diff = a - b;
				return (byte) ((diff == 0) ? a : a - RoundInt (diff * .5f));
			}
			else
			{
				diff = b - a;
				return (byte) ((diff == 0) ? a : b - RoundInt (diff * .5f));
			}
		}
		/// <summary>
		/// Checks if the difference between the supplied a and b numbers are small,
		/// if so, regards the avarage of both numbers as the medium value,
		/// otherwise returns the supplied numbers.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static int MediumValue (int a, int b)
		{
			// Same midpoint rule as the byte overload.
			int diff;
			if (a > b)
			{
				diff = a - b;
				return (diff == 0) ? a : a - RoundInt (diff * .5f);
			}
			else
			{
				diff = b - a;
				return (diff == 0) ? a : b - RoundInt (diff * .5f);
			}
		}
		/// <summary>
		/// Checks if the difference between the supplied a and b numbers are small,
		/// if so, regards the avarage of both numbers as the medium value,
		/// otherwise returns the supplied numbers.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static float MediumValue (float a, float b)
		{
			// When the gap is within Epsilon, a is returned unchanged; otherwise the result is the
			// exact midpoint.
			float diff;
			if (a > b)
			{
				diff = a - b;
				return IsZero (diff) ? a : a - diff * .5f;
			}
			else
			{
				diff = b - a;
				return IsZero (diff) ? a : b - diff * .5f;
			}
		}
		/// <summary>
		/// Checks if the difference between the supplied a and b numbers are small,
		/// if so, regards the avarage of both numbers as the medium value,
		/// otherwise returns the supplied numbers.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static double MediumValue (double a, double b)
		{
			// Exact midpoint, and equal inputs return a.
			double diff;
			if (a > b)
			{
				diff = a - b;
				return diff == 0 ? a : a - diff * .5;
			}
			else
			{
				diff = b - a;
				return diff == 0 ? a : b - diff * .5;
			}
		}
		/// <summary>
		/// Divides two integers as floats
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static float DivF (int a, int b) { return (float)a / (float)b; }
		#endregion

		#region Linear Seeking
		/// <summary>
		/// Seeks the input to the target
		/// </summary>
		/// <param name="input"></param>
		/// <param name="target"></param>
		/// <param name="maxStep"></param>
		/// <returns></returns>
		public static short SeekLinear (short input, short target, short maxStep)  { return (short)(input + Mathr.Clamp (target - input, -maxStep, maxStep)); }
		/// <summary>
		/// Seeks the input to the target
		/// </summary>
		/// <param name="input"></param>
		/// <param name="target"></param>
		/// <param name="maxStep"></param>
		/// <returns></returns>
		public static void SeekLinear (ref short input, short target, short maxStep) { input = (short)(input + Mathr.Clamp (target - input, -maxStep, maxStep)); } 
		/// <summary>
		/// Seeks the input to the target
		/// </summary>
		/// <param name="input"></param>
		/// <param name="target"></param>
		/// <param name="maxStep"></param>
		/// <returns></returns>
		public static int SeekLinear (int input, int target, int maxStep) { return input + Mathr.Clamp (target - input, -maxStep, maxStep); }
		/// <summary>
		/// Seeks the input to the target
		/// </summary>
		/// <param name="input"></param>
		/// <param name="target"></param>
		/// <param name="maxStep"></param>
		/// <returns></returns>
		public static void SeekLinear (ref int input, int target, int maxStep) { input = input + Mathr.Clamp (target - input, -maxStep, maxStep); }
		/// <summary>
		/// Seeks the input to the target
		/// </summary>
		/// <param name="input"></param>
		/// <param name="target"></param>
		/// <param name="speed"></param>
		/// <returns></returns>
		public static float SeekLinear (float input, float target, float speed)
		{
			// Drops the reached flag returned by the ref overload.
			SeekLinear (ref input, target, speed);
			return input;
		}
		/// <summary>
		/// Seeks the input to the target, returns
		/// true if the value is approximately correct.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="target"></param>
		/// <param name="speed"></param>
		/// <returns></returns>
		public static bool SeekLinear (ref float input, float target, float speed)
		{
			// speed is expected to be non-negative. A step that passes the target is cut to target
			// and reports true. Landing exactly on target reports false, and the next call sees
			// equality and reports true.
			if (input > target) // reached, beyond target
			{
				input -= speed;
				if (input < target)
				{
					input = target;
					return true;
				}
				else return false;
			}
			else if (input < target) // need to increase
			{
				input += speed;
				if (input > target)
				{
					input = target;
					return true;
				}
				else return false;
			}
			else return true;
		}
		/// <summary>
		/// Seeks the input to the target
		/// </summary>
		/// <param name="input"></param>
		/// <param name="target"></param>
		/// <param name="speed"></param>
		/// <returns></returns>
		public static double SeekLinear (double input, double target, double speed)
		{
			SeekLinear (ref input, target, speed);
			return input;
		}
		/// <summary>
		/// Seeks the input to the target, returns
		/// true if the value is approximately correct.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="target"></param>
		/// <param name="speed"></param>
		/// <returns></returns>
		public static bool SeekLinear (ref double input, double target, double speed)
		{
			// Same rules as the float ref overload.
			if (input > target) // reached, beyond target
			{
				input -= speed;
				if (input < target)
				{
					input = target;
					return true;
				}
				else return false;
			}
			else if (input < target) // need to increase
			{
				input += speed;
				if (input > target)
				{
					input = target;
					return true;
				}
				else return false;
			}
			else return true;
		}
		/// <summary>
		/// Tends the input value towards the target value.
		/// The input will never pass the current value.
		/// In an exponential way.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="speed"></param>
		public static float TendTo (float input, float target, float speed)
		{
			// speed is the fraction of the remaining gap closed per call: input 10, target 0,
			// speed 0.25 gives 7.5. The value stays between input and target only for speed in
			// 0..1. Within Epsilon it returns target, so repeated calls settle.
			if (Approximately (input, target)) return target;
			return input - (input - target) * speed;
		}
		/// <summary>
		/// Tends the input value towards the target value.
		/// The input will never pass the current value.
		/// In an exponential way.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="speed"></param>
		public static void TendTo (ref float input, float target, float speed)
		{
			// Unlike the value-returning overload, this leaves input as it is within Epsilon
			// instead of setting it to target.
			if (Approximately (input, target)) return;
			input = input - (input - target) * speed;
		}
		/// <summary>
		/// Tends the input value towards the target value.
		/// The input will never pass the current value.
		/// In an exponential way.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="speed"></param>
		public static double TendTo (double input, double target, double speed)
		{
			// Same rules as the float overload, using EpsilonD.
			if (Approximately (input, target)) return target;
			return input - (input - target) * speed;
		}
		/// <summary>
		/// Tends the input value towards the target value.
		/// The input will never pass the current value.
		/// In an exponential way.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="speed"></param>
		public static void TendTo (ref double input, double target, double speed)
		{
			if (Approximately (input, target)) return;
			input = input - (input - target) * speed;
		}
		#endregion

		#region Circular Seeking
		/// <summary>
		/// Value-returning form of the ref overload below, with the same rules.
		/// </summary>
		public static float LinearToCyclical (
			float  input, 
			float  target, 
			float  speed, 
			float  min, 
			float  max)
		{
			LinearToCyclical (ref input, target, speed, min, max);
			return input;
		}

		/// <summary>
		/// Steps input toward target inside the cyclic range min..max by at most speed, along
		/// whichever is shorter: the direct path or one of the two paths that wrap past the ends.
		/// input and target are expected to lie inside min..max.
		/// </summary>
		public static void LinearToCyclical (
			ref float  input, 
			      float  target, 
			      float  speed, 
			      float  min, 
			      float  max)
		{
			// Within Epsilon the value is left as it is and not set to target.
			if (Approximately (input, target)) return;
			var diffClosest = Mathr.Difference (target, input);
			// Path length going down from input to min, then from max down to target.
			var diffFarLeft = Mathr.Difference (input, min) + Mathr.Difference (max, target);
			// Path length going up from input to max, then from min up to target.
			var diffFarRight = Mathr.Difference (input, max) + Mathr.Difference (min, target);
			// The direct path wins ties against both wrap paths.
			if (diffClosest <= diffFarRight) // closest is <= far right
			{
				if (diffClosest <= diffFarLeft) // closest is <= far left
				{
					input = SeekLinear (input, target, speed);
				}
				else // closest is > far left
				{
					if (diffFarLeft < diffFarRight)
					{
						// Wraps the part that went below min onto the top of the range. With min
						// 0, max 360, input 10, target 350 and speed 20, the down-wrap path is 20
						// long and input becomes 360 - 10 = 350. Only one wrap is applied, so a
						// speed larger than max - min can leave the value outside the range.
						input -= speed;
						if (input < min)
							input = max - Abs (input - min);
					}
					else 
					{
						input += speed;
						if (input > max)
							input = min + Abs (input - max);
					}
				}
			}
			else // closest is > far right
			{
				// The up-wrap path is shorter than the direct one. Any excess over max is carried
				// onto min.
				input += speed;
				if (input > max)
					input = min + Abs (input - max);
			}
		}
		#endregion

		#region Loop
		/// <summary>
		/// Extension that applies the wrap rule of mode after the timer has run past start or end.
		/// It returns false, with timer and direction untouched, for any mode not listed.
		/// </summary>
		public static bool Loop (this LoopMode mode, ref float timer, ref bool animationDirection, float start, float end)
		{
			switch (mode)
			{
				case LoopMode.Loop:
					// Carries the overshoot past end onto start: start 0, end 1, timer 1.2 becomes
					// 0.2.
					timer = start + (timer - end);
					animationDirection = true;
					return true;
				case LoopMode.Reverse:
					// Carries the undershoot below start onto end: timer -0.2 becomes 0.8.
					timer = end + (timer - start);
					animationDirection = false;
					return true;
				case LoopMode.PingPong:
					// PingPong alternates between the two formulas above and flips
					// animationDirection on every call.
					if (animationDirection)
					{
						timer = start + (timer - end);
						animationDirection = false;
					}
					else
					{
						timer = end + (timer - start);
						animationDirection = true;
					}
					return true;
				default: return false;
			}
		}

		/// <summary>
		/// Same rules as the float overload, applied to fint values.
		/// </summary>
		public static bool Loop (this LoopMode mode, ref fint timer, ref bool animationDirection, fint start, fint end)
		{
			switch (mode)
			{
				case LoopMode.Loop:
					timer = start + (timer - end);
					animationDirection = true;
					return true;
				case LoopMode.Reverse:
					timer = end + (timer - start);
					animationDirection = false;
					return true;
				case LoopMode.PingPong:
					if (animationDirection)
					{
						timer = start + (timer - end);
						animationDirection = false;
					}
					else
					{
						timer = end + (timer - start);
						animationDirection = true;
					}
					return true;
				default: return false;
			}
		}
		#endregion

		#region Interpolation

		/// <summary>
		/// Interpolates from start to end across a cyclic range, taking the wrap when the direct
		/// gap exceeds half the range. With 0..360, start 350 and end 10, the distance is 20. value
		/// 0.5 gives 360 and value 1 gives 370, because the result is not wrapped back into the
		/// range.
		/// </summary>
		public static float CircularLerp (float value, float start, float end, float min, float max)
		{
			var halfMin = Abs ((max - min) * .5f);
			var output = 0f;
			var diff = end - start;

			if (diff < -halfMin)
			{
				output = (max - min - start + end) * value;
				return start + output;
			} 
			else if (diff > halfMin)
			{
				output = -(max - min - end + start) * value;
				return start + output;
			} 
			else return start + diff * value;
		}

		/// <summary>
		/// Lerps from a to b, values outside the 0-1 range are clamped.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <returns></returns>
		public static float Lerp (this float value, float from, float to)
		{
			if (value < 0f) return from;
			if (value > 1f) return to;
			return from + (to - from) * value;
		} 

		/// <summary>
		/// Lerps from a to b, values outside these range are not clamped.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <returns></returns>
		public static float LerpUnclamped (this float value, float from, float to)
		{ 
			// This form returns to exactly at value 1 in float arithmetic, which from + (to -
			// from) * value does not always do.
			return (1f - value) * from + value * to;
		} 

		/// <summary>
		/// Also handles reversed ranges: from 10, to 0 and value 2.5 give 0.75. When from equals to
		/// and value equals both, the result is 0/0, which is NaN.
		/// </summary>
		public static float InverseLerp (float value, float from, float to)
		{
			if (from < to)
			{
				if (value < from) return 0f;
				if (value > to) return 1f;
			}
			else
			{
				if (value < to) return 1f;
				if (value > from) return 0f;
			}
			return (value - from) / (to - from);
		} 

		/// <summary>
		/// from equal to to divides by zero and gives an infinity or NaN.
		/// </summary>
		public static float InverseLerpUnclamped (float value, float from, float to)
		{
			return (value - from) / (to - from);
		} 

		/// <summary>
		/// Applies the curve 3v² - 2v³, whose slope is zero at both ends: v = 0.25 maps to 0.15625.
		/// </summary>
		public static float SmoothLerp (float value, float from, float to)
		{
			if (value <= 0f) return from;
			if (value >= 1f) return to;
			value = value * value * (3f - 2f * value);
			return (1f - value) * from + value * to;
		} 

		/// <summary>
		/// Outside 0..1 the curve turns back: v = 1.5 maps to 0 and returns from.
		/// </summary>
		public static float SmoothLerpUnclamped (float value, float from, float to)
		{
			value = value * value * (3f - 2f * value);
			return (1f - value) * from + value * to;
		} 

		/// <summary>
		/// Remaps value from from..to into minOut..maxOut with clamping: 5 in 0..10 gives 150 in
		/// 100..200.
		/// </summary>
		public static float Interpolate (float value, float from, float to, float minOut, float maxOut) 
		{
			return Lerp (InverseLerp (value, from, to), minOut, maxOut);
		}
		public static float InterpolateUnclamped (float value, float from, float to, float minOut, float maxOut) 
		{
			return LerpUnclamped (InverseLerpUnclamped (value, from, to), minOut, maxOut);
		}

		/// <summary>
		/// V shape over 0..1: 0 → 1, 0.5 → 0, 1 → 1.
		/// </summary>
		public static float LerpInOut (float t)
		{
			return Abs (t - .5f) * 2f;
		}
		#endregion

		#region Vector Math

		/// <summary>
		/// Sin and Cos also use this with 0 or 1 masks to select one of three terms.
		/// </summary>
		public static float Dot (float aX, float aY, float bX, float bY) => aX * bX + aY * bY;
		public static float Dot (float aX, float aY, float aZ, float bX, float bY, float bZ) => aX * bX + aY * bY + aZ * bZ;

		public static float VectorLengthSquared (float x, float y)            { return x * x + y * y; }
		public static float VectorLengthSquared (float x, float y, float z) { return x * x + y * y + z * z; }

		public static float VectorLength (float x, float y)            { return Sqrt (x * x + y * y); }
		public static float VectorLength (float x, float y, float z) { return Sqrt (x * x + y * y + z * z); }

		/// <summary>
		/// Normalizes the input values, returns the length.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static float VectorNormalize (ref float x, ref float y)
		{
			// A zero vector gives 1 / 0, so x and y become NaN and the returned length is 0.
			var dst = Sqrt (x * x + y * y);
			var oneOverLen = 1f / dst;
			x = x * oneOverLen;
			y = y * oneOverLen;
			return dst;
		}

		/// <summary>
		/// Normalizes the input values, returns the length.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static float VectorNormalize (ref float x, ref float y, ref float z)
		{
			var dst = Sqrt (x * x + y * y + z * z);
			var oneOverLen = 1f / dst;
			x = x * oneOverLen;
			y = y * oneOverLen;
			z = z * oneOverLen;
			return dst;
		}

		#endregion

		#region Rect Math

		/// <summary>
		/// Given two rectangles, returns true if they intersect each other, false otherwise
		/// </summary>
		/// <param name="minX1"></param>
		/// <param name="minY1"></param>
		/// <param name="maxX1"></param>
		/// <param name="maxY1"></param>
		/// <param name="minX2"></param>
		/// <param name="minY2"></param>
		/// <param name="maxX2"></param>
		/// <param name="maxY2"></param>
		/// <returns></returns>
		public static bool RectIntersectsRect2 (
			float minX1,
			float minY1,
			float maxX1,
			float maxY1,

			float minX2,
			float minY2,
			float maxX2,
			float maxY2)
		{
			// The compares are strict, so rectangles that only share an edge or a corner count as
			// intersecting. Each min is expected to be no greater than its max.
			if (minX1 > maxX2) return false;
			if (maxX1 < minX2) return false;
			if (maxY1 < minY2) return false;
			if (minY1 > maxY2) return false;

			return true;
		}

		/// <summary>
		/// Clamps a position to fit same in square
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="closestX"></param>
		/// <param name="closestY"></param>
		public static void RectClosestPoint2 (
			float x,
			float y,

			float minX,
			float minY,
			float maxX,
			float maxY,

			out float closestX,
			out float closestY)
		{
			closestX = Clamp (x, minX, maxX);
			closestY = Clamp (y, minY, maxY);
		}

		/// <summary>
		/// Clamps a position to fit same in square
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="closestX"></param>
		/// <param name="closestY"></param>
		public static void RectClampPoint2 (
			ref float x,
			ref float y,

			float minX,
			float minY,
			float maxX,
			float maxY)
		{
			Clamp (ref x, minX, maxX);
			Clamp (ref y, minY, maxY);
		}

		#endregion

		#region Trigonometrics

		public static float FastArctan2 (float y, float x)
		{
			var coeff_1 = Pi / 4f;
			var coeff_2 = 3f * coeff_1;
			// The tiny bias keeps x + abs_y and abs_y - x from both being zero at the origin. With
			// x = y = 0 the result becomes π/2 instead of 0/0.
			var abs_y = Abs (y) + 1e-10f;
			var r = 0.0f;
			float angle;

			if (x >= 0f)
			{
				// r runs from 1 on the +x axis to -1 on the y axis, and the angle is linear in r.
				// x = 1, y = 1 gives r ≈ 0 and an angle of π/4.
				r = (x - abs_y) / (x + abs_y);
				angle = coeff_1 - coeff_1 * r;
			}
			else
			{
				// This is the left half-plane counterpart. x = -1, y = 1 gives r = 0 and an angle
				// of 3π/4.
				r = (x + abs_y) / (abs_y - x);
				angle = coeff_2 - coeff_1 * r;
			}

			// Only |y| is used above, so the result is mirrored across the x axis for negative y.
			return y < 0f ? -angle : angle;
		}

		public static float Asin (float x)
		{
			// negate is 0 or 1, so ret - 2 * negate * ret flips the sign without a branch. |x|
			// must not exceed 1, otherwise Sqrt (1 - x) is NaN.
			var negate = x < 0 ? 1 : 0;
			x = Mathr.Abs (x);
			var ret = -0.0187293f;
			ret *= x;
			ret += 0.074261f;
			ret *= x;
			ret -= 0.2121144f;
			ret *= x;
			ret += 1.5707288f;
			// At x = 1 the square root is 0, so the result is exactly Pi * 0.5f.
			ret = Pi * 0.5f - Mathr.Sqrt (1.0f - x) * ret;
			return ret - 2 * negate * ret;
		}

		public static float Acos (float x)
		{
			var negate = x < 0 ? 1 : 0;
			x = Mathr.Abs (x);
			var ret = -0.0187293f;
			ret *= x;
			ret += 0.074261f;
			ret *= x;
			ret -= 0.2121144f;
			ret *= x;
			ret += 1.5707288f;
			ret *= Mathr.Sqrt (1.0f - x);
			ret -= 2 * negate * ret;
			// For negative input this gives Pi minus the result for |x|. x = -1 returns Pi and x =
			// 1 returns 0.
			return negate * Mathr.Pi + ret;
		}

		public static float Atan2 (float y, float x)
		{
			var x_abs = Abs (x);
			var y_abs = Abs (y);
			var t0 = x_abs;
			var t1 = y_abs;
			var t3 = Max (t0, t1);
			t1 = Min (t0, t1);
			// The polynomial works on min(|x|, |y|) / max(|x|, |y|), which lies in 0..1. At the
			// origin this is 0 * (1 / 0) and the result is NaN.
			t0 = 1f / t3;
			t0 = t1 * t0;
			var t4 = t0 * t0;
			t3 = -0.01348047f;
			t3 = t3 * t4 + 0.057477314f;
			t3 = t3 * t4 - 0.12123907f;
			t3 = t3 * t4 + 0.19563593f;
			t3 = t3 * t4 - 0.3329946f;
			t3 = t3 * t4 + 0.99999565f;
			t0 = t3 * t0;
			// When |y| > |x| the ratio was x/y, so the complement of the angle is taken. The next
			// two lines then reflect the result into the quadrant given by the signs of x and y.
			t0 = y_abs > x_abs ? 1.5707964f - t0 : t0;
			t0 = x < 0 ? Pi - t0 : t0;
			t0 = y < 0 ? -t0 : t0;
			return t0;
		}

		/// <summary>
		/// This uses the same polynomial as Atan2 with x fixed at 1. For |y| &gt; 1 the ratio
		/// becomes 1/|y| and the complement is taken, so the polynomial always sees a value in
		/// 0..1.
		/// </summary>
		public static float Atan (float y)
		{
			var y_abs = Abs (y);
			var t0 = 1f;
			var t1 = y_abs;
			var t3 = Max (t0, t1);
			t1 = Min (t0, t1);
			t0 = 1f / t3;
			t0 = t1 * t0;
			var t4 = t0 * t0;
			t3 = -0.01348047f;
			t3 = t3 * t4 + 0.057477314f;
			t3 = t3 * t4 - 0.12123907f;
			t3 = t3 * t4 + 0.19563593f;
			t3 = t3 * t4 - 0.3329946f;
			t3 = t3 * t4 + 0.99999565f;
			t0 = t3 * t0;
			t0 = y_abs > 1 ? 1.5707964f - t0 : t0;
			t0 = y < 0 ? -t0 : t0;
			return t0;
		}

		/// <summary>
		/// Because Floor rounds negatives downward, negative inputs wrap up into the 0..1 range:
		/// Frac (-0.25f) = 0.75f. Sin and Cos rely on this for negative angles.
		/// </summary>
		public static float Frac (float v)
		{
			return v - Floor (v);
		}
		public static float Saturate (float x)
		{
			return x < 0 ? 0 : x > 1 ? 1 : x;
		}

		/// <summary>
		/// Fast cosine from a wrapped turn fraction. Three polynomials are always evaluated and the
		/// masks s0, s1 and s2 pick one of them, so the cost is the same for every input. The input
		/// is first reduced to the fraction of a turn it covers, so any finite angle is accepted.
		/// </summary>
		public static float Cos (float a)
		{
			// Scale and bias the input to the range (0,1)
			// 0.159154942 = 1/2pi
			// 0.25 = pi/2
			var y = c1 [3] * a;	// y = x / (2*pi)
								// wrap around 1.0
			var fract = Frac (y);
			// Calculate symmetry to alligh to the range -0.25, 0.25
			var s0 = (float)(fract < c1 [0] ? 1.0f : 0.0f);
			// c1[1] is below any value Frac can return, so s1 always starts as 1 here and is only
			// narrowed by the Dot below.
			var s1 = (float)(fract >= c1 [1] ? 1.0f : 0.0f);
			var s2 = (float)(fract >= c1 [2] ? 1.0f : 0.0f);
			// This Dot yields -s0 + s1 - s2, which equals 1 - s0 - s2. Exactly one flag ends up as
			// 1: s0 for fract below 0.25, s2 for fract at 0.75 or above, and s1 for the middle
			// half in between.
			s1 = Dot (s0, s1, s2, c4 [2], c4 [3], c4 [2]);
			// Compute the Taylor Series approximation
			var vA = c0 [0] - fract;
			// vA, vB and vC are the squared distances of fract from 0, 0.5 and 1, the three
			// centres held in c0.
			var vB = c0 [1] - fract;
			var vC = c0 [2] - fract;
			vA = vA * vA;
			vB = vB * vB;
			vC = vC * vC;
			var a0 = c2 [0] * vA + c2 [2];
			// Every coefficient on the a1 chain is the negation of the matching a0 and a2
			// coefficient (c2[1] = -c2[0], c3[3] = -c3[2], and so on). This gives the middle half
			// the mirrored polynomial around 0.5.
			var a1 = c2 [1] * vB + c2 [3];
			// a2 repeats the a0 coefficients around fract = 1, because the curve near a full turn
			// matches the curve near zero.
			var a2 = c2 [0] * vC + c2 [2];
			a0 = a0 * vA + c3 [0];
			a1 = a1 * vB + c3 [1];
			a2 = a2 * vC + c3 [0];
			a0 = a0 * vA + c3 [2];
			a1 = a1 * vB + c3 [3];
			a2 = a2 * vC + c3 [2];
			a0 = a0 * vA + c4 [0];
			a1 = a1 * vB + c4 [1];
			a2 = a2 * vC + c4 [0];
			a0 = a0 * vA + c4 [2];
			a1 = a1 * vB + c4 [3];
			a2 = a2 * vC + c4 [2];
			// Only one mask is 1, so this returns the negated value of the one polynomial chosen
			// for the quarter that fract falls in.
			vA = Dot (a0, a1, a2, -s0, -s1, -s2);
			return vA;
		}
		public static float Sin (float a)
		{
			// Scale and bias the input to the range (0,1)
			// 0.159154942 = 1/2pi
			// 0.25 = pi/2
			var y = c1 [3] * a - c1 [0];	// y = (x / (2*pi)) - 0.25
											// wrap around 1.0
			var fract = Frac (y);
			// Sin runs the same evaluation as Cos on an input shifted by a quarter turn. Here cos
			// plays the role that a2 plays in Cos.
			float cos;
			// Calculate symmetry to alligh to the range -0.25, 0.25
			var s0 = (float)(fract < c1 [0] ? 1.0f : 0.0f);
			var s1 = (float)(fract >= c1 [1] ? 1.0f : 0.0f);
			var s2 = (float)(fract >= c1 [2] ? 1.0f : 0.0f);
			s1 = Dot (s0, s1, s2, c4 [2], c4 [3], c4 [2]);
			// Compute the Taylor Series approximation
			var vA = c0 [0] - fract;
			var vB = c0 [1] - fract;
			var vC = c0 [2] - fract;
			vA *= vA;
			vB *= vB;
			vC *= vC;
			var a0 = c2 [0] * vA + c2 [2];
			var a1 = c2 [1] * vB + c2 [3];
			cos = c2 [0] * vC + c2 [2];
			a0 = a0 * vA + c3 [0];
			a1 = a1 * vB + c3 [1];
			cos = cos * vC + c3 [0];
			a0 = a0 * vA + c3 [2];
			a1 = a1 * vB + c3 [3];
			cos = cos * vC + c3 [2];
			a0 = a0 * vA + c4 [0];
			a1 = a1 * vB + c4 [1];
			cos = cos * vC + c4 [0];
			a0 = a0 * vA + c4 [2];
			a1 = a1 * vB + c4 [3];
			cos = cos * vC + c4 [2];
			vA = Dot (a0, a1, cos, -s0, -s1, -s2);
			return vA;
		}

		/// <summary>
		/// Unlike SmoothLerp, the edges come second and the result is 0..1 rather than from..to:
		/// 7.5 in 5..10 gives 0.5. If from equals to and amount equals both, NaN passes through
		/// Saturate unchanged.
		/// </summary>
		public static float SmoothStep (float amount, float from, float to)
		{ 
			var x = Saturate ((amount - from) / (to - from));
			return x * x * (3.0f - 2.0f * x);
		}

		/// <summary>
		/// These tables are shared by Sin and Cos. readonly only fixes the array reference, so
		/// writing any element would change every later Sin and Cos result.
		/// </summary>
		private static readonly float[] c0 = new float[] { 0f, 0.5f, 1f, 0f };
		private static readonly float[] c1 = new float[] { 0.25f, -9.0f, 0.75f, 0.15915494f };
		private static readonly float[] c2 = new float[] { 24.980804f, -24.980804f, -60.14581f, 60.14581f };
		private static readonly float[] c3 = new float[] { 85.45379f, -85.45379f, -64.939354f, 64.939354f };
		private static readonly float[] c4 = new float[] { 19.739208f, -19.739208f, -1.0f, 1.0f };

		#endregion

		#region Roots

		/// <summary>
		/// Negative input gives NaN.
		/// </summary>
		public static float Sqrt (float x) 
		{
			return (float)System.Math.Sqrt (x);
		}
		/// <summary>
		/// Zero gives positive infinity.
		/// </summary>
		public static float InvSqrt (float x)
		{
			return (float)(1.0 / System.Math.Sqrt (x));
		}

		#endregion

		#region Exponents

		public static float Pow (float x, float y)
		{
			return (float)System.Math.Pow (x, y);
		}

		public static float Exp (float x)
		{
			return (float)System.Math.Exp (x);
		}

		public static float Log (float x)
		{
			return (float)System.Math.Log (x);
		}

		public static float Log (float value, float b)
		{
			return (float)System.Math.Log (value, b);
		}

		public static int Mul2 (int number, int mul)
		{
			// Binary minus binds tighter than <<, so this is number << (mul - 1). Mul2 (3, 4) = 3
			// << 3 = 24.
			return number << mul - 1;
		}
		public static int Div2 (int number, int divisor)
		{
			// Parsed as number >> (divisor - 1). The arithmetic shift rounds negatives down: Div2
			// (-5, 2) = -5 >> 1 = -3.
			return number >> divisor - 1;
		}
		public static int Mod2 (int number, int mod)
		{
			// Parsed as number & (mod - 1), which is a remainder only when mod is a power of two.
			// Mod2 (13, 8) = 13 & 7 = 5 and Mod2 (-3, 8) = 5, so the result is never negative.
			return number & mod - 1;
		}

		/// <summary>
		/// Calculates the log for an integer with a
		/// non e based number.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="newBase"></param>
		/// <returns></returns>
		public static int LogInt (this int a, int newBase)
		{
			// Rounds to the nearest integer instead of truncating, so exact powers that come back
			// from Math.Log as 2.999… still give 3. Non-powers round too: LogInt (12, 2) is 4.
			return RoundInt (System.Math.Log (a, newBase));
		}

		/// <summary>
		/// Exponentiation by squaring: 3^5 runs b = 101b to give res 3, then 3 * 81 = 243. b = 0
		/// returns 1. The return comes before the squaring so the last round does no extra
		/// multiply. Results outside the int range wrap in an unchecked context.
		/// </summary>
		public static int ExpInt (int a, uint b)
		{
			var res = 1;
			while (true)
			{
				if ((b & 1) != 0) 
					res = a * res;
				b >>= 1;
				if (b == 0) return res;
				a *= a;
			}
		}

		/// <summary>
		/// Recursion depth is about log2(b). Any |a| within Epsilon returns 0 even when b = 1, so
		/// PowerInt (0.000001f, 1) is 0.
		/// </summary>
		public static float PowerInt (float a, uint b)
		{
			if (b == 0) return 1.0f;
			if (IsZero (a)) return 0.0f;
			if ((b & 1) == 0) return PowerInt (a * a, b >> 1);
			if ((b & 1) == 1) return a * PowerInt (a * a, b >> 1);
			return 0.0f;
		}

		public static double PowerInt (double a, uint b)
		{
			if (b == 0) return 1.0;
			// Unlike the float overload, only an exact zero short-circuits here.
			if (a == 0.0) return 0.0;
			if ((b & 1) == 0) return PowerInt (a * a, b >> 1);
			if ((b & 1) == 1) return a * PowerInt (a * a, b >> 1);
			return 0.0;
		}

		/// <summary>
		/// Integer Newton iteration that returns floor(sqrt(num)). The starting guess num / 2 + 1
		/// is never below the root for num ≥ 1, so the guesses only decrease and the loop stops at
		/// the first one that does not. For 10 the guesses are 6 and then 3, and the result is 3.
		/// num is expected to be non-negative.
		/// </summary>
		public static int SqrtInt (int num)
		{
			if (0 == num)
			{
				return 0;
			}

			var tempSqrt = (num >> 1) + 1;
			var nextSqrt = (tempSqrt + num / tempSqrt) >> 1;

			while (nextSqrt < tempSqrt)
			{
				tempSqrt = nextSqrt;
				nextSqrt = (tempSqrt + num / tempSqrt) >> 1;
			}

			return tempSqrt;
		}

		/// <summary>
		/// Two's complement keeps the low bit meaningful for negatives: -3 is odd.
		/// </summary>
		public static bool IsEven (int x)
		{
			return (x & 1) == 0;
		}

		public static bool IsNegative (int x)
		{
			// Tests only the sign bit, the same as x < 0.
			return ((x & int.MinValue) != 0);
		}

		/// <summary>
		/// Returns the base 2 logarithm of x, rounded up.
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static uint LogUintCeil2 (uint x)
		{
			// x-- makes exact powers count one bit fewer: 8 → 3 and 9 → 4. 1 gives 0, and 0 wraps
			// to uint.MaxValue and gives 32.
			var output = 0u;
			x--;
			while (x != 0)
			{
				output++;
				x = x >> 1;
			}
			return output;
		}

		/// <summary>
		/// Returns the base 2 logarithm of x, rounded up.
		/// Returns 0 for all numbers less than or equal to 1.
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static int LogIntCeil2 (int x)
		{
			// For x ≤ 1 the decrement leaves nothing positive, so the result is 0.
			var output = 0;
			x--;
			while (x > 0)
			{
				output++;
				x = x >> 1;
			}
			return output;
		}

		/// <summary>
		/// Returns the base 2 logarithm of x, rounded down.
		/// Returns 0 if x is 0 or 1.
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static uint LogUintFloor2 (uint x)
		{
			// 8 and 9 both give 3.
			var output = 0u;
			while (x > 1)
			{
				output++;
				x = x >> 1;
			}
			return output;
		}

		/// <summary>
		/// Returns the base 2 logarithm of x, rounded down.
		/// Returns 0 for all numbers less than or equal to 1.
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static int LogIntFloor2 (int x)
		{
			var output = 0;
			while (x > 1)
			{
				output++;
				x = x >> 1;
			}
			return output;
		}

		#endregion

		#region Curves
		/// <summary>
		/// The input is not clamped. The curve turns back outside 0..1, so 1.5 gives start and -0.5
		/// gives end. Lerp then clamps only the curved value.
		/// </summary>
		public static float Hermite (float value, float start, float end)
		{
			return Lerp (value * value * (3f - 2f * value), start, end);
		}

		/// <summary>
		/// Eases out along a quarter sine. Lerp clamps the approximate Sin output, so a result
		/// slightly above 1 still returns end.
		/// </summary>
		public static float Sinerp (float value, float start, float end)
		{
			return Lerp (Sin (value * Pi * 0.5f), start, end);
		}
		/// <summary>
		/// Eases in through 1 - cos over a quarter turn.
		/// </summary>
		public static float Coserp (float value, float start, float end)
		{
			return Lerp (1f - Cos (value * Pi * 0.5f), start, end);
		}
		/// <summary>
		/// value is clamped, yet the curve itself overshoots before settling, for example about
		/// 1.05 at value 0.5. The result is therefore not limited to start..end. It is exactly
		/// start at 0 and exactly end at 1.
		/// </summary>
		public static float Berp (float value, float start, float end)
		{
			value = Clamp01 (value);
			value = (Sin (value * Pi * (0.2f + 2.5f * value * value * value)) * Pow (1f - value, 2.2f) + value) * (1f + (1.2f * (1f - value)));
			return start + (end - start) * value;
		}
		#endregion

		#region Temperature

		/// <summary>
		/// The formula is C * 1.8 + 32 scaled by ten: 100 gives 212.
		/// </summary>
		public static float Farenheit (float celcius) { return (celcius * 18f + 320f) * 0.1f; }

		/// <summary>
		/// The inverse of Farenheit: 212 gives 100.
		/// </summary>
		public static float Celcius (float farenheit) { return (farenheit * 10f - 320f) / 18f; }

		#endregion

		/// <summary>
		/// Number of unordered pairs among n, n(n - 1) / 2. The product of two consecutive integers
		/// is always even, so the shift is exact: 5 gives 10, and 0 or 1 gives 0.
		/// </summary>
		public static int HandshakeProblem (int n)
		{
			return n * (n - 1) >> 1;
		}
	}
}
