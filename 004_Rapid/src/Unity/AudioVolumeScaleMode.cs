/*
 * Whether audio volume scales linearly or by loudness.
 */
namespace Rapid.Unity
{
	public enum AudioVolumeScaleMode : byte
	{
		Linear,
		Loudness
	}
}
