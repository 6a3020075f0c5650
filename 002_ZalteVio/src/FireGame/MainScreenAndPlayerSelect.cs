/*
 * Runs the menu flow: a main screen with one- and two-player buttons, a player-select screen where
 * green and red are picked in turn, and the game board. Each screen change animates the main
 * camera to a point 20 units back on z from the target panel. Going to the board enables the Game
 * component and disables this one, so its per-frame input and quit timer stop until gotoMainScreen
 * turns it back on.
 */
namespace FireGame
{
	using UnityEngine;

	public class MainScreenAndPlayerSelect : MonoBehaviour
	{
		private Camera mainCam;
		private Transform mainCamTrans;
		public Transform playerSelect;
		public Transform Mainscreen;
		public Transform Board;
		private PRIDALIN.PRIDALINAnimationCurve ease;

		public Game game;

		/// <summary>
		/// Set by Action_BackPS2; once true, Update adds frame time to QuitGameTimmer and loads
		/// IndiaScene after more than 0.2 s.
		/// </summary>
		private bool Quit;
		private float QuitGameTimmer;

		/// <summary>
		/// 0 before any colour is picked and 1 after the first pick; the second pick takes the else
		/// branch in Action_Green or Action_Red.
		/// </summary>
		private int selectCount;
		public Material playerIndicatorMat;
		public Texture[] playerIndTex;

		public Material greenButton;
		public Material redButton;

		public Collider greenButtonCol;
		public Collider redButtonCol;

		// Awake is called first when the scene starts up
		private void Awake()
		{
			// Needs Sounds.X to be assigned already; setting musix to 1 also sets listener volume
			// to 1 and saves the preference.
			Sounds.X.musix = 1;
			PRIDALIN.PlayerPrefsX.SetInt("music", 1);
			PlayerPrefs.Save();

			
			mainCam = Camera.main;

			mainCamTrans = mainCam.transform;
			ease = new PRIDALIN.PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		}

		// Update is called once per frame
		private void Update()
		{
			PRIDALIN.ButtonXExtension.ProcessInput(this, mainCam);

			if (Quit)
			{
				QuitGameTimmer += Time.deltaTime;
				if (QuitGameTimmer > 0.2f)
				{
					Sounds.X = null;
					Application.LoadLevel("IndiaScene");
				}
			}
		}

		private void Action_BackPS2()
		{
			// A repeated press plays no second click, because Quit is already true and Sounds.X
			// was cleared on the first press.
			if (!Quit)
			{
				PlayAudioClipParent3D(Sounds.X.click, mainCam, 1);
				if (Sounds.X)
					Sounds.X = null;
			}
			Quit = true;
			
		}

		private void Action_OnePlayer()
		{
			PlayAudioClipParent3D(Sounds.X.click, mainCam, 1);
			game.mode = Game.MODE.onePlayer;
			gotoPlayerSelect();
		}

		private void Action_TwoPlayer()
		{
			PlayAudioClipParent3D(Sounds.X.click, mainCam, 1);
			game.mode = Game.MODE.twoPlayer;
			gotoPlayerSelect();
		}

		private void gotoPlayerSelect()
		{
			PRIDALIN.Animation2D.DoAnimate(mainCamTrans, playerSelect.position - new Vector3(0, 0, 20), PRIDALIN.Animation2D.AnimationMode.Linear, false, 0f, ease, 0.6f, Vector3.one);
			resetPlayerSelect();
		}

		private void resetPlayerSelect()
		{
			playerIndicatorMat.mainTexture = playerIndTex[0];
			selectCount = 0;

			invoking = false;

			greenButton.color = Color.white; redButton.color = Color.white;

			greenButtonCol.enabled = true;
			redButtonCol.enabled = true;

			redButtonCol.gameObject.SetActive(true);
			greenButtonCol.gameObject.SetActive(true);
		}

		private void Action_BackPS()
		{
			// Drops any scheduled automatic pick or board move, so none of them fires after
			// leaving player select.
			CancelInvoke();
			gotoMainScreen();
			PlayAudioClipParent3D(Sounds.X.click, mainCam, 1);
		}

		/// <summary>
		/// True while a one-player automatic pick is scheduled; the second pick then cancels it and
		/// goes to the board at once instead of waiting 1 s.
		/// </summary>
		private bool invoking = false;

		private void Action_Green()
		{
			PlayAudioClipParent3D(Sounds.X.click, mainCam, 1);

			greenButton.color = new Color(0.5f, 0.5f, 0.5f, 1);
			greenButtonCol.enabled = false;
			greenButtonCol.gameObject.SetActive(false);
			// One-player example: pressing green sets player1isGrreen true and schedules
			// Action_Red for 0.5 s later; that call sees selectCount 1 and invoking true, so it
			// cancels invokes and calls gotoBoard at once.
			if (selectCount == 0)
			{
				selectCount = 1;
				game.player1isGrreen = true;
				playerIndicatorMat.mainTexture = playerIndTex[1];
				if (game.mode == Game.MODE.onePlayer)
				{
					Invoke("Action_Red", 0.5f);
					invoking = true;
				}
			}
			else
			{
				game.player1isGrreen = false;
				if (invoking)
				{
					// If the player presses the second button before the automatic pick runs, this
					// also cancels that pending pick.
					CancelInvoke();
					gotoBoard();
				}
				else
					Invoke("gotoBoard", 1f);
			}
		}

		private void Action_Red()
		{
			PlayAudioClipParent3D(Sounds.X.click, mainCam, 1);

			redButton.color = new Color(0.5f, 0.5f, 0.5f, 1);
			redButtonCol.enabled = false;
			redButtonCol.gameObject.SetActive(false);

			if (selectCount == 0)
			{
				selectCount = 1;
				game.player1isGrreen = false;
				playerIndicatorMat.mainTexture = playerIndTex[1];
				if (game.mode == Game.MODE.onePlayer)
				{
					Invoke("Action_Green", 0.5f);
					invoking = true;
				}

			}
			else
			{
				game.player1isGrreen = true;
				if (invoking)
				{
					CancelInvoke();
					gotoBoard();
				}
				else
					Invoke("gotoBoard", 1f);
			}
		}

		private void gotoMainScreen()
		{
			PRIDALIN.Animation2D.DoAnimate(mainCamTrans, Mainscreen.position - new Vector3(0, 0, 20), PRIDALIN.Animation2D.AnimationMode.Linear, false, 0f, ease, 0.6f, Vector3.one);
			game.enabled = false;
			enabled = true;
		}

		private void gotoBoard()
		{
			PRIDALIN.Animation2D.DoAnimate(mainCamTrans, Board.position - new Vector3(0, 0, 20), PRIDALIN.Animation2D.AnimationMode.Linear, false, 0f, ease, 0.6f, Vector3.one);
			game.enabled = true;
			enabled = false;
		}

		private AudioSource PlayAudioClipParent3D(AudioClip clip, Camera transform, float volume)
		{
			GameObject go = new GameObject("One shot audio2");
			// As a child of the camera at local zero, the sound moves with the camera while it
			// animates; the object is destroyed after clip.length seconds.
			go.transform.parent = transform.transform;
			go.transform.localPosition = Vector3.zero;
			AudioSource source = go.AddComponent<AudioSource>();
			source.minDistance = 300;
			source.clip = clip;
			source.volume = volume;
			source.rolloffMode = AudioRolloffMode.Linear;
			source.Play();
			Destroy(go, clip.length);
			return source;
		}
	}
}
