/*
 * Adds two extension helpers: an all-equal test over any collection and a padding step for
 * List<T>.
 */
using System;
using System.Collections.Generic;

namespace Rapid
{
    public static class ICollectionExtensions
    {
        public static bool ContainsOnly<T>(this ICollection<T> collection, T item)
        {
            // An empty collection returns true, since the loop never runs.
            foreach (var element in collection)
                if (!item.Equals(element))
                    return false;
            return true;
        }

        /// <summary>
        /// Adds default elements until the list holds count of them.
        /// </summary>
        public static void ExpandCapacity<T>(this List<T> list, int count)
        {
            // Raising Capacity first avoids repeated reallocation while padding; a count at or
            // below the current one changes nothing.
            if (list.Capacity < count) list.Capacity = count;
            while (list.Count < count) list.Add(default(T));
        }
    }
}
