using System;
using System.Collections.Generic;
using Rapid;

namespace Rapid
{
	/// <summary>
	/// A simple 2d vector with integer precision.
	/// </summary>
	public struct Short2 : IEquatable<Short2>, IComparable<Short2>
	{
		#region Public Static Variables

		/// <summary>
		/// Zero vector.
		/// </summary>
		public static readonly Short2 Zero = new Short2(0, 0);

		/// <summary>
		/// Vector containing ones.
		/// </summary>
		public static readonly Short2 One = new Short2(1, 1);

		/// <summary>
		/// Vector with the maximum value for every member.
		/// </summary>
		public static readonly Short2 MaxValue = new Short2(short.MaxValue, short.MaxValue);

		/// <summary>
		/// Vector with the minimum value for every member.
		/// </summary>
		public static readonly Short2 MinValue = new Short2(short.MinValue, short.MinValue);

		#endregion

		#region Public Static

		/// <summary>
		/// Compares the squared magnitudes of the two vectors.
		/// <para>1: b is bigger</para>
		/// <para>0: the same</para>
		/// <para>-1: a is bigger</para>
		/// </summary>
		/// <param name="a">First vector.</param>
		/// <param name="b">Second vector.</param>
		/// <returns>Integer indicating which one is smaller or larger</returns>
		public static int CompareMagnitudes(Short2 a, Short2 b)
		{
			return a.SquaredMagnitude.CompareTo(b.SquaredMagnitude);
		}

		/// <summary>
		/// Compares the absolute sum of their components for magnitude comparison.
		/// <para>1: b is bigger</para>
		/// <para>0: the same</para>
		/// <para>-1: a is bigger</para>
		/// </summary>
		/// <param name="a">First vector.</param>
		/// <param name="b">Second vector.</param>
		/// <returns>Integer indicating which one is smaller or larger</returns>
		public static int CompareAbsComponents(Short2 a, Short2 b)
		{
			return a.AbsComponents.CompareTo(b.AbsComponents);
		}

		/// <summary>
		/// Sort a circle or symmetrical order (with the closes vectors towards the center).
		/// </summary>
		/// <param name="points"></param>
		public static void SortCircle(List<Short2> points)
		{
			points.Sort(CompareMagnitudes);
		}

		/// <summary>
		/// Gets all points in a center circle with a defined radius.
		/// </summary>
		/// <param name="fromRadius">Radius to exclude points from.</param>
		/// <param name="toRadius">Radius to include points to.</param>
		/// <param name="points">List to add the points to.</param>
		public static void PointsInCircle(float fromRadius, float toRadius, ICollection<Short2> points)
		{
			// Special case for small radii
			if (toRadius < 0.5f)
			{
				// A radius between 0 and 0.5 yields only the centre cell. A radius of 0 or below
				// yields nothing, so the collection is left unchanged.
				if (toRadius > 0)
					// Center
					points.Add(Zero);
				return;
			}

			// Circle size
			float fSquared = fromRadius * fromRadius;
			// Both bounds are inclusive. With fromRadius 1 and toRadius 2, (1,0) has squared
			// distance 1 and is kept, while (2,1) has 5, which is above 4, and is skipped.
			float tSquared = toRadius * toRadius;
			// Determine the boundaries (the smallest squre around the circumference)
			float radius = -toRadius;
			// The float constructor converts a negative fractional radius to the integer corner of
			// the scanned square, so both loops cover -toRadius..toRadius on each axis.
			Short2 start = new Short2(radius, radius);
			Short2 pos = start;
			// Fill the circle
			for (; pos.y <= toRadius; ++pos.y)
				for (pos.x = start.x; pos.x <= toRadius; pos.x++)
				{
					// Calculate the squared distance from the center
					int dist = pos.SquaredMagnitude;
					// Ignore if the squared distance is bigger than the circle
					if (dist < fSquared || dist > tSquared)
						continue;
					// Add as usual
					points.Add(pos);
				}
		}

		/// <summary>
		/// Gets all points in a center circle with a defined radius,
		/// includes points though the exat edge of the coordinate space.
		/// </summary>
		/// <param name="xOffset">Circle X offset relative to where the circle is going to be added (fixed point coordinates).</param>
		/// <param name="yOffset">Circle Y offset relative to where the circle is going to be added (fixed point coordinates).</param>
		/// <param name="fromRadius">Radius to exclude points from.</param>
		/// <param name="toRadius">Radius to include points to.</param>
		/// <param name="points">List to add the points to.</param>
		public static void PointsInCircle(float xOffset, float yOffset, float fromRadius, float toRadius, ICollection<Short2> points)
		{
			// Special case for small radii
			if (toRadius < 0.5f)
			{
				// Same small-radius rule as the centred overload. The centre is added without
				// applying xOffset or yOffset.
				if (toRadius > 0)
					// Center
					points.Add(Zero);
				return;
			}

			// Circle size
			float fSquared = fromRadius * fromRadius;
			// Distances here are measured from the point shifted by the offsets, but the unshifted
			// point is what gets added. An offset therefore moves which cells are chosen, not
			// their coordinates.
			float tSquared = toRadius * toRadius;
			// Determine the boundaries (the smallest squre around the circumference)
			float radius = -toRadius;
			Short2 start = new Short2(radius, radius);
			Short2 pos = start;
			// Fill the circle
			for (; pos.y <= toRadius; ++pos.y)
				for (pos.x = start.x; pos.x <= toRadius; pos.x++)
				{
					// Calculate the squared distance from the center
					float dist = Mathr.VectorLengthSquared(pos.x + xOffset, pos.y + yOffset);
					// Ignore if the squared distance is bigger than the circle
					if (dist < fSquared || dist > tSquared)
						continue;
					// Add as usual
					points.Add(pos);
				}
		}

		/// <summary>
		/// Gets all points in a circular cone of defined angles.
		/// </summary>
		/// <param name="fromRadius">Cone minimum radius.</param>
		/// <param name="toRadius">Cone maximum radius.</param>
		/// <param name="fromAngle">First angle of the cone.</param>
		/// <param name="toAngle">Second angle of the cone.</param>
		/// <param name="points">Points allocated to the cone.</param>
		public static void PointsInCone(float fromRadius, float toRadius,
			float fromAngle, float toAngle,
			ICollection<Short2> points)
		{
			// Circle size
			float fSquared = fromRadius * fromRadius;
			// Unlike PointsInCircle, there is no small-radius special case here. A toRadius below
			// 0.5 still scans the square around the origin.
			float tSquared = toRadius * toRadius;
			// Determine the boundaries (the smallest squre around the circumference)
			float radius = -toRadius;
			// halfCone is half the absolute angular span. The axis is fromAngle plus that half,
			// wrapped, and a cell is kept when its angle lies within halfCone of the axis.
			float halfCone = Radians.DifferenceAbs(fromAngle, toAngle) / 2;
			// Get the middle axis of the cone
			float axis = Radians.Wrap(fromAngle + halfCone);
			Short2 start = new Short2(radius, radius);
			Short2 pos = start;
			// Search for points in the cone
			for (; pos.y <= toRadius; ++pos.y)
				for (pos.x = start.x; pos.x <= toRadius; pos.x++)
				{
					// Calculate the squared distance from the center
					int dist = pos.SquaredMagnitude;
					// Ignore if the squared distance is bigger than the circle
					if (dist < fSquared || dist > tSquared)
						continue;

					// Get the vector of the point
					float dx = pos.x - 0.5f;
					// The angle is taken from the point shifted by half a cell on both axes, not
					// from the integer coordinates. This shift changes which border cells fall
					// inside the cone.
					float dy = pos.y - 0.5f;
					Mathr.VectorNormalize(ref dx, ref dy);
					// Get the angle of the point
					float ang = Radians.ToRadians(dx, dy);
					// Check if the angle is outside of the range
					if (Radians.DifferenceAbs(ang, axis) > halfCone)
						continue;

					// Add as usual
					points.Add(pos);
				}
		}

		/// <summary>
		/// Finds the smallest point in a collection of points in a symmetrical order.
		/// </summary>
		/// <typeparam name="T">Iterable type.</typeparam>
		/// <param name="points">Iterable collection of points..</param>
		/// <returns>The point with the smallest absolute amount (MaxValue if empty).</returns>
		public static Short2 GetSmallest<T>(T points)
			where T : struct, IEnumerable<Short2>
		{
			// An empty sequence returns MaxValue unchanged. Ordering uses operator <, which
			// compares AbsComponents, so on a tie the first point seen is kept.
			Short2 min = Short2.MaxValue;

			foreach (var p in points)
				if (p < min) // Symmetrical order
					min = p;

			return min;
		}

		/// <summary>
		/// Finds the biggest point in a collection of points in a symmetrical order.
		/// </summary>
		/// <typeparam name="T">Iterable type.</typeparam>
		/// <param name="points">Iterable collection of points..</param>
		/// <returns>The point with the biggest absolute amount (MinValue if empty).</returns>
		public static Short2 GetBiggest<T>(T points)
			where T : struct, IEnumerable<Short2>
		{
			// An empty sequence returns MinValue unchanged. Ties on AbsComponents keep the first
			// point seen.
			Short2 max = Short2.MinValue;

			foreach (var p in points)
				if (p > max) // Symmetrical order
					max = p;

			return max;
		}

		/// <summary>
		/// Finds the min and max vector in a collection of points.
		/// </summary>
		/// <typeparam name="T">Iterable type.</typeparam>
		/// <param name="points">Collection of points.</param>
		/// <param name="min">Smallest vector in the collection.</param>
		/// <param name="max">Biggest vector in the collection.</param>
		public static void GetMinMax<T>(T points, out Short2 min, out Short2 max)
			where T : struct, IEnumerable<Short2>
		{
			// Both outputs use the AbsComponents ordering, not per-axis values. For per-axis
			// extremes, use GetBounds.
			min = Short2.MaxValue;
			max = Short2.MinValue;

			foreach (var p in points)
			{
				// Test the min vector
				if (p < min)
					min = p;

				// Test the max vector
				if (p > max)
					max = p;
			}
		}

		/// <summary>
		/// Finds the bounds of a collection of points.
		/// </summary>
		/// <typeparam name="T">Iterable type.</typeparam>
		/// <param name="points">Collection of points.</param>
		/// <param name="top">Biggest Y component.</param>
		/// <param name="right">Biggest X component.</param>
		/// <param name="bottom">Smallest Y component.</param>
		/// <param name="left">Smallest X component.</param>
		public static void GetBounds<T>(T points, out int top, out int right, out int bottom, out int left)
			where T : struct, IEnumerable<Short2>
		{
			// Every bound starts at 0, so the result always contains the origin. For points (3,4)
			// and (5,6), left and bottom stay 0. An empty sequence gives all zeros.
			left = right = bottom = top = 0;

			foreach (var p in points)
			{
				// Test the X bounds
				if (p.x < left)
					left = p.x;
				if (p.x > right)
					right = p.x;

				// Test the Y bounds
				if (p.y > top)
					top = p.y;
				if (p.y < bottom)
					bottom = p.y;
			}
		}

		/// <summary>
		/// Creates a normal vector based on a cardinal direction.
		/// </summary>
		/// <param name="cardinalDirection">Cardinal direction where to find the normal vector.</param>
		/// <param name="normalX">Normal X component.</param>
		/// <param name="normalY">Normal Y component.</param>
		public static void VectorNormal(Short2 cardinalDirection, out float normalX, out float normalY)
		{
			// X axis, no X component in the normal vector
			if (cardinalDirection.x == 0)
			{
				// A zero vector goes through this branch and gives (0,0).
				normalX = 0;
				normalY = cardinalDirection.y > 0 ? 1 : (cardinalDirection.y < 0 ? -1 : 0);
			}
			// Y axis, no Y component in the normal vector
			else if (cardinalDirection.y == 0)
			{
				normalX = cardinalDirection.x > 0 ? 1 : (cardinalDirection.x < 0 ? -1 : 0);
				normalY = 0;
			}
			// Not a cardinal axis
			else
			{
				// A diagonal input gives components of plus or minus one over the square root of
				// two, a unit-length vector.
				normalX = cardinalDirection.x > 0 ? 0.70710678f : -0.70710678f;
				normalY = cardinalDirection.y > 0 ? 0.70710678f : -0.70710678f;
			}
		}

		/// <summary>
		/// Calculates the cardinal direction based on normals given.
		/// </summary>
		/// <remarks>
		/// NOTE: TO imporove visual design for isometric like grid vectors,
		/// the threshold for the X axis was extended on the left/right axis.
		/// </remarks>
		/// <param name="normalX">X normal.</param>
		/// <param name="normalY">Y normal.</param>
		/// <returns>X and Y representation of the cardinal direction.</returns>
		public static Short2 CardinalDirection(float normalX,  float normalY)
		{
			// normalX contributes only its sign. A normalX of exactly 0 counts as the positive
			// side.
			bool xside = normalX < 0;
			Short2 dir = Short2.Zero;
			// X becomes 0 only when |normalY| is at least 0.875, so anything short of
			// near-vertical picks a left or right column. Y uses the narrower 0.25 threshold. For
			// example, (0.9, 0.3) gives (1,1), and (0.1, 0.9) gives (0,1).
			dir.x = (short)(normalY >= 0.875f || normalY <= -0.875f ? 0 : (xside ? -1 : 1));
			dir.y = (short)(normalY >= 0.25f ? 1 : (normalY <= -0.25f ? -1 : 0));
			return dir;
		}

		/// <summary>
		/// Calculates an indey for the layout of the cardinal directions.
		/// <para>7 8 9</para>
		/// <para>4 5 6</para>
		/// <para>1 2 3</para>
		/// </summary>
		/// <param name="cardinalDir">Direction to calculate the index for.</param>
		/// <returns>Index given at the map above.</returns>
		public static int CardinalDirectionToIndex(Short2 cardinalDir)
		{
			// Worked values of this formula: (-1,1) gives 1, (0,0) gives 5, (1,1) gives 3, and
			// (1,-1) gives 9. Inputs outside -1..1 are clamped into 1..9.
			return Mathr.Clamp((-cardinalDir.y + 1) * 3 + cardinalDir.x + 2, 1, 9);
		}

		/// <summary>
		/// Gets the Manhattan distance from one coordinate to another.
		/// </summary>
		/// <param name="from">Origin coordinates.</param>
		/// <param name="to">Destination coordinates.</param>
		/// <returns>Manhattan distance value.</returns>
		public static int ManhattanDistance(Short2 from, Short2 to)
		{
			return (to - from).AbsComponents;
		}

		/// <summary>
		/// Gets the Euclidean distance from one coordinate to another.
		/// </summary>
		/// <param name="from">Origin coordinates.</param>
		/// <param name="to">Destination coordinates.</param>
		/// <returns>Euclidean distance value.</returns>
		public static float EuclideanDistance(Short2 from, Short2 to)
		{
			int dx = to.x - from.x;
			int dy = to.y - from.y;
			return Mathr.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// Gets the Euclidean distance from one coordinate.
		/// </summary>
		/// <param name="distance">Distance between the coordinates.</param>
		/// <returns>Euclidean distance value.</returns>
		public static float EuclideanDistance(Short2 distance)
		{
			return Mathr.Sqrt(distance.x * distance.x + distance.y * distance.y);
		}

		/// <summary>
		/// Gets the Chebyshev distance from one coordinate to another.
		/// </summary>
		/// <param name="from">Origin coordinates.</param>
		/// <param name="to">Destination coordinates.</param>
		/// <param name="D">Distance of a parallel step.</param>
		/// <returns>Chebyshev distance value.</returns>
		public static float ChebyshevDistance(Short2 from, Short2 to, float D)
		{
			// Calculate difference
			Short2 dv = from - to;
			dv.x = Mathr.Abs(dv.x);
			dv.y = Mathr.Abs(dv.y);
			// Get the distance for all steps;
			// and the smallest parallel steps required to reach a projected diagonal
			float M = dv.x + dv.y;
			float D2 = Mathr.Min(dv.x, dv.y);
			// Diagonal steps cost the square root of two times D, and the remaining straight steps
			// cost D. For a difference of (3,1) and D=1, this is 1.414 + 1·(4−2) = 3.414.
			return 1.41421356f * D * D2 + D * (M - 2 * D2);
		}

		/// <summary>
		/// Gets the Chebyshev distance from one coordinate.
		/// </summary>
		/// <param name="distance">Distance between the coordinates.</param>
		/// <param name="D">Distance of a parallel step.</param>
		/// <returns>Chebyshev distance value.</returns>
		public static float ChebyshevDistance(Short2 distance, float D)
		{
			distance.x = Mathr.Abs(distance.x);
			distance.y = Mathr.Abs(distance.y);
			// Get the distance for all steps;
			// and the smallest parallel steps required to reach a projected diagonal
			float M = distance.x + distance.y;
			float D2 = Mathr.Min(distance.x, distance.y);
			// Same formula as the two-point overload, applied to a precomputed difference.
			return 1.41421356f * D * D2 + D * (M - 2 * D2);
		}

		/// <summary>
		/// Gets the cardinal distance.
		/// </summary>
		/// <param name="from">Origin coordinates.</param>
		/// <param name="to">Destination coordinates.</param>
		/// <returns></returns>
		public static float CardinalDistance(Short2 from, Short2 to)
		{
			Short2 distance = to - from;
			float abs_x = Mathr.Abs(distance.x);
			float abs_y = Mathr.Abs(distance.y);
			// Determine which of the two is bigger
			float min = Mathr.Min(abs_x, abs_y);
			// Get the total amount of steps to the bigger component plus diagonal steps
			return min * 1.41421356f + Mathr.Max(abs_x, abs_y) - min;
		}

		/// <summary>
		/// Gets the cardinal distance.
		/// </summary>
		/// <param name="distance">Distance between the coordinates.</param>
		/// <returns></returns>
		public static float CardinalDistance(Short2 distance)
		{
			float abs_x = Mathr.Abs(distance.x);
			float abs_y = Mathr.Abs(distance.y);
			// Determine which of the two is bigger
			float min = Mathr.Min(abs_x, abs_y);
			// Get the total amount of steps to the bigger component plus diagonal steps
			return min * 1.41421356f + Mathr.Max(abs_x, abs_y) - min;
		}

		/// <summary>
		/// Test whether a rectangle touches another rectangle in any of the bounds.
		/// </summary>
		/// <param name="minA">Min point of the first rectangle.</param>
		/// <param name="maxA">Max point of the first rectangle.</param>
		/// <param name="minB">Min point of the second rectangle.</param>
		/// <param name="maxB">Max point of the second rectangle.</param>
		/// <returns>True if touching in any axis.</returns>
		public static bool RectTouchesRect(Short2 minA, Short2 maxA, Short2 minB, Short2 maxB)
		{
			// Bounds are inclusive on both axes, so rectangles that only share an edge or a corner
			// count as touching.
			return minA.x <= maxB.x && maxA.x >= minB.x &&
			(maxA.y >= minB.y && minA.y <= maxB.y);
		}

		/// <summary>
		/// Gets the distance a point is outside of a rectangle.
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <param name="min">Rectangle's min point.</param>
		/// <param name="max">Rectangle's max point.</param>
		/// <returns>Distance from point to closest outside bound.</returns>
		public static Short2 RectangleDistance(Short2 p, Short2 min, Short2 max)
		{
			// Each component is 0 when the point lies within that axis's inclusive range,
			// otherwise its gap to the nearer bound. For the rectangle (0,0)-(10,10), the point
			// (-2,12) gives (2,2).
			return new Short2(
				p.x < min.x ? min.x - p.x : (p.x > max.x ? p.x - max.x : 0),
				p.y < min.y ? min.y - p.y : (p.y > max.y ? p.y - max.y : 0));
		}

		/// <summary>
		/// Gets the distance a point is outside of a rectangle.
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <param name="min">Rectangle's min point.</param>
		/// <param name="max">Rectangle's max point.</param>
		/// <returns>Distance from point to closest outside bound.</returns>
		public static Short2 RectangleDistance(ref Short2 p, Short2 min, Short2 max)
		{
			return new Short2(
				p.x < min.x ? min.x - p.x : (p.x > max.x ? p.x - max.x : 0),
				p.y < min.y ? min.y - p.y : (p.y > max.y ? p.y - max.y : 0));
		}

		/// <summary>
		/// Gets the distance a point is outside of a rectangle.
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <param name="min">Rectangle's min point.</param>
		/// <param name="max">Rectangle's max point.</param>
		/// <param name="distance">Distance from point to closest outside bound.</param>
		public static void RectangleDistance(Short2 p, Short2 min, Short2 max, out Short2 distance)
		{
			distance.x = (short)(p.x < min.x ? min.x - p.x : (p.x > max.x ? p.x - max.x : 0));
			distance.y = (short)(p.y < min.y ? min.y - p.y : (p.y > max.y ? p.y - max.y : 0));
		}

		/// <summary>
		/// Gets the distance a point is outside of a rectangle.
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <param name="min">Rectangle's min point.</param>
		/// <param name="max">Rectangle's max point.</param>
		/// <param name="inset">vector to inset the distance test (applied to min and max).</param>
		/// <returns>Distance from point to closest outside bound.</returns>
		public static Short2 RectangleDistance(Short2 p, Short2 min, Short2 max, Short2 inset)
		{
			// The inset shrinks the rectangle on both sides. min (0,0), max (10,10) and inset
			// (2,2) test against (2,2)-(8,8).
			return RectangleDistance(p, min + inset, max - inset);
		}

		/// <summary>
		/// Gets the distance a point is outside of a rectangle.
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <param name="min">Rectangle's min point.</param>
		/// <param name="max">Rectangle's max point.</param>
		/// <param name="inset">vector to inset the distance test (applied to min and max).</param>
		/// <param name="distance">Distance from point to closest outside bound.</param>
		public static void RectangleDistance(Short2 p, Short2 min, Short2 max, Short2 inset, out Short2 distance)
		{
			// The inset bounds are computed in int, so the addition cannot wrap before the
			// comparison. Only the final difference is narrowed to short.
			int minX = min.x + inset.x;
			int maxX = max.x - inset.x;
			int minY = min.y + inset.y;
			int maxY = max.y - inset.y;

			distance.x = (short)(p.x < minX ? minX - p.x : (p.x > maxX ? p.x - maxX : 0));
			distance.y = (short)(p.y < minY ? minY - p.y : (p.y > maxY ? p.y - maxY : 0));
		}

		#region Absolute

		/// <summary>
		/// Gets the absolute point.
		/// </summary>
		/// <param name="p">Points to convert.</param>
		/// <returns>Absolute point.</returns>
		public static Short2 Abs(Short2 p)
		{
			// Negating short.MinValue does not fit back into a short. The value wraps when
			// narrowed.
			return new Short2(p.x >= 0 ? p.x : -p.x, p.y >= 0 ? p.y : -p.y);
		}

		/// <summary>
		/// Gets the absolute point.
		/// </summary>
		/// <param name="p">Points to convert.</param>
		public static void Abs(ref Short2 p)
		{
			p.x = (short)(p.x >= 0 ? p.x : -p.x);
			p.y = (short)(p.y >= 0 ? p.y : -p.y);
		}

		/// <summary>
		/// Makes all components of the point passed absolute (possitive) and outputs it to a variable.
		/// </summary>
		/// <param name="p">Point to convert.</param>
		/// <param name="a">Result.</param>
		public static void Abs(Short2 p, out Short2 a)
		{
			a.x = (short)(p.x >= 0 ? p.x : -p.x);
			a.y = (short)(p.y >= 0 ? p.y : -p.y);
		}

		#endregion

		#region Minimum Maximum And Clamp

		/// <summary>
		/// Gets the minimum point between two components.
		/// </summary>
		/// <param name="a">First point.</param>
		/// <param name="b">Second point.</param>
		/// <returns>Minimum values for each component.</returns>
		public static Short2 Min(Short2 a, Short2 b)
		{
			return new Short2(a.x < b.x ? a.x : b.x, a.y < b.y ? a.y : b.y);
		}

		/// <summary>
		/// Gets the minimum point between a point and another of the same point.
		/// </summary>
		/// <param name="a">Point to compare.</param>
		/// <param name="x">X value to compare.</param>
		/// <param name="y">Y value to compare.</param>
		/// <returns>Minimum point.</returns>
		public static Short2 Min(Short2 a, int x, int y)
		{
			return new Short2(a.x < x ? a.x : x, a.y < y ? a.y : y);
		}

		/// <summary>
		/// Gets the minimum point between two components.
		/// </summary>
		/// <param name="a">First point.</param>
		/// <param name="b">Second point.</param>
		/// <param name="min">Minimum values for each component.</param>
		public static void Min(Short2 a, Short2 b, out Short2 min)
		{
			min.x = a.x < b.x ? a.x : b.x;
			min.y = a.y < b.y ? a.y : b.y;
		}

		/// <summary>
		/// Gets the maximum point between two components.
		/// </summary>
		/// <param name="a">First point.</param>
		/// <param name="b">Second point.</param>
		/// <returns>Maximum values for each component.</returns>
		public static Short2 Max(Short2 a, Short2 b)
		{
			return new Short2(a.x > b.x ? a.x : b.x, a.y > b.y ? a.y : b.y);
		}

		/// <summary>
		/// Gets the maximum point between a point and another of the same point.
		/// </summary>
		/// <param name="a">Point to compare.</param>
		/// <param name="x">X value to compare.</param>
		/// <param name="y">Y value to compare.</param>
		/// <returns>Maximum point.</returns>
		public static Short2 Max(Short2 a, int x, int y)
		{
			return new Short2(a.x > x ? a.x : x, a.y > y ? a.y : y);
		}

		/// <summary>
		/// Gets the maximum point between two components.
		/// </summary>
		/// <param name="a">First point.</param>
		/// <param name="b">Second point.</param>
		/// <param name="max">Maximum values for each component.</param>
		public static void Max(Short2 a, Short2 b, out Short2 max)
		{
			max.x = a.x > b.x ? a.x : b.x;
			max.y = a.y > b.y ? a.y : b.y;
		}

		/// <summary>
		/// Modifies the two vectors passed as if they always represent the minimum and maximum bounds.
		/// </summary>
		/// <param name="a">First vector.</param>
		/// <param name="b">Second vector.</param>
		/// <param name="min">Vector representing the minimum bounds.</param>
		/// <param name="max">Vector representing the maximum bounds.</param>
		public static void MinMax(Short2 a, Short2 b, out Short2 min, out Short2 max)
		{
			// Each axis is ordered separately, so min and max may mix components from a and b. For
			// example, (5,1) and (2,7) give min (2,1) and max (5,7).
			min = a;
			max = b;
			if (a.x > b.x)
			{
				min.x = b.x;
				max.x = a.x;
			}
			if (a.y > b.y)
			{
				min.y = b.y;
				max.y = a.y;
			}
		}

		/// <summary>
		/// Clamps a point in an area between a minimum and maximum point.
		/// </summary>
		/// <param name="point">Point to clamp.</param>
		/// <param name="min">Minimum point in the area.</param>
		/// <param name="max">Maximum point in the area.</param>
		/// <returns>Clamped point within the specified area.</returns>
		public static Short2 Clamp(Short2 point, Short2 min, Short2 max)
		{
			return new Short2(Mathr.Clamp(point.x, min.x, max.x),
				Mathr.Clamp(point.y, min.y, max.y));
		}

		/// <summary>
		/// Clamps a point in an area between a minimum and maximum point.
		/// </summary>
		/// <param name="point">Point to clamp.</param>
		/// <param name="min">Minimum point in the area.</param>
		/// <param name="max">Maximum point in the area.</param>
		public static void Clamp(ref Short2 point, Short2 min, Short2 max)
		{
			point.x = Mathr.Clamp(point.x, min.x, max.x);
			point.y = Mathr.Clamp(point.y, min.y, max.y);
		}

		/// <summary>
		/// Clamps a point in an area by its minimum and maximum values.
		/// </summary>
		/// <param name="point">Point to clamp.</param>
		/// <param name="minX">Minimum X point in the area.</param>
		/// <param name="minY">Minimum Y point in the area.</param>
		/// <param name="maxX">Maximum X point in the area.</param>
		/// <param name="maxY">Maximum Y point in the area.</param>
		/// <returns>Clamped point within the specified area.</returns>
		public static Short2 Clamp(Short2 point, short minX, short minY, short maxX, short maxY)
		{
			return new Short2(Mathr.Clamp(point.x, minX, maxX),
				Mathr.Clamp(point.y, minY, maxY));
		}

		/// <summary>
		/// Clamps a point in an area by its minimum and maximum values.
		/// </summary>
		/// <param name="point">Point to clamp.</param>
		/// <param name="minX">Minimum X point in the area.</param>
		/// <param name="minY">Minimum Y point in the area.</param>
		/// <param name="maxX">Maximum X point in the area.</param>
		/// <param name="maxY">Maximum Y point in the area.</param>
		public static void Clamp(ref Short2 point, short minX, short minY, short maxX, short maxY)
		{
			Mathr.Clamp(ref point.x, minX, maxX);
			Mathr.Clamp(ref point.y, minY, maxY);
		}

		/// <summary>
		/// Gets a point with all the signs of every component in the point.
		/// </summary>
		/// <remarks>
		/// See <see cref="Mathr.Sign(short)"/>
		/// </remarks>
		/// <param name="point">Point to test.</param>
		/// <returns>Signs of the point.</returns>
		public static Short2 Sign(Short2 point)
		{
			return new Short2(Mathr.Sign(point.x), Mathr.Sign(point.y));
		}

		/// <summary>
		/// Gets a point with all the signs of every component in the point.
		/// </summary>
		/// <remarks>
		/// See <see cref="Mathr.SignZero(short)"/>
		/// </remarks>
		/// <param name="point">Point to test.</param>
		/// <returns>Signs of the point.</returns>
		public static Short2 SignZero(Short2 point)
		{
			return new Short2(Mathr.SignZero(point.x), Mathr.SignZero(point.y));
		}

		/// <summary>
		/// Gets the perpendicular vecto to another direction.
		/// </summary>
		/// <param name="direction">Direction to get the perpendicular from.</param>
		/// <param name="left">Gets the left or right perpendicular if true.</param>
		/// <returns>A perpendicular vector to the direction passed.</returns>
		public static Short2 Perpendicular(Short2 direction, bool left = true)
		{
			// Rotates a quarter turn. Left maps (1,0) to (0,1), and right maps (1,0) to (0,-1).
			return left ? new Short2(-direction.y, direction.x) : new Short2(direction.y, -direction.x); 
		}

		/// <summary>
		/// Gets the left perpendicular vecto to another direction.
		/// </summary>
		/// <param name="direction">Direction to get the perpendicular from.</param>
		/// <returns>A perpendicular vector to the direction passed.</returns>
		public static Short2 PerpendicularLeft(Short2 direction)
		{
			return new Short2(-direction.y, direction.x); 
		}

		/// <summary>
		/// Gets the right perpendicular vecto to another direction.
		/// </summary>
		/// <param name="direction">Direction to get the perpendicular from.</param>
		/// <returns>A perpendicular vector to the direction passed.</returns>
		public static Short2 PerpendicularRight(Short2 direction)
		{
			return new Short2(direction.y, -direction.x); 
		}

		#endregion

		#endregion

		#region Public Variables

		/// <summary>
		/// 16 bits signed integer X coordinate.
		/// </summary>
		public short x;

		/// <summary>
		/// 16 bits signed integer Y coordinate.
		/// </summary>
		public short y;

		#endregion

		#region Constructors

		/// <summary>
		/// Create a new instance with a set of coordinates.
		/// </summary>
		/// <param name="x">Point coordinate X.</param>
		/// <param name="y">Point coordinate Y.</param>
		public Short2(short x, short y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Create a new instance with a predefined point.
		/// </summary>
		/// <param name="p">Point.</param>
		public Short2(Short2 p)
		{
			x = p.x;
			y = p.y;
		}

		/// <summary>
		/// Create a new instance with a set of coordinates. Converts from fractionary to integer.
		/// </summary>
		/// <param name="x">Point coordinate X.</param>
		/// <param name="y">Point coordinate Y.</param>
		public Short2(float x, float y)
		{
			this.x = Mathr.FloorShort(x);
			this.y = Mathr.FloorShort(y);
		}

		/// <summary>
		/// Create a new instance with a set of coordinates. Converts from fractionary to number.
		/// </summary>
		/// <param name="x">Point coordinate X.</param>
		/// <param name="y">Point coordinate Y.</param>
		public Short2(flong x, flong y)
		{
			this.x = (short)(int)x;
			this.y = (short)(int)y;
		}

		/// <summary>
		/// Create a new instance with a set of coordinates. Converts from fractionary to number.
		/// </summary>
		/// <param name="p">Point to convert to a short value.</param>
		public Short2(FLong2 p)
		{
			x = (short)(int)p.x;
			y = (short)(int)p.y;
		}

		#endregion

		#region String

		/// <summary>
		/// A string representation of the object.
		/// </summary>
		/// <returns>Standard string representation of the short point.</returns>
		public override string ToString()
		{
			return string.Format("{{x:{0} y:{1}}}",
					x.ToString(), y.ToString());
		}

		#endregion

		#region Comparison

		/// <summary>
		/// Equals method implementation to <see cref="IEquatable{T}"/>
		/// </summary>
		/// <param name="other">Point to test.</param>
		/// <returns>True if both components are the same.</returns>
		public bool Equals(Short2 other)
		{
			return x == other.x && y == other.y;
		}

		/// <summary>
		/// Equals method implementation to <see cref="IEquatable{T}"/>
		/// </summary>
		/// <param name="other">Point to test.</param>
		/// <returns>True if both components are the same.</returns>
		public bool Equals(ref Short2 other)
		{
			return x == other.x && y == other.y;
		}

		/// <summary>
		/// A comparison of whether the argumet variable is the same type as the current.
		/// </summary>
		/// <param name="obj">variable to compare.</param>
		/// <returns>True if the general object passed is the same type and has the same values.</returns>
		public override bool Equals(object obj)
		{
			return obj is Short2 && Equals((Short2)obj);
		}

		/// <summary>
		/// Default hash for the point.
		/// </summary>
		/// <returns>Hash for the point.</returns>
		public override int GetHashCode()
		{
			// << binds tighter than ^, so y is shifted by 10 bits before the xor with x. Negative
			// components are sign-extended into the upper bits.
			return x ^ y << 10; 
		}

		/// <summary>
		/// Compares the point to another by the sum of their absolute components.
		/// </summary>
		/// <param name="other">Point to compare to.</param>
		/// <returns>Integer indicating which one is smaller or larger.</returns>
		public int CompareTo(Short2 other)
		{
			// Compare by absolute components
			return AbsComponents.CompareTo(other.AbsComponents);
		}

		#endregion

		#region Magnitude

		/// <summary>
		/// Gets whether the point is at 0,0 or not.
		/// </summary>
		public bool IsZero
		{
			get { return x == 0 && y == 0; }
		}

		/// <summary>
		/// Gets the sum of the absolute value of both components.
		/// This is a lot faster than a square root magnitude; and can be used as the basic
		/// quick check order for symmetrical vectorial operations.
		/// </summary>
		public int AbsComponents
		{
			// Computed in int, so the sum cannot overflow even for extreme short values.
			get { return Mathr.Abs(x) + Mathr.Abs(y); }
		}

		/// <summary>
		/// Gets the smallest component absolute finder.
		/// </summary>
		public int AbsSmallestComponent
		{
			get { return Mathr.Min(Mathr.Abs(x), Mathr.Abs(y)); }
		}

		/// <summary>
		/// Gets the biggest component in the point.
		/// </summary>
		public int BiggestComponent
		{
			get { return Mathr.Max(x, y); }
		}

		/// <summary>
		/// Gets the smallest component in the point.
		/// </summary>
		public int SmallestComponent
		{
			get { return Mathr.Min(x, y); }
		}

		/// <summary>
		/// Gets the squared integer magnitude of the point.
		/// </summary>
		public int SquaredMagnitude
		{
			// Computed in int. The largest short magnitudes give about 2^31, which is the edge of
			// the int range.
			get { return (x * x) + (y * y); }
		}

		/// <summary>
		/// Gets the square root magnitude of the point.
		/// </summary>
		public float Magnitude
		{
			get { return Mathr.Sqrt(SquaredMagnitude); }
		}

		/// <summary>
		/// Gets square root magnitude of the point.
		/// </summary>
		/// <remarks>
		/// NOTE: Returned as a fractional number.
		/// </remarks>
		public fint MagnitudeF
		{
			get { return fint.Sqrt(SquaredMagnitude); }
		}

		/// <summary>
		/// Normalizes the direction of the point.
		/// <para>100> => <1,0></para>
		/// <para>010> => <0,1></para>
		/// <para>333> => <1,1></para>
		/// </summary>
		public Short2 Normal
		{
			get
			{
				// Each component collapses to its sign helper. For example, (3,-5) becomes (1,-1).
				return new Short2(Mathr.SignZero(x), Mathr.SignZero(y));
			}
		}

		/// <summary>
		/// Whether the point is a power of two (allows negatives).
		/// </summary>
		public bool IsPowerOfTwo
		{
			get { return Mathr.IsPowerOfTwo(x) && Mathr.IsPowerOfTwo(y); }
		}

		/// <summary>
		/// Gets the closest power of two without going over the actual value.
		/// </summary>
		public Short2 ClosestPowerOfTwo
		{
			get { return new Short2((float)Mathr.ClosestPowerOfTwo(x), (float)Mathr.ClosestPowerOfTwo(y)); }
		}

		/// <summary>
		/// Transforms a vector to a <see cref="StepDirection2"/>.
		/// </summary>
		/// <returns>Step direction.</returns>
		public StepDirection2 ToStepDirection()
		{
			// Only the signs are used. (5,0) and (1,0) both map to East.
			if (y == 0)
				return (x == 0 ? StepDirection2.NoDirection : (x > 0 ? StepDirection2.East : StepDirection2.West));
			else if (y > 0)
				return (x == 0 ? StepDirection2.North : (x > 0 ? StepDirection2.NorthEast : StepDirection2.NorthWest));
			else
				return (x == 0 ? StepDirection2.South : (x > 0 ? StepDirection2.SouthEast : StepDirection2.SouthWest));
		}

		#endregion

		#region Operators

		/// <summary>
		/// Creates an inverted vector.
		/// </summary>
		/// <param name="value">Short point to invert.</param>
		/// <returns>Inverted short point.</returns>
		public static Short2 operator -(Short2 value)
		{
			Short2 a;
			// All arithmetic operators narrow to short without checks, so results outside the
			// short range wrap.
			a.x = (short)-value.x;
			a.y = (short)-value.y;
			return a;
		}

		/// <summary>
		/// Adds a point to another one.
		/// </summary>
		/// <param name="a">Point one.</param>
		/// <param name="b">Point two.</param>
		/// <returns>Added points.</returns>
		public static Short2 operator +(Short2 a, Short2 b)
		{
			Short2 c;
			c.x = (short)(a.x + b.x);
			c.y = (short)(a.y + b.y);
			return c;
		}

		/// <summary>
		/// Subtracts a point from another one.
		/// </summary>
		/// <param name="a">Point one.</param>
		/// <param name="b">Point two.</param>
		/// <returns>Subtracted points</returns>
		public static Short2 operator -(Short2 a, Short2 b)
		{
			Short2 c;
			c.x = (short)(a.x - b.x);
			c.y = (short)(a.y - b.y);
			return c;
		}

		/// <summary>
		/// Multiplies a component with its corresponding fraction.
		/// </summary>
		/// <param name="a">Left factor value.</param>
		/// <param name="b">Right factor value.</param>
		/// <returns>Product of multiplied arguments.</returns>
		public static Short2 operator *(Short2 a, Short2 b)
		{
			Short2 c;
			c.x = (short)(a.x * b.x);
			c.y = (short)(a.y * b.y);
			return c;
		}

		/// <summary>
		/// Divides a component with its corresponding fraction.
		/// </summary>
		/// <param name="val">Dividend argument.</param>
		/// <param name="div">Divisor value.</param>
		/// <returns>Quotient of divided arguments.</returns>
		public static Short2 operator /(Short2 val, int div)
		{
			// A zero divisor returns Zero instead of throwing. The % operator has no such guard.
			if (div == 0)
				return Short2.Zero;
			Short2 a;
			a.x = (short)(val.x / div);
			a.y = (short)(val.y / div);
			return a;
		}

		/// <summary>
		/// Multiplies a component with its corresponding fraction.
		/// </summary>
		/// <param name="val">Dividend argument.</param>
		/// <param name="mult">Divisor value.</param>
		/// <returns>Quotient of divided arguments.</returns>
		public static Short2 operator *(Short2 val, int mult)
		{
			Short2 a;
			a.x = (short)(val.x * mult);
			a.y = (short)(val.y * mult);
			return a;
		}

		/// <summary>
		/// Multiplies a point by a float.
		/// </summary>
		/// <param name="val">Dividend argument.</param>
		/// <param name="mult">Divisor value.</param>
		/// <returns>Quotient of divided arguments.</returns>
		public static Short2 operator *(Short2 val, float mult)
		{
			// The float products go through the float constructor, so fractional results are
			// converted there rather than truncated by a cast.
			return new Short2(val.x * mult, val.y * mult);
		}

		/// <summary>
		/// Gets the fractionary remainder of the divided point by the division passed.
		/// </summary>
		/// <param name="val">Dividend point.</param>
		/// <param name="mod">Divisor.</param>
		/// <returns>Remainder after point by constant division.</returns>
		public static Short2 operator %(Short2 val, int mod)
		{
			Short2 a;
			a.x = (short)(val.x % mod);
			a.y = (short)(val.y % mod);
			return a;
		}

		/// <summary>
		/// Shifts the components of a point to the right.
		/// </summary>
		/// <param name="val">Point to shift.</param>
		/// <param name="bin">Bits to shift.</param>
		/// <returns>Shifted point.</returns>
		public static Short2 operator >>(Short2 val, int bin)
		{
			Short2 a;
			a.x = (short)(val.x >> bin);
			a.y = (short)(val.y >> bin);
			return a;
		}

		/// <summary>
		/// Shifts the components of a point to the left.
		/// </summary>
		/// <param name="val">Point to shift.</param>
		/// <param name="bin">Bits to shift.</param>
		/// <returns>Shifted point.</returns>
		public static Short2 operator <<(Short2 val, int bin)
		{
			Short2 a;
			a.x = (short)(val.x << bin);
			a.y = (short)(val.y << bin);
			return a;
		}

		/// <summary>
		/// And operator forces the point to only take the values of the bits found in the binary number specified.
		/// </summary>
		/// <param name="val">Point to AND.</param>
		/// <param name="bin">AND number.</param>
		/// <returns>ANDed point.</returns>
		public static Short2 operator &(Short2 val, int bin)
		{
			Short2 a;
			a.x = (short)(val.x & bin);
			a.y = (short)(val.y & bin);
			return a;
		}

		/// <summary>
		/// Uses the absolute sum of the components of each point to see which one is bigger.
		/// </summary>
		/// <param name="a">Point to compare.</param>
		/// <param name="b">Point to compare to.</param>
		/// <returns>True if the first point is smaller.</returns>
		public static bool operator <(Short2 a, Short2 b)
		{
			// The ordering operators compare AbsComponents only. Two different points can be
			// neither < nor > each other, for example (1,0) and (0,1).
			return a.AbsComponents < b.AbsComponents;
		}

		/// <summary>
		/// Uses the absolute sum of the components of each point to see which one is bigger.
		/// </summary>
		/// <param name="a">Point to compare.</param>
		/// <param name="b">Point to compare to.</param>
		/// <returns>True if the second point is smaller.</returns>
		public static bool operator >(Short2 a, Short2 b)
		{
			return a.AbsComponents > b.AbsComponents;
		}

		/// <summary>
		/// Uses the absolute sum of the components of each point to see which one is bigger.
		/// </summary>
		/// <param name="a">Point to compare.</param>
		/// <param name="b">Point to compare to.</param>
		/// <returns>True if the first point is smaller or they are the same.</returns>
		public static bool operator <=(Short2 a, Short2 b)
		{
			return a.AbsComponents <= b.AbsComponents;
		}

		/// <summary>
		/// Uses the absolute sum of the components of each point to see which one is bigger.
		/// </summary>
		/// <param name="a">Point to compare.</param>
		/// <param name="b">Point to compare to.</param>
		/// <returns>True if the second point is smaller or they are the same.</returns>
		public static bool operator >=(Short2 a, Short2 b)
		{
			return a.AbsComponents >= b.AbsComponents;
		}

		/// <summary>
		/// Tests whether a point is the same as another.
		/// </summary>
		/// <param name="a">Left operand.</param>
		/// <param name="b">Right operand.</param>
		/// <returns>True if the point is the same as the one tested.</returns>
		public static bool operator ==(Short2 a, Short2 b)
		{
			return a.x == b.x && a.y == b.y;
		}

		/// <summary>
		/// Tests whether a point is not the same as another.
		/// </summary>
		/// <param name="a">Left operand.</param>
		/// <param name="b">Right operand.</param>
		/// <returns>True if the point is the different than the one tested.</returns>
		public static bool operator !=(Short2 a, Short2 b)
		{
			return a.x != b.x || a.y != b.y;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets a point with logarithmic result for each component.
		/// </summary>
		/// <param name="log">Logarithm to base by an integer.</param>
		/// <returns>Logarithm components</returns>
		public Short2 Log(int log)
		{
			return new Short2((float)Mathr.LogInt(x, log), (float)Mathr.LogInt(y, log));
		}

		/// <summary>
		/// Gets a point with logarithmic result for each component.
		/// </summary>
		/// <param name="log">Logarithm to base by a fraction.</param>
		/// <returns>Logarithm components.</returns>
		public Short2 Log(float log)
		{
			return new Short2((float)Mathr.RoundInt(Mathr.Log(x, log)), (float)Mathr.RoundInt(Mathr.Log(y, log)));
		}

		/// <summary>
		/// Multiplies one direction by another and returns the scalar way.
		/// </summary>
		/// <param name="direction">Direction extending the first direction.</param>
		/// <returns>Crossed multiplication of directions.</returns>
		public int Cross(Short2 direction)
		{
			// The sign gives the turn direction. (1,0) crossed with (0,1) is 1, and with (0,-1) it
			// is -1. Zero means the vectors are collinear.
			return x * direction.y - y * direction.x;
		}

		/// <summary>
		/// Gets the perpendicular vecto to the current direction.
		/// </summary>
		/// <param name="dir">Gets the left or right perpendicular.</param>
		/// <returns>A perpendicular vector to the current direction.</returns>
		public Short2 Perpendicular(TurnDirection dir)
		{
			return dir == TurnDirection.Left ? new Short2(-y, x) : new Short2(y, -x);
		}

		/// <summary>
		/// Gets the left perpendicular vecto to the current direction.
		/// </summary>
		/// <returns>A perpendicular vector to the current direction.</returns>
		public Short2 PerpendicularLeft()
		{
			return new Short2(-y, x); 
		}

		/// <summary>
		/// Gets the right perpendicular vecto to the current direction.
		/// </summary>
		/// <returns>A perpendicular vector to the current direction.</returns>
		public Short2 PerpendicularRight()
		{
			return new Short2(y, -x); 
		}

		/// <summary>
		/// Adds the step directions to a members of the point.
		/// </summary>
		/// <param name="direction">Direction steps to go forward.</param>
		public void Step(StepDirection2 direction)
		{
			// NoDirection and any unlisted value leave the point unchanged.
			switch (direction)
			{
			case StepDirection2.NorthWest:
				x--;
				y++;
				break;
			case StepDirection2.North:
				y++;
				break;
			case StepDirection2.NorthEast:
				x++;
				y++;
				break;
			case StepDirection2.West:
				x--;
				break;
			case StepDirection2.East:
				x++;
				break;
			case StepDirection2.SouthWest:
				x--;
				y--;
				break;
			case StepDirection2.South:
				y--;
				break;
			case StepDirection2.SouthEast:
				x++;
				y--;
				break;
			}
		}

		/// <summary>
		/// Step ones in a straigh direction to the destination.
		/// </summary>
		/// <param name="p">Where to step to.</param>
		/// <returns>True if point has reached destination.</returns>
		public bool SingleStepTo(Short2 p)
		{
			Short2 step = p - this;
			// Check which step is bigger
			if (Mathr.Abs(step.y) > Mathr.Abs(step.x))
			{
				// Only the axis with the larger remaining distance moves, and ties move x. The
				// return value reports the whole point reaching its target.
				y += Mathr.SignZero(step.y);
				return this == p;
			}
			else
			{
				x += Mathr.SignZero(step.x);
				return this == p;
			}
		}

		/// <summary>
		/// Step diagonally ones towards another point.
		/// </summary>
		/// <param name="p">Point to go.</param>
		/// <returns>True if it reached the destination.</returns>
		public bool SingleStepToDiagonal(Short2 p)
		{
			Mathr.SeekLinear(ref x, p.x, (short)1);
			Mathr.SeekLinear(ref y, p.y, (short)1);
			// Both axes move by at most one per call, so the path is diagonal until one axis
			// matches.
			return this == p;
		}

		/// <summary>
		/// Step diagonally to a destination.
		/// </summary>
		/// <param name="p">Point to go.</param>
		/// <param name="maxStep">Maximum step power.</param>
		public void StepTo(Short2 p, short maxStep)
		{
			Mathr.SeekLinear(ref x, p.x, maxStep);
			Mathr.SeekLinear(ref y, p.y, maxStep);
		}

		/// <summary>
		/// Normalizes the result of the current short point.
		/// </summary>
		public void Normalize()
		{
			x = Mathr.SignZero(x);
			y = Mathr.SignZero(y);
		}

		/// <summary>
		/// Gets the closest edge of the point to another point.
		/// </summary>
		/// <param name="posX">Position X to get the closest edge from.</param>
		public void NearestEdgeX(ref float posX)
		{
			posX = Mathr.Closest(posX, x, x + 1);
		}

		/// <summary>
		/// Gets the the closest edge of the point to another point.
		/// </summary>
		/// <param name="posY">Position Y to get the closest edge from.</param>
		public void NearestEdgeY(ref float posY)
		{
			posY = Mathr.Closest(posY, y, y + 1);
		}

		/// <summary>
		/// Gets the closest edge of the point to another point.
		/// </summary>
		/// <param name="posX">Position X to get the closest edge from.</param>
		/// <param name="posY">Position Y to get the closest edge from.</param>
		public void NearestEdge(ref float posX, ref float posY)
		{
			// Only the axis whose nearest cell edge is closer gets snapped. On a tie, posY is
			// snapped.
			int edgeX = Mathr.Closest(posX, x, x + 1);
			int edgeY = Mathr.Closest(posY, y, y + 1);
			if (Mathr.Abs(posX - edgeX) < Mathr.Abs(posY - edgeY))
				posX = edgeX;
			else
				posY = edgeY;
		}

		/// <summary>
		/// Gets the closest non-diagonal (or parallel) neighbor for X component.
		/// </summary>
		/// <param name="posX">Position X to get the closest edge from.</param>
		public int NearestNeighborX(float posX)
		{
			// The cell centre is x + 0.5. A position at or left of the centre picks x−1. For cell
			// 0, posX 0.5 gives −1 and posX 0.6 gives 1.
			return posX - .5f <= x ? x - 1 : x + 1;
		}

		/// <summary>
		/// Gets the closest non-diagonal (or parallel) neighbor for Y component.
		/// </summary>
		/// <param name="posY">Position Y to get the closest edge from.</param>
		public int NearestNeighborY(float posY)
		{
			return posY - .5f <= y ? y - 1 : y + 1;
		}

		/// <summary>
		/// Gets the closest non-diagonal (or parallel) neighbor from a point with fractionary precision.
		/// </summary>
		/// <param name="posX">Position X to get the closest edge from.</param>
		/// <param name="posY">Position Y to get the closest edge from.</param>
		public Short2 NearestNeighbor(float posX, float posY)
		{
			Short2 p = this;
			// Offsets are measured from the cell centre, and the axis with the larger offset
			// moves. For cell (0,0) and position (0.9,0.6), dx is 0.4 and dy is 0.1, so x moves to
			// 1.
			float dx = posX - .5f - x;
			float dy = posY - .5f - y;
			if (Mathr.Abs(dx) > Mathr.Abs(dy))
				p.x = (short)(dx < 0 ? x - 1 : x + 1);
			else
				p.y = (short)(dy < 0 ? y - 1 : y + 1);
			return p;
		}

		/// <summary>
		/// Gets the closest diagonal neighbor to a point.
		/// </summary>
		/// <param name="posX">Position X to get the closest edge from.</param>
		/// <param name="posY">Position Y to get the closest edge from.</param>
		public Short2 NearestDiagonalNeighbor(float posX, float posY)
		{
			return new Short2(NearestNeighborX(posX), NearestNeighborY(posY));
		}

		/// <summary>
		/// Clamps a fractionary point inside the node.
		/// </summary>
		/// <param name="posX">Position X to clamp inside.</param>
		/// <param name="posY">Position Y to clamp inside.</param>
		public void ClampInside(ref float posX, ref float posY)
		{
			posX = Mathr.Clamp(posX, x, x + 1);
			posY = Mathr.Clamp(posY, y, y + 1);
		}

		/// <summary>
		/// Clamps a fractionary point inside the node.
		/// </summary>
		/// <param name="posX">Position X to clamp inside.</param>
		/// <param name="posY">Position Y to clamp inside.</param>
		/// <param name="inset">Inset the clamp to a minimum and maximum point value.</param>
		public void ClampInside(ref float posX, ref float posY, float inset)
		{
			// An inset of 0.1 limits positions in cell x to x+0.1 .. x+0.9.
			posX = Mathr.Clamp(posX, x + inset, x + 1 - inset);
			posY = Mathr.Clamp(posY, y + inset, y + 1 - inset);
		}

		/// <summary>
		/// Determines if the point is next to another point.
		/// <para>NOTE: Does not test for diagonals!</para>
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <returns>True if the point is next to another point.</returns>
		public bool IsNextTo(Short2 p)
		{
			// Only the four edge-sharing cells count. A point is never next to itself.
			return (y == p.y && (Mathr.Abs(x - p.x) == 1)) ||
				(x == p.x && (Mathr.Abs(y - p.y) == 1));
		}

		/// <summary>
		/// Determines if the current point is diagonal to another relative to itself.
		/// <para>NOTE: Does not test if in xor orientation!</para>
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <returns>True if the point is next to it diagonally.</returns>
		public bool IsNextToDiagonal(Short2 p)
		{
			return Mathr.Abs(x - p.x) == 1 && Mathr.Abs(y - p.y) == 1;
		}

		/// <summary>
		/// Tests whether a point is a diagonal neighbor of the current point.
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <returns>True if the point is a diagonal neighbor.</returns>
		public bool IsNeighbor(Short2 p)
		{
			// True only for the four diagonal cells. Edge-sharing cells and the point itself
			// return false.
			return (x == p.x + 1 || x == p.x - 1) && (y == p.y + 1 || y == p.y - 1);
		}

		/// <summary>
		/// Determines if the current point is parallel to another's X or Y axis.
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <returns>True if the either the x or y axis is the same.</returns>
		public bool IsParallel(Short2 p)
		{
			return x == p.x || y == p.y;
		}

		/// <summary>
		/// Determins if the point is in the diagonal of another point.
		/// </summary>
		/// <param name="p">Point to test.</param>
		/// <returns>True if there is a diagonal effect.</returns>
		public bool IsDiagonal(Short2 p)
		{
			// Any equal offset counts, at any distance, and a point is diagonal to itself.
			return Mathr.Abs(x - p.x) == Mathr.Abs(y - p.y);
		}

	    /// <summary>
	    /// Determines if another point is parallel or diagonal to another.
	    /// </summary>
	    /// <param name="p">Point to test.</param>
	    /// <returns>Neighbor type between the two points whether there is none or not.</returns>
		public NeighborsType2 Allignment(Short2 p)
		{
			// Parallel is tested first, so the point itself reports Parallel rather than Diagonal.
			if (x == p.x || y == p.y)
				return NeighborsType2.Parallel;
			return Mathr.Abs(x - p.x) == Mathr.Abs(y - p.y) ? NeighborsType2.Diagonal : NeighborsType2.None;
		}
			
		/// <summary>
		/// Determines if the point is inside a rectangle.
		/// </summary>
		/// <param name="min">Minimum rectangle edge point.</param>
		/// <param name="max">Maximum rectangle edge point.</param>
		/// <returns>True if the point is inside the rectangle.</returns>
		public bool InsideRect(Short2 min, Short2 max)
		{
			// Both bounds are inclusive. min greater than max on an axis makes this always false.
			return x >= min.x && x <= max.x && 
				y >= min.y && y <= max.y;
		}

		/// <summary>
		/// Adds up to eight neighbors around the current point starting from the north one.
		/// </summary>
		/// <param name="neighbors">List to add the neighbors to.</param>
		/// <param name="include">Allignment type (parallel, diagonal or both).</param>
		public void Neighbors(ICollection<Short2> neighbors, NeighborsType2 include)
		{
			// Parallel adds N, E, S, W and Diagonal adds NE, SE, SW, NW. All uses its own order,
			// with NW last. Other values add nothing.
			switch (include)
			{
			case NeighborsType2.Parallel:
				neighbors.Add(new Short2(x, y + 1));
				neighbors.Add(new Short2(x + 1, y));
				neighbors.Add(new Short2(x, y - 1));
				neighbors.Add(new Short2(x - 1, y));
				break;
			case NeighborsType2.Diagonal:
				neighbors.Add(new Short2(x + 1, y + 1));
				neighbors.Add(new Short2(x + 1, y - 1));
				neighbors.Add(new Short2(x - 1, y - 1));
				neighbors.Add(new Short2(x - 1, y + 1));
				break;
			case NeighborsType2.All:
				neighbors.Add(new Short2(x, y + 1));
				neighbors.Add(new Short2(x + 1, y + 1));
				neighbors.Add(new Short2(x + 1, y));
				neighbors.Add(new Short2(x + 1, y - 1));
				neighbors.Add(new Short2(x, y - 1));
				neighbors.Add(new Short2(x - 1, y + 1));
				neighbors.Add(new Short2(x - 1, y));
				neighbors.Add(new Short2(x - 1, y - 1));
				break;
			}
		}

		/// <summary>
		/// Iterator for a point neighbors, starting from North.
		/// </summary>
		/// <param name="include">Which neighbors to include.</param>
		/// <returns>Neighbors of each point.</returns>
		public IEnumerable<Short2> Neighbors(NeighborsType2 include)
		{
			// Lazily evaluated. The point's coordinates are read when enumeration starts, not when
			// this method is called.
			switch (include)
			{
			case NeighborsType2.Parallel:
				yield return new Short2(x, y + 1);
				yield return new Short2(x + 1, y);
				yield return new Short2(x, y - 1);
				yield return new Short2(x - 1, y);
				break;
			case NeighborsType2.Diagonal:
				yield return new Short2(x + 1, y + 1);
				yield return new Short2(x + 1, y - 1);
				yield return new Short2(x - 1, y - 1);
				yield return new Short2(x - 1, y + 1);
				break;
			case NeighborsType2.All:
				yield return new Short2(x, y + 1);
				yield return new Short2(x + 1, y + 1);
				yield return new Short2(x + 1, y);
				yield return new Short2(x + 1, y - 1);
				yield return new Short2(x, y - 1);
				yield return new Short2(x - 1, y + 1);
				yield return new Short2(x - 1, y);
				yield return new Short2(x - 1, y - 1);
				break;
			}
		}

		#endregion
	}
}
