using System;

namespace Rapid
{
    /// <summary>
    /// Integer 2D rectangle stored as Min and Max corners, the 2D twin of PointRect3; sizes are
    /// Max minus Min.
    /// </summary>
    public struct PointRect2 : IEquatable<PointRect2>
    {
        public Point2 Min;
        public Point2 Max;

        public int Width { get { return Max.x - Min.x; } set { Max.x = Min.x + value; } }
        public int Height { get { return Max.y - Min.y; } set { Max.y = Min.y + value; } }
        public Point2 Size { get { return Max - Min; } set { Max = Min + value; } }

        /// <summary>
        /// Min is inside and Max outside, so neighbouring rects never share a point.
        /// </summary>
        public bool Contains(Point2 p) { return p.x >= Min.x && p.y >= Min.y && p.x < Max.x && p.y < Max.y; }

        public PointRect2(Point2 min, Point2 max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Negative width or height is reordered so Min stays at or below Max.
        /// </summary>
        public PointRect2(int x, int y, int width, int height)
        {
            Min = new Point2(x, y);
            Max = Min + new Point2(width, height);
            Point2.MinMax(Min, Max, out Min, out Max);
        }

        /// <summary>
        /// Floors the position, then adds the floored size, as PointRect3 does.
        /// </summary>
        public PointRect2(float x, float y, float width, float height)
        {
            Min = new Point2(Mathr.FloorInt(x), Mathr.FloorInt(y));
            Max = Min + new Point2(Mathr.FloorInt(width), Mathr.FloorInt(height));
            Point2.MinMax(Min, Max, out Min, out Max);
        }

        public bool Equals(PointRect2 other) { return Min == other.Min && Max == other.Max; }
        public override bool Equals(object obj) { return (obj is PointRect2) && Equals((PointRect2)obj); }
        public override int GetHashCode() { return Min.GetHashCode() + Max.GetHashCode(); }

        public override string ToString() { return "{" + Min + " " + Max + "}"; }
    }
}
