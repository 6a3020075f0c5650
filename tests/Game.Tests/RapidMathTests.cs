/*
 * Checks the fixed-point number types and the integer grid helpers against exact values or
 * double-precision references. The flong and fint tests cover arithmetic, square root, table-based
 * trigonometry, floor and fraction rules, and a fixed-point line stepper that is matched step for
 * step with the float one. The grid tests cover step directions, normals, ray segments, nearest
 * neighbours, masks, anchors and loop timers. Every test builds its own values and no field is
 * shared, so the tests can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rapid;
using Xunit;

namespace Game.Tests
{
    // Fixed-point maths and integer grid geometry (003_Rapid).
    public class RapidMathTests
    {
        [Fact]
        public void FixedPoint_ArithmeticSqrtAndTrig()
        {
            flong a = flong.FromDouble(1.5);
            flong b = flong.FromDouble(2.25);
            // 1.5 and 2.25 are exact in binary and their product 3.375 is 27/8, which the 12
            // fraction bits hold exactly, so an exact comparison on the double is allowed here.
            Assert.Equal(3.375, (a * b).DoubleValue);
            Assert.Equal(3.5, (flong.FromWholeNumber(7) / 2).DoubleValue);
            // The precision argument 3 rounds both sides to three decimals, so rounding in the
            // lowest fraction bits of Sqrt is tolerated.
            Assert.Equal(4.0, flong.Sqrt(16).DoubleValue, 3);
            // Sin at PiOver2 and Cos at zero are compared exactly, while Cos at PiOver2 below is
            // allowed an error of 0.005.
            Assert.Equal(1.0, flong.Sin(flong.PiOver2).DoubleValue);
            Assert.Equal(1.0, flong.Cos(flong.Zero).DoubleValue);
            // The table is interpolated between whole degrees, also in the mirrored quadrants.
            Assert.Equal(Math.Sin(0.5), flong.Sin(flong.FromDouble(0.5)).DoubleValue, 0.005);
            // 0.55 rad is about 31.5 degrees, another angle between whole degrees.
            Assert.Equal(Math.Sin(0.55), flong.Sin(flong.FromDouble(0.55)).DoubleValue, 0.005);
            Assert.Equal(Math.Cos(0.5), flong.Cos(flong.FromDouble(0.5)).DoubleValue, 0.005);
            // Tan at 0.5 rad, about 0.546, must stay within the same 0.005 as Sin and Cos.
            Assert.Equal(Math.Tan(0.5), flong.Tan(flong.FromDouble(0.5)).DoubleValue, 0.005);
            Assert.Equal(0.0, flong.Cos(flong.PiOver2).DoubleValue, 0.005);
            // Asin and Atan2 are held to a tighter 0.001, and Atan2(1, 1) must give pi/4, about
            // 0.7854.
            Assert.Equal(Math.Asin(0.5), flong.Asin(flong.Half).DoubleValue, 0.001);
            Assert.Equal(Math.PI / 4, flong.Atan2(flong.One, flong.One).DoubleValue, 0.001);

            // fint shares flong's 12-bit scale, so raw values carry over unchanged.
            Assert.Equal(flong.Half.raw, fint.Half.raw);
            // The points (1,1) and (4,5) form a 3-4-5 triangle, as does the vector (3, 4) below,
            // so both lengths must come out at 5.
            Assert.Equal(5, Point2.EuclideanDistanceFixed(new Point2(1, 1), new Point2(4, 5)).IntValue);
            Assert.Equal(5, new FVector2(3, 4).Magnitude.IntValue);
            // The fint values are built from flong raw values, which relies on the shared scale,
            // and Sin at PiOver2 must then be exactly 1 as it is for flong.
            Assert.Equal(1.0, fint.Sin(new fint(flong.PiOver2.raw)).FloatValue);
            Assert.Equal(Math.Cos(0.5), fint.Cos(new fint(flong.FromDouble(0.5).raw)).FloatValue, 0.005);
            Assert.Equal(Math.PI / 4, fint.Atan2(fint.One, fint.One).FloatValue, 0.001);
            // Right and Up are at a right angle, so Angle must be within 0.01 of pi/2 either way.
            Assert.InRange(FVector2.Angle(FVector2.Right, FVector2.Up).FloatValue, Math.PI / 2 - 0.01, Math.PI / 2 + 0.01);
            // 2 * 3 + 1 = 7, with plain int operands mixed into fint arithmetic.
            Assert.Equal(7, (fint.FromWholeNumber(2) * 3 + fint.One).IntValue);
        }

        [Fact]
        public void FixedPoint_FractionFloorAndParts()
        {
            Assert.Equal(0.5, flong.FromDouble(2.5).Fraction.DoubleValue);
            // Fraction counts up from the floor: -2.25 has floor -3, so its fraction is -2.25 -
            // (-3) = 0.75, not 0.25.
            Assert.Equal(0.75, flong.FromDouble(-2.25).Fraction.DoubleValue);
            // Floor rounds towards negative infinity: -0.5 gives -1, a whole -2 stays -2, and -2.5
            // gives -3.
            Assert.Equal(-1, flong.FloorInt(flong.FromDouble(-0.5)));
            Assert.Equal(-2.0, flong.Floor(flong.FromWholeNumber(-2)).DoubleValue);
            Assert.Equal(-3.0, flong.Floor(flong.FromDouble(-2.5)).DoubleValue);
            // The fraction in thousandths, as the (preDecimal, postDecimal) constructor takes it.
            Assert.Equal(500, flong.FromDouble(2.5).PostDecimal);
            long pre;
            int post;
            // Parts is the inverse of the (preDecimal, postDecimal) constructor: 3 and 250
            // thousandths, which is 3.25, come back as 3 and 250.
            new flong(3L, 250).Parts(out pre, out post);
            Assert.Equal(3L, pre);
            Assert.Equal(250, post);
        }

        [Fact]
        public void FixedPoint_LineStepperWalksLikeTheFloatOne()
        {
            var fixedStepper = new LineStepperFixed2();
            // Both steppers walk the same line, from (0,0) to (4,2).
            fixedStepper.InitializeLine(new FVector2(0, 0), new FVector2(4, 2));
            var floatStepper = new LineStepper2();
            floatStepper.InitializeLine(0, 0, 4, 2);

            var walked = new List<Point2>();
            // Each fixed step must be matched by a float step to the same cell, and afterwards the
            // float stepper must be finished too, so both walks have the same length.
            while (fixedStepper.Step())
            {
                Assert.True(floatStepper.Step());
                Assert.Equal(floatStepper.Current, fixedStepper.Current);
                walked.Add(fixedStepper.Current);
            }
            Assert.False(floatStepper.Step());
            // The start cell (0,0) is never reported by Step, while the end cell (4,2) is the last
            // cell walked.
            Assert.Equal(new[] { new Point2(1, 0), new Point2(2, 1), new Point2(3, 1), new Point2(4, 2) }, walked);
        }

        [Fact]
        public void FixedPoint_ErrorPaths()
        {
            // A negative square root and an Asin argument outside -1..1 throw ArithmeticException,
            // and division by zero throws DivideByZeroException for both types.
            Assert.Throws<ArithmeticException>(() => flong.Sqrt(flong.OneMinus));
            Assert.Throws<ArithmeticException>(() => flong.Asin(flong.Two));
            Assert.Throws<DivideByZeroException>(() => flong.One / flong.Zero);
            Assert.Throws<DivideByZeroException>(() => fint.One / fint.Zero);
            // Atan2(0, 0) has no defined angle, but it returns Zero rather than throwing.
            Assert.Equal(flong.Zero, flong.Atan2(flong.Zero, flong.Zero));
        }

        [Theory]
        [InlineData(0, 1, StepDirection2.North)]
        [InlineData(1, 1, StepDirection2.NorthEast)]
        [InlineData(1, 0, StepDirection2.East)]
        [InlineData(1, -1, StepDirection2.SouthEast)]
        [InlineData(0, -1, StepDirection2.South)]
        [InlineData(-1, -1, StepDirection2.SouthWest)]
        [InlineData(-1, 0, StepDirection2.West)]
        [InlineData(-1, 1, StepDirection2.NorthWest)]
        [InlineData(0, 0, StepDirection2.NoDirection)]
        public void Grid_StepDirectionsRoundTrip(int x, int y, StepDirection2 direction)
        {
            // The unit offset is scaled by 5 and by 3, which shows that ToStepDirection uses only
            // the signs of the components and ignores their length.
            Assert.Equal(direction, new Point2(x * 5, y * 5).ToStepDirection());
            Assert.Equal(direction, new Short2((short)(x * 3), (short)(y * 3)).ToStepDirection());
            // GetDirection is the inverse and gives back the unit offset.
            Assert.Equal(new Point2(x, y), direction.GetDirection());
            // Straight steps are those with a zero axis, so NoDirection also counts as straight.
            Assert.Equal(x == 0 || y == 0, direction.IsStraightStep());

            var p = new Point2(10, 10);
            // Step moves the point by the direction's unit offset; with NoDirection it stays at
            // (10,10).
            p.Step(direction);
            Assert.Equal(new Point2(10 + x, 10 + y), p);
            var s = new Short2((short)10, (short)10);
            s.Step(direction);
            Assert.Equal(new Short2((short)(10 + x), (short)(10 + y)), s);

            // FromDirection turns the offset into an anchor whose GetDirection gives the same
            // offset back.
            Assert.Equal(AnchorHelper.FromDirection(new Point2(x, y)).GetDirection(), new Point2(x, y));
        }

        [Theory]
        [InlineData(5, 0, 1, 0)]
        [InlineData(0, -7, 0, -1)]
        [InlineData(3, -5, 1, -1)]
        public void Grid_NormalKeepsZeroAxes(int x, int y, int nx, int ny)
        {
            // Normal reduces each component to its sign: 5 gives 1, -7 gives -1, and 0 stays 0.
            Assert.Equal(new Point2(nx, ny), new Point2(x, y).Normal);
            Assert.Equal(new Short2((short)nx, (short)ny), new Short2((short)x, (short)y).Normal);

            // VectorNormal points the same way at unit length: 0.7071 on each axis of a diagonal.
            Point2.VectorNormal(new Point2(x, y), out float px, out float py);
            Short2.VectorNormal(new Short2((short)x, (short)y), out float sx, out float sy);
            // A diagonal such as (3, -5) normalises to plus or minus 1/sqrt(2) on each axis, while
            // a straight one gets 1 on its axis.
            float unit = nx != 0 && ny != 0 ? 0.70710678f : 1f;
            Assert.Equal(nx * unit, px, 5);
            Assert.Equal(ny * unit, py, 5);
            Assert.Equal(nx * unit, sx, 5);
            Assert.Equal(ny * unit, sy, 5);
        }

        [Theory]
        [InlineData(5, 4)]
        [InlineData(8, 8)]
        [InlineData(6, 8)]
        [InlineData(13, 16)]
        public void Mathr_ClosestPowerOfTwoTakesTheNearerPower(int x, int expected)
        {
            // The nearer power wins. 5 is nearer 4. 6 is 2 from both 4 and 8, and the tie goes up
            // to 8. 13 is 3 from 16 but 5 from 8, so it gives 16. A power of two stays as it is.
            Assert.Equal(expected, Mathr.ClosestPowerOfTwo(x));
            Assert.Equal(expected, Mathr.ClosestPowerOfTwo((long)x));
            // The Point2 property applies the same rule to each component.
            Assert.Equal(new Point2(expected, expected), new Point2(x, x).ClosestPowerOfTwo);
        }

        [Fact]
        public void Mathr_CyclicalDifferencesAndLerpTakeTheShorterWay()
        {
            // Byte differences wrap around at 256: 0 and 255 are 1 apart across the wrap, and 200
            // and 72 are 128 apart either way.
            Assert.Equal((byte)1, Mathr.DifferenceCyclical((byte)0, (byte)255));
            Assert.Equal((byte)128, Mathr.DifferenceCyclical((byte)200, (byte)72));

            // Within 0..360, 0 and 350 are 10 apart across 360, and 180 is the largest possible
            // difference. -350 lies outside the range and behaves as 10, so it is 20 from 350.
            Assert.Equal(10f, Mathr.DifferenceCyclical(0f, 350f, 0f, 360f));
            Assert.Equal(180f, Mathr.DifferenceCyclical(0f, 180f, 0f, 360f));
            Assert.Equal(20f, Mathr.DifferenceCyclical(-350f, 350f, 0f, 360f));
            // From 0 to 200 the direct way is 200 and the way across 360 is 160, so the result is
            // 160.
            Assert.Equal(160, flong.DifferenceCyclical(flong.Zero, flong.FromWholeNumber(200), flong.Zero, flong.FromWholeNumber(360)).IntValue);

            // Across the wrap of -180..180: 170 to -170 is 20 long, through 180.
            Assert.Equal(180f, Mathr.CircularLerp(0.5f, 170f, -170f, -180f, 180f));
            // Going halfway from -170 to 170 the short way crosses the wrap and lands on -180, the
            // lower end of the range, rather than 180; the flong overload must agree on both
            // cases.
            Assert.Equal(-180f, Mathr.CircularLerp(0.5f, -170f, 170f, -180f, 180f));
            flong f180 = flong.FromWholeNumber(180), f170 = flong.FromWholeNumber(170);
            Assert.Equal(180, flong.CircularLerp(flong.Half, f170, -f170, -f180, f180).IntValue);
            Assert.Equal(-180, flong.CircularLerp(flong.Half, -f170, f170, -f180, f180).IntValue);
        }

        [Fact]
        public void Mathr_CeilAndSnapToWholeSteps()
        {
            // Zero must stay 0 for both float and double rather than round up to 1.
            Assert.Equal(0, Mathr.CeilInt(0f));
            Assert.Equal(0f, Mathr.Ceil(0f));
            Assert.Equal(0, Mathr.CeilInt(0d));
            Assert.Equal(0d, Mathr.Ceil(0d));
            // 0.5 rounds up to 1, and -1.5 rounds up towards zero to -1.
            Assert.Equal(1, Mathr.CeilInt(0.5f));
            Assert.Equal(-1, Mathr.CeilInt(-1.5d));

            // Snap goes to the nearest multiple of the step: 9 goes to 10, 7 goes to 5, and -8
            // goes to -10, because -10 is 2 away and -5 is 3 away.
            Assert.Equal(10, Mathr.Snap(9, 5));
            Assert.Equal(-10, Mathr.Snap(-8, 5));
            Assert.Equal(5, Mathr.Snap(7, 5));
        }

        [Fact]
        public void Grid_GrowingSquareCoversEachRingCellOnce()
        {
            // With size 3 the segments must cover the 7 by 7 square from -3 to 3.
            var segments = RaySegment2.GrowingSquare(0, 3);
            var cells = new List<Point2>();
            // Each segment covers GetPoint(0) through GetPoint(Distance), but a NoDirection
            // segment is a single cell, so only its index 0 is taken.
            foreach (var segment in segments)
                for (int i = 0; i <= segment.Distance && !(segment.Direction == StepDirection2.NoDirection && i > 0); i++)
                    cells.Add(segment.GetPoint(i));

            // No duplicates, together with all 49 cells of the square being present, means each
            // cell of the square appears exactly once.
            Assert.Equal(cells.Count, cells.Distinct().Count());
            for (int y = -3; y <= 3; y++)
                for (int x = -3; x <= 3; x++)
                    Assert.Contains(new Point2(x, y), cells);
            // A square of size 0 is the origin alone.
            Assert.Equal(1, RaySegment2.GrowingSquare(0, 0, new RaySegment2[4]));
        }

        [Fact]
        public void Grid_RaySegmentStepperEndsAtEnd()
        {
            // From (2,3), four SouthWest steps of (-1,-1) each end at (-2,-1).
            var segment = new RaySegment2(new Point2(2, 3), StepDirection2.SouthWest, 4);
            Assert.Equal(new Point2(-2, -1), segment.End);
            var stepper = segment.CreateStepper();
            int steps = 0;
            // The stepper does not report the start cell: the n-th Step gives GetPoint(n), and
            // Step returns false after Distance steps.
            while (stepper.Step())
                Assert.Equal(segment.GetPoint(++steps), stepper.Current);
            Assert.Equal(4, steps);
        }

        [Fact]
        public void Grid_RaySegmentBetweenPointsAndMaskIndex()
        {
            // A diagonal step counts once: the ray to (3, 3) is three steps long.
            var segment = new RaySegment2(new Point2(0, 0), new Point2(3, 3));
            Assert.Equal(3, segment.Distance);
            Assert.Equal(new Point2(3, 3), segment.End);

            // ToFlag turns a bit index into a flag and ToIndex reads the index back; ToFlag64 does
            // the same with 64-bit flags, where index 40 lies beyond 32 bits.
            Assert.Equal(3, Mask.ToIndex(Mask.ToFlag(3)));
            Assert.Equal(40L, Mask.ToIndex(Mask.ToFlag64(40)));
        }

        [Theory]
        [InlineData(2.9f, 3.6f, 3, 3)]
        [InlineData(2.1f, 3.4f, 1, 3)]
        [InlineData(2.6f, 3.05f, 2, 2)]
        [InlineData(2.45f, 3.95f, 2, 4)]
        public void Grid_NearestNeighborIsAcrossTheNearestEdge(float posX, float posY, int x, int y)
        {
            // Cell (2,3) spans x from 2 to 3 and y from 3 to 4. At (2.9, 3.6) the right edge is
            // 0.1 away, giving (3,3). At (2.6, 3.05) the bottom edge is 0.05 away, giving (2,2).
            Assert.Equal(new Point2(x, y), new Point2(2, 3).NearestNeighbor(posX, posY));
            Assert.Equal(new Short2((short)x, (short)y), new Short2((short)2, (short)3).NearestNeighbor(posX, posY));
        }

        [Fact]
        public void Grid_NeighborsAndBoxes()
        {
            var p = new Point2(0, 0);
            // Parallel gives the 4 edge neighbours, and All gives all 8 including the diagonals.
            Assert.Equal(4, p.Neighbors(NeighborsType2.Parallel).Count());
            Assert.Equal(8, p.Neighbors(NeighborsType2.All).Count());
            // (3,-3) has equal absolute offsets, so it lies on a diagonal from the origin.
            Assert.Equal(NeighborsType2.Diagonal, p.Allignment(new Point2(3, -3)));

            // Negative sizes are reordered so Min stays below Max.
            var box = new PointRect3(0, 0, 0, 4, -2, 2);
            // The y size of -2 spans y from -2 to 0, so Min y is -2, and the box holds 4 * 2 * 2 =
            // 16 cells.
            Assert.Equal(new Point3(0, -2, 0), box.Min);
            Assert.Equal(16, box.CellCapacity);
        }

        [Theory]
        [InlineData(RectangleAnchor2.Left, RectangleAnchor2.Top, RectangleAnchor2.TopLeft)]
        [InlineData(RectangleAnchor2.TopLeft, RectangleAnchor2.BottomRight, RectangleAnchor2.TopLeft)]
        [InlineData(RectangleAnchor2.None, RectangleAnchor2.Bottom, RectangleAnchor2.Bottom)]
        [InlineData(RectangleAnchor2.Center, RectangleAnchor2.BottomRight, RectangleAnchor2.BottomRight)]
        public void Anchor_CombinePerAxis(RectangleAnchor2 a, RectangleAnchor2 b, RectangleAnchor2 expected)
        {
            // Each axis comes from the first anchor where it sets one and from the second
            // otherwise: Left with Top gives TopLeft, TopLeft keeps both its axes against
            // BottomRight, and None and Center yield to the second anchor.
            Assert.Equal(expected, AnchorHelper.Combine(a, b));
        }

        [Fact]
        public void Mask_LowestDepthPrefersSignedAndNarrow()
        {
            // Of two depths, Signed8 is chosen over Unsigned16, and Unsigned16 over Unsigned32.
            // From a value, -200 needs a signed 16-bit depth, while 200 still fits an unsigned
            // byte.
            Assert.Equal(BitDepth.Signed8, Mask.LowestPossibleDepth(BitDepth.Unsigned16, BitDepth.Signed8));
            Assert.Equal(BitDepth.Unsigned16, Mask.LowestPossibleDepth(BitDepth.Unsigned16, BitDepth.Unsigned32));
            Assert.Equal(BitDepth.Signed16, Mask.LowestPossibleDepth(-200));
            Assert.Equal(BitDepth.Unsigned8, Mask.LowestPossibleDepth(200));
        }

        [Theory]
        [InlineData(LoopMode.Loop, 1.2f, 0.2f, true)]
        [InlineData(LoopMode.Reverse, -0.2f, 0.8f, false)]
        public void Mathr_LoopWrapsTimer(LoopMode mode, float timer, float expected, bool direction)
        {
            // forward starts as the opposite of the expected direction, so each case shows Loop
            // setting it. In Loop mode, 1.2 wraps to 0.2 and forward becomes true. In Reverse
            // mode, -0.2 wraps to 0.8 and forward becomes false. Loop returns true in both cases.
            bool forward = !direction;
            Assert.True(mode.Loop(ref timer, ref forward, 0f, 1f));
            Assert.Equal(expected, timer, 4);
            Assert.Equal(direction, forward);
        }
    }
}
