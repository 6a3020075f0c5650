/*
 * Runs a two-player race along a 52-square track that Initialize builds as a doubly linked chain
 * of place objects, and OnEnable resets both tokens to square 0 and starts play. Control passes
 * through chained coroutines: showTurn announces the player, rollDice hands a value to Move, and
 * MoveCompleteEvent picks the next step from the type of the square the token landed on. Green and
 * red squares deal three cards through ShowCards, and FlipCard either yields a step count for Move
 * or sets the extraTurn and skip flags that setTurn reads. Shared state is turn, the two place
 * references and those flags. Action_Dice and Action_card disable the input colliders, and
 * showTurn, ShowCards and fireWorks re-enable them.
 */
using UnityEngine;
using System.Collections;
using PRIDALIN;
using System;
namespace NewFlyGame{

public class Game : MonoBehaviour {
	/// <summary>
	/// onePlayer is 1, so twoPlayer is 2; in onePlayer mode turn 2 rolls the dice and picks its
	/// card without input.
	/// </summary>
	public enum MODE{onePlayer = 1,twoPlayer}
	
	/// <summary>
	/// Face index 0 to 5; the number of steps passed on is this value plus one.
	/// </summary>
	private int DICE_NUM;
	public Material diceMat,diceBackMat;
	public Texture[] diceTex;
	
	public TextAsset[] CardsAsset;
	public Camera mainCam;
	public Transform mainCamTrans;
	public MainScreenAndPlayerSelect mainScript;
	public Transform winScreen;
	public Material trophy;
	public TextAsset[] trophies;
	
	public Transform[] placeTrans;
	public place[] places;


	public bool extraTurn;
	public bool skipTurn1;
	public bool skipTurn2;
	public int turn;//1 for player1 and 2 for player2
	public TextMesh text;
	public Transform textTrans;
	public GameObject textObj;

public MODE mode;
/// <summary>
/// When true, player 1 gets the green textures and trophies[0]; otherwise player 1 gets red and
/// trophies[1].
/// </summary>
public bool player1isGrreen;
public Material Card1Mat,Card2Mat,Card3Mat;
public Transform card1,card2,card3;
public GameObject CardParent;
/// <summary>
/// One flag per card, filled by setRandoms: true means the card moves the player, false means it
/// grants an extra turn or a skip.
/// </summary>
public bool[] moveTypeOfCard;

public Texture goodCardGoForward,goodCardExtraTurn,badCardGoBack,badCardSkipTurn,goodCardBack,badCardBack;
public GameObject player1,player2;
public place player1place,player2place;
private Transform p1t,p2t;
	private Material p1m,p2m;

public GameObject turnInd;
public Transform turnIndTrans;
public Material turnIndMat,turnIndBackMat;
public PRIDALINAnimationCurve enter,exit,ease;

public Texture greenCircle,redCircle,greenSomething,redSomething;
public PRIDALINAnimationCurve cardsAnimation,cardsHideAnimation;
public GameObject fireWork;
public Collider backButtonCol;
public Collider[] cols;

/// <summary>
/// Range(0,100) gives 0 to 99, and % 6 folds that to 0 to 5, so faces 0 to 3 each come up 17 times
/// in 100 and faces 4 and 5 only 16.
/// </summary>
int randomDice{get{return UnityEngine.Random.Range(0,100)%6;}}
/// <summary>
/// Setting the value also swaps the dice texture, so diceTex needs at least six entries.
/// </summary>
public int diceNum{set{DICE_NUM = value;
				diceMat.mainTexture = diceTex[DICE_NUM];
				}get{return DICE_NUM;}}
/// <summary>
/// Caches renderer.material on first use, which is a per-object material instance, so recolouring
/// one token leaves the shared material alone.
/// </summary>
public Material player1Mat{get{if(p1m==null){p1m = player1.renderer.material;}return p1m;}}
public Material player2Mat{get{if(p2m==null){p2m = player2.renderer.material;}return p2m;}}

public Transform player1Trans{get{if(p1t==null){p1t = player1.transform;}return p1t;}}
public Transform player2Trans{get{if(p2t==null){p2t = player2.transform;}return p2t;}}
/// <summary>
/// Any turn value other than 1 resolves to player 2, and currentPlayerPlace follows the same rule.
/// </summary>
public Transform currentPlayerTrans{get{if(turn == 1){return player1Trans;}else{return player2Trans;}}}
public place currentPlayerPlace{get{if(turn == 1){return player1place;}else{return player2place;}} set{if(turn == 1){player1place = value;}else{player2place = value;}}}

public Texture[] randomCards;
/// <summary>
/// Waits a second, parks the indicator just above the view at orthographicSize + 2, colours it and
/// the dice back for the current player, then slides it down to y 0, holds it for a second and
/// slides it back out.
/// </summary>
IEnumerator showTurn(){
	
	yield return new WaitForSeconds(1f);
		Vector3 pos = new Vector3(0,mainCam.orthographicSize+2,-5);
		turnIndTrans.localPosition = pos;
		if(player1isGrreen){
			if(turn == 1){turnIndBackMat.mainTexture = greenCircle;turnIndMat.mainTexture = greenSomething;diceBackMat.mainTexture = greenCircle;}
			else{turnIndBackMat.mainTexture = redCircle;turnIndMat.mainTexture = redSomething;diceBackMat.mainTexture = redCircle;}
		}
		else{
			if(turn == 1){turnIndBackMat.mainTexture = redCircle;turnIndMat.mainTexture = redSomething;diceBackMat.mainTexture = redCircle;}
			else{turnIndBackMat.mainTexture = greenCircle;turnIndMat.mainTexture = greenSomething;diceBackMat.mainTexture = greenCircle;}
		
		}
		turnInd.SetActive(true);
			
		Sounds.X.Play(Sounds.X.indicator,1f);
		Animation2D.DoAnimate(turnIndTrans,new Vector3(0,0f,-5),Animation2D.AnimationMode.LocalAbsolute,
						false,0f,enter,0.5f,Vector3.up);
		
		// Polls each frame until the enter animation brings the indicator to y 0 or below.
		while(turnIndTrans.localPosition.y > 0){yield return 0;}
		
		yield return new WaitForSeconds(1f);
		Sounds.X.Play(Sounds.X.indicator,1f);
		Animation2D.DoAnimate(turnIndTrans,pos,Animation2D.AnimationMode.LocalAbsolute,
						false,0f,enter,0.5f,Vector3.up);
		
		while(turnIndTrans.localPosition.y < pos.y){yield return 0;}
		
		turnInd.SetActive(false);
		
		// The automatic player skips the input step and rolls straight away.
		if(mode == MODE.onePlayer && turn == 2){
			StartCoroutine(rollDice());
		}
		else{
		enableInput(true);
		}
}

IEnumerator rollDice(){
	Sounds.X.Play(Sounds.X.dice,1f);
	// Sixteen faces 0.103 s apart, about 1.65 s of rolling; a repeated face is bumped one step
	// modulo 6, so 5 followed by 5 shows 0.
	for(int i=0;i<16;i++){
		int x = randomDice;
		if(x == diceNum){
			x = (x+1)%6;
		}
		diceNum= x;
		yield return new WaitForSeconds(0.103f);
	}
	// Face index 0 to 5 is passed on as 1 to 6 steps.
	DiceRollCompleteEvent(diceNum+1);
}

IEnumerator Move(int steps,bool backward){
	yield return new WaitForSeconds(1f);
	
	Vector3 offset;
	// Player 1 sits 0.06 left of each square's centre and player 2 sits 0.06 right, the same
	// offsets resetGame uses, so tokens sharing a square stay visible.
	if(turn == 1)
		offset = new Vector3(-0.06f,0f,0f);
	else
		offset = new Vector3(0.06f,0f,0f);
	
	if(!backward){
		for(int i=0;i<steps;i++){
			
			// On the end square there is no next place, so a roll longer than the remaining
			// distance stops the token there.
			if(currentPlayerPlace.nextPlace == null){i = steps+2;break;}
			Vector3 target = currentPlayerPlace.nextPlace.pos + offset;
			Sounds.X.Play(Sounds.X.click,1f);
			Animation2D.DoAnimate(currentPlayerTrans,target,Animation2D.AnimationMode.Absolute,
						false,0f,new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0,1,1)),0.5f,Vector3.one);
			
			// Waits a little longer than the 0.5 s animation before updating the place, so the
			// next hop starts from the settled position.
			yield return new WaitForSeconds(0.56f);
			currentPlayerPlace = currentPlayerPlace.nextPlace;
		}
	}
	if(backward){
		// Backward moves come from red cards; each hop animates toward prevPlace and updates the
		// place after 0.5 s.
		for(int i=0;i<steps;i++){
			Animation2D.DoAnimate(currentPlayerTrans,currentPlayerPlace.prevPlace.pos+offset,Animation2D.AnimationMode.Absolute,
						false,0f,new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0,1,1)),0.5f,Vector3.one);
			
			yield return new WaitForSeconds(0.5f);
			Sounds.X.Play(Sounds.X.click,1f);
			currentPlayerPlace = currentPlayerPlace.prevPlace;
		}
	}
	
	
	
	// The square is re-evaluated after every move, so a card move that lands on another coloured
	// square deals cards again.
	MoveCompleteEvent();
}
/// <summary>
/// Starts all three cards off to the right at x 11 with the backs matching the square's colour,
/// then slides them to x -3, 0 and 3 with 0.2 s staggered delays.
/// </summary>
IEnumerator ShowCards(bool goodCards){
	setRandoms(goodCards);
		card3.localPosition = card2.localPosition = card1.localPosition = new Vector3(11,0,-2);
	if(goodCards){Card1Mat.mainTexture = goodCardBack;Card2Mat.mainTexture = goodCardBack;Card3Mat.mainTexture = goodCardBack;}
	else{Card1Mat.mainTexture = badCardBack;Card2Mat.mainTexture = badCardBack;Card3Mat.mainTexture = badCardBack;}
	CardParent.SetActive(true);
	Animation2D.DoAnimate(card1,new Vector3(-3,0,-2),Animation2D.AnimationMode.LocalAbsolute,
						false,0,cardsAnimation,1f,Vector3.right);
	Animation2D.DoAnimate(card2,new Vector3(0,0,-2),Animation2D.AnimationMode.LocalAbsolute,
						false,0.2f,cardsAnimation,1f,Vector3.right);
	Animation2D.DoAnimate(card3,new Vector3(3,0,-2),Animation2D.AnimationMode.LocalAbsolute,
						false,0.4f,cardsAnimation,1f,Vector3.right);
		
	yield return new WaitForSeconds(1.4f);
	if(mode == MODE.onePlayer && turn == 2){
		// Range(0,100) % 3 + 1 picks card 1 to 3; card 1 gets 34 of the 100 values and cards 2 and
		// 3 get 33 each.
		int cardNum = UnityEngine.Random.Range(0,100)%3 + 1;
		StartCoroutine(FlipCard(cardNum, currentPlayerPlace.type == place.TYPE.green, moveTypeOfCard[cardNum-1]));
	}
	else{
		enableInput(true);
		// Every collider is enabled except cols[0], which stays off while the cards are shown.
		cols[0].enabled = false;
	}
}

/// <summary>
/// Slides the cards back out in reverse stagger, card 3 first, then hands the result of the flip to
/// CardSelectionComplete.
/// </summary>
IEnumerator HideCards(bool move,int steps){
		Animation2D.DoAnimate(card1,new Vector3(11,0,-2),Animation2D.AnimationMode.LocalAbsolute,
						false,0.4f,cardsHideAnimation,1f,Vector3.right);
	Animation2D.DoAnimate(card2,new Vector3(11,0,-2),Animation2D.AnimationMode.LocalAbsolute,
						false,0.2f,cardsHideAnimation,1f,Vector3.right);
	Animation2D.DoAnimate(card3,new Vector3(11,0,-2),Animation2D.AnimationMode.LocalAbsolute,
						false,0,cardsHideAnimation,1f,Vector3.right);
	yield return new WaitForSeconds(1.4f);
	CardParent.SetActive(false);
	CardSelectionComplete(move,steps);
}

IEnumerator FlipCard(int cardNum,bool goodCard,bool moveCard){
	Transform card = card1;
	// Reciprocal of the card's x scale, applied to the label once it is parented to the card so
	// that the card's scale does not stretch the text.
	float invinitScale = 1/card.localScale.x; 
	Material cardMat = Card1Mat;
	Vector3 originalScale = card1.localScale,zeroscale=originalScale;
	PRIDALINAnimationCurve cu = new PRIDALINAnimationCurve(AnimationCurve.Linear(0,0,1,1));
	zeroscale.x = 0.1f;
	if(cardNum == 2){card = card2;cardMat = Card2Mat;}
	else if(cardNum == 3){card = card3;cardMat = Card3Mat;}
	
	// Squeezes the card to x scale 0.1 so the face texture can swap while it is edge-on, then
	// grows it back.
	Animation2D.DoAnimate(card, zeroscale, Animation2D.AnimationMode.xReverse,false,0f,cu,0.5f,Vector3.right);
	
	while(card.localScale.x > 0.1f){yield return 0;}
	
	cardMat.mainTexture = randomCards[cardNum-1];
	// The integer Range excludes its upper bound, so steps is 1 to 5.
	int steps = UnityEngine.Random.Range(1,6);
	if(moveCard){
		// The label reads for example "<b>+3</b>" on a good card or "<b>-3</b>" on a bad one.
		text.text = goodCard?"<b>+":"<b>-";
		text.text+=steps+"</b>";
		textTrans.parent = card;
		textTrans.localScale = new Vector3(invinitScale,invinitScale,1);
		textTrans.localPosition = new Vector3(-0.27911912f,0.41272068f,-0.01f);
		textObj.SetActive(true);
	}
	else{
		// Non-move cards move nothing; they set flags that the next setTurn consumes.
		if(goodCard)
			extraTurn = true;
		else{
			if(turn == 1)
				skipTurn1 = true;
			else
				skipTurn2 = true;
		}
	}
	
	Animation2D.DoAnimate(card, originalScale, Animation2D.AnimationMode.xReverse,false,0f,cu,0.5f,Vector3.right);
	while(card.localScale.x < originalScale.x){yield return 0;}
	if(goodCard){Sounds.X.Play(Sounds.X.goodcard,1f);}
	else{Sounds.X.Play(Sounds.X.badcard,1f);}
	
	yield return new WaitForSeconds(2);
	
	Animation2D.DoAnimate(card, zeroscale, Animation2D.AnimationMode.xReverse,false,0f,cu,0.5f,Vector3.right);
	
	while(card.localScale.x > 0.1f){yield return 0;}
	if(goodCard){cardMat.mainTexture = goodCardBack;}
	else{cardMat.mainTexture = badCardBack;}
	// The label is re-parented away from the card before it is hidden, so it does not travel with
	// the card.
	if(moveCard){textTrans.parent = transform.parent;
	textObj.SetActive(false);}
	Animation2D.DoAnimate(card, originalScale, Animation2D.AnimationMode.xReverse,false,0f,cu,0.5f,Vector3.right);
	
	while(card.localScale.x < originalScale.x){yield return 0;}
	
	// steps is passed on for non-move cards too, but CardSelectionComplete ignores it when move is
	// false.
	StartCoroutine(HideCards(moveCard,steps));
}

IEnumerator fireWorks(){
	yield return new WaitForSeconds(1);
	// Half-width of the view, from the aspect ratio times orthographicSize; the five rockets spawn
	// at random points in that area, shifted by a fixed x offset of 35.55556.
	float xBound = UI.aspectRatio*mainCam.orthographicSize;
	float yBound = mainCam.orthographicSize;
	PlayAudioClipParent3D(Sounds.X.firework,mainCam.transform,1f);
	for(int i=0;i<5;i++){
		Instantiate(fireWork,new Vector3(UnityEngine.Random.Range(-xBound,xBound)+35.55556f,UnityEngine.Random.Range(-yBound,yBound),fireWork.transform.position.z),Quaternion.identity);
	yield return new WaitForSeconds(1);	
	}
	// Input comes back on before the camera pans to the win screen, so its buttons respond.
	enableInput(true);
	PlayAudioClipParent3D(Sounds.X.clap,mainCam.transform,1f);
	Animation2D.DoAnimate(mainCamTrans,winScreen.position- new Vector3(0,0,20),Animation2D.AnimationMode.Absolute,
						false,0,ease,0.6f,Vector3.one);
}

public void Action_Dice(){
	enableInput(false);
	StartCoroutine(rollDice());
}

public void DiceRollCompleteEvent(int num){
	StartCoroutine(Move(num,false));
}

/// <summary>
/// A normal square passes the turn, a green or red square deals cards, and the end square wins.
/// </summary>
public void MoveCompleteEvent(){
	if(currentPlayerPlace.type == place.TYPE.normal){
		setTurn();
		StartCoroutine(showTurn());
	}
	else if(currentPlayerPlace.type == place.TYPE.green || currentPlayerPlace.type == place.TYPE.red){
		StartCoroutine(ShowCards(currentPlayerPlace.type == place.TYPE.green));
	}
	else if(currentPlayerPlace.type == place.TYPE.end){WinEvent();}
}

public void Action_card(int index){

	enableInput(false);
	StartCoroutine(FlipCard(index, currentPlayerPlace.type == place.TYPE.green, moveTypeOfCard[index-1]));
}

public void CardSelectionComplete(bool move,int steps){
	if(move){
		// A red square turns the card's steps into a backward move.
		StartCoroutine(Move(steps,currentPlayerPlace.type == place.TYPE.red));
	}
	else{
		setTurn();
		StartCoroutine(showTurn());
	}
	
}
public void Action_music(){
	// Toggles between 1 and 0; any value other than 1 becomes 1.
	if(Sounds.X.musix == 1){Sounds.X.musix = 0;}
	else{Sounds.X.musix = 1;}
}
/// <summary>
/// Stops the game, moves the main screen 20 units beyond playerSelect and pans the camera there,
/// then after 0.7 s, just past the 0.6 s pan, resetMainScreen snaps both back to their home
/// positions.
/// </summary>
public void Action_BackB(){
	stopEverything();
	mainScript.Mainscreen.position = mainScript.playerSelect.position+new Vector3(0,0,20);
	
	Animation2D.DoAnimate(mainCamTrans,mainScript.Mainscreen.position - new Vector3(0,0,20),Animation2D.AnimationMode.Absolute,
						false,0,new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0,1,1)),0.6f,Vector3.one);
	Invoke("resetMainScreen",0.7f);
	PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1f);
}
/// <summary>
/// Leaving the win screen works the same way: the win screen is placed at the camera's current
/// view, the camera pans to the main screen, and resetWinScreen restores the win screen's position
/// after 0.7 s.
/// </summary>
public void Action_BackW(){
	
	Vector3 camTarget = mainScript.playerSelect.position+new Vector3(0,0,20);
	winScreen.position = camTarget;
	camTarget.z = -20;
	Sounds.X.source.Stop();
	mainCamTrans.position = camTarget;
	
	Animation2D.DoAnimate(mainCamTrans,mainScript.Mainscreen.position - new Vector3(0,0,20),Animation2D.AnimationMode.Absolute,
						false,0,new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0,0,1,1)),0.6f,Vector3.one);
	Invoke("resetWinScreen",0.7f);
	PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1f);
}
public void resetWinScreen(){
	winScreen.position = new Vector3(53.33334f,0,0);
	mainScript.enabled = true;
	// Enabling mainScript and disabling this component hands control back; the next OnEnable calls
	// resetGame again.
	enabled = false;
}

public void WinEvent(){
	Debug.Log("Winner is player "+turn);
	backButtonCol.enabled = false;
	StartCoroutine(fireWorks());
	
	// Unloads the previous trophy texture before a new one replaces it.
	Resources.UnloadAsset(trophy.mainTexture);
	// LoadImage resizes the texture to the decoded image, so the 2x2 size is only the starting
	// value.
	Texture2D t = new Texture2D(2,2, TextureFormat.RGBA32, false); 
	t.filterMode = FilterMode.Bilinear;
	if(player1isGrreen){if(turn == 1){t.LoadImage(trophies[0].bytes);}else{t.LoadImage(trophies[1].bytes);}}
	else{if(turn == 1){t.LoadImage(trophies[1].bytes);}else{t.LoadImage(trophies[0].bytes);}}
	trophy.mainTexture = t;
}
public void Awake(){
	Initialize();
	Debug.Log(places.Length);
	mainCamTrans = mainCam.transform;
}

public void Update(){
ButtonXExtension.ProcessInput(this,mainCam);
}

/// <summary>
/// Toggles every collider in cols, which is how buttons are locked while animations run.
/// </summary>
public void enableInput(bool enable){
for(int i=0;i<cols.Length;i++){cols[i].enabled = enable;}
}

public void Initialize(){
				// Each card texture starts at 1x1 and LoadImage resizes it to the image in the
				// matching CardsAsset entry.
				Texture2D tex = new Texture2D(1,1,TextureFormat.RGB24,false);
				tex.LoadImage(CardsAsset[0].bytes);
				goodCardGoForward = tex;
				tex = new Texture2D(1,1,TextureFormat.RGB24,false);
				tex.LoadImage(CardsAsset[1].bytes);
				goodCardExtraTurn = tex;
				tex = new Texture2D(1,1,TextureFormat.RGB24,false);
				tex.LoadImage(CardsAsset[2].bytes);
				badCardGoBack = tex;
				tex = new Texture2D(1,1,TextureFormat.RGB24,false);
				tex.LoadImage(CardsAsset[3].bytes);
				badCardSkipTurn = tex;
				tex = new Texture2D(1,1,TextureFormat.RGB24,false);
				tex.LoadImage(CardsAsset[4].bytes);
				goodCardBack = tex;
				tex = new Texture2D(1,1,TextureFormat.RGB24,false);
				tex.LoadImage(CardsAsset[5].bytes);
				badCardBack = tex;
				
				// Squares are only built where entries are null, but squares 0 and 51 are always
				// replaced; placeTrans needs an entry for every index.
				if(places == null)
					places = new place[52];
				places[0] = new place(placeTrans[0].position+new Vector3(0,0.4f,-5),0,null,null);
				places[51] = new place(placeTrans[51].position+new Vector3(0,0.4f,-5),51,null,null);
				places[0].type = place.TYPE.normal;
				places[51].type = place.TYPE.end;
  // Links squares 1 to Length - 2 to their predecessors; 5, 14, 23, 35, 41 and 46 are green, 11,
  // 20, 29, 32, 38 and 48 are red, and the rest are normal.
  for(int count = 1;count<(places.Length-1);count++){
	if(places[count] == null){
		places[count] = new place(placeTrans[count].position+new Vector3(0,0.4f,-5),count,places[count-1],null);
		places[count-1].nextPlace = places[count];
	}
	if(count ==  5 || count == 14 || count == 35 || count == 41 || count == 46 || count == 23){places[count].type = place.TYPE.green;}
	else{places[count].type = place.TYPE.normal;}
	
	if(count ==  11 || count == 20 || count == 29 || count == 32 || count == 38 || count ==48){places[count].type = place.TYPE.red;}
	
  }
  // These fixed links to square 51 assume the array has exactly 52 entries.
  places[51].prevPlace = places[50];places[50].nextPlace = places[51];
  places[0].nextPlace = places[1];
}
public void stopEverything(){
	StopAllCoroutines();
	// Only the current player's token animation is removed.
	Animation2D.StopAndRemoveAllAnimations(currentPlayerTrans);
	Sounds.X.source.Stop();
}

public void resetMainScreen(){
	mainScript.Mainscreen.position = Vector3.zero;
	mainCamTrans.position = new Vector3(0,0,-20);
	mainScript.enabled = true;
	enabled = false;
}
/// <summary>
/// Each enable restarts the game; input stays off until showTurn turns it back on.
/// </summary>
public void OnEnable(){
	resetGame();
	StartCoroutine(showTurn());
	enableInput(false);
	if(player1isGrreen){
			player1Mat.mainTexture = greenSomething;
			player2Mat.mainTexture = redSomething;
			diceBackMat.mainTexture = greenCircle;
	
	}else{
			player1Mat.mainTexture = redSomething;
			player2Mat.mainTexture = greenSomething;
			diceBackMat.mainTexture = redCircle;
	
	}
}
public void resetGame(){
	CardParent.SetActive(false);
	turnInd.SetActive(false);
	diceNum = UnityEngine.Random.Range(0,100)%6;
	player1place = places[0];
	player2place = places[0];
	textObj.SetActive(false);
	player1Trans.position = player1place.pos+new Vector3(-0.06f,0,0);
	player2Trans.position = player2place.pos+new Vector3(0.06f,0,0);
	turn = 1;
	extraTurn = false;
	skipTurn1 = false;
	skipTurn2 = false;
	backButtonCol.enabled = true;
}
/// <summary>
/// With extraTurn the same player goes again. Otherwise the turn toggles and a pending skip for the
/// new player is consumed: from turn 1 with skipTurn2 set, turn goes to 2, the flag clears and turn
/// returns to 1. When both skip flags are set, neither is consumed.
/// </summary>
public void setTurn(){
	if(extraTurn){
		extraTurn = false;
		return;
	}
	
	if(turn == 1)
		turn = 2;
	else
		turn = 1;
	
	if(skipTurn1 && skipTurn2){return;}
	
	if(skipTurn1 && turn == 1){
		skipTurn1 = false;
		turn = 2;
	}
	if(skipTurn2 && turn == 2){
		skipTurn2 = false;
		turn = 1;
	}
	
}
/// <summary>
/// Builds the three face textures: all three move cards, unless one slot is replaced by an
/// extra-turn or skip card.
/// </summary>
public void setRandoms(bool goodCards){
	if(randomCards == null){
		randomCards = new Texture[3];
	}
	int skipnum = -1;
	// Range(1,100) gives 1 to 99, so a special card appears 25 times in 99.
	if(UnityEngine.Random.Range(1,100) <= 25){skipnum = UnityEngine.Random.Range(0,100)%3;}
	
	if(skipnum != -1){
		if(goodCards)
			randomCards[skipnum] = goodCardExtraTurn;
		else
			randomCards[skipnum] = badCardSkipTurn;
			
		moveTypeOfCard[skipnum] = false;
	}
	
	for(int count =0;count <3;count++){
		if(count != skipnum){
			moveTypeOfCard[count] = true;
			if(goodCards){
				randomCards[count] = goodCardGoForward;
				}else{randomCards[count] = badCardGoBack;}
		}
	}
	
}
/// <summary>
/// One track square with its position, index, type and links to its neighbours; the ends are linked
/// only on one side.
/// </summary>
public class place{
public Vector3 pos;
public int index;
public place nextPlace;
public place prevPlace;
public TYPE type;
public enum TYPE{normal = 1,red,green,end}
public place(Vector3 p,int i,place prev,place next){
	pos = p;
	index = i;
	prevPlace = prev;
	nextPlace = next;
}
}
/// <summary>
/// Plays a clip on a temporary object under the given transform, with linear rolloff and a minimum
/// distance of 300, and destroys the object after the clip's length.
/// </summary>
AudioSource PlayAudioClipParent3D(AudioClip clip, Transform transform, float volume){
    GameObject go = new GameObject("One shot audio2");
    go.transform.parent = transform;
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
