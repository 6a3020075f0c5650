/*
 * Treats byte, short, int and long values as bit sets. It converts between bit indexes and
 * single-bit flags, sets, clears, toggles and tests bits either by index or by a ready-made flag
 * mask, writes the indexes of set or clear bits into a caller's array, and counts set bits. A last
 * group works on BitDepth values, mapping between signed and unsigned depths and choosing the
 * smallest depth for a value. Overloads that take the mask by ref write the result back to the
 * caller's variable; the others return a new mask. SetFlagAt and GetFlagsCount delegate to the
 * index and counting helpers.
 */
namespace Rapid {
	
	public static class Mask {

		/// <summary>
		/// Returns the position of the lowest set bit, so a single-bit flag maps back to its index
		/// (8 gives 3); with several bits set only the lowest counts, and 0 gives 32.
		/// </summary>
		public static int ToIndex(int flag) {
			return System.Numerics.BitOperations.TrailingZeroCount(flag);
		}

		/// <summary>
		/// Inverse of ToIndex for one bit; C# uses only the low five bits of an int shift count, so
		/// index 32 gives 1 again.
		/// </summary>
		public static int ToFlag(int index) {
			return 1 << index;
		}

		/// <summary>
		/// A zero flag gives 64 here, and the int result of TrailingZeroCount is widened to long.
		/// </summary>
		public static long ToIndex(long flag) {
			return System.Numerics.BitOperations.TrailingZeroCount(flag);
		}

		/// <summary>
		/// The 1L literal makes this a 64-bit shift, so indexes 32 to 63 reach the upper half.
		/// </summary>
		public static long ToFlag64(int index) {
			return 1L << index;
		}

		#region At

		/// <summary>
		/// ORs in the single bit; a bit that is already set stays set, e.g. mask 0b0001 at index 2
		/// gives 0b0101.
		/// </summary>
		public static int FlagOnAt(int mask, int flagIndex) {
			return mask | (1 << flagIndex);
		}

		public static long FlagOnAt(long mask, int flagIndex) {
			long flag64 = 1L << flagIndex;
			return mask | flag64;
		}

		/// <summary>
		/// The shift runs in int and the cast drops the upper bits, so an index of 8 or more leaves
		/// a byte mask unchanged.
		/// </summary>
		public static byte FlagOnAt(byte mask, byte flagIndex) {
			return (byte) (mask | (1 << flagIndex));
		}
		
		public static void FlagOnAt(ref int mask, int flagIndex) {
			mask = mask | (1 << flagIndex);
		}

		public static void FlagOnAt(ref long mask, int flagIndex) {
			long flag64 = 1L << flagIndex;
			mask = mask | flag64;
		}

		public static void FlagOnAt(ref byte mask, byte flagIndex) {
			mask = (byte) (mask | (1 << flagIndex));
		}

		/// <summary>
		/// ANDs with the complement of the bit, e.g. mask 0b1011 at index 1 gives 0b1001; a bit
		/// that is already clear stays clear.
		/// </summary>
		public static int FlagOffAt(int mask, int flagIndex) {
			return mask & ~(1 << flagIndex);
		}

		public static long FlagOffAt(long mask, int flagIndex) {
			long flag64 = 1L << flagIndex;
			return mask & ~flag64;
		}

		public static byte FlagOffAt(byte mask, byte flagIndex) {
			return (byte) (mask & ~(1 << flagIndex));
		}

		public static void FlagOffAt(ref int mask, int flagIndex) {
			mask = mask & ~(1 << flagIndex);
		}

		public static void FlagOffAt(ref long mask, int flagIndex) {
			mask = mask & ~(1L << flagIndex);
		}

		public static void FlagOffAt(ref byte mask, byte flagIndex) {
			mask = (byte) (mask & ~(1 << flagIndex));
		}

		/// <summary>
		/// XOR toggles the bit, so two calls with the same index restore the original mask.
		/// </summary>
		public static int FlagFlipAt(int mask, int flagIndex) {
			return mask ^ (1 << flagIndex);
		}

		public static long FlagFlipAt(long mask, int flagIndex) {
			return mask ^ (1L << flagIndex);
		}

		public static byte FlagFlipAt(byte mask, byte flagIndex) {
			return (byte) (mask ^ (1 << flagIndex));
		}

		public static void FlagFlipAt(ref int mask, int flagIndex) {
			mask = mask ^ (1 << flagIndex);
		}

		public static void FlagFlipAt(ref long mask, int flagIndex) {
			mask = mask ^ (1L << flagIndex);
		}

		public static void FlagFlipAt(ref byte mask, byte flagIndex) {
			mask = (byte) (mask ^ (1 << flagIndex));
		}

		/// <summary>
		/// Picks FlagOnAt or FlagOffAt, so its index rules and shift widths apply unchanged.
		/// </summary>
		public static int SetFlagAt(int mask, int flagIndex, bool on) {
			return on ? FlagOnAt(mask, flagIndex) : FlagOffAt(mask, flagIndex);
		}

		public static long SetFlagAt(long mask, int flagIndex, bool on) {
			return on ? FlagOnAt(mask, flagIndex) : FlagOffAt(mask, flagIndex);
		}

		public static byte SetFlagAt(byte mask, byte flagIndex, bool on) {
			return on ? FlagOnAt(mask, flagIndex) : FlagOffAt(mask, flagIndex);
		}

		public static void SetFlagAt(ref int mask, int flagIndex, bool on) {
			if (on) FlagOnAt(ref mask, flagIndex);
			else FlagOffAt(ref mask, flagIndex);
		}

		public static void SetFlagAt(ref long mask, int flagIndex, bool on) {
			if (on) FlagOnAt(ref mask, flagIndex);
			else FlagOffAt(ref mask, flagIndex);
		}

		public static void SetFlagAt(ref byte mask, byte flagIndex, bool on) {
			if (on) FlagOnAt(ref mask, flagIndex);
			else FlagOffAt(ref mask, flagIndex);
		}

		/// <summary>
		/// Declared with this, so it also reads as mask.GetFlagAt(i) on any int.
		/// </summary>
		public static bool GetFlagAt(this int mask, int flagIndex) {
			return ((1 << flagIndex) & mask) != 0;
		}

		public static bool GetFlagAt(int mask, byte flagIndex) {
			return ((1 << flagIndex) & mask) != 0;
		}

		/// <summary>
		/// Casting 1 to long makes the shift 64-bit, so indexes 32 to 63 test the upper half.
		/// </summary>
		public static bool GetFlagAt(long mask, int flagIndex) {
			return (((long) 1 << flagIndex) & mask) != 0L;
		}

		public static bool GetFlagAt(long mask, byte flagIndex) {
			return (((long) 1 << flagIndex) & mask) != 0L;
		}

		public static bool GetFlagAt(byte mask, byte flagIndex) {
			return ((1 << flagIndex) & mask) != 0;
		}

		#endregion


		#region Flag

		/// <summary>
		/// Unlike the At group, these take a ready mask that may hold several bits and apply it all
		/// at once.
		/// </summary>
		public static int FlagOn(int mask, int flag) {
			return mask | flag;
		}

		public static long FlagOn(long mask, long flag) {
			return mask | flag;
		}

		public static byte FlagOn(byte mask, byte flag) {
			return (byte) (mask | flag);
		}

		public static int FlagOff(int mask, int flag) {
			return mask & ~flag;
		}

		public static long FlagOff(long mask, int flag) {
			return mask & ~flag;
		}

		public static byte FlagOff(byte mask, byte flag) {
			return (byte) (mask & ~flag);
		}

		public static int FlagFlip(int mask, int flag) {
			return mask ^ flag;
		}

		public static long FlagFlip(long mask, int flag) {
			return mask ^ flag;
		}

		public static byte FlagFlip(byte mask, byte flag) {
			return (byte) (mask ^ flag);
		}

		#endregion


		#region Flags

		/// <summary>
		/// True only when every bit of flags is set in mask; e.g. mask 0b0110 with flags 0b0100 is
		/// true, with flags 0b1100 false, and flags 0 is always true.
		/// </summary>
		public static bool GetFlags(int mask, int flags) {
			return (mask & flags) == flags;
		}

		public static bool GetFlags(long mask, long flags) {
			return (mask & flags) == flags;
		}

		public static bool GetFlags(byte mask, byte flags) {
			return (mask & flags) == flags;
		}

		/// <summary>
		/// True when mask and flags share no bit, since dropping the flags bits then leaves mask
		/// unchanged; e.g. mask 0b0110 with flags 0b1000 is true.
		/// </summary>
		public static bool GetFlagsInverse(int mask, int flags) {
			return (mask & ~flags) == mask;
		}

		public static bool GetFlagsInverse(long mask, long flags) {
			return (mask & ~flags) == mask;
		}

		/// <summary>
		/// enable ORs the flags in, otherwise they are ANDed out; bits outside flags keep their
		/// value.
		/// </summary>
		public static int SetFlags(int mask, int flags, bool enable) {
			return enable ? mask | flags : mask & ~flags;
		}

		public static void SetFlags(ref int mask, int flags, bool enable) {
			mask = enable ? mask | flags : mask & ~flags;
		}

		public static long SetFlags(long mask, long flags, bool enable) {
			return enable ? mask | flags : mask & ~flags;
		}

		public static void SetFlags(ref long mask, long flags, bool enable) {
			mask = enable ? mask | flags : mask & ~flags;
		}

		public static byte SetFlags(byte mask, byte flags, bool enable) {
			return (byte) (enable ? mask | flags : mask & ~flags);
		}

		public static void SetFlags(ref byte mask, byte flags, bool enable) {
			mask = (byte) (enable ? mask | flags : mask & ~flags);
		}

		#endregion


		#region GetArray

		/// <summary>
		/// Writes the indexes of the set bits in ascending order from flags[0] and returns how many
		/// were written; the array needs room for that many, up to 32. For mask 0b1010 it writes 1
		/// and 3 and returns 2.
		/// </summary>
		public static int GetFlagArray(int mask, int[] flags) {
			int currentFlag = 0;
			for (int i = 0; i < 32; i++)
			{
				if ((1 << i & mask) != 0) 
					flags[currentFlag++] = i;
			}
			return currentFlag;
		}

		public static int GetFlagArray(long mask, int[] flags) {
			int currentFlag = 0;
			for (int i = 0; i < 64; i++)
			{
				if ((1L << i & mask) != 0L) 
					flags[currentFlag++] = i;
			}
			return currentFlag;
		}

		public static byte GetFlagArray(byte mask, byte[] flags) {
			byte currentFlag = 0;
			for (byte i = 0; i < 8; i++)
			{
				if ((1 << i & mask) != 0) 
					flags[currentFlag++] = i;
			}
			return currentFlag;
		}

		/// <summary>
		/// Same walk for clear bits, so a mask of 0 fills 32 entries and -1 writes none.
		/// </summary>
		public static int GetFlagArrayInverse(int mask, int[] flags) {
			int currentFlag = 0;
			for (int i = 0; i < 32; i++)
			{
				if ((1 << i & mask) == 0) 
					flags[currentFlag++] = i;
			}
			return currentFlag;
		}

		public static int GetFlagArrayInverse(long mask, int[] flags) {
			int currentFlag = 0;
			for (int i = 0; i < 64; i++)
			{
				if ((1L << i & mask) == 0L) 
					flags[currentFlag++] = i;
			}
			return currentFlag;
		}

		public static byte GetFlagArrayInverse(byte mask, byte[] flags) {
			byte currentFlag = 0;
			for (byte i = 0; i < 8; i++)
			{
				if ((1 << i & mask) == 0) 
					flags[currentFlag++] = i;
			}
			return currentFlag;
		}

		#endregion


		#region Counting

		/// <summary>
		/// Checks if a 4-byte uint has a zero byte.
		/// </summary>
		public static bool HasZeroByte(uint number) {
			// Per byte, adding 0x7f to the low seven bits sets the high bit unless they were all
			// zero, and OR with the number sets it when the byte's own top bit was set; the sum
			// stays within the byte. After the OR with 0x7f7f7f7f, the complement keeps a high bit
			// only for a zero byte, e.g. 0x12003456 gives 0x00800000, so true.
			return ~(((number & 0x7f7f7f7fU) + 0x7f7f7f7fU) | number | 0x7f7f7f7fU) != 0U;
		}

		/// <summary>
		/// The byte is promoted before the shift, so zeros come in from the left and the loop ends
		/// after the highest set bit.
		/// </summary>
		public static int CountBitsOn(byte mask) {
			int count = 0;
			while (mask != 0) {
				count += (mask & 1);
				mask >>= 1;
			}
			return count;
		}

		public static int CountBitsOn(short mask) {
			int count = 0;
			while (mask != 0) {
				count += (mask & 1);
				// Casting to ushort first makes the shift logical; shifting a negative short
				// arithmetically would copy the sign bit and the loop would never reach zero.
				mask = (short) ((ushort) mask >> 1);
			}
			return count;
		}

		public static int CountBitsOn(int mask) {
			int count = 0;
			while (mask != 0) {
				count += (mask & 1);
				// The uint cast lets negative ints terminate, e.g. -1 counts 32 in 32 passes.
				mask = (int) ((uint) mask >> 1);
			}
			return count;
		}

		public static int CountBitsOn(long mask) {
			int count = 0;
			while (mask != 0) {
				count += (int) (mask & 1);
				mask = (long) ((ulong) mask >> 1);
			}
			return count;
		}

		/// <summary>
		/// Counts how many of the bits in flags are set in mask, e.g. mask 0b0111 with flags 0b0101
		/// gives 2.
		/// </summary>
		public static int GetFlagsCount(byte mask, byte flags) {
			return CountBitsOn((byte) (mask & flags));
		}

		public static int GetFlagsCount(short mask, short flags) {
			return CountBitsOn((short) (mask & flags));
		}

		public static int GetFlagsCount(int mask, int flags) {
			return CountBitsOn(mask & flags);
		}

		public static int GetFlagsCount(long mask, long flags) {
			return CountBitsOn(mask & flags);
		}

		#endregion


		#region Bit Depth Manipulation

		/// <summary>
		/// Any BitDepth value besides the eight listed in these two methods counts as neither
		/// signed nor unsigned.
		/// </summary>
		public static bool IsUnsigned(BitDepth x) {
			switch (x) {
				case BitDepth.Unsigned8:
				case BitDepth.Unsigned16:
				case BitDepth.Unsigned32:
				case BitDepth.Unsigned64:
					return true;
			}
			return false;
		}

		public static bool IsSigned(BitDepth x) {
			switch (x) {
				case BitDepth.Signed8:
				case BitDepth.Signed16:
				case BitDepth.Signed32:
				case BitDepth.Signed64:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps the width and only changes the sign; any other value gives Signed32.
		/// </summary>
		public static BitDepth ToSigned(BitDepth x) {
			switch (x) {
				case BitDepth.Unsigned8:    return BitDepth.Signed8;
				case BitDepth.Signed8:      return BitDepth.Signed8;
				case BitDepth.Unsigned16:   return BitDepth.Signed16;
				case BitDepth.Signed16:     return BitDepth.Signed16;
				case BitDepth.Unsigned32:   return BitDepth.Signed32;
				case BitDepth.Signed32:     return BitDepth.Signed32;
				case BitDepth.Unsigned64:   return BitDepth.Signed64;
				case BitDepth.Signed64:     return BitDepth.Signed64;
				default:					return BitDepth.Signed32;
			}
		}

		/// <summary>
		/// Keeps the width and drops the sign; any other value gives Signed32.
		/// </summary>
		public static BitDepth ToUnsigned(BitDepth x) {
			switch (x) {
				case BitDepth.Unsigned8:    return BitDepth.Unsigned8;
				case BitDepth.Signed8:			return BitDepth.Unsigned8;
				case BitDepth.Unsigned16:    	return BitDepth.Unsigned16;
				case BitDepth.Signed16:			return BitDepth.Unsigned16;
				case BitDepth.Unsigned32:    	return BitDepth.Unsigned32;
				case BitDepth.Signed32:     	return BitDepth.Unsigned32;
				case BitDepth.Unsigned64:    	return BitDepth.Unsigned64;
				case BitDepth.Signed64:     	return BitDepth.Unsigned64;
				default: 						return BitDepth.Signed32 ;
			}
		}

		/// <summary>
		/// Picks the operand whose underlying byte value is smaller, then turns it signed at that
		/// width if either operand was signed.
		/// </summary>
		public static BitDepth LowestPossibleDepth(BitDepth x, BitDepth y) {
			return IsSigned(x) || IsSigned(y)
				? ToSigned(((byte) x < (byte) y)		// depth of lowest number...
					? x
					: y)								// ...but signed
				: ((byte) x < (byte) y) ? x : y			// depth of lowest number
				;
		}

		/// <summary>
		/// Values above 65535 all give Signed32, e.g. 300 gives Unsigned16 and 70000 gives
		/// Signed32.
		/// </summary>
		public static BitDepth LowestPossibleBitDepth(uint x) {
			// Smallest possible unsigned native depth for 2N - 1
			return  (x <= 0xFF) ? BitDepth.Unsigned8 :
				(x <= 0xFFFF) ? BitDepth.Unsigned16 : BitDepth.Signed32;
		}

		// Smallest possible signed native depth for 2N - 1
		public static BitDepth LowestPossibleDepth(int x) {
			// Negatives pick a signed depth and non-negatives an unsigned one, e.g. -100 gives
			// Signed8, -200 Signed16, 200 Unsigned8 and 300 Unsigned16.
			if (x < 0)
				return (x >= sbyte.MinValue) ? BitDepth.Signed8 :
					(x >= short.MinValue) ? BitDepth.Signed16 : BitDepth.Signed32;
			else
				return (x <= byte.MaxValue) ? BitDepth.Unsigned8 :
					(x <= ushort.MaxValue) ? BitDepth.Unsigned16 : BitDepth.Signed32;
		}

		// Smallest possible signed native depth for 2N - 1
		public static BitDepth LowestPossibleBitDepth(int x, int y) {
			// The depth is chosen only from the value that Mathr.MaxMagnitude returns for x and y.
			return LowestPossibleDepth(Mathr.MaxMagnitude(x, y));
		}

		#endregion

	}

}
