using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace Rapid
{
	/// <summary>
	/// Sequential layout keeps x before y in memory. Reordering the fields changes the layout seen
	/// by code that reads the struct as raw data.
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	public struct Point2 : IEquatable<Point2>, IComparable<Point2>
	{
		/// <summary>
		/// These are public mutable fields on a struct, so changing a copy, such as a list element
		/// read by index, does not change the stored point.
		/// </summary>
		public int x, y;


		#region Static

		//! Compare the magnitudes of a and b.
		public static int CompareMagnitudes( Point2 a, Point2 b ){ return a.SquaredMagnitude.CompareTo( b.SquaredMagnitude ); }

		//! Compare the sums of absolute components of a and b.
		public static int CompareAbsComponents( Point2 a, Point2 b ){ return a.AbsComponents.CompareTo( b.AbsComponents ); }


		//! In-place sort a list of points by their distance to the zero point (lowest to highest).
		public static void SortCircle( List<Point2> points ){ points.Sort( CompareMagnitudes ); }


		/*!
		Get integer lattice points making a circle.
		\param fromRadius Radius of inner circle.
		\param toRadius Radius of outer circle.
		\param points Point container that will be populated with points.	*/
		public static void PointsInCircle( float fromRadius, float toRadius, ICollection<Point2> points )
		{
			// Below half a unit only Zero can be returned. It is added whenever toRadius is
			// positive, even if fromRadius would exclude it. A zero or negative toRadius adds
			// nothing.
			if( toRadius < 0.5f )
				{ if( toRadius > 0 ) points.Add( Zero ); return; }
			// A negative fromRadius squares to the same limit as its absolute value.
			var innerSq = fromRadius * fromRadius;
			var outerSq = toRadius * toRadius;
			// The float constructor floors, so toRadius 2.5 starts at -3 and the loops run -3..2
			// on each axis. The extra -3 row and column fall outside the ring and are filtered
			// out.
			var ceil = new Point2( -toRadius, -toRadius );

			// y is a point used as the scan cursor: y.y is the row and y.x the column, with the
			// column reset from ceil on each row.
			var y = ceil;
			for( ; y.y <= toRadius; y.y++ )
			{ for( y.x = ceil.x; y.x <= toRadius; y.x++ )
			{
				var dSq = y.SquaredMagnitude;
				// Both limits are inclusive, so fromRadius 1 with toRadius 1 yields exactly the
				// four axis neighbours.
				if( dSq < innerSq || dSq > outerSq ) continue;
				points.Add( y );
			} }
		}


		//! PointsInCircle with offset.
		public static void PointsInCircle( float xOffset, float yOffset, float fromRadius, float toRadius, ICollection<Point2> points )
		{
			// This is the same shortcut as the plain overload, so Zero is added without applying
			// the offset or the inner radius.
			if( toRadius < 0.5f )
				{ if( toRadius > 0 ) points.Add( Zero ); return; }
			var innerSq = fromRadius * fromRadius;
			var outerSq = toRadius * toRadius;
			var ceil = new Point2( -toRadius, -toRadius );

			var y = ceil;
			for( ; y.y <= toRadius; y.y++ )
			{ for( y.x = ceil.x; y.x <= toRadius; y.x++ )
			{
				// The distance is tested from (-xOffset, -yOffset), but the scanned box stays
				// around zero and the added points are not shifted. Only points within toRadius of
				// zero on each axis are candidates.
				var dSq = Mathr.VectorLengthSquared( y.x + xOffset, y.y + yOffset );
				if( dSq < innerSq || dSq > outerSq ) continue;
				points.Add( y );
			} }
		}


		/*!
		Get integer lattice points making a cone.
		\param fromRadius Radius of inner circle.
		\param toRadius Radius of outer circle.
		\param fromAngle In radians.
		\param toAngle In radians.
		\param points Point container that will be populated with points.	*/
		public static void PointsInCone( float fromRadius, float toRadius, float fromAngle, float toAngle, ICollection<Point2> points )
		{
			// Unlike PointsInCircle there is no toRadius < 0.5 shortcut here. The ring filter
			// below is the same, with both radius limits inclusive.
			var innerSq = fromRadius * fromRadius;
			var outerSq = toRadius * toRadius;
			var ceil = new Point2( -toRadius, -toRadius );
			// halfRad is half the DifferenceAbs span of the two angles, and dir is fromAngle plus
			// halfRad, wrapped. A point is kept when its own angle lies within halfRad of dir, the
			// limit included.
			var halfRad = Radians.DifferenceAbs( fromAngle, toAngle ) * 0.5f;
			var dir = Radians.Wrap( fromAngle + halfRad );

			var y = ceil;
			for( ; y.y <= toRadius; y.y++ )
			{ for( y.x = ceil.x; y.x <= toRadius; y.x++ )
			{
				var dSq = y.SquaredMagnitude;
				if( dSq < innerSq || dSq > outerSq ) continue;

				// The angle is measured on the vector from (0.5, 0.5) to the lattice point, not
				// from zero, so (1, 1) and (0, 0) point in opposite directions.
				var normalX = y.x - 0.5f;
				var normalY = y.y - 0.5f;
				Mathr.VectorNormalize( ref normalX, ref normalY );

				var testRad = Radians.ToRadians( normalX, normalY );
				if( Radians.DifferenceAbs( testRad, dir ) > halfRad ) continue;

				points.Add( y );
			} }
		}


		/*!
		Return the point with the smallest sum of absolute components.
		Points need not be ordered in any way. Larger sets consume more performance.	*/
		public static Point2 GetSmallest<T>( T points ) where T : struct, IEnumerable<Point2>
		{
			// Points compare by sum of absolute components. The strict < keeps the first of equal
			// sums, and an empty sequence returns MaxValue. The sums of MaxValue and MinValue
			// overflow, so the first point always replaces either seed.
			var dist = Point2.MaxValue;
			foreach( var p in points ) if( p < dist || dist == Point2.MaxValue ) dist = p;
			return dist;
		}


		//! Return the point with the biggest sum of absolute components.
		public static Point2 GetBiggest<T>( T points ) where T : struct, IEnumerable<Point2>
		{
			// The strict > keeps the first of equal sums, and an empty sequence returns MinValue.
			var dist = Point2.MinValue;
			foreach( var p in points ) if( p > dist || dist == Point2.MinValue ) dist = p;
			return dist;
		}


		/*!
		Get the points with the smallest and biggest sums of absolute components.	*/
		public static void GetMinMax<T>( T points, out Point2 min, out Point2 max ) where T : struct, IEnumerable<Point2>
		{
			// min and max are tested independently, so one point can set both. An empty sequence
			// leaves MaxValue and MinValue.
			min = Point2.MaxValue;
			max = Point2.MinValue;
			foreach( var p in points )
				{ if( p < min || min == Point2.MaxValue ) min = p; if( p > max || max == Point2.MinValue ) max = p; }
		}


		/*!
		Get point boundaries. (Not angular bounds.)
		Calculations are performed component-wise.	*/
		public static void GetBounds<T>( T points, out int top, out int right, out int bottom, out int left ) where T : struct, IEnumerable<Point2>
		{ top = right = int.MinValue; bottom = left = int.MaxValue;
			// Top is the largest y. An empty sequence leaves top and right at int.MinValue and
			// bottom and left at int.MaxValue, so top < bottom marks no points.
			foreach( var p in points )
			{
				if( p.x < left ) left = p.x;
				if( p.x > right ) right = p.x;
				if( p.y > top ) top = p.y;
				if( p.y < bottom ) bottom = p.y;
			}
		}


		#region Direction

		/*!
		Outward normal of a direction.
		Correspondingly, the opposite of Direction.Normalize.	*/
		public static void VectorNormal( Point2 cardinalDirection,
										 out float normalX, out float normalY )
		{
			// Only the signs of the components are used. (5, 0) gives (1, 0), (0, -3) gives (0,
			// -1), Zero gives (0, 0), and (5, -2) gives (0.70710678118, -0.70710678118).
			if( cardinalDirection.x == 0 ) {
				normalX = 0;
				normalY = cardinalDirection.y > 0 ? 1 : cardinalDirection.y < 0 ? -1 : 0;
			} else if( cardinalDirection.y == 0 ) {
				normalX = cardinalDirection.x > 0 ? 1 : cardinalDirection.x < 0 ? -1 : 0;
				normalY = 0;
			} else {
				normalX = cardinalDirection.x > 0 ? 0.70710678118f : -0.70710678118f;
				normalY = cardinalDirection.y > 0 ? 0.70710678118f : -0.70710678118f;
			}
		}


		//! {out, up, flow} vector
		public static Point2 CardinalDirection( float normalX, float normalY )
		{
			Point2 p = Zero;
			// The banding assumes a unit normal. |normalY| of 0.875 or more, about 61° off the x
			// axis, drops x. |normalY| of 0.25 or more, about 14.5°, sets y. (0.5, 0.866) gives
			// (1, 1), and a zero normalX gives x = 1 unless x is dropped.
			p.x = normalY >= 0.875f || normalY <= -0.875f ? 0 : normalX < 0 ? -1 : 1;
			p.y = normalY >= 0.25f ? 1 : normalY <= -0.25f ? -1 : 0;
			return p;
		}


		//! {out, up, flow} vector
		public static Point2 CardinalDirection( fint normalX, fint normalY )
		{
			Point2 p = Zero;
			// This applies the same banding as the float overload, with the thresholds taken from
			// fint constants.
			p.x = normalY >= fint.DotHalfQuarterMax || normalY <= fint.DotHalfQuarterMin ? 0 : normalX < fint.Zero ? -1 : 1;
			p.y = normalY >= fint.Quarter ? 1 : normalY <= -fint.Quarter ? -1 : 0;
			return p;
		}


		//! Assumes a direction is not Zero
		public static int CardinalDirectionToIndex( Point2 cardinalDir )
			{ return Mathr.Clamp( ( cardinalDir.y + 1 ) * 3 + ( cardinalDir.x + 2 ), 1, 9 ); }

		#endregion

		#region Distance

		/// <summary>
		/// (1, 2) to (4, -2) gives 3 + 4 = 7.
		/// </summary>
		public static int ManhattanDistance( Point2 from, Point2 to )
			{ return(to - from).AbsComponents; }

		//! Absolute minimal steps needed to go between two grid points.
		public static int StepDistance( Point2 a, Point2 b )
		{
			var x = Mathr.Abs( a.x - b.x );
			var y = Mathr.Abs( a.y - b.y );
			// A diagonal move counts as one step, so the larger gap wins: (0, 0) to (3, 5) is 5.
			return x > y ? x : y;
		}


		//! Euclidean distance from one point to another.
		public static float EuclideanDistance( Point2 from, Point2 to )
		{
			var xx = to.x - from.x;
			var yy = to.y - from.y;
			// The squares are summed in int, so the sum must fit in int. That holds for gaps up to
			// 32767 on both axes.
			return Mathr.Sqrt( xx * xx + yy * yy );
		}


		//! Euclidean distance from one point to another.
		public static float EuclideanDistance( Point2 distance )
			{ return Mathr.Sqrt( distance.x * distance.x + distance.y * distance.y ); }


		//! Euclidean distance from one point to another.
		public static fint EuclideanDistanceFixed( Point2 from, Point2 to )
		{
			var xx = to.x - from.x;
			var yy = to.y - from.y;
			// useMultiple shifts the int square into flong's whole-number form. The int square
			// itself is computed before that conversion.
			var x = new flong( xx * xx, useMultiple:true );
			var y = new flong( yy * yy, useMultiple:true );
			// The flong raw value is handed to fint unchanged, so this relies on flong and fint
			// sharing one fractional scale and on the root fitting within fint's range.
			return new fint( flong.Sqrt( x + y ).raw );
		}


		//! Euclidean distance from one point to another.
		public static fint EuclideanDistanceFixed( Point2 distance )
		{
			var x = new flong( distance.x * distance.x, useMultiple:true );
			var y = new flong( distance.y * distance.y, useMultiple:true );
			return new fint( flong.Sqrt( x + y ).raw );
		}


		/*!
		Minimal distance one must travel diagonally and non-diagonally on a grid requiring 8-neighbor steps.	*/
		public static float ChebyshevDistance( Point2 from, Point2 to, float D )
		{
			int dx = Mathr.Abs( to.x - from.x );
			int dy = Mathr.Abs( to.y - from.y );
			int sum = dx + dy;
			int min = Mathr.Min( dx, dy );
			// Diagonal moves cost √2·D and straight moves cost D. A gap of (3, 5) has min 3 and
			// sum 8, giving 3·√2·D + 2·D ≈ 6.243·D.
			return 1.41421356237f * D * min + D * ( sum - 2 * min );
		}


		/*!
		Minimal distance one must travel diagonally and non-diagonally on a grid requiring 8-neighbor steps.	*/
		public static float ChebyshevDistance( Point2 distance, float D )
		{
			distance.x = Mathr.Abs( distance.x );
			distance.y = Mathr.Abs( distance.y );
			int sum = distance.x + distance.y;
			int min = Mathr.Min( distance.x, distance.y );
			return 1.41421356237f * D * min + D * ( sum - 2 * min );
		}


		/*!
		Minimal distance one must travel diagonally and non-diagonally on a grid requiring 8-neighbor steps.	*/
		public static fint ChebyshevDistanceFixed( Point2 distance, fint D )
		{
			distance.x = Mathr.Abs( distance.x );
			distance.y = Mathr.Abs( distance.y );
			int sum = distance.x + distance.y;
			int min = Mathr.Min( distance.x, distance.y );
			return fint.Sqrt2 * D * min + D * ( sum - 2 * min );
		}


		//! Minimal distance one must travel strictly diagonally and axis alligned on an 8-neighbor grid.
		public static float CardinalDistance( Point2 from, Point2 to )
		{
			int dx = Mathr.Abs( to.x - from.x );
			int dy = Mathr.Abs( to.y - from.y );
			int min = Mathr.Min( dx, dy );
			// This equals ChebyshevDistance with D of 1: a gap of (3, 5) gives 3·√2 + 5 - 3 ≈
			// 6.243.
			return min * 1.41421356237f + Mathr.Max( dx, dy ) - min;
		}


		//! Minimal distance one must travel strictly diagonally and axis alligned on an 8-neighbor grid.
		public static float CardinalDistance( Point2 distance )
		{
			int dx = Mathr.Abs( distance.x );
			int dy = Mathr.Abs( distance.y );
			int min = Mathr.Min( dx, dy );
			return min * 1.41421356237f + Mathr.Max( dx, dy ) - min;
		}


		//! Minimal distance one must travel strictly diagonally and axis alligned on an 8-neighbor grid.
		public static fint CardinalDistanceFixed( Point2 from, Point2 to )
		{
			int dx = Mathr.Abs( to.x - from.x );
			int dy = Mathr.Abs( to.y - from.y );
			int min = Mathr.Min( dx, dy );
			return min * fint.Sqrt2 + Mathr.Max( dx, dy ) - min;
		}


		//! Minimal distance one must travel strictly diagonally and axis alligned on an 8-neighbor grid.
		public static fint CardinalDistanceFixed( Point2 distance )
		{
			int dx = Mathr.Abs( distance.x );
			int dy = Mathr.Abs( distance.y );
			int min = Mathr.Min( dx, dy );
			return min * fint.Sqrt2 + Mathr.Max( dx, dy ) - min;
		}

		#endregion

		#region Rect

		//! Determines if one grid sized rectangle touches another.
		public static bool RectTouchesRect( Point2 minA, Point2 maxA, Point2 minB, Point2 maxB )
			{ return ( minA.x <= maxB.x ) && ( maxA.x >= minB.x ) && ( maxA.y >= minB.y ) && ( minA.y <= maxB.y ); }


		//! How much a points passes a rectangle.
		public static Point2 RectangleDistance( Point2 p, Point2 min, Point2 max )
			{ return new Point2( p.x < min.x ? min.x - p.x : p.x > max.x ? p.x - max.x : 0,
								 p.y < min.y ? min.y - p.y : p.y > max.y ? p.y - max.y : 0 ); }


		//! How much a points passes a rectangle.
		public static Point2 RectangleDistance( ref Point2 p, Point2 min, Point2 max )
			{ return new Point2( p.x < min.x ? min.x - p.x : p.x > max.x ? p.x - max.x : 0,
								 p.y < min.y ? min.y - p.y : p.y > max.y ? p.y - max.y : 0 ); }


		//! How much a points passes a rectangle.
		public static void RectangleDistance( Point2 p, Point2 min, Point2 max, out Point2 distance ) {
			// Each axis gives the gap beyond the inclusive bounds, or 0 inside. p (7, -1) with min
			// (0, 0) and max (5, 5) gives (2, 1).
			distance.x = p.x < min.x ? min.x - p.x : p.x > max.x ? p.x - max.x : 0;
			distance.y = p.y < min.y ? min.y - p.y : p.y > max.y ? p.y - max.y : 0;
		}


		//! How much a points passes a rectangle.
		public static Point2 RectangleDistance( Point2 p, Point2 min, Point2 max, Point2 inset ) {
			// inset shrinks the rectangle from both sides. min (0, 0), max (10, 10) and inset (2,
			// 3) test against 2..8 and 3..7.
			var a = min + inset; var na = max - inset;
			return new Point2( p.x < a.x ? a.x - p.x : p.x > na.x ? p.x - na.x : 0,
							   p.y < a.y ? a.y - p.y : p.y > na.y ? p.y - na.y : 0 );
		}


		//! How much a points passes a rectangle.
		public static void RectangleDistance( Point2 p, Point2 min, Point2 max, Point2 inset, out Point2 distance ) {
			int minx = min.x + inset.x; int maxx = max.x - inset.x;
			int miny = min.y + inset.y; int maxy = max.y - inset.y;
			distance.x = p.x < minx ? minx - p.x : p.x > maxx ? p.x - maxx : 0;
			distance.y = p.y < miny ? miny - p.y : p.y > maxy ? p.y - maxy : 0;
		}

		#endregion

		#region Bounds

		//! Get the absolute components of the passed values.
		public static Point2 Abs( Point2 p ){ return new Point2(	p.x >= 0 ? p.x : -p.x, p.y >= 0 ? p.y : -p.y ); }
		/// <summary>
		/// In the default unchecked context, negating int.MinValue gives int.MinValue again, so
		/// that component stays negative.
		/// </summary>
		public static void Abs( ref Point2 p ){ p.x = p.x >= 0 ? p.x : -p.x; p.y = p.y >= 0 ? p.y : -p.y; }
		public static void Abs( Point2 p, out Point2 a ){ a.x = p.x >= 0 ? p.x : -p.x; a.y = p.y >= 0 ? p.y : -p.y; }


		//! Get the smallest components of the passed values.
		public static Point2 Min( Point2 a, Point2 b ){ return new Point2( a.x < b.x ? a.x : b.x, a.y < b.y ? a.y : b.y ); }
		public static Point2 Min( Point2 a, int x, int y ){ return new Point2( a.x < x ? a.x : x, a.y < y ? a.y : y ); }
		public static void Min( Point2 a, Point2 b, out Point2 min ){ min.x = a.x < b.x ? a.x : b.x; min.y = a.y < b.y ? a.y : b.y; }


		//! Get the largest components of the passed values.
		public static Point2 Max( Point2 a, Point2 b ){ return new Point2( a.x > b.x ? a.x : b.x, a.y > b.y ? a.y : b.y ); }
		public static Point2 Max( Point2 a, int x, int y ){ return new Point2( a.x > x ? a.x : x, a.y > y ? a.y : y ); }
		public static void Max( Point2 a, Point2 b, out Point2 max ){ max.x = a.x > b.x ? a.x : b.x; max.y = a.y > b.y ? a.y : b.y; }


		//! Get the smallest and largest components of the passed values.
		public static void MinMax( Point2 a, Point2 b, out Point2 min, out Point2 max )
		{
			// Each axis is ordered separately, so a (5, 1) and b (2, 4) give min (2, 1) and max
			// (5, 4).
			min = a; max = b;
			if( a.x > b.x ) { min.x = b.x; max.x = a.x; }
			if( a.y > b.y ) { min.y = b.y; max.y = a.y; }
		}


		//! Return a restricted point.
		public static Point2 Clamp( Point2 point, Point2 min, Point2 max )
			{ return new Point2( Mathr.Clamp( point.x, min.x, max.x ), Mathr.Clamp( point.y, min.y, max.y ) ); }


		//! Restrict the signal to provided min and max values.
		public static void Clamp( ref Point2 point, Point2 min, Point2 max )
			{ point.x = Mathr.Clamp( point.x, min.x, max.x ); point.y = Mathr.Clamp( point.y, min.y, max.y ); }


		//! Restrict the signal to provided min and max values.
		public static Point2 Clamp( Point2 point, int minX, int minY, int maxX, int maxY )
			{ return new Point2( Mathr.Clamp( point.x, minX, maxX ), Mathr.Clamp( point.y, minY, maxY ) ); }


		//! Restrict the signal to provided min and max values.
		public static void Clamp( ref Point2 point, int minX, int minY, int maxX, int maxY )
			{ Mathr.Clamp( ref point.x, minX, maxX ); Mathr.Clamp( ref point.y, minY, maxY ); }


		//! Returns -1 if value is less than zero, 0 if zero, or 1 if greater.
		public static Point2 Sign( Point2 point )
			{ return new Point2( Mathr.Sign( point.x ), Mathr.Sign( point.y ) ); }


		//! Returns -1 if value is <= 0, or 1 if > 0.
		public static Point2 SignZero( Point2 point )
			{ return new Point2( Mathr.SignZero( point.x ), Mathr.SignZero( point.y ) ); }


		//! Return a perpendicular of chosen orientation.
		public static Point2 Perpendicular( Point2 direction, bool left = true )
			{ return left ? new Point2( -direction.y, direction.x ) : new Point2( direction.y, -direction.x ); }


		//! Return a perpendicular of chosen orientation.
		public static Point2 PerpendicularLeft( Point2 direction )
			{ return new Point2( -direction.y, direction.x ); }


		//! Return a perpendicular of chosen orientation.
		public static Point2 PerpendicularRight( Point2 direction )
			{ return new Point2( direction.y, -direction.x ); }

		#endregion

		#endregion


		#region Comparing / Hashing

		public Point2( int x, int y ){ this.x = x; this.y = y; }
		public Point2( Point2 p ){ this.x = p.x; this.y = p.y; }

		/// <summary>
		/// Flooring goes toward negative infinity, so (-0.5, 1.9) becomes (-1, 1), where an int
		/// cast would give (0, 1).
		/// </summary>
		public Point2( float x, float y ){ this.x = Mathr.FloorInt( x ); this.y = Mathr.FloorInt( y ); }
		public Point2( fint x, fint y ){ this.x = (int)x; this.y = (int)y; }
		public Point2( FVector2 p ){ this.x = (int)p.x; this.y = (int)p.y; }

		public Point2( flong x, flong y ){ this.x = (int)x; this.y = (int)y; }
		public Point2( FLong2 p ){ this.x = (int)p.x; this.y = (int)p.y; }


		/// <summary>
		/// The braces are doubled so they print literally; (3, -2) formats as {x:3 y:-2}.
		/// </summary>
		public override string ToString(){ return String.Format( "{{x:{0} y:{1}}}", x.ToString(), y.ToString() ); }
		public bool Equals( Point2 other ){ return x == other.x && y == other.y; }
		public bool Equals( ref Point2 other ){ return x == other.x && y == other.y; }
		public override bool Equals( object obj ){ return ( obj is Point2 ) ? Equals( (Point2)obj ) : false; }
		/// <summary>
		/// y is shifted 10 bits before the XOR, so its top 10 bits are dropped. For example (0, 1)
		/// and (1024, 0) both hash to 1024. Equal points always hash alike.
		/// </summary>
		public override int GetHashCode(){ return x ^ ( y << 10 ); }
		/// <summary>
		/// Ordering uses the sum of absolute components only, so distinct points such as (2, 0) and
		/// (1, -1) compare as 0 while Equals says they differ. A sorted collection keyed on this
		/// order treats them as one key.
		/// </summary>
		public int CompareTo( Point2 other ){ return AbsComponents.CompareTo( other.AbsComponents ); }

		#endregion


		#region Properties

		public bool IsZero { get { return x == 0 && y == 0; } }
		public static readonly Point2 Zero = new Point2( 0, 0 );
		public static readonly Point2 One = new Point2( 1, 1 );
		public static readonly Point2 MaxValue = new Point2( 0x7FFFFFFF, 0x7FFFFFFF );
		public static readonly Point2 MinValue = new Point2( unchecked( (int)0x80000000 ), unchecked( (int)0x80000000 ) );


		//! The sum of absolute x & y components.
		public int AbsComponents { get { return Mathr.Abs( x ) + Mathr.Abs( y ); } }

		//! Return the smallest absolute component.
		public int AbsSmallestComponent { get { return Mathr.Min( Mathr.Abs( x ), Mathr.Abs( y ) ); } }

		//! Return the biggest component.
		public int BiggestComponent { get { return Mathr.Max( x, y ); } }

		//! Return the smallest component.
		public int SmallestComponent { get { return Mathr.Min( x, y ); } }

		//! The squared magnitude of the vector.
		public int SquaredMagnitude { get { return x * x + y * y; } }

		/*!
		The magnitude of the vector.
		Such as the distance.	*/
		public float Magnitude { get { return Mathr.Sqrt( SquaredMagnitude ); } }


		//! The magnitude of the vector.
		public flong MagnitudeF { get { return flong.Sqrt( SquaredMagnitude ); } }

		//! Returns the normal of a direction by vector normalization.
		public Point2 Normal { get { return new Point2( Mathr.SignZero( x ), Mathr.SignZero( y ) ); } }

		//! Whether the point is a power of two.
		public bool IsPowerOfTwo { get { return Mathr.IsPowerOfTwo( x ) && Mathr.IsPowerOfTwo( y ); } }

		//! Returns a power of two closest to this point.
		public Point2 ClosestPowerOfTwo { get { return new Point2( Mathr.ClosestPowerOfTwo( x ), Mathr.ClosestPowerOfTwo( y ) ); } }

		#endregion


		#region Operators

		//! Direction conversion. Zero as default.
		public StepDirection2 ToStepDirection()
		{
			// Only the signs matter: (5, -3) gives SouthEast, and +y is North.
			if( y == 0 ) return x == 0 ? StepDirection2.NoDirection : x > 0 ? StepDirection2.East : StepDirection2.West;
			if( y > 0 ) return x == 0 ? StepDirection2.North : x > 0 ? StepDirection2.NorthEast : StepDirection2.NorthWest ;
			else return x == 0 ? StepDirection2.South : x > 0 ? StepDirection2.SouthEast : StepDirection2.SouthWest ;
		}


		//! Add values.
		public static Point2 operator +( Point2 a, Point2 b ) { Point2 re; re.x = a.x + b.x; re.y = a.y + b.y; return re; }

		//! Subtract values.
		public static Point2 operator -( Point2 a, Point2 b ) { Point2 re; re.x = a.x - b.x; re.y = a.y - b.y; return re; }

		//! Multiply values.
		public static Point2 operator *( Point2 a, Point2 b ) { Point2 re; re.x = a.x * b.x; re.y = a.y * b.y; return re; }


		//! Divide values.
		public static Point2 operator /( Point2 val, int div )
		{
			// Division by zero returns Zero instead of throwing. Integer division truncates toward
			// zero, so (-3, 5) / 2 is (-1, 2).
			if( div == 0 ) return Zero;
			Point2 re; re.x = val.x / div; re.y = val.y / div;
			return re;
		}


		//! Multiply values.
		public static Point2 operator *( Point2 val, int mult )
			{ Point2 re; re.x = val.x * mult; re.y = val.y * mult; return re; }


		//! Multiply values.
		public static Point2 operator *( Point2 val, float mult ) { return new Point2( val.x * mult, val.y * mult ); }


		//! Multiply values.
		public static Point2 operator *( Point2 val, fint mult ) { return new Point2( val.x * mult, val.y * mult ); }


		//! Module values.
		public static Point2 operator %( Point2 val, int mod )
			{ Point2 re; re.x = val.x % mod; re.y = val.y % mod; return re; }


		//! Right shift values.
		public static Point2 operator >>( Point2 val, int bin )
			{ Point2 re; re.x = val.x >> bin; re.y = val.y >> bin; return re; }


		//! Left shift values.
		public static Point2 operator <<( Point2 val, int bin )
			{ Point2 re; re.x = val.x << bin; re.y = val.y << bin; return re; }


		//! AND values.
		public static Point2 operator &( Point2 val, int bin )
			{ Point2 re; re.x = val.x & bin; re.y = val.y & bin; return re; }


		//! Negate values.
		public static Point2 operator -( Point2 value ) { Point2 re; re.x = -value.x; re.y = -value.y; return re; }


		//! Sum of absolute components smaller than.
		public static bool operator <( Point2 a, Point2 b ){ return a.AbsComponents < b.AbsComponents; }


		//! Sum of absolute components greater than.
		public static bool operator >( Point2 a, Point2 b ){ return a.AbsComponents > b.AbsComponents; }


		//! Sum of absolute components less or equal than.
		public static bool operator <=( Point2 a, Point2 b ){ return a.AbsComponents <= b.AbsComponents; }


		//! Sum of absolute components greater or equal than.
		public static bool operator >=( Point2 a, Point2 b ){ return a.AbsComponents >= b.AbsComponents; }


		//! X and Y both equal.
		public static bool operator ==( Point2 a, Point2 b ){ return a.x == b.x && a.y == b.y; }


		//! X or Y not equal.
		public static bool operator !=( Point2 a, Point2 b ){ return a.x != b.x || !( a.y == b.y ); }

		#endregion


		#region Extensions

		//! Convert point to fixed.
		public FVector2 Fixed { get { return new FVector2( x, y ); } }


		// Convert point to fixed center.
		public FVector2 CenterFixed { get { return new FVector2( x + fint.Half, y + fint.Half ); } }

		// Vertex of a point via anchor. Anchor.None and Anchor.Center produce CenterFixed.
		public FVector2 VertexFixed( RectangleAnchor2 anchor, fint inset ) { FVector2 r; VertexFixed( anchor, inset, out r ); return r; }


		// Vertex of a point via anchor. Anchor.None and Anchor.Center produce CenterFixed.
		public FVector2 VertexFixed( RectangleAnchor2 anchor, FVector2 inset ) { FVector2 r; VertexFixed( anchor, inset, out r ); return r; }


		//! Vertex of a point via anchor. Anchor.None and Anchor.Center produce CenterFixed.
		public void VertexFixed( Point2 direction, fint inset, out FVector2 vert )
			{ VertexFixed( AnchorHelper.FromDirection( direction ), inset, out vert ); }



		//! Vertex of a point via anchor. Anchor.None and Anchor.Center produce CenterFixed.
		public void VertexFixed( Point2 direction, FVector2 inset, out FVector2 vert )
			{ VertexFixed( AnchorHelper.FromDirection( direction ), inset, out vert ); }


		//! Vertex of a point via anchor. Anchor.None and Anchor.Center produce CenterFixed.
		public void VertexFixed( RectangleAnchor2 anchor, fint inset, out FVector2 vert )
		{
			// The base vertex is taken first and then moved inward by inset toward the cell
			// centre. BottomLeft of (2, 3) with inset 0.25 gives (2.25, 3.25). For None, Center
			// and any other value the result is replaced by CenterFixed and inset is ignored.
			VertexFixed( anchor, out vert );
			switch( anchor )
			{
			case RectangleAnchor2.BottomLeft:			{ vert.x += inset; vert.y += inset;	break; }
			case RectangleAnchor2.Bottom:				{ vert.y += inset;					break; }
			case RectangleAnchor2.BottomRight:			{ vert.x -= inset; vert.y += inset;	break; }
			case RectangleAnchor2.Left:					{ vert.x += inset;					break; }
			case RectangleAnchor2.Right:				{ vert.x -= inset;					break; }
			case RectangleAnchor2.TopLeft:				{ vert.x += inset; vert.y -= inset;	break; }
			case RectangleAnchor2.Top:					{ vert.y -= inset;					break; }
			case RectangleAnchor2.TopRight:				{ vert.x -= inset; vert.y -= inset;	break; }
			default: {
				vert = CenterFixed;
				break;
			} }
		}


		/*!
		Vertex of a point via anchor. Anchor.None and Anchor.Center produce CenterFixed.	*/
		public void VertexFixed( RectangleAnchor2 anchor, FVector2 inset, out FVector2 vert )
		{
			// This works like the fint overload, with a separate inward amount per axis.
			VertexFixed( anchor, out vert );
			switch( anchor )
			{
			case RectangleAnchor2.BottomLeft:			{ vert.x += inset.x; vert.y += inset.y;	break; }
			case RectangleAnchor2.Bottom:				{ vert.y += inset.y;					break; }
			case RectangleAnchor2.BottomRight:			{ vert.x -= inset.x; vert.y += inset.y;	break; }
			case RectangleAnchor2.Left:					{ vert.x += inset.x;					break; }
			case RectangleAnchor2.Right:				{ vert.x -= inset.x;					break; }
			case RectangleAnchor2.TopLeft:				{ vert.x += inset.x; vert.y -= inset.y;	break; }
			case RectangleAnchor2.Top:					{ vert.y -= inset.y;					break; }
			case RectangleAnchor2.TopRight:				{ vert.x -= inset.x; vert.y -= inset.y;	break; }
			default: {
				vert = CenterFixed;
				break;
			} }
		}


		//! Vertex of a point via anchor. Anchor.None and Anchor.Center produce CenterFixed.
		public FVector2 VertexFixed( RectangleAnchor2 anchor )
		{
			// A cell spans x..x+1 and y..y+1 with Top at y + 1, so TopRight of (2, 3) is (3, 4).
			// Unlisted anchors give the centre, like None and Center.
			switch( anchor )
			{
			case RectangleAnchor2.None:
			case RectangleAnchor2.Center:			return new FVector2( x + fint.Half, y + fint.Half );
			case RectangleAnchor2.BottomLeft:		return new FVector2( x, y );
			case RectangleAnchor2.Bottom:			return new FVector2( x + fint.Half, (fint)y );
			case RectangleAnchor2.BottomRight:		return new FVector2( x + fint.One, (fint)y );
			case RectangleAnchor2.Left:				return new FVector2( (fint)x, y + fint.Half );
			case RectangleAnchor2.Right:			return new FVector2( x + fint.One, y + fint.Half );
			case RectangleAnchor2.TopLeft:			return new FVector2( (fint)x, y + fint.One );
			case RectangleAnchor2.Top:				return new FVector2( x + fint.Half, y + fint.One );
			case RectangleAnchor2.TopRight:			return new FVector2( x + fint.One, y + fint.One );
			default:								return new FVector2( x + fint.Half, y + fint.Half );
			}
		}


		//! Vertex of a point via anchor.
		public void VertexFixed( RectangleAnchor2 anchor, out FVector2 v )
		{
			// default is listed first but still catches only anchors not named below. x + 1 and x
			// + fint.One give the same coordinate.
			switch( anchor )
			{
			default:						v = new FVector2( x + fint.Half, y + fint.Half );	break;
			case RectangleAnchor2.BottomLeft:				v = new FVector2( x, y );					break;
			case RectangleAnchor2.Bottom:					v = new FVector2( x + fint.Half, y );				break;
			case RectangleAnchor2.BottomRight:				v = new FVector2( x + 1, y );					break;
			case RectangleAnchor2.Left:						v = new FVector2( x, y + fint.Half );				break;
			case RectangleAnchor2.Right:					v = new FVector2( x + fint.One, y + fint.Half );	break;
			case RectangleAnchor2.TopLeft:					v = new FVector2( x, y + fint.One );				break;
			case RectangleAnchor2.Top:						v = new FVector2( x + fint.Half, y + 1 );					break;
			case RectangleAnchor2.TopRight:					v = new FVector2( x + 1, y + 1 );						break;
			} }


		//! Get the logarithms of the x and y components.
		public Point2 Log( int log ) { return new Point2( Mathr.LogInt( x, log ), Mathr.LogInt( y, log ) ); }


		//! Get the rounded logarithms of the x and y components.
		public Point2 Log( float log ) { return new Point2( Mathr.RoundInt( Mathr.Log( (float)x, log ) ), Mathr.RoundInt( Mathr.Log( (float)y, log ) ) ); }

		#endregion


		#region Direction

		//! Get cross product of two points.
		public int Cross( Point2 direction ){ return ( x * direction.y ) - ( y * direction.x ); }


		//! Perpendicular directions.
		public Point2 Perpendicular( TurnDirection dir )
		{ return dir == TurnDirection.Left ? new Point2( -y, x ) : new Point2( y, -x ); }


		//! Perpendicular directions.
		public Point2 PerpendicularLeft(){ return new Point2( -y, x ); }


		//! Perpendicular directions.
		public Point2 PerpendicularRight(){ return new Point2( y, -x ); }


		//! Adjust x and y by one according to direction.
		public void Step( StepDirection2 direction ) {
			// North is +y. NoDirection or any unlisted value leaves the point unchanged. Called on
			// a copy, such as a list element or a property value, only the copy moves.
			switch( direction ) {
			case StepDirection2.NorthWest: x -= 1; y += 1; break;
			case StepDirection2.North:     y += 1;         break;
			case StepDirection2.NorthEast: x += 1; y += 1; break;
			case StepDirection2.West:      x -= 1;         break;
			case StepDirection2.East:      x += 1;         break;
			case StepDirection2.SouthWest: x -= 1; y -= 1; break;
			case StepDirection2.South:     y -= 1;         break;
			case StepDirection2.SouthEast: x += 1; y -= 1; break;
			} }


		//! March step towards the point. Return true if reached the point.
		public bool SingleStepTo( Point2 p )
		{
			// Only one axis moves per call: y when its remaining gap is strictly larger, otherwise
			// x. The result tells whether the whole point now matches p. From (0, 0) towards (1,
			// 1), the first call sets x to 1 and returns false while y is still 0.
			var d = p - this;
			if( Mathr.Abs( d.y ) > Mathr.Abs( d.x ) ) { y += Mathr.SignZero( d.y ); return this == p; }
			else { x += Mathr.SignZero( d.x ); return this == p; }
		}


		//! March step towards the point. Return true if reached the point.
		public bool SingleStepToDiagonal( Point2 p ) {
			// Both axes move up to one unit per call, so moves can be diagonal. The result is true
			// only when the whole point equals p.
			Mathr.SeekLinear( ref x, p.x, 1 );
			Mathr.SeekLinear( ref y, p.y, 1 );
			return this == p; }


		//! March step towards the point or its diagonal if maxStep allows it.
		public void StepTo( Point2 p, int maxStep = 1 )
		{
			// Each axis moves up to maxStep independently, so the path runs diagonal until one
			// axis is reached.
			Mathr.SeekLinear( ref x, p.x, maxStep );
			Mathr.SeekLinear( ref y, p.y, maxStep );
		}


		//! Normalize a direction by moving each component to a neighbor.
		public void Normalize() { x = Mathr.SignZero( x ); y = Mathr.SignZero( y ); }


		/*!
		Given a standard coordinate system point, where this point acts as a grid,
		Normalize relative to the normal value set by this point and return
		as a standard coordinate.	*/
		public void NearestEdgeX( ref float posX )
			{ posX = Mathr.Closest( posX, x, x + 1 ); }


		/*!
		Given a standard coordinate system point, where this point acts as a grid,
		Normalize relative to the normal value set by this point and return
		as a standard coordinate.	*/
		public void NearestEdgeY( ref float posY )
			{ posY = Mathr.Closest( posY, y, y + 1 ); }


		/*!
		Given a standard coordinate system point, where this point acts as a grid,
		Normalize relative to the normal value set by this point and return
		as a standard coordinate.	*/
		public void NearestEdge( ref float posX, ref float posY ) {
			// Only the coordinate nearer its closest cell edge is snapped, and on a tie posY is
			// snapped. Cell (2, 3) with (2.1, 3.6) sets posX to 2.
			int px = Mathr.Closest( posX, x, x + 1 ); int py = Mathr.Closest( posY, y, y + 1 );
			if( Mathr.Abs( posX - px ) < Mathr.Abs( posY - py ) ) posX = px; else posY = py; }


		/*!
		Given a standard coordinate system point, where this point acts as a grid,
		Normalize relative to the normal value set by this point and return
		as a standard coordinate.	*/
		public int NearestNeighborX( float posX )
			{ return posX - 0.5f <= x ? x - 1 : x + 1; }


		/*!
		Given a standard coordinate system point, where this point acts as a grid,
		Normalize relative to the normal value set by this point and return
		as a standard coordinate.	*/
		public int NearestNeighborY( float posY )
			{ return posY - 0.5f <= y ? y - 1 : y + 1; }


		/*!
		The grid is converted into integrals. Normalized value between
		0 and 1 is treated as an index between 0 and 1. Whichever index is
		nearest its cell edge is adjusted by moving one grid unit up or down.	*/
		public Point2 NearestNeighbor( float posX, float posY )
		{
			// Offsets are taken from the cell centre. When they tie, y is moved, and an offset of
			// exactly 0 on the moved axis goes to the +1 side.
			Point2 re = this; float a = posX - 0.5f - x; float b = posY - 0.5f - y;
			if( Mathr.Abs( a ) > Mathr.Abs( b ) ) re.x = a < 0.0f ? x - 1 : x + 1;
			else re.y = b < 0.0f ? y - 1 : y + 1; return re;
		}


		//! Returns a diagonal neighbor.
		public Point2 NearestDiagonalNeighbor( float posX, float posY )
		{ return new Point2( NearestNeighborX( posX ), NearestNeighborY( posY ) ); }


		//! Clamps the values to this point's own x & y.
		public void ClampInside( ref float posX, ref float posY ) {
			// The far edge x + 1 is included, so the result may lie on the neighbouring cell's
			// boundary.
			posX = Mathr.Clamp( posX, x, x + 1 );
			posY = Mathr.Clamp( posY, y, y + 1 );
		}


		//! Clamps the values to x & y with insets.
		public void ClampInside( ref float posX, ref float posY, float inset ) {
			// inset is taken from both sides, so an inset of 0.1 limits posX to x + 0.1 .. x +
			// 0.9.
			posX = Mathr.Clamp( posX, x + inset, x + 1 - inset );
			posY = Mathr.Clamp( posY, y + inset, y + 1 - inset );
		}


		//! Clamps the values to this point's own x & y.
		public void ClampInside( ref fint posX, ref fint posY ) {
			posX = fint.Clamp( posX, x, x + 1 );
			posY = fint.Clamp( posY, y, y + 1 );
		}


		//! Clamps the values to x & y with insets.
		public void ClampInside( ref fint posX, ref fint posY, fint inset ) {
			posX = fint.Clamp( posX, x + inset, x + 1 - inset );
			posY = fint.Clamp( posY, y + inset, y + 1 - inset );
		}


		//! Returns whether points are touching by their edges.
		public bool IsNextTo( Point2 p ) { return( y == p.y && Mathr.Abs( x - p.x ) == 1	) || ( x == p.x && Mathr.Abs( y - p.y ) == 1 ); }


		//! Returns whether points are touching diagonally.
		public bool IsNextToDiagonal( Point2 p ) { return( Mathr.Abs( x - p.x ) == 1 && Mathr.Abs( y - p.y ) == 1 ); }


		//! Returns whether both components differ by exactly one.
		public bool IsNeighbor( Point2 p ) { return( x == p.x + 1 || x == p.x - 1 ) && ( y == p.y + 1 || y == p.y - 1 ); }


		//! Returns whether points are allligned by x or y components.
		public bool IsParallel( Point2 p ) { return x == p.x || y == p.y; }


		//! Returns whether points are alligned diagonally.
		public bool IsDiagonal( Point2 p ) { return Mathr.Abs( x - p.x ) == Mathr.Abs( y - p.y ); }


		//! Returns whether the points are allligned or diagonal or neither.
		public NeighborsType2 Allignment( Point2 p )
		{
			// The parallel test runs first, so a p equal to this point returns Parallel although
			// it also meets the diagonal test.
			if( x == p.x || y == p.y ) return NeighborsType2.Parallel;
			return Mathr.Abs( x - p.x ) == Mathr.Abs( y - p.y ) ?  NeighborsType2.Diagonal : NeighborsType2.None;
		}


		//! Determines whether a point is inside the provided min and max values.
		public bool InsideRect( Point2 min, Point2 max ) { return x >= min.x && x <= max.x && y >= min.y && y <= max.y; }


		//! Write all x,y neighbors into collection.
		public void Neighbors( ICollection<Point2> neighbors, NeighborsType2 include )
		{
			// Parallel and Diagonal go clockwise from north. All goes N, NE, E, SE, S, NW, W, SW,
			// so its index positions differ from a clockwise sweep. Any other include value adds
			// nothing, and existing contents are kept.
			switch( include ) {
			case NeighborsType2.Parallel:
				neighbors.Add( new Point2( x, y + 1 ) );
				neighbors.Add( new Point2( x + 1, y ) );
				neighbors.Add( new Point2( x, y - 1 ) );
				neighbors.Add( new Point2( x - 1, y ) );
				break;
			case NeighborsType2.Diagonal:
				neighbors.Add( new Point2( x + 1, y + 1 ) );
				neighbors.Add( new Point2( x + 1, y - 1 ) );
				neighbors.Add( new Point2( x - 1, y - 1 ) );
				neighbors.Add( new Point2( x - 1, y + 1 ) );
				break;
			case NeighborsType2.All:
				neighbors.Add( new Point2( x, y + 1 ) );
				neighbors.Add( new Point2( x + 1, y + 1 ) );
				neighbors.Add( new Point2( x + 1, y ) );
				neighbors.Add( new Point2( x + 1, y - 1 ) );
				neighbors.Add( new Point2( x, y - 1 ) );
				neighbors.Add( new Point2( x - 1, y + 1 ) );
				neighbors.Add( new Point2( x - 1, y ) );
				neighbors.Add( new Point2( x - 1, y - 1 ) );
				break;
			} }


		//! Yield x,y neighbors.
		public IEnumerable<Point2> Neighbors( NeighborsType2 include )
		{
			// An iterator on a struct works on a copy of this point taken at the call, so changing
			// x or y afterwards does not change the neighbours yielded.
			switch( include ) {
			case NeighborsType2.Parallel:
				yield return new Point2( x, y + 1 );
				yield return new Point2( x + 1, y );
				yield return new Point2( x, y - 1 );
				yield return new Point2( x - 1, y );
				break;
			case NeighborsType2.Diagonal:
				yield return new Point2( x + 1, y + 1 );
				yield return new Point2( x + 1, y - 1 );
				yield return new Point2( x - 1, y - 1 );
				yield return new Point2( x - 1, y + 1 );
				break;
			case NeighborsType2.All:
				yield return new Point2( x, y + 1 );
				yield return new Point2( x + 1, y + 1 );
				yield return new Point2( x + 1, y );
				yield return new Point2( x + 1, y - 1 );
				yield return new Point2( x, y - 1 );
				yield return new Point2( x - 1, y + 1 );
				yield return new Point2( x - 1, y );
				yield return new Point2( x - 1, y - 1 );
				break;
			} }

		#endregion
	}
}
