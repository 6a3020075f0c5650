/*
 * Extension helpers for the RectangleAnchor2 enum, treating each of the nine positions as a
 * horizontal part (left, center, right) and a vertical part (bottom, center, top). The predicates
 * and flips read or swap those parts. GetHorizontalFlag and GetVerticalFlag split an anchor into
 * its parts, and SetFlag and Combine build one back from them. The geometry helpers turn an anchor
 * into signed offsets, chosen coordinates, rectangle edges or unit grid directions, with y growing
 * upward, so top is y plus height. All members are static and keep no state between calls.
 */
namespace Rapid
{
    public static class AnchorHelper
    {
        /// <summary>
        /// True only for the three anchors on the left edge; Center, Top, Bottom and None give
        /// false.
        /// </summary>
        public static bool IsLeft(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.BottomLeft:
                    return true;
            }
            return false;
        }

        public static bool IsRight(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomRight:
                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Right:
                    return true;
            }
            return false;
        }

        public static bool IsTop(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.TopRight:
                    return true;
            }
            return false;
        }

        public static bool IsBottom(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.BottomRight:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for every anchor with a left or right part, corners included; Top, Bottom, Center
        /// and None give false.
        /// </summary>
        public static bool IsHorizontal(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.BottomRight:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for every anchor with a top or bottom part, corners included; Left, Right, Center
        /// and None give false.
        /// </summary>
        public static bool IsVertical(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.BottomRight:
                    return true;
            }
            return false;
        }

        public static bool IsCorner(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.BottomRight:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Not a plain negation of IsCorner in meaning: None and any unlisted value also count as
        /// not a corner here.
        /// </summary>
        public static bool IsNotCorner(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.BottomRight:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reflects through the center, flipping both axes at once, so BottomLeft becomes TopRight
        /// and Center stays Center.
        /// </summary>
        public static RectangleAnchor2 GetMirrored(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft: return RectangleAnchor2.TopRight;
                case RectangleAnchor2.Bottom: return RectangleAnchor2.Top;
                case RectangleAnchor2.BottomRight: return RectangleAnchor2.TopLeft;

                case RectangleAnchor2.Left: return RectangleAnchor2.Right;
                case RectangleAnchor2.Center: return RectangleAnchor2.Center;
                case RectangleAnchor2.Right: return RectangleAnchor2.Left;

                case RectangleAnchor2.TopLeft: return RectangleAnchor2.BottomRight;
                case RectangleAnchor2.Top: return RectangleAnchor2.Bottom;
                case RectangleAnchor2.TopRight: return RectangleAnchor2.BottomLeft;
            }
            // None and any value not listed above come back unchanged.
            return anchor;
        }

        /// <summary>
        /// Swaps left and right only; Top, Bottom and Center have no horizontal part and fall
        /// through unchanged.
        /// </summary>
        public static RectangleAnchor2 GetFlippedHorizontal(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft: return RectangleAnchor2.BottomRight;
                case RectangleAnchor2.BottomRight: return RectangleAnchor2.BottomLeft;

                case RectangleAnchor2.Left: return RectangleAnchor2.Right;
                case RectangleAnchor2.Right: return RectangleAnchor2.Left;

                case RectangleAnchor2.TopLeft: return RectangleAnchor2.TopRight;
                case RectangleAnchor2.TopRight: return RectangleAnchor2.TopLeft;
            }
            return anchor;
        }

        /// <summary>
        /// Swaps top and bottom only; Left, Right and Center have no vertical part and fall through
        /// unchanged.
        /// </summary>
        public static RectangleAnchor2 GetFlippedVerical(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft: return RectangleAnchor2.TopLeft;
                case RectangleAnchor2.Bottom: return RectangleAnchor2.Top;
                case RectangleAnchor2.BottomRight: return RectangleAnchor2.TopRight;

                case RectangleAnchor2.TopLeft: return RectangleAnchor2.BottomLeft;
                case RectangleAnchor2.Top: return RectangleAnchor2.Bottom;
                case RectangleAnchor2.TopRight: return RectangleAnchor2.BottomRight;
            }
            return anchor;
        }

        /// <summary>
        /// Reduces an anchor to its horizontal part alone, so TopLeft gives Left and Top gives
        /// Center.
        /// </summary>
        public static RectangleAnchor2 GetHorizontalFlag(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.TopLeft:
                    return RectangleAnchor2.Left;

                case RectangleAnchor2.BottomRight:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.TopRight:
                    return RectangleAnchor2.Right;

                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.Center:
                    return RectangleAnchor2.Center;
            }
            // Only None or a value outside the nine positions reaches here, so callers can tell a
            // missing anchor from a centered one.
            return RectangleAnchor2.None;
        }

        public static RectangleAnchor2 GetVerticalFlag(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.BottomRight:
                case RectangleAnchor2.Bottom:
                    return RectangleAnchor2.Bottom;

                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Top:
                    return RectangleAnchor2.Top;

                case RectangleAnchor2.Left:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.Center:
                    return RectangleAnchor2.Center;
            }
            return RectangleAnchor2.None;
        }

        /// <summary>
        /// Merges a flag into an existing anchor in place; Center, None and unlisted flags leave
        /// the anchor as it was.
        /// </summary>
        public static void SetFlag(ref RectangleAnchor2 anchor, RectangleAnchor2 flag)
        {
            switch (flag)
            {
                // A corner flag fixes both axes, so it replaces the anchor whatever it held
                // before.
                case RectangleAnchor2.BottomLeft:
                    anchor = RectangleAnchor2.BottomLeft;
                    break;
                case RectangleAnchor2.BottomRight:
                    anchor = RectangleAnchor2.BottomRight;
                    break;
                case RectangleAnchor2.TopLeft:
                    anchor = RectangleAnchor2.TopLeft;
                    break;
                case RectangleAnchor2.TopRight:
                    anchor = RectangleAnchor2.TopRight;
                    break;

                // Opposite sides cancel to Center, and a pure Left or Right gains the bottom part
                // to become a corner.
                case RectangleAnchor2.Bottom:
                    switch (anchor)
                    {
                        case RectangleAnchor2.Top: anchor = RectangleAnchor2.Center; break;
                        case RectangleAnchor2.Left: anchor = RectangleAnchor2.BottomLeft; break;
                        case RectangleAnchor2.Right: anchor = RectangleAnchor2.BottomRight; break;
                        // Any other anchor, including Center, None and corners, is replaced by
                        // Bottom, so an existing corner loses its horizontal part.
                        default: anchor = RectangleAnchor2.Bottom; break;
                    }
                    break;
                case RectangleAnchor2.Top:
                    switch (anchor)
                    {
                        case RectangleAnchor2.Bottom: anchor = RectangleAnchor2.Center; break;
                        case RectangleAnchor2.Left: anchor = RectangleAnchor2.TopLeft; break;
                        case RectangleAnchor2.Right: anchor = RectangleAnchor2.TopRight; break;
                        default: anchor = RectangleAnchor2.Top; break;
                    }
                    break;
                case RectangleAnchor2.Left:
                    switch (anchor)
                    {
                        case RectangleAnchor2.Bottom: anchor = RectangleAnchor2.BottomLeft; break;
                        case RectangleAnchor2.Top: anchor = RectangleAnchor2.TopLeft; break;
                        case RectangleAnchor2.Right: anchor = RectangleAnchor2.Center; break;
                        default: anchor = RectangleAnchor2.Left; break;
                    }
                    break;
                case RectangleAnchor2.Right:
                    switch (anchor)
                    {
                        case RectangleAnchor2.Bottom: anchor = RectangleAnchor2.BottomRight; break;
                        case RectangleAnchor2.Top: anchor = RectangleAnchor2.TopRight; break;
                        case RectangleAnchor2.Left: anchor = RectangleAnchor2.Center; break;
                        default: anchor = RectangleAnchor2.Right; break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds one anchor from two, where each axis of a decides first and b only fills an axis
        /// that a leaves centered, e.g. Combine(Left, Top) gives Left, then the vertical part Top
        /// from b, and SetFlag turns that into TopLeft.
        /// </summary>
        public static RectangleAnchor2 Combine(RectangleAnchor2 a, RectangleAnchor2 b)
        {
            // None acts as an identity on either side, so combining with None returns the other
            // anchor untouched.
            if (a == RectangleAnchor2.None) return b;
            else if (b == RectangleAnchor2.None) return a;

            // result holds only Left, Right or Center here, which is what the SetFlag call below
            // expects as its starting value.
            RectangleAnchor2 result = a.GetHorizontalFlag();
            if (result == RectangleAnchor2.Center) result = b.GetHorizontalFlag();

            RectangleAnchor2 vert = a.GetVerticalFlag();
            if (vert == RectangleAnchor2.Center) vert = b.GetVerticalFlag();

            // With result already horizontal, a Top or Bottom vert turns Left or Right into a
            // corner or Center into Top or Bottom, while a Center vert leaves result as it is,
            // e.g. Combine(Top, Bottom) gives Center horizontally and Top vertically, so Top.
            SetFlag(ref result, vert);

            return result;
        }

        /// <summary>
        /// Signs a distance by side: left anchors give -x, right anchors give x, and anchors with
        /// no horizontal part give 0, e.g. Left with 5 gives -5.
        /// </summary>
        public static float GetOffsetX(this RectangleAnchor2 anchor, float x)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.BottomLeft:
                    return -x;

                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.BottomRight:
                    return x;
            }
            return 0;
        }

        public static float GetOffsetY(this RectangleAnchor2 anchor, float y)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.BottomRight:
                    return -y;

                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.TopRight:
                    return y;
            }
            return 0.0f;
        }

        /// <summary>
        /// Picks one of three supplied values by the anchor's horizontal part; Center, Top, Bottom,
        /// None and unlisted values take center.
        /// </summary>
        public static float GetRelativeX(this RectangleAnchor2 anchor, float left, float center, float right)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.BottomLeft:
                    return left;

                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.BottomRight:
                    return right;
            }
            return center;
        }

        /// <summary>
        /// Same choice as above, but the center value is computed from the two edges.
        /// </summary>
        public static float GetRelativeX(this RectangleAnchor2 anchor, float left, float right)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.BottomLeft:
                    return left;

                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.BottomRight:
                    return right;
            }
            // Midpoint between the edges, e.g. left 10 and right 30 give 20.
            return left + (right - left) * 0.5f;
        }

        /// <summary>
        /// Picks one of three supplied values by the anchor's vertical part; Center, Left, Right,
        /// None and unlisted values take center.
        /// </summary>
        public static float GetRelativeY(this RectangleAnchor2 anchor, float bottom, float center, float top)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.BottomRight:
                    return bottom;

                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.TopRight:
                    return top;
            }
            return center;
        }

        public static float GetRelativeY(this RectangleAnchor2 anchor, float bottom, float top)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.BottomRight:
                    return bottom;

                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.TopRight:
                    return top;
            }
            // Midpoint between the edges, e.g. bottom 2 and top 8 give 5.
            return bottom + (top - bottom) * 0.5f;
        }

        /// <summary>
        /// Treats (x, y) as the point on the rectangle named by the anchor and returns its edges,
        /// e.g. BottomLeft at (10, 20) with size 4 by 6 gives left 10, right 14, bottom 20, top 26,
        /// while Center gives 8, 12, 17, 23.
        /// </summary>
        public static void GetRectMinMax(this RectangleAnchor2 anchor, float x, float y, float width, float height, out float left, out float right, out float bottom, out float top)
        {
            float halfWidth, halfHeight;
            // Starting every edge at the anchor point means None or an unlisted value yields a
            // zero-size rectangle at (x, y).
            left = right = x;
            bottom = top = y;
            switch (anchor)
            {
                case RectangleAnchor2.Center:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.Bottom:
                    halfWidth = width * 0.5f;
                    left = x - halfWidth;
                    right = x + halfWidth;
                    break;
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.BottomLeft:
                    right = x + width;
                    break;
                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.BottomRight:
                    left = x - width;
                    break;
            }
            // The vertical pass runs apart from the horizontal one, so each axis is set by its own
            // part of the anchor.
            switch (anchor)
            {
                case RectangleAnchor2.Center:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.Right:
                    halfHeight = height * 0.5f;
                    bottom = y - halfHeight;
                    top = y + halfHeight;
                    break;
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.BottomRight:
                    // Bottom anchors extend upward and top anchors extend downward, which holds
                    // because y grows upward.
                    top = y + height;
                    break;
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.TopRight:
                    bottom = y - height;
                    break;
            }
        }

        /// <summary>
        /// Names the region of the point relative to the rectangle, where points on an edge count
        /// as inside because every test is strict, e.g. (-1, 5) against 0, 0, 10, 10 gives Left.
        /// </summary>
        public static RectangleAnchor2 GetOutsideAnchor(float x, float y, float left, float bottom, float right, float top)
        {
            bool below = y < bottom;
            // Testing below first means that, if bottom is greater than top, a point satisfying
            // both tests is reported as below.
            bool above = !below && y > top;
            return x < left ? (below ? RectangleAnchor2.BottomLeft : above ? RectangleAnchor2.TopLeft : RectangleAnchor2.Left) :
                                    (x > right ? (below ? RectangleAnchor2.BottomRight : above ? RectangleAnchor2.TopRight : RectangleAnchor2.Right) :
                                         (below ? RectangleAnchor2.Bottom : above ? RectangleAnchor2.Top : RectangleAnchor2.Center));
        }

        /// <summary>
        /// One-axis form of GetOutsideAnchor: Left, Right, or Center for a point within or on the
        /// edges.
        /// </summary>
        public static RectangleAnchor2 GetOutsideAnchorX(float x, float left, float right)
        {
            return x < left ? RectangleAnchor2.Left : (x > right ? RectangleAnchor2.Right : RectangleAnchor2.Center);
        }

        /// <summary>
        /// One-axis form for y: Bottom, Top, or Center for a point within or on the edges.
        /// </summary>
        public static RectangleAnchor2 GetOutsideAnchorY(float y, float bottom, float top)
        {
            return y < bottom ? RectangleAnchor2.Bottom : (y > top ? RectangleAnchor2.Top : RectangleAnchor2.Center);
        }

        /// <summary>
        /// Reads only the sign of each component, so (3, -7) gives BottomRight and (0, 0) gives
        /// Center; None is never returned.
        /// </summary>
        public static RectangleAnchor2 FromDirection(Point2 cardinalDirection)
        {
            if (cardinalDirection.x > 0)
            {
                if (cardinalDirection.y > 0)
                    return RectangleAnchor2.TopRight;
                else if (cardinalDirection.y == 0)
                    return RectangleAnchor2.Right;
                else
                    return RectangleAnchor2.BottomRight;
            }
            else if (cardinalDirection.x == 0)
            {
                if (cardinalDirection.y > 0)
                    return RectangleAnchor2.Top;
                else if (cardinalDirection.y == 0)
                    return RectangleAnchor2.Center;
                else
                    return RectangleAnchor2.Bottom;
            }
            else
            {
                if (cardinalDirection.y > 0)
                    return RectangleAnchor2.TopLeft;
                else if (cardinalDirection.y == 0)
                    return RectangleAnchor2.Left;
                else
                    return RectangleAnchor2.BottomLeft;
            }
        }

        /// <summary>
        /// Unit x step toward the anchor's side: -1 left, 1 right, 0 otherwise.
        /// </summary>
        public static int GetDirectionX(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Left:
                case RectangleAnchor2.BottomLeft:
                    return -1;

                case RectangleAnchor2.TopRight:
                case RectangleAnchor2.Right:
                case RectangleAnchor2.BottomRight:
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// Unit y step toward the anchor's side, with up positive: -1 bottom, 1 top, 0 otherwise.
        /// </summary>
        public static int GetDirectionY(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft:
                case RectangleAnchor2.Bottom:
                case RectangleAnchor2.BottomRight:
                    return -1;

                case RectangleAnchor2.TopLeft:
                case RectangleAnchor2.Top:
                case RectangleAnchor2.TopRight:
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// Combines GetDirectionX and GetDirectionY into one point, and FromDirection maps each
        /// result back to the same anchor.
        /// </summary>
        public static Point2 GetDirection(this RectangleAnchor2 anchor)
        {
            switch (anchor)
            {
                case RectangleAnchor2.BottomLeft: return new Point2(-1, -1);
                case RectangleAnchor2.Bottom: return new Point2(0, -1);
                case RectangleAnchor2.BottomRight: return new Point2(1, -1);
                case RectangleAnchor2.Left: return new Point2(-1, 0);
                case RectangleAnchor2.Right: return new Point2(1, 0);
                case RectangleAnchor2.TopLeft: return new Point2(-1, 1);
                case RectangleAnchor2.Top: return new Point2(0, 1);
                case RectangleAnchor2.TopRight: return new Point2(1, 1);
            }
            // Center, None and unlisted values give (0, 0), which FromDirection turns into Center,
            // so None does not round-trip.
            return new Point2(0, 0);
        }
    }
}
