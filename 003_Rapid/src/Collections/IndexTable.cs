/*
 * Fixed-size slot table: Elements holds the values and _indexes is a stack of free slot numbers.
 * Push and ReserveIndex take a number off that stack, and the RemoveAt variants clear a slot and
 * give its number back, so a handed-out index stays valid while other slots change. Count is
 * capacity minus free slots, while the indexers, Get and Set reach any slot, reserved or not.
 * Allocate, called by both constructors, rebuilds the free stack through Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rapid.Collections
{
    public sealed partial class IndexTable<T> : IList<T>
    {
        /// <summary>
        /// Its length is the table's capacity; nothing here grows it when free slots run out except
        /// a new Allocate call.
        /// </summary>
        public T[] Elements;
        /// <summary>
        /// Count and CopyTo treat a slot as reserved when its number is not in this stack.
        /// </summary>
        StackList<int> _indexes;
        #region -Properties-

        //*properties*

        public int Count
        {
            get
            {
                return Elements.Length - _indexes.Count;
            }
        }

        public int Capacity
        {
            get
            {
                return Elements.Length;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get
            {
                return Elements[index];
            }
            set
            {
                Elements[index] = value;
            }
        }

        public T this[uint index]
        {
            get
            {
                return Elements[index];
            }
            set
            {
                Elements[index] = value;
            }
        }
        #endregion

        /// <summary>
        /// Both constructors reject a zero capacity before Allocate; the int one also rejects
        /// negatives.
        /// </summary>
        public IndexTable(int capacity = 8)
        {
            if (!(capacity > 0))
                throw new Exception("Capacity must be greater than zero.");
            Allocate((uint)capacity);
        }

        public IndexTable(uint capacity = 8)
        {
            if (capacity == 0)
                throw new Exception("Capacity must be greater than zero.");
            Allocate(capacity);
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        #region -IEnumerable-

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new Enumerator(this);
        }
        #endregion

        public void Allocate(uint capacity)
        {
            // Asking for the current length returns early without clearing, so stored values and
            // the free stack survive.
            if (Elements != null && capacity == Elements.Length)
                return;
            if (capacity == 0)
                throw new Exception("Capacity must be greater than zero.");

            Elements = new T[capacity];
            // The free stack is created once, with room for capacity + 1, and kept across
            // reallocations; Clear then refills it for the new size.
            _indexes = _indexes ?? new StackList<int>((int)capacity + 1);
            Clear();
        }

        public bool IndexInRange(int index)
        {
            return index < Elements.Length && index >= 0;
        }

        public bool IndexInRange(uint index)
        {
            return index < Elements.Length;
        }

        /// <summary>
        /// Reserve the next free index.
        /// </summary>
        public int ReserveIndex()
        {
            // Hands out a free slot without writing to it; with no free slot StackList.Pop throws.
            return _indexes.Pop();
        }
        #region -List-

        public void Clear()
        {
            _indexes.Clear();
            for (int i = 0; i < Capacity; i++)
            {
                Elements[i] = default(T);
                // Pushes slots from 0 upward, so the highest sits on top: with capacity 8 the
                // first Push returns 7, then 6.
                _indexes.Push(i);
            }
        }

        /// <summary>
        /// Returns the index where obj was placed.
        /// </summary>
        public int Push(T obj)
        {
            // Throws once every slot is reserved; the table never grows here.
            if (_indexes.Count <= 0)
                throw new Exception("Max table limit reached.");
            int returned_index = _indexes.Pop();
            Elements[returned_index] = obj;
            return returned_index;
        }

        /// <summary>
        /// Removes and frees the place at index for table reuse.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (!IndexInRange(index))
                throw new IndexOutOfRangeException("Index " + index + " is out of range.");
            Elements[index] = default(T);
            // Does not test whether index is already free; RemoveAtChecked adds that test at the
            // cost of a linear Contains scan.
            _indexes.Push(index);
        }

        public void RemoveAtSafe(int index)
        {
            // Out-of-range indexes are ignored instead of throwing.
            if (!IndexInRange(index))
                return;
            Elements[index] = default(T);
            _indexes.Push(index);
        }

        public void RemoveAtChecked(int index)
        {
            if (!IndexInRange(index))
                throw new IndexOutOfRangeException("Index " + index + " is out of range.");
            if (_indexes.Contains(index))
                throw new ArgumentException("Index " + index + ", it is already free.", "index");
            Elements[index] = default(T);
            _indexes.Push(index);
        }

        public void SetSafe(T obj, int index)
        {
            // Writes without reserving the slot, so the free stack still lists it and a later Push
            // can overwrite the value; the same holds for Set.
            if (index >= Elements.Length || index < 0)
                return;
            Elements[index] = obj;
        }

        public void SetSafe(T obj, uint index)
        {
            if (index >= Elements.Length)
                return;
            Elements[index] = obj;
        }

        public void Set(T obj, int index)
        {
            Elements[index] = obj;
        }

        public void Set(T obj, uint index)
        {
            Elements[index] = obj;
        }

        public T GetSafe(int index)
        {
            // An out-of-range read gives default(T), the same value a free slot holds.
            return (!IndexInRange(index)) ? default(T) : Elements[index];
        }

        public T GetSafe(uint index)
        {
            return (!IndexInRange(index)) ? default(T) : Elements[index];
        }

        public T Get(int index)
        {
            return Elements[index];
        }

        public T Get(uint index)
        {
            return Elements[index];
        }

        #region -IList-

        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        public void Add(T element)
        {
            // The slot number Push returns is dropped.
            Push(element);
        }

        public bool Remove(T element)
        {
            // A negative IndexOf result means no match.
            int i = IndexOf(element);
            if (i < 0)
                return false;
            else
            {
                RemoveAt(i);
                return true;
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies only the reserved slots, in slot order, so the target needs Count room
            // after arrayIndex.
            int j = arrayIndex;
            for (int i = 0; i < Elements.Length; i++)
                if (!_indexes.Contains(i))
                    array[j++] = Elements[i];
        }
        #endregion

        #endregion

        /// <summary>
        /// Walks every slot from 0 to capacity - 1, free ones included as default(T), without
        /// consulting Count or the free stack.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            IndexTable<T> _reference;
            int _index;

            public Enumerator(IndexTable<T> list)
            {
                _reference = list;
                _index = -1;
            }

            public T Current
            {
                get { return _reference[_index]; }
            }

            object IEnumerator.Current
            {
                get { return _reference[_index]; }
            }

            public void Reset()
            {
                _index = -1;
            }

            public bool MoveNext()
            {
                return (_index = (_index + 1)) < _reference.Elements.Length;
            }

            public void Dispose()
            {
                _reference = null;
            }
        }
    }
}
