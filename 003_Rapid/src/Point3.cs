/*
 * An integer 3D point value type with componentwise arithmetic, per-axis min and max ordering,
 * value equality with a matching hash, and a formatted string form.
 */
using System;

namespace Rapid
{
    /// <summary>
    /// A point of three ints, the 3D twin of Point2. As there, == compares components while
    /// CompareTo ranks by the sum of absolute components.
    /// </summary>
    public struct Point3 : IEquatable<Point3>, IComparable<Point3>
    {
        public int x;
        public int y;
        public int z;

        public Point3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// The sum of absolute components: (2,-3,1) gives 2 + 3 + 1 = 6.
        /// </summary>
        public int AbsComponents { get { return Mathr.Abs(x) + Mathr.Abs(y) + Mathr.Abs(z); } }

        /// <summary>
        /// Each axis is ordered separately, like Point2.MinMax.
        /// </summary>
        public static void MinMax(Point3 a, Point3 b, out Point3 min, out Point3 max)
        {
            min = a; max = b;
            // Each axis is swapped on its own: a (5,1,0) and b (2,4,0) give min (2,1,0) and max
            // (5,4,0).
            if (a.x > b.x) { min.x = b.x; max.x = a.x; }
            if (a.y > b.y) { min.y = b.y; max.y = a.y; }
            if (a.z > b.z) { min.z = b.z; max.z = a.z; }
        }

        public static Point3 operator +(Point3 a, Point3 b) { return new Point3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Point3 operator -(Point3 a, Point3 b) { return new Point3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static bool operator ==(Point3 a, Point3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Point3 a, Point3 b) { return a.x != b.x || a.y != b.y || a.z != b.z; }

        public bool Equals(Point3 other) { return x == other.x && y == other.y && z == other.z; }
        public override bool Equals(object obj) { return (obj is Point3) && Equals((Point3)obj); }
        /// <summary>
        /// y is shifted by 10 and z by 20 before XOR, so equal points hash equal as Equals
        /// requires.
        /// </summary>
        public override int GetHashCode() { return x ^ (y << 10) ^ (z << 20); }
        /// <summary>
        /// A result of 0 does not mean equal: (1,0,0) and (0,0,-1) compare as 0 yet != is true.
        /// </summary>
        public int CompareTo(Point3 other) { return AbsComponents.CompareTo(other.AbsComponents); }

        /// <summary>
        /// Doubled braces print literal braces, giving text such as {x:1 y:2 z:3}.
        /// </summary>
        public override string ToString() { return String.Format("{{x:{0} y:{1} z:{2}}}", x, y, z); }
    }
}
