/*
 * A grid of T kept in one flat array of the base's _capacity slots, with cells addressed by raw
 * index, by Point2 or by x and y through the base's ToIndex. Reads at positions that may fall
 * outside come in four kinds: unchecked, BorderValue when outside, clamped to the nearest edge
 * cell, and passed through LoopPosition first. When the base reports a size change through
 * OnSizeChange, the array is reused or grown and every slot is refilled with DefaultValue, so old
 * contents never survive a resize.
 */
using System.Collections;
using System.Collections.Generic;

namespace Rapid.Collections
{
	/// <summary>
	/// Element storage on the power-of-two GridSquared2, the shift-based twin of Grid2&lt;T&gt;.
	/// </summary>
	public class GridSquared2<T> : GridSquared2, IGrid2<T>
	{
		/// <summary>
		/// Holds at least _capacity slots; it can be longer after a shrink, since OnSizeChange
		/// keeps any array that is already large enough.
		/// </summary>
		protected T[] _array = null;

		/// <summary>
		/// Returned by GetSafe for positions outside the grid; it is never stored in the array.
		/// </summary>
		public T BorderValue { get; set; }
		/// <summary>
		/// Written into every slot on each OnSizeChange, so it must be set before a resize to take
		/// effect there.
		/// </summary>
		public T DefaultValue { get; set; }
		public T[] Elements { get { return _array; } }

		/// <summary>
		/// A raw flat index with no grid check; only the array's own bounds apply.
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

		/// <summary>
		/// Leaves _array null, so any element access before a size is set throws.
		/// </summary>
		public GridSquared2()
		{
		}

		public GridSquared2(int width, int height)
			: base(width, height)
		{
		}

		public GridSquared2(Point2 size)
			: base(size)
		{
		}

		/// <summary>
		/// The data array is adopted as given, as in Grid2&lt;T&gt;.
		/// </summary>
		public GridSquared2(Point2 size, T[] data)
		{
			_width = size.x;
			_height = size.y;
			// Calls the base version, not this class's override, so no array is allocated and no
			// DefaultValue fill runs before data is adopted; Fill later walks _capacity slots, so
			// a shorter data array throws there.
			base.OnSizeChange();
			_array = data;
		}

		/// <summary>
		/// As in Grid2&lt;T&gt;: the array is reused when large enough, and every size change refills
		/// the live cells with DefaultValue.
		/// </summary>
		protected override void OnSizeChange()
		{
			// The base runs first; the check below then reads _capacity.
			base.OnSizeChange();
			if (_array == null || _array.Length < _capacity)
				_array = new T[_capacity];
			// Overwrites the old contents even when the array is reused, so a resize never keeps
			// any cell.
			Fill(DefaultValue);
		}

		public void Fill(T element)
		{
			// Covers the first _capacity slots; extra slots of a longer reused array keep their
			// old values.
			for (int i = 0; i < _capacity; i++)
				_array[i] = element;
		}

		public void Fill(T element, Point2 min, Point2 max)
		{
			// Both corners are clamped into the grid and used inclusively: min (0,0) and max (1,2)
			// fill 2 x 3 = 6 cells, and a corner past the edge is pulled in rather than skipped.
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

		public T Get(int index)
		{
			return _array[index];
		}

		public T Get(int x, int y)
		{
			return _array[ToIndex(x, y)];
		}

		public T Get(Point2 p)
		{
			return _array[ToIndex(p)];
		}

		public T GetSafe(int x, int y)
		{
			// Outside positions give BorderValue instead of throwing.
			return Contains(x, y) ? _array[ToIndex(x, y)] : BorderValue;
		}

		public T GetSafe(Point2 p)
		{
			return Contains(p) ? _array[ToIndex(p)] : BorderValue;
		}

		public T GetClamped(Point2 p)
		{
			// The point is moved to the nearest edge cell before the read.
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
			// The point goes through LoopPosition before an ordinary Get.
			LoopPosition(ref p);
			return Get(p);
		}

		public T GetRepeated(int x, int y)
		{
			LoopPosition(ref x, ref y);
			return Get(x, y);
		}

		public void Set(int index, T element)
		{
			_array[index] = element;
		}

		public void Set(Point2 p, T element)
		{
			_array[ToIndex(p)] = element;
		}

		public void Set(int x, int y, T element)
		{
			_array[ToIndex(x, y)] = element;
		}

		public void SetSafe(Point2 p, T element)
		{
			// Writes outside the grid are dropped silently.
			if (!Contains(p))
				return;
			_array[ToIndex(p)] = element;
		}

		/// <summary>
		/// areaMax is exclusive, as in Grid2&lt;T&gt;.GetSubGrid. An empty or inverted area returns
		/// null.
		/// </summary>
		public IGrid2<T> GetSubGrid(Point2 areaMin, Point2 areaMax)
		{
			// Example: areaMin (1,1) and areaMax (3,4) give a 2 x 3 grid whose (0,0) is this
			// grid's (1,1).
			var size = areaMax - areaMin;
			if (size.x <= 0 || size.y <= 0)
				return null;
			// The result comes from Grid2.CreateGrid, so it need not be a GridSquared2.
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

		/// <summary>
		/// All three enumerators walk this grid with Grid2&lt;T&gt;.Enumerator; the public one
		/// returns that type itself, so foreach binds to it directly instead of through the
		/// interface.
		/// </summary>
		public Grid2<T>.Enumerator GetEnumerator()
		{
			return new Grid2<T>.Enumerator(this);
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return new Grid2<T>.Enumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Grid2<T>.Enumerator(this);
		}
	}
}
