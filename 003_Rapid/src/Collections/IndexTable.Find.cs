using System.Collections.Generic;

namespace Rapid.Collections
{
    public sealed partial class IndexTable<T>
    {
        /// <summary>
        /// Index of the first slot holding item, or -1. Free slots hold default(T), so they are
        /// found too when item is default(T).
        /// </summary>
        public int IndexOf(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < Elements.Length; i++)
                if (comparer.Equals(Elements[i], item))
                    return i;
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) != -1;
        }
    }
}
