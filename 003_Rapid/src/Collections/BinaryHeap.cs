/*
 * Keeps a binary heap in a growable array, with the element that compares lowest via CompareTo at
 * index 0 and the children of slot i at 2i + 1 and 2i + 2. Push appends through Add and then lifts
 * the new element with SinkDown. Pop moves the last element to the root and lets BubbleUp push it
 * back down. Add alone does not reorder, so after plain Add calls Resort must run before Front or
 * Pop give the lowest element. Only the first _count slots hold heap data.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Rapid.Collections
{
    /// <summary>
    /// Ordering uses only CompareTo, while IndexOf, Remove and UpdateElement match by equality, so
    /// elements that compare equal stay distinct for lookups.
    /// </summary>
    public sealed class BinaryHeap<T> : IHeap<T>
        where T : IComparable<T>
    {
        #region -Private-

        //*variables

        T[] _content = null;
        int _count = 0;

        //*methods

        static int GetParentIndex(int index)
        {
            // Parent of slot i is (i - 1) / 2 rounded down, so slots 3 and 4 both map to 1;
            // SinkDown only calls it for i > 0.
            return (index - 1) >> 1;
        }

        static int GetChildIndex1(int index)
        {
            // Slot 1 has children 3 and 4; BubbleUp derives the left child as the right one minus
            // one.
            return (index << 1) + 1;
        }

        static int GetChildIndex2(int index)
        {
            return (index << 1) + 2;
        }
        #endregion

        public BinaryHeap(int capacity)
        {
            _content = new T[capacity];
            _count = 0;
        }

        public BinaryHeap()
            : this(8)
        {

        }

        //*properties*

        public int Count
        { get { return _count; } }

        public int EndIndex
        {
            get
            {
                return _count - 1;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _count == 0;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public T Front
        {
            get
            {
                // An empty heap gives default(T), which cannot be told apart from a stored default
                // value.
                return (_count != 0) ? _content[0] : default(T);
            }
        }

        //*methods*

        public void Clear()
        {

            // Resets the live slots so the array stops referencing removed elements; FastClear
            // only zeroes the count and leaves them.
            T zero = default(T);
            for (int i = 0; i < _count; ++i)
                _content[i] = zero;
            _count = 0;
        }

        public void FastClear()
        {
            _count = 0;
        }

        /// <summary>
        /// Builds heap order in place by pushing each slot down with BubbleUp, from the last slot
        /// back to the root, so each subtree is ordered before its parent is handled.
        /// </summary>
        public void Resort()
        {
            int endIndex = EndIndex;
            for (int i = endIndex; i >= 0; --i)
                BubbleUp(i);
        }

        public void Add(T element)
        {
            // Replaces the array through GetExpandedCopy while one slot is still free; Add itself
            // only appends and leaves ordering to Push or Resort.
            if (_count >= _content.Length - 1)
            {
                _content = _content.GetExpandedCopy(_count);
            }

            _content[_count] = element;
            ++_count;
        }

        public void Push(T element)
        {
            Add(element);
            if (_count > 1)
                SinkDown(_count - 1);
        }

        /// <summary>
        /// Finds the first equal element and moves it only toward the root, so it restores order
        /// when the element now compares lower, not higher; with no match nothing changes.
        /// </summary>
        public void UpdateElement(T element)
        {
            for (int i = _count, _i = 0; _i < i; ++_i)
            {
                if (_content[_i].Equals(element))
                {
                    SinkDown(_i);
                    break;
                }
            }
        }

        public void UpdateAt(int index)
        {
            SinkDown(index);
        }

        /// <summary>
        /// Takes the root, then moves the last element into slot 0 and pushes it down; if PopLast
        /// leaves the heap empty, nothing is moved.
        /// </summary>
        public T Pop()
        {
            T firstElement = _content[0];
            T lastElement = PopLast();
            if (_count > 0)
            {
                _content[0] = lastElement;
                BubbleUp(0);
            }
            return firstElement;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index == -1)
                return false;
            else
            {
                RemoveAt(index);
                return true;
            }
        }

        public T PopRemove(T item)
        {
            int index = IndexOf(item);
            if (index == -1)
                return default(T);
            else
            {
                T val = _content[index];
                RemoveAt(index);
                return val;
            }
        }

        public int IndexOf(T item)
        {
            return Array.IndexOf(_content, item, 0, _count);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) != -1;
        }

        public IEnumerable<T> PopAll()
        {
            while (_count > 0)
            {
                yield return Pop();
            }
        }

        /// <summary>
        /// Pops every element into results in ascending order, then reinstates cachedData and
        /// originalCount after the pops.
        /// </summary>
        public T[] PopAllCopy()
        {
            //save data
            T[] cachedData = _content.GetCopy();

            int originalCount = _count;
            int i = 0;
            T[] results = new T[_count];

            //fill results
            while (i < originalCount)
            {
                results[i++] = Pop();
            }

            //restore
            _content = cachedData;
            _count = originalCount;

            return results;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("BinaryHeap = [" + _count + "]{\n");
            foreach (T _o in PopAllCopy())
                sb.AppendLine(_o.ToString());
            sb.Append("}");
            return sb.ToString();
        }

        #region -Private-

        void RemoveAt(int index)
        {
            int lastIndex = _count - 1;
            // Writes the last element over index, clears the old last slot and sifts the moved
            // element down or up. Removing the last or only element just clears that slot.
            if (lastIndex > 0 && index < lastIndex)
            {
                _content[index] = _content[lastIndex];
                _content[lastIndex] = default(T);
                --_count;

                if (index < Count)
                    BubbleUp(index);
                SinkDown(index);
            }
            else
            {
                _content[index] = default(T);
                if (_count > 0)
                    --_count;
            }
        }

        /// <summary>
        /// Moves the element at nodeIndex toward the root: it swaps with its parent while it
        /// compares strictly lower, so an equal parent stops it.
        /// </summary>
        void SinkDown(int nodeIndex)
        {
            T element = _content[nodeIndex];
            int parentIndex = 0;
            T parent = default(T);
            while (nodeIndex > 0)
            {
                parentIndex = GetParentIndex(nodeIndex);
                parent = _content[parentIndex];

                if (element.CompareTo(parent) < 0)
                {
                    _content[parentIndex] = element;
                    _content[nodeIndex] = parent;
                    nodeIndex = parentIndex;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Moves the element at n toward the leaves: each round swaps it with its lower child if
        /// that child compares lower, stopping at a leaf or when neither child is lower.
        /// </summary>
        void BubbleUp(int n)
        {
            int len = _count;

            T element = _content[n];

            int swap = 0;
            int child1 = 0;
            int child2 = 0;

            T child1Value = default(T);
            T child2Value = default(T);

            while (true)
            {
                child2 = GetChildIndex2(n);
                child1 = child2 - 1;
                swap = -1;
                child1Value = default(T);
                child2Value = default(T);

                if (child1 < len)
                {
                    child1Value = _content[child1];
                    if (child1Value.CompareTo(element) < 0)
                        swap = child1;
                }

                if (child2 < len)
                {
                    child2Value = _content[child2];
                    // Once the left child was picked, the right one must beat it instead. E.g.
                    // element 5, children 3 and 2: swap goes to the left, then 2 < 3 moves it to
                    // the right child.
                    if (child2Value.CompareTo(swap < 0 ? element : child1Value) < 0)
                        swap = child2;
                }

                if (swap >= 0)
                {
                    _content[n] = _content[swap];
                    _content[swap] = element;
                    n = swap;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Callers need _count &gt; 0, since on an empty heap EndIndex is -1.
        /// </summary>
        T PopLast()
        {
            int lastIndex = EndIndex;
            T back = _content[lastIndex];
            _content[lastIndex] = default(T);
            --_count;
            return back;
        }
        #endregion
    }
}
