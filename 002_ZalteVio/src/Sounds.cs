/*
 * Holds the game's audio clips and sources behind the static reference X and plays clips on one
 * shared source. It also keeps a music setting: its value becomes the global listener volume,
 * picks a texture from musicTex, and is saved to preferences.
 */
using UnityEngine;
using PRIDALIN;
public class Sounds : MonoBehaviour {

	private int music;
	
	public static Sounds X;
	
	public AudioSource wheelSource;
	
	public AudioClip clap;
	public AudioClip click;
	public AudioClip firework;
	
	public AudioClip Bg;
	public AudioClip indicator; 
	
	public AudioClip dice;
	
	public AudioClip goodcard;
	public AudioClip badcard;
	public AudioClip wheel;
	
	public AudioClip greenArrow;
	public AudioClip redArrow; 
	
	public	Texture[] musicTex;
	public	Material musicMat;
	public AudioSource source;
	
	
	/// <summary>
	/// Each new instance overwrites X, so Sounds.X points at the most recently built one.
	/// </summary>
	Sounds()
	{
		X = this;
	}
	public	int musix
	{
		get
		{
			return music;
		}
		set
		{
	
		
			music = value;
			// The integer becomes the volume directly, so 1 is full volume and 0 silences all
			// audio.
			AudioListener.volume=(float)music;
			// The value must be a valid index into musicTex.
			musicMat.mainTexture = musicTex[music];
			
			
			PlayerPrefsX.SetInt("music",music) ;
			PlayerPrefs.Save();
		}
	}
	public void	Play(AudioClip clip, float vol)
	{
		source.clip = clip;
		// Assigning a new clip replaces whatever the shared source was playing.
		source.Play();
	}
	public void	Play(AudioClip clip, float vol,float delay)
	{
		source.clip = clip;
		source.PlayDelayed(delay);
	}
}
