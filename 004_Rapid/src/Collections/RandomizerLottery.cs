/*
 * Draws indexes into Prizes without replacement: Reset fills a pool with indexes 0 to max - 1, and
 * each GetRandomIndex removes the one it returns until the pool is empty. Every constructor leaves
 * the pool empty, so Reset must run before the first draw, and Prizes must be set before Reset.
 */
using System;
using System.Collections.Generic;

namespace Rapid.Collections {
    public class RandomizerLottery<T> : IIndexRandomizer {
        private readonly List<int> _list;

        public IList<T> Prizes;
        public IRandomNumberGenerator NumberGenerator { get; set; }

        public int MaxIndex { get { return _list.Count; } }
        public int Remaining { get { return _list.Count; } }

        public RandomizerLottery() : this(UnityRandomizer.Current) { }
        public RandomizerLottery(IRandomNumberGenerator numberGenerator) {
            NumberGenerator = numberGenerator;
            _list = new List<int>(16);
        }

        public RandomizerLottery(List<T> prizes) : this(prizes, UnityRandomizer.Current) {}
        public RandomizerLottery(List<T> prizes, IRandomNumberGenerator numberGenerator) {
            NumberGenerator = numberGenerator;
            Prizes = prizes;
            _list = new List<int>(prizes.Count);
        }

        public void Reset(int limit = -1) {
            // A limit only applies between 1 and Prizes.Count - 1; e.g. with 5 prizes, limit 3
            // pools indexes 0 to 2, while 0 or 10 pools all 5.
            var max = (limit > 0 && limit < Prizes.Count) ? limit : Prizes.Count;
            _list.Clear();

            for (int i = 0; i < max; i++) _list.Add(i);
        }

        public T GetRandom() {
            return Prizes[GetRandomIndex()];
        }

        public int GetRandomIndex() {
            var count = _list.Count;

            if (count <= 0) throw new Exception("Index list is empty.");

            // The generator's int range includes its upper bound, so count - 1 is the last slot.
            var id = NumberGenerator.Range(0, count - 1);
            var idx = _list[id];

            _list.RemoveAt(id);

            return idx;
        }
    }
}
