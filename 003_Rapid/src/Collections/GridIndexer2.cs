/*
 * Maps two-dimensional grid coordinates to one row-major array index and back: index = y * width +
 * x, x = index % width, y = index / width. Create picks GridIndexerSquared2 for power-of-two
 * widths and this general class otherwise, returning either as IGridIndexer2.
 */
namespace Rapid.Collections
{
    /*
     *    +x
     *   /
     *  o - +y
     */

    public interface IGridIndexer2
    {
        int ToIndex(int x, int y);
        int ToIndex(Point2 p);
        void ToIndex(int x, int y, out int index);
        void ToIndex(Point2 p, out int index);
        Point2 FromIndex(int index);
        void FromIndex(int index, out Point2 point);
        void FromIndex(int index, out int x, out int y);
        int XFromIndex(int index);
        int YFromIndex(int index);
    }

    public sealed class GridIndexer2 : IGridIndexer2
    {
        public static IGridIndexer2 Create(int width)
        {
            if (Mathr.IsPowerOfTwo(width))
                return new GridIndexerSquared2(width);
            else return new GridIndexer2(width);
        }

        /// <summary>
        /// Changing Width after indices were computed remaps them: index 23 is (3,2) at width 10
        /// but (3,4) at width 5.
        /// </summary>
        public int Width { get { return _width; } set { _width = value; } }

        private int _width = 1;

        public GridIndexer2(int width = 10)
        {
            _width = width;
        }

        
        public int ToIndex(int x, int y)
        {
            // x is not checked against the width, so an out-of-row x spills into the next row:
            // with width 10, (12,0) gives 12, which FromIndex returns as (2,1).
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

        public Point2 FromIndex(int index)
        {
            // A width of zero makes the modulo and division throw DivideByZeroException.
            return new Point2(index%_width,index/_width);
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

        public int XFromIndex(int index)
        {
            return index % _width;
        }

        public int YFromIndex(int index)
        {
            return index / _width;
        }
    }
}
