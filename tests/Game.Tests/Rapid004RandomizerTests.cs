/*
 * Tests the weighted, rebalancing index picker and the draw-without-repeat lottery. FixedRolls
 * replaces the number generator with queued rolls and records each requested range, so every draw
 * can be traced exactly. The real generator is seeded for the statistical checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rapid.Collections;
using Xunit;

namespace Game.Tests
{
    // Randomizers: RandomizerBalanced, RandomizerLottery, UnityRandomizer (004_Rapid).
    [Collection("Engine")]
    public class Rapid004RandomizerTests
    {
        /// <summary>
        /// Range(int) pops the next queued roll and logs "min..max"; each draw needs exactly one
        /// queued roll. The float overload just returns min.
        /// </summary>
        class FixedRolls : IRandomNumberGenerator
        {
            public readonly Queue<int> Rolls = new Queue<int>();
            public readonly List<string> Calls = new List<string>();
            public int Seed { get; set; }
            public int Range(int min, int max) { Calls.Add(min + ".." + max); return Rolls.Dequeue(); }
            public float Range(float min, float max) { return min; }
        }

        [Fact]
        public void RandomizerBalanced_PicksByWeightThenLowersThePick()
        {
            var rolls = new FixedRolls();
            // Each index starts with chance 3; the tests below show this through GetChance and the
            // total of 9.
            var randomizer = new RandomizerBalanced(3, rolls);
            randomizer.SetChance(1, 0);
            randomizer.SetChance(2, 2);

            // Chances 3, 0, 2: rolls 0-2 land on index 0, 3-4 on index 2.
            rolls.Rolls.Enqueue(4);
            Assert.Equal(2, randomizer.GetRandomIndex());
            Assert.Equal("0..4", rolls.Calls[0]);
            // The picked index falls from 2 to −1 and each other index rises by one.
            Assert.Equal(new[] { 4, 1, -1 }, new[] { randomizer.GetChance(0), randomizer.GetChance(1), randomizer.GetChance(2) });

            rolls.Rolls.Enqueue(4);
            // Only positive chances count: 4 + 1 = 5, so the range is again 0..4, and roll 4 falls
            // past index 0's 0–3 onto index 1.
            Assert.Equal(1, randomizer.GetRandomIndex());
            Assert.Equal("0..4", rolls.Calls[1]);
        }

        [Fact]
        public void RandomizerBalanced_ChancesAtOrBelowZeroStayOutOfTheTotal()
        {
            var rolls = new FixedRolls();
            var randomizer = new RandomizerBalanced(3, rolls);
            // Chances 3, 3, -1 total 6; a chance below zero adds nothing blocked, unblocked or altered.
            randomizer.SetChance(2, -1);
            randomizer.SetBlocked(2, true);
            rolls.Rolls.Enqueue(5);
            Assert.Equal(1, randomizer.GetRandomIndex());

            // Now 4, 0, -1: total 4.
            randomizer.SetBlocked(2, false);
            randomizer.AlterOdds(1, -1);
            randomizer.SetChance(2, -3);
            rolls.Rolls.Enqueue(3);
            // The roll range always ends at the total minus one, here 0..3, and roll 3 still lies
            // within index 0's chance of 4.
            Assert.Equal(0, randomizer.GetRandomIndex());
            Assert.Equal(new[] { "0..5", "0..3" }, rolls.Calls);
        }

        [Fact]
        public void RandomizerBalanced_KeepsDrawsEven()
        {
            // A fixed seed makes the 400 draws the same on every run. With four equal chances each
            // index expects 100, checked within 70–130.
            UnityRandomizer.Current.Seed = 1234;
            var randomizer = new RandomizerBalanced(4, UnityRandomizer.Current);
            var draws = new List<int>();
            for (int i = 0; i < 400; i++) draws.Add(randomizer.GetRandomIndex());

            // From equal chances the first pick sits out the second draw.
            Assert.NotEqual(draws[0], draws[1]);
            Assert.All(Enumerable.Range(0, 4), index => Assert.InRange(draws.Count(d => d == index), 70, 130));
        }

        [Fact]
        public void RandomizerBalanced_BlockedIndexIsNeverDrawnAndAllBlockedGivesMinusOne()
        {
            var randomizer = new RandomizerBalanced(3, UnityRandomizer.Current);
            randomizer.SetBlocked(1, true);
            for (int i = 0; i < 50; i++) Assert.NotEqual(1, randomizer.GetRandomIndex());
            // Blocking excludes an index from draws but keeps its chance.
            Assert.Equal(3, randomizer.GetChance(1));

            randomizer.SetBlocked(0, true);
            randomizer.SetBlocked(2, true);
            Assert.Equal(-1, randomizer.GetRandomIndex());

            randomizer.Reset();
            // Reset restores three indices at chance 3 each.
            Assert.Equal(9, randomizer.CalculateTotalChance());
            Assert.Throws<Exception>(() => randomizer.DrawIndex(-1));
        }

        [Fact]
        public void RandomizerBalanced_LowChanceHasAFloorOfOne()
        {
            // A low chance of 0 is raised to 1. An index outside the two given reads as chance −1.
            var randomizer = new RandomizerBalanced(2, UnityRandomizer.Current, 0);
            Assert.Equal(1, randomizer.LowChance);
            Assert.Equal(1, randomizer.GetChance(0));
            Assert.Equal(-1, randomizer.GetChance(2));
            Assert.False(randomizer.ContainsIndex(2));
        }

        [Fact]
        public void RandomizerLottery_DrawsEachIndexOnceUntilReset()
        {
            var lottery = new RandomizerLottery<string>(new List<string> { "a", "b", "c", "d", "e" });
            lottery.Reset();
            var drawn = Enumerable.Range(0, 5).Select(_ => lottery.GetRandom()).OrderBy(s => s).ToArray();

            Assert.Equal(new[] { "a", "b", "c", "d", "e" }, drawn);
            // Once all five are drawn, a further draw throws until Reset.
            Assert.Equal("Index list is empty.", Assert.Throws<Exception>(() => lottery.GetRandomIndex()).Message);

            // Reset(2) refills only indices 0 and 1.
            lottery.Reset(2);
            Assert.Equal(2, lottery.Remaining);
            Assert.Equal(new[] { 0, 1 }, new[] { lottery.GetRandomIndex(), lottery.GetRandomIndex() }.OrderBy(i => i));
        }

        [Fact]
        public void RandomizerLottery_DrawsThroughItsNumberGenerator()
        {
            var rolls = new FixedRolls();
            var lottery = new RandomizerLottery<string>(new List<string> { "a", "b", "c", "d", "e" }, rolls);
            lottery.Reset();
            rolls.Rolls.Enqueue(2);
            rolls.Rolls.Enqueue(3);
            // Roll 2 over 0..4 takes "c". The remaining a, b, d, e give 0..3, and roll 3 takes
            // "e".
            Assert.Equal(new[] { "c", "e" }, new[] { lottery.GetRandom(), lottery.GetRandom() });
            Assert.Equal(new[] { "0..4", "0..3" }, rolls.Calls);
        }

        [Theory]
        [InlineData(0, 5)]
        [InlineData(-1, 5)]
        [InlineData(9, 5)]
        [InlineData(3, 3)]
        public void RandomizerLottery_ResetLimit(int limit, int remaining)
        {
            var lottery = new RandomizerLottery<int>(new List<int> { 1, 2, 3, 4, 5 });
            lottery.Reset(limit);
            // A limit of zero, below zero or above the item count refills all five items; 3
            // refills three.
            Assert.Equal(remaining, lottery.Remaining);
        }

        [Fact]
        public void UnityRandomizer_IntRangeIncludesTheUpperBound()
        {
            var seen = new HashSet<int>();
            // Over 400 draws all of 0..3 show up, so the int Range includes max.
            for (int i = 0; i < 400; i++) seen.Add(UnityRandomizer.Current.Range(0, 3));
            Assert.Equal(new[] { 0, 1, 2, 3 }, seen.OrderBy(i => i));
        }
    }
}
