/*
 * Runs the main menu and the colour-pick screen. The mode buttons set the game mode and pan the
 * shared camera to the player-select screen. Each colour pick gives the next player that colour
 * and its material. After the second pick, the camera pans to the play area and control passes to
 * the GameState component in `that`. Awake writes the camera, the screen positions and the audio
 * source into GameInfo.A, so it has to run before any code that reads them.
 */
using UnityEngine;
using PRIDALIN;


public class MainScreenAndPlayerSelect : MonoBehaviour {
	
		public AudioSource wheelSource;
		public AudioSource SourceS;
		public Camera MianCam;
		public GameState that;
		public Material greenPlayer;
		public Material redPlayer;
		public Transform main;
		public Transform select;
		public Transform play;
		public Transform win;

		public PRIDALINAnimationCurve linear;
		private int selectedPlayer;
		public Material playerSelectionHint;
		public Texture[] playerTextures;

		public GameObject green;
		public GameObject red;
		public Texture greenTexture;
		public Texture redTexture;
		public AudioClip clickSound;
		public Material wheelBack;
		public Texture greenBack;
		public Texture redBack;

		public Material musicMat;
		public Texture MusicOn;
		public Texture MusicOff;

		private ButtonX x;
		public Material player1;
		public Material player2;
		void Awake()
		{
				GameInfo.A.mainCam=MianCam;
				GameInfo.A.mainCamTrans=GameInfo.A.mainCam.transform;
				GameInfo.A.currentView=GameInfo.Views.Main;
				// Gives the visible world width of the orthographic camera. For example, an aspect
				// ratio of 1.5 and an orthographic size of 5 give 1.5 × 5 × 2 = 15 units.
				GameInfo.A.screenWidth=PRIDALIN.UI.aspectRatio* GameInfo.A.mainCam.orthographicSize*2;
		// Every screen target is moved 20 units back along z from its anchor, so the camera ends
		// up in front of that screen rather than inside it.
		GameInfo.A.MainScreenPos=main.position+new Vector3(0,0,-20);
		GameInfo.A.PlayerSelectScreenPos=select.position+new Vector3(0,0,-20);
		GameInfo.A.PlayAreaScreenPos=play.position+new Vector3(0,0,-20);
		GameInfo.A.WinnerScreenPos=win.position+new Vector3(0,0,-20);

				selectedPlayer=0;
				// selectedPlayer counts the colours picked so far. At 0 the hint shows the first
				// texture.
				playerSelectionHint.mainTexture=playerTextures[selectedPlayer];
				player1.color=Color.white;
				player2.color=Color.white;

				if(Sounds.X!=null)
				{
					 Sounds.X.wheelSource=wheelSource;
					Sounds.X.source=SourceS;
				}
			if(GameInfo.A!=null)
			{GameInfo.A.audioSource=SourceS;}
				musicMat.mainTexture=MusicOn;
		}

		private void Action_Quit()
		{
				ZalteVio.ToddlerGarage.ToddlerContentMenu.Instance.CloseGame();
		}

		void OnEnable()
		{
				red.SetActive(true);
				green.SetActive(true);
				selectedPlayer=0;
				playerSelectionHint.mainTexture=playerTextures[selectedPlayer];
		}
	
		void Update ()
		{
				this.ProcessInput(GameInfo.A.mainCam);
		}

		void Action_OnePlayer()
		{
				GameInfo.A.gameMode=GameInfo.GameMode.OnePlayer;
				GoToPlayerSelection();
		}

		void Action_TwoPlayer()
		{
				GameInfo.A.gameMode=GameInfo.GameMode.TwoPlayer;
				GoToPlayerSelection();
		}
	
		void GoToPlayerSelection()
		{
		this.GetComponent<GameState>().RPSGame.SetActive(false);
				PlayAudioClipParent3D(clickSound, MianCam.transform, 1f);
				Animation2D.DoAnimate(GameInfo.A.mainCamTrans, GameInfo.A.PlayerSelectScreenPos, PRIDALIN.Animation2D.AnimationMode.ConstantVelocity, false, 0, linear, 0.5f, Vector3.one);
				GameInfo.A.currentView=GameInfo.Views.PlayerSelect;
		}

		void Action_Green()
		{
				green.SetActive(false);
				// A picked button is hidden, so the second player can only take the remaining
				// colour.
				if(selectedPlayer==0)
				{GameInfo.A.Player1Color=GameInfo.PlayerColor.Green;
						wheelBack.mainTexture=greenBack;
		
						GameInfo.A.Player1Rend.material=greenPlayer;
						playerSelectionHint.mainTexture=playerTextures[1];
						
						if(GameInfo.A.gameMode==GameInfo.GameMode.OnePlayer)
						{
								// In one-player mode the other colour goes to player 2 after one
								// second. The click sound at 0.9 seconds plays just before that
								// pick.
								Invoke("Action_Red",1f);
								Invoke("playSound",0.9f);
						}
				}
				else if(selectedPlayer==1)
				{CancelInvoke();
						// The CancelInvoke above drops any pending auto-pick, so a manual second
						// pick is not followed by a third.
						GameInfo.A.Player2Color=GameInfo.PlayerColor.Green;
						GameInfo.A.Player2Rend.material=greenPlayer;
				}

				// The second pick brings the count to 2, which starts the move to the play area.
				selectedPlayer++;
				if(selectedPlayer==2)
				{GotoPlayArea();}
		}

		void Action_Red()
		{ 
				red.SetActive(false);
				if(selectedPlayer==0)
				{GameInfo.A.Player1Color=GameInfo.PlayerColor.Red;
						GameInfo.A.Player1Rend.material=redPlayer;
						wheelBack.mainTexture=redBack;
						playerSelectionHint.mainTexture=playerTextures[1];
						
						if(GameInfo.A.gameMode==GameInfo.GameMode.OnePlayer)
						{	
								Invoke("Action_Green",1);
								Invoke("playSound",0.9f);
						}
				}
				else if(selectedPlayer==1)
				{CancelInvoke();
						GameInfo.A.Player2Color=GameInfo.PlayerColor.Red;
						GameInfo.A.Player2Rend.material=redPlayer;
				}
		
				selectedPlayer++;
				if(selectedPlayer==2)
				{GotoPlayArea();}
		}

		void playSound()
		{
				PlayAudioClipParent3D(clickSound, MianCam.transform, 1f);
		}
	
		void Action_Back()
		{
				PlayAudioClipParent3D(clickSound, MianCam.transform, 1f);
				CancelInvoke();
				// The shared source is stopped and pending picks are cancelled, so nothing from
				// the abandoned selection plays on or fires later.
				GameInfo.A.audioSource.Stop();
				// The picks are reset 1.2 seconds later, after the 0.5 second pan back to the main
				// screen has finished.
				Invoke("resetPlayerSelect",1.2f);
				Animation2D.DoAnimate(GameInfo.A.mainCamTrans, GameInfo.A.MainScreenPos, PRIDALIN.Animation2D.AnimationMode.ConstantVelocity, false, 0, linear, 0.5f, Vector3.one);
		
				that.enabled=false;
                this.enabled=true;
		}

		void resetPlayerSelect()
		{
				red.SetActive(true);
				green.SetActive(true);
				selectedPlayer=0;
				playerSelectionHint.mainTexture=playerTextures[selectedPlayer];
		}
		void GotoPlayArea()
		{
				Animation2D.DoAnimate(GameInfo.A.mainCamTrans, GameInfo.A.PlayAreaScreenPos, PRIDALIN.Animation2D.AnimationMode.ConstantVelocity, false, 0, linear, 0.5f, Vector3.one);
				GameInfo.A.currentView=GameInfo.Views.PlayArea;
		// Enabling GameState and disabling this component stops this Update, so input here is no
		// longer handled during play.
		that.enabled=true;
		this.enabled=false;
		}
		/// <summary>
		/// Plays a clip from a temporary child of the given transform and returns its source. A
		/// minDistance of 300 with linear rolloff keeps the volume even near the camera.
		/// </summary>
		private AudioSource PlayAudioClipParent3D(AudioClip clip, Transform transform, float volume) {
       
				var audioSourceClip = new GameObject("One shot audio2");
				audioSourceClip.transform.parent = transform;
                audioSourceClip.transform.localPosition = Vector3.zero;
                var audioSource = audioSourceClip.AddComponent<AudioSource>();
                audioSource.minDistance = 300;
                audioSource.clip = clip;
                audioSource.volume = volume;
                audioSource.rolloffMode = AudioRolloffMode.Linear;
                audioSource.Play();
                // The delayed Destroy removes the temporary object once the clip has finished
                // playing.
                Destroy(audioSourceClip, clip.length);
                return audioSource;
        }
}
