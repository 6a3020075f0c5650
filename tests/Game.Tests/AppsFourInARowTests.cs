using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ZalteVio.FIARN;

namespace Game.Tests
{
    // Four in a row (002 FIARN): the FIAR board rules and its computer player, on the engine stand-in.
    public class AppsFourInARowTests : IDisposable
    {
        readonly FIAR _board;

        public AppsFourInARowTests()
        {
            Engine.Reset();
            var leftUp = new GameObject("LeftUp");
            _board = new GameObject("Board").AddComponent<FIAR>();
            _board.init(leftUp, 0.2f, 0.2f);
            _board.reset();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        // A token dropped into a column, as PlayArea does after a drag: owner set, column count raised,
        // then the board scored.
        int Drop(int col, int player)
        {
            int row = _board.lastPosInColumn[col];
            _board.stateMatrix[row, col].ofPlayer = player;
            _board.lastPosInColumn[col]++;
            return _board.UpdatePriorities(row, col);
        }

        [Fact]
        public void ComputerBlocksAThree_AndTheFourthTokenWins()
        {
            _board.diffMode = FIAR.difficulty.medium;
            Assert.Equal(0, Drop(0, 1));
            Assert.Equal(0, Drop(6, 2));
            Assert.Equal(0, Drop(1, 1));
            Assert.Equal(0, Drop(6, 2));
            Assert.Equal(0, Drop(2, 1));

            Node block = _board.decision(2);
            Assert.Equal(0, block.row);
            Assert.Equal(3, block.col);

            // Left unblocked, player 1 completes the row.
            Assert.Equal(0, Drop(5, 2));
            Assert.Equal(1, Drop(3, 1));
            Node[] four = _board.GetFour(_board.stateMatrix[0, 3]);
            Assert.Equal(4, four.Length);
            Assert.All(four, n => Assert.Equal(0, n.row));
            Assert.Equal(new[] { 0, 1, 2, 3 }, four.Select(n => n.col).OrderBy(c => c));
        }

        [Theory]
        // vertical: four in column 0
        [InlineData(new[] { 0, 1, 0, 1, 0, 1, 0 }, 1)]
        // diagonal rising to the right: (0,0) (1,1) (2,2) (3,3) for player 1
        [InlineData(new[] { 0, 1, 1, 2, 2, 3, 2, 3, 3, 6, 3 }, 1)]
        // diagonal rising to the left: (0,6) (1,5) (2,4) (3,3) for player 2
        [InlineData(new[] { 0, 6, 5, 5, 4, 4, 3, 4, 3, 3, 0, 3 }, 2)]
        public void AlternatingDrops_EndInTheWinnersNumber(int[] columns, int winner)
        {
            int result = 0;
            for (int i = 0; i < columns.Length; i++)
            {
                Assert.Equal(0, result);
                result = Drop(columns[i], i % 2 + 1);
            }
            Assert.Equal(winner, result);
        }

        [Fact]
        public void GetFour_IsNullForAnEmptyCellOrARunOfThree()
        {
            Drop(0, 1);
            Drop(1, 1);
            Drop(2, 1);
            Assert.Null(_board.GetFour(_board.stateMatrix[0, 1]));
            Assert.Null(_board.GetFour(_board.stateMatrix[0, 3]));
        }

        [Fact]
        public void Medium_TakesItsOwnWinBeforeBlocking()
        {
            _board.diffMode = FIAR.difficulty.medium;
            // Both players hold three: player 2 in column 6, player 1 along row 0.
            foreach (int c in new[] { 0, 1, 2 }) Drop(c, 1);
            foreach (int i in new[] { 0, 1, 2 }) Drop(6, 2);

            Node move = _board.decision(2);
            Assert.Equal(3, move.row);
            Assert.Equal(6, move.col);
        }

        [Fact]
        public void Hard_NeverPlaysUnderTheOpponentsWinningCell()
        {
            _board.diffMode = FIAR.difficulty.hard;
            // Player 1 holds row 1 from column 3 to 5, so (1,2) and (1,6) would win for player 1: (0,2) and (0,6),
            // next to each other among the candidates, must both stay empty, though (0,6) would give player 2 three.
            Drop(3, 1);
            Drop(4, 2);
            Drop(5, 2);
            foreach (int c in new[] { 3, 4, 5 }) Drop(c, 1);
            Assert.Equal(2, _board.stateMatrix[1, 2].priorityP1);
            Assert.Equal(2, _board.stateMatrix[1, 6].priorityP1);

            for (int seed = 0; seed < 20; seed++)
            {
                UnityEngine.Random.seed = seed;
                Node move = _board.decision(2);
                Assert.False(move.row == 0 && (move.col == 2 || move.col == 6), "seed " + seed + ": " + move.col);
            }
        }
    }
}
