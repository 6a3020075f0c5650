/*
 * An integer axis-aligned box stored as its Min and Max corners. Width, Height, Depth and Size are
 * derived as Max minus Min, and their setters move Max while keeping Min.
 */
using System;

namespace Rapid
{
    public struct PointRect3 : IEquatable<PointRect3>, IComparable<PointRect3>
    {
        public Point3 Min;
        public Point3 Max;

        public int Width { get { return Max.x - Min.x; } set { Max.x = Min.x + value; } }
        public int Height { get { return Max.y - Min.y; } set { Max.y = Min.y + value; } }
        public int Depth { get { return Max.z - Min.z; } set { Max.z = Min.z + value; } }

        public Point3 Size { get { return Max - Min; } set { Max = Min + value; } }
        public Point3 HalfSize { get { return new Point3(Mathr.Div2(Width, 2), Mathr.Div2(Height, 2), Mathr.Div2(Depth, 2)); } }
        public Point3 Center { get { return Min + HalfSize; } }
        /// <summary>
        /// Multiplies the three side lengths, e.g. 2 × 3 × 4 = 24 cells. A box whose Max lies below
        /// Min on one axis gives a negative count.
        /// </summary>
        public int CellCapacity { get { return Width * Height * Depth; } }

        public bool IsPowerOfTwo { get { return Mathr.IsPowerOfTwo(Width) && Mathr.IsPowerOfTwo(Height) && Mathr.IsPowerOfTwo(Depth); } }
        /// <summary>
        /// True only when all three sides are equal, i.e. a cube.
        /// </summary>
        public bool IsSquare
        {
            get
            {
                int x = Width;
                return x == Height && x == Depth;
            }
        }

        /// <summary>
        /// Stores the corners as given, unlike the size-based constructors, which pass both corners
        /// through Point3.MinMax.
        /// </summary>
        public PointRect3(Point3 min, Point3 max)
        {
            Min = min;
            Max = max;
        }

        public PointRect3(PointRect3 other)
        {
            Min = other.Min;
            Max = other.Max;
        }

        public PointRect3(int x, int y, int z, int width, int height, int depth)
        {
            Min = new Point3(x, y, z);
            Max = Min + new Point3(width, height, depth);
            Point3.MinMax(Min, Max, out Min, out Max);
        }

        /// <summary>
        /// Position and size are floored separately, so x = 1.5 with width 2.7 gives Min.x 1 and
        /// Max.x 3, not floor(4.2) = 4.
        /// </summary>
        public PointRect3(float x, float y, float z, float width, float height, float depth)
        {
            Min = new Point3(Mathr.FloorInt(x), Mathr.FloorInt(y), Mathr.FloorInt(z));
            Max = Min + new Point3(Mathr.FloorInt(width), Mathr.FloorInt(height), Mathr.FloorInt(depth));
            Point3.MinMax(Min, Max, out Min, out Max);
        }

        public bool Equals(PointRect3 other)
        {
            return Min == other.Min && Max == other.Max;
        }

        public override bool Equals(object obj)
        {
            return (obj is PointRect3) && Equals((PointRect3)obj);
        }

        /// <summary>
        /// Orders by Size alone, so two boxes of the same size at different positions compare as 0
        /// even though Equals is false.
        /// </summary>
        public int CompareTo(PointRect3 other)
        {
            return Size.CompareTo(other.Size);
        }

        public override int GetHashCode()
        {
            return Min.GetHashCode() + Max.GetHashCode();
        }

        public override string ToString() { return "{" + Min + " " + Max + "}"; }
    }
}
