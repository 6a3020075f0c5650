/*
 * Drives the menu and colour selection that come before a game. A mode button sets Game.mode and
 * animates the camera to the player-select screen. The first colour pick fixes player 1's colour,
 * and the second pick, made automatically after 0.5 s in one-player mode, completes the choice.
 * gotoBoard then enables Game and disables this component. Awake hands its two audio sources to
 * the Sounds instance that Game plays through, and the main screen's back button sets a quit flag
 * that Update turns into a scene load.
 */
using UnityEngine;
using PRIDALIN;

namespace ZalteVio.Police
{
public class MainScreenAndPlayerSelect : MonoBehaviour {

	Camera mainCam;
	Transform mainCamTrans;
	public Transform playerSelect;
	
	public Transform Mainscreen;
	public Transform Board;

    PRIDALINAnimationCurve ease;

    public Game game;

	public AudioSource wheelSource,SourceS;

    bool Quit;
    float QuitGameTimmer;
    int selectCount;

	/// <summary>
	/// Blocks mode buttons while the camera moves; enableSetMode turns it back on 0.7 s after
	/// gotoPlayerSelect.
	/// </summary>
	bool setMode=true;

    public Material playerIndicatorMat;
    public Texture[] playerIndTex;
    public Material greenButton,redButton;

    public Collider greenButtonCol, redButtonCol;

    /// <summary>
    /// True once the automatic opponent pick is scheduled, which lets that second pick go straight
    /// to the board.
    /// </summary>
    bool invoking;

	void Awake()
    {

        setMode = true;

        // Music is switched on and saved at every start, whatever was stored before.
        Sounds.X.musix = 1;

        PlayerPrefsX.SetInt("music", 1);

        PlayerPrefs.Save();


        mainCam = Camera.main;
		mainCamTrans = mainCam.transform;

        ease = new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0, 0, 1, 1));

        greenButton.color = Color.white;
        redButton.color = Color.white;

		// Game plays through these via Sounds.X, so this must run before any game sound.
		Sounds.X.wheelSource = wheelSource;
        Sounds.X.source = SourceS;
	}
	
	// Update is called once per frame
	void Update()
    {

        this.ProcessInput(mainCam);

        // Waits 0.2 s after the quit flag, then drops the Sounds reference and loads the other
        // scene.
        if (Quit == true)
        {
            QuitGameTimmer += Time.deltaTime;
            if (QuitGameTimmer > 0.2f)
            {

                //start loading prevScene
                Sounds.X = null;
                Application.LoadLevel("IndiaScene");
            }
        }
	}

	void Action_OnePlayer_TouchDown()
    {
		// Ignores repeated taps until the camera move finishes.
		if (setMode == false) return;

		game.mode = Game.MODE.onePlayer;
        setMode = false;

		gotoPlayerSelect();
        PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);
		playerSelect.gameObject.SetActive(true);

	}

	void Action_TwoPlayer_TouchDown()
    {

        if (setMode == false) return;

        game.mode = Game.MODE.twoPlayer;
        setMode = false;

		gotoPlayerSelect();
        PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);
		playerSelect.gameObject.SetActive(true);

	}

	void gotoPlayerSelect()
    {
		Animation2D.DoAnimate(mainCamTrans, playerSelect.position - new Vector3(0f,0f,20f), Animation2D.AnimationMode.position, false, 0f, ease, 0.6f, Vector3.one);
        resetPlayerSelect();
        Invoke("enableSetMode", 0.7f);
	}

    void resetPlayerSelect()
    {
        playerIndicatorMat.mainTexture = playerIndTex[0];
        selectCount = 0;

        invoking = false;

        greenButton.color = Color.white;
        redButton.color = Color.white;

        greenButtonCol.enabled = true;
        redButtonCol.enabled = true;

        greenButtonCol.gameObject.SetActive(true);
        redButtonCol.gameObject.SetActive(true);

    }

	void Action_BackPS2_TouchDown()
    {
		if (Quit == false)
        {
            PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);
            // The click plays first because it reads Sounds.X before the reference is cleared.
            if (Sounds.X) Sounds.X = null;
		}
		this.Quit = true;
	}
	void Action_BackPS_TouchDown()
    {
        PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);
        // Cancels pending automatic picks and board transitions so they cannot fire after leaving
        // player select.
        CancelInvoke("Action_Red_TouchDown");
        CancelInvoke("Action_Green_TouchDown");
        CancelInvoke("gotoBoard");
		gotoMainScreen();
	}

    void enableSetMode()
    {
        setMode = true;
    }

	void Action_Green_TouchDown ()
    {
        PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);
		
        // Greys out and hides the button so a colour cannot be picked twice.
        greenButton.color = new Color(0.5f,0.5f,0.5f,1f);
        greenButtonCol.enabled = false;

        greenButtonCol.gameObject.SetActive(false);


        // The first pick makes player 1 green; in one-player mode the other player takes red 0.5 s
        // later.
        if (selectCount == 0)
        {
			selectCount = 1;
			game.player1isGrreen = true;
            playerIndicatorMat.mainTexture = playerIndTex[1];

            if (game.mode == Game.MODE.onePlayer)
            {
                Invoke("Action_Red_TouchDown", 0.5f);
                invoking = true;
            }
		}
		else
		{
			// A second pick of green means player 1 took red; an automatic pick goes to the board
			// at once, a manual one after 1 s.
			game.player1isGrreen = false;

            if (invoking)
            {
                CancelInvoke("Action_Green_TouchDown");
                gotoBoard();
            }
            else
            {
                Invoke("gotoBoard", 1f);
            }
		}
	}

	void Action_Red_TouchDown ()
    {
        PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);

        redButton.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        redButtonCol.enabled = false;

        redButtonCol.gameObject.SetActive(false);

        if (selectCount == 0)
		{
			selectCount = 1;
			game.player1isGrreen = false;
            playerIndicatorMat.mainTexture = playerIndTex[1];

            if (game.mode == Game.MODE.onePlayer)
            {
                Invoke("Action_Green_TouchDown", 0.5f);
                invoking = true;
            }
		}else
		{
			game.player1isGrreen = true;

            if (invoking)
            {
                CancelInvoke("Action_Red_TouchDown");
                gotoBoard();
            }
            else
            {
                Invoke("gotoBoard", 1f);
            }
		}
	}

	void gotoMainScreen()
    {
		Animation2D.DoAnimate(mainCamTrans, Mainscreen.position - new Vector3(0f,0f,20f), Animation2D.AnimationMode.position, false, 0f, ease, 0.6f, Vector3.one);
	}
	
	void gotoBoard()
    {
		Animation2D.DoAnimate(mainCamTrans, Board.position - new Vector3(0f,0f,20f), Animation2D.AnimationMode.position, false, 0f, ease, 0.6f, Vector3.one);
		// Enabling Game runs its OnEnable reset; disabling this stops the menu's Update.
		game.enabled = true;
		this.enabled = false;
	}

    /// <summary>
    /// Same one-shot helper as in Game: a temporary camera-parented source destroyed when its clip
    /// ends.
    /// </summary>
    AudioSource PlayAudioClipParent3D(AudioClip clip, Camera transform, float volume)
    {
        GameObject audioGameObject = new GameObject("One shot audio2");

        audioGameObject.transform.parent = transform.transform;

        audioGameObject.transform.localPosition = Vector3.zero;

        AudioSource audioSource = audioGameObject.AddComponent<AudioSource>();

        audioSource.minDistance = 300f;

        audioSource.clip = clip;

        audioSource.volume = volume;

        audioSource.rolloffMode = AudioRolloffMode.Linear;

        audioSource.Play();

        Destroy(audioGameObject, clip.length);
        return audioSource;
    }

}
}
