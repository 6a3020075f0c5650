using UnityEngine;

namespace Rapid.Unity
{
    /// <summary>
    /// Class for working with line math including intersections and angles.
    /// </summary>
    public static class LineMath
    {

        #region 2D    

        /// <summary>
        /// isLeft(): tests if a point is Left|On|Right of an infinite line.
        /// </summary>
        /// <param name="point">Point to test for.</param>
        /// <param name="a">First point in the line a-b.</param>
        /// <param name="b">Second point in the line a-b.</param>
        /// <returns>
        /// >0 for point2 left of the line through point0 and point1.
        /// =0 for point2  on the line.
        /// <0 for point2  right of the line.
        /// </returns>
        public static float IsLeft2(Vector2 point, Vector2 a, Vector2 b)
        {
            // Twice the signed area of triangle a-b-point. For a=(0,0), b=(1,0) and point=(0,2) it
            // is 1*2 - 0*0 = 2, positive, so the point is on the left.
            return (b.x - a.x) * (point.y - a.y) - (point.x - a.x) * (b.y - a.y);
        }


        /// <summary>
        /// Check if a point is located at the left side of a line a-b.
        /// </summary>
        /// <param name="point">Point to test for.</param>
        /// <param name="a">First point in the line a-b.</param>
        /// <param name="b">Second point in the line a-b.</param>
        /// <param name="left">
        /// >0 for point2 left of the line through point0 and point1.
        /// =0 for point2  on the line.
        /// <0 for point2  right of the line.
        /// </param>
        public static void IsLeft2(Vector2 point, Vector2 a, Vector2 b, out float left)
        {
            // Same cross product as the returning overload, written to an out parameter instead.
            left = (b.x - a.x) * (point.y - a.y) - (point.x - a.x) * (b.y - a.y);
        }

        /// <summary>
        /// Calculates the intersection of two line segmentss.
        /// </summary>
        /// <param name="a">Line a first position.</param>
        /// <param name="b">Line a second position.</param>
        /// <param name="c">Line b first position.</param>
        /// <param name="d">Line b second position.</param>
        /// <returns>
        /// A value between 0+ and 1 will be returned, to signify if point c or d 
        /// lie directly on the line of a line b. If the returning value is zero, 
        /// point d is lying on line ab and 1 is signifying that point c is laying 
        /// on line ab.
        /// </returns>
        public static float LineIntersect2(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            // Parametric position along a-b where it crosses the infinite line through c-d. It is
            // the ratio of a's and b's offsets projected onto the normal of c-d.
            var perpendicular = (d - c).PerpendicularLeft();
            var pointOnArc = VectorExtensions.Dot(c - a, perpendicular);
            var lineLengthPerpendicularComponent = VectorExtensions.Dot(b - a, perpendicular);
            // Divides by zero when a-b is parallel to c-d, giving infinity or NaN. There is no
            // guard.
            return pointOnArc / lineLengthPerpendicularComponent;
        }


        /// <summary>
        /// Calculates the distance squared of a point and a line a-b.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="a">Line's first point.</param>
        /// <param name="b">Line's second point.</param>
        /// <returns>The distance from the point to the line a-b.</returns>
        public static float PointToLineDistanceSquared(Vector2 point, Vector2 a, Vector2 b)
        {
            // Squared length of the segment. If a equals b it is zero, t becomes NaN, neither
            // comparison holds, and the result is NaN.
            var l2 = (a - b).SqrMagnitude();
            var v = point - a;
            var w = b - a;

            var dot = VMath.Dot(v, w);
            var t = dot / l2;


            // Projection falls before a, so a is the nearest point of the segment.
            if (t <= 0.0f)
                return v.SqrMagnitude();

            // Projection falls past b, so b is the nearest point.
            if (t >= 1.0f)
                return (point - b).SqrMagnitude();

            var pointOnLine = a + w * t;
            return (point - pointOnLine).SqrMagnitude();
        }

        /// <summary>
        /// Nearest the point on ray infinite.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="origin">The origin.</param>
        /// <param name="rayDirection">The ray direction.</param>
        /// <returns>Vector2.</returns>
        public static Vector2 NearestPointOnRayInfinite(Vector2 target, Vector2 origin, Vector2 rayDirection)
        {
            // Projection scalar divided by the squared direction length, so rayDirection need not
            // be normalized. It may be negative because the line extends both ways.
            var d = VMath.Dot(target - origin, rayDirection) / VMath.Dot(rayDirection, rayDirection);

            return origin + rayDirection * d;
        }

        /// <summary>
        /// Nearests the point on a ray.
        /// </summary>
        /// <param name="target">The target position.</param>
        /// <param name="rayPosition">The ray start position.</param>
        /// <param name="rayDirection">Direction of the ray.</param>
        /// <returns></returns>
        public static Vector2 NearestPointOnRay(Vector2 target, Vector2 rayPosition, Vector2 rayDirection)
        {
            // Clamping at zero keeps the result from going behind the ray start.
            var d = Mathr.Max(VMath.Dot(target - rayPosition, rayDirection) / VMath.Dot(rayDirection, rayDirection), 0);

            return rayPosition + rayDirection * d;
        }

        /// <summary>
        /// Nearests the point on a line.
        /// </summary>
        /// <param name="target">The target position.</param>
        /// <param name="linePosition">The line start position.</param>
        /// <param name="lineDirection">Direction of the line.</param>
        /// <param name="lineLength">Length of the line.</param>
        /// <returns></returns>
        public static Vector2 NearestPointOnLine(Vector2 target, Vector2 linePosition, Vector2 lineDirection, float lineLength)
        {
            // d is in units of lineDirection. It stays in world units only when lineDirection is
            // unit length, as the two-point overload supplies.
            var d = Mathr.Clamp(VMath.Dot(target - linePosition, lineDirection) / VMath.Dot(lineDirection, lineDirection), 0, lineLength);

            return linePosition + lineDirection * d;
        }


        /// <summary>
        /// Convenience overload for <see cref="NearestPointOnLine(Vector2,Vector2,Vector2,float)"/> with lineStart and lineEnd as input rather then
        /// pre-calculated values.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="lineStart">The line start.</param>
        /// <param name="lineEnd">The line end.</param>
        /// <returns>Vector2.</returns>
        public static Vector2 NearestPointOnLine(Vector2 target, Vector2 lineStart, Vector2 lineEnd)
        {
            var direction = lineEnd - lineStart;

            // The direction is normalized so that the clamp range 0..length is in world units. For
            // start (0,0) and end (3,4) the direction is (0.6,0.8) and the length is 5.
            var invMagnitude = direction.InvMagnitude();
            direction *= invMagnitude;

            return NearestPointOnLine(target, lineStart, direction, 1/invMagnitude);
        }

        /// <summary>
        /// Calculates the intersection of two lines.
        /// 
        /// Note: Be aware this methods uses planar point coordinates, so verify that you 
        /// are on the same plane when calling this method (ie. do not use it for arbitrary 
        /// 3D lines that don't belong to the same plane).
        /// </summary>
        /// <param name="point1A">A start point on line #1.</param>
        /// <param name="point1B">A end point on line #1.</param>
        /// <param name="point2A">A start point on line #2.</param>
        /// <param name="point2B">A end point on line #2.</param>
        /// <param name="intersectionPoint">The intersection point</param>
        /// <returns>
        /// The type of line intersection.
        /// </returns>
        public static LineIntersection LineIntersect(Vector2 point1A, Vector2 point1B, Vector2 point2A, Vector2 point2B, out Vector2 intersectionPoint)
        {
            // Stays zero whenever the result is not Intersected.
            intersectionPoint = Vector2.zero;
            var deltaPoint2Y = point2B.y - point2A.y;
            var deltaPoint1X = point1B.x - point1A.x;
            var deltaPoint2X = point2B.x - point2A.x;
            var deltaPoint1Y = point1B.y - point1A.y;


            //Check matrice determinant equation is zero
            var determinant = deltaPoint2Y * deltaPoint1X - deltaPoint2X * deltaPoint1Y;

            // A zero determinant means the direction vectors are parallel, whether collinear or
            // not.
            if (Mathr.IsZero(determinant))
            {
                return LineIntersection.Parallel;
            }

            var deltaPoint1YToPoint0Y = point1A.y - point2A.y;
            var deltaPoint0XToPoint2X = point1A.x - point2A.x;



            // Pre calc.
            var pre = 1/determinant;
            
            // Parameter along line 1 of the crossing point, where 0 is point1A and 1 is point1B.
            var determinantLineSegment1Numerator = deltaPoint2X * deltaPoint1YToPoint0Y - deltaPoint2Y * deltaPoint0XToPoint2X;
            determinantLineSegment1Numerator *= pre;
            
            // Parameter along line 2, measured from point2A.
            var determinantLineSegment2Numerator = deltaPoint1X * deltaPoint1YToPoint0Y - deltaPoint1Y * deltaPoint0XToPoint2X;
            determinantLineSegment2Numerator *= pre;

            // A crossing exactly at point1A or point2A (parameter zero) is reported as None.
            if (determinantLineSegment1Numerator != 0 && determinantLineSegment2Numerator != 0)
            {
                intersectionPoint.x = point1A.x + determinantLineSegment1Numerator*deltaPoint1X;
                intersectionPoint.y = point1A.y + determinantLineSegment1Numerator*deltaPoint1Y;

                return LineIntersection.Intersected;
            }
         

            return LineIntersection.None;
        }


        /// <summary>
        /// Calculates the intersection of two lines.
        /// </summary>
        /// <param name="point1A">A first position on line #1.</param>
        /// <param name="point1B">A second position on line #1.</param>
        /// <param name="point2A">A first position on line #2.</param>
        /// <param name="point2B">A second position on line #2.</param>
        /// <param name="firstIsSegment">True if the first line is a clipped segment, false if it's a line.</param>
        /// <param name="secondIsSegment">True if the second line is a clipped segment, false if it's a line.</param>
        /// <param name="intersectionPoint">If there was an intersection, the position of it.</param>
        public static LineIntersection LineIntersect(Vector2 point1A, Vector2 point1B, Vector2 point2A, Vector2 point2B, bool firstIsSegment, bool secondIsSegment, out Vector2 intersectionPoint)
        {
            intersectionPoint = Vector2.zero;

            var deltaPoint2Y = point2B.y - point2A.y;
            var deltaPoint1X = point1B.x - point1A.x;
            var deltaPoint2X = point2B.x - point2A.x;
            var deltaPoint1Y = point1B.y - point1A.y;

            //Check matrix determinant equation is zero
            var determinant = deltaPoint2Y * deltaPoint1X - deltaPoint2X * deltaPoint1Y;

            if (Mathr.IsZero(determinant))
                return LineIntersection.Parallel;

            var deltaPoint1YToPoint0Y = point1A.y - point2A.y;
            var deltaPoint0XToPoint2X = point1A.x - point2A.x;

            // Pre cal
            var pre = 1/determinant;
            var determinantLineSegment1Numerator = deltaPoint2X * deltaPoint1YToPoint0Y - deltaPoint2Y * deltaPoint0XToPoint2X;
            determinantLineSegment1Numerator *= pre;

            // Line 1's range is tested only when it is a segment; infinite lines accept any
            // parameter.
            if (!firstIsSegment || (determinantLineSegment1Numerator >= 0 && determinantLineSegment1Numerator <= 1))
            {
                var determinantLineSegment2Numerator = deltaPoint1X * deltaPoint1YToPoint0Y - deltaPoint1Y * deltaPoint0XToPoint2X;
                determinantLineSegment2Numerator *= pre;

                // Endpoints are included: parameters 0 and 1 both pass the range test.
                if (!secondIsSegment || (determinantLineSegment2Numerator >= 0 && determinantLineSegment2Numerator <= 1))
                {
                    // As in the other overloads, a parameter of exactly zero yields None even when
                    // inside range.
                    if (determinantLineSegment1Numerator != 0 && determinantLineSegment2Numerator != 0)
                    {
                        intersectionPoint.x = point1A.x + determinantLineSegment1Numerator*deltaPoint1X;
                        intersectionPoint.y = point1A.y + determinantLineSegment1Numerator*deltaPoint1Y;

                        return LineIntersection.Intersected;
                    }
                }
            }

            return LineIntersection.None;
        }

        /// <summary>
        /// Calculates the intersction of two line segments.
        /// </summary>
        /// <param name="point1A">A start point on line #1.</param>
        /// <param name="point1B">A end point on line #1.</param>
        /// <param name="point2A">A start point on line #2.</param>
        /// <param name="point2B">A end point on line #2.</param>
        /// <param name="intersectionPoint">The intersection point</param>
        /// <returns>
        /// The type of line intersection.
        /// </returns>
        public static LineIntersection LineSegmentsIntersect(Vector2 point1A, Vector2 point1B, Vector2 point2A, Vector2 point2B, out Vector2 intersectionPoint)
        {
            intersectionPoint = Vector2.zero;


            var deltaPoint2Y = point2B.y - point2A.y;
            var deltaPoint1X = point1B.x - point1A.x;
            var deltaPoint2X = point2B.x - point2A.x;
            var deltaPoint1Y = point1B.y - point1A.y;


            //Check matrice determinant equation is zero
            var determinant = deltaPoint2Y * deltaPoint1X - deltaPoint2X * deltaPoint1Y;

            if (Mathr.IsZero(determinant))
            {
                return LineIntersection.Parallel;
            }

            var deltaPoint1YToPoint0Y = point1A.y - point2A.y;
            var deltaPoint0XToPoint2X = point1A.x - point2A.x;



            // Pre cal.
            var pre = 1/determinant;
            
            var determinantLineSegment1Numerator = deltaPoint2X * deltaPoint1YToPoint0Y - deltaPoint2Y * deltaPoint0XToPoint2X;
            determinantLineSegment1Numerator *= pre;

            // Both parameters must lie in [0,1] for the crossing to be on both segments.
            if (determinantLineSegment1Numerator >= 0 && determinantLineSegment1Numerator <= 1)
            {
                var determinantLineSegment2Numerator = deltaPoint1X * deltaPoint1YToPoint0Y - deltaPoint1Y * deltaPoint0XToPoint2X;
                determinantLineSegment2Numerator *= pre;
                if (determinantLineSegment2Numerator >= 0 && determinantLineSegment2Numerator <= 1)
                {
                    if (determinantLineSegment1Numerator != 0 && determinantLineSegment2Numerator != 0)
                    {
                        intersectionPoint.x = point1A.x + determinantLineSegment1Numerator*deltaPoint1X;
                        intersectionPoint.y = point1A.y + determinantLineSegment1Numerator*deltaPoint1Y;

                        return LineIntersection.Intersected;
                    }
                }
            }


            return LineIntersection.None;
        }



        /// <summary>
        /// Checks if a line segment and a circle intersects.
        /// </summary>
        /// <param name="lineA"></param>
        /// <param name="lineB"></param>
        /// <param name="circleCenter"></param>
        /// <param name="circleRadiusSquared"></param>
        public static bool LineSegmentCircleIntersect(Vector2 lineA, Vector2 lineB, Vector2 circleCenter, float circleRadiusSquared)
        {
            // These are the quadratic coefficients a, b and c for |lineA + t*d - center|^2 = r^2,
            // in the parameter t.
            var da = lineA - circleCenter;
            var db = lineB - circleCenter;
            var d = db - da;


            var a = d.SqrMagnitude();
            var b = (d.x*da.x + d.y*da.y)*2.0f;
            var c = da.x*da.x + da.y*da.y - circleRadiusSquared;

            var determinant = b*b - a*c*4.0f;
            // The discriminant tests the infinite line; the roots are then compared with the
            // segment range [0,1].
            if (determinant < 0)
                return false;
            var determinantSqr = Mathr.Sqrt(determinant);
            var tA = (-b - determinantSqr)/(a*2.0f);
            var tB = (-b + determinantSqr)/(a*2.0f);
            return tA <= 1 && tB >= 0;
        }

        /// <summary>
        /// Checks if a line segment and a circle intersects.
        /// </summary>
        /// <param name="lineA"></param>
        /// <param name="lineB"></param>
        /// <param name="circleCenter"></param>
        /// <param name="circleRadiusSquared"></param>
        /// <param name="intersection"></param>
        public static bool LineSegmentCircleIntersect(Vector2 lineA, Vector2 lineB, Vector2 circleCenter, float circleRadiusSquared, out Vector2 intersection)
        {
            intersection = Vector2.zero;
            var da = lineA - circleCenter;
            var db = lineB - circleCenter;
            var d = db - da;


            var a = d.SqrMagnitude();
            var b = (d.x*da.x + d.y*da.y)*2.0f;
            var c = da.x*da.x + da.y*da.y - circleRadiusSquared;

            var determinant = b*b - a*c*4.0f;

            // No intersection.
            if (determinant < 0)
                return false;

            // Roots are t = (-b ± sqrt(disc)) / (2a). A zero-length segment makes a zero and the
            // division infinite.
            var root = -b;
            var divisor = a*2.0f;

            // One intersection.
            if (determinant <= 0.00001f)
            {
                var t = root/divisor;
                if (t < 0 || t > 1)
                    return false;
                intersection = lineA + d*t;
                return true;
            }

            // Two intersections.
            {
                var determinantSqr = Mathr.Sqrt(determinant);
                // Only the smaller root is used, which is the crossing nearer lineA along d.
                var t = (root - determinantSqr)/divisor;
                if (t > 1 || (root + determinantSqr)/divisor < 0)
                    return false;
                intersection = lineA + d*t;
                return true;
            }
        }

        /// <summary>
        /// Checks if a line segment and a circle intersects.
        /// </summary>
        /// <param name="lineA"></param>
        /// <param name="lineB"></param>
        /// <param name="circleCenter"></param>
        /// <param name="circleRadiusSquared"></param>
        /// <param name="intersectionA"></param>
        /// <param name="intersectionB"></param>
        public static byte LineSegmentCircleIntersect(Vector2 lineA, Vector2 lineB, Vector2 circleCenter, float circleRadiusSquared, out Vector2 intersectionA, out Vector2 intersectionB)
        {
            intersectionA = intersectionB = Vector2.zero;

            var da = lineA - circleCenter;
            var db = lineB - circleCenter;
            var d = db - da;


            var a = d.SqrMagnitude();
            var b = (d.x*da.x + d.y*da.y)*2.0f;
            var c = da.x*da.x + da.y*da.y - circleRadiusSquared;

            var determinant = b*b - a*c*4.0f;

            // No intersection.
            if (determinant < 0)
                return 0;

            var root = -b;
            var divisor = a*2.0f;

            // One intersection.
            if (determinant <= 0.00001f)
            {
                var t = root/divisor;
                if (t < 0 || t > 1)
                    return 0;
                intersectionA = lineA + d*t;
                return 1;
            }

            // Two intersections.
            {
                var determinantSqr = Mathr.Sqrt(determinant);
                // One reciprocal is shared by both roots.
                var divisorInv = 1/divisor;

                // tA <= tB when a > 0, so intersectionA comes first along lineA→lineB.
                var tA = (root - determinantSqr)*divisorInv;
                var tB = (root + determinantSqr)*divisorInv;
                if (tA > 1 || tB < 0)
                    return 0;

                intersectionA = lineA + d*tA;
                intersectionB = lineA + d*tB;
                return 2;
            }
        }

        /// <summary>
        /// Clips a line against a rectangle.
        /// </summary>
        /// <param name="rectMin">Min corner point of rectangle.</param>
        /// <param name="rectMax">Max corner point of rectangle.</param>
        /// <param name="a">Start point (which is altered).</param>
        /// <param name="b">End point (which is altered).</param>
        /// <returns>The number of points changed, -1 if none.</returns>
        public static int LineRectClip(Vector2 rectMin, Vector2 rectMax, ref Vector2 a, ref Vector2 b)
        {
            // Liang–Barsky clipping. t0 and t1 are the kept parameter range of a→b, narrowed by
            // each of the four edges.
            float t0 = 0, t1 = 1;
            var dx = b.x - a.x;
            // Returns -1 when the segment lies wholly outside.
            if (!Clip(-dx, a.x - rectMin.x, ref t0, ref t1))
                return -1;
            if (!Clip(dx, rectMax.x - a.x, ref t0, ref t1))
                return -1;
            var dy = b.y - a.y;
            if (!Clip(-dy, a.y - rectMin.y, ref t0, ref t1))
                return -1;
            if (!Clip(dy, rectMax.y - a.y, ref t0, ref t1))
                return -1;
            var count = 0;
            // Update b first: computing it from a after a had moved would be wrong.
            if (t1 < 1)
            {
                b.x = a.x + t1*dx;
                b.y = a.y + t1*dy;
                ++count;
            }
            // Here a is changed only after b has been computed from the original a.
            if (t0 > 0)
            {
                a.x = a.x + t0*dx;
                a.y = a.y + t0*dy;
                ++count;
            }
            return count;
        }

        /// <summary>
        /// Clips a line against a rectangle.
        /// </summary>
        /// <param name="bounds">Rectangle (bounds) that's used for clipping.</param>
        /// <param name="a">Start point (which is altered).</param>
        /// <param name="b">End point (which is altered).</param>
        /// <returns>True if any changes occured, false otherwise.</returns>
        public static bool LineRectClip(Rect bounds, ref Vector2 a, ref Vector2 b)
        {
            // Same Liang–Barsky scheme as the min/max overload. Returns true whenever any part
            // remains, even if nothing was clipped.
            float t0 = 0, t1 = 1;
            var dx = b.x - a.x;
            if (!Clip(-dx, a.x - bounds.xMin, ref t0, ref t1))
                return false;
            if (!Clip(dx, bounds.xMax - a.x, ref t0, ref t1))
                return false;
            var dy = b.y - a.y;
            if (!Clip(-dy, a.y - bounds.yMin, ref t0, ref t1))
                return false;
            if (!Clip(dy, bounds.yMax - a.y, ref t0, ref t1))
                return false;
            if (t1 < 1)
            {
                b.x = a.x + t1*dx;
                b.y = a.y + t1*dy;
            }
            if (t0 > 0)
            {
                a.x = a.x + t0*dx;
                a.y = a.y + t0*dy;
            }
            return true;
        }

        /// <summary>
        /// One Liang–Barsky edge test. p is the direction component toward the edge, and q is the
        /// distance inside that edge. Returns false when the visible range [u1,u2] becomes empty.
        /// </summary>
        internal static bool Clip(float p, float q, ref float u1, ref float u2)
        {
            // Entering edge: raise the lower bound u1.
            if (p < 0)
            {
                var r = q/p;
                if (r > u2)
                    return false;
                if (r > u1)
                    u1 = r;
            }
            else if (p > 0)
            {
                var r = q/p;
                if (r < u1)
                    return false;
                if (r < u2)
                    u2 = r;
            }
            else if (q < 0)
                return false;
            return true;
        }

        #endregion

        #region 3D

        /// <summary>
        /// Calculates the nearest point on line to an arbitrary point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="lineStart">The line's start.</param>
        /// <param name="lineEnd">The line's end.</param>
        public static Vector3 NearestPointOnLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            var direction = lineEnd - lineStart;

            // Zero-length input gives an infinite inverse and a NaN direction.
            var invMagnitude = direction.InvMagnitude();
            return NearestPointOnLine(point, lineStart, direction*invMagnitude, 1/invMagnitude);
        }

        /// <summary>
        /// Calculates the nearest point on line to an arbitrary point given a pre-calculated line position, direction and length.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="linePosition">Start position of the line.</param>
        /// <param name="lineDirection">Direction of the line.</param>
        /// <param name="lineLength">The line length</param>
        public static Vector3 NearestPointOnLine(Vector3 point, Vector3 linePosition, Vector3 lineDirection, float lineLength)
        {
            // Clamp range 0..lineLength is in world units only when lineDirection is normalized.
            var d = Mathr.Clamp(Vector3.Dot(point - linePosition, lineDirection)/Vector3.Dot(lineDirection, lineDirection), 0, lineLength);

            return linePosition + lineDirection*d;
        }


        /// <summary>
        /// Nears the the point on infinite ray.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="linePosition">The line position.</param>
        /// <param name="lineDirection">The line direction.</param>
        /// <returns>Vector3.</returns>
        public static Vector3 NearestPointOnRayInfinite(Vector3 point, Vector3 linePosition, Vector3 lineDirection)
        {
            // Unclamped, so the result may lie behind linePosition.
            var d = Vector3.Dot(point - linePosition, lineDirection)/Vector3.Dot(lineDirection, lineDirection);

            return linePosition + lineDirection*d;
        }

        /// <summary>
        /// Clasic problem, commonly refferred to as two closest
        /// point on 2 lines.
        /// </summary>
        /// <param name="a">First point in line 1.</param>
        /// <param name="b">Second point in line 1.</param>
        /// <param name="c">First point in line 2.</param>
        /// <param name="d">Second point in line 2.</param>
        /// <param name="ab_closest">Closest point to on abLine.</param>
        /// <param name="cd_closest">Closest point on cdLine.</param>
        public static void ClosestPointsBetweenTwoLineSegments(Vector3 a, Vector3 b, Vector3 c, Vector3 d, ref Vector3 ab_closest, ref Vector3 cd_closest)
        {
            var abLine = b - a;
            // Despite its name this holds 1/length. ab_invMagnitude then holds the length.
            var abDistance = abLine.InvMagnitude();


            // Zero-Area segment. Unsupported.
            var ab_invMagnitude = 0.0f;
            // Exact float compare; degenerate ab leaves ab_invMagnitude at 0 and abLine
            // unnormalized.
            if (!abDistance.Equals(0))
            {
                ab_invMagnitude = 1/abDistance;
                abLine *= abDistance;
            }


            // Perpendicular built in the XY plane. When ab is parallel to Z it would be zero, so
            // the X axis is used instead.
            var normal = new Vector3(-abLine.y, abLine.x, 0);
            if (normal.sqrMagnitude == 0)
                normal = new Vector3(1, 0, 0);
            var binormal = VMath.Cross(abLine, normal);



            // Polar coordinate form.
            var l2_PolarCoordinate = c - a;
            var l3_PolarCoordinate = d - a;
            // c and d projected onto the plane spanned by normal and binormal, which is
            // perpendicular to ab.
            var l2 = new Vector2(VMath.Dot(normal, l2_PolarCoordinate), VMath.Dot(binormal, l2_PolarCoordinate));
            var l3 = new Vector2(VMath.Dot(normal, l3_PolarCoordinate), VMath.Dot(binormal, l3_PolarCoordinate));

            var cNormal = l3 - l2;
            // Normalizing is NaN when c and d project to the same point.
            cNormal *= cNormal.InvMagnitude();
            var cBinormal = new Vector2(-cNormal.y, cNormal.x);

            // Removes the component along cBinormal, so l2 and l3 lie on a line through the
            // origin. That origin is where ab's projection sits.
            var cTangent = cBinormal*VMath.Dot(l2, cBinormal);
            l2 -= cTangent;
            l3 -= cTangent;


            float cdDistanceFrom0AlongLine = 0;
            var l = l3 - l2;
            if (!l.x.Equals(0))
            {
                // Fraction along c-d where the projection passes the ab projection, using
                // whichever axis is non-zero.
                cdDistanceFrom0AlongLine = -l2.x/l.x;
            }
            else if (!l.y.Equals(0))
            {
                cdDistanceFrom0AlongLine = -l2.y/l.y;
            }
            // Saturate clamps the fraction to [0,1], keeping the point on segment c-d.
            cdDistanceFrom0AlongLine = Mathr.Saturate(cdDistanceFrom0AlongLine);

            cd_closest = c + (d - c)*cdDistanceFrom0AlongLine;

            var abDistanceFrom0AlongLine = 0.0f;
            if (ab_invMagnitude != 0)
            {
                // Projected distance divided by the length gives a 0..1 fraction. For a length-10
                // ab with a projection of 4, the fraction is 0.4.
                abDistanceFrom0AlongLine = VMath.Dot(abLine, cd_closest - a)/ab_invMagnitude;
            }
            abDistanceFrom0AlongLine = Mathr.Saturate(abDistanceFrom0AlongLine);
            ab_closest = a + (b - a)*abDistanceFrom0AlongLine;
        }

        /// <summary>
        /// Calculates the intersection between two lines. With optimized v3 math.
        /// </summary>
        /// <param name="p1">A start point on line #1.</param>
        /// <param name="p2">A end point on line #1.</param>
        /// <param name="p3">A start point on line #2.</param>
        /// <param name="p4">A end point on line #2.</param>
        /// <param name="pa">The first position of the intersection.</param>
        /// <param name="pb">The second position of the intersection</param>
        /// <param name="mua">Length of line segment one between the first intersection and p1.</param>
        /// <param name="mub">Length of line segment two between the second intersection and p3.</param>
        public static bool LineIntersect(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 pa, out Vector3 pb, out float mua, out float mub)
        {
            // A Vector2 assigned to Vector3 converts implicitly with z = 0.
            pa = pb = Vector2.zero;
            mua = mub = 0;

            var p13 = new Vector3();
            var p43 = new Vector3();
            var p21 = new Vector3();

            p13.x = p1.x - p3.x;
            p13.y = p1.y - p3.y;
            p13.z = p1.z - p3.z;

            p43.x = p4.x - p3.x;
            p43.y = p4.y - p3.y;
            p43.z = p4.z - p3.z;

            // Nearly zero-length second line; no direction to solve with.
            if (Mathf.Abs(p43.x) <= 0.00001f && Mathf.Abs(p43.y) <= 0.00001f && Mathf.Abs(p43.z) <= 0.00001f)
                return false;


            p21.x = p2.x - p1.x;
            p21.y = p2.y - p1.y;
            p21.z = p2.z - p1.z;

            // Nearly zero-length first line.
            if (Mathf.Abs(p21.x) <= 0.00001f && Mathf.Abs(p21.y) <= 0.00001f && Mathf.Abs(p21.z) <= 0.00001f)
                return false;

            var d1343 = p13.x*p43.x + p13.y*p43.y + p13.z*p43.z;
            var d4321 = p43.x*p21.x + p43.y*p21.y + p43.z*p21.z;
            var d1321 = p13.x*p21.x + p13.y*p21.y + p13.z*p21.z;
            var d4343 = p43.x*p43.x + p43.y*p43.y + p43.z*p43.z;
            var d2121 = p21.x*p21.x + p21.y*p21.y + p21.z*p21.z;

            var denom = d2121*d4343 - d4321*d4321;
            // Near-zero denominator means the lines are parallel and the closest points are not
            // unique.
            if (Mathf.Abs(denom) <= 0.00001f)
                return false;

            var numer = d1343*d4321 - d1321*d4343;

            // mua and mub are fractions along p1→p2 and p3→p4, not lengths. pa and pb are the
            // closest points and coincide only when the lines meet.
            mua = numer/denom;
            mub = (d1343 + d4321*mua)/d4343;

            pa.x = p1.x + mua*p21.x;
            pa.y = p1.y + mua*p21.y;
            pa.z = p1.z + mua*p21.z;
            pb.x = p3.x + mub*p43.x;
            pb.y = p3.y + mub*p43.y;
            pb.z = p3.z + mub*p43.z;

            return true;
        }


        #endregion
    }
}
