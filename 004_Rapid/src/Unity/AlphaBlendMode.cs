/*
 * Ways of combining alpha values, stored in one byte.
 */
namespace Rapid.Unity
{
	public enum AlphaBlendMode : byte
	{
		Constant, Min, Max, Sum, Medium, Difference, Multiply
	}
}
