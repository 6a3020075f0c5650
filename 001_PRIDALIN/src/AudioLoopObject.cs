/*
 * Wraps an AudioSource so a clip can be looped, paused, resumed and stopped.
 */
using UnityEngine ;

namespace PRIDALIN
{
	public class AudioLoopObject
	{
		AudioSource audioSource ;

		/// <summary>
		/// Sets loop before Play, so the clip repeats until it is paused or stopped.
		/// </summary>
		public void Play(AudioClip clip)
		{
			audioSource.clip = clip ;
			audioSource.loop = true ;
			audioSource.Play();
		}

		public void Pause()
		{
			audioSource.Pause();
		}

		public void Resume()
		{
			audioSource.Play();
		}

		public void StopAndDestroy()
		{
			audioSource.Stop();
		}
	}
}
