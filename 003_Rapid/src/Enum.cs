using System;
using System.Collections.Generic;

namespace Rapid
{
    /// <summary>
    /// Wrapper for <see cref="Enum"/> functions.
    /// </summary>
    public static class Enum<T>
    {
        #region -Public-
        /// <summary>
        /// Converts the string representation of the name or numeric value of one or more enumerated constants to an equivalent enumerated object.
        /// </summary>
        public static T Parse(string value)
        {
            // Throws ArgumentException when T is not an enum type or the string matches no name or
            // number.
            return (T)System.Enum.Parse(typeof(T), value);
        }

        public static T[] GetValueArray()
        {
            // The cast holds only when T is the enum type itself.
            return (T[])System.Enum.GetValues(typeof(T));
        }

        public static IEnumerable<T> GetValues()
        {
            // Runs lazily: GetValues is called when enumeration starts.
            foreach (T item in System.Enum.GetValues(typeof(T)))
            {
                yield return item;
            }
        }
        #endregion
    }
}
