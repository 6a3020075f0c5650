/*
 * Holds the clips and the shared AudioSource that other scripts reach through the static X, which
 * the constructor points at the newest instance. musix stores the music setting, applies it as the
 * global listener volume and the music icon, and saves it. Both Play overloads reuse the one
 * source, so starting a sound stops the one before it.
 */
using UnityEngine;
using PRIDALIN;

namespace ZalteVio.Police
{
public class Sounds : MonoBehaviour {

    int music;
    public static Sounds X;

    public AudioSource wheelSource;
    public AudioClip clap, click, firework, Bg, indicator, dice, goodcard, badcard, wheel;

    public Texture[] musicTex;
    public Material musicMat;

    public AudioSource source;

	/// <summary>
	/// Assigning X here makes the instance reachable before its Awake would run.
	/// </summary>
	Sounds()
    {
		X = this;
	}

	/// <summary>
	/// The value doubles as listener volume and musicTex index, so 0 mutes and 1 plays at full
	/// volume.
	/// </summary>
	public int musix
    {
		set
        {
            music = value;

            AudioListener.volume = music;

            musicMat.mainTexture = musicTex[music];

            PlayerPrefsX.SetInt("music", music);

            PlayerPrefs.Save();

		}
		get
        {
			return this.music;
		}
	}

    public void Play(AudioClip clip, float vol) //sfx
    {
        source.clip = clip;
        source.minDistance = 300f;
        source.volume = vol;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.Play();
    }

    /// <summary>
    /// Same as Play, but starts after delay seconds.
    /// </summary>
    public void Play(AudioClip clip, float vol, float delay)
    {
        source.clip = clip;
        source.minDistance = 300f;
        source.volume = vol;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.PlayDelayed(delay);
    }


}
}
