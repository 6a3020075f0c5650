/*
 * Holds the shared audio clips and a music toggle; the static X points to the last constructed
 * instance.
 */
namespace FireGame {
	using UnityEngine;


	public class Sounds : MonoBehaviour {
		private int music;
		public static Sounds X;
		public AudioClip clap;
		public AudioClip click;
		public AudioClip firework;
		public AudioClip Bg;
		public AudioClip indicator;
		public AudioClip dice;
		public AudioClip goodcard;
		public AudioClip badcard;
		public AudioClip wheelSound;
		public Texture[] musicTex;
		public Material musicMat;

		public AudioSource source;
		public AudioSource audioSource;

		private Sounds() {
			X = this;
		}



		/// <summary>
		/// The value is both listener volume and a musicTex index, so it must be a valid index; 0
		/// mutes and 1 gives full volume.
		/// </summary>
		public int musix {
			get {
				return music;
			}
			set {
				music = value;

				AudioListener.volume = music;
				musicMat.mainTexture = musicTex[music];
				PRIDALIN.PlayerPrefsX.SetInt("music", music);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Both overloads reuse one source, so a new clip replaces whatever is playing.
		/// </summary>
		public void Play(AudioClip clip, float vol) {
			source.clip = clip;
			source.Play();
		}

		public void Play(AudioClip clip, float vol, float delay) {
			source.clip = clip;
			source.PlayDelayed(delay);
		}
	}
}
