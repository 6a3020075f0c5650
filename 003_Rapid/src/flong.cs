/*
 * Represents signed fixed-point numbers as a long raw value scaled by 4096, so 1.5 is stored as
 * 6144 and all arithmetic runs on integers. Constructors and factories move values into and out of
 * that scale. The operators combine raw values and rescale products and quotients by 12 bits.
 * Square root, the sine family, interpolation and seeking are built on those operators. Sin reads
 * a per-degree table and interpolates tenths; Cos, Tan, Atan and Atan2 are built from Sin, Asin
 * and division.
 */
namespace Rapid
{
    using System;
    public struct flong : IEquatable<flong>, IComparable<flong>
    {
        /// <summary>
        /// Static readonly fields initialise in textual order, so constants built from others must
        /// stay below what they use: Third needs One, TwoPI needs PI, and Sqrt2 calls Sqrt, which
        /// reads Zero and One. Moved above One, Third would come out as zero.
        /// </summary>
        public static readonly flong Zero = FromWholeNumber(0);
        public static readonly flong One = FromWholeNumber(1);
        public static readonly flong OneMinus = FromWholeNumber(-1);
        public static readonly flong Two = FromWholeNumber(2);
        /// <summary>
        /// Half, Quarter and Eight use the (integer, thousandths) constructor: 500 becomes raw
        /// 2048, 250 becomes 1024 and 125 becomes 512, which is 1/8.
        /// </summary>
        public static readonly flong Half = new flong(0L, 500);
        /// <summary>
        /// One / 3 gives raw 16777216 / 12288 = 1365, just under a third, so the three-value
        /// Avarage comes out slightly low.
        /// </summary>
        public static readonly flong Third = One / FromWholeNumber(3);
        public static readonly flong Quarter = new flong(0L, 250);
        public static readonly flong Eight = new flong(0L, 125);
        /// <summary>
        /// Takes the int limits as raw values, so this range is about ±524288, far below what the
        /// long raw field could hold.
        /// </summary>
        public static readonly flong MaxValue = new flong(int.MaxValue);
        public static readonly flong MinValue = new flong(int.MinValue);
        public static readonly flong PI = flong.FromDouble(3.1415926535897931);
        public static readonly flong Tau = flong.FromDouble(6.28318530718);
        public static readonly flong TwoPI = flong.PI * 2;
        public static readonly flong PIOver180 = flong.PI / (flong)180L;
        public static readonly flong OneOverPi = flong.One / flong.PI;
        public static readonly flong PiOver2 = flong.PI / flong.Two;
        public static readonly flong Sqrt2 = flong.Sqrt(flong.FromWholeNumber(2));
        public static readonly flong Sqrt3 = flong.Sqrt(flong.FromWholeNumber(3));

        /// <summary>
        /// Twelve fractional bits: ShiftOne is 1 &lt;&lt; 12, MOD masks the fraction bits, the K
        /// constants are 1/4096, and ShiftDoubleThou turns thousandths into raw fraction units
        /// (1000 × 4.096 = 4096).
        /// </summary>
        public const int SHIFT_AMOUNT = 12;
        public const long SHIFT_AMOUNT_L = 12L;
        public const long MOD         = 4095L;
        public const long ShiftOne    = 4096L;
        public const float ShiftFloat  = 4096F;
        public const float ShiftFloatK = 0.000244140625F;
        public const double ShiftOneDouble  = 4096.0;
        public const double ShiftDoubleThou = 4.096;
        public const double ShiftDoubleK    = 0.000244140625;

        /// <summary>
        /// The raw value of the fixed point number. The first 52 bits correspond to the
        /// integer, and the remaining 12 bits correspond to the fractional part.
        /// </summary>
        public long raw;

        /// <summary>
        /// Converts an integer to fixed point so the raw value is shifted to corectly
        /// correspond to the 12-bit fractional part correctly. Operations use integer
        /// because a consistent fractional value will always be 12 bits.
        /// </summary>
        public static int IntToRaw(int number) => number << SHIFT_AMOUNT;

        /// <summary>
        /// Converts an integer to fixed point so the raw value is shifted to corectly
        /// correspond to the 12-bit fractional part correctly. Operations use integer
        /// because a consistent fractional value will always be 12 bits.
        /// </summary>
        public static long LongToRaw(long number) => number << SHIFT_AMOUNT;

        /// <summary>
        /// Picks the Newton iteration count by size: 8 by default, 12 above 100 and 16 above 1000
        /// (0x1000 is the raw value of one).
        /// </summary>
        public static flong Sqrt(flong f)
        {
            int numberOfIterations = 8;
            if (f.raw > 0x1000L * 1000) numberOfIterations = 16; 
            else if (f.raw > 0x1000L * 100) numberOfIterations = SHIFT_AMOUNT; 
            return Sqrt(f, numberOfIterations);
        }

        /// <summary>
        /// Both overloads take a whole number and shift it into raw form before rooting.
        /// </summary>
        public static flong Sqrt(int number ) => Sqrt(new flong(number, true)); 
        public static flong Sqrt(long number) => Sqrt(new flong(number, true)); 
    
        /// <summary>
        /// Newton's method: start from (f + 1) / 2 and replace the guess with the mean of itself
        /// and f divided by it. For 4 (raw 16384) the guess goes 10240, 8396, 8194, 8192, and 8192
        /// is 2.
        /// </summary>
        private static flong Sqrt(flong f, int numberOfIterations)
        {
            if (f.raw < 0)
                throw new ArithmeticException("NaN");
            if (f.raw == 0)
                return Zero;
        
            flong result = (f + flong.One) >> 1;
            for (int i = 0; i < numberOfIterations; ++i)
                result = (result + f / result) >> 1;
            if (result.raw < 0)
                throw new ArithmeticException("Number Overflow");
            return result;
        }

        public static flong Sin(flong i)
        {
            flong j = Zero;
            // The int comparison tests raw below zero; each pass adds one period, so large
            // negative angles take many passes.
            while (i < 0)
            {
                i += flong.SinMod;
            }

            if (i > flong.SinMod)
            {
                i %= flong.SinMod;
            }

            // a is the angle in whole degrees as a raw count (raw × 10 / 714 ≈ radians × 57.3).
            // It is worked out on the raw value, as fixed-point * and / would drop the low bits.
            flong a = new flong(i.raw * 10 / 714);
            
            // The listed raw angles skip the tenths step and read the table at the whole degree
            // alone.
            if (i != 0 && i != new flong(6434) && i != new flong(12868) && i != new flong(19302) && i != flong.SinMod)
            {
                // j is the tenths digit: raw 3100 gives a = 31000 / 714 = 43 and j = 310000 / 714
                // − 430 = 434 − 430 = 4, so 43.4 degrees.
                j = new flong(i.raw * 100 / 714 - a.raw * 10);
            }

            // The upper half reads the table directly or mirrored with j negated; the lower half
            // does the same and negates the result.
            if (a <= new flong(90))
                return flong.SinLookup(a, j);
            if (a < new flong(180))
                return flong.SinLookup(new flong(180) - a, j.Inverse);
            if (a <= new flong(270))
                return flong.SinLookup(a - new flong(180), j).Inverse;
            return flong.SinLookup(new flong(360) - a, j.Inverse).Inverse;
        }

        static flong SinLookup(flong i, flong j)
        {
            // The mirrored quadrants pass the tenths negated, counting back from i: (80, -3) reads
            // 79.7 degrees.
            if (j < 0 && i > 0) { i -= new flong(1); j += new flong(10); }
            if (j > 0 && j < new flong(10) && i < new flong(90))
            {
                // Interpolates between neighbouring entries; the flong divide and multiply act on
                // raw counts as a × j / 10 step. For 43.4, entries 2793 and 2845 differ by 52; 52
                // << 12 / 10 = 21299, times raw 4 shifted back gives 20, so the result is raw
                // 2813.
                return new flong(SIN_TABLE[i.raw]) + (new flong(SIN_TABLE[i.raw + 1]) - new flong(SIN_TABLE[i.raw])) / new flong(10) * j;
            }
            
            return new flong(SIN_TABLE[i.raw]);
        }

        /// <summary>
        /// One raw entry per whole degree from 0 to 90, indexed by the degree count; the i &lt; 90
        /// check keeps i + 1 inside the table.
        /// </summary>
        static readonly int[] SIN_TABLE = {
        0,71,142,214,285,357,428,499,570,641
        ,711,781,851,921,990,1060,1128,1197,1265,1333
        ,1400,1468,1534,1600,1665,1730,1795,1859,1922,1985
        ,2048,2109,2170,2230,2290,2349,2407,2464,2521,2577
        ,2632,2686,2740,2793,2845,2896,2946,2995,3043,3091
        ,3137,3183,3227,3271,3313,3355,3395,3434,3473,3510
        ,3547,3582,3616,3649,3681,3712,3741,3770,3797,3823
        ,3849,3872,3895,3917,3937,3956,3974,3991,4006,4020
        ,4033,4045,4056,4065,4073,4080,4086,4090,4093,4095
        ,4096
        };

        static readonly flong SinMod = new flong(25736);

        /// <summary>
        /// Reuses Sin with the input shifted by raw 6435.
        /// </summary>
        public static flong Cos(flong i) => Sin(i + new flong(6435));

        /// <summary>
        /// A zero cosine makes the long division throw DivideByZeroException.
        /// </summary>
        public static flong Tan(flong i) => Sin(i) / Cos(i);

        /// <summary>
        /// Works on |F| and restores the sign at the end; inputs beyond ±1 throw. The polynomial
        /// uses raw-valued coefficients in Horner form, is scaled by Sqrt(1 − F) and is subtracted
        /// from PiOver2. F = 1 gives Sqrt(0) = Zero, so the result is exactly PiOver2.
        /// </summary>
        public static flong Asin(flong F)
        {
            bool isNegative = F < 0;
            F = Abs(F);
            if (F > One)
                throw new ArithmeticException("Bad Asin Input:" + F.DoubleValue);

            flong result = (((new flong(35) * F - new flong(146)) * F + new flong(346)) * F - new flong(877)) * F + new flong(6433);
            flong other = PiOver2 - Sqrt(One - F) * result;
            return isNegative ? other.Inverse : other;
        }

        /// <summary>
        /// Uses atan x = asin(x / √(1 + x²)).
        /// </summary>
        public static flong Atan(flong f) => Asin(f / Sqrt(One + f * f));

        /// <summary>
        /// fA is the numerator and fB the denominator of the ratio. fA = 1, fB = −1 gives PI −
        /// Atan(1), about three quarters of PI; fA = −1 with the same fB negates that. fB = 0 gives
        /// ±PiOver2 by the sign of fA, and both zero gives Zero.
        /// </summary>
        public static flong Atan2(flong fA, flong fB)
        {
            if (fB == 0 && fA == 0) return Zero;
            flong fAtan = Zero;

            if(fB > 0)
                fAtan = flong.Atan(fA / fB);
            else {
                if (fB < 0) {
                    fAtan = PI - flong.Atan(Abs(fA / fB));
                    if (fA < 0) fAtan.raw = -fAtan.raw;
                } else {
                    fAtan = (fA >= 0 ? PI : PI.Inverse) / Two;
                }
            }
            return fAtan;
        }

        private static readonly flong _acos1 = flong.FromDouble(-0.0187293);
        private static readonly flong _acos2 = flong.FromDouble(0.0742610);
        private static readonly flong _acos3 = flong.FromDouble(0.2121144);
        private static readonly flong _acos4 = flong.FromDouble(1.5707288);
        /// <summary>
        /// negate is One or Zero used as a number. result -= 2 × negate × result flips the sign
        /// only for negative x, and negate × PI then adds PI, so a negative input returns PI minus
        /// the value for |x|. x = 0 leaves _acos4 × Sqrt(1), close to PiOver2; |x| above 1 throws
        /// from Sqrt.
        /// </summary>
        public static flong Acos(flong x) {
            flong negate = x < flong.Zero ? flong.One : flong.Zero;
            x = flong.Abs(x);
            flong result = _acos1;
            result *= x;
            result += _acos2;
            result *= x;
            result -= _acos3;
            result *= x;
            result += _acos4;
            result *= flong.Sqrt(flong.One - x);
            result -= flong.Two * negate * result;
            return negate * flong.PI + result;
        }

        public static flong Saturate(flong x) => x < Zero ? Zero : x > One ? One : x;

        /// <summary>
        /// b must differ from a, since b − a is the divisor. t is clamped to [0, 1] and shaped as
        /// 3t² − 2t³, so t = 0.5 gives 0.5.
        /// </summary>
        public static flong SmoothStep(flong a, flong b, flong x)
        {
            var t = Saturate((x - a) / (b - a));
            return t * t * ((flong)3L - flong.Two * t);
        }
    
        public static flong Abs(flong val) => val < Zero ? val.Inverse : val;

        public static flong Min(flong a, flong b) => a < b ? a : b;

        public static flong Max(flong a, flong b) => a > b ? a : b;

        /// <summary>
        /// On ties the later argument wins: equal a and b fall through to the b-versus-c test; Max
        /// below behaves the same way.
        /// </summary>
        public static flong Min(flong a, flong b, flong c)
        {
            if (a < b)
            {
                if(a < c)
                    return a;

                return c;
            }

            if (b < c)
                return b;
            
            return c;
        }

        public static flong Max(flong a, flong b, flong c)
        {
            if (a > b)
            {
                if(a > c)
                    return a;

                return c;
            }

            if (b > c)
                return b;
            
            return c;
        }

        /// <summary>
        /// Example: a = 1, b = 3, c = 2 gives min 1 and max 3; a = 2, b = 1, c = 3 takes the else
        /// branch, giving min 1 and max 3.
        /// </summary>
        public static void MinMax(flong a, flong b, flong c, out flong min, out flong max)
        {
            if (a < b)
            {
                if (a < c)
                {
                    min = a;
                    max = (b > c) ? b : c;
                }
                else
                {
                    min = c;
                    max = b;
                }
            }
            else
            {
                min = (b < c) ? b : c;
                max = (a > c) ? a : c;
            }
        }

        /// <summary>
        /// On equal magnitudes both helpers return x.
        /// </summary>
        public static flong MinMagnitude(flong x, flong y) => Abs(x) <= Abs(y) ? x : y;

        public static flong MaxMagnitude(flong x, flong y) => Abs(x) >= Abs(y) ? x : y;

        public static bool InRange(flong number, flong min, flong max) => number >= min && number <= max;

        public static flong Clamp(flong val, flong min, flong max) => val < min ? min : val > max ? max : val;
        
        /// <summary>
        /// Zero counts as positive and returns One.
        /// </summary>
        public static flong Sign(flong val) => val < 0 ? OneMinus : One;

        /// <summary>
        /// True when both are non-negative or both negative; zero sides with the positives.
        /// </summary>
        public static bool IsPolar(flong a, flong b) => a >= 0 == b >= 0;

        /// <summary>
        /// Adds the case where both are at most zero, so zero also pairs with a negative.
        /// </summary>
        public static bool IsPolarOrZero(flong a, flong b) => (a >= 0 == b >= 0) || (a <= 0 == b <= 0);

        public static flong Closest(flong input, flong a, flong b) => Abs(a - input) <= Abs(b - input) ? a : b;

        /// <summary>
        /// Adds or subtracts the span one step at a time until val lies in [min, max]. A value far
        /// outside takes many steps, and with min equal to max and val outside the loop never ends.
        /// </summary>
        public static void CircularWrap(ref flong val, flong min, flong max)
        {
            var diff = Abs(max - min);
            while(val < min) val  = val + diff;
            while(val > max) val  = val - diff;
        }

        public static flong CircularWrap(flong val, flong min, flong max)
        {
            var diff = Abs(max - min);
            while(val < min) val += diff;
            while(val > max) val -= diff;
            return val;
        }

        /// <summary>
        /// Snaps toward zero to a multiple of to, since % keeps the dividend's sign: 7.5 with 2
        /// gives 6, and −7.5 gives −6.
        /// </summary>
        public static flong Relative(flong val, int to) => val - (val % to);

        public static flong Relative(flong val, flong to) => val - (val % to);

        public static flong Difference(flong a, flong b) => Abs(a > b ? a - b : b - a);

        /// <summary>
        /// Each step folds the distance back by the span, so the result always lies in [0, half].
        /// Zero-width ranges loop forever unless a equals b.
        /// </summary>
        public static flong DifferenceCyclical(flong a, flong b, flong min, flong max)
        {
            flong dist = max - min;
            flong half = dist * Half;

            // Example with min 0 and max 360: a = 10, b = 350 gives 340, which folds to |360 −
            // 340| = 20.
            flong diff = Abs(b - a);
            while(diff > half) diff = Abs(dist - diff);

            return diff;
        }

        public static flong Avarage(flong a, flong b) => (a + b) * Half;

        public static flong Avarage(flong a, flong b, flong c) => (a + b + c) * Third;

        public static flong Avarage(flong a, flong b, flong c, flong d) => (a + b + c + d) * Quarter;

        /// <summary>
        /// Returns the larger value minus half the gap: a = 2, b = 6 gives 6 − 2 = 4.
        /// </summary>
        public static flong MediumValue(flong a, flong b)
        {
            flong diff;
            if (a > b)
            {
                diff = a - b;
                return diff == Zero ? a : a - diff * Half;
            }

            diff = b - a;
            return diff == Zero ? a : b - diff * Half;
        }

        /// <summary>
        /// Moves a speed fraction of the remaining gap: input 10, target 0, speed 0.25 gives 7.5,
        /// and speed 1 lands on target.
        /// </summary>
        public static flong TendTo(flong input, flong target, flong speed)
        {
            if (input == target) return target;

            return input - (input - target) * speed;
        }

        public static void TendTo(ref flong input, flong target, flong speed)
        {
            if (input == target) return;

            input -= (input - target) * speed;
        }

        public static flong SeekLinear(flong input, flong target, flong speed)
        {
            SeekLinear(ref input, target, speed);
            return input;
        }

        public static flong LinearToCyclical(flong input, flong target, flong speed, flong min, flong max)
        {
            LinearToCyclical(ref input, target, speed, min, max);
            return input;
        }

        /// <summary>
        /// Compares the direct distance with two wrap distances: backward runs from input down to
        /// min and from max down to target, forward from input up to max and from min up to target.
        /// The direct route uses SeekLinear; a wrap route steps by speed and carries overshoot past
        /// one end in from the other. With range 0–360, input 350, target 10, speed 5: direct 340,
        /// forward 20, so input goes 355, 360, 5.
        /// </summary>
        public static void LinearToCyclical(ref flong input, flong target, flong speed, flong min, flong max)
        {
            if (input == target) return;

            var diff = Difference(target, input);
            var backward = Difference(input, min) + Difference(max, target);
            var forward = Difference(input, max) + Difference(min, target);

            if (diff <= forward)
            {
                if (diff <= backward)
                {
                    input = SeekLinear(input, target, speed);
                }
                else if (backward < forward)
                {
                    input -= speed;
                    if (input < min) input = max - Abs(input - min);
                }
                else
                {
                    input += speed;
                    if (input > max) input = min + Abs(input - max);
                }
            }
            else
            {
                input += speed;
                if (input > max) input = min + Abs(input - max);
            }
        }

        /// <summary>
        /// Steps by a fixed amount. Returns true when the step would pass target and is snapped
        /// onto it, or when input already equals target, and false otherwise.
        /// </summary>
        public static bool SeekLinear(ref flong input, flong target, flong speed)
        {
            if (input > target)
            {
                input -= speed;
                if (input < target)
                {
                    input = target;
                    return true;
                }
            }
            else if (input < target)
            {
                input += speed;
                if (input > target)
                {
                    input = target;
                    return true;
                }
            }
            else return true;

            return false;
        }

        /// <summary>
        /// Takes the shorter way round: when end − start exceeds half the span, the difference goes
        /// through the wrap. With 0–360, start 350, end 10 and value 0.5, shift is −340 and the
        /// result is 350 + 20 × 0.5 = 360; it is not wrapped back into [min, max].
        /// </summary>
        public static flong CircularLerp(flong value, flong start, flong end, flong min, flong max)
        {
            var range  = Abs((max - min) * Half);
            var diff   = Zero;

            var shift = end - start;
            if(shift < -range) {
                diff = (max - min - start + end) * value;
                return start + diff;
            }
            else if (shift > range) {
                diff = -(max - min - end + start) * value;
                return start + diff;
            }


            return start + shift * value;
        }

        #region LERP

        /// <summary>
        /// value is clamped to [0, 1] by returning the ends outright.
        /// </summary>
        public static flong Lerp(flong value, flong from, flong to)
        {
            if (value < Zero) return from;
            if (value > One)  return to;
            return from + (to - from) * value;
        }

        public static flong LerpUnclamped(flong value, flong from, flong to) => (One - value) * from + value * to;

        /// <summary>
        /// Handles descending ranges too; with from equal to to, value equal to both reaches a zero
        /// divisor.
        /// </summary>
        public static flong InverseLerp(flong value, flong from, flong to)
        {
            if (from < to)
            {
                if (value < from) return Zero;
                if (value > to) return One;
            }
            else
            {
                if (value < to) return One;
                if (value > from) return Zero;
            }
            return (value - from) / (to - from);
        }

        public static flong InverseLerpUnclamped(flong value, flong from, flong to) => (value - from) / (to - from);

        /// <summary>
        /// A tent shape: t = 0 and t = 1 give 0, and t = 0.5 gives 1.
        /// </summary>
        public static flong LerpInOut(flong t) => One - (Abs(t - Half) * Two);

        #endregion


        #region Constructors

        /// <summary>
        /// Creates a fixed point number full of the raw integer provided, the number will correspond
        /// to the the 12-bit fractional part. Use Fixed.FromWholeNumber to convert an integer to a fixed.
        /// </summary>
        public flong(int raw) { this.raw = raw; }

        /// <summary>
        /// Creates a fixed point number full of the raw long provided, the number will correspond
        /// to the the 12-bit fractional part. Use Fixed.FromWholeNumber to convert an long to a fixed.
        /// </summary>
        public flong(long raw) { this.raw = raw; }

        /// <summary>
        /// Creates a fixed point value from a float.
        /// </summary>
        public flong(float value) { value *= ShiftFloat; raw = Mathr.RoundLong(value); }

        /// <summary>
        /// Creates a fixed point value from a double.
        /// </summary>
        public flong(double value) { value *= ShiftOneDouble; raw = Mathr.RoundLong(value); }

        /// <summary>
        /// Creates a fixed point value from an integer, and optionally the 12-bit shift.
        /// </summary>
        public flong(long raw, bool useMultiple)
        {
            // With useMultiple the value is shifted left 12 bits into whole units; without it, it
            // is stored as raw.
            this.raw = useMultiple ? (raw << SHIFT_AMOUNT) : raw;
        }

        public flong(int raw, bool useMultiple)
        {
            // Here raw << SHIFT_AMOUNT is evaluated in 32 bits, so only values within ±524287
            // convert exactly.
            this.raw = useMultiple ? (raw << SHIFT_AMOUNT) : raw;
        }

        /// <summary>
        /// Creates a fixed point value from a floating point value.
        /// </summary>
        /// <param name="preDecimal">The value of the integer part.</param>
        /// <param name="postDecimal">The value of the fractional part.</param>
        public flong(long preDecimal, int postDecimal)
        {
            // postDecimal is in thousandths: 500 × 4.096 = 2048. Products reaching 4096 or more
            // are masked back into 12 bits.
            uint post = (uint)(postDecimal * ShiftDoubleThou);
            // The fraction is ORed into the cleared low bits, so it always adds upward: (−1, 500)
            // gives raw −4096 | 2048 = −2048, which is −0.5.
            raw = (preDecimal << SHIFT_AMOUNT) | (uint)(post & MOD);
        }

        #endregion

        #region Factory

        /// <summary>
        /// Converts an integer to a fixed point number.
        /// </summary>
        public static flong FromWholeNumber(int number) => new flong(number << SHIFT_AMOUNT);

        /// <summary>
        /// Creates a fixed point number from a float.
        /// </summary>
        public static flong FromFloat(float value)
        {
            // Scales by 4096 and leaves the rounding to Mathr.RoundLong; FromDouble does the same
            // in double precision.
            value *= ShiftFloat;
            return new flong(Mathr.RoundLong(value));
        }

        /// <summary>
        /// Creates a fixed point number from a double.
        /// </summary>
        public static flong FromDouble(double value) 
        {
            value *= ShiftOneDouble;
            return new flong(Mathr.RoundLong(value));
        }

        #endregion


        /// <summary>
        /// Returns an inversed fixed-point
        /// </summary>
        public flong Inverse => new flong(-raw);

        /// <summary>
        /// Returns the fractional part of the fixed point
        /// </summary>
        public flong Fraction => new flong(raw & MOD);

        /// <summary>
        /// Floors the value to the closest int
        /// </summary>
        public static int FloorInt(flong val) => val.IntValue;

        /// <summary>
        /// Floors the raw value
        /// </summary>
        public static flong Floor(flong val) => FromWholeNumber(val.IntValue);

        /// <summary>
        /// The integer value of the fixed point, without the fractional part.
        /// </summary>
        public int IntValue => ((int)(raw >> SHIFT_AMOUNT));

        /// <summary>
        /// Long value of the fixed point, without the fractional part
        /// </summary>
        public long LongValue => raw >> SHIFT_AMOUNT;

        /// <summary>
        /// Float value using the percentage of the fractional part.
        /// </summary>
        public float FloatValue => raw * ShiftFloatK;

        /// <summary>
        /// Double value using the percentage of the fractional part.
        /// </summary>
        public double DoubleValue => raw * ShiftDoubleK;

        /// <summary>
        /// The arithmetic shift floors toward negative infinity: raw −2048 (−0.5) gives −1, not 0.
        /// </summary>
        public static explicit operator int (flong src) => ((int)(src.raw >> SHIFT_AMOUNT));

        public static explicit operator long (flong src) => src.raw >> SHIFT_AMOUNT;

        /// <summary>
        /// Shifts in 64 bits; the int overloads of / and &lt;= route through this cast.
        /// </summary>
        public static explicit operator flong(long src) => new flong(src << SHIFT_AMOUNT);

        /// <summary>
        /// Integral part of the fixed point.
        /// </summary>
        public long PreDecimal => raw >> SHIFT_AMOUNT;

        /// <summary>
        /// Fractional part of the fixed point in thousandths, as the (preDecimal, postDecimal)
        /// constructor takes it: 2.5 gives 500.
        /// </summary>
        public int PostDecimal => Mathr.RoundInt((raw & MOD) / ShiftDoubleThou);

        /// <summary>
        /// Integral and fractional part of the fixed point.
        /// </summary>
        public void Parts(out long preDecimal, out int postDecimal)
        {
            // For negatives the fraction comes from the masked low bits, so −0.25 gives −1 and
            // 750.
            preDecimal = raw >> SHIFT_AMOUNT;
            postDecimal = Mathr.RoundInt((raw & MOD) / ShiftDoubleThou);
        }

        public int CompareTo(flong other) => raw > other.raw ? 1 : (raw == other.raw ? 0 : -1);

        public bool Equals(flong other) => other.raw == raw;
        public override bool Equals(object obj) => obj is flong && ((flong)obj).raw == raw;
        public override int GetHashCode() => raw.GetHashCode();
        
        public override string ToString() => "(" + DoubleValue + " RAW: " + raw + ")";

        #region Operator overloads

        /// <summary>
        /// Multiplies raw values and shifts back 12 bits, flooring: 1.5 × 2 is 6144 × 8192 &gt;&gt;
        /// 12 = 12288, which is 3. Raw products beyond the long range wrap.
        /// </summary>
        public static flong operator * (flong one, flong other) => new flong((one.raw * other.raw) >> SHIFT_AMOUNT);
        
        /// <summary>
        /// The int operand is shifted into raw form first, so this equals multiplying by the whole
        /// number.
        /// </summary>
        public static flong operator * (flong one, int multi)   => new flong((one.raw * IntToRaw(multi)) >> SHIFT_AMOUNT);

        public static flong operator * (int multi, flong one)   => new flong((one.raw * IntToRaw(multi)) >> SHIFT_AMOUNT);

        public static flong operator * (flong one, long multi)  => new flong((one.raw * LongToRaw(multi)) >> SHIFT_AMOUNT);

        public static flong operator * (long multi, flong one)  => new flong((one.raw * LongToRaw(multi)) >> SHIFT_AMOUNT);

        /// <summary>
        /// Shifts the dividend up 12 bits before dividing so the quotient keeps its fraction: 1 / 3
        /// gives 16777216 / 12288 = 1365. A zero divisor throws DivideByZeroException.
        /// </summary>
        public static flong operator / (flong one, flong other) => new flong((one.raw << SHIFT_AMOUNT) / other.raw);

        public static flong operator / (flong one, int divisor) => one / (flong)(long)divisor;

        public static flong operator / (int divisor, flong one) => (flong)(long)divisor / one;

        /// <summary>
        /// Remainder of the raw values, taking the dividend's sign as C# % does.
        /// </summary>
        public static flong operator % (flong one, flong other) => new flong(one.raw % other.raw);

        public static flong operator % (flong one, int divisor) => new flong(one.raw % IntToRaw(divisor));

        public static flong operator % (int divisor, flong one) => new flong(IntToRaw(divisor) % one.raw);

        public static flong operator + (flong a, flong b) => new flong(a.raw + b.raw);

        /// <summary>
        /// IntToRaw shifts in 32 bits, so int operands convert exactly only within ±524287.
        /// </summary>
        public static flong operator + (flong a, int b) => new flong(a.raw + IntToRaw(b));

        public static flong operator + (int a, flong b) => new flong(IntToRaw(a) + b.raw);

        public static flong operator - (flong a, flong b) => new flong(a.raw - b.raw);

        public static flong operator - (flong value) => new flong(-value.raw);

        public static flong operator - (flong a, int b) => new flong(a.raw - IntToRaw(b));

        public static flong operator - (int a, flong b) => new flong(IntToRaw(a) - b.raw);

        public static bool operator == (flong one, flong other) => one.raw == other.raw;

        public static bool operator == (flong one, int other) => one.raw == IntToRaw(other);

        public static bool operator == (int other, flong one) => IntToRaw(other) == one.raw;

        public static bool operator != (flong one, flong other) => !(one.raw == other.raw);

        public static bool operator != (flong one, int other) => !(one.raw == IntToRaw(other));

        public static bool operator != (int other, flong one) => !(IntToRaw(other) == one.raw);

        public static bool operator >= (flong one, flong other) => one.raw >= other.raw;

        public static bool operator >= (flong one, int other) => one.raw >= IntToRaw(other);

        public static bool operator >= (int other, flong one) => IntToRaw(other) >= one.raw;

        public static bool operator <= (flong one, flong other) => one.raw <= other.raw;

        /// <summary>
        /// These two convert through the long cast, so their shift is 64-bit, unlike the other int
        /// comparisons.
        /// </summary>
        public static bool operator <= (flong one, int other) => one <= (flong)(long)other;

        public static bool operator <= (int other, flong one) => (flong)(long)other <= one;

        public static bool operator >  (flong one, flong other) => one.raw > other.raw;

        public static bool operator >  (flong one, int other) => one.raw > IntToRaw(other);

        public static bool operator >  (int other, flong one) => IntToRaw(other) > one.raw;

        public static bool operator <  (flong one, flong other) => one.raw < other.raw;

        public static bool operator <  (flong one, int other) => one.raw < IntToRaw(other);

        public static bool operator <  (int other, flong one) => IntToRaw(other) < one.raw;

        /// <summary>
        /// Shifts act on raw, so &gt;&gt; 1 halves the value, as Sqrt relies on.
        /// </summary>
        public static flong operator << (flong one, int amount) => new flong(one.raw << amount);

        public static flong operator >> (flong one, int amount) => new flong(one.raw >> amount);

        /// <summary>
        /// XOR on raw bits; the flong overload uses only the integer part of two.
        /// </summary>
        public static flong operator ^ (flong one, int amount)    => new flong(one.raw ^ amount);

        public static flong operator ^ (flong one, flong two)     => new flong(one.raw ^ two.IntValue);

        #endregion

        #region Static LERP

        /// <summary>
        /// 1 − 1/8 = 0.875 and −1 + 1/8 = −0.875.
        /// </summary>
        public static readonly flong DotHalfQuarterMax = One - Eight;

        public static readonly flong DotHalfQuarterMin = OneMinus + Eight;
        #endregion
    }
}
