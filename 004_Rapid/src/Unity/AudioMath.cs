using System;
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// This static class adds math utilities for Unity audio classes.
	/// </summary>
	public static class AudioMath
	{

		/// <summary>
		/// The constant of conversion from volume to loudness. Raising volume (in range [0; 1])
		/// to the power of this constant gives loudness (in range [0; 1]). Equal to log base 4 of 10.
		/// </summary>
		public static readonly float LoudnessToVolume = (float)Math.Log(10d, 4d);

		/// <summary>
		/// The constant of conversion from loudness to volume. Raising loudness (in range [0; 1])
		/// to the power of this constant gives volume (in range [0; 1]). Equal to log base 10 of 4.
		/// </summary>
		public static readonly float LoudnessFromVolume = (float)(1d / Math.Log(10d, 4d));

		/// <summary>
		/// Converts specified audio value from provided mode to volume.
		/// </summary>
		public static float ToVolume(this AudioVolumeScaleMode mode, float value)
		{
			switch (mode)
			{
				case AudioVolumeScaleMode.Linear: return value;
				case AudioVolumeScaleMode.Loudness: return ToLoudness(value);
				default: return value;
			}
		}

		/// <summary>
		/// Converts specified audio value from provided mode to linear.
		/// </summary>
		public static float ToLinear(this AudioVolumeScaleMode mode, float value)
		{
			switch (mode)
			{
				case AudioVolumeScaleMode.Linear: return value;
				case AudioVolumeScaleMode.Loudness: return FromLoudness(value);
				default: return value;
			}
		}

		/// <summary>
		/// Converts volume to loudness.
		/// </summary>
		public static float ToLoudness(float volume)
		{
			// Raises volume to about 1.661, so a volume of 0.5 gives about 0.316.
			return Mathr.Pow(volume, LoudnessToVolume);
		}

		/// <summary>
		/// Converts loudness to volume.
		/// </summary>
		public static float FromLoudness(float loudness)
		{
			// Raises loudness to about 0.602, the reciprocal exponent, so 0.316 maps back to about
			// 0.5.
			return Mathr.Pow(loudness, LoudnessFromVolume);
		}

		/// <summary>
		/// Gets audio source loudness.
		/// </summary>
		public static float Loudness(this AudioSource audioSource)
		{
			// Reads back what SetLoudness writes: a stored volume of 0.316 reads as a loudness of
			// about 0.5.
			return Mathr.Pow(audioSource.volume, LoudnessFromVolume);
		}

		/// <summary>
		/// Sets audio source loudness.
		/// </summary>
		public static void SetLoudness(this AudioSource audioSource, float value)
		{
			// clamp the value in case it is slightly off range [0f; 1f]; direct property setter would ignore such a value
			// and essentially loose loudness control, if before it was set to any value
			audioSource.volume = Mathr.Pow(Mathr.Clamp01(value), LoudnessToVolume);
		}
		
		/// <summary>
		/// Gets or sets the listener loudness.
		/// </summary>
		public static float ListenerLoudness
		{
			get { return Mathr.Pow(AudioListener.volume, LoudnessFromVolume); }
			// Clamping first keeps the result in [0; 1], because both 0 and 1 map to themselves
			// under the power. A loudness of 0.5 stores a listener volume of about 0.316.
			set { AudioListener.volume = Mathr.Pow(Mathr.Clamp01(value), LoudnessToVolume); }
		}

	}
}
