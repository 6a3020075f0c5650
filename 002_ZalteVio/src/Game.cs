using System;
using System.Collections;
using UnityEngine;

public class Game : MonoBehaviour
{
	/// <summary>
	/// One square of the board. Squares form a doubly linked list that Initialize builds from
	/// placeTrans, so movement walks nextPlace or prevPlace one square at a time. The index equals
	/// the square's slot in places, and shortcuts rely on that when they jump by index arithmetic.
	/// </summary>
	public class place{
		public Vector3 pos;
		public int index;
		public place nextPlace;
		public place prevPlace;
		public TYPE type;
		public place(Vector3 p, int i, place prev, place next){
			pos = p;
			index = i;
			prevPlace = prev;
			nextPlace = next;
		}
		/// <summary>
		/// Starts at 1, so a place whose type was never assigned holds 0 and matches none of the
		/// cases in MoveCompleteEvent.
		/// </summary>
		public enum TYPE{
			normal = 1,
			wheel,
			extraMove,
			end

		}
	}
	public enum MODE{
		onePlayer= 1,
		twoPlayer
	}
	/// <summary>
	/// Face shown on the die, 0 to 5. It is kept in step with the dice texture through the diceNum
	/// setter.
	/// </summary>
	int DICE_NUM;
	public Material diceMat, diceBackMat;
	public Texture[] diceTex;
	public Material arrowMat;
	public Material wheelMat,wheelBackMat;
	public Transform wheelparent, wheelTrans;
	public Camera mainCam;
	public Transform mainCamTrans;
	public ToddlerFlyGame.MainScreenAndPlayerSelect mainScript;
	public Transform winScreen;
	public Material trophy;
	public Texture[] trophies;
	public Transform[] placeTrans;
	public place[] places;
	/// <summary>
	/// When set, setTurn keeps the same player for one more turn and then clears it.
	/// </summary>
	public bool extraTurn;
	/// <summary>
	/// Per-player flags that make setTurn pass over that player once.
	/// </summary>
	public bool skipTurn1;
	public bool skipTurn2;
	public int turn;
	public TextMesh text;
	public Transform textTrans;
	public GameObject textObj;
	public MODE mode;
	public bool player1isGrreen ;
	public Material Card1Mat, Card2Mat, Card3Mat;
	public Transform card1, card2, card3;
	public GameObject CardParent;
	public bool[] moveTypeOfCard;
	public Texture goodCardGoForward,goodCardExtraTurn,
	badCardGoBack,badCardSkipTurn,goodCardBack, badCardBack;
	public GameObject player1, player2;
	public place player1place, player2place;
	Transform p1t, p2t;
	Material p1m, p2m;
	public GameObject turnInd;
	public Transform turnIndTrans;
	public Material turnIndMat, turnIndBackMat;
	public PRIDALIN.PRIDALINAnimationCurve enter, exit, ease;
	public Texture greenCircle,redCircle,greenSomething,redSomething;
	public GameObject fireWork;
	public PRIDALIN.PRIDALINAnimationCurve[] shortcutCurves;
	public Collider backButtonCol;
	/// <summary>
	/// Wheel spin state. ShowAndSpinWheel sets it, Update advances it, and stopEverything clears
	/// it.
	/// </summary>
	bool spinning;
	float timer;
	float dx;
	public Collider[] cols;
	public Texture[] randomCards;
	/// <summary>
	/// Range(0,100) gives 0 to 99, and taking it modulo 6 maps it onto a face index 0 to 5.
	/// </summary>
	int randomDice{
		get{
			return UnityEngine.Random.Range(0,100)%6;
		}
	}
	/// <summary>
	/// Setting the value swaps the die texture, so any value outside 0 to 5 fails on the diceTex
	/// lookup.
	/// </summary>
	public int diceNum{//diceNum is 0 to 5
		get{
			return DICE_NUM;
		}
		set{
			DICE_NUM= value;
			diceMat.mainTexture = diceTex[DICE_NUM];
		}
	}
	/// <summary>
	/// Lazily caches the renderer's material on first access, so later texture changes all go to
	/// the same material instance.
	/// </summary>
	public Material player1Mat{
		get{
			if(p1m== null){
				p1m = player1.renderer.material;
			}
			return p1m;
		}
	}
	public Material player2Mat{
		get{
			if(p2m==null){
				p2m= player2.renderer.material;
			}
			return p2m;
		}
	}
	public Transform player1Trans{
		get{
			if(p1t == null){
				p1t = player1.transform;
			}
			return p1t;
		}
	}
	public Transform player2Trans{
		get{
			if(p2t==null){
				p2t = player2.transform;
			}
			return p2t;
		}
	}
	/// <summary>
	/// Follows turn. Turn 1 means player 1, and any other value is treated as player 2.
	/// </summary>
	public Transform currentPlayerTrans{
		get{
			if(turn==1){
				return player1Trans;
			}return player2Trans;
		}
	}
	public place currentPlayerPlace{
		get{
			if(turn==1)
				return player1place;
			return player2place;
		}
		set{
			if(turn ==1)
				player1place = value;
			else player2place = value;
		}
	}
	#region functions

	/// <summary>
	/// Waits a second, then drops the coloured turn badge from just above the top of the
	/// orthographic view down to y=0. It holds there a second and slides back up before handing
	/// control either to the computer or to the touch input. The badge and dice backing take green
	/// or red depending on which colour the current player has.
	/// </summary>
	IEnumerator showTurn(){
		yield return new WaitForSeconds(1);
		Vector3 finalPos = new Vector3(0,mainCam.orthographicSize+2f,-5);
		turnIndTrans.localPosition = finalPos;
		if(player1isGrreen){
			if(turn==1){
				turnIndBackMat.mainTexture = greenCircle;
				turnIndMat.mainTexture = greenSomething;
				diceBackMat.mainTexture = greenCircle;
			}
			else{
				turnIndBackMat.mainTexture = redCircle;
				turnIndMat.mainTexture = redSomething;
				diceBackMat.mainTexture = redCircle;
			}
		}
		else{
			if(turn==1){
				turnIndBackMat.mainTexture = redCircle;
				turnIndMat.mainTexture = redSomething;
				diceBackMat.mainTexture = redCircle;
			}
			else{
				turnIndBackMat.mainTexture = greenCircle;
				turnIndMat.mainTexture = greenSomething;
				diceBackMat.mainTexture = greenCircle;
			}
		}
		turnInd.SetActive(true);
		Sounds.X.Play(Sounds.X.indicator,1);
		PRIDALIN.Animation2D.DoAnimate (turnIndTrans, new Vector3 (0, 0, -5), PRIDALIN.Animation2D.AnimationMode.LocalPosition, false, 0, enter, .5f, Vector3.up);
		// Polls each frame until the animation library has brought the badge down to y=0.
		while(turnIndTrans.localPosition.y>0){
			yield return 0;
		}
		yield return new WaitForSeconds(1);
		Sounds.X.Play(Sounds.X.indicator,1);
		PRIDALIN.Animation2D.DoAnimate (turnIndTrans, finalPos, PRIDALIN.Animation2D.AnimationMode.LocalPosition, false, 0, enter, 0.5f, Vector3.up);
		while(turnIndTrans.localPosition.y<finalPos.y){
			yield return 0;
		}
		turnInd.SetActive(false);
		// In one-player mode player 2 is the computer, so its roll starts by itself and input
		// stays disabled.
		if(mode==MODE.onePlayer && turn ==2){
			StartCoroutine(rollDice());
		}
		else{
			enableInput(true);
		}
	}
	/// <summary>
	/// Flickers 16 random faces at 0.103 s each, about 1.65 s in all, and the last face is the
	/// result.
	/// </summary>
	IEnumerator rollDice(){
		Sounds.X.Play(Sounds.X.dice,1);
		for(int i =0; i <16; i ++){
			int num = randomDice;
			// Prevents the same face twice in a row, so the die visibly changes each tick. For
			// example, with 3 showing and a random 3, it shows 4, and with 5 and 5 it wraps to 0.
			if(num==diceNum)num=(num+1)%6;
			diceNum = num;
			yield return new WaitForSeconds(0.103f);
		}
		// Converts the 0 to 5 face into 1 to 6 steps.
		DiceRollCompleteEvent(diceNum+1);
	}
	/// <summary>
	/// Walks the current player one linked square per step with a short animation, and updates
	/// currentPlayerPlace only after each hop's wait. On success it hands off to MoveCompleteEvent
	/// to resolve the landing square.
	/// </summary>
	IEnumerator Move(int steps, bool backward){
		yield return new WaitForSeconds(1);
		// Players 1 and 2 sit 0.06 left and right of the square's centre, so two tokens on the
		// same square stay apart.
		Vector3 offset;
		if(turn==1)
			offset= new Vector3(-.06f,0,0);
		else offset= new Vector3(.06f,0,0);
		Debug.Log("Should go back:"+backward);
		bool won = false;
		if(!backward){
			for(int i=0;i<steps;i++){
				Vector3 target = currentPlayerPlace.nextPlace.pos+offset;
				Sounds.X.Play(Sounds.X.click,1);
				PRIDALIN.Animation2D.DoAnimate(currentPlayerTrans,target,PRIDALIN.Animation2D.AnimationMode.Position,false, 0,new PRIDALIN.PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0,1,1)),.5f,Vector3.one);
				yield return new WaitForSeconds(.56f);
				currentPlayerPlace = currentPlayerPlace.nextPlace;
				// Reaching square 51 ends the game at once, and any steps left are dropped. Square
				// 51 has no nextPlace, so stopping here is also what keeps the loop from walking
				// off the board.
				if(currentPlayerPlace.index==51){
					WinEvent();
					won = true;
					break;
				}
			}
		}
		else{
			for(int i=0;i<steps;i++){
				PRIDALIN.Animation2D.DoAnimate(currentPlayerTrans,currentPlayerPlace.prevPlace.pos+offset,PRIDALIN.Animation2D.AnimationMode.Position,false, 0,new PRIDALIN.PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0,1,1)),.5f,Vector3.one);
				yield return new WaitForSeconds(.5f);
				Sounds.X.Play(Sounds.X.click,1);
				// Backing onto square 0 zeroes steps, so the loop stops at the start square. For
				// example, backing 6 from square 3 stops after 3 hops.
				if(currentPlayerPlace.prevPlace.index==0)steps=0;
				currentPlayerPlace = currentPlayerPlace.prevPlace;
			}
		}
		// After a win, MoveCompleteEvent is skipped so no further turn starts.
		if(!won)
			MoveCompleteEvent();
	}

	/// <summary>
	/// Fades the wheel in while shrinking it from 1.5 to 1 scale, then seeds a random starting spin
	/// speed. Update carries out the actual spin.
	/// </summary>
	IEnumerator ShowAndSpinWheel(){
		yield return null;
		PRIDALIN.InputX.enabled = true;
		wheelparent.localScale = new Vector3(1.5f,1.5f,1.5f);
		wheelparent.gameObject.SetActive(true);
		Color cc = new Color(1,1,1,0);
		arrowMat.color = wheelMat.color = wheelBackMat.color = cc;
		float scale=1;
		// Alpha rises 0.08 per frame, so the fade takes 13 frames (0.08 × 13 = 1.04).
		while(cc.a < 1){
			cc.a+=0.08f;
			arrowMat.color = wheelMat.color=wheelBackMat.color = cc;
			scale = -0.5f*cc.a+1.5f;
			wheelparent.localScale = new Vector3(scale,scale,scale);
			yield return null;
		}
		arrowMat.color = wheelMat.color=wheelBackMat.color = Color.white;
		wheelparent.localScale = Vector3.one;
		yield return new WaitForSeconds(1);
		// dx is the per-frame rotation in degrees at the start. Update lerps it down to 0 as timer
		// goes from 0 to 1.
		timer=0;
		UnityEngine.Random.seed = (int)Time.time;
		dx = UnityEngine.Random.Range(50.1f, 60.7f);
		spinning = true;
		Sounds.X.wheelSource.pitch=1;
		Sounds.X.wheelSource.Play();
	}

	/// <summary>
	/// Reverses the fade: alpha drops 0.08 per frame while scale grows from 1 back to 1.5. After a
	/// pause, it passes the wheel's result on to the move.
	/// </summary>
	IEnumerator HideWheel(int moves, bool backward){
		yield return new WaitForSeconds(1);
		Color cc = Color.white;
		float scale=1;
		while(cc.a > 0){
			cc.a-=0.08f;
			arrowMat.color = wheelMat.color=wheelBackMat.color = cc;
			scale = -0.5f*cc.a+1.5f;
			wheelparent.localScale = new Vector3(scale,scale,scale);
			yield return null;
		}
		wheelparent.gameObject.SetActive(false);
		yield return new WaitForSeconds(1);
		wheelCompleteEvent(backward,moves);
	}

	/// <summary>
	/// Win celebration. It spawns five fireworks at random points inside the camera's view bounds,
	/// one per second, then re-enables input and pans the camera to the win screen.
	/// </summary>
	IEnumerator fireWorks(){

		yield return new WaitForSeconds(1);
		float xBound = PRIDALIN.UI.aspectRatio*Camera.main.orthographicSize;
		float yBound = Camera.main.orthographicSize;
		PRIDALIN.SoundPlayer.Play2DSound(Sounds.X.firework, 1f);
		PlayAudioClipParent3D(Sounds.X.firework,mainCam,1);
		for (int i =0; i <5;i++){
			Instantiate(fireWork,new Vector3(
				UnityEngine.Random.Range(-xBound,xBound)+35.55556f,UnityEngine.Random.Range(-yBound,yBound),
				fireWork.transform.position.z),Quaternion.identity);
			yield return new WaitForSeconds(1);

		}

		// Re-enables the colliders so the win screen buttons respond.
		enableInput(true);
		Sounds.X.Play(Sounds.X.clap,1);
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans,winScreen.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.Position,false, 0,ease,.6f,Vector3.one);

	}

	#endregion
	#region action events
	/// <summary>
	/// Disables all colliders before rolling, so the die can't be tapped again mid-turn.
	/// </summary>
	public void Action_Dice_TouchDown(){
		PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
		enableInput(false);
		StartCoroutine(rollDice());
	}
	#endregion

	#region custom event
	public void DiceRollCompleteEvent(int num){
		StartCoroutine(Move(num,false));//num start from 1
	}
	/// <summary>
	/// Resolves the square the current player stands on. A normal square passes the turn, a wheel
	/// square spins, and a shortcut square jumps along a fixed curve and then calls itself again
	/// after 2.1 s.
	/// </summary>
	public void MoveCompleteEvent(){
		if(currentPlayerPlace.type == place.TYPE.normal){
			setTurn();
			StartCoroutine(showTurn());
		}
		else if(currentPlayerPlace.type == place.TYPE.wheel){
			StartCoroutine(ShowAndSpinWheel());
		}
		else if(currentPlayerPlace.type == place.TYPE.extraMove){
			int steps = 0;
			bool backward = false;
			Debug.Log("index is " + currentPlayerPlace.index);
			Vector3 offset;
			if(turn==1)
				offset= new Vector3(-.06f,0,0);
			else offset= new Vector3(.06f,0,0);
			Sounds.X.Play(Sounds.X.click,1);
			int curve = 0;
			if(currentPlayerPlace.index==8){
				curve = 0;
				steps = 3;
				backward = false;
			}
			else if(currentPlayerPlace.index ==12){
				curve = 1;
				backward = true;
				steps = 10;
			}
			else if(currentPlayerPlace.index ==14){
				steps = 2;
				curve = 2;
				backward = false;
			}
			else if(currentPlayerPlace.index==18){
				steps = 2;
				curve = 3;
				backward = true;
			}
			else if(currentPlayerPlace.index == 22){
				steps = 4;
				curve = 4;
				backward = false;
			}
			else if(currentPlayerPlace.index ==30){
				steps = 3;
				curve = 6;
				backward = true;
			}
			else if(currentPlayerPlace.index ==32){
				steps = 6;
				curve = 7;
				backward = false;
			}
			else if(currentPlayerPlace.index == 39){
				steps = 8;
				curve = 7;
				backward = true;
			}
			else if(currentPlayerPlace.index == 45){
				steps = 3;
				curve = 8;
				backward = false;
			}
			else if(currentPlayerPlace.index == 47){
				steps = 6;
				curve = 9;
				backward = true;
			}
			else if(currentPlayerPlace.index ==25){
				steps =4;
				curve = 5;
				backward = true;
			}
			// Turns steps into a signed index offset. For example, square 12 going back 10 gives
			// places[2].
			steps = steps*(backward?-1:1);
			Vector3 target = places[currentPlayerPlace.index+steps].pos+offset;
			print("using curve "+curve+" target" + (currentPlayerPlace.index+steps));
			// Squares 25 and 47 nudge the target slightly and pass their own last argument to the
			// animation instead of Vector3.one.
			if(currentPlayerPlace.index==25){
				PRIDALIN.Animation2D.DoAnimate(currentPlayerTrans,target-new Vector3(.01f,0,0),PRIDALIN.Animation2D.AnimationMode.Position,false, 0,shortcutCurves[curve],1,new Vector3(10f,0,0));

			}else if(currentPlayerPlace.index ==47)
			{
				PRIDALIN.Animation2D.DoAnimate(currentPlayerTrans,target+new Vector3(0,.01f,0),PRIDALIN.Animation2D.AnimationMode.Position,false, 0,shortcutCurves[curve],1,new Vector3(0f,500f,0));

			}
			else{
				PRIDALIN.Animation2D.DoAnimate(currentPlayerTrans,target,PRIDALIN.Animation2D.AnimationMode.Position,false, 0,shortcutCurves[curve],1,Vector3.one);

			}
			if(backward)
				Sounds.X.Play(Sounds.X.redArrow,1);
			else Sounds.X.Play(Sounds.X.greenArrow,1);
			// The logical position changes at once, even though the token is still animating. The
			// 2.1 s Invoke leaves time for the 1 s curve to finish before the landing square is
			// resolved.
			currentPlayerPlace = places[currentPlayerPlace.index+steps];
			Invoke("MoveCompleteEvent",2.1f);

		}
	}
	public void Action_card_TouchDown(int index){
		enableInput(false);
	}
	public void wheelCompleteEvent(bool backward, int steps){
		StartCoroutine(Move(steps,backward));
	}
	/// <summary>
	/// Toggles music: 1 becomes 0, and any other value becomes 1.
	/// </summary>
	public void Action_music_TouchDown(){
		if(Sounds.X.musix==1){
			Sounds.X.musix = 0;
		}
		else{
			Sounds.X.musix = 1;
		}
	}
	/// <summary>
	/// Abandons the game. It stops all running game activity, places the main screen 20 units
	/// behind player select, and pans the camera there over 0.6 s. After 0.7 s it hands control
	/// back to the main script.
	/// </summary>
	public void Action_BackB_TouchDown(){
		PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
		stopEverything();
		mainScript.Mainscreen.position = mainScript.playerSelect.position+new Vector3(0,0,20);
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans,mainScript.Mainscreen.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.Position,false, 0,new PRIDALIN.PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0,1,1)),.6f,Vector3.one);
		Invoke("resetMainScreen",.7f);
	}
	/// <summary>
	/// Leaves the win screen. It moves the win screen behind player select, puts the camera in
	/// front of it, and then pans to the main screen.
	/// </summary>
	public void Action_BackW_TouchDown(){
		PlayAudioClipParent3D(Sounds.X.click,mainCam,1);
		Vector3 tmp = mainScript.playerSelect.position+new Vector3(0,0,20);
		winScreen.position = tmp;
		tmp.z = -20;
		Sounds.X.source.Stop();
		mainCamTrans.position = tmp;
		PRIDALIN.Animation2D.DoAnimate(mainCamTrans,mainScript.Mainscreen.position-new Vector3(0,0,20),PRIDALIN.Animation2D.AnimationMode.Position,false, 0,new PRIDALIN.PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0,1,1)),.6f,Vector3.one);
		Invoke("resetWinScreen",.7f);
	}

	/// <summary>
	/// Runs once the pan has ended. It parks the win screen back at its resting position and
	/// disables this component, so the next enable starts a fresh game through OnEnable.
	/// </summary>
	public void resetWinScreen(){
		winScreen.position = new Vector3(53.33334f, 0, 0);
		mainScript.enabled = true;
		enabled = false;
	}
	/// <summary>
	/// Triggers the celebration and picks the trophy by the winner's colour: trophies[0] goes to
	/// the green player and trophies[1] to the red.
	/// </summary>
	public void WinEvent(){
		Debug.Log("Winner is player "+turn);
		// Turns off the back button for the rest of the game.
		backButtonCol.enabled = false;
		StartCoroutine(fireWorks());
		if(player1isGrreen){
			if(turn == 1)
				trophy.mainTexture = trophies[0];
			else trophy.mainTexture = trophies[1];

		}
		else{
			if(turn==1)
				trophy.mainTexture = trophies[1];
			else trophy.mainTexture = trophies[0];
		}
	}
	#endregion
	/// <summary>
	/// Unity runs Awake before OnEnable, so the board exists before resetGame reads places[0].
	/// </summary>
	public void Awake(){
		Initialize();
		Debug.Log(places.Length);
		mainCam = Camera.main;
		mainCamTrans = mainCam.transform;
	}
	#region handling fun
	/// <summary>
	/// Feeds touches to the button handlers each frame, then advances the wheel spin if one is
	/// active.
	/// </summary>
	public void Update(){
		PRIDALIN.ButtonXExtension.ProcessInput(this, mainCam);
		if(spinning){
			// timer grows at 0.3 per second, so a spin lasts about 3.3 s. The per-frame rotation
			// and the sound pitch both fall from full towards zero over that time.
			if(timer<1){
				Sounds.X.wheelSource.pitch = 1-timer ;
				wheelTrans.localEulerAngles -= new Vector3(0,0,Mathf.Lerp(dx,0,timer));
				timer+= Time.deltaTime*.3f;
			}else{
				spinning = false;
				timer=0;
				dx=1;
				Sounds.X.wheelSource.pitch = 1;
				Sounds.X.wheelSource.Stop();
				//decide move
				float angle = wheelTrans.localEulerAngles.z;
				int moves = 6;
				bool backward = false;
				if(angle>30 && angle<90){
					moves =6;
					backward = true;
				}
				else if(angle>=90 && angle<150){
					moves=1;
					backward=false;
				}
				else if(angle>=150 && angle < 208){
					moves = 1;
					backward =true;
				}
				else if(angle>=208 && angle<268){
					moves = 3;
					backward = false;
				}
				else if(angle>=268 && angle<328){
					moves = 3;
					backward = true;
				}
				StartCoroutine(HideWheel(moves,backward));
			}
		}
	}
	#endregion
	/// <summary>
	/// Turns every collider in cols on or off together. This is the single gate on player input.
	/// </summary>
	public void enableInput(bool enable){
		foreach(Collider col in cols){
			col.enabled = enable;
		}
	}
	/// <summary>
	/// Builds the board from placeTrans. Each place sits 0.4 above its marker and at z -5. Existing
	/// entries are kept, but every square's type is reassigned on each call. The wheel squares are
	/// 5, 20, 35 and 43; the shortcut squares are listed below.
	/// </summary>
	public void Initialize(){
		if(places==null){
			places = new place[52];
		}
		places[0] = new place(placeTrans[0].position+new Vector3(0,.4f,-5),0,null,null);
		places[51]=new place(placeTrans[51].position+new Vector3(0,.4f,-5),51,null,null);
		places[0].type = place.TYPE.normal;
		places[51].type = place.TYPE.end;
		for(int i =1; i < places.Length-1 ; i ++){
			// Only newly created places are linked to their predecessor.
			if(places[i]==null){
				places[i] = new place(placeTrans[i].position+new Vector3(0,.4f,-5),i,places[i-1],null);
				places[i-1].nextPlace = places[i];
			}
			if(i==5 || i ==35 || i ==20 || i == 43){
				places[i].type = place.TYPE.wheel;
			}
			else if(i ==8 || i ==14 || i ==22 || i ==32 || i==45||
				i ==12 || i ==18 || i ==25 || i ==30 || i==39 || i ==47){
				places[i].type = place.TYPE.extraMove;
			}
			else places[i].type = place.TYPE.normal;
		}
		// Square 51 is created before the loop runs, so it is linked to square 50 here, once 50
		// exists.
		places[51].prevPlace = places[50];
		places[50].nextPlace = places[51];
		places[0].nextPlace = places[1];
	}
	/// <summary>
	/// Halts the turn flow: coroutines, the pending shortcut re-check, the wheel spin, the current
	/// player's animation and both audio sources.
	/// </summary>
	public void stopEverything(){
		StopAllCoroutines();
		CancelInvoke("MoveCompleteEvent");
		spinning = false;
		timer = 0;
		PRIDALIN.Animation2D.StopAndRemoveAllAnimations(currentPlayerTrans);
		Sounds.X.source.Stop();
		Sounds.X.wheelSource.Stop();
	}
	public void resetMainScreen(){
		mainScript.Mainscreen.position = Vector3.zero;
		mainCamTrans.position = new Vector3(0,0,-20);
		mainScript.enabled = true;
		enabled = false;
	}

	/// <summary>
	/// Runs each time the component is enabled, which starts a new game. The showTurn coroutine
	/// waits a second first, so disabling input just after still happens before the badge appears.
	/// </summary>
	public void OnEnable(){
		resetGame();
		Sounds.X.wheelSource.Stop();
		StartCoroutine(showTurn());
		enableInput(false);
		if(player1isGrreen){
			player1Mat.mainTexture = greenSomething;
			player2Mat.mainTexture = redSomething;
			diceBackMat.mainTexture = greenCircle;
		}
		else{
			player1Mat.mainTexture = redSomething;
			player2Mat.mainTexture = greenSomething;
			diceBackMat.mainTexture = redCircle;
		}

	}
	/// <summary>
	/// Puts both players on square 0 with their side offsets, hands the turn to player 1, and
	/// clears every turn flag.
	/// </summary>
	public void resetGame(){
		Sounds.X.wheelSource.pitch = 1;
		CardParent.SetActive(false);
		wheelparent.gameObject.SetActive(false);
		turnInd.SetActive(false);
		diceNum = UnityEngine.Random.Range(0,100)%6;
		player1place = places[0];
		player2place = places[0];
		textObj.SetActive(false);
		player1Trans.position = player1place.pos+new Vector3(-.06f,0,0);
		player2Trans.position = player2place.pos+new Vector3(.06f,0,0);
		turn=1;
		extraTurn =false;
		skipTurn1 = false;
		skipTurn2 = false;
		backButtonCol.enabled = true;
	}
	/// <summary>
	/// Passes the turn to the other player, unless an extra turn is pending. A skip flag for the
	/// player about to play is consumed and sends the turn straight back. For example, with
	/// skipTurn1 set, going from 2 to 1 clears the flag and turn stays 2.
	/// </summary>
	public void setTurn(){
		if(extraTurn){
			extraTurn = false;
			return;
		}
		if(turn==1)
			turn=2;
		else turn=1;
		if(skipTurn1 && skipTurn2){
		}
		else if(skipTurn1){
			if(turn ==1){
				skipTurn1=false;
				turn=2;
			}
		}
		else if(skipTurn2){
			if(turn==2){
				skipTurn2 = false;
				turn =1;
			}
		}

	}
	/// <summary>
	/// Fills three card faces: about a 25% chance that one random slot becomes an extra-turn or
	/// skip-turn card, while the rest move. moveTypeOfCard marks which slots are move cards.
	/// </summary>
	public void setRandoms(bool goodCards){
		if(randomCards==null){
			randomCards = new Texture[3];
		}

		int skipDice = -1;
		if(UnityEngine.Random.Range(1,100)<=25){
			skipDice =  UnityEngine.Random.Range(0,100)%3;
		}
		if(skipDice!=-1){
			if(goodCards)
				randomCards[skipDice] = goodCardExtraTurn;
			else randomCards[skipDice] = badCardSkipTurn;
			moveTypeOfCard[skipDice] = false;
		}
		for(int i =0; i < 3; i ++){
			if(i==skipDice)continue;
			moveTypeOfCard[i]=true;
			if(goodCards)
				randomCards[i] = goodCardGoForward;
			else randomCards[i]=badCardGoBack;
		}


	}
	/// <summary>
	/// Plays a clip on a temporary GameObject attached to the camera, with linear rolloff and a 300
	/// minimum distance. The object is destroyed once the clip's length has passed.
	/// </summary>
	AudioSource PlayAudioClipParent3D(AudioClip clip, Camera transform,float volume) {
		GameObject go = new GameObject("One shot audio2");
		go.transform.parent = transform.transform;
		go.transform.localPosition = Vector3.zero;
		AudioSource source = go.AddComponent<AudioSource>();
		source.minDistance = 300;
		source.clip = clip;
		source.volume = volume;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.Play();
		Destroy(go,clip.length);
		return source;
	}
}
