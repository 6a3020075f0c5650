/*
 * Central audio holder: the instance stores itself in the static X when constructed, keeps clips
 * and two AudioSources assigned in the editor, and plays clips through source. The musix property
 * applies and saves the music setting.
 */
using PRIDALIN;
using UnityEngine;

namespace LuckyUnLucky
{
    public class Sounds : MonoBehaviour
    {
        int music;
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

        public Texture[] musicTex;
        public Material musicMat;
        public AudioSource source;

        Sounds()
        {
            X = this;
        }

        public int musix
        {
            get { return music; }
            set
            {
                music = value;
                // The int is used directly as global volume, so 0 mutes and 1 is full. The same
                // value indexes musicTex, so musicTex needs music + 1 entries.
                AudioListener.volume = music;
                musicMat.mainTexture = musicTex[music];
                PlayerPrefsX.SetInt("music", music);
                PlayerPrefs.Save();
            }
        }

        public void Play(AudioClip clip, float vol)
        {
            source.clip = clip;
            source.Play();
        }

        public void Play(AudioClip clip, float vol, float delay)
        {
            source.clip = clip;
            source.PlayDelayed(delay);
        }
    }
}
