/*
 * Swaps two variables in place through ref parameters and a temporary.
 */
namespace Rapid
{
    public static class Generics
    {
        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }
    }
}
