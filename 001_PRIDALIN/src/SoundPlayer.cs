/*
 * Plays a clip either as flat 2D sound on a temporary object or at a world position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN
{
	public static class SoundPlayer
	{
		static List<AudioSource> pool = new List<AudioSource>();

		public static void Play2DSound(AudioClip clip , float volume)
		{
			GameObject go = new GameObject("One shot audio");
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			// A panLevel of 0 makes the source fully 2D, so its volume does not depend on listener
			// distance.
			source.panLevel = 0f;
			source.volume = volume;
			source.Play();
			// The delay is the clip length times the time scale, with the scale floored at 0.01 so
			// a paused game still gives a positive delay.
			Object.Destroy(go , clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}

		public static void Play3DSound(AudioClip clip , Vector3 location , float volume)
		{
			AudioSource.PlayClipAtPoint(clip , location , volume );
		}
	}
}
