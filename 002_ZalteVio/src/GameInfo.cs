/*
 * Holds shared game state for a Unity scene: sound clips, camera and screen transforms, screen
 * positions, game mode and player colours. The constructor stores the instance in static A so
 * other code reaches it there. Play swaps the clip on the single audio source, and setting
 * musicState also sets the global listener volume.
 */
using UnityEngine;
using PRIDALIN;

public class GameInfo : MonoBehaviour
{
	public static GameInfo A;

	private int music = 0;
	public int musicState
	{
		get
		{
			return music;
		}
		set
		{
			music = value;
			// The int becomes the global volume, so 0 mutes all audio and 1 plays at full volume.
			AudioListener.volume = music;
		}
	}
	public AudioSource audioSource;

	public AudioClip clap;
	public AudioClip wheelSound;
	public AudioClip firstStepAfterRPS;
	public AudioClip swoosch;
	public AudioClip fireWork;
	public AudioClip wins;
	public AudioClip loose;
	public AudioClip same;
	
	public float screenWidth;

    public Camera mainCam;
    public Transform mainCamTrans;
	public Transform main;
	public Transform select;
	public Transform play;
	public Transform win;

	public GameMode gameMode = GameMode.OnePlayer;
	public Views currentView = Views.Main;

	public Vector3  MainScreenPos = new Vector3(0, 0, 0);
	public Vector3  PlayerSelectScreenPos = new Vector3(2207, 0, 0);
    public Vector3  PlayAreaScreenPos = new Vector3(2207, -2500, 0);
    public Vector3 WinnerScreenPos = new Vector3(0, -2500, 0);

	public PlayerColor Player1Color = PlayerColor.Green;
	public PlayerColor Player2Color = PlayerColor.Red;

	public Renderer Player1Rend, Player2Rend;

	GameInfo() {
		// Each constructed instance overwrites A, so the last one created is the one others see.
		A = this;
	}

	public void Play(AudioClip c) {
		// Stopping first means a clip already playing is cut off before the new clip starts.
		audioSource.Stop();
		audioSource.clip = c;
		audioSource.minDistance = 300f;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.Play();
	}

	public enum GameMode
	{
		OnePlayer = 1,
		TwoPlayer = 2
	}

	public enum PlayerColor
	{
		Green = 1,
		Red = 2
	}

	public enum Views
	{
		Main = 1,
		PlayerSelect = 2,
		PlayArea = 3
	}
}
