/*
 * Unit tests for the grid, flood-fill, heap, stack and index-table collections, with no state
 * shared between tests. Grids are filled with values that encode their coordinates, so reads,
 * sub-grids and wrap-around shifts can be checked by value. Flood fills run over small walled
 * fields whose cell counts are worked out in comments. Heaps, stacks and tables are checked for
 * order, growth, removal, slot reuse and the exceptions they throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rapid;
using Rapid.Collections;
using Xunit;

namespace Game.Tests
{
    // Collections (003_Rapid).
    public class RapidCollectionsTests
    {
        /// <summary>
        /// Treats cells holding 0 as open, so walls set to 1 stop the fill.
        /// </summary>
        sealed class OpenCell : IEvaluator<int>
        {
            public bool Evaluate(int value) { return value == 0; }
        }

        [Fact]
        public void Grid_GetSetAndSubGrid()
        {
            var grid = new Grid2<int>(6, 5);
            // Each cell holds y * 10 + x, so a value names its own cell: 23 is (3, 2).
            for (int y = 0; y < grid.Height; y++)
                for (int x = 0; x < grid.Width; x++)
                    grid.Set(x, y, y * 10 + x);

            Assert.Equal(23, grid[new Point2(3, 2)]);
            // Indices are row-major over width 6: (3, 2) is 2 * 6 + 3 = 15.
            Assert.Equal(23, grid[grid.ToIndex(3, 2)]);
            Assert.Equal(new Point2(3, 2), grid.FromIndex(15));
            grid.BorderValue = -1;
            // x 6 is one past the last column, so GetSafe returns BorderValue.
            Assert.Equal(-1, grid.GetSafe(new Point2(6, 0)));
            // GetClamped pulls (9, 9) back to the last cell (5, 4), value 45; GetRepeated wraps x
            // -1 to 5, value 5.
            Assert.Equal(45, grid.GetClamped(9, 9));
            Assert.Equal(5, grid.GetRepeated(-1, 0));

            // Max is exclusive; a power-of-two area comes back as the shift-based grid.
            IGrid2<int> sub = grid.GetSubGrid(new Point2(1, 1), new Point2(5, 3));
            Assert.IsType<GridSquared2<int>>(sub);
            Assert.Equal(new Point2(4, 2), sub.Size);
            // The sub-grid from (1, 1) to (5, 3) is 4x2. Its (0, 0) is the parent's (1, 1), value
            // 11, and its (3, 1) is the parent's (4, 2), value 24.
            Assert.Equal(11, sub.Get(0, 0));
            Assert.Equal(24, sub.Get(3, 1));
            // A 3x3 area is not a power of two, so a plain Grid2 comes back; an area of zero width
            // gives null.
            Assert.IsType<Grid2<int>>(grid.GetSubGrid(new Point2(0, 0), new Point2(3, 3)));
            Assert.Null(grid.GetSubGrid(new Point2(2, 2), new Point2(2, 4)));
        }

        [Fact]
        public void Grid_ShiftLoopContentsWrapsRowsAndColumns()
        {
            var grid = new Grid2<int>(3, 2);
            grid.Set(0, 0, 1);
            grid.Set(2, 1, 9);
            // In the 3x2 grid, shifting by (1, 1) moves 1 from (0, 0) to (1, 1), and 9 wraps in
            // both axes from (2, 1) to (0, 0).
            grid.ShiftLoopContents(1, 1);
            Assert.Equal(1, grid.Get(1, 1));
            Assert.Equal(9, grid.Get(0, 0));
            // A zero component leaves that axis where it is.
            grid.ShiftLoopContents(0, 1);
            Assert.Equal(1, grid.Get(1, 0));
            Assert.Equal(9, grid.Get(0, 1));
            // Shifting -1 on x wraps the other way: 9 at (0, 1) goes to (2, 1).
            grid.ShiftLoopContents(-1, 0);
            Assert.Equal(1, grid.Get(0, 0));
            Assert.Equal(9, grid.Get(2, 1));
        }

        [Fact]
        public void GridSquared_RulesOfPowerOfTwoSize()
        {
            // 6 is not a power of two and gets its own exception type; a zero size throws a plain
            // Exception.
            Assert.Throws<NonPowerOfTwoException>(() => new GridSquared2<int>(6, 4));
            Assert.Throws<Exception>(() => new GridSquared2<int>(0, 4));

            var grid = new GridSquared2<int>(8, 4) { DefaultValue = 3 };
            // After Resize, cell (3, 3) reads the DefaultValue, 3.
            grid.Resize(4, 4);
            Assert.Equal(3, grid.Get(3, 3));
            grid.Set(3, 0, 7);
            // In the 4x4 grid, (-1, 4) wraps to (3, 0), where 7 was set.
            Assert.Equal(7, grid.GetRepeated(-1, 4));
        }

        [Fact]
        public void FloodFill_FillsInsideWallsOnly()
        {
            // A ring of walls (1) round a 3x3 room inside an 8x8 field.
            var grid = new GridSquared2<int>(8, 8);
            // The walls run along x and y 1 to 5 on the ring's edges: 16 cells round the 3x3 room
            // at 2 to 4.
            for (int i = 1; i <= 5; i++)
            {
                grid.Set(i, 1, 1); grid.Set(i, 5, 1);
                grid.Set(1, i, 1); grid.Set(5, i, 1);
            }
            var fill = new FloodFill2<int>(grid, new OpenCell());
            var filled = new List<Point2>();

            // Fill returns the number of cells filled and adds them to the list; the bounds it
            // tracks are inclusive.
            Assert.Equal(9, fill.Fill(new Point2(3, 3), false, filled));
            Assert.All(filled, p => Assert.True(p.x >= 2 && p.x <= 4 && p.y >= 2 && p.y <= 4));
            Assert.Equal(new Point2(2, 2), fill.MinFilledBound);
            Assert.Equal(new Point2(4, 4), fill.MaxFilledBound);
            Assert.True(fill.InsideFilledArea(new Point2(4, 2)));
            Assert.False(fill.InsideFilledArea(new Point2(1, 1)));

            // Outside the ring: 64 cells - 16 walls - 9 room cells.
            filled.Clear();
            Assert.Equal(39, fill.Fill(new Point2(0, 7), false, filled));
            // (8, 0) is outside the 8x8 grid, so nothing is filled.
            Assert.Equal(0, fill.Fill(new Point2(8, 0), false, filled));

            // With the ring's corner (5, 5) open, the room touches it, and so the field, only by a corner.
            grid.Set(5, 5, 0);
            Assert.Equal(9, fill.Fill(new Point2(3, 3), false, filled));
            // With the flag set, diagonal neighbours count, so the fill leaks through the corner
            // and covers 64 cells minus the 15 remaining walls: 49.
            Assert.Equal(49, fill.Fill(new Point2(3, 3), true, filled));
        }

        [Fact]
        public void FloodFill_StepFillsOneCellACall()
        {
            var grid = new Grid2<int>(4, 3);
            // Column 2 is a wall, leaving a 2x3 open block of 6 cells to its left.
            grid.Set(2, 0, 1); grid.Set(2, 1, 1); grid.Set(2, 2, 1);
            // The default evaluator takes the cells holding default(int), 0.
            var fill = new FloodFill2<int>(grid);
            // Initialize takes the start cell; Step then visits one cell per call and returns
            // false when none are left.
            Assert.True(fill.Initialize(new Point2(0, 0)));
            int steps = 0;
            while (fill.Step())
            {
                Assert.True(fill.Current.x < 2);
                steps++;
            }
            Assert.Equal(6, steps);
        }

        [Fact]
        public void BinaryHeap_PopsInAscendingOrder()
        {
            var values = new[] { 14, 3, 8, 1, 20, 9, 2, 17, 5, 11, 6, 1 };
            var heap = new BinaryHeap<int>();
            foreach (var v in values)
                heap.Push(v);

            Assert.Equal(values.Length, heap.Count);
            Assert.Equal(1, heap.Front);
            // PopAllCopy returns the elements sorted without emptying the heap, as the unchanged
            // Count shows; the duplicate 1 appears twice.
            Assert.Equal(values.OrderBy(v => v).ToArray(), heap.PopAllCopy());
            Assert.Equal(values.Length, heap.Count);
            // PopAll empties the heap, and after that Front returns default(int), 0.
            Assert.Equal(values.OrderBy(v => v), heap.PopAll().ToArray());
            Assert.True(heap.IsEmpty);
            Assert.Equal(0, heap.Front);
        }

        [Fact]
        public void BinaryHeap_ResortOrdersAddedElements()
        {
            // Elements go in with Add and Resort is called before popping; the five elements
            // exceed the initial capacity of 4.
            var heap = new BinaryHeap<int>(4);
            foreach (var v in new[] { 9, 4, 7, 1, 6 })
                heap.Add(v);
            heap.Resort();
            Assert.Equal(new[] { 1, 4, 6, 7, 9 }, heap.PopAll().ToArray());
        }

        /// <summary>
        /// A heap element whose key can be changed while it sits in the heap.
        /// </summary>
        sealed class Job : IComparable<Job>
        {
            public int Key;
            public int CompareTo(Job other) { return Key.CompareTo(other.Key); }
        }

        [Fact]
        public void BinaryHeap_FindsRemovesAndUpdatesElements()
        {
            var heap = new BinaryHeap<int>();
            foreach (var v in new[] { 5, 3, 8, 1, 9, 2 })
                heap.Push(v);
            Assert.True(heap.Contains(8));
            Assert.Equal(-1, heap.IndexOf(4));
            heap.Push(7);
            // Remove reports whether the element was found; PopRemove returns the element it
            // removed.
            Assert.True(heap.Remove(3));
            Assert.Equal(9, heap.PopRemove(9));
            Assert.Equal(new[] { 1, 2, 5, 7, 8 }, heap.PopAll().ToArray());

            // Keys lowered in place are moved toward the front, the last element included.
            var jobs = new BinaryHeap<Job>();
            var a = new Job { Key = 4 };
            var b = new Job { Key = 6 };
            var c = new Job { Key = 8 };
            jobs.Push(a); jobs.Push(b); jobs.Push(c);
            // c was pushed last; after its key is lowered in place, UpdateElement moves it to the
            // front.
            c.Key = 1;
            jobs.UpdateElement(c);
            Assert.Same(c, jobs.Front);
            b.Key = 0;
            // UpdateAt does the same by index, found here with IndexOf.
            jobs.UpdateAt(jobs.IndexOf(b));
            Assert.Same(b, jobs.Front);
            Assert.Equal(new[] { 0, 1, 4 }, jobs.PopAll().Select(j => j.Key).ToArray());
        }

        [Fact]
        public void StackList_LastInFirstOutAndGrowth()
        {
            var stack = new StackList<string>(2);
            // The third push grows the capacity from 2 to 4.
            stack.Push("a"); stack.Push("b"); stack.Push("c");
            Assert.Equal(4, stack.Capacity);
            // Front is the last element pushed and Back the first. Indices count from the bottom,
            // so Pop(1) takes b.
            Assert.Equal("c", stack.Front);
            Assert.Equal("a", stack.Back);

            Assert.Equal("b", stack.Pop(1));
            Assert.Equal(2, stack.Count);
            Assert.Equal("c", stack[1]);
            // After Pop(1) the stack holds a and c; inserting at 0 puts z under a.
            stack.Insert(0, "z");
            Assert.Equal(0, stack.IndexOf("z"));
            Assert.True(stack.Remove("a"));
            // With a removed, only z and c are left. Popping them empties the stack, and popping,
            // at the top or at an index, then throws.
            Assert.Equal("c", stack.Pop());
            Assert.Equal("z", stack.Pop());
            Assert.Throws<Exception>(() => stack.Pop());
            Assert.Throws<Exception>(() => stack.Pop(0));
        }

        [Fact]
        public void IndexTable_ReusesFreedSlots()
        {
            var table = new IndexTable<string>(3);
            // Slots are handed out from the top: 2, then 1.
            int a = table.Push("a");
            int b = table.Push("b");
            Assert.Equal(2, a);
            Assert.Equal(1, b);
            Assert.Equal(2, table.Count);
            Assert.Equal(b, table.IndexOf("b"));
            Assert.Contains("a", table);

            Assert.True(table.Remove("a"));
            Assert.DoesNotContain("a", table);
            Assert.False(table.Remove("a"));
            // The slot freed by a is reused by c.
            Assert.Equal(a, table.Push("c"));

            // d takes slot 0, filling all 3 slots, so e cannot be pushed.
            table.Push("d");
            Assert.Throws<Exception>(() => table.Push("e"));
            // 3 is past the last slot. RemoveAtChecked, unlike RemoveAt, also throws on a slot
            // that is already free.
            Assert.Throws<IndexOutOfRangeException>(() => table.RemoveAt(3));
            table.RemoveAt(b);
            Assert.Throws<ArgumentException>(() => table.RemoveAtChecked(b));
        }
    }
}
