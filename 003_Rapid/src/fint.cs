/*
 * A 32-bit fixed-point number whose raw int is the value scaled by 4096. Arithmetic works directly
 * on raw, with products and quotients widened to long, while square roots and trigonometry are
 * handed to flong by widening the raw value and taking the result's raw back. Constants other than
 * whole numbers are copied raw from flong, so both types hold identical values, and comparisons
 * and equality look only at raw.
 */
namespace Rapid
{
    using System;
    /// <summary>
    /// The int-raw twin of flong: the same 12 fractional bits (raw 4096 is 1.0), so raw values pass
    /// between the two unchanged. Products and quotients are formed in long and narrowed back.
    /// </summary>
    public struct fint : IEquatable<fint>, IComparable<fint>
    {
        /// <summary>
        /// One has raw 4096 and OneMinus raw -4096.
        /// </summary>
        public static readonly fint Zero = FromWholeNumber(0);
        public static readonly fint One = FromWholeNumber(1);
        public static readonly fint OneMinus = FromWholeNumber(-1);
        public static readonly fint Half = new fint(flong.Half.raw);
        public static readonly fint Quarter = new fint(flong.Quarter.raw);
        public static readonly fint Sqrt2 = new fint(flong.Sqrt2.raw);
        public static readonly fint DotHalfQuarterMax = new fint(flong.DotHalfQuarterMax.raw);
        public static readonly fint DotHalfQuarterMin = new fint(flong.DotHalfQuarterMin.raw);

        public const int SHIFT_AMOUNT = flong.SHIFT_AMOUNT;

        /// <summary>
        /// The raw value: the upper 20 bits are the integer, the lower 12 bits the fraction.
        /// </summary>
        public int raw;

        /// <summary>
        /// Wraps a raw value as is: new fint(1) is 1/4096, not 1; use FromWholeNumber for whole
        /// numbers.
        /// </summary>
        public fint(int raw) { this.raw = raw; }

        /// <summary>
        /// Takes a raw value, e.g. a flong's raw, narrowed to int.
        /// </summary>
        public fint(long raw) { this.raw = (int)raw; }

        /// <summary>
        /// FromWholeNumber(3) gives raw 3 &lt;&lt; 12 = 12288.
        /// </summary>
        public static fint FromWholeNumber(int number) => new fint(number << SHIFT_AMOUNT);

        public static fint FromFloat(float value) => new fint(Mathr.RoundLong(value * flong.ShiftFloat));

        /// <summary>
        /// The arithmetic shift floors toward negative infinity: raw -2048 (-0.5) gives -1, not 0.
        /// </summary>
        public int IntValue => raw >> SHIFT_AMOUNT;

        public float FloatValue => raw * flong.ShiftFloatK;

        /// <summary>
        /// The raw value moves across unchanged, which works because both types use the same shift.
        /// </summary>
        static flong Wide(fint f) => new flong((long)f.raw);

        /// <summary>
        /// Each maths function widens to flong, computes there and narrows the raw result back.
        /// </summary>
        public static fint Sqrt(fint f) => new fint(flong.Sqrt(Wide(f)).raw);

        public static fint Sqrt(int number) => new fint(flong.Sqrt(number).raw);

        public static fint Sin(fint i) => new fint(flong.Sin(Wide(i)).raw);

        public static fint Cos(fint i) => new fint(flong.Cos(Wide(i)).raw);

        public static fint Acos(fint x) => new fint(flong.Acos(Wide(x)).raw);

        public static fint Atan2(fint a, fint b) => new fint(flong.Atan2(Wide(a), Wide(b)).raw);

        public static fint Abs(fint val) => val.raw < 0 ? new fint(-val.raw) : val;

        public static fint Min(fint a, fint b) => a.raw < b.raw ? a : b;

        public static fint Max(fint a, fint b) => a.raw > b.raw ? a : b;

        public static fint Clamp(fint value, fint min, fint max) => value < min ? min : value > max ? max : value;

        public static fint Clamp(fint value, int min, int max) => Clamp(value, FromWholeNumber(min), FromWholeNumber(max));

        public int CompareTo(fint other) => raw.CompareTo(other.raw);

        public bool Equals(fint other) => other.raw == raw;
        public override bool Equals(object obj) => obj is fint && ((fint)obj).raw == raw;
        public override int GetHashCode() => raw;

        /// <summary>
        /// Prints the value as a double followed by the raw int.
        /// </summary>
        public override string ToString() => "(" + (raw * flong.ShiftDoubleK) + " RAW: " + raw + ")";

        #region Operator overloads

        /// <summary>
        /// Floors the same way as IntValue.
        /// </summary>
        public static explicit operator int(fint src) => src.raw >> SHIFT_AMOUNT;

        public static explicit operator fint(int src) => FromWholeNumber(src);

        /// <summary>
        /// The product is formed in long, then shifted down once: 1.5 (6144) * 2.0 (8192) =
        /// 50331648, &gt;&gt; 12 = 12288, which is 3.0.
        /// </summary>
        public static fint operator *(fint one, fint other) => new fint(((long)one.raw * other.raw) >> SHIFT_AMOUNT);

        /// <summary>
        /// A whole-number factor needs no shift, since only one operand carries the scale.
        /// </summary>
        public static fint operator *(fint one, int multi) => new fint((long)one.raw * multi);

        public static fint operator *(int multi, fint one) => new fint((long)one.raw * multi);

        /// <summary>
        /// The dividend is widened and shifted up first so the quotient keeps its 12 fractional
        /// bits; a zero divisor throws.
        /// </summary>
        public static fint operator /(fint one, fint other) => new fint(((long)one.raw << SHIFT_AMOUNT) / other.raw);

        /// <summary>
        /// The raw is divided directly and truncates toward zero: raw 4097 / 2 gives raw 2048.
        /// </summary>
        public static fint operator /(fint one, int divisor) => new fint(one.raw / divisor);

        /// <summary>
        /// Both raws share the scale, so the remainder is already in fixed-point units.
        /// </summary>
        public static fint operator %(fint one, fint other) => new fint(one.raw % other.raw);

        /// <summary>
        /// The divisor is scaled to raw first: 5.5 % 2 is 22528 % 8192 = 6144, which is 1.5.
        /// </summary>
        public static fint operator %(fint one, int divisor) => new fint(one.raw % (divisor << SHIFT_AMOUNT));

        public static fint operator +(fint a, fint b) => new fint(a.raw + b.raw);

        /// <summary>
        /// The int is shifted into raw before adding; the int forms below do the same.
        /// </summary>
        public static fint operator +(fint a, int b) => new fint(a.raw + (b << SHIFT_AMOUNT));

        public static fint operator +(int a, fint b) => new fint((a << SHIFT_AMOUNT) + b.raw);

        public static fint operator -(fint a, fint b) => new fint(a.raw - b.raw);

        public static fint operator -(fint a, int b) => new fint(a.raw - (b << SHIFT_AMOUNT));

        public static fint operator -(int a, fint b) => new fint((a << SHIFT_AMOUNT) - b.raw);

        public static fint operator -(fint value) => new fint(-value.raw);

        public static bool operator ==(fint one, fint other) => one.raw == other.raw;

        public static bool operator !=(fint one, fint other) => one.raw != other.raw;

        /// <summary>
        /// Compares exact raw values, so 1.5 == 1 is false rather than truncated to true.
        /// </summary>
        public static bool operator ==(fint one, int other) => one.raw == other << SHIFT_AMOUNT;

        public static bool operator !=(fint one, int other) => one.raw != other << SHIFT_AMOUNT;

        public static bool operator >=(fint one, fint other) => one.raw >= other.raw;

        public static bool operator <=(fint one, fint other) => one.raw <= other.raw;

        public static bool operator >(fint one, fint other) => one.raw > other.raw;

        public static bool operator <(fint one, fint other) => one.raw < other.raw;

        /// <summary>
        /// Shifts the raw value, so &lt;&lt; 1 doubles and &gt;&gt; 1 halves with flooring.
        /// </summary>
        public static fint operator <<(fint one, int amount) => new fint(one.raw << amount);

        public static fint operator >>(fint one, int amount) => new fint(one.raw >> amount);

        /// <summary>
        /// XOR works on raw bits, as flong's does.
        /// </summary>
        public static fint operator ^(fint one, int amount) => new fint(one.raw ^ amount);

        public static fint operator ^(fint one, fint two) => new fint(one.raw ^ two.IntValue);

        #endregion
    }
}
