/*
 * Stores up to 255 items of T in one backing array that grows to exactly the size it needs, so
 * counts and indexes fit in a byte. Add, Insert and the range constructor all go through Expand.
 * Expand creates the array on first use and otherwise reallocates only when the array is shorter
 * than the size asked for. Removal shifts later items one slot left. The struct Enumerator walks
 * indexes 0 to Count − 1 through the byte indexer.
 */
namespace Rapid.Collections
{
    using System.Collections.Generic;
    using System;

    public sealed class List8<T> : IList<T>
    {
        /// <summary>
        /// Number of live items at the front of _array; slots at or past _count are not part of the
        /// list.
        /// </summary>
        private byte _count = 0;
        private T[] _array;

        /// <summary>
        /// Reads the backing array's length, so the array must already exist; the parameterless
        /// constructor leaves it null until the first Add or Insert.
        /// </summary>
        public byte Capacity { get { return (byte)_array.Length; } }
        public byte Count    { get { return _count;              } }

        int ICollection<T>.Count => _count;

        public bool IsReadOnly => false;

        #region Constructors

        /// <summary>
        /// Leaves the array unallocated; the first Add or Insert creates it through Expand with
        /// room for one item.
        /// </summary>
        public List8()  
        {
            _array = null;
            _count = 0;
        }

        /// <summary>
        /// Allocates exactly capacity slots; values up to 256 pass the check, though Add stops
        /// accepting items at 255.
        /// </summary>
        public List8(int capacity) 
        {
            if (capacity > 256) throw new Exception("Max capacity of ByteList is 256.");
            _array = new T[capacity];
            _count = 0;
        }

        /// <summary>
        /// Adds each item in enumeration order through Add, so the array grows one slot per item
        /// and a 256th item throws.
        /// </summary>
        public List8(IEnumerable<T> items)
        {
            _array = null;
            _count = 0;
            AddRange(items);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Both indexers read the backing array directly, so the valid range is the array's length
        /// rather than Count.
        /// </summary>
        public T this[byte index] {
            get { return _array[(int)index]; } 
            set { _array[(int)index] = value; }
        }

        public T this[int index] {
            get { return _array[index]; } 
            set { _array[index] = value; }
        }

        public Enumerator GetEnumerator() => new Enumerator(this);

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => new Enumerator(this);

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => new Enumerator(this);

        /// <summary>
        /// A struct, so foreach over a List8-typed variable does not allocate. The short index
        /// starts at -1 so the first MoveNext lands on 0, and 255 still fits.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
	        private List8<T> _list;
            private short    _index;

	        public Enumerator(List8<T> list) {
		        _list = list;
                _index = -1;
	        }

	        /// <summary>
	        /// Casts the index to byte and reads the array, so it gives an item only after MoveNext
	        /// has returned true.
	        /// </summary>
	        public T Current => _list[(byte)_index];

	        object System.Collections.IEnumerator.Current => _list[(byte)_index];

	        public void Reset()       => _index = -1;
	        /// <summary>
	        /// Reads Count on every call, so items added during the loop are visited too.
	        /// </summary>
	        public bool MoveNext()    => ++_index < _list.Count;
            /// <summary>
            /// Drops the list reference; a later MoveNext on this copy then throws
            /// NullReferenceException.
            /// </summary>
            public void Dispose()     => _list  = null;
        }

        #endregion

        #region List Functions

        /// <summary>
        /// Overwrites only the first Count slots; spare capacity is left as it is.
        /// </summary>
        public void Fill(T element)
        {
            for (byte i = 0; i < _count; i++)
                _array[i] = element;
        }

        /// <summary>
        /// Writes default into each used slot before resetting the count, so the array stops
        /// holding removed items; capacity is kept.
        /// </summary>
        public void Clear() {
            for (byte i = 0; i < _count; i++)
                _array[i] = default(T);
            
            _count = 0;
        }

        public bool Contains(T element) {
            for (byte i = 0; i < _count; i++)
                if (EqualityComparer<T>.Default.Equals(_array[i], element)) return true;

            return false;
        }

        /// <summary>
        /// Unlike IndexOf, a missing item throws instead of returning -1.
        /// </summary>
        public byte FindIndex(T element) {
            for (byte i = 0; i < _count; i++)
                if (EqualityComparer<T>.Default.Equals(_array[i], (element))) return i;

            throw new Exception("Unable to find item index.");
        }

        public int IndexOf(T element) {
            for (byte i = 0; i < _count; i++)
                if (EqualityComparer<T>.Default.Equals(_array[i], element)) return i;

            return -1;
        }

        /// <summary>
        /// Caps the list at 255 items, the largest count a byte holds. The array length is never
        /// below the count, so Expand(count + 1) runs on each add. It returns at once when that
        /// many slots exist; otherwise the array grows by exactly one.
        /// </summary>
        public void Add(T item) {
            if (_count >= 255) throw new Exception("List is full.");

            if (_array == null || _array.Length >= _count)
                Expand((byte)(_count + 1));

            _array[_count++] = item;
        }

        public void AddRange(IEnumerable<T> elements) {
            foreach(var elem in elements)
                Add(elem);
        }

        /// <summary>
        /// Clears the slot, then copies each later item one place left. Example: [a, b, c] with
        /// RemoveAt(0) gives [b, c] and Count 2.
        /// </summary>
        public void RemoveAt(byte index) {
            if(index >= _count) throw new IndexOutOfRangeException();

            _array[index] = default(T);

            for (byte i = index; i < (_count - 1); i++) {
                _array[i] = _array[i + 1];
            }

            _count--;
        }

        /// <summary>
        /// Same shift as the byte overload, with a check for negative values, which an int can
        /// hold.
        /// </summary>
        public void RemoveAt(int index) {
            if (index >= _count || index < 0) throw new IndexOutOfRangeException();

            _array[index] = default(T);
            
            for (byte i = (byte)index; i < (_count - 1); i++) {
                _array[i] = _array[i + 1];
            }

            _count--;

        }

        /// <summary>
        /// Removes only the first match, compared with the stored item's own Equals rather than
        /// EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        public bool Remove(T element) {
            for (byte i = 0; i < _count; i++) {
                if(_array[i].Equals(element)) {
                    RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Grows to Count + 1 slots, then shifts items from the end down to index one slot right.
        /// Example: [a, b] with Insert(1, x) moves b to slot 2 and writes x to slot 1, giving [a,
        /// x, b].
        /// </summary>
        public void Insert(int index, T element) {
            if(_count == byte.MaxValue) throw new OverflowException();

            Expand(_count + 1);

            for (byte i = _count; i > index; i--) {
                _array[i] = _array[(byte)(i - 1)];
            }

            _array[index] = element;
            _count++;

        }

        /// <summary>
        /// Copies the Count live items into array starting at index; array must have room for all
        /// of them.
        /// </summary>
        public void CopyTo(T[] array, int index) {
            for (int i = 0; i < _count; i++) array[index + i] = _array[i];
        }

        public T[] ToArray() {
            T[] arr = new T[Count];
            for (int i = 0; i < _count; i++) arr[i] = _array[i];

            return arr;
        }

        /// <summary>
        /// Grows to exactly size, never by a larger step. The old items are copied to a temporary
        /// array and back into the new one, and only the first _count slots carry over.
        /// </summary>
        private void Expand(int size) {
            if (size > 256) throw new Exception("Max capacity of ByteList is 256."); 

            if (_array == null) {
                _array = new T[size];
                return;
            }

            if (_array.Length >= size) return;

            // 1. Copy to temp array.
            T[] copyArray = new T[_array.Length];
            _array.CopyTo(copyArray, 0);

            // 2. Create new main array with increased size.
            _array = new T[size];

            // 3. Copy back.
            for (byte i = 0; i < _count; i++) _array[i] = copyArray[i];
        }

        #endregion

    }
}
