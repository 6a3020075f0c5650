/*
 * Array-backed list whose tail works as a stack: Push and Pop act at index _count - 1, doubling
 * the array when full, while Pop(index) and Insert shift neighbours to keep order. The removing
 * methods reset vacated slots to default(T), but ClearFast and the public Count setter only move
 * the count. IndexTable keeps its free slot numbers in one of these.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rapid.Collections
{
    public sealed class StackList<T> : IHeap<T>, IList<T>
    {
        #region -Private-
        int _count = 0;
        T[] _list = null;
        #endregion

        #region -Properties-

        public T[] Elements { get { return _list; } }

        /// <summary>
        /// The setter changes the count without touching the array, so raising it exposes whatever
        /// the slots hold and lowering it keeps old values referenced.
        /// </summary>
        public int Count { get { return _count; } set { _count = value; } }

        public int Capacity { get { return _list.Length; } }

        /// <summary>
        /// Front is the last pushed element and Back the one at slot 0; both need a non-empty list.
        /// </summary>
        public T Front { get { return _list[_count - 1]; } }

        public T Back { get { return _list[0]; } }

        public int LastIndex
        {
            get { return _count - 1; }
        }

        public bool IsEmpty
        {
            get
            {
                return _count <= 0;
            }
        }

        public T this[int index]
        {
            get { return _list[index]; }
            set { _list[index] = value; }
        }

        public bool IsReadOnly
        {
            get
            { return false; }
        }
        #endregion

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

        #region -Public-
        public StackList()
        {
            _count = 0;
            _list = new T[8];
        }

        public StackList(int capacity)
        {
            _count = 0;
            _list = new T[capacity];
        }

        public void Clear()
        {
            for (int i = 0; i < _count; ++i)
                _list[i] = default(T);
            _count = 0;
        }

        public void ClearFast()
        {
            _count = 0;
        }

        /// <summary>
        /// newCapacity must be at least _count; only the first _count elements are copied and the
        /// rest stay default.
        /// </summary>
        public void Expand(int newCapacity)
        {
            var array = new T[newCapacity];
            for (int i = 0; i < _count; i++)
                array[i] = _list[i];

            _list = array;
        }

        public void Push(T element)
        {
            if (_count >= _list.Length)
            {
                // Doubles the array when full, e.g. 8 slots become 16.
                Expand(_list.Length << 1);
            }
            _list[_count] = element;
            _count++;
        }

        public T Pop()
        {
            // Popping an empty list throws rather than returning default(T).
            if (!(_count > 0))
                throw new Exception("No elements to pop from heap.");
            int lastIndex = LastIndex;
            var element = _list[lastIndex];
            _list[lastIndex] = default(T);
            _count--;
            return element;
        }

        public T Pop(int index)
        {
            if (!(_count > 0))
                throw new Exception("No elements to pop from heap.");
            if (index >= _count || index < 0)
                throw new ArgumentOutOfRangeException("index", index, "Can't pop element from heap, index is out of range.");

            var element = _list[index];
            T zero = default(T);

            int lastIndex = _count - 1;
            // Removing before the last element shifts later ones left by one, so [a,b,c,d] with
            // Pop(1) becomes [a,c,d]; LastIndex is read before the decrement, so the old last slot
            // is cleared.
            if (lastIndex > 0 && index < lastIndex)
            {
                for (int i = index; i < lastIndex; i++)
                    _list[i] = _list[i + 1];
                _list[LastIndex] = zero;
                _count--;

                return element;
            }
            else
            {
                // The last or only element just has its slot cleared.
                _list[index] = zero;
                _count--;

                return element;
            }
        }

        public void Insert(int index, T element)
        {
            if (_count >= _list.Length)
                Expand(_list.Length << 1);
            // Shifts from the end backwards so no element is overwritten before it moves; index is
            // not range-checked, and index == _count appends.
            for (int i = _count - 1; i >= index; i--)
            {
                _list[i + 1] = _list[i];
            }
            _list[index] = element;
            _count++;
        }
        #endregion

        #region -IList-
        public void Add(T item)
        {
            Push(item);
        }

        public bool Remove(T item)
        {
            // Remove matches through Array.IndexOf, while Contains and IndexOf call Equals on each
            // stored element.
            int index = Array.IndexOf(_list, item, 0, _count);
            if (index >= 0)
            {
                Pop(index);
                return true;
            }
            return false;
        }

        public void RemoveAt(int index)
        {
            Pop(index);
        }

        public bool Contains(T item)
        {
            for (int i = 0; i < _count; i++)
            {
                if (_list[i].Equals(item))
                    return true;
            }
            return false;
        }

        public int IndexOf(T item)
        {
            for (int i = 0; i < _count; i++)
            {
                if (_list[i].Equals(item))
                    return i;
            }
            return -1;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies only the first Count elements of the backing array.
            Array.Copy(_list, 0, array, arrayIndex, _count);
        }
        #endregion

        public struct Enumerator : IEnumerator<T>
        {
            StackList<T> _reference;
            int _index;

            public Enumerator(StackList<T> list)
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
                // Stops at Count, so slots past the live elements are never visited.
                return (_index = (_index + 1)) < _reference.Count;
            }

            public void Dispose()
            {
                _reference = null;
            }
        }
    }
}
