/*
 * Flags for audio variations; Default combines ThreeD and OverwriteFirstPlayed, value 3.
 */
using System;

namespace Rapid.Unity
{
	[Flags]
	public enum AudioVariationOptions
	{
		None = 0,
		ThreeD = 1<<0,
		OverwriteFirstPlayed = 1<<1,
		BypassEffects = 1<<2,
		BypassListenerEffects = 1<<3,
		
		Default = ThreeD | OverwriteFirstPlayed
	}
}
