/*
 * Two interfaces let code work with either Grid2 or GridSquared2: IGrid2 holds the size, bounds
 * and containment queries, and IGrid2<T> adds element access by raw index, Point2 or x and y, with
 * unchecked, safe, clamped and repeated reads.
 */
using System.Collections.Generic;

namespace Rapid.Collections
{
	/// <summary>
	/// Size and index logic shared by Grid2 and GridSquared2.
	/// </summary>
	public interface IGrid2 : IGridIndexer2
	{
		int Width { get; }
		int Height { get; }
		Point2 Size { get; }
		PointRect2 Bounds { get; }
		int Capacity { get; }

		bool Contains(int x, int y);
		bool Contains(Point2 p);
		bool ContainsIndex(int index);
		Point2 Clamp(Point2 p);
		void Clamp(ref Point2 p);
		void SetSize(Point2 size);
	}

	/// <summary>
	/// Element storage shared by Grid2&lt;T&gt; and GridSquared2&lt;T&gt;.
	/// </summary>
	public interface IGrid2<T> : IGrid2, IEnumerable<T>
	{
		/// <summary>
		/// GridSquared2&lt;T&gt;.GetSafe returns this for positions outside the grid.
		/// </summary>
		T BorderValue { get; set; }
		T DefaultValue { get; set; }
		T[] Elements { get; }

		T this[int index] { get; set; }
		T this[Point2 p] { get; set; }
		T this[int x, int y] { get; set; }

		void Fill(T element);
		void Fill(T element, Point2 min, Point2 max);

		T Get(int index);
		T Get(int x, int y);
		T Get(Point2 p);
		T GetSafe(int x, int y);
		T GetSafe(Point2 p);
		T GetClamped(Point2 p);
		T GetClamped(int x, int y);
		T GetRepeated(Point2 p);
		T GetRepeated(int x, int y);

		void Set(int index, T element);
		void Set(Point2 p, T element);
		void Set(int x, int y, T element);
		/// <summary>
		/// In GridSquared2&lt;T&gt; a position outside the grid is ignored rather than written.
		/// </summary>
		void SetSafe(Point2 p, T element);
	}
}
