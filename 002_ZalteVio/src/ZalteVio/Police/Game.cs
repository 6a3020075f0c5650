/*
 * Runs a two-token race along a 51-square board: a die roll moves the current player forward,
 * landing on one of ten wheel squares spins a wheel that moves them forward or back, and reaching
 * square 50 wins. Control passes through a chain of coroutines and event methods
 * (Action_Dice_TouchDown, rollDice, DiceRollCompleteEvent, Move, MoveCompleteEvent), which then
 * either hands the turn over through setTurn and showTurn or starts the wheel. Update advances the
 * wheel's spin, and its result feeds Move again. The turn field selects which player's place and
 * transform every step reads and writes. The menu script switches this component on, and it
 * switches itself off when returning; OnEnable resets the board and starts the first turn
 * indicator.
 */
using UnityEngine;
using System.Collections;
using PRIDALIN;

namespace ZalteVio.Police
{
public class Game : MonoBehaviour {

    #region Variables

	/// <summary>
	/// Index of the final square; places holds NumberOfSquare + 1 entries, indices 0 through 50.
	/// </summary>
	private const int NumberOfSquare = 50;

    /// <summary>
    /// Backing field for diceNum, a face index from 0 to 5 rather than the number of steps.
    /// </summary>
    private int DICE_NUM;

    //Board Objects
	public Material diceMat, diceBackMat;
	/// <summary>
	/// Indexed by diceNum, so it needs at least six textures.
	/// </summary>
	public Texture[] diceTex;
    public Material arrowMat;
    public Material wheelMat, wheelBackMat;
    public Transform wheelparent, wheelTrans;
	public Camera mainCam;
	public Transform mainCamTrans;

    //MainScreen Object
    public MainScreenAndPlayerSelect mainScript;

    //Win Screen Object
    public Transform winScreen;
    public Material trophy;
    public Texture[] trophies;

	//Place and Movement
	public Transform[] placeTrans;
	public place[] places;
    /// <summary>
    /// extraTurn makes setTurn keep the same player once; skipTurn1 and skipTurn2 make it pass over
    /// that player once.
    /// </summary>
    public bool extraTurn, skipTurn1, skipTurn2;
    /// <summary>
    /// Any value other than 1 is treated as player 2 by the current-player properties.
    /// </summary>
    public int turn; //1 >>> player1
	public TextMesh text;
	public Transform textTrans;
	public GameObject textObj;
    /// <summary>
    /// In onePlayer mode player 2 takes no input: showTurn starts its dice roll automatically.
    /// </summary>
    public MODE mode;
    /// <summary>
    /// Chooses which colour the tokens, the turn indicator, the dice back and the trophy use for
    /// each player.
    /// </summary>
    public bool player1isGrreen;
	
	//Cards
    public Material Card1Mat,Card2Mat,Card3Mat;
    public Transform card1,card2,card3;
    public GameObject CardParent;
    /// <summary>
    /// Filled by setRandoms: true marks a movement card, false the single special card.
    /// </summary>
    public bool[] moveTypeOfCard;
    public Texture goodCardGoForward, goodCardExtraTurn , badCardGoBack , badCardSkipTurn ,goodCardBack,badCardBack;

    //Player
    public GameObject player1, player2;
    /// <summary>
    /// Current squares of the two tokens, read and written through currentPlayerPlace.
    /// </summary>
    public place player1place, player2place;
    /// <summary>
    /// Lazily cached by the player1Trans, player2Trans, player1Mat and player2Mat properties.
    /// </summary>
    Transform p1t, p2t;
    Material p1m, p2m;

    //Turn indicator
    public GameObject turnInd;
    public Transform turnIndTrans;
    public Material turnIndMat, turnIndBackMat;

    // easing anims
    public PRIDALINAnimationCurve enter, exit, ease;

    //Materials for board
    public Texture greenCircle, redCircle, greenSomething, redSomething;

    //Firework
    public GameObject fireWork;

    //Colliders
    public Collider backButtonCol;

    //Wheel
    private bool spinning;
    /// <summary>
    /// timer runs from 0 to 1 over a spin; dx is the starting per-frame rotation in degrees.
    /// </summary>
    private float timer, dx;

    //All Collder
    public Collider[] cols;

    //For Randomising
    public Texture[] randomCards;
    #endregion

    #region place
    /// <summary>
    /// One board square, linked to its neighbours so Move can step forward or back one square at a
    /// time; square 0 keeps a null prevPlace and square 50 a null nextPlace.
    /// </summary>
    public class place
	{

		/// <summary>
		/// World position a token moves to, already raised and pulled toward the camera by
		/// Initialize.
		/// </summary>
		public Vector3 pos;
		public int index;
		public place nextPlace,prevPlace;
		public TYPE type;

        //constructor
		public place(Vector3 p, int i, place prev, place next)
		{
			this.pos = p;
			this.index = i;
			prevPlace = prev;
            nextPlace = next;
		}

		public enum TYPE
		{
            normal = 1,
			wheel = 2,
			/// <summary>
			/// Only square 50 uses end; MoveCompleteEvent starts nothing for it, leaving the win
			/// flow to WinEvent.
			/// </summary>
			end = 3,
		}
	}
	#endregion

    #region Enums
	public enum MODE
	{
        onePlayer = 1,
		twoPlayer = 2
	}
    #endregion

    #region Properties

    /// <summary>
    /// Face index from 0 to 5 taken from a 0 to 99 roll modulo 6.
    /// </summary>
    int randomDice { get { return (Random.Range(0, 100)) % 6; } }

	public int diceNum
    {
		set
        {
   			DICE_NUM = value;
			// Setting the face also swaps the dice texture, so the visible die always matches the
			// stored value.
			diceMat.mainTexture = diceTex[DICE_NUM];
		}
		get
        {
			return DICE_NUM;
		}
	}

	public Material player1Mat
	{
		get
		{
            // Caches the renderer's material on first use so later reads skip the lookup.
            if (p1m == null) p1m = player1.renderer.material;
			return p1m;
		}
	}

	public Material player2Mat
	{
		get
		{
            if (p2m == null) p2m = player2.renderer.material;
			return p2m;
		}
	}
	
	public Transform player1Trans
	{
		get
		{
            if (p1t == null) p1t = player1.transform;
			return p1t;
		}
	}
	
	public Transform player2Trans
	{
		get
		{
            if (p2t == null) p2t = player2.transform;
			return p2t;
		}
	}

	public Transform currentPlayerTrans
	{
		get
		{
            // Every turn-dependent step reads the token through this; turn 1 gives player 1,
            // anything else player 2.
            if (this.turn == 1)
                return this.player1Trans;
            else
                return this.player2Trans;
		}
	}

	public place currentPlayerPlace
	{
		get
		{
            if (this.turn == 1)
                return this.player1place;
            else
                return this.player2place;
		}
		// Writing moves only the current player's square, which is how Move records each step.
		set
		{
			if (this.turn == 1)
				this.player1place = value;
			else
                this.player2place = value;
		}
	}

    #endregion
	
    #region IEnumerators

    IEnumerator showTurn() // Animates turn indicator
    {
        // The one-second delay lets the previous move or screen transition finish before the
        // indicator appears.
        yield return new WaitForSeconds(1f);

        // Starts the indicator 2 units above the top edge of the orthographic view, so it slides
        // in from off screen.
        Vector3 off = new Vector3(0f, mainCam.orthographicSize + 2f, -5f);

        turnIndTrans.localPosition = off;

        // Picks the colour of whoever's turn it is: with player1isGrreen true, turn 1 is green and
        // turn 2 red, otherwise the reverse; the dice back is recoloured to match.
        if (player1isGrreen)
        {
            if (turn == 1)
            {
                turnIndBackMat.mainTexture = greenCircle;
                turnIndMat.mainTexture = greenSomething;
                diceBackMat.mainTexture = greenCircle;
            }
            else
            {
                turnIndBackMat.mainTexture = redCircle;
                turnIndMat.mainTexture = redSomething;
                diceBackMat.mainTexture = redCircle;
            }
        }
        else
        {
            if (turn == 1)
            {
                turnIndBackMat.mainTexture = redCircle;
                turnIndMat.mainTexture = redSomething;
                diceBackMat.mainTexture = redCircle;
            }
            else
            {
                turnIndBackMat.mainTexture = greenCircle;
                turnIndMat.mainTexture = greenSomething;
                diceBackMat.mainTexture = greenCircle;
            }
        }

        turnInd.SetActive(true);

        Sounds.X.Play(Sounds.X.indicator, 1f);

        Animation2D.DoAnimate(turnIndTrans, new Vector3(0f, 0f, -5f), Animation2D.AnimationMode.localPosition, false, 0, enter, 0.5f, Vector3.up);

        // Polls the indicator's height each frame until the slide-in reaches y = 0; the slide-out
        // loop below does the same against off.y.
        while (turnIndTrans.localPosition.y > 0f)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(1f);

        Sounds.X.Play(Sounds.X.indicator, 1f);

        Animation2D.DoAnimate(turnIndTrans, off, Animation2D.AnimationMode.localPosition, false, 0, enter, 0.5f, Vector3.up);


        while (turnIndTrans.localPosition.y < off.y)
        {
            yield return 0;
        }

        turnInd.SetActive(false);

        // Ends the sequence by handing control to the next roller: the automatic player 2 in
        // one-player mode, otherwise the touch colliders.
        if (mode == MODE.onePlayer && turn == 2)
        {
            StartCoroutine(rollDice());
        }
        else
        {
            enableInput(true);
        }
    }

	/// <summary>
	/// Flickers 16 random faces at 0.103 s each, about 1.65 s in total, then reports the last face
	/// plus one as the step count, so faces 0 to 5 become 1 to 6 steps.
	/// </summary>
	IEnumerator rollDice()
    {
        Sounds.X.Play(Sounds.X.dice, 1f);
		int a = 0;
		while (a < 16)
        {
			int i = randomDice;
			// Forces a visible change every tick: if the new face equals the shown one it moves up
			// by one with wrap-around, e.g. showing 5 and rolling 5 gives 0.
			if (i == this.diceNum)
				i = ((i + 1) % 6);
			this.diceNum = i;
			yield return new WaitForSeconds(0.103f);
			a++;
		}
		this.DiceRollCompleteEvent((this.diceNum + 1));
	}
	
	IEnumerator Move(int steps, bool backward)
    {
        yield return new WaitForSeconds(1f);
        // Side offset that keeps both tokens visible on a shared square; it matches the offsets
        // resetGame uses, player 1 to the left and player 2 to the right.
        Vector3 off = turn == 1 ? new Vector3(-0.06f, 0f, 0f) : new Vector3(0.06f, 0f, 0f);
        Debug.Log("Should go back:" + backward);

        if (backward == false)
        {
            for (int m = 0; m < steps; m++)
            {
                Vector3 target = this.currentPlayerPlace.nextPlace.pos + off;
                Sounds.X.Play(Sounds.X.click, 1f);
                Animation2D.DoAnimate(this.currentPlayerTrans, target, Animation2D.AnimationMode.position, false, 0f, new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0, 0, 1, 1)), 0.5f, Vector3.one);
                // Waits slightly longer than the 0.5 s animation so the token has arrived before
                // its place is updated.
                yield return new WaitForSeconds(0.56f);
                this.currentPlayerPlace = this.currentPlayerPlace.nextPlace;
                // Reaching square 50 ends the move at once even if steps remain, so a token never
                // needs a nextPlace beyond the end.
                if (this.currentPlayerPlace.index == 50)
                {
                    this.WinEvent();
                    break;
                }
            }
        }
        else
        {
            for (int m = 0; m < steps; m++)
            {
                Animation2D.DoAnimate(this.currentPlayerTrans, this.currentPlayerPlace.prevPlace.pos + off, Animation2D.AnimationMode.position, false, 0f, new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0, 0, 1, 1)), 0.5f, Vector3.one);
                yield return new WaitForSeconds(0.5f);
                Sounds.X.Play(Sounds.X.click, 1f);
                this.currentPlayerPlace = this.currentPlayerPlace.prevPlace;
            }
        }
        // Also runs after a win; the end square's type makes MoveCompleteEvent start nothing
        // further.
        this.MoveCompleteEvent();
        yield break;
    }

    //Wheel 
    IEnumerator ShowAndSpinWheel()
    {
        yield return 0;

        InputX.enabled = true;

        wheelparent.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        wheelparent.gameObject.SetActive(true);

        Color fade = new Color(1f, 1f, 1f, 0f);

        wheelMat.color = wheelBackMat.color = arrowMat.color = fade;

        float scale = 1f;

        // Starts at 1.5 times size and fully transparent, then each frame raises alpha by 0.08 and
        // sets scale to 1.5 - 0.5 * alpha, so after 13 frames it is opaque at about normal size.
        while (fade.a < 1f)
        {
            fade.a += 0.08f;

            wheelMat.color = wheelBackMat.color = arrowMat.color = fade;

            scale = 1.5f - (fade.a * 0.5f);

            wheelparent.localScale = new Vector3(scale, scale, scale);

            yield return 0;
        }

        // Snaps to exact white and unit scale because the last step overshoots to alpha 1.04.
        wheelMat.color = wheelBackMat.color = arrowMat.color = Color.white;

        wheelparent.localScale = Vector3.one;

        yield return new WaitForSeconds(1f);

        timer = 0f;

        // Random starting speed in degrees per frame; Update slows it to zero and reads the final
        // angle as the result.
        dx = Random.Range(40f, 55f);

        Sounds.X.wheelSource.pitch = 1f;

        Sounds.X.wheelSource.Play();

        // Setting spinning hands the animation to Update; this coroutine ends here.
        spinning = true;
    }

    IEnumerator HideWheel(int moves, bool backward)
    {
        yield return new WaitForSeconds(1f);

        Color fade = Color.white;

        float scale = 1f;

        // Reverse of the fade-in: alpha drops by 0.08 per frame while the scale grows back toward
        // 1.5.
        while (fade.a > 0f)
        {
            fade.a -= 0.08f;

            wheelMat.color = wheelBackMat.color = arrowMat.color = fade;

            scale = 1.5f - (fade.a * 0.5f);

            wheelparent.localScale = new Vector3(scale, scale, scale);

            yield return 0;
        }

        wheelparent.gameObject.SetActive(false);

        yield return new WaitForSeconds(1f);

        // Passes the wheel result on to Move through wheelCompleteEvent.
        this.wheelCompleteEvent(backward, moves);
    }

    IEnumerator fireWorks()
    {
        yield return new WaitForSeconds(1f);

        // Half-width and half-height of the orthographic view, used to scatter the fireworks
        // across the screen.
        float xBound = UI.aspectRatio * Camera.main.orthographicSize;

        float yBound = Camera.main.orthographicSize;

        SoundPlayer.Play2DSound(Sounds.X.firework, 1f);

        PlayAudioClipParent3D(Sounds.X.firework, this.mainCam, 1f);

        for (int i = 0; i < 5; i++)
        {
            // Five fireworks, one per second, at random points within the view bounds, shifted
            // along x by a fixed offset.
            Instantiate(fireWork, new Vector3(Random.Range(-xBound, xBound) + 35.55556f, Random.Range(-yBound, yBound), fireWork.transform.position.z), Quaternion.identity);
            yield return new WaitForSeconds(1f);
        }

        // Input comes back only after the fireworks, when the camera moves to the win screen.
        this.enableInput(true);
        Sounds.X.Play(Sounds.X.clap, 1f);
        // As with every screen change here, the camera goes 20 units in front of the target
        // screen.
        Animation2D.DoAnimate(this.mainCamTrans, this.winScreen.position - new Vector3(0f, 0f, 20f), Animation2D.AnimationMode.position, false, 0f, this.ease, 0.6f, Vector3.one);

    }

    #endregion

    #region Events

	public void Action_Dice_TouchDown()
    {
        PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);
		// Input stays off until showTurn enables it again, so a second tap cannot start another
		// roll mid-move.
		enableInput(false);
		StartCoroutine(rollDice());
	}
	
	public void DiceRollCompleteEvent(int num)
    {
		StartCoroutine(Move(num, false));
	}
	
	public void MoveCompleteEvent()
    {
        // Normal squares end the turn, wheel squares chain into a spin and a second Move, and the
        // end square triggers neither.
        if (this.currentPlayerPlace.type == place.TYPE.normal)
        {
            this.setTurn();
            StartCoroutine(showTurn());
        }
        else if (this.currentPlayerPlace.type == place.TYPE.wheel)
        {
            StartCoroutine(ShowAndSpinWheel());
        }
	}

    public void Action_card_TouchDown(int index)
    {
        enableInput(false);
    }

	//Wheel
	public void wheelCompleteEvent(bool backward, int steps)
    {
		StartCoroutine(Move(steps, backward));
	}

    public void Action_music_TouchDown()
    {
        // Flips between 0 and 1; the Sounds setter applies the volume, the icon and the saved
        // preference.
        if (Sounds.X.musix == 1) Sounds.X.musix = 0;
        else Sounds.X.musix = 1;
    }
	
	public void Action_BackB_TouchDown()
    {
        PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);
        // Halts coroutines, the wheel and the current token's animation so no pending step fires
        // after leaving the board.
        stopEverything();
   		// Places the main screen 20 units behind player select so the camera move lands on it;
   		// resetMainScreen later shifts screen and camera together to the origin, keeping them 20
   		// units apart.
   		mainScript.Mainscreen.position = mainScript.playerSelect.position + new Vector3(0f, 0f, 20f);
		Animation2D.DoAnimate(this.mainCamTrans, mainScript.Mainscreen.position - new Vector3(0f, 0f, 20f), Animation2D.AnimationMode.position, false, 0f, new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0, 0, 1, 1)), 0.6f, Vector3.one);
        // Fires after the 0.6 s camera animation has finished.
        Invoke("resetMainScreen", 0.7f);
    }

    public void Action_BackW_TouchDown()
    {
        PlayAudioClipParent3D(Sounds.X.click, Camera.main, 1f);
        // Parks the win screen behind player select and puts the camera at that spot at z = -20,
        // then animates the camera to the main screen.
        Vector3 backPlayerSelectPos = this.mainScript.playerSelect.position + new Vector3(0f, 0f, 20f);
        
        this.winScreen.position = backPlayerSelectPos;

		backPlayerSelectPos.z = -20f;

        Sounds.X.source.Stop();

        this.mainCamTrans.position = backPlayerSelectPos;

		Animation2D.DoAnimate(this.mainCamTrans, mainScript.Mainscreen.position - new Vector3(0f, 0f, 20f), Animation2D.AnimationMode.position, false, 0f, new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0, 0, 1, 1)), 0.6f, Vector3.one);

        Invoke("resetWinScreen", 0.7f);

    }

    public void resetWinScreen()
    {

        // Returns the win screen to its fixed resting position.
        winScreen.position = new Vector3(53.33334f, 0f, 0f);

        // Hands control back to the menu script; disabling this component stops Update, and the
        // next enable runs OnEnable's reset.
        this.mainScript.enabled = true;

		this.enabled = false;

    }

    //Win
    public void WinEvent()
    {
        Debug.Log("Winner is player " + turn);

        // The back button stays off during the celebration; resetGame turns it on again.
        backButtonCol.enabled = false;

        StartCoroutine(fireWorks());

        // trophies[0] is shown for a green winner and trophies[1] for a red one.
        if (player1isGrreen)
        {
            if (turn == 1) trophy.mainTexture = trophies[0];
            else trophy.mainTexture = trophies[1];
        }
        else
        {
            if (turn == 1) trophy.mainTexture = trophies[1];
            else trophy.mainTexture = trophies[0];
        }
    }

    #endregion

    #region Main Methods

	// Use this for initialization
	public void Awake()
    {
        // Builds the linked board before anything reads places.
        Initialize();
        Debug.Log(places.Length);
        mainCam = Camera.main;
        mainCamTrans = mainCam.transform;
	}
	
	// Update is called once per frame
	public void Update()
    {
        this.ProcessInput(mainCam);

        if (spinning)
        {

            // timer grows by 0.3 per second, so a spin lasts about 3.3 s; the rotation per frame
            // falls linearly from dx to 0 and the wheel sound's pitch from 1 to 0 over that time.
            if (timer < 1f)
            {
                Sounds.X.wheelSource.pitch = 1f - timer;
                wheelTrans.localEulerAngles -= new Vector3(0f, 0f, Mathf.Lerp(dx, 0f, timer));
                timer += (Time.deltaTime*0.3f);
            }
            else
            {
                spinning = false;
                timer = 0f;
                dx = 1f;

                Sounds.X.wheelSource.pitch = 1f;
                Sounds.X.wheelSource.Stop();

                // Maps the final angle, in sectors of about 60 degrees, to a result: 100 gives 2
                // forward, 180 gives 3 back, and angles of 30 or less or 328 or more fall through
                // to the default of 3 forward.
                float q = wheelTrans.localEulerAngles.z;
                int moves = 3;
                bool back = false;

                if (q > 30f && q < 90f)
                {
                    moves = 1;
                    back = true;
                }
                else if (q >= 90f && q < 150f)
                {
                    moves = 2;
                    back = false;
                }
                else if (q >= 150f && q < 208f)
                {
                    moves = 3;
                    back = true;
                }
                else if (q >= 208f && q < 268f)
                {
                    moves = 1;
                    back = false;
                }
                else if (q >= 268f && q < 328f)
                {
                    moves = 2;
                    back = true;
                }

                StartCoroutine(HideWheel(moves, back));
            }
        }

	}

    #endregion

    #region Methods
    /// <summary>
    /// Switches every collider in cols together; this is how the board blocks touches while
    /// animations run.
    /// </summary>
    public void enableInput(bool enable)
    {
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i].enabled = enable;
        }
    }

    /// <summary>
    /// Builds the squares from placeTrans, which needs an entry for each index 0 to 50; each
    /// position is raised 0.4 and moved 5 units toward the camera.
    /// </summary>
    public void Initialize()
    {

        if (places == null)
            places = new place[NumberOfSquare + 1];

        places[0] = new place(placeTrans[0].position + new Vector3(0, 00.4f, -5), 0, null, null);
        places[50] = new place(placeTrans[50].position + new Vector3(0, 00.4f, -5), 50, null, null);

        places[0].type = place.TYPE.normal;
        places[50].type = place.TYPE.end;

        // Interior squares 1 to 49 are created only where empty and linked to their predecessor;
        // the ten listed indices become wheel squares.
        for (int i = 1; i < places.Length - 1; i++)
        {

            if (places[i] == null)
            {
                places[i] = new place(placeTrans[i].position + new Vector3(0f, 00.4f, -5), i, places[i - 1], null);
                places[i - 1].nextPlace = places[i];
            }

            if (i == 5 || i == 9 || i == 14 || i == 19 || i == 24 || i == 29 || i == 32 || i == 37 || i == 43 || i == 47)
                places[i].type = place.TYPE.wheel;
			else
                places[i].type = place.TYPE.normal;
        }

		// Closes the chain at the far end, since the loop never links square 49 to 50.
		places[50].prevPlace = places[49];
        places[49].nextPlace =  places[50];
		places[0].nextPlace = places[1];

    }

    public void stopEverything()
    {

        // Also stops the dice roll and turn indicator coroutines, which would otherwise keep
        // calling event methods.
        StopAllCoroutines();
        spinning = false;
        timer = 0f;
        // Only the current player's token is stopped, since only it is animated during a turn.
        Animation2D.StopAndRemoveAllAnimations(currentPlayerTrans);

        Sounds.X.source.Stop();
        Sounds.X.wheelSource.Stop();
    }

    public void resetMainScreen()
    {

        // Moves the main screen and camera back together, preserving the 20-unit gap set up by
        // Action_BackB_TouchDown.
        mainScript.Mainscreen.position = Vector3.zero;  // Main screen 
        mainCamTrans.position = new Vector3(0f, 0f, -20f);

        mainScript.enabled = true;

        this.enabled = false;

    }

    public void OnEnable()
    {
        // Board state is reset on every enable, so each game started from the menu begins fresh.
        this.resetGame();

        Sounds.X.wheelSource.Stop();

        // showTurn waits a second before touching anything, so the lines below run first.
        StartCoroutine(showTurn());

        // Input stays off until the turn indicator finishes.
        enableInput(false);

        if (player1isGrreen)
        {
            player1Mat.mainTexture = greenSomething;
            player2Mat.mainTexture = redSomething;
            diceBackMat.mainTexture = greenCircle;
        }else
        {
            player1Mat.mainTexture = redSomething;
            player2Mat.mainTexture = greenSomething;
            diceBackMat.mainTexture = redCircle;
        }
    }

    public void resetGame()
    {
        Sounds.X.wheelSource.pitch = 1f;

        CardParent.SetActive(false);
        wheelparent.gameObject.SetActive(false);
        turnInd.SetActive(false);

        // Random starting face; the setter updates the dice texture.
        diceNum = Random.Range(0, 100) % 6;

        player1place = places[0];
        player2place = places[0];

        textObj.SetActive(false);
        // Same side offsets as Move, so the tokens start side by side on square 0.
        player1Trans.position = player1place.pos + new Vector3(-0.06f, 0f, 0f);
        player2Trans.position = player2place.pos + new Vector3(0.06f, 0f, 0f);

        this.turn = 1;
        this.extraTurn = false;

        skipTurn1 = false;
        skipTurn2 = false;

        backButtonCol.enabled = true;

    }

    /// <summary>
    /// Consumes extraTurn to keep the current player; otherwise toggles between 1 and 2 and, if the
    /// new player has a skip flag, clears it and toggles back. When both flags are set, neither is
    /// consumed.
    /// </summary>
    public void setTurn()
    {
        if (this.extraTurn)
        {
            this.extraTurn = false;
            return;
        }

        if (this.turn == 1)
            this.turn = 2;
        else
            this.turn = 1;

        if (skipTurn1 == false || skipTurn2 == false)
        {
            if (skipTurn1 == true && turn == 1)
            {
                skipTurn1 = false;
                turn = 2;
            }
            if (skipTurn2 == true && turn == 2)
            {
                skipTurn2 = false;
                turn = 1;
            }
        }
    }

    public void setRandoms(bool goodCards) // about a 25% chance to get a special card
    {
        if (randomCards==null)
            randomCards = new Texture[3];

        int bad = -1;

        // Integer Random.Range excludes the upper bound, so this passes for 25 of the 99 values 1
        // to 99.
        if (Random.Range(1, 100) <= 25)
        {
           // Slot 0, 1 or 2 gets the special card (extra turn or skip turn) and is marked false in
           // moveTypeOfCard; the loop fills the other slots with movement cards marked true, so
           // moveTypeOfCard needs three entries.
           bad = ((Random.Range(0, 100) % 3));
        }

        if (bad != -1)
        {
            if (goodCards)
            {
                randomCards[bad] = goodCardExtraTurn;
            }
            else
            {
                randomCards[bad] = badCardSkipTurn;
            }
            moveTypeOfCard[bad] = false;
        }
			for (int i = 0; i < 3; i++)
            {
				if (i != bad)
                {
					moveTypeOfCard[i] = true;
					if (goodCards) 
                    {
                        randomCards[i] = goodCardGoForward;
                    }
                    else
                    {
						randomCards[i] = badCardGoBack;
                    }
				}
			}
    }

    #endregion

    #region Other
    /// <summary>
    /// Plays a clip from a temporary object parented to the camera and destroys it when the clip
    /// ends, so overlapping one-shots don't cut each other off the way Sounds.Play does; the clip
    /// must be non-null because its length sets the lifetime.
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
    #endregion

}

}
