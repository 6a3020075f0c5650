using System.Collections.Generic;


namespace Rapid.Collections
{
	/// <summary>
	/// Common base of the sector grid interfaces.
	/// </summary>
	public interface ISectorGrid2
	{
	}

	/// <summary>
	/// Specifies a 2-dimensional grid for continuous positional data.
	/// This interface defines a common grid of sectors in a rectangular layout tiled across a two-dimensional range of locations or positions.
	/// Thus specifying a grid not only for indexing sectors, but also neighboring locations and sectors. Specifically,
	/// this interface defines a grid composed of grids. The outer grid is referred to herein as the 'parent grid' and the inner grids are referred to as 'local grids',
	/// to avoid confusion with occupying 'cells'. This internal plurality of local grids constitute the subdivided sectors allocated and subscripted by this specialized grid type.
	/// This interface differs from the standard implemented by <see cref="IGrid2"/> which encapsulates internal positional data.
	/// This interface does impose a limit on the size or height of any sector, as is expected, it does obfuscate the positional data along its %interior.
	/// In this way, this interface permits modulo based wrapping of locations or positions. Locations taken from the outer positional range will simply be decomposed
	/// into the local range thus without any memory overhead to encapsulate positional data.
	/// </summary>
	public interface ISectorGridSquared2 : ISectorGrid2, IGrid2, IGridIndexer2
	{
		/// <summary>
		/// The summary describes wrapping global locations into the local range by modulo. SubShift
		/// and SubMod are the only members this interface adds to its bases.
		/// </summary>
		int SubShift { get; }
		int SubMod { get; }
	}

	/// <summary>
	/// Specifies a 2-dimensional grid of sectors for continuous positional data.
	/// This interface defines a common grid of sectors in a rectangular layout tiled across a two-dimensional range of locations or positions.
	/// Thus specifying a grid not only for indexing sectors, but also neighboring locations and sectors. Specifically,
	/// this interface defines a grid composed of grids. The outer grid is referred to herein as the 'parent grid' and the inner grids are referred to as 'local grids',
	/// to avoid confusion with occupying 'cells'. This internal plurality of local grids constitute the subdivided sectors allocated and subscripted by this specialized grid type.
	/// This interface differs from the standard implemented by <see cref="IGrid2{T}"/> which encapsulates internal positional data.
	/// This interface does impose a limit on the size or height of any sector, as is expected, it does obfuscate the positional data along its %interior.
	/// In this way, this interface permits modulo based wrapping of locations or positions. Locations taken from the outer positional range will simply be decomposed
	/// into the local range thus without any memory overhead to encapsulate positional data. Although, the only thing obfuscated is global positions taken within each
	/// each local grid's range, collection requests will require and return global positions, thus always requiring the incorporation of a sector index in any management of local
	/// positional data. This interface adopts a convention where only global query requests are nominated as positions. The local queries are nominated labels of subs or local grid sequences.
	/// </summary>
	/// <typeparam name="T">The type use to provide random-access grid storage. The grid element type.</typeparam>
	public interface ISectorGrid<T> : IGrid2<T>, ISectorGrid2
	{
		/// <summary>
		/// Arguments are global positions. The result pairs a Point2 key with the sector element of
		/// type T.
		/// </summary>
		KeyValuePair<Point2, T> GetLocalSafe(int x, int y);
		KeyValuePair<Point2, T> GetLocalSafe(Point2 p);
		/// <summary>
		/// Fills a pair supplied by the caller through out, rather than returning one.
		/// </summary>
		void GetLocalSafe(Point2 p, out KeyValuePair<Point2, T> local);

		/// <summary>
		/// Has the same signatures as GetLocalSafe. Nothing here states how either form treats
		/// positions outside the grid.
		/// </summary>
		KeyValuePair<Point2, T> GetLocal(int x, int y);
		KeyValuePair<Point2, T> GetLocal(Point2 p);
		void GetLocal(Point2 p, out KeyValuePair<Point2, T> local);

		/// <summary>
		/// Hands back the local point and the sector as separate out values, so the caller needs no
		/// KeyValuePair.
		/// </summary>
		void GetLocal(int x, int y, out Point2 local, out T sector);
		void GetLocal(Point2 p, out Point2 local, out T sector);
	}
}
