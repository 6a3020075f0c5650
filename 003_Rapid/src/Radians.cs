/*
 * Angle constants and helpers, with Radians working in radians and Degrees working in degrees,
 * each in float and double forms. The Wrap methods bring an angle into the signed range by adding
 * or subtracting whole turns one at a time, and WrapAbs does the same for the range from zero to
 * one turn. Difference builds on Wrap to give the signed shortest turn from a to b. DifferenceAbs
 * gives the unsigned gap by arithmetic alone. The vector helpers pass x before y to Atan2 and fill
 * x from Sin and y from Cos.
 */
namespace Rapid
{
    /// <summary>
    /// 
    /// All angle conversions, arcs, directions, should use these constants
    /// 
    /// </summary>
    public static class Radians
    {
        public const float Pi = 3.14159274f;
        public const float Tau = 6.28318548f;
        public const float PiNegative = -3.14159274f;
        public const float PiHalf = 1.57079637f;
        public const float PiFourth = 0.7853982f;
        public const float PiToPercent = 0.318309873f; // PiReciprocal
        public const float ToDegrees = 57.295776f;
        public const float ToDegreesHalf = 28.647888f;
        public const float ToDegreesNegative = -57.295776f;
        public const float ToDegreesHalfNegative = -28.647888f;
        public const float ToPercent = 0.15915494f;
        public const float ToPercentHalf = 0.318309873f;
        public const float ToPercentHalfNegative = -0.318309873f;

        public const double PiD = 3.141592653589793;
        public const double TauD = 6.28318530718;
        public const double PiNegativeD = -3.141592653589793;
        public const double PiHalfD = 1.5707963705062866;
        public const double PiToPercentD = 0.3183098861837907;

        public const float FromDegrees = 0.0174532924f;
        public const double FromDegreesD = 0.017453292519944444;

        /// <summary>
        /// Cosine of the angle, for comparing against the dot product of two unit vectors to test
        /// whether they lie within that angle of each other.
        /// </summary>
        public static float AngleToDotThreshold(float radians)
        {
            return Mathr.Cos(radians);
        }

        public static float DotToAngle(float dotProduct)
        {
            return Mathr.Acos(dotProduct);  
        }

        /// <summary>
        /// Signed shortest turn from a to b, e.g. a = 3 and b = -3 give -6, which wraps to about
        /// 0.283.
        /// </summary>
        public static float Difference(float a, float b)
        {
            float dif = b - a;
            Wrap(ref dif);
            return dif;
        }

        public static double Difference(double a, double b)
        {
            double dif = b - a;
            while (dif < PiNegativeD) dif += TauD;
            while (dif > PiD) dif -= TauD;
            return dif;
        }

        /// <summary>
        /// Unsigned gap for inputs within one turn of each other, result 0 to Pi, e.g. 0.1 and 6.2:
        /// |a-b| = 6.1, Pi - 6.1 ≈ -2.958, abs 2.958, Pi - 2.958 ≈ 0.183.
        /// </summary>
        public static float DifferenceAbs(float a, float b)
        {
            return Pi - Mathr.Abs(Pi - Mathr.Abs(a - b));
        }

        public static double DifferenceAbs(double a, double b)
        {
            return PiD - Mathr.Abs(PiD - Mathr.Abs(a - b));
        }

        /// <summary>
        /// Both ends are inclusive, since only values strictly past Pi or PiNegative move, e.g. 4
        /// becomes 4 - Tau, about -2.283.
        /// </summary>
        public static float Wrap(float radians)
        {
            while (radians < PiNegative) radians += Tau;
            while (radians > Pi) radians -= Tau;
            return radians;
        }

        public static void Wrap(ref float radians)
        {
            while (radians < PiNegative) radians += Tau;
            while (radians > Pi) radians -= Tau;
        }

        public static double Wrap(double radians)
        {
            while (radians < PiNegativeD) radians += TauD;
            while (radians > PiD) radians -= TauD;
            return radians;
        }

        public static void Wrap(ref double radians)
        {
            while (radians < PiNegativeD) radians += TauD;
            while (radians > PiD) radians -= TauD;
        }

        /// <summary>
        /// Range is zero to TauD, both ends inclusive, e.g. -1 becomes about 5.283.
        /// </summary>
        public static double WrapAbs(double radians)
        {
            while (radians < 0) radians += TauD;
            while (radians > TauD) radians -= TauD;
            return radians;
        }

        public static void WrapAbs(ref double radians)
        {
            while (radians < 0) radians += TauD;
            while (radians > TauD) radians -= TauD;
        }

        /// <summary>
        /// Takes x before y, the same pairing ToVector uses.
        /// </summary>
        public static float ToRadians(float x, float y)
        {
            return Mathr.Atan2(x, y);
        }

        /// <summary>
        /// x comes from Sin and y from Cos, matching the argument order of ToRadians.
        /// </summary>
        public static void ToVector(float radians, out float x, out float y)
        {
            x = Mathr.Sin(radians);
            y = Mathr.Cos(radians);
        }
    }

    /// <summary>
    /// Degree counterpart of Radians, with 180 and 360 in place of Pi and Tau.
    /// </summary>
    public static class Degrees
    {
        public const float ToRadians = 0.0174532924f;
        public const float ToRadiansHalf = 0.0349065848f;
        public const float ToRadiansNegative = -0.0174532924f;
        public const float ToRadiansHalfNegative = -0.0349065848f;
        public const float ToPercent = 0.00277777785f;
        public const float ToPercentHalf = 0.0055555557f;
        public const float ToPercentNegative = -0.00277777785f;
        public const float ToPercentHalfNegative = -0.0055555557f;

        public const double ToRadiansD = 0.017453292519944444;
        public const double ToRadiansHalfD = 0.03490658503988889;
        public const double ToRadiansNegativeD = -0.017453292519944444;
        public const double ToPercentD = 0.002777777777777778;
        public const double ToPercentHalfD = 0.005555555555555556;

        /// <summary>
        /// Signed shortest turn, e.g. a = 170 and b = -170 give -340, which wraps to 20.
        /// </summary>
        public static float Difference(float a, float b)
        {
            return Wrap(b - a);
        }

        public static double Difference(double a, double b)
        {
            return Wrap(b - a);
        }

        /// <summary>
        /// Unsigned gap for inputs within one turn of each other, e.g. 10 and 350: |a-b| = 340, 180
        /// - 340 = -160, abs 160, 180 - 160 = 20.
        /// </summary>
        public static float DifferenceAbs(float a, float b)
        {
            return 180f - Mathr.Abs(180f - Mathr.Abs(a - b));
        }

        public static float Wrap(float angle)
        {
            while (angle < -180f) angle += 360f;
            while (angle > 180f) angle -= 360f;
            return angle;
        }

        public static void Wrap(ref float angle)
        {
            while (angle < -180f) angle += 360f;
            while (angle > 180f) angle -= 360f;
        }

        /// <summary>
        /// Declared as an extension, so it can also be called as angle.WrapAbs(); the range is 0 to
        /// 360 inclusive.
        /// </summary>
        public static float WrapAbs(this float angle)
        {
            while (angle < 0f) angle += 360f;
            while (angle > 360f) angle -= 360f;
            return angle;
        }

        public static void WrapAbs(ref float angle)
        {
            while (angle < 0f) angle += 360f;
            while (angle > 360f) angle -= 360f;
        }

        public static double Wrap(double angle)
        {
            while (angle < -180d) angle += 360d;
            while (angle > 180d) angle -= 360d;
            return angle;
        }

        public static double WrapAbs(double angle)
        {
            while (angle < 0d) angle += 360d;
            while (angle > 360d) angle -= 360d;
            return angle;
        }

        public static void WrapAbs(ref double angle)
        {
            while (angle < 0d) angle += 360d;
            while (angle > 360d) angle -= 360d;
        }

        /// <summary>
        /// Converts to radians first, then works like Radians.AngleToDotThreshold.
        /// </summary>
        public static float AngleToDotThreshold(float degrees)
        {
            return Mathr.Cos(degrees * ToRadians);
        }

        /// <summary>
        /// Same axis pairing as Radians.ToRadians, with the result scaled to degrees.
        /// </summary>
        public static float ToDegrees(float x, float y)
        {
            return Mathr.Atan2(x, y) * Radians.ToDegrees;
        }

        /// <summary>
        /// Converts to radians, then fills x from Sin and y from Cos as Radians.ToVector does.
        /// </summary>
        public static void ToVector(float degrees, out float x, out float y)
        {
            float rads = degrees * ToRadians;
            x = Mathr.Sin(rads);
            y = Mathr.Cos(rads);
        }
    }
}
