/*
 * Draws indexes at random with integer weights that rebalance after each draw: the drawn index
 * drops and every other unblocked index rises. Each index has a chance and a blocked flag, kept in
 * parallel lists. _totalChance caches the sum of positive, unblocked chances, and SetChance,
 * SetBlocked and IncreaseChances each keep it in step. GetRandomIndex picks against that total and
 * then calls DrawIndex on the winner.
 */
using System;
using System.Collections.Generic;

using Rapid;

namespace Rapid.Collections {
    public class RandomizerBalanced : IIndexRandomizer {
        private int _totalChance;
        private int _chanceIncrease = 1;
        private int _lowChance = 3;
        private List<int> _chances;
        private List<bool> _blockedList;

        public IRandomNumberGenerator NumberGenerator { get; set; }

        public int ChanceIncrease {
            get { return _chanceIncrease; }
            set { _chanceIncrease = value; }
        }

        public int LowChance {
            get { return _lowChance; }
            // Clamped to at least 1, so SetIndexes and Reset always start every index with a
            // positive chance.
            set { _lowChance = Mathr.Max(value, 1); }
        }

        public int MaxChance { get; set; }

        public int MaxIndex { get { return _chances.Count; } }

        public bool ContainsIndex(int index) {
            return index < _chances.Count && index >= 0;
        }

        public int GetChance(int index) {
            return index < _chances.Count && index >= 0 ? _chances[index] : -1;
        }

        /// <summary>
        /// Defaults to 8 indexes and a low chance of 3, with MaxChance at Int32.MaxValue, which
        /// leaves chances uncapped in IncreaseChances.
        /// </summary>
        public RandomizerBalanced() : this(8, UnityRandomizer.Current, 3, Int32.MaxValue) {}
        public RandomizerBalanced(int indexesCount) : 
            this(indexesCount, UnityRandomizer.Current, 3, Int32.MaxValue) {}

        public RandomizerBalanced(int indexesCount, IRandomNumberGenerator numberGenerator, 
            int lowChance = 3, int maxChance = Int32.MaxValue) {
            NumberGenerator = numberGenerator;
            LowChance = Mathr.Max(lowChance, 1);
            MaxChance = maxChance;
            _chances = new List<int>(indexesCount);
            _blockedList = new List<bool>(indexesCount);
            SetIndexes(indexesCount);
        }

        public void SetIndexes(int count) {
            _chances.Clear();
            _blockedList.Clear();
            
            for (int i = 0; i < count; i++) {
                _chances.Add(LowChance);
                _blockedList.Add(false);
            }

            _totalChance = count * LowChance;
        }

        public void Reset() {
            _totalChance = 0;
            for (int i = 0; i < _chances.Count; i++) {
                _blockedList[i] = false;
                _chances[i] = LowChance;

                _totalChance += LowChance;
            }
        }

        public void SetBlocked(int index, bool blocked) {
            if (blocked == _blockedList[index]) return;

            _blockedList[index] = blocked;
            var chance = Mathr.Max(_chances[index], 0);
            _totalChance += blocked ? -chance : chance;
        }

        public void SetChance(int index, int level) {
            // Both sides are clamped at 0 because non-positive chances never count toward the
            // total; e.g. raising a chance from -1 to 2 adds 2 to the total, not 3.
            var dif = Mathr.Max(level, 0) - Mathr.Max(_chances[index], 0);
            _chances[index] = level;

            // A blocked index is already out of the total, so only its stored chance changes;
            // SetBlocked adds the clamped value back on unblocking.
            if (!_blockedList[index]) _totalChance += dif;
        }

        public void AlterOdds(int index, int amount) {
            SetChance(index, _chances[index] + amount);
        }

        public void DrawIndex(int i) {
            if (i < 0) throw new Exception("Invalid index: " + i);

            // The winner loses LowChance plus the increase here and gets the increase back in
            // IncreaseChances, a net drop of LowChance. Example: three slots at 3 with increase 1;
            // drawing slot 1 gives 3 - 4 = -1, then every unblocked slot gains 1, leaving [4, 0,
            // 4] with a total of 8.
            _chances[i] -= (_lowChance + _chanceIncrease);

            IncreaseChances(_chanceIncrease);
        }

        public void IncreaseChances(int amount) {
            // The total is rebuilt from scratch, which also takes in the change DrawIndex made to
            // the winner; blocked slots keep their chance and stay out of the sum.
            _totalChance = 0;

            for (int i = 0; i < _chances.Count; i++) {
                if (_blockedList[i]) continue;
                var value = Mathr.Min(_chances[i] + amount, MaxChance);
                _chances[i] = value;
                if (value > 0) _totalChance += value;
            }
        }

        public int CalculateTotalChance() {
            var total = 0;

            for (int i = 0; i < _chances.Count; i++) {
                var chance = _chances[i];
                if (_blockedList[i] || chance <= 0) continue;

                total += chance;
            }

            return total;
        }

        public int GetRandomIndex() {
            if (_totalChance <= 0) return -1;

            var count = 0;
            var idx = NumberGenerator.Range(0, _totalChance - 1);
            
            for (int i = 0; i < _chances.Count; i++) {
                var chance = _chances[i];

                if (_blockedList[i] || chance <= 0) continue;

                count += chance;
                // Walks a running sum of eligible chances: with [4, 0, 4] and idx 5, the first
                // slot reaches 4, the zero slot is skipped and the third reaches 8, so index 2
                // wins.
                if (idx < count) {
                    DrawIndex(i);
                    return i;
                }
            }

            return -1;
        }

        public int GetWorstIndex() {
            var min = Int32.MaxValue;
            var lowest = -1;

            for (int i = 0; i < _chances.Count; i++) {
                // Using < rather than <= lets later equal values replace the pick, so ties return
                // the last such index; blocked slots are included and an empty list gives -1.
                if (min < _chances[i]) continue;
                
                min = _chances[i];
                lowest = i;    
            }

            return lowest;
        }

        public int GetBestIndex() {
            var max = Int32.MinValue;
            var highest = -1;

            for (int i = 0; i < _chances.Count; i++) {
                if (max > _chances[i]) continue;
                
                max = _chances[i];
                highest = i;    
            }

            return highest;
        }
    }
}
