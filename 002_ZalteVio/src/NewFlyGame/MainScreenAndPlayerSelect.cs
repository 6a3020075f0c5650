/*
 * Runs the main menu and the colour pick that comes before play, moving the camera between three
 * anchor transforms and then handing control to the Game component. The first colour picked goes
 * to player 1, and the second, picked by hand or, in one-player mode, automatically 0.5 s later,
 * finishes the selection and moves to the board. The invoking flag and selectCount carry that
 * state between the two picks. Quit waits a short timer in Update before leaving for another
 * scene.
 */
using UnityEngine;

namespace NewFlyGame 
{
	public class MainScreenAndPlayerSelect : MonoBehaviour
	{
		public Camera mainCam;
		public Transform playerSelect;
		public Transform Mainscreen;
		public Transform Board;
		private Transform mainCamTrans;
		/// <summary>
		/// Ease-in-out curve from 0 to 1, shared by every camera move.
		/// </summary>
		private PRIDALIN.PRIDALINAnimationCurve ease;
		public Game game;
		public AudioSource SourceS;
		
		private bool Quit = false;
		private float QuitGameTimmer = 0.0f;

		/// <summary>
		/// 0 before any colour is picked and 1 after the first pick; the next pick finishes
		/// selection.
		/// </summary>
		private int selectCount = 0;
		
		public Material playerIndicatorMat;
		public Texture[] playerIndTex;
		public Material greenButton;
		public Material redButton;
		public Collider greenButtonCol;
		public Collider redButtonCol;
		
		/// <summary>
		/// True only while the one-player auto-pick is scheduled, so the second pick jumps to the
		/// board at once instead of waiting 1 s.
		/// </summary>
		private bool invoking = false;
		
		void Awake()
		{
			PRIDALIN.TouchDragManager.Instance.SetCamera(mainCam);

			// The musix setter also sets listener volume to full and updates the music icon, so
			// Sounds.X must already exist here.
			Sounds.X.musix = 1;
			PRIDALIN.PlayerPrefsX.SetInt("music", 1);
			PlayerPrefs.Save();
			this.mainCamTrans = mainCam.transform;

			this.ease = new  PRIDALIN.PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0, 0, 1, 1));
			
			Sounds.X.source = SourceS;
		}

		void Update()
		{
			PRIDALIN.ButtonXExtension.ProcessInput(this, mainCam);
		
			if(Quit)
			{
				QuitGameTimmer += Time.deltaTime;
				
				// The scene loads only after more than 0.2 s has passed since the quit click
				// played.
				if(QuitGameTimmer > 0.2f)
				{
					Sounds.X = null;
					Application.LoadLevel("IndiaScene");
				}
			}
		}
		
		private void Action_QuitButton()
		{
			this.PlayAudioClipParent3D(Sounds.X.click, this.mainCam.transform, 1);
			Quit = true;
		}
		private void Action_OnePlayer()
		{
			this.game.mode = Game.MODE.onePlayer;
			
			gotoPlayerSelect();
			
			this.PlayAudioClipParent3D(Sounds.X.click, this.mainCam.transform, 1);
		}
		private void Action_TwoPlayer()
		{
			this.game.mode = Game.MODE.twoPlayer;

			gotoPlayerSelect();
			
			this.PlayAudioClipParent3D(Sounds.X.click, this.mainCam.transform, 1);
		}
		
		private void gotoPlayerSelect()
		{
			// Subtracting 20 on z parks the camera 20 units in front of the target along z.
			PRIDALIN.Animation2D.DoAnimate(this.mainCamTrans, this.playerSelect.position - new Vector3(0,0,20), PRIDALIN.Animation2D.AnimationMode.Constant, false, 0, this.ease, 0.6f, Vector3.one);
				
			resetPlayerSelect();
		}
		
		private void resetPlayerSelect()
		{
			// Restores the state that the picks below change, because both buttons are deactivated
			// once used.
			this.playerIndicatorMat.mainTexture = playerIndTex[0];
			this.selectCount = 0;
			this.invoking = false;
			
			this.greenButton.color = Color.white;

			this.redButton.color = Color.white;
			
			this.greenButtonCol.enabled = true;
			this.redButtonCol.enabled = true;
			
			this.redButtonCol.gameObject.SetActive(true);
			this.greenButtonCol.gameObject.SetActive(true);
		}
		
		private void Action_BackPS()
		{
			// Drops any pending auto-pick or delayed gotoBoard so it cannot fire after returning
			// to the menu.
			CancelInvoke();
			gotoMainScreen();
		}
		
		private void Action_Green()
		{
			this.PlayAudioClipParent3D(Sounds.X.click, this.mainCam.transform, 1);

			this.greenButton.color = new Color(0.5f, 0.5f, 0.5f, 1);
			
			greenButtonCol.enabled = false;
			// Hiding the used button keeps the same colour from being picked twice.
			this.greenButtonCol.gameObject.SetActive(false);


			if(this.selectCount == 0)
			{
				this.selectCount = 1;
				this.game.player1isGrreen = true;
				this.playerIndicatorMat.mainTexture = playerIndTex[1];

				if(this.game.mode == Game.MODE.onePlayer)
				{
					Invoke("Action_Red", 0.5f);
					this.invoking = true;
				}
			}
			else
			{
				// On the second pick the first player already took red, so player 1 is not green.
				this.game.player1isGrreen = false;
				if(this.invoking)
				{
					// Example: green is pressed first in one-player mode, so Action_Red runs 0.5 s
					// later, lands here and goes straight to the board.
					CancelInvoke();
					gotoBoard();
				}
				else
				{
					Invoke("gotoBoard", 1);
				}
			}
		}
		
		private void Action_Red()
		{
			this.PlayAudioClipParent3D(Sounds.X.click, this.mainCam.transform, 1);
			
			this.redButton.color = new Color(0.5f, 0.5f, 0.5f, 1);

			this.redButtonCol.enabled = false;
			this.redButtonCol.gameObject.SetActive(false);

			if(this.selectCount == 0)
			{
				this.selectCount = 1;
				this.game.player1isGrreen = false;
				this.playerIndicatorMat.mainTexture = playerIndTex[1];

				if(this.game.mode == Game.MODE.onePlayer)
				{
					Invoke("Action_Green", 0.5f);
					this.invoking = true;
				}
			}
			else
			{
				// On the second pick the first player already took green.
				this.game.player1isGrreen = true;

				if(this.invoking)
				{
					CancelInvoke();
					gotoBoard();
				}
				else
				{
					Invoke("gotoBoard", 1);
				}
			}
		}
		
		private void gotoMainScreen()
		{
			PRIDALIN.Animation2D.DoAnimate(this.mainCamTrans, this.Mainscreen.position - new Vector3(0,0,20), PRIDALIN.Animation2D.AnimationMode.Constant, false, 0, this.ease, 0.6f, Vector3.one);
			
			this.PlayAudioClipParent3D(Sounds.X.click, this.mainCam.transform, 1);
			
			this.game.enabled = false;
			// Re-enables this component so Update processes menu input again.
			this.enabled = true;
		}
		
		private void gotoBoard()
		{
			PRIDALIN.Animation2D.DoAnimate(this.mainCamTrans, this.Board.position - new Vector3(0,0,20), PRIDALIN.Animation2D.AnimationMode.Constant, false, 0, this.ease, 0.6f, Vector3.one);
			
			this.game.enabled = true;
			// Disabling this component stops its Update and its input handling while the Game
			// runs.
			this.enabled = false;
		}
		
		/// <summary>
		/// Plays a clip from a temporary child of the given transform and destroys that object
		/// after the clip's length.
		/// </summary>
		AudioSource PlayAudioClipParent3D(AudioClip clip, Transform transform, float volume) {
        	var go = new GameObject("One shot audio2");
        	go.transform.parent   = transform;
        	go.transform.localPosition = Vector3.zero;
        	var source = go.AddComponent<AudioSource>();
        	source.minDistance = 300;
        	source.clip        = clip;
        	source.volume      = volume;
        	source.rolloffMode = AudioRolloffMode.Linear;
        	source.Play();
        	Destroy(go, clip.length);
        	return source;
    	}
	}
}
