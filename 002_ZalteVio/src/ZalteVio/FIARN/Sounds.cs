/*
 * Keeps the game's clips and a single AudioSource behind the static X, which is set when the
 * instance is constructed; every Play call replaces whatever that source was playing.
 */
using UnityEngine;
namespace ZalteVio.FIARN{
public class Sounds : MonoBehaviour {
	private int music;
		public static Sounds X;


		public AudioClip clap, click, firework, Bg, tokenDrop, tokenInBox, blink;
		public AudioSource source;


		private Sounds()
		{
			X=this; 
		}

	
			/// <summary>
			/// Setting it also sets the global listener volume.
			/// </summary>
			public int musix{
			get{return music;}
			set{
				music = value;
				AudioListener.volume = music;
			}
		}

			public void Play(AudioClip clip,float vol){
				source.clip = clip;
				source.minDistance=300;
				source.volume= vol;
				source.rolloffMode = AudioRolloffMode.Linear;
				source.Play ();
			}

			public void Play(AudioClip clip,float vol,float delay){
				source.clip = clip;
				source.minDistance=300;
				source.volume= vol;
				source.rolloffMode = AudioRolloffMode.Linear;
				source.PlayDelayed (delay);
			}

}
}
