/*
 * Two exception types, one for values that fail a sign check and one for values that fail a
 * power-of-two check, each with a fixed message.
 */
namespace Rapid
{
    using System;

    /// <summary>
    /// Each numeric overload appends the offending value to the message, formatted by its own
    /// type's string conversion.
    /// </summary>
    public class NegativeNumberException: Exception 
    {
        public NegativeNumberException(): base("Positive value was expected") {}
        public NegativeNumberException(short  number): base("Positive value was expected. " + number) {}
        public NegativeNumberException(int    number): base("Positive value was expected. " + number) {}
        public NegativeNumberException(long   number): base("Positive value was expected. " + number) {}
        public NegativeNumberException(float  val):    base("Positive value was expected. " + val)    {}
        public NegativeNumberException(double val):    base("Positive value was expected. " + val)    {}
    }
    
    /// <summary>
    /// Same pattern with byte to long overloads; the parameterless form gives only the fixed
    /// message.
    /// </summary>
    public class NonPowerOfTwoException: Exception 
    {
        public NonPowerOfTwoException(): base("Power-of-two value was expected.") {}
        public NonPowerOfTwoException(byte  number): base("Power-of-two value was expected. " + number) {}
        public NonPowerOfTwoException(short number): base("Power-of-two value was expected. " + number) {}
        public NonPowerOfTwoException(int   number): base("Power-of-two value was expected. " + number) {}
        public NonPowerOfTwoException(long  number): base("Power-of-two value was expected. " + number) {}
    }
}
