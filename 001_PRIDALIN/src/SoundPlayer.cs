using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN
{
	public static class SoundPlayer
	{
		static List<AudioSource> pool = new List<AudioSource>();

		public static void Play2DSound(AudioClip clip , float volume)
		{
			// Both calls create a temporary object that is removed after the clip ends.
			AudioSource.PlayClipAtPoint(clip , Vector3.zero , volume );
		}

		public static void Play3DSound(AudioClip clip , Vector3 location , float volume)
		{
			AudioSource.PlayClipAtPoint(clip , location , volume );
		}
	}
}
