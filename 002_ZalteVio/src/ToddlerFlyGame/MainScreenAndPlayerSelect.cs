/*
 * Runs the title and player-select screens before play starts. The Action_ methods choose one- or
 * two-player mode, which colour player one takes, or quitting. Choices move the camera between the
 * Mainscreen, playerSelect and Board anchors. Choosing the board enables Game and disables this
 * component. selectCount and invoking track the colour picks. In one-player mode the second colour
 * is picked automatically half a second after the first.
 */
using UnityEngine;
using PRIDALIN;
namespace ToddlerFlyGame
{
	public class MainScreenAndPlayerSelect : MonoBehaviour {

		Camera mainCam;
		Transform mainCamTrans;
		public Transform playerSelect;
		public Transform Mainscreen;
		public Transform Board;
		
		PRIDALINAnimationCurve ease;
		public Game game;
		
		public AudioSource wheelSource;
		public AudioSource SourceS;
		
		int selectCount;
		bool invoking;
		/// <summary>
		/// Starts true so the first mode press is accepted; a mode choice clears it and
		/// enableSetMode sets it again.
		/// </summary>
		bool setMode = true;
		
		// Use this for initialization
		void Start () {
		
			setMode=true;
			// Forces the music setting to 1 at start, which also sets full listener volume and the
			// matching texture.
			Sounds.X.musix=1;
			PlayerPrefsX.SetInt("music",1) ;
			PlayerPrefs.Save();
			
			mainCam = Camera.main;
			mainCamTrans = mainCam.transform;
			
			ease = new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0, 1, 1));
			
			// Points the shared Sounds instance at this scene's sources, so Sounds.Play uses
			// SourceS.
			Sounds.X.wheelSource = wheelSource;
			Sounds.X.source = SourceS;
		}
		
		bool Quit;	
		
		float QuitGameTimmer;
	
		// Update is called once per frame
		void Update () {
		
			this.ProcessInput(mainCam);
			
			if (Quit)
			{
				QuitGameTimmer += Time.deltaTime;
				// Once more than 0.2 s has passed since the back press, the shared Sounds
				// reference is cleared and IndiaScene is loaded.
				if (QuitGameTimmer > .2f)
				{
					Sounds.X = null;
					Application.LoadLevel("IndiaScene");
				}
			}
			
			
			
		}
		
		void Action_BackPS2_TouchDown()
		{
			PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
			Quit = true;
		}
		
		void Action_OnePlayer_TouchDown()
		{
			PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
			// The click still plays when the press is ignored because setMode is false.
			if(!setMode) return;
			
			game.mode = Game.MODE.onePlayer;
			setMode=false;
			gotoPlayerSelect();
		}
		
		void Action_TwoPlayer_TouchDown()
		{
			PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
			if(!setMode) return;
			
			game.mode = Game.MODE.twoPlayer;
			setMode=false;
			gotoPlayerSelect();
			
		}
		
		void gotoPlayerSelect()
		{
				// The camera target is playerSelect's position shifted 20 units toward negative z,
				// eased by the in-out curve.
				mainCamTrans.DoAnimate(playerSelect.position-new Vector3(0,0,20),Animation2D.AnimationMode.fixedTime,false,0,ease,.6f,Vector3.one);
				resetPlayerSelect();
				Invoke("enableSetMode",.7f);
			
		}
		
		void resetPlayerSelect()
		{
			// Button presses grey out and deactivate the buttons, so a return visit must restore
			// colours, colliders and counters here.
			playerIndicatorMat.mainTexture = playerIndTex[0];
			selectCount=0;
			invoking=false;
			
			greenButton.color = Color.white;
			redButton.color = Color.white;
			
			greenButtonCol.enabled=true;
			redButtonCol.enabled=true;
			
			enableSetMode();
			
			
			greenButtonCol.gameObject.SetActive(true);
			redButtonCol.gameObject.SetActive(true);
				
		}
		
		void Action_BackPS_TouchDown()
		{
			PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
			// Cancels any pending auto-pick, gotoBoard or enableSetMode call on this component
			// before heading back.
			CancelInvoke();
			gotoMainScreen();
			
		}
		
		void enableSetMode()
		{
			setMode=true;
		}
		
		public Material playerIndicatorMat;
		public Texture[] playerIndTex;
		
		public Material greenButton;
		public Material redButton;
		
		public Collider greenButtonCol;
		public Collider redButtonCol;
		
		void Action_Green_TouchDown()
		{
			PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
			greenButton.color = new Color(.5f,.5f,.5f,1);
			greenButtonCol.enabled = false;
			greenButtonCol.gameObject.SetActive(false);
			// selectCount 0 means the first pick, so the first player takes green; in one-player
			// mode red is pressed automatically after 0.5 s.
			if (selectCount ==0)
			{
				selectCount =1;
				game.player1isGrreen = true;
				playerIndicatorMat.mainTexture = playerIndTex[1];
				if (game.mode == Game.MODE.onePlayer)
				{
					Invoke("Action_Red_TouchDown",.5f);
					invoking= true;
				}
			}
			else
			{
				// Second pick: red went first, so player one is red. An automatic pick goes to the
				// board at once; a human pick waits 1 s.
				game.player1isGrreen = false;
				if (invoking)
				{
					CancelInvoke();
					gotoBoard();
				}
				else
					Invoke("gotoBoard",1);
			}
			
		}
		
		void Action_Red_TouchDown()
		{
			PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
			
			redButton.color = new Color(.5f,.5f,.5f,1);
			redButtonCol.enabled=false;
			redButtonCol.gameObject.SetActive(false);
			if (selectCount ==0)
			{
				selectCount =1;
				game.player1isGrreen = false;
				playerIndicatorMat.mainTexture = playerIndTex[1];
				
				if (game.mode == Game.MODE.onePlayer)
				{
					Invoke("Action_Green_TouchDown",.5f);
					invoking= true;
				}
			}
			else
			{
				// Example, one player presses green: selectCount becomes 1 and player1isGrreen
				// true. At 0.5 s this branch runs with invoking true and keeps player1isGrreen
				// true. gotoBoard then runs immediately.
				game.player1isGrreen = true;
				if (invoking)
				{
					CancelInvoke();
					gotoBoard();
				}
				else
					Invoke("gotoBoard",1);
			}
		}
		
		void gotoMainScreen()
		{
		
			mainCamTrans.DoAnimate(Mainscreen.position-new Vector3(0,0,20),Animation2D.AnimationMode.fixedTime,false,0,ease,.6f,Vector3.one);
		}
		
		void gotoBoard()
		{
			mainCamTrans.DoAnimate(Board.position-new Vector3(0,0,20),Animation2D.AnimationMode.fixedTime,false,0,ease,.6f,Vector3.one);
			// Enabling Game and disabling this component stops this Update, so input and the quit
			// timer stop here.
			game.enabled = true;
			this.enabled =false;
		}
		/// <summary>
		/// Each call creates a temporary child of the camera with its own AudioSource, so
		/// overlapping clicks don't cut each other or the shared source.
		/// </summary>
		AudioSource PlayAudioClipParent3D(AudioClip clip, Camera transform, float volume) {
	        //create a new gameobject which will act as our sound source.
	        GameObject soundSource = new GameObject("One shot audio2");
	        //parent it to the target
	        soundSource.transform.parent = transform.transform;
	        
	        //zero out the local position relative to our parent.
	        soundSource.transform.localPosition = Vector3.zero;
	        
	        //create the audio source, and set its properties.
	        AudioSource audioSource = soundSource.AddComponent<AudioSource>();
	        // Together with linear rolloff and zero local offset, the large minDistance keeps
	        // distance from lowering the volume.
	        audioSource.minDistance = 300;
	        audioSource.clip = clip;
	        audioSource.volume = volume;   
	        audioSource.rolloffMode = AudioRolloffMode.Linear;    
	        //finally play the sound.
	        audioSource.Play();
	        // destroy the object after the clip is finished playing.
	        Destroy(soundSource, clip.length);
	        // The returned source is destroyed with its object after clip.length seconds; the
	        // callers here ignore it.
	        return audioSource;
	    }
	}
}
