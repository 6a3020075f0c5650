/*
 * Runs the menus before a match: a main screen, a difficulty screen for single player, and a
 * swipeable three-card carousel for choosing characters, after which control passes to the
 * PlayArea component. Every screen change moves the camera with Animation2D so that it sits 20
 * units in front of the target screen. Choices are written into FIAR.X: the mode, the difficulty,
 * and each player's character number, portrait and token texture. The carousel state lives in
 * currentIndex, goLeft/goRight, timer, scrollInput and dragging, and Start must load charactersTex
 * before any of the index properties are read. Apart from Action_character, the Action_ methods
 * have no callers inside this class.
 */
using UnityEngine;
using System.Collections;
using ZalteVio;
using System.Collections.Generic;
using ZalteVio.ToddlerGarage;
namespace ZalteVio.FIARN{
public class MainScreenAndChoosePlayer : MonoBehaviour
{
	public AudioSource SourceS;
	public TextAsset[] CharactherAsset;
	public Texture[] charactersTex;
	public Vector3[] scales;
	public Texture[] tokensTex;
	/// <summary>
	/// Reused colour buffers in which only alpha changes: white tints cards no one has picked, and
	/// black tints the card player 1 picked.
	/// </summary>
	Color c = Color.white,d=Color.black;
	
	public Camera mainCam;
	public Transform mainCamTrans;
	public Transform PlayerSelect;
	public Transform DifSelect;
	public Transform playArea;
	public PRIDALIN.PRIDALINAnimationCurve linear;

	public PlayArea that;
	public GameObject leftDown;
	public Material playerInd;
	public Texture p1Texture;
	public Texture p2Texture;
	int totalTextures{get{return charactersTex.Length;}}
	int nextIndex{get{return (currentIndex+1)%totalTextures;}}
	/// <summary>
	/// Adding totalTextures before the second modulo keeps the result non-negative, because C# %
	/// keeps the sign of the left side; with 5 textures and currentIndex 0, -1%5 is -1, plus 5
	/// gives 4, and 4%5 is 4.
	/// </summary>
	int prevIndex{get{return((currentIndex-1)%totalTextures + totalTextures)%totalTextures;}}

	/// <summary>
	/// A true flag means a slide is running; timer goes from 0 to 1 during it.
	/// </summary>
	bool goLeft=false,goRight=false;
	float timer =0.0f;
	int currentIndex=0;
	public Vector3 leftPos,rightPos,centerPos;
	public Vector3 leftFarPos,rightFarPos;
	public Transform leftTrans,rightTrans,centerTrans,tempTrans;
	public Material leftMat,rightMat,centerMat,tempMat;
	public Material musicMat;
	public Texture MusicOn,MusicOff;
	public Rect centerRect;
	Vector3 target,origin;
	Vector3 downpos;
	/// <summary>
	/// scrollInput gates both swipes and taps; it is cleared while a slide runs and set again when
	/// the slide ends.
	/// </summary>
	bool scrollInput=false, dragging=false;
	/// <summary>
	/// 100 means player 1 has not picked yet, so comparisons with carousel indices fail while there
	/// are at most 100 characters.
	/// </summary>
	int player1Selected=100;
	public Transform mainScreen;
	public Transform playerChooseScreen;
	public Transform diffChooseScreen;
	/// <summary>
	/// 0 while player 1 is choosing and 1 while player 2 (or the computer) is choosing.
	/// </summary>
	int playerSelectCount=0;
	/// <summary>
	/// True while a selectRandom coroutine is waiting, so that a manual second pick can cancel it.
	/// </summary>
	bool selectCoroutined=false;


	// Use this for initialization
	void Start ()
	{
		if(PRIDALIN.TouchDragManager.Instance)
		{
			PRIDALIN.TouchDragManager.Instance.gameObject.SetActive(true);
		}
		// Each TextAsset's bytes are decoded into a new Texture2D that replaces the inspector
		// texture, so CharactherAsset needs at least as many entries as charactersTex; LoadImage
		// resizes the 1x1 placeholder.
		for(int i=0;i<charactersTex.Length;i++)
		{
			Texture2D temp = new Texture2D(1,1,TextureFormat.ARGB32,false);
			temp.LoadImage(CharactherAsset[i].bytes);
			charactersTex[i] = temp;
			Resources.UnloadAsset(CharactherAsset[i]);
		}
		// Music is switched on at every Start, and the icon is set to match.
		PRIDALIN.PlayerPrefsX.SetInt("music", 1);
		Sounds.X.musix =1;
		PlayerPrefs.Save();
		musicMat.mainTexture=MusicOn;
		Sounds.X.source=SourceS;
		PRIDALIN.ButtonXExtension.SetButtonClickSound(Sounds.X.click, 1f);
		// Builds the screen-pixel tap area of the centre card: its lower-left corner goes through
		// WorldToScreenPoint, and its side is the world width times pixels per world unit, for
		// example 2 * 1000 / (5 * 2) = 200 px for scale 2, screen height 1000 and orthographic
		// size 5.
		Vector3 centerScreenPos = centerTrans.localPosition;
		float halfSize = centerTrans.localScale.x*0.5f;
		centerScreenPos.x= centerScreenPos.x -  halfSize;
		centerScreenPos.y= centerScreenPos.y -  halfSize;
		centerScreenPos = mainCam.WorldToScreenPoint(centerScreenPos);
		float pixelDimension =(2*halfSize)*PRIDALIN.UI.screenHeight/(mainCam.orthographicSize*2.0f);
		centerRect=new Rect(centerScreenPos.x,centerScreenPos.y,pixelDimension,pixelDimension);

		currentIndex=0;
		leftPos = leftTrans.position;
		// The far positions lie 3 units outside the side slots, where cards enter and leave during
		// a slide.
		leftFarPos = leftPos - new Vector3(3,0,0);
		rightPos = rightTrans.position;
		rightFarPos = rightPos + new Vector3(3,0,0);
		centerPos = centerTrans.position;
		
		// With currentIndex 0, the left card shows the last character because the carousel wraps.
		leftMat.mainTexture = charactersTex[prevIndex];
		centerMat.mainTexture = charactersTex[currentIndex];
		rightMat.mainTexture = charactersTex[nextIndex];
	}
	void OnEnable()
	{
		// Also runs when BackPC re-enables this component; clearing the flags keeps a
		// half-finished slide or drag from resuming.
		FIAR.X.init(leftDown,0.2537824f,0.2538798f);
		goLeft = goRight = false;
		dragging=false;
		scrollInput=false;
	}
	void Update()
	{
		PRIDALIN.ButtonXExtension.ProcessInput(this,mainCam);

		if(scrollInput)
		{
			// Records where the press started so that later frames can measure the horizontal
			// drag.
			if(PRIDALIN.InputX.GetMouseButtonDown(0))
			{
				downpos=Input.mousePosition;
				dragging=true;
			}
		}
		
		if(scrollInput&&dragging)
		{
			Vector3 diff = Input.mousePosition - downpos;
			// A drag more than 40 px to the left starts a left slide. currentIndex moves on before
			// the animation, so during the slide nextIndex is the incoming card; for example, with
			// 5 cards, index 4 becomes 0 and the temp card gets texture 1 at rightFarPos.
			if(diff.x<-40)
			{
				timer=0;
				goLeft=true;
				scrollInput=false;
				tempTrans.position=rightFarPos;
				currentIndex=nextIndex;
				tempMat.mainTexture = charactersTex[nextIndex];
				tempTrans.localScale = scales[nextIndex];
			}
			else if(diff.x>40)
			{
				timer=0;
				goRight=true;
				scrollInput=false;
				tempTrans.position=leftFarPos;
				currentIndex=prevIndex;
				tempMat.mainTexture = charactersTex[prevIndex];
				tempTrans.localScale = scales[prevIndex];
			}
		}
		// A release counts as a tap only if the finger moved less than 10 px sideways and ended
		// inside centerRect; a drag past 40 px has already cleared scrollInput.
		if(scrollInput&&PRIDALIN.InputX.GetMouseButtonUp(0))
		{
			Vector3 diff = Input.mousePosition - downpos;
			dragging=false;

			if(Mathf.Abs(diff.x)<10&&centerRect.Contains(Input.mousePosition))
			{
				Action_character(currentIndex);
			}
		}
		if(goLeft)
		{
			
			// Each frame moves the four cards one slot to the left, fades them toward the alpha of
			// their new slot, and swaps the 1.4x centre scale from the outgoing card to the
			// incoming one.
			if(timer<1.0f)
			{
				centerTrans.position = Vector3.Lerp(centerPos,leftPos,timer);
				rightTrans.position = Vector3.Lerp(rightPos,centerPos,timer);
				leftTrans.position = Vector3.Lerp(leftPos,leftFarPos,timer);
				tempTrans.position = Vector3.Lerp(rightFarPos,rightPos,timer);
				rightTrans.localScale = Vector3.Lerp(scales[currentIndex],scales[currentIndex]*1.4f,timer);
				centerTrans.localScale = Vector3.Lerp(scales[prevIndex]*1.4f,scales[prevIndex],timer);

				if(nextIndex == player1Selected)
				{
					d.a=Mathf.Lerp(0 , 0.5f, timer);
					tempMat.color = d;
				}
				else
				{
					c.a=Mathf.Lerp(0 , 0.5f, timer);
					tempMat.color = c;
				}

				if(prevIndex==player1Selected)
				{
					d.a = Mathf.Lerp(1 , 0.5f, timer);
					centerMat.color = d;
				}
				else 
				{
					c.a = Mathf.Lerp(1 , 0.5f, timer);
					centerMat.color = c;
				}

				// The outgoing left card is no longer tied to an index after the shift, so its
				// tint is read back: red below 0.5 means black, which marks player 1's pick.
				Color temp = leftMat.color;
				if(temp.r<0.5f)
				{
					d.a = Mathf.Lerp(0.5f , 0, timer);
					leftMat.color = d;
				}
				else
				{
					c.a = Mathf.Lerp(0.5f , 0, timer);
					leftMat.color = c;
				}

				if(currentIndex==player1Selected)
				{
					d.a =Mathf.Lerp(0.5f , 1, timer);
					rightMat.color = d;
				}
				else
				{
					c.a =Mathf.Lerp(0.5f , 1, timer);
					rightMat.color = c;
				}
				// The factor 2 makes a slide last about half a second.
				timer+=Time.deltaTime*2.0f;
			}
			else
			{
				// At the end every transform snaps back to its fixed slot and the textures are
				// reassigned to prev, current and next, so the same three card objects stay in
				// place; the temp card is hidden by alpha 0.
				goLeft=false;
				dragging=false;
				scrollInput=true;

				rightMat.mainTexture = charactersTex[nextIndex];
				rightTrans.position = rightPos;
				rightTrans.localScale = scales[nextIndex];

				centerMat.mainTexture = charactersTex[currentIndex];
				if(currentIndex == player1Selected)
				{
					centerMat.color = Color.black;
				}
				else
				{
					centerMat.color = Color.white;
				}
				centerTrans.position = centerPos;
				centerTrans.localScale = scales[currentIndex]*1.4f;

				leftMat.mainTexture = charactersTex[prevIndex];
				leftTrans.localScale = scales[prevIndex];

				c.a =d.a=0.5f;
				if(prevIndex==player1Selected)
				{
					leftMat.color=d;
				}
				else
				{
					leftMat.color = c;
				}
				if(nextIndex == player1Selected)
				{
					rightMat.color=d;
				}
				else
				{
					rightMat.color = c;
				}

				c.a = d.a = 0;

				tempMat.color = c;

				leftTrans.position = leftPos;
			}
		}		
		if(goRight)
		{
			
			// The mirror of the left slide: cards move one slot to the right, and the outgoing
			// right card's tint is read from its red channel.
			if(timer<1.0f)
			{
				centerTrans.position = Vector3.Lerp(centerPos,rightPos,timer);
				leftTrans.position = Vector3.Lerp(leftPos,centerPos,timer);
				rightTrans.position = Vector3.Lerp(rightPos,rightFarPos,timer);
				tempTrans.position = Vector3.Lerp(leftFarPos,leftPos,timer);
				leftTrans.localScale = Vector3.Lerp(scales[currentIndex],scales[currentIndex]*1.4f,timer);
				centerTrans.localScale = Vector3.Lerp(scales[nextIndex]*1.4f,scales[nextIndex],timer);

				if(prevIndex == player1Selected)
				{
					d.a=Mathf.Lerp(0 , 0.5f, timer);
					tempMat.color = d;
				}
				else
				{
					c.a=Mathf.Lerp(0 , 0.5f, timer);
					tempMat.color = c;
				}


				if(nextIndex == player1Selected)
				{
					d.a=Mathf.Lerp(1 , 0.5f, timer);
					centerMat.color = d;
				}
				else
				{
					c.a=Mathf.Lerp(1 , 0.5f, timer);
					centerMat.color = c;
				}
				if(currentIndex == player1Selected)
				{
					d.a = Mathf.Lerp(0.5f , 1, timer);
					leftMat.color = d;
				}
				else
				{
					c.a = Mathf.Lerp(0.5f , 1, timer);
					leftMat.color = c;
				}

				if(rightMat.color.r<0.5f)
				{
					d.a= Mathf.Lerp(0.5f , 0, timer);
					rightMat.color = d;
				}
				else
				{
					c.a= Mathf.Lerp(0.5f , 0, timer);
					rightMat.color = c;
				}
				timer+=Time.deltaTime*2.0f;
			}
			else
			{
				goRight=false;
				dragging=false;
				scrollInput=true;

				rightMat.mainTexture = charactersTex[nextIndex];
				rightTrans.position = rightPos;
				rightTrans.localScale = scales[nextIndex];
				
				centerMat.mainTexture = charactersTex[currentIndex];
				if(currentIndex == player1Selected)
				{
					centerMat.color = Color.black;
				}
				else
				{
					centerMat.color = Color.white;
				}
				centerTrans.position = centerPos;
				centerTrans.localScale = scales[currentIndex]*1.4f;
				
				leftMat.mainTexture = charactersTex[prevIndex];
				leftTrans.localScale = scales[prevIndex];
				
				c.a =d.a=0.5f;
				if(prevIndex==player1Selected)
				{
					leftMat.color=d;
				}
				else
				{
					leftMat.color = c;
				}

				if(nextIndex == player1Selected)
				{
					rightMat.color=d;
				}
				else
				{
					rightMat.color = c;
				}

				c.a = 0;

				tempMat.color = c;
				
				leftTrans.position = leftPos;
			}
		}		
	}
	void Action_Single()
	{
		PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);
		FIAR.X.singlePlayer=true;
		ChangeScreen();
	}
	void Action_Multi()
	{
		PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);
		FIAR.X.singlePlayer=false;
		ChangeScreen();
	}
	void ChangeScreen()
	{
		// Single player goes to the difficulty screen first; multiplayer goes straight to
		// character choice.
		if(FIAR.X.singlePlayer)
		{
			PRIDALIN.Animation2D.DoAnimate(mainCamTrans,DifSelect.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.one);
		}
		else
		{
			StartCoroutine(goToPlayerChoose());
		}
	}
	void Action_Quit()
	{
		// When ToddlerContentMenu is present, the game closes through it; otherwise Sounds.X is
		// cleared and another scene is loaded.
		if(ToddlerContentMenu.Instance)
		{
			PlayAudioClipParent3D(GetComponent<Sounds>().click,mainCam.transform,1);
			PRIDALIN.TouchDragManager.Instance.enabled=false;
			ToddlerContentMenu.Instance.CloseGame();
		}
		else
		{
			Sounds.X = null;
			Application.LoadLevel("IndiaScene");
		}
	}

	void Action_Easy()
	{
		PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);
		
		// Input stays off until enable runs 0.6 s later, just after the 0.5 s camera move, so taps
		// made during the move are ignored.
		PRIDALIN.InputX.enabled=false;
		resetPlayerSelect();
		FIAR.X.diffMode = FIAR.difficulty.easy;
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans, PlayerSelect.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.one);
		Invoke("enable",0.6f);
	}
	void Action_Medium()
	{
		PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);
		
		PRIDALIN.InputX.enabled=false;
		resetPlayerSelect();
		FIAR.X.diffMode = FIAR.difficulty.medium;
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans,PlayerSelect.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.one);
		Invoke("enable",0.6f);
	}
	void Action_Hard()
	{
		PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);
		
		PRIDALIN.InputX.enabled=false;
		resetPlayerSelect();
		FIAR.X.diffMode = FIAR.difficulty.hard;
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans, PlayerSelect.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.one);
		Invoke("enable",0.6f);
	}
	void enable()
	{
		PRIDALIN.InputX.enabled=true;
	}
	IEnumerator goToPlayerChoose()
	{
		resetPlayerSelect();
		// The main screen panel is moved next to the difficulty screen and the camera is placed in
		// front of it, so the move to the player-choice screen starts from the main screen's
		// image; after the 0.5 s move the panel returns to the origin.
		mainScreen.position = diffChooseScreen.position - new Vector3(0,0,20);
		mainCamTrans.position = mainScreen.position - new Vector3(0,0,20);
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans,playerChooseScreen.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.right);
		yield return new WaitForSeconds(0.5f);
		mainScreen.position = Vector3.zero;
	}
	void Action_character(int index)
	{
		// The centre card turns black at once, marking the pick before any slide redraws it.
		centerMat.color=Color.black;
		PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);

		// The first pick stores player 1 and switches the indicator to the player 2 texture; in
		// single player, selectRandom is started by name so that StopCoroutine by name can cancel
		// it.
		if(playerSelectCount==0)
		{
			
			FIAR.X.p1charNumber = index;
			FIAR.X.player1Character = charactersTex[index];
			FIAR.X.player1TokenTexture = tokensTex[index];
			playerSelectCount++;
			
			player1Selected = index;
			playerInd.mainTexture = p2Texture;

			if(FIAR.X.singlePlayer)
			{
				StartCoroutine("selectRandom",index);
				selectCoroutined = true;
			}
		}
		else if(playerSelectCount==1)
		{
			
			// Player 2 cannot take player 1's character; a manual pick made while selectRandom is
			// still waiting cancels it and takes the slot.
			if(player1Selected==index)
			{
				return;
			}
			if(selectCoroutined)
			{
				StopCoroutine("selectRandom");
				selectCoroutined=false;
			}

			FIAR.X.p2charNumber = index;
			FIAR.X.player2Character = charactersTex[index];
			FIAR.X.player2TokenTexture = tokensTex[index];
			goToPlayArea();
		}

	}
	void Action_Back()
	{
		PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);
		// (0,0,-20) is the camera position for the main screen.
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans,new Vector3(0,0,-20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.one);
	}
	void Action_BackPC()
	{
		PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);
		// Cancels a pending computer pick; PlayArea is then disabled and this component
		// re-enabled, which runs OnEnable.
		StopCoroutine("selectRandom");
		if(!FIAR.X.singlePlayer)
		{
			StartCoroutine(gotoMainScreen());
		}
		else
		{
			PRIDALIN.Animation2D.DoAnimate(mainCamTrans,diffChooseScreen.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.right);
		}
		that.enabled=false;
		this.enabled=true;
	}
	IEnumerator gotoMainScreen()
	{
		mainScreen.position = diffChooseScreen.position - new Vector3(0,0,20);
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans,mainScreen.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.right);
		// The 0.6 s wait outlasts the 0.5 s move before the panel and camera snap back to their
		// home positions.
		yield return new WaitForSeconds(0.6f);
		mainScreen.position = Vector3.zero;
		mainCamTrans.position = new Vector3(0,0,-20);
	}
	IEnumerator selectRandom(int p1)
	{
		// The integer Random.Range excludes its upper bound, so it gives 0 to 4, redrawn until it
		// differs from player 1's index; only the first five characters can become the computer's
		// pick.
		int r = Random.Range(0,5);
		while(r==p1)
		{
			r = Random.Range(0,5);
			Debug.Log("Random2:"+r);
		}
		yield return new WaitForSeconds(1.0f);
		
		Action_character(r);
		selectCoroutined = false;
	}
	void goToPlayArea()
	{
		
		// Disabling this component stops the carousel's Update while PlayArea runs.
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans,playArea.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.MoveTo,false,0,linear,0.5f,Vector3.one);
		that.enabled=true;
		this.enabled=false;
	}
	/// <summary>
	/// Puts the carousel back into its resting state around the current index, which is kept, so
	/// the carousel reopens where it was left.
	/// </summary>
	void resetPlayerSelect()
	{
		playerSelectCount=0;
		playerInd.mainTexture = p1Texture;
		
		scrollInput=true;
		dragging=false;
		player1Selected = 100;
		goRight=goLeft=false;
		dragging=false;
		
		
		rightMat.mainTexture = charactersTex[nextIndex];
		rightTrans.localScale = scales[nextIndex];
		rightTrans.position = rightPos;
		
		centerMat.mainTexture = charactersTex[currentIndex];
		centerTrans.localScale = scales[currentIndex]*1.4f;
		centerMat.color = Color.white;
		centerTrans.position = centerPos;
		
		leftMat.mainTexture = charactersTex[prevIndex];
		leftTrans.localScale = scales[prevIndex];
		
		
		c.a=0.5f;
		leftMat.color=c;
		rightMat.color = c;
		c.a=0;
		tempMat.color = c;
		leftTrans.position = leftPos;
	}
	AudioSource PlayAudioClipParent3D( AudioClip clip, Transform transform, float volume  )
	{
		// A temporary child of the given transform plays the clip and is destroyed after the
		// clip's length; callers ignore the returned source.
		GameObject gameObject = new GameObject( "One shot audio" );
		gameObject.transform.parent=transform;
		gameObject.transform.localPosition = Vector3.zero;
		AudioSource audioSource = ( AudioSource ) gameObject.AddComponent( typeof( AudioSource ) );
		audioSource.clip = clip;
		audioSource.volume = volume;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.Play(); 
		Destroy( gameObject, clip.length );
		return audioSource;
	}
}
}
