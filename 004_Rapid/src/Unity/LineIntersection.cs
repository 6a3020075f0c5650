/*
 * Result of intersecting lines: none, parallel or intersected.
 */
namespace Rapid.Unity
{
	public enum LineIntersection : byte
	{
		None,
		Parallel,
		Intersected
	}
}
