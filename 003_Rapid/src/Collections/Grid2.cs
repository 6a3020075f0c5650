/*
 * Models a rectangular grid of cells stored row by row, so cell (x, y) lives at linear index y *
 * Width + x. Grid2 holds only the dimensions and the coordinate math: containment, edges,
 * clamping, distance to the bounds, index conversion and wrapping. Grid2<T> adds the element array
 * with raw, bounds-checked, clamped and repeating accessors, plus bulk copy and fill operations.
 * GridSquared2 repeats the same geometry for power-of-two sizes, using shifts and masks instead of
 * multiply, divide and modulo. Every size change runs through SetSize or Resize, then
 * OnSizeChange, then SetSizeValues; Grid2<T> hooks OnSizeChange to reallocate and refill its
 * array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rapid.Collections
{
	public class Grid2 : IGrid2, IGridIndexer2
	{
		/// <summary>
		/// The implementation is chosen by size.IsPowerOfTwo: a 16x8 size yields a
		/// GridSquared2&lt;T&gt; that indexes with shifts and masks, while 10x8 yields a
		/// Grid2&lt;T&gt; that indexes with multiply and divide.
		/// </summary>
		public static IGrid2<T> CreateGrid<T>(Point2 size)
		{
			return size.IsPowerOfTwo ? new GridSquared2<T>(size) : new Grid2<T>(size);
		}

		/// <summary>
		/// Makes the same choice as the overload above but passes data on; the Grid2&lt;T&gt;
		/// constructor for this case adopts the array as is, without copying or filling it.
		/// </summary>
		public static IGrid2<T> CreateGrid<T>(Point2 size, T[] data)
		{
			return size.IsPowerOfTwo ? new GridSquared2<T>(size, data) : new Grid2<T>(size, data);
		}

		#region Fields
		/// <summary>
		/// These start at -1 until a size is set. SetSizeValues keeps each NonInclusive value equal
		/// to its dimension minus one and _capacity equal to _width * _height; for example, a 5x3
		/// grid gives 4, 2 and 15.
		/// </summary>
		protected int _width = -1;
		protected int _widthNonInclusive = -1;
		protected int _height = -1;
		protected int _heightNonInclusive = -1;
		protected int _capacity = 0;
		#endregion

		#region Properties
		public int Width { get { return _width; } }
		public int WidthNonInclusive { get { return _widthNonInclusive; } }
		public int Height { get { return _height; } }
		public int HeightNonInclusive { get { return _heightNonInclusive; } }
		public Point2 Size { get { return new Point2(_width, _height); } }
		/// <summary>
		/// These corners treat y as growing upward and use Width and Height themselves, which are
		/// one past the last valid cell.
		/// </summary>
		public Point2 UpperLeft { get { return new Point2(0, _height); } }
		public Point2 LowerRight { get { return new Point2(_width, 0); } }
		public PointRect2 Bounds { get { return new PointRect2(0, 0, _width, _height); } }
		public int Capacity { get { return _capacity; } }
		public bool IsPowerOfTwo { get { return Mathr.IsPowerOfTwo(_width) && Mathr.IsPowerOfTwo(_height); } }
		public bool IsSquare { get { return _width == _height; } }
		#endregion

		#region Constructors
		/// <summary>
		/// This leaves both NonInclusive values at -1 and capacity at 0, so Contains is false for
		/// every point.
		/// </summary>
		public Grid2()
		{
			_width = 0;
			_height = 0;
			_capacity = 0;
		}

		/// <summary>
		/// Going through SetSize runs the virtual OnSizeChange, so in Grid2&lt;T&gt; the array is
		/// allocated and filled here. Because the derived constructor body has not run yet, that
		/// fill uses default(T) for DefaultValue.
		/// </summary>
		public Grid2(int width, int height)
		{
			SetSize(width, height);
		}

		public Grid2(Point2 size)
		{
			SetSize(size);
		}
		#endregion


		#region Cuboid

		#region Area Test
		public bool Contains(int x, int y)
		{
			// Valid cells span 0..Width-1 and 0..Height-1.
			return x < _width && y < _height && x >= 0 && y >= 0;
		}

		public bool ContainsX(int x)
		{
			return x < _width && x >= 0;
		}

		public bool ContainsY(int y)
		{
			return y < _height && y >= 0;
		}

		public bool Contains(Point2 p)
		{
			return p.x < _width && p.y < _height && p.x >= 0 && p.y >= 0;
		}

		/// <summary>
		/// A point is an edge cell if it is in the first or last column with y in range, or in the
		/// first or last row with x in range. On a 4x3 grid, (3,1) and (1,2) are edges, (1,1) is
		/// not, and (0,5) is not because y is outside.
		/// </summary>
		public bool IsEdge(int x, int y)
		{
			return IsEdgeX(x) ? ContainsY(y) : IsEdgeY(y) && ContainsX(x);
		}

		public bool IsEdge(Point2 point)
		{
			return IsEdgeX(point.x) ? ContainsY(point.y) : IsEdgeY(point.y) && ContainsX(point.x);
		}

		public bool IsEdgeX(int x)
		{
			return x == 0 || x == _widthNonInclusive;
		}

		public bool IsEdgeY(int y)
		{
			return y == 0 || y == _heightNonInclusive;
		}

		/// <summary>
		/// Indices below Width are in the first row and indices of Capacity - Width or more are in
		/// the last row; any other index needs a column check. On a 4x3 grid, index 4 has x = 0 and
		/// counts as an edge, while index 5 has x = 1 and does not.
		/// </summary>
		public bool IsEdge(int index)
		{
			if (index < 0 || index >= _capacity)
				return false;
			if (index < _width)
				return true;
			if (index >= _capacity - _width)
				return true;
			var x = XFromIndex(index);
			return IsEdgeX(x);
		}

		/// <summary>
		/// min and max are inclusive corners, and the test passes on any overlap. For example,
		/// (-2,-2)..(0,0) touches cell (0,0), so it returns true.
		/// </summary>
		public bool Intersects(Point2 min, Point2 max)
		{
			return min.x < _width && max.x >= 0 && min.y < _height && max.y >= 0;
		}

		public bool Intersects(PointRect2 rect)
		{
			return rect.Min.x < _width && rect.Max.x >= 0 && rect.Min.y < _height && rect.Max.y >= 0;
		}
		#endregion

		#region Clamp
		/// <summary>
		/// Each axis is limited to 0..Width-1 and 0..Height-1, so an outside point moves to the
		/// nearest valid cell; on a 5x5 grid, (-1,7) becomes (0,4).
		/// </summary>
		public Point2 Clamp(Point2 p)
		{
			return Point2.Clamp(p, 0, 0, _widthNonInclusive, _heightNonInclusive);
		}

		public void Clamp(ref Point2 p)
		{
			Point2.Clamp(ref p, 0, 0, _widthNonInclusive, _heightNonInclusive);
		}

		public Point2 Clamp(int x, int y)
		{
			return new Point2(Mathr.Clamp(x, 0, _widthNonInclusive), Mathr.Clamp(y, 0, _heightNonInclusive));
		}

		public void Clamp(ref int x, ref int y)
		{
			x = Mathr.Clamp(x, 0, _widthNonInclusive);
			y = Mathr.Clamp(y, 0, _heightNonInclusive);
		}

		public int ClampX(int x)
		{
			return Mathr.Clamp(x, 0, _widthNonInclusive);
		}

		public int ClampY(int y)
		{
			return Mathr.Clamp(y, 0, _heightNonInclusive);
		}

		/// <summary>
		/// The rect arrives as a copy, so only the returned value changes. Each corner is clamped
		/// on its own.
		/// </summary>
		public PointRect2 Clamp(PointRect2 rect)
		{
			Clamp(ref rect.Min);
			Clamp(ref rect.Max);
			return rect;
		}

		public void Clamp(ref PointRect2 rect)
		{
			Clamp(ref rect.Min);
			Clamp(ref rect.Max);
		}
		#endregion

		#region Distance
		public Point2 Distance(Point2 p)
		{
			Point2 distance;
			Distance(p, out distance);
			return distance;
		}

		/// <summary>
		/// Gives, per axis, how many cells p lies outside the grid, and 0 when it is inside. On a
		/// 10x10 grid, p = (-3,12) gives (3, 12-9) = (3,3).
		/// </summary>
		public void Distance(Point2 p, out Point2 distance)
		{
			int xMax = _widthNonInclusive;
			int yMax = _heightNonInclusive;
			distance.x = p.x < 0 ? Mathr.Abs(p.x) : p.x > xMax ? p.x - xMax : 0;
			distance.y = p.y < 0 ? Mathr.Abs(p.y) : p.y > yMax ? p.y - yMax : 0;
		}

		public Point2 Distance(Point2 p, Point2 inset)
		{
			Point2 distance;
			Distance(p, inset, out distance);
			return distance;
		}

		/// <summary>
		/// The inset shrinks the allowed range on every side. On a 10x10 grid with inset (2,2), x
		/// may range over 2..7, so p.x = 0 gives 2, p.x = 9 gives 2, and p.x = 5 gives 0.
		/// </summary>
		public void Distance(Point2 p, Point2 inset, out Point2 distance)
		{
			int xMax = _widthNonInclusive - inset.x;
			int yMax = _heightNonInclusive - inset.y;
			distance.x = p.x < inset.x ? Mathr.Abs(inset.x - p.x) : p.x > xMax ? p.x - xMax : 0;
			distance.y = p.y < inset.y ? Mathr.Abs(inset.y - p.y) : p.y > yMax ? p.y - yMax : 0;
		}
		#endregion

		#region Resize
		/// <summary>
		/// This only recomputes the cached numbers; it allocates nothing and validates nothing.
		/// Grid2&lt;T&gt; calls it directly, or through base.OnSizeChange, when it supplies its own
		/// array.
		/// </summary>
		protected void SetSizeValues(int width, int height)
		{
			_width = width;
			_height = height;
			_widthNonInclusive = _width - 1;
			_heightNonInclusive = _height - 1;
			_capacity = _width * _height;
		}

		/// <summary>
		/// This runs after _width and _height have been written, and derived classes extend it to
		/// rebuild their storage.
		/// </summary>
		protected virtual void OnSizeChange()
		{
			SetSizeValues(_width, _height);
		}

		public virtual void SetSize(int width, int height)
		{
			// The early return when the size is unchanged prevents Grid2<T> from reallocating and
			// refilling with DefaultValue when nothing changed.
			if (width == _width && height == _height)
				return;
			_width = width;
			_height = height;
			OnSizeChange();
		}

		public void SetSize(Point2 size)
		{
			SetSize(size.x, size.y);
		}

		/// <summary>
		/// Unlike SetSize, this always recomputes, even at the same size. Grid2&lt;T&gt; overrides
		/// it to skip identical sizes and keep existing contents.
		/// </summary>
		public virtual void Resize(int width, int height)
		{
			_width = width;
			_height = height;
			OnSizeChange();
		}

		public void Resize(Point2 size)
		{
			Resize(size.x, size.y);
		}
		#endregion

		#region Index Functions
		/// <summary>
		/// The layout is row-major: on a width 5 grid, (2,3) maps to 3 * 5 + 2 = 17. Nothing is
		/// bounds-checked, so an x outside 0..Width-1 lands in a neighbouring row.
		/// </summary>
		public int ToIndex(int x, int y)
		{
			return y * _width + x;
		}

		public int ToIndex(Point2 p)
		{
			return p.y * _width + p.x;
		}

		public void ToIndex(int x, int y, out int index)
		{
			index = y * _width + x;
		}

		public void ToIndex(Point2 p, out int index)
		{
			index = p.y * _width + p.x;
		}

		/// <summary>
		/// This is the inverse of ToIndex: on a width 5 grid, 17 gives (17 % 5, 17 / 5) = (2,3). C#
		/// integer division truncates toward zero, so negative indices give non-positive
		/// coordinates, and a width of 0 throws DivideByZeroException.
		/// </summary>
		public Point2 FromIndex(int index)
		{
			return new Point2(index % _width, index / _width);
		}

		public void FromIndex(int index, out Point2 point)
		{
			point.x = index % _width;
			point.y = index / _width;
		}

		public void FromIndex(int index, out int x, out int y)
		{
			x = index % _width;
			y = index / _width;
		}
		#endregion

		#region Index Check/Clamping
		public int XFromIndex(int index)
		{
			return index % _width;
		}

		public int YFromIndex(int index)
		{
			return index / _width;
		}

		public bool ContainsIndex(int index)
		{
			return index < _capacity && index >= 0;
		}

		public int ClampIndex(int index)
		{
			// A negative index becomes 0, and an index at or beyond Capacity becomes Capacity - 1.
			return index < 0 ? 0 : index >= _capacity ? _capacity - 1 : index;
		}

		public void ClampIndex(ref int index)
		{
			index = index < 0 ? 0 : index >= _capacity ? _capacity - 1 : index;
		}
		#endregion

		#region Index Movement
		/// <summary>
		/// This is plain addition, so it can cross a row boundary: on a width 5 grid, index 4 moved
		/// by +1 becomes 5, which is (0,1).
		/// </summary>
		public int XMoveIndex(int index, int xUnits)
		{
			return index + xUnits;
		}

		public void XMoveIndex(ref int index, int xUnits)
		{
			index = index + xUnits;
		}

		/// <summary>
		/// Each y unit moves one whole row, Width indices.
		/// </summary>
		public int YMoveIndex(int index, int yUnits)
		{
			return index + yUnits * _width;
		}

		public void YMoveIndex(ref int index, int yUnits)
		{
			index = index + yUnits * _width;
		}

		public int MoveIndex(int index, Point2 units)
		{
			return index + (units.x + units.y * _width);
		}

		public void MoveIndex(ref int index, Point2 units)
		{
			index = index + (units.x + units.y * _width);
		}	

		/// <summary>
		/// The value is brought into 0..Width-1 by adding or subtracting Width repeatedly. With
		/// width 5, -3 becomes 2, and 12 becomes 7 and then 2.
		/// </summary>
		public void LoopX(ref int x)
		{
			if (x < 0)
			{
				while (x < 0)
					x = x + _width;
			}
			else
			{
				while (x > _widthNonInclusive)
					x = x - _width;
			}
		}

		public void LoopY(ref int y)
		{
			if (y < 0)
			{
				while (y < 0)
					y = y + _height;
			}
			else
			{
				while (y > _heightNonInclusive)
					y = y - _height;
			}
		}

		/// <summary>
		/// Each axis wraps on its own, which tiles the grid endlessly in both directions.
		/// </summary>
		public Point2 LoopPosition(Point2 position)
		{
			LoopX(ref position.x);
			LoopY(ref position.y);
			return position;
		}

		public void LoopPosition(ref Point2 position)
		{
			LoopX(ref position.x);
			LoopY(ref position.y);
		}

		public Point2 LoopPosition(int x, int y)
		{
			LoopX(ref x);
			LoopY(ref y);
			return new Point2(x, y);
		}

		public void LoopPosition(ref int x, ref int y)
		{
			LoopX(ref x);
			LoopY(ref y);
		}

		/// <summary>
		/// Round-tripping through a linear index carries x overflow into y: on a width 4 grid,
		/// (5,1) gives index 9, which is (1,2). Unlike LoopPosition, y is never wrapped.
		/// </summary>
		public Point2 WrapPosition(Point2 position)
		{
			var i = ToIndex(position);
			FromIndex(i, out position);
			return position;
		}

		public void WrapPosition(ref Point2 position)
		{
			var i = ToIndex(position);
			FromIndex(i, out position);
		}

		public Point2 WrapPosition(int x, int y)
		{
			return FromIndex(ToIndex(x, y));
		}

		public void WrapPosition(ref  int x, ref  int y)
		{
			FromIndex(ToIndex(x, y), out x, out y);
		}
		#endregion

		#endregion
	}

	public partial class Grid2<T> : Grid2, IGrid2<T>, IEnumerable<T>
	{
		#region Fields
		/// <summary>
		/// This array can be longer than Capacity, because OnSizeChange reuses a larger array; only
		/// the first Capacity entries are cells.
		/// </summary>
		protected T[] _array = null;
		#endregion

		#region Properties
		/// <summary>
		/// GetSafe returns BorderValue for points outside the grid, and DefaultValue refills every
		/// cell after each size change.
		/// </summary>
		public T BorderValue { get; set; }
		public T DefaultValue { get; set; }
		/// <summary>
		/// This returns the backing array itself, so writes to it change the cells directly.
		/// </summary>
		public T[] Elements { get { return _array; } }
		#endregion

		#region Indexer
		/// <summary>
		/// None of the indexers check bounds beyond what the array itself enforces.
		/// </summary>
		public T this[int index]
		{
			get { return _array[index]; }
			set { _array[index] = value; }
		}

		public T this[Point2 p]
		{
			get { return _array[ToIndex(p)]; }
			set { _array[ToIndex(p)] = value; }
		}

		public T this[int x, int y]
		{
			get { return _array[ToIndex(x, y)]; }
			set { _array[ToIndex(x, y)] = value; }
		}
		#endregion

		#region Constructors
		public Grid2()
		{
			BorderValue = default(T);
			DefaultValue = default(T);
		}

		public Grid2(int width, int height)
			: base(width, height)
		{
			BorderValue = default(T);
			DefaultValue = default(T);
		}

		public Grid2(Point2 size)
			: base(size)
		{
			BorderValue = default(T);
			DefaultValue = default(T);
		}

		/// <summary>
		/// base.OnSizeChange is called to compute the derived sizes without running this class's
		/// override, which would allocate and fill. The caller's array then becomes the storage, so
		/// later writes through either reference are visible to both, and the caller must make it
		/// hold at least Capacity entries.
		/// </summary>
		public Grid2(Point2 size, T[] data)
		{
			BorderValue = default(T);
			DefaultValue = default(T);
			_width = size.x;
			_height = size.y;
			base.OnSizeChange();
			_array = data;
		}

		/// <summary>
		/// The array is sized to Capacity and then filled from the copy; an exact-size copy
		/// transfers every cell.
		/// </summary>
		public Grid2(IGrid2<T> copy)
		{
			BorderValue = default(T);
			DefaultValue = default(T);
			_width = copy.Size.x;
			_height = copy.Size.y;
			base.OnSizeChange();
			_array = new T[_capacity];
			Overwrite(copy);
		}

		/// <summary>
		/// This swaps in new dimensions and storage without allocating or filling, and the array is
		/// shared with the caller.
		/// </summary>
		public void SetElements(Point2 size, T[] elements)
		{
			SetSizeValues(size.x, size.y);
			_array = elements;
		}
		#endregion

		#region Resize
		/// <summary>
		/// After the sizes are recomputed, the array is replaced only if it is too short, and then
		/// every cell is reset to DefaultValue, which discards earlier contents.
		/// </summary>
		protected override void OnSizeChange()
		{
			base.OnSizeChange();
			if (_array == null || _array.Length < _capacity)
				_array = new T[_capacity];
			Fill(DefaultValue);
		}

		/// <summary>
		/// The old contents must be copied before SetSize, because the fill in OnSizeChange wipes
		/// them. Overwrite then restores the overlap anchored at (0,0): shrinking from 4x4 to 2x3
		/// keeps cells x 0..1 and y 0..2, and growing leaves new cells at DefaultValue. A grid that
		/// had no cells has nothing to keep.
		/// </summary>
		public override void Resize(int width, int height)
		{
			if (width == _width && height == _height)
				return;

			var oldWidth = _width;
			var oldHeight = _height;

			if (oldWidth <= 0 || oldHeight <= 0)
			{
				SetSize(width, height);
			}
			else
			{
				var oldGrid = new Grid2<T>(this);
				SetSize(width, height);
				Overwrite(oldGrid);
			}
		}
		#endregion

		#region Misc Utility
		public void Fill(T element)
		{
			// The loop stops at Capacity, so array slack beyond it keeps its old values.
			for (int i = 0; i < _capacity; i++)
				Set(i, element);
		}

		public void Fill(T element, Point2 min, Point2 max)
		{
			// Both corners are clamped first and the loops are inclusive, so (-5,-5)..(1,1) fills
			// the 2x2 block at the origin. If min ends up past max on an axis, nothing is written.
			Clamp(ref min);
			Clamp(ref max);
			var p = min;
			while (p.y <= max.y)
			{
				p.x = min.x;
				while (p.x <= max.x)
				{
					Set(p, element);
					++p.x;
				}
				++p.y;
			}
		}

		public void Clear()
		{
			Fill(default(T));
		}

		/// <summary>
		/// Within the clamped, inclusive rect, each a becomes b and each b becomes a; other values
		/// stay. This is checked through element.Equals.
		/// </summary>
		public void SwapAll(T a, T b, Point2 min, Point2 max)
		{
			Clamp(ref min);
			Clamp(ref max);
			var p = min;
			while (p.y <= max.y)
			{
				p.x = min.x;
				while (p.x <= max.x)
				{
					T element = Get(p);

					if (element.Equals(a))
						Set(p, b);
					else if (element.Equals(b))
						Set(p, a);
					++p.x;
				}
				++p.y;
			}
		}

		/// <summary>
		/// Cells are scanned in index order and the first match is reported; when there is no
		/// match, the result is false and position stays (-1,-1).
		/// </summary>
		public bool Find(T element, out Point2 position)
		{
			position = new Point2(-1, -1);

			for (int i = 0; i < _capacity; i++)
			{
				if (EqualityComparer<T>.Default.Equals(_array[i], element))
				{
					position = FromIndex(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The grid only grows, each axis separately: a 4x8 grid asked for (6,2) resizes to 6x8.
		/// Contents are kept through Resize.
		/// </summary>
		public void ForceMinSize(Point2 size)
		{
			if (_width < size.x || _height < size.y)
				Resize(Math.Max(_width, size.x), Math.Max(_height, size.y));
		}

		public void ForceMinSize(int width, int height)
		{
			if (_width < width || _height < height)
				Resize(Math.Max(_width, width), Math.Max(_height, height));
		}

		public void Overwrite(IGrid2<T> other)
		{
			// Only the overlap of both sizes is copied, starting at (0,0); cells outside it keep
			// their values.
			var mins = Point2.Min(Size, other.Size);
			for (var y = 0; y < mins.y; y++)
				for (var x = 0; x < mins.x; x++)
					Set(x, y, other.Get(x, y));
		}
		#endregion

		#region Get Methods

		public T Get(int index)
		{
			return _array[index];
		}

		public T GetSafe(int index)
		{
			// Indices outside 0..Capacity-1 read BorderValue instead of throwing.
			return ContainsIndex(index) ? _array[index] : BorderValue;
		}

		public T Get(int x, int y)
		{
			return _array[ToIndex(x, y)];
		}

		public T GetSafe(int x, int y)
		{
			return Contains(x, y) ? _array[ToIndex(x, y)] : BorderValue;
		}

		public T Get(Point2 p)
		{
			return _array[ToIndex(p)];
		}

		public void Get(Point2 p, out T element)
		{
			element = _array[ToIndex(p)];
		}

		public T GetSafe(Point2 p)
		{
			return Contains(p) ? _array[ToIndex(p)] : BorderValue;
		}

		/// <summary>
		/// The bool reports whether p was inside, so callers can tell a real cell from the
		/// BorderValue fallback.
		/// </summary>
		public bool GetSafe(Point2 p, out T element)
		{
			if (Contains(p))
			{
				element = _array[ToIndex(p)];
				return true;
			}
			element = BorderValue;
			return false;
		}


		public bool GetSafe(int x, int y, out T element)
		{
			if (Contains(x, y))
			{
				element = _array[ToIndex(x, y)];
				return true;
			}
			element = BorderValue;
			return false;
		}

		public T GetClamped(Point2 p)
		{
			// Outside points read the nearest edge cell, which repeats the border outward.
			Clamp(ref p);
			return Get(p);
		}

		public T GetClamped(int x, int y)
		{
			Clamp(ref x, ref y);
			return Get(x, y);
		}

		public T GetRepeated(Point2 p)
		{
			// Coordinates wrap on both axes, so reads tile the grid; on a width 5 grid, x = -1
			// reads column 4.
			LoopPosition(ref p);
			return Get(p);
		}

		public T GetRepeated(int x, int y)
		{
			LoopPosition(ref x, ref y);
			return Get(x, y);
		}
		#endregion

		#region Set Methods
		/// <summary>
		/// The unchecked setters rely on the caller to stay within the grid.
		/// </summary>
		public void Set(int index, T element)
		{
			_array[index] = element;
		}

		public void Set(int index, ref T element)
		{
			_array[index] = element;
		}

		public void SetSafe(int index, T element)
		{
			// Out-of-range writes are dropped silently.
			if (!ContainsIndex(index))
				return;
			_array[index] = element;
		}

		public void Set(Point2 p, T element)
		{
			_array[ToIndex(p)] = element;
		}

		public void Set(Point2 p, ref T element)
		{
			_array[ToIndex(p)] = element;
		}

		public void Set(int x, int y, T element)
		{
			_array[ToIndex(x, y)] = element;
		}

		public void SetSafe(Point2 p, T element)
		{
			if (!Contains(p))
				return;
			_array[ToIndex(p)] = element;
		}

		public void SetSafe(Point2 p, ref T element)
		{
			if (!Contains(p))
				return;
			_array[ToIndex(p)] = element;
		}

		public void SetSafe(int x, int y, T element)
		{
			if (!Contains(x, y))
				return;
			_array[ToIndex(x, y)] = element;
		}
		#endregion

		#region Logic Methods
		#region Shift Contents
		public void ShiftContents(Point2 amount)
		{
			ShiftContents(amount.x, amount.y);
		}

		public void ShiftContents(int x, int y)
		{
			ShiftContentsX(x);
			ShiftContentsY(y);
		}

		public void ShiftLoopContents(Point2 direction)
		{
			ShiftLoopContents(direction.x, direction.y);
		}

		/// <summary>
		/// Only the sign of each argument matters, picking the direction; 0 leaves that axis alone.
		/// </summary>
		public void ShiftLoopContents(int directionX, int directionY)
		{
			if (directionX != 0)
				ShiftLoopContentsX(directionX > 0 ? TurnDirection.Right : TurnDirection.Left);
			if (directionY != 0)
				ShiftLoopContentsY(directionY > 0 ? HeadDirection.Up : HeadDirection.Down);
		}

		public void ShiftLoopContents(IGrid2<T> source, Point2 amount)
		{
			ShiftLoopContents(source, amount.x, amount.y);
		}

		/// <summary>
		/// Each destination (x,y) takes source.GetRepeated(x - amountX, y - amountY), so content
		/// moves by the amount and wraps around. With amountX = 1, column 0 receives the source's
		/// last column. index runs row-major in step with the loops, matching ToIndex.
		/// </summary>
		public void ShiftLoopContents(IGrid2<T> source, int amountX, int amountY)
		{
			if (source.Width < _width || source.Height < _height)
				throw new Exception("Source grid is to small");
			for (int ySrc, yDest = 0, index = 0; yDest < _height; yDest++)
			{
				ySrc = yDest - amountY;
				for (int xDest = 0; xDest < _width; xDest++)
				{
					_array[index++] = source.GetRepeated(xDest - amountX, ySrc);
				}
			}
		}
		#endregion

		#region Write
		/// <summary>
		/// The whole fromGrid is copied with its (0,0) placed at startOffset. Nothing is clipped,
		/// so the target area must lie inside this grid.
		/// </summary>
		public void Write(Point2 startOffset, IGrid2<T> fromGrid)
		{
			Point2 toPosition = Point2.Zero;
			while (toPosition.y < fromGrid.Height)
			{
				toPosition.x = 0;
				while (toPosition.x < fromGrid.Width)
				{
					Set(startOffset + toPosition, fromGrid.Get(toPosition));
					++toPosition.x;
				}
				++toPosition.y;
			}
		}
		#endregion

		#region Write imeg
		public void Write(Point2 startOffset, IGrid2<T> fromGrid, Point2 min, Point2 max)
		{
			// This copies the inclusive source rect min..max so that min lands at startOffset.
			// Each row resets both x cursors, and both y cursors advance together.
			var to = startOffset;
			var fromPosition = min;
			while (fromPosition.y <= max.y)
			{
				fromPosition.x = min.x;
				to.x = startOffset.x;
				while (fromPosition.x <= max.x)
				{
					Set(to, fromGrid.Get(fromPosition));
					++fromPosition.x;
					++to.x;
				}
				++fromPosition.y;
				++to.y;
			}
		}
		#endregion
		#endregion

		#region Misc
		public IGrid2<T> GetSubGrid(Point2 areaMin, Point2 areaMax)
		{
			// areaMax is exclusive: min (2,2) and max (6,4) give a 4x2 grid, which CreateGrid
			// backs with GridSquared2<T>. An empty or inverted area returns null.
			var size = areaMax - areaMin;
			if (size.x <= 0 || size.y <= 0)
				return null;
			var newGrid = Grid2.CreateGrid<T>(size);
			var to = Point2.Zero;
			var from = areaMin;
			while (from.y < areaMax.y)
			{
				to.x = 0;
				from.x = areaMin.x;
				while (from.x < areaMax.x)
				{
					newGrid.Set(to, Get(from));
					++from.x;
					++to.x;
				}
				++from.y;
				++to.y;
			}
			return newGrid;
		}
		#endregion

		#region Comparison
		public bool EqualSizeAndElements(IGrid2<T> other)
		{
			// Sizes are compared first; cells are then compared in row order with
			// EqualityComparer<T>.Default, stopping at the first difference.
			if (Size != other.Size)
				return false;
			var position = Point2.Zero;
			while (position.y < Height)
			{
				position.x = 0;
				while (position.x < Width)
				{
					if (!EqualityComparer<T>.Default.Equals(Get(position), other.Get(position)))
						return false;
					++position.x;
				}
				++position.y;
			}
			return true;
		}
		#endregion

		#region Enumerator
		/// <summary>
		/// Returning the struct type lets foreach over a Grid2&lt;T&gt; run without boxing the
		/// enumerator.
		/// </summary>
		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return new Enumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// This walks linear indices 0..Capacity-1 through the grid's int indexer, which is
		/// row-major order. It starts at -1, so MoveNext must be called before Current.
		/// </summary>
		public struct Enumerator : IEnumerator<T>
		{
			IGrid2<T> _list;
			int _index;

			public Enumerator(IGrid2<T> list)
			{
				_list = list;
				_index = -1;
			}

			public T Current { get { return _list[_index]; } }
			object IEnumerator.Current { get { return _list[_index]; } }

			public void Reset()
			{
				_index = -1;
			}

			public bool MoveNext()
			{
				return (++_index) < _list.Capacity;
			}

			/// <summary>
			/// Clearing the reference makes any later use of Current throw.
			/// </summary>
			public void Dispose()
			{
				_list = null;
			}
		}
		#endregion
	}

	/// <summary>
	/// This repeats Grid2's geometry for sizes whose width and height are powers of two, replacing
	/// multiply, divide and modulo with shifts and masks.
	/// </summary>
	public class GridSquared2 : IGrid2, IGridIndexer2
	{
		#region Fields
		protected int _width;
		protected int _widthNonInclusive;
		protected int _height;
		protected int _heightNonInclusive;
		protected int _capacity;
		/// <summary>
		/// For ToIndex and FromIndex to match row-major order, _shift must be the base-2 logarithm
		/// of _width, and _mod must be _width - 1.
		/// </summary>
		protected int _shift = 0;
		protected int _mod = 0;
		#endregion

		#region Properties
		public int Shift { get { return _shift; } }
		public int Mod { get { return _mod; } }
		public int Width { get { return _width; } }
		public int WidthNonInclusive { get { return _widthNonInclusive; } }
		public int Height { get { return _height; } }
		public int HeightNonInclusive { get { return _heightNonInclusive; } }
		public Point2 Size { get { return new Point2(_width, _height); } }
		public Point2 UpperLeft { get { return new Point2(0, _height); } }
		public Point2 LowerRight { get { return new Point2(_width, 0); } }
		public PointRect2 Bounds { get { return new PointRect2(0, 0, _width, _height); } }
		public int Capacity { get { return _capacity; } }
		/// <summary>
		/// This is constant because SetSize and Resize reject any other size.
		/// </summary>
		public bool IsPowerOfTwo { get { return true; } }
		public bool IsSquare { get { return _width == _height; } }
		#endregion

		#region Constructors
		/// <summary>
		/// A default instance has size 0 and capacity 0; only SetSize gives it a usable size.
		/// </summary>
		public GridSquared2()
		{
			_width = 0;
			_height = 0;
			_widthNonInclusive = 0;
			_heightNonInclusive = 0;
		}

		public GridSquared2(int width, int height)
		{
			_width = 0;
			_height = 0;
			_widthNonInclusive = 0;
			_heightNonInclusive = 0;
			SetSize(width, height);
		}

		public GridSquared2(Point2 size)
		{
			_width = 0;
			_height = 0;
			_widthNonInclusive = 0;
			_heightNonInclusive = 0;
			SetSize(size);
		}
		#endregion


		#region Cuboid

		#region Area Test
		public bool Contains(uint x, uint y)
		{
			// An unsigned value cannot be negative, so one comparison per axis is enough; C#
			// compares uint with int after widening both to long.
			return x < _width && y < _height;
		}

		public bool Contains(int x, int y)
		{
			return x < _width && y < _height && x >= 0 && y >= 0;
		}

		public bool ContainsX(int x)
		{
			return x < _width && x >= 0;
		}

		public bool ContainsY(int y)
		{
			return y < _height && y >= 0;
		}

		public bool ContainsX(uint x)
		{
			return x < _width;
		}

		public bool ContainsY(uint y)
		{
			return y < _height;
		}

		public bool Contains(Point2 p)
		{
			return p.x < _width && p.y < _height && p.x >= 0 && p.y >= 0;
		}

		public bool IsEdge(int x, int y)
		{
			return IsEdgeX(x) ? ContainsY(y) : IsEdgeY(y) && ContainsX(x);
		}

		public bool IsEdge(Point2 point)
		{
			return IsEdgeX(point.x) ? ContainsY(point.y) : IsEdgeY(point.y) && ContainsX(point.x);
		}

		public bool IsEdgeX(int x)
		{
			return x == 0 || x == _widthNonInclusive;
		}

		public bool IsEdgeY(int y)
		{
			return y == 0 || y == _heightNonInclusive;
		}

		public bool IsEdge(int index)
		{
			if (index < 0 || index >= _capacity)
				return false;
			if (index < _width)
				return true;
			if (index >= _capacity - _width)
				return true;
			var x = XFromIndex(index);
			return IsEdgeX(x);
		}

		public bool Intersects(Point2 min, Point2 max)
		{
			return min.x < _width && max.x >= 0 && min.y < _height && max.y >= 0;
		}

		public bool Intersects(PointRect2 rect)
		{
			return rect.Min.x < _width && rect.Max.x >= 0 && rect.Min.y < _height && rect.Max.y >= 0;
		}
		#endregion

		#region Clamp
		public Point2 Clamp(Point2 p)
		{
			return Point2.Clamp(p, 0, 0, _widthNonInclusive, _heightNonInclusive);
		}

		public void Clamp(ref Point2 p)
		{
			Point2.Clamp(ref p, 0, 0, _widthNonInclusive, _heightNonInclusive);
		}

		public Point2 Clamp(int x, int y)
		{
			return new Point2(Mathr.Clamp(x, 0, _widthNonInclusive), Mathr.Clamp(y, 0, _heightNonInclusive));
		}
		public void Clamp(ref int x, ref int y)
		{
			Mathr.Clamp(ref x, 0, _widthNonInclusive);
			Mathr.Clamp(ref y, 0, _heightNonInclusive);
		}
		public int ClampX(int x)
		{
			return Mathr.Clamp(x, 0, _widthNonInclusive);
		}
		public void ClampX(ref int x)
		{
			Mathr.Clamp(ref x, 0, _widthNonInclusive);
		}
		public int ClampY(int y)
		{
			return Mathr.Clamp(y, 0, _heightNonInclusive);
		}
		public void ClampY(ref int y)
		{
			Mathr.Clamp(ref y, 0, _heightNonInclusive);
		}

		public PointRect2 Clamp(PointRect2 rect)
		{
			Clamp(ref rect.Min);
			Clamp(ref rect.Max);
			return rect;
		}

		public void Clamp(ref PointRect2 rect)
		{
			Clamp(ref rect.Min);
			Clamp(ref rect.Max);
		}
		#endregion

		#region Distance
		public Point2 Distance(Point2 p)
		{
			Point2 distance;
			Distance(p, out distance);
			return distance;
		}

		public void Distance(Point2 p, out Point2 distance)
		{
			int xMax = _widthNonInclusive;
			int yMax = _heightNonInclusive;
			distance.x = p.x < 0 ? Mathr.Abs(p.x) : p.x > xMax ? p.x - xMax : 0;
			distance.y = p.y < 0 ? Mathr.Abs(p.y) : p.y > yMax ? p.y - yMax : 0;
		}

		public Point2 Distance(Point2 p, Point2 inset)
		{
			Point2 distance;
			Distance(p, inset, out distance);
			return distance;
		}

		public void Distance(Point2 p, Point2 inset, out Point2 distance)
		{
			int xMax = _widthNonInclusive - inset.x;
			int yMax = _heightNonInclusive - inset.y;
			distance.x = p.x < inset.x ? Mathr.Abs(inset.x - p.x) : p.x > xMax ? p.x - xMax : 0;
			distance.y = p.y < inset.y ? Mathr.Abs(inset.y - p.y) : p.y > yMax ? p.y - yMax : 0;
		}
		#endregion

		#region Resize
		/// <summary>
		/// With width 8, this gives _shift = 3 and _mod = 7.
		/// </summary>
		protected void SetSizeValues(int width, int height)
		{
			_width = width;
			_height = height;
			_widthNonInclusive = _width - 1;
			_heightNonInclusive = _height - 1;
			_capacity = _width * _height;
			_shift = Mathr.Log2(_width);
			_mod = _width - 1;
		}

		protected virtual void OnSizeChange()
		{
			SetSizeValues(_width, _height);
		}

		public virtual void SetSize(int width, int height)
		{
			// Validation runs before any field changes, so a thrown call leaves the old size
			// intact. The exception carries the width if it is the failing dimension, otherwise
			// the height.
			if (width <= 0 || height <= 0)
				throw new Exception("Width and height must be greater than 0");
			if (!Mathr.IsPowerOfTwo(width) || !Mathr.IsPowerOfTwo(height))
				throw new NonPowerOfTwoException(Mathr.IsPowerOfTwo(width) ? height : width);
			_width = width;
			_height = height;
			OnSizeChange();
		}

		public void SetSize(Point2 size)
		{
			SetSize(size.x, size.y);
		}

		public virtual void Resize(int width, int height)
		{
			// The early return comes before validation, so an unchanged size never throws.
			if (width == _width && height == _height)
				return;
			if (width <= 0 || height <= 0)
				throw new Exception("Width and height must be greater than 0");
			if (!Mathr.IsPowerOfTwo(width) || !Mathr.IsPowerOfTwo(height))
				throw new NonPowerOfTwoException(Mathr.IsPowerOfTwo(width) ? height : width);
			_width = width;
			_height = height;
			OnSizeChange();
		}

		public void Resize(Point2 size)
		{
			Resize(size.x, size.y);
		}
		#endregion

		#region Index Functions
		public int ToIndex(int x, int y)
		{
			// (y << 3) + x equals y * 8 + x for width 8; (2,5) gives 42.
			return (y << Shift) + x;
		}

		public int ToIndex(Point2 p)
		{
			return (p.y << Shift) + p.x;
		}

		public void ToIndex(int x, int y, out int index)
		{
			index = (y << Shift) + x;
		}

		public void ToIndex(Point2 p, out int index)
		{
			index = (p.y << Shift) + p.x;
		}

		public Point2 FromIndex(int index)
		{
			// For width 8, 42 & 7 = 2 and 42 >> 3 = 5, giving (2,5). On non-negative indices the
			// mask acts as modulo and the shift as division.
			return new Point2(index & Mod, index >> Shift);
		}

		public void FromIndex(int index, out Point2 point)
		{
			point.x = index & Mod;
			point.y = index >> Shift;
		}

		public void FromIndex(int index, out int x, out int y)
		{
			x = index & Mod;
			y = index >> Shift;
		}
		#endregion

		#region Index Check/Clamping
		public int XFromIndex(int index)
		{
			return index & Mod;
		}

		public int YFromIndex(int index)
		{
			return index >> Shift;
		}

		public bool ContainsIndex(int index)
		{
			return index < _capacity && index >= 0;
		}

		public int ClampIndex(int index)
		{
			return index < 0 ? 0 : index >= _capacity ? _capacity - 1 : index;
		}

		public void ClampIndex(ref int index)
		{
			index = index < 0 ? 0 : index >= _capacity ? _capacity - 1 : index;
		}
		#endregion

		#region Index Movement
		public int XMoveIndex(int index, int xUnits)
		{
			return index + xUnits;
		}

		public void XMoveIndex(ref int index, int xUnits)
		{
			index = index + xUnits;
		}

		public int YMoveIndex(int index, int yUnits)
		{
			return index + yUnits * _width;
		}

		public void YMoveIndex(ref int index, int yUnits)
		{
			index = index + yUnits * _width;
		}

		public int MoveIndex(int index, Point2 units)
		{
			return index + (units.x + units.y * _width);
		}

		public void MoveIndex(ref int index, Point2 units)
		{
			index = index + (units.x + units.y * _width);
		}

		public Point2 LoopPosition(Point2 position)
		{
			// In two's complement, masking wraps negative values too: with width 8, -1 & 7 = 7,
			// and 9 & 7 = 1. The y axis masks with Height - 1, which works because the height is
			// also a power of two.
			position.x = position.x & Mod;
			position.y = position.y & _heightNonInclusive;
			return position;
		}

		public void LoopPosition(ref Point2 position)
		{
			position.x = position.x & Mod;
			position.y = position.y & _heightNonInclusive;
		}

		public Point2 LoopPosition(int x, int y)
		{
			return new Point2(x & Mod, y & _heightNonInclusive);
		}

		public void LoopPosition(ref int x, ref int y)
		{
			x = x & Mod;
			y = y & _heightNonInclusive;
		}

		public Point2 WrapPosition(Point2 position)
		{
			// As in Grid2, x overflow carries into y. Arithmetic right shift floors negative
			// indices: with width 8, (-1,1) gives index 7, which is (7,0).
			var i = ToIndex(position);
			FromIndex(i, out position);
			return position;
		}

		public void WrapPosition(ref Point2 position)
		{
			var i = ToIndex(position);
			FromIndex(i, out position);
		}

		public Point2 WrapPosition(int x, int y)
		{
			return FromIndex(ToIndex(x, y));
		}

		public void WrapPosition(ref  int x, ref  int y)
		{
			FromIndex(ToIndex(x, y), out x, out y);
		}
		#endregion

		#endregion
	}
}
