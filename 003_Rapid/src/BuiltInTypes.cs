namespace Rapid
{
    public static class BuiltInTypes
    {
        /// <summary>
        /// True for a boxed value of one of the built-in numeric types.
        /// </summary>
        public static bool IsNumericBuiltIn(object value)
        {
            return value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }
    }
}
