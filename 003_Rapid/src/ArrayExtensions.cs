using System;

namespace Rapid
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// The index wrapped into the array's range, so -1 is the last slot and Length the first.
        /// </summary>
        public static int WrapIndex<T>(this T[] array, int index)
        {
            int i = index % array.Length;
            return i < 0 ? i + array.Length : i;
        }

        /// <summary>
        /// A copy longer by expandBy slots; the added slots hold default(T).
        /// </summary>
        public static T[] GetExpandedCopy<T>(this T[] array, int expandBy)
        {
            var copy = new T[array.Length + expandBy];
            Array.Copy(array, copy, array.Length);
            return copy;
        }

        /// <summary>
        /// A copy of the given length holding the first copyCount elements (as many as fit).
        /// </summary>
        public static T[] GetResizedCopy<T>(this T[] array, int length, int copyCount)
        {
            var copy = new T[length];
            Array.Copy(array, copy, Math.Min(copyCount, Math.Min(array.Length, length)));
            return copy;
        }

        public static T[] GetCopy<T>(this T[] array)
        {
            return (T[])array.Clone();
        }
    }
}
