/*
 * Byte-sized audio play modes, from looping a list to playing all at once.
 */
using System;

namespace Rapid.Unity
{
	public enum AudioPlayMode : byte
	{
		LoopList, Random, RadomButNotSame, TwoAtOnce, AllAtOnce, IntensityToVariation
	}
}
