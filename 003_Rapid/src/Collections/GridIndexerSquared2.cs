namespace Rapid.Collections
{
    /// <summary>
    /// Maps (x, y) to y * Width + x using a shift and a mask, which is why Width must be a power of
    /// two.
    /// </summary>
    public sealed class GridIndexerSquared2 : IGridIndexer2
    {
        public int Shift { get; private set; }
        public int Mod { get; private set; }

        private int _width;
        public int Width
        {
            get { return _width; }
            set
            {
                // The check runs before anything is assigned, so a rejected width leaves Width,
                // Shift and Mod unchanged.
                if (!Mathr.IsPowerOfTwo(value))
                    throw new NonPowerOfTwoException(value);

                _width = value;
                Shift = Mathr.Log2(_width);
                Mod = _width - 1;
            }
        }

        public GridIndexerSquared2(int width = 32)
        {
            Width = width;
        }

        //Returns one dimensional array index
        public int ToIndex(int x, int y)
        {
            // x is not range-checked. An x of Width or more spills into the next row, so with
            // width 32, (32, 0) gives the same index as (0, 1).
            return (y << Shift) + x;
        }

        //Returns one dimensional array index
        public int ToIndex(Point2 p)
        {
            return (p.y << Shift) + p.x;
        }

        //Gets one dimensional array index from non shifted parameters
        public void ToIndex(int x, int y, out int index)
        {
            index = (y << Shift) + x;
        }

        //Gets one dimensional array index from point
        public void ToIndex(Point2 p, out int index)
        {
            index = (p.y << Shift) + p.x;
        }

        //Returns point on x and y axises from one dimensional array index
        public Point2 FromIndex(int index)
        {
            // With width 32, Shift is 5 and Mod is 31, so index 67 gives x = 67 & 31 = 3 and y =
            // 67 >> 5 = 2.
            return new Point2(
                index & Mod,
                index >> Shift);
        }

        //Sets point on x axis and y axis by one dimensional array index
        public void FromIndex(int index, out Point2 point)
        {
            point.x = index & Mod;
            point.y = index >> Shift;
        }

        //Sets point on x axis and y axis by one dimensional array index
        public void FromIndex(int index, out int x, out int y)
        {
            x = index & Mod;
            y = index >> Shift;
        }

        //Returns x axis point from one dimensional array index
        public int XFromIndex(int index)
        {
            return index & Mod;
        }

        //Returns y axis point from one dimensional array index
        public int YFromIndex(int index)
        {
            return index >> Shift;
        }
    }
}
