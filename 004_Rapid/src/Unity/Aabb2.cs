/*
 * Aabb2 is a mutable value type that stores a box as two corners, Min and Max, and almost every
 * member reads or rewrites just those two fields in place. The setters for size, centre and edges
 * keep either the centre or one side fixed. Cover seeds a box from points and the Grow overloads
 * widen it. The query members test overlap, containment, signed edge distance, nearest-edge
 * snapping, line clipping and line casts, leaning on Mathr, VMath, LineMath and AnchorHelper.
 * Equality is approximate and ordering is by area, largest first. Because it is a struct, a
 * mutating call changes only the variable it is made on and no copy of it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Unity
{
    /// <summary>
    /// 2-dimensional, axial-aligned bounding-box.
    /// </summary>
    public struct Aabb2 : System.IEquatable<Aabb2>, System.IComparable<Aabb2>
    {
        public Vector2 Min;  //< Restrict your mutable interaction with the struct.
        public Vector2 Max;  //< Restrict your mutable interaction with the struct.

        /// <summary>
        /// A degenerate box with both corners at the origin, so its width, height and area are all
        /// zero.
        /// </summary>
        public static readonly Aabb2 Zero = new Aabb2(Vector2.zero, Vector2.zero);
        /// <summary>
        /// A huge Aabb2 which can contain nearly every other Aabb2.
        /// </summary>
        public static readonly Aabb2 MaxValue = new Aabb2(Vector2.one * float.MinValue, Vector2.one * float.MaxValue);
        /// <summary>
        /// The corners are inverted, with Min at float.MaxValue and Max at float.MinValue. The
        /// first Grow(Aabb2) call on it therefore takes the other box's bound on every side,
        /// because each of that overload's four tests passes independently.
        /// </summary>
        public static readonly Aabb2 ExpandReadyValue = new Aabb2(Vector2.one * float.MaxValue, Vector2.one * float.MinValue);

        /// <summary>
        /// Edges that only touch count as intersecting, because each test uses a strict
        /// greater-than. Boxes 0..1 and 1..2 on both axes return true.
        /// </summary>
        public static bool Intersect(Aabb2 a, Aabb2 b)
        {
            return !(a.Min.x > b.Max.x) &&
                   !(b.Min.x > a.Max.x) &&
                   !(a.Min.y > b.Max.y) &&
                   !(b.Min.y > a.Max.y);
        }

        /// <summary>
        /// Each box is shifted by its own offset inside the comparisons, so neither box is copied
        /// or moved to run the test.
        /// </summary>
        public static bool Intersect(Aabb2 a, Aabb2 b, Vector2 offset1, Vector2 offset2)
        {
            return !(a.Min.x + offset1.x > b.Max.x + offset2.x) &&
                   !(b.Min.x + offset2.x > a.Max.x + offset1.x) &&
                   !(a.Min.y + offset1.y > b.Max.y + offset2.y) &&
                   !(b.Min.y + offset2.y > a.Max.y + offset1.y);
        }

        /// <summary>
        /// Computes the distance to travel on a vector from point 'a' to point 'b' to remove the intersection of 'a' and 'b'.
        /// </summary>
        /// <param name="vec">Normalized vector (on one axis), orientated from 'a' to 'b'.</param>
        public static float GetVectorDistance(Vector2 vec)
        {
            // A vector lying on one axis gives the absolute value of its other component, so (0,
            // -3) gives 3. Any other vector falls back to its full length.
            return Mathr.IsZero(vec.x)
                ? Mathr.Abs(vec.y)
                : Mathr.IsZero(vec.y)
                    ? Mathr.Abs(vec.x)
                    : vec.Magnitude();
        }

        /// <summary>
        /// last normal representation should be negated when comparing to normals from rects or other shapes, due to conventional discrepencies.
        /// </summary>
        public static float Collide(Aabb2 a, Aabb2 b, out Vector2 pointA, out Vector2 pointB, out Vector2 normal)
        {
            // Normal starts at zero and only the chosen axis gets written, so the result always
            // lies along exactly one axis.
            normal = Vector2.zero;
            // aq is a's half size and ab is its centre. Min plus half size is the midpoint of each
            // axis.
            Vector2 aq = a.Size * 0.5f;
            Vector2 ab = a.Min + aq;
            Vector2 abCenter = ab;

            Vector2 bq = b.Size * 0.5f;
            Vector2 bb = b.Min + bq;
            Vector2 bbCenter = bb;

            Vector2 sumQ = aq + bq;

            // pointA is the point of a nearest to b's centre and pointB is the point of b nearest
            // to a's centre. Both come from clamping the other box's centre into the box.
            pointA = a.Clamp(bbCenter);
            pointB = b.Clamp(abCenter);

            Vector2 dif = bbCenter - abCenter;

            float amount = 0;
            float xDif = Mathr.Abs(dif.x);
            float yDif = Mathr.Abs(dif.y);
            // For each axis this is the gap between the centres minus the sum of the half sizes. A
            // negative value means the boxes overlap on that axis by that much, and a positive one
            // is the open space between them.
            Vector2 difMag = new Vector2(xDif, yDif) - sumQ;
            // The axis with the larger value is chosen, which is the one with the least overlap or
            // the widest gap, and a tie goes to y. Take a at 0..4 on both axes and b at x 3..7, y
            // 1..3. The half sizes sum to (4,3) and the centre gap is (3,0), so difMag is (-1,-3).
            // The x axis wins, normal.x is Sign(3), and the result is -1.
            if (difMag.x > difMag.y)
            {
                normal.x = Mathr.Sign(dif.x);
                amount = difMag.x;
            }
            else
            {
                normal.y = Mathr.Sign(dif.y);
                amount = difMag.y;
            }

            // A negative result is the depth of overlap along the normal and a positive one is the
            // distance between the boxes. The normal points from a towards b.
            return amount;
        }

        /// <summary>
        /// last normal representation should be negated when comparing to normals from rects or other shapes, due to conventional discrepencies.
        /// </summary>
        public static float Collide(Vector2 centerA, Vector2 halfSizeA, Vector2 centerB, Vector2 halfSizeB, out Vector2 pointA, out Vector2 pointB, out Vector2 normal)
        {
            // This is the same least-overlap axis selection as the Aabb2 overload, but it works
            // straight from centres and half sizes and never builds box structs.
            normal = Vector2.zero;
            Vector2 sumQ = halfSizeA + halfSizeB;

            // Each box's bounds are rebuilt as centre minus half size through centre plus half
            // size, so that the other centre can be clamped into them as the nearest point.
            pointA = VMath.Clamp(centerA - halfSizeA, centerA + halfSizeA, centerB);
            pointB = VMath.Clamp(centerB - halfSizeB, centerB + halfSizeB, centerA);

            Vector2 dif = centerB - centerA;

            float amount = 0;

            float xDif = Mathr.Abs(dif.x);
            float yDif = Mathr.Abs(dif.y);

            Vector2 difMag = new Vector2(xDif, yDif) - sumQ;

            if (difMag.x > difMag.y)
            {
                normal.x = Mathr.Sign(dif.x);
                amount = difMag.x;
            }
            else
            {
                normal.y = Mathr.Sign(dif.y);
                amount = difMag.y;
            }

            return amount;
        }

        public float Width
        {
            // Width and Height are negative if Min exceeds Max on that axis, since nothing here
            // reorders the corners.
            get { return Max.x - Min.x; }
            set
            {
                // The centre is read before either bound changes, so the box resizes about its old
                // centre. With Min.x 0, Max.x 4 and Width set to 2, the centre is 2 and the new
                // bounds are 1 and 3.
                float hw = CenterX;
                float hwv = value * 0.5f;
                Min.x = hw - hwv;
                Max.x = hw + hwv;
            }
        }

        public float Height
        {
            get { return Max.y - Min.y; }
            set
            {
                // This works like the Width setter on the y axis. Setting Height 6 on a box
                // spanning y 0..2 gives -2..4.
                float hh = CenterY;
                float hhv = value * 0.5f;
                Min.y = hh - hhv;
                Max.y = hh + hhv;
            }
        }

        public Vector2 Size
        {
            get { return Max - Min; }
            // The box is resized about its centre on each axis in turn, so the centre does not
            // move.
            set { Width = value.x; Height = value.y; }
        }

        public Vector2 HalfSize
        {
            // Half of each side, which is also the distance from the centre to each edge.
            get { return (Max - Min) * 0.5f; }
        }

        public float Area { get { return Width * Height; } }

        public float CenterX
        {
            get { return (Min.x + Max.x) * 0.5f; }
            // Width is read before the bounds move, so only the position changes and the size
            // stays the same.
            set { float x = Width * 0.5f; Min.x = value - x; Max.x = value + x; }
        }

        public float CenterY
        {
            get { return (Min.y + Max.y) * 0.5f; }
            set { float x = Height * 0.5f; Min.y = value - x; Max.y = value + x; }
        }

        public Vector2 Center
        {
            get { return new Vector2((Min.x + Max.x) * 0.5f, (Min.y + Max.y) * 0.5f); }
            set
            {
                // Both half extents are taken from the current bounds before any field is written.
                // Writing first would change the size that later lines read.
                float w = (Max.x - Min.x) * 0.5f;
                float h = (Max.y - Min.y) * 0.5f;
                Min.x = value.x - w;
                Min.y = value.y - h;
                Max.x = value.x + w;
                Max.y = value.y + h;
            }
        }

        /// <summary>
        /// These are computed straight from the fields rather than through Width and Height, and
        /// give the same values.
        /// </summary>
        public float ShortestSide { get { return Mathr.Min(Max.x - Min.x, Max.y - Min.y); } }
        public float LongestSide { get { return Mathr.Max(Max.x - Min.x, Max.y - Min.y); } }

        public Vector2 TopLeft
        {
            get { return new Vector2(Min.x, Max.y); }
            // Only the two fields that form this corner are written. The opposite corner stays
            // put, so the size can change.
            set { Min.x = value.x; Max.y = value.y; }
        }

        public Vector2 BottomRight
        {
            get { return new Vector2(Max.x, Min.y); }
            set { Max.x = value.x; Min.y = value.y; }
        }

        public Vector2 Top
        {
            get { return new Vector2(CenterX, Max.y); }
            // CenterX is set first, keeping the width, and Height is read before the y bounds
            // change. The box then hangs below value.y with its size kept, so its top edge sits on
            // value.y.
            set { CenterX = value.x; float h = Height; Min.y = value.y - h; Max.y = value.y; }
        }

        public Vector2 Bottom
        {
            get { return new Vector2(CenterX, Min.y); }
            // The box sits above value.y: Min.y takes the value and Max.y is one old height
            // higher.
            set { CenterX = value.x; float h = Height; Min.y = value.y; Max.y = value.y + h; }
        }

        public Vector2 Left
        {
            get { return new Vector2(Min.x, CenterY); }
            // CenterY is set first, then the old width is read so that the left edge lands on
            // value.x and the size stays the same.
            set { CenterY = value.y; float w = Width; Min.x = value.x; Max.x = value.x + w; }
        }

        public Vector2 Right
        {
            get { return new Vector2(Max.x, CenterY); }
            // The right edge lands on value.x and Min.x is one old width to its left.
            set { CenterY = value.y; float w = Width; Min.x = value.x - w; Max.x = value.x; }
        }

        /// <summary>
        /// Both corners are turned into points through the Point() extension and passed to
        /// PointRect2.
        /// </summary>
        public PointRect2 PointRect { get { return new PointRect2(Min.Point(), Max.Point()); } }

        public Aabb2(Vector2 size)
        {
            // The box is centred on the origin. A size of (4,2) gives Min (-2,-1) and Max (2,1).
            Vector2 half = size * 0.5f;
            Min = -half;
            Max = half;
        }

        public Aabb2(float width, float height)
        {
            Vector2 half = new Vector2(width * 0.5f, height * 0.5f);
            Min = -half;
            Max = half;
        }

        /// <summary>
        /// Gets the axis-aligned bounding-box from the given parameters. The Min and Max will mathematically make sense.
        /// 
        /// i.e, (l, r, b t) => (Vector2(l, b), Vector2(r, t)).
        /// </summary>
        public Aabb2(float left, float right, float bottom, float top)
        {
            // The values are stored as given and are not reordered. A left greater than right is
            // kept as it is.
            Min.x = left;
            Min.y = bottom;
            Max.x = right;
            Max.y = top;
        }

        /// <summary>
        /// Gets the axis-aligned bounding-box from the given parameters.
        /// </summary>
        public Aabb2(Vector2 min, Vector2 max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Creates a copy from an existing AABB.
        /// </summary>
        public Aabb2(Aabb2 aabb)
        {
            Min = aabb.Min;
            Max = aabb.Max;
        }

        public void EnforceMinMax()
        {
            // VMath.MinMax reads Min and Max and writes its two results straight back into the
            // same fields.
            VMath.MinMax(Min, Max, out Min, out Max);
        }

        public void ResizeX(float units, RectangleAnchor2 anchor)
        {
            // Left-column anchors keep Min.x and right-column anchors keep Max.x. Centre-column
            // anchors resize about the centre through Width. With x 0..4 and units 6, Left gives
            // 0..6, Right gives -2..4, and Center gives -1..5. None, or any value not listed,
            // leaves the box unchanged.
            switch (anchor)
            {
                case RectangleAnchor2.None: break;

                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.BottomLeft:
                    {
                        Max.x = Min.x + units;
                        break;
                    }

                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.BottomRight:
                    {
                        Min.x = Max.x - units;
                        break;
                    }

                case RectangleAnchor2.Top:
                case RectangleAnchor2.Center:
                case RectangleAnchor2.Bottom:
                    {
                        Width = units;
                        break;
                    }
            }
        }

        public void ResizeY(float units, RectangleAnchor2 anchor)
        {
            // Top-row anchors keep Max.y and place Min.y; bottom-row anchors keep Min.y and place
            // Max.y; middle-row anchors keep the centre.
            switch (anchor)
            {
                case RectangleAnchor2.None: break;

                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.TopRight:
                    {
                        Min.y = Max.y - units;
                        break;
                    }

                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.BottomRight:
                    {
                        Max.y = Min.y + units;
                        break;
                    }

                case RectangleAnchor2.Left:
                case RectangleAnchor2.Center:
                case RectangleAnchor2.Right:
                    {
                        Height = units;
                        break;
                    }
            }
        }

        /// <summary>
        /// Expands the bounds of the rectangle in the directions relative to the anchor. Left, Right, Top, and Bottom.
        /// </summary>
        public void Resize(Vector2 units, RectangleAnchor2 anchor)
        {
            // X and Y are resized on their own with the same anchor. TopLeft, for example, keeps
            // Min.x and Max.y fixed and moves the other two bounds.
            ResizeX(units.x, anchor); ResizeY(units.y, anchor);
        }

        public void Move(Vector2 units)
        {
            // Both corners shift by the same amount, so the size does not change.
            Min += units;
            Max += units;
        }

        public void SetPosition(Vector2 position)
        {
            // Moving by the gap between the target and the current centre puts the centre exactly
            // on position and keeps the size.
            Move(position - Center);
        }

        public Vector2 Clamp(Vector2 p)
        {
            // Each axis is clamped on its own, so a point outside a corner snaps to that corner
            // and a point inside comes back unchanged.
            return new Vector2(Mathr.Clamp(p.x, Min.x, Max.x), Mathr.Clamp(p.y, Min.y, Max.y));
        }

        public void Clamp(ref Vector2 p)
        {
            p.x = Mathr.Clamp(p.x, Min.x, Max.x);
            p.y = Mathr.Clamp(p.y, Min.y, Max.y);
        }

        public Vector2 Clamp(Vector2 p, Vector2 inset)
        {
            // The allowed range shrinks by inset on every side. An inset of (1,1) on a box of 0..4
            // limits points to 1..3.
            return new Vector2(Mathr.Clamp(p.x, Min.x + inset.x, Max.x - inset.x), Mathr.Clamp(p.y, Min.y + inset.y, Max.y - inset.y));
        }

        public void Clamp(ref Vector2 p, Vector2 inset)
        {
            p.x = Mathr.Clamp(p.x, Min.x + inset.x, Max.x - inset.x);
            p.y = Mathr.Clamp(p.y, Min.y + inset.y, Max.y - inset.y);
        }

        /// <summary>
        /// Determines whether another Aabb overlaps in any way with this bounding-box. This may be used to measure collisions.
        /// </summary>
        public bool Intersects(Vector2 min, Vector2 max)
        {
            // Same strict-comparison rule as the static Intersect: boxes whose edges touch count
            // as overlapping.
            return !(Min.x > max.x) &&
                   !(min.x > Max.x) &&
                   !(Min.y > max.y) &&
                   !(min.y > Max.y);
        }

        public bool Intersects(Aabb2 other)
        {
            return !(Min.x > other.Max.x) &&
                   !(other.Min.x > Max.x) &&
                   !(Min.y > other.Max.y) &&
                   !(other.Min.y > Max.y);
        }

        public bool Intersects(Aabb2 other, Vector2 offset, Vector2 otherOffset)
        {
            return !(Min.x + offset.x > other.Max.x + otherOffset.x) &&
                   !(other.Min.x + otherOffset.x > Max.x + offset.x) &&
                   !(Min.y + offset.y > other.Max.y + otherOffset.y) &&
                   !(other.Min.y + otherOffset.y > Max.y + offset.y);
        }

        public bool Contains(Vector2 point)
        {
            // The test is inclusive with a tolerance of 1e-05, so points on an edge, or just past
            // it by up to that tolerance, count as inside.
            return !(point.x < Min.x - 1e-05f) && !(point.x > Max.x + 1e-05f) &&
                   !(point.y < Min.y - 1e-05f) && !(point.y > Max.y + 1e-05f);
        }

        public bool ContainsTile(Point2 tile)
        {
            // The tile is read as the unit square from (x, y) to (x+1, y+1). The result is true
            // when that square touches or overlaps the box within the tolerance. With Min.x 2.5,
            // tile x 2 passes the left check because 3 is not below 2.5.
            return !(tile.x + 1 < Min.x - 1e-05f) && !(tile.x > Max.x + 1e-05f) &&
                   !(tile.y + 1 < Min.y - 1e-05f) && !(tile.y > Max.y + 1e-05f);
        }

        public bool ContainsScaled(Vector2 point, float scale)
        {
            Vector2 c = Center;
            // The scale is halved because it multiplies the full width to give a half extent.
            // Width 4 with scale 2 gives a half extent of 4, which tests a box of width 8 around
            // the same centre.
            scale *= 0.5f;
            float xSize = Width * scale;
            float ySize = Height * scale;
            Vector2 max = c + new Vector2(xSize, ySize);
            Vector2 min = c - new Vector2(xSize, ySize);
            return !(point.x < min.x - 1e-05f) && !(point.x > max.x + 1e-05f) &&
                   !(point.y < min.y - 1e-05f) && !(point.y > max.y + 1e-05f);
        }

        /// <summary>
        /// Returns the distance to the closest edge of the Box from 'point'.
        /// </summary>
        public float GetDistance(Vector2 point)
        {
            float distance;
            GetDistance(point, out distance);
            return distance;
        }

        /// <summary>
        /// Gets the distance to the closest edge of the Box from 'point'.
        /// </summary>
        public void GetDistance(Vector2 point, out float distance)
        {
            // x and y are how far the point lies outside the box on each axis. They are negative
            // when the point is within that axis's range.
            float x = Mathr.Abs(point.x - (this.Max.x + this.Min.x) * 0.5f) - (this.Max.x - this.Min.x) * 0.5f;
            float y = Mathr.Abs(point.y - (this.Max.y + this.Min.y) * 0.5f) - (this.Max.y - this.Min.y) * 0.5f;

            // In a corner region both values are positive, and the Euclidean distance to the
            // corner is used. Otherwise the larger value is returned, which is negative inside the
            // box. On a box 0..4 on both axes, point (2,1) gives max(-2,-1) = -1, and point (6,7)
            // gives sqrt(4+9).
            if (x > 0 && y > 0)
                distance = Mathr.Sqrt(x * x + y * y);
            else
                distance = Mathr.Max(x, y);
        }

        /// <summary>
        /// Snaps a point onto the edge of boundaries defined as the nearest side
        /// and Y above or below.
        /// Returns the point supplied.
        /// </summary>
        public Vector2 ClampNearestEdge(Vector2 point)
        {
            ClampNearestEdge(ref point);
            return point;
        }

        /// <summary>
        /// Snaps a point onto the edge of boundaries defined as the nearest side
        /// and Y above or below.
        /// </summary>
        public void ClampNearestEdge(ref Vector2 point)
        {
            // A point outside the box is simply clamped. A point inside moves to the nearest edge.
            if (point.x < Min.x || point.x > Max.x || point.y < Min.y || point.y > Max.y)
            {
                this.Clamp(ref point);
            }
            else
            {
                // When the point sits at the same distance from Min and Max, the strict comparison
                // picks Max.
                float x = Mathr.Abs(point.x - Min.x) < Mathr.Abs(point.x - Max.x) ? Min.x : Max.x;
                float y = Mathr.Abs(point.y - Min.y) < Mathr.Abs(point.y - Max.y) ? Min.y : Max.y;

                // Only one coordinate changes: the one with the shorter trip. A tie moves x.
                if (Mathr.Abs(x - point.x) <= Mathr.Abs(y - point.y))
                    point.x = x;
                else
                    point.y = y;
            }
        }

        public void EdgeDistanceVector(Vector2 point, out Vector2 toEdge)
        {
            // The returned vector runs from the point to its clamped position, so it is zero for a
            // point lying exactly on an edge.
            if (point.x < Min.x || point.x > Max.x || point.y < Min.y || point.y > Max.y)
            {
                toEdge = Clamp(point) - point;
            }
            else
            {
                // Unlike ClampNearestEdge, a tie between Min and Max picks Min here because of the
                // <= comparison.
                float x = Mathr.Abs(point.x - Min.x) <= Mathr.Abs(point.x - Max.x) ? Min.x : Max.x;
                float y = Mathr.Abs(point.y - Min.y) <= Mathr.Abs(point.y - Max.y) ? Min.y : Max.y;
                float xd = x - point.x;
                float yd = y - point.y;
                // Only the axis with the shorter trip is filled in and the other is set to zero,
                // and a tie keeps x. At point (1,2) on a box 0..4, xd is -1, so the result is (-1,
                // 0).
                if (Mathr.Abs(xd) <= Mathr.Abs(yd))
                {
                    toEdge.x = xd;
                    toEdge.y = 0;
                }
                else
                {
                    toEdge.x = 0;
                    toEdge.y = yd;
                }
            }
        }

        /// <summary>
        /// Generates a bounding-box to contain all vertices of a polygon.
        /// Note that the resulting bounding box will either be degenerate if there are no vertices specified,
        /// or if there is one vertice.
        /// </summary>
        public void Cover(IList<Vector2> vertices)
        {
            // An empty list returns early, leaving the box's current bounds untouched rather than
            // reset.
            if (vertices.Count <= 0)
                return;

            // The first vertex seeds both corners, so the else-if logic in Grow is valid from the
            // start. The first vertex is visited again in the loop, which changes nothing.
            Min = Max = vertices[0];
            Grow(vertices);
        }

        public void Cover(Vector2 a, Vector2 b)
        {
            // The box is seeded at a and grown to b, so the result spans both points whatever
            // their order.
            Min = Max = a;
            Grow(b);
        }

        public void GrowX(float xPosition)
        {
            // The else-if assumes Min.x <= Max.x, because then a value cannot be both below Min.x
            // and above Max.x.
            if (xPosition < Min.x)
                Min.x = xPosition;
            else if (xPosition > Max.x)
                Max.x = xPosition;
        }

        public void GrowY(float yPosition)
        {
            if (yPosition < Min.y)
                Min.y = yPosition;
            else if (yPosition > Max.y)
                Max.y = yPosition;
        }

        public void Grow(Vector2 point)
        {
            // Each axis is widened separately, and the same Min <= Max assumption as in GrowX lets
            // one comparison be skipped.
            if (point.x < Min.x)
                Min.x = point.x;
            else if (point.x > Max.x)
                Max.x = point.x;

            if (point.y < Min.y)
                Min.y = point.y;
            else if (point.y > Max.y)
                Max.y = point.y;
        }

        public void Grow(Aabb2 other)
        {
            // These four tests are independent, with no else. Each bound takes the other box's
            // value whenever it reaches further out.
            if (other.Min.x < Min.x) Min.x = other.Min.x;
            if (other.Min.y < Min.y) Min.y = other.Min.y;
            if (other.Max.x > Max.x) Max.x = other.Max.x;
            if (other.Max.y > Max.y) Max.y = other.Max.y;
        }

        public void Grow(Circle2 circle)
        {
            // Growing by the circle's two bound points covers its bounding square.
            Grow(circle.MinBound);
            Grow(circle.MaxBound);
        }


        /// <summary>
        /// The constraint admits only value types that enumerate Vector2. Every vertex uses the
        /// same per-axis rule as the IList overload.
        /// </summary>
        public void Grow<T>(T vertices)
            where T : struct, IEnumerable<Vector2>
        {
            foreach (Vector2 vertex in vertices)
            {
                if (vertex.x < Min.x)
                    Min.x = vertex.x;
                else if (vertex.x > Max.x)
                    Max.x = vertex.x;

                if (vertex.y < Min.y)
                    Min.y = vertex.y;
                else if (vertex.y > Max.y)
                    Max.y = vertex.y;
            }
        }

        /// <summary>
        /// Sets the vertices to expand the rectangle to cover what is supplied.
        /// </summary>
        public void Grow(IList<Vector2> vertices)
        {
            // This indexed loop is the overload that Cover uses, since an IList<Vector2> argument
            // does not meet the struct constraint of the generic overload.
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 vertex = vertices[i];

                if (vertex.x < Min.x)
                    Min.x = vertex.x;
                else if (vertex.x > Max.x)
                    Max.x = vertex.x;

                if (vertex.y < Min.y)
                    Min.y = vertex.y;
                else if (vertex.y > Max.y)
                    Max.y = vertex.y;
            }
        }

        /// <summary>
        /// Expands every bound by the set amount. further up for Max, further down for min.
        /// </summary>
        public void Expand(float amount)
        {
            // A negative amount shrinks the box. Once the amount goes past half a side, Min ends
            // up greater than Max on that axis.
            Min.x -= amount;
            Min.y -= amount;
            Max.x += amount;
            Max.y += amount;
        }

        /// <summary>
        /// Expands the bounds away towards two opposite corners, one of which is the 'min' point of the aabb.
        /// </summary>
        public void Expand(Vector2 amount)
        {
            // Each axis is widened by its own component on both sides. An amount of (1,0) adds 2
            // to the width and leaves the height alone.
            Min -= amount;
            Max += amount;
        }

        /// <summary>
        /// Expands the bounds away towards the direction supplied. The values of direction indicate a distance on each axis.
        /// </summary>
        public void ExpandDirection(Vector2 direction)
        {
            // A positive component pushes Max outward. Zero or negative adds to Min, so (3,-2)
            // grows Max.x by 3 and lowers Min.y by 2.
            if (direction.x > 0)
            {
                Max.x += direction.x;
            }
            else
            {
                Min.x += direction.x;
            }

            if (direction.y > 0)
            {
                Max.y += direction.y;
            }
            else
            {
                Min.y += direction.y;
            }
        }

        public void GetVertices(Vector2[] vertices)
        {
            // The corners are written in the order bottom-right, top-right, top-left, bottom-left,
            // which runs counter-clockwise when y points up. The array needs at least four slots.
            vertices[0] = new Vector2(Max.x, Min.y);
            vertices[1] = Max;
            vertices[2] = new Vector2(Min.x, Max.y);
            vertices[3] = Min;
        }

        public bool ClampLine(ref Vector2 a, ref Vector2 b)
        {
            // The endpoints go in by reference, so LineRectClip's changes to a and b reach the
            // caller. Success means its result is above zero.
            return LineMath.LineRectClip(Min, Max, ref a, ref b) > 0;
        }

        public bool ClampRay(ref Ray2 ray, ref float distance)
        {
            Vector2 a = ray.Origin;
            // The ray becomes the segment from its origin out to distance along its direction, and
            // that segment is clipped against the box.
            Vector2 b = ray.Origin + ray.Direction * distance;
            if (LineMath.LineRectClip(Min, Max, ref a, ref b) > 0)
            {
                // On success the origin moves to the clipped start and distance becomes the
                // clipped length, while the direction stays the same. On failure a and b were only
                // locals, so the ray and distance are left as they were.
                ray.Origin = a;
                distance = (b - a).Magnitude();
                return true;
            }
            return false;
        }

        public bool Linecast(Vector2 start, Vector2 end, out Vector2 hit)
        {
            hit = start;
            // The start point's position relative to the box decides which edges are worth
            // testing, since a segment from outside can only enter through an edge that faces it.
            var startAnchor = GetOutsideAnchor(start);
            // If the anchor is Center and the end is inside the box too, the method succeeds at
            // once with hit set to start.
            if (startAnchor == RectangleAnchor2.Center)
            {
                if (this.Contains(end))
                    return true;
            }

            var br = BottomRight;
            var tl = TopLeft;

            // The bottom edge runs Min to BottomRight and the top edge runs Max to TopLeft. Only
            // one of the two is tried.
            if (AnchorHelper.IsBottom(startAnchor))
            {
                if (LineMath.LineSegmentsIntersect(start, end, Min, br, out hit) == LineIntersection.Intersected)
                    return true;
            }
            else if (AnchorHelper.IsTop(startAnchor))
            {
                if (LineMath.LineSegmentsIntersect(start, end, Max, tl, out hit) == LineIntersection.Intersected)
                    return true;
            }

            // The left or right edge is tested after the bottom or top one, so a start in a corner
            // region can test two edges, with the horizontal edge tried first.
            if (AnchorHelper.IsLeft(startAnchor))
            {
                if (LineMath.LineSegmentsIntersect(start, end, tl, Min, out hit) == LineIntersection.Intersected)
                    return true;
            }
            else if (AnchorHelper.IsRight(startAnchor))
            {
                if (LineMath.LineSegmentsIntersect(start, end, br, Max, out hit) == LineIntersection.Intersected)
                    return true;
            }

            return false;
        }

        public RectangleAnchor2 GetOutsideAnchor(Vector2 point)
        {
            // The start point and both corners go to AnchorHelper, which places the point in one
            // of the regions around the box.
            return AnchorHelper.GetOutsideAnchor(point.x, point.y, Min.x, Min.y, Max.x, Max.y);
        }

        public Vector2 GetAnchorRelative(RectangleAnchor2 anchor)
        {
            // Each axis is resolved separately, giving the point on or inside the box that matches
            // the anchor.
            return new Vector2(AnchorHelper.GetRelativeX(anchor, Min.x, Max.x), AnchorHelper.GetRelativeY(anchor, Min.y, Max.y));
        }

        public bool Linecast(Vector2 start, Vector2 end, out Vector2 hit, out Vector2 normal)
        {
            // Normal stays zero when the start and end are both inside the box, since no edge is
            // crossed.
            normal = Vector2.zero;
            hit = start;
            var startAnchor = GetOutsideAnchor(start);
            if (startAnchor == RectangleAnchor2.Center)
            {
                if (this.Contains(end))
                    return true;
            }

            var br = BottomRight;
            var tl = TopLeft;

            if (AnchorHelper.IsBottom(startAnchor))
            {
                if (LineMath.LineSegmentsIntersect(start, end, Min, br, out hit) == LineIntersection.Intersected)
                {
                    // The normal points out of whichever edge was hit: -y for bottom, +y for top,
                    // -x for left and +x for right.
                    normal.y = -1;
                    return true;
                }
            }
            else if (AnchorHelper.IsTop(startAnchor))
            {
                if (LineMath.LineSegmentsIntersect(start, end, Max, tl, out hit) == LineIntersection.Intersected)
                {
                    normal.y = 1;
                    return true;
                }
            }

            if (AnchorHelper.IsLeft(startAnchor))
            {
                if (LineMath.LineSegmentsIntersect(start, end, tl, Min, out hit) == LineIntersection.Intersected)
                {
                    normal.x = -1;
                    return true;
                }
            }
            else if (AnchorHelper.IsRight(startAnchor))
            {
                if (LineMath.LineSegmentsIntersect(start, end, br, Max, out hit) == LineIntersection.Intersected)
                {
                    normal.x = 1;
                    return true;
                }
            }

            return false;
        }

        public void DebugDraw(Color color)
        {
            Drawing.DebugDrawBox2(Min, Max, color);
        }

        public void DebugDraw(Color color, float duration)
        {
            // duration goes through to DebugDrawBox2 as its last argument, after a fixed 0.
            Drawing.DebugDrawBox2(Min, Max, color, 0, duration);
        }
        
        /// <summary>
        /// Determines whether this instance and another specified Aabb object have the same Min and Max vectors.
        /// </summary>
        public bool Equals(Aabb2 other)
        {
            // Both corners are compared with VMath.Approximately, so boxes that differ only by
            // that tolerance count as equal.
            return VMath.Approximately(Min, other.Min) && VMath.Approximately(Max, other.Max);
        }

        public override bool Equals(object obj)
        {
            return obj is Aabb2 && Equals((Aabb2)obj);
        }

        public override int GetHashCode()
        {
            // The hash is the sum of the corner hashes, so it is computed from the exact float
            // values.
            return Min.GetHashCode() + Max.GetHashCode();
        }

        public int CompareTo(Aabb2 other)
        {
            // The order is descending by area: a box of area 6 compared with one of area 4 returns
            // -1, so larger boxes sort first.
            float thisArea = Area;
            float otherArea = other.Area;
            return thisArea > otherArea ? -1 :
                   thisArea < otherArea ? 1 : 0;
        }

        public override string ToString()
        {
            return "Aabb2{" + Min + " " + Max + "}";
        }

        #region Operators
        public static bool operator ==(Aabb2 a, Aabb2 b)
        {
            // == and != go through Equals and so use the approximate corner comparison, while the
            // ordering operators below look only at area. Two different boxes with the same area
            // are neither > nor < each other.
            return a.Equals(b);
        }

        public static bool operator !=(Aabb2 a, Aabb2 b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// Returns true if AABB 'a' has a greater area than AABB 'b'.
        /// </summary>
        public static bool operator >(Aabb2 a, Aabb2 b)
        {
            // This compares area alone, so position and shape play no part.
            return a.Area > b.Area;
        }

        /// <summary>
        /// Returns true if AABB 'a' has a smaller area than AABB 'b'.
        /// </summary>
        public static bool operator <(Aabb2 a, Aabb2 b)
        {
            return a.Area < b.Area;
        }

        /// <summary>
        /// Returns true if AABB 'a' has a greater area or equal to the are of AABB 'b'.
        /// </summary>
        public static bool operator >=(Aabb2 a, Aabb2 b)
        {
            return a.Area >= b.Area;
        }

        /// <summary>
        /// Returns true if AABB 'a' has a smaller area or equal to the are of AABB 'b'.
        /// </summary>
        public static bool operator <=(Aabb2 a, Aabb2 b)
        {
            return a.Area <= b.Area;
        }
        #endregion Operators
    }
}
