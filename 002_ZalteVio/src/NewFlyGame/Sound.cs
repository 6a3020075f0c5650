/*
 * Sounds holds the shared clips, the audio source and the music setting, and reaches callers
 * through the static X that its constructor fills. ExitMenuScript leaves the game on click,
 * through ToddlerContentMenu when one exists and otherwise by loading a scene.
 */
using UnityEngine;
using PRIDALIN;
using ZalteVio.ToddlerGarage;

namespace NewFlyGame 
{
	public class Sounds : MonoBehaviour
	{
		int music = 1;
		
		public static Sounds X;
		
		private Sounds()
		{
			Sounds.X = this;
		}
		
		public int musix
		{
			set
			{
				this.music = value;
				// The music value is used as the listener volume, so 1 is full and 0 is silent,
				// and it also indexes musicTex.
				AudioListener.volume = this.music;
				
				musicMat.mainTexture = musicTex[music];
				PRIDALIN.PlayerPrefsX.SetInt("music", this.music);
				PlayerPrefs.Save();
			}
			get
			{
				return this.music;
			}
		}

		public AudioClip clap;
		public AudioClip click;
		public AudioClip firework;
		public AudioClip Bg;
		public AudioClip indicator;
		public AudioClip dice;
		public AudioClip goodcard;
		public AudioClip badcard;

		public Texture[] musicTex;

		public Material musicMat;

		public AudioSource source;
		
		public void Play(AudioClip clip, float vol)
		{
			// Both Play overloads reuse one shared source, so a new call replaces the clip already
			// playing.
			this.source.clip = clip;
			this.source.Play();
		}	
		public void Play(AudioClip clip, float vol, float delay)
		{
			this.source.clip = clip;
			this.source.PlayDelayed(delay);
		}	
	}
}

public class ExitMenuScript : MonoBehaviour
{
	public AudioSource Click;
	public ExitMenuScript()
    {
		
    }
    
    public void OnMouseDown ()
	{
		if(Click)
		{
			Click.Play();
		}
		
		if(ToddlerContentMenu.Instance)
		{
			ToddlerContentMenu.Instance.CloseGame();
		}
		else
		{
			if(TouchDragManager.Instance)
			{
				// Destroys the drag manager before loading the scene, when one exists.
				Destroy(TouchDragManager.Instance.gameObject);
			}
			
			Application.LoadLevel("IndiaScene");
		}
	} 
}
