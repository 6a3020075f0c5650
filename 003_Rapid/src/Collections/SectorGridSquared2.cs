using System.Collections.Generic;

namespace Rapid.Collections
{
	/// <summary>
	/// A power-of-two grid of sectors, each covering SubSize x SubSize world positions (SubSize a
	/// power of two). Width, Height and Size count sectors; world positions map to a sector by
	/// shifting and to the position inside it by masking.
	/// </summary>
	public class SectorGridSquared2<T> : GridSquared2<T>, ISectorGridSquared2, ISectorGrid<T>
	{
		protected int _subShift;
		protected int _subMod;

		public int SubShift { get { return _subShift; } }
		public int SubMod { get { return _subMod; } }
		public int SubSize { get { return _subMod + 1; } }

		public SectorGridSquared2(Point2 size, int subSize)
			: base(size)
		{
			if (!Mathr.IsPowerOfTwo(subSize))
				throw new NonPowerOfTwoException(subSize);
			_subShift = Mathr.Log2(subSize);
			_subMod = subSize - 1;
		}

		public Point2 ToSector(int x, int y)
		{
			return new Point2(x >> _subShift, y >> _subShift);
		}

		public Point2 ToSector(Point2 world)
		{
			return new Point2(world.x >> _subShift, world.y >> _subShift);
		}

		/// <summary>
		/// The world position of the sector's first cell.
		/// </summary>
		public Point2 ToWorld(Point2 sector)
		{
			return new Point2(sector.x << _subShift, sector.y << _subShift);
		}

		public KeyValuePair<Point2, T> GetLocalSafe(int x, int y)
		{
			return new KeyValuePair<Point2, T>(new Point2(x & _subMod, y & _subMod), GetSafe(x >> _subShift, y >> _subShift));
		}

		public KeyValuePair<Point2, T> GetLocalSafe(Point2 p)
		{
			return GetLocalSafe(p.x, p.y);
		}

		public void GetLocalSafe(Point2 p, out KeyValuePair<Point2, T> local)
		{
			local = GetLocalSafe(p.x, p.y);
		}

		public KeyValuePair<Point2, T> GetLocal(int x, int y)
		{
			return new KeyValuePair<Point2, T>(new Point2(x & _subMod, y & _subMod), Get(x >> _subShift, y >> _subShift));
		}

		public KeyValuePair<Point2, T> GetLocal(Point2 p)
		{
			return GetLocal(p.x, p.y);
		}

		public void GetLocal(Point2 p, out KeyValuePair<Point2, T> local)
		{
			local = GetLocal(p.x, p.y);
		}

		public void GetLocal(int x, int y, out Point2 local, out T sector)
		{
			local = new Point2(x & _subMod, y & _subMod);
			sector = Get(x >> _subShift, y >> _subShift);
		}

		public void GetLocal(Point2 p, out Point2 local, out T sector)
		{
			GetLocal(p.x, p.y, out local, out sector);
		}
	}
}
