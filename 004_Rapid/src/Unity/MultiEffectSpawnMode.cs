/*
 * Whether to spawn all effects, one at random, or one.
 */
namespace Rapid.Unity
{
	public enum MultiEffectSpawnMode
	{
		All, OneRandom, One
	}
}
