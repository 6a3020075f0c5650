/*
 * Checks Rapid's scalar and angle helpers, the delta smoothing filter of a Clock, the List8
 * collection, length-based searches on Short2 and Point2, and sampling in a TimeStateBuffer. Each
 * test builds its own inputs, so no test depends on another. The Stamps subclass drives the buffer
 * through its protected Shift and TimeStamps and stubs out serialization.
 */
using System;
using System.IO;
using System.Linq;
using Rapid;
using Rapid.Collections;
using Xunit;

namespace Game.Tests
{
    // Mathr seeking, Radians/Degrees, SmoothingFilter; List8, TimeStateBuffer; Short2/Point2 searches (003_Rapid).
    public class Rapid003MoreTests
    {
        /// <summary>
        /// Cases: 0 moves 0.4 toward 1 and is not there yet; 0.8 would overshoot to 1.2, so it
        /// stops at 1 and reports reached; 2 moves down to 1.6; a value already at the target
        /// reports reached.
        /// </summary>
        [Theory]
        [InlineData(0f, 1f, 0.4f, 0.4f, false)]
        [InlineData(0.8f, 1f, 0.4f, 1f, true)]
        [InlineData(2f, 1f, 0.4f, 1.6f, false)]
        [InlineData(1f, 1f, 0.4f, 1f, true)]
        public void Mathr_SeekLinearStopsAtTheTarget(float input, float target, float speed, float expected, bool reached)
        {
            Assert.Equal(reached, Mathr.SeekLinear(ref input, target, speed));
            Assert.Equal(expected, input, 5);
            // TendTo is expected to move a quarter of the remaining distance: 10 + (0 − 10) × 0.25
            // = 7.5.
            Assert.Equal(7.5f, Mathr.TendTo(10f, 0f, 0.25f));
        }

        [Fact]
        public void Mathr_RandomNumberGeneratorIsSetOnEveryThread()
        {
            Assert.NotNull(Mathr.RandomNumberGenerator);
            System.Random other = null;
            // The lambda writes into the captured local, and Join makes the write visible before
            // the assert, so a null here means the fresh thread got no generator.
            var thread = new System.Threading.Thread(() => other = Mathr.RandomNumberGenerator);
            thread.Start();
            thread.Join();
            Assert.NotNull(other);
        }

        [Fact]
        public void Angles_DifferencesTakeTheShortWayRound()
        {
            // The direct difference is −6, but going round the short way through ±π covers only 2π
            // − 6 ≈ 0.283, with the sign showing the direction.
            Assert.Equal(2 * Math.PI - 6, Radians.Difference(3f, -3f), 4);
            Assert.Equal(-(2 * Math.PI - 6), Radians.Difference(-3f, 3f), 4);
            Assert.Equal(20f, Degrees.Difference(350f, 10f), 4);
            // Wrap keeps angles around zero (270 becomes −90), while WrapAbs maps into the
            // positive range (−90 becomes 270).
            Assert.Equal(-90f, Degrees.Wrap(270f));
            Assert.Equal(270f, (-90f).WrapAbs());
            // ToPercent turns degrees into a share of a full turn: 90 / 360 = 0.25.
            Assert.Equal(0.25f, 90f * Degrees.ToPercent, 5);
        }

        [Fact]
        public void SmoothingFilter_ClockDeltasSettleAndASpikeIsRejected()
        {
            SmoothingFilter filter = new Clock(true, false).DeltaSmoothing;
            for (int i = 0; i < 60; i++) filter.Push(0.02f);
            Assert.Equal(0.02f, filter.Smoothed, 3);
            // A one-frame hitch ten times the frame only leaks in through the drift share.
            filter.Push(0.2f);
            // The 0.2 spike must not pull the smoothed value above 0.06.
            Assert.InRange(filter.Smoothed, 0.02f, 0.06f);
            for (int i = 0; i < 60; i++) filter.Push(0.02f);
            Assert.Equal(0.02f, filter.Smoothed, 3);
        }

        [Fact]
        public void List8_AddInsertRemoveAndLimit()
        {
            // The constructor argument does not stop a third element from being added.
            var list = new List8<int>(2) { 1, 2, 3 };
            list.Insert(1, 9);
            Assert.Equal(new[] { 1, 9, 2, 3 }, list.ToArray());
            // Remove takes the value 2, not the index, leaving 1, 9, 3 before RemoveAt(0).
            Assert.True(list.Remove(2));
            list.RemoveAt(0);
            Assert.Equal(new[] { 9, 3 }, list.ToArray());
            Assert.Equal(1, list.FindIndex(3));
            Assert.Equal(-1, list.IndexOf(7));
            // A missing value gives −1 from IndexOf but throws from FindIndex.
            Assert.Throws<Exception>(() => list.FindIndex(7));
            Assert.Throws<IndexOutOfRangeException>(() => list.RemoveAt(5));
            var full = new List8<int>(Enumerable.Range(0, 255));
            Assert.Equal(255, full.Count);
            // A list of 255 elements rejects one more.
            Assert.Throws<Exception>(() => full.Add(1));
        }

        [Fact]
        public void Short2_Point2_SmallestAndBiggestOfPoints()
        {
            // Squared lengths are 25, 5 and 50, so smallest and min are (1, 2) and max is (−5, 5):
            // points are ranked by length, not per component.
            var shorts = new ArraySegment<Short2>(new[] { new Short2((short)3, (short)-4), new Short2((short)1, (short)2), new Short2((short)-5, (short)5) });
            Short2 min, max;
            Short2.GetMinMax(shorts, out min, out max);
            Assert.Equal(new[] { new Short2((short)1, (short)2), new Short2((short)1, (short)2), new Short2((short)-5, (short)5) }, new[] { Short2.GetSmallest(shorts), min, max });
            var points = new ArraySegment<Point2>(new[] { new Point2(3, -4), new Point2(1, 2), new Point2(-5, 5) });
            Point2 pmin, pmax;
            Point2.GetMinMax(points, out pmin, out pmax);
            Assert.Equal(new[] { new Point2(1, 2), new Point2(1, 2), new Point2(-5, 5) }, new[] { Point2.GetSmallest(points), pmin, pmax });
            Assert.Equal(Point2.Zero, Point2.GetBiggest(new ArraySegment<Point2>(new[] { Point2.Zero })));
        }

        [Fact]
        public void Short2_Point2_SingleStepToIsTrueOnlyAtTheTarget()
        {
            // Towards (2, 1) x moves twice, then y: x matches on the second step, y only on the third.
            var p = Point2.Zero;
            var s = Short2.Zero;
            var target = new Point2(2, 1);
            var shortTarget = new Short2((short)2, (short)1);
            // Array elements are evaluated left to right, so the three results match steps one,
            // two and three on the same local p.
            Assert.Equal(new[] { false, false, true }, new[] { p.SingleStepTo(target), p.SingleStepTo(target), p.SingleStepTo(target) });
            Assert.Equal(new[] { false, false, true }, new[] { s.SingleStepTo(shortTarget), s.SingleStepTo(shortTarget), s.SingleStepTo(shortTarget) });
            // SingleStepTo changes the variable in place, so p has walked to the target.
            Assert.Equal(target, p);
        }

        /// <summary>
        /// Push shifts the stamps by one before writing slot 0, so index 0 always holds the newest
        /// stamp and the oldest falls off the end.
        /// </summary>
        sealed class Stamps : TimeStateBuffer
        {
            public Stamps(int size) : base(size) { }
            public void Push(double stamp) { Shift(1); TimeStamps[0] = stamp; }
            public override int Serialize(byte[] data) { throw new NotSupportedException(); }
            public override int Serialize(Stream stream) { throw new NotSupportedException(); }
            public override void Deserialize(byte[] data) { throw new NotSupportedException(); }
            public override void Deserialize(Stream stream) { throw new NotSupportedException(); }
            public override void WriteBytes(BinaryWriter writer) { throw new NotSupportedException(); }
            public override void ReadBytes(BinaryReader reader) { throw new NotSupportedException(); }
        }

        [Fact]
        public void TimeStateBuffer_KeepsTheNewestStampsAndSamplesBetweenThem()
        {
            var buffer = new Stamps(3);
            // With three slots, pushing 1 to 4 drops stamp 1.
            for (int t = 1; t <= 4; t++) buffer.Push(t);
            Assert.Equal(new[] { 4.0, 3.0, 2.0 }, buffer.TimeStamps);
            Assert.Equal(3, buffer.StateCount);
            Assert.Equal(2.0, buffer.OldestStamp());
            // 3.2 lies between stamps 3 and 4, and index 1 (stamp 3) is the one returned.
            Assert.Equal(1, buffer.Sample(3.2));
            int past, future;
            buffer.Sample(3.5, out past, out future);
            // For 3.5, past is index 1 (stamp 3) and future is index 0 (stamp 4).
            Assert.Equal(new[] { 1, 0 }, new[] { past, future });
            Assert.Throws<IndexOutOfRangeException>(() => buffer.GetTimeStamp(3));
            // A buffer of 300 slots reports the Short size limit.
            Assert.Equal(BufferSizeLimit.Short, new Stamps(300).Limit);
        }
    }
}
