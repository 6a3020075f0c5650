/*
 * Runs a two-player race along a 52-square board built as a doubly linked chain of place nodes,
 * with dice, a spinning wheel, shortcut arrows and a win screen. Each turn passes through a chain
 * of coroutines and event methods: a dice touch or the computer's auto-roll starts rollDice, which
 * calls DiceRollCompleteEvent, which starts Move, which calls MoveCompleteEvent. MoveCompleteEvent
 * looks at the landing square's type and either passes the turn and shows the indicator, starts
 * the wheel, or animates a shortcut jump and calls itself again 2.1 seconds later. The wheel spin
 * runs in Update and ends in HideWheel and wheelCompleteEvent, which start another Move. The turn,
 * both players' places and the extraTurn and skip flags are shared by all of these steps. Reaching
 * square 51 ends the game with fireworks. The back buttons hand control to mainScript by enabling
 * it and disabling this component.
 */
using UnityEngine;
using System.Collections;
using PRIDALIN;

namespace LuckyUnLucky {
    public class Game : MonoBehaviour
    {
        #region "cells"
        /// <summary>
        /// Backing value for diceNum, kept in 0..5 so that it indexes diceTex directly. The face
        /// shown is this value plus one.
        /// </summary>
        private int DICE_NUM = 0;
        public Material diceMat;
        public Material diceBackMat;
        public Texture[] diceTex;
        //arrow
        public Material arrowMat;
        //wheel-of-fortine
        public Material wheelMat;
        public Material wheelBackMat;
        public Transform wheelparent;
        public Transform wheelTrans;

        //main camera and script
        public Camera mainCam;
        public Transform mainCamTrans;
        public MainScreenAndPlayerSelect mainScript;

        //win screen
        public Transform winScreen;
        public Material trophy;
        public Texture[] trophies;

        //tracking players
        public Transform[] placeTrans;
        /// <summary>
        /// Board squares indexed 0..51. Initialize fills the array, and each entry's index field
        /// matches its array position, which the shortcut code relies on when it adds a signed step
        /// count to an index.
        /// </summary>
        public place[] places;
        public bool extraTurn;
        public bool skipTurn1;
        public bool skipTurn2;
        /// <summary>
        /// Whose move it is, 1 or 2. Every per-player accessor treats any value other than 1 as
        /// player 2.
        /// </summary>
        public int turn;

        //turn indicator
        public TextMesh text;
        public Transform textTrans;
        public GameObject textObj;
        public MODE mode;
        /// <summary>
        /// Chooses the colour scheme. When true, player 1 uses the green textures and trophies[0].
        /// When false, player 1 uses the red ones and trophies[1].
        /// </summary>
        public bool player1isGrreen;

        public enum MODE
        {
            onePlayer = 1,
            twoPlayer
        }

        //first card
        public Material Card1Mat;
        public Material Card2Mat;
        public Material Card3Mat;
        public Transform card1;
        public Transform card2;
        public Transform card3;
        public GameObject CardParent;
        /// <summary>
        /// One flag per card, set by setRandoms: true for a plain move card, false for the single
        /// extra-turn or skip-turn card.
        /// </summary>
        public bool[] moveTypeOfCard;
        public Texture goodCardGoForward;
        public Texture goodCardExtraTurn;
        public Texture badCardGoBack;
        public Texture badCardSkipTurn;
        public Texture goodCardBack;
        public Texture badCardBack;

        //player1 vars
        public GameObject player1;
        public GameObject player2;
        public place player1place;
        public place player2place;

        private Transform p1t;
        private Transform p2t;
        private Material p1m;
        private Material p2m;

        //turn indicator
        public GameObject turnInd;
        public Transform turnIndTrans;
        public Material turnIndMat;
        public Material turnIndBackMat;

        //tween curves
        public PRIDALINAnimationCurve enter;
        public PRIDALINAnimationCurve exit;
        public PRIDALINAnimationCurve ease;

        //more textures
        public Texture greenCircle;
        public Texture redCircle;
        public Texture greenSomething;
        public Texture redSomething;
        public GameObject fireWork;

        //shortcuts
        public PRIDALINAnimationCurve[] shortcutCurves;

        public Collider backButtonCol;

        /// <summary>
        /// Setting this also swaps the dice face texture, so any assigned value must be a valid
        /// diceTex index.
        /// </summary>
        public int diceNum
        {
            get { return DICE_NUM; }
            set 
            {
                DICE_NUM = value;
                diceMat.mainTexture = diceTex[DICE_NUM];
            }
        }

        /// <summary>
        /// Lazy accessor for cached material. This is so we don't keep
        /// makeing new materials
        /// </summary>  
        /// <value>
        /// The player1 mat.
        /// </value>
        public Material player1Mat
        {
            get
            {
                if (p1m == null)
                    p1m = player1.renderer.material;
                return p1m;
            }
        }

        public Material player2Mat
        {
            get
            {
                if (p2m == null)
                    p2m = player2.renderer.material;
                return p2m;
            }
        }

        public Transform player1Trans
        {
            get
            {
                if (p1t == null)
                    p1t = player1.transform;
                return p1t;
            }
        }

        public Transform player2Trans
        {
            get
            {
                if (p2t == null)
                    p2t = player2.transform;
                return p2t;
            }
        }

        /// <summary>
        /// Chosen by turn, so it must be read before setTurn changes the turn if the mover's token
        /// is wanted.
        /// </summary>
        public Transform currentPlayerTrans
        {
            get
            {
                return (turn == 1) ? player1Trans : player2Trans;
            }
        }

        /// <summary>
        /// The setter writes back to player1place or player2place by turn, so the stepping loops in
        /// Move and MoveCompleteEvent update the right player.
        /// </summary>
        public place currentPlayerPlace
        {
            get
            {
                return (turn == 1) ? player1place : player2place;
            }
            set
            {
                if (turn == 1)
                    player1place = value;
                else
                    player2place = value;
            }
        }

        /// <summary>
        /// Slides the coloured turn badge in from above the camera view, holds it for a second,
        /// then slides it back out. After that it either auto-rolls for the computer or enables the
        /// touch colliders.
        /// </summary>
        private IEnumerator showTurn()
        {
            yield return new WaitForSeconds(1f);
            // Starts orthographicSize + 2 units up, which is just beyond the top edge of the
            // orthographic view, so the badge enters from off screen.
            Vector3 savedPos = new Vector3(0, mainCam.orthographicSize + 2f, -5);
            turnIndTrans.localPosition = savedPos;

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
            Animation2D.DoAnimate(turnIndTrans, new Vector3(0, 0, -5), Animation2D.AnimationMode.Local, false, 0f, enter, 0.5f, Vector3.up);
            // Waits frame by frame until the tween has carried the badge to or below y = 0. The
            // exit loop below waits in the same way until the badge is back at savedPos.y.
            while (turnIndTrans.localPosition.y > 0)
                yield return 0;

            yield return new WaitForSeconds(1f);
            Sounds.X.Play(Sounds.X.indicator, 1f);
            Animation2D.DoAnimate(turnIndTrans, savedPos, Animation2D.AnimationMode.Local, false, 0f, enter, 0.5f, Vector3.up);
            while (turnIndTrans.localPosition.y < savedPos.y)
                yield return 0;

            turnInd.SetActive(false);

            // In one-player mode player 2 is the computer: its roll starts without input, so the
            // colliders stay disabled for its whole turn.
            if (mode == MODE.onePlayer && turn == 2)
            {
                StartCoroutine(rollDice());
            }
            else
                enableInput(true);
        }

        int randomDice
        {
            get
            {
                return (Random.Range(0, 100) % 6);
            }
        }

        /// <summary>
        /// Flicks the dice face 16 times at 0.103 s intervals, about 1.65 s in all, then reports
        /// the final face as a 1..6 step count.
        /// </summary>
        private IEnumerator rollDice()
        {
            Sounds.X.Play(Sounds.X.dice, 1f);
            for (int i = 0; i < 16; i++)
            {
                int r = randomDice;
                // Bumps a repeated face to the next one, wrapping 5 to 0, so every flick shows a
                // visibly different face.
                if (r == diceNum)
                    r = (r + 1) % 6;
                diceNum = r;
                yield return new WaitForSeconds(0.103f);
            }
            DiceRollCompleteEvent(diceNum + 1);
        }

        /// <summary>
        /// Steps the current player's token one square at a time, forward along nextPlace or
        /// backward along prevPlace. It updates currentPlayerPlace after each step, so a partial
        /// move still leaves the logical place matching the token.
        /// </summary>
        private IEnumerator Move(int steps, bool backward)
        {
            yield return new WaitForSeconds(1f);

            // Player 1 sits 0.06 left and player 2 sits 0.06 right of each square's centre, so two
            // tokens on one square stay apart. resetGame and the shortcut code use the same
            // offsets.
            Vector3 offset;
            if (turn == 1)
                offset = new Vector3(-0.06f, 0f, 0f);
            else
                offset = new Vector3(0.06f, 0f, 0f);
            Debug.Log("Should go back:" + backward);
            bool won = false;
            if (!backward)
            {
                for (int i = 0; i < steps; i++)
                {
                    Vector3 target = currentPlayerPlace.nextPlace.pos + offset;
                    Sounds.X.Play(Sounds.X.click, 1f);
                    Animation2D.DoAnimate(currentPlayerTrans, target, Animation2D.AnimationMode.Global, false, 0f, new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), 0.5f);
                    yield return new WaitForSeconds(0.56f);
                    currentPlayerPlace = currentPlayerPlace.nextPlace;
                    // Square 51 is the end square. Moving stops there even if steps remain, so a
                    // roll of 6 from square 48 wins after 3 steps and MoveCompleteEvent is
                    // skipped.
                    if (currentPlayerPlace.index == 51)
                    {
                        WinEvent();
                        won = true;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < steps; i++)
                {
                    // Square 0 has no prevPlace, so a backward move is clamped at the start. Going
                    // back 6 from square 3 ends on square 0.
                    if (currentPlayerPlace.prevPlace == null)
                        break;
                    Animation2D.DoAnimate(currentPlayerTrans, currentPlayerPlace.prevPlace.pos + offset, Animation2D.AnimationMode.Global, false, 0f, new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), 0.5f);
                    yield return new WaitForSeconds(0.5f);
                    Sounds.X.Play(Sounds.X.click, 1f);
                    currentPlayerPlace = currentPlayerPlace.prevPlace;
                }
            }

            // After a win, WinEvent takes over the flow, so the usual landing handling must not
            // run.
            if (!won)
                MoveCompleteEvent();
        }

        /// <summary>
        /// Fades the wheel, its back and the arrow in while shrinking it, then starts the spin that
        /// Update carries out. Setting spinning last hands control to Update.
        /// </summary>
        private IEnumerator ShowAndSpinWheel()
        {
            yield return 0;
            InputX.enabled = true;
            wheelparent.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            wheelparent.gameObject.SetActive(true);
            Color newColor = new Color(1f, 1f, 1f, 0f);
            wheelMat.color = arrowMat.color = wheelBackMat.color = newColor;
            float scale = 1;

            // Alpha rises by 0.08 per frame, so the fade takes 13 frames. Scale = 1.5 - 0.5 ×
            // alpha, so the wheel shrinks from 1.5 to about 1.0. The values are then snapped to
            // exactly white and 1.
            while (newColor.a < 1f)
            {
                newColor.a += 0.08f;
                wheelMat.color = arrowMat.color = wheelBackMat.color = newColor;
                scale = -newColor.a * 0.5f + 1.5f;
                wheelparent.localScale = new Vector3(scale, scale, scale);
                yield return 0;
            }
            wheelMat.color = arrowMat.color = wheelBackMat.color = Color.white;
            wheelparent.localScale = Vector3.one;
            yield return new WaitForSeconds(1f);
            timer = 0f;

            // Reseeds from whole seconds since startup before picking the first spin speed.
            Random.seed = (int)Time.time;

            // Initial rotation in degrees per frame. Update eases it linearly to zero.
            dx = Random.Range(50.1f, 60.7f);
            spinning = true;
            Sounds.X.wheelSource.pitch = 1f;
            Sounds.X.wheelSource.Play();
        }

        /// <summary>
        /// Reverse of the fade-in: alpha falls 0.08 per frame while the scale grows back toward
        /// 1.5. It then hides the wheel, waits a second and passes the wheel result on as a move.
        /// </summary>
        private IEnumerator HideWheel(int moves, bool backward)
        {
            yield return new WaitForSeconds(1f);
            Color newColor = Color.white;
            float scale = 1;

            while (newColor.a > 0f)
            {
                newColor.a -= 0.08f;
                wheelMat.color = arrowMat.color = wheelBackMat.color = newColor;
                scale = -newColor.a * 0.5f + 1.5f;
                wheelparent.localScale = new Vector3(scale, scale, scale);
                yield return 0;
            }

            wheelparent.gameObject.SetActive(false);
            yield return new WaitForSeconds(1f);
            wheelCompleteEvent(backward, moves);
        }

        /// <summary>
        /// Win celebration: five fireworks one second apart at random spots inside the camera's
        /// half-extents, then the camera glides to the win screen.
        /// </summary>
        private IEnumerator fireWorks()
        {            
            yield return new WaitForSeconds(1f);

            // The horizontal half-extent of an orthographic view is the aspect ratio times
            // orthographicSize. The x spawn range is then shifted by a fixed offset.
            float xBound = UI.aspectRatio * Camera.main.orthographicSize;
            float yBound = Camera.main.orthographicSize;
            SoundPlayer.Play2DSound(Sounds.X.firework, 1f);
            for (int i = 0; i < 5; i++)
            {
                Instantiate(fireWork, new Vector3(Random.Range(-xBound, xBound) + 35.55556f, Random.Range(-yBound, yBound), fireWork.transform.position.z), Quaternion.identity);
                yield return new WaitForSeconds(1f);
            }
            // Restores the touch colliders only once the fireworks are done, so the win screen's
            // buttons can respond.
            enableInput(true);
            Sounds.X.Play(Sounds.X.clap, 1f);
            Animation2D.DoAnimate(mainCamTrans, winScreen.position - new Vector3(0, 0, 20), Animation2D.AnimationMode.Global, false, 0f, ease, 0.6f);
        }


        /// <summary>
        /// Disables input first, so the dice can't be touched again while the roll and move
        /// coroutines run.
        /// </summary>
        public void Action_Dice_TouchDown()
        {
            enableInput(false);
            StartCoroutine(rollDice());
        }

        public void DiceRollCompleteEvent(int num)
        {
            StartCoroutine(Move(num, false));
        }

        /// <summary>
        /// Acts on the type of the square the current player now stands on. Normal squares end the
        /// turn. Wheel squares start the wheel. Shortcut squares jump the token and re-run this
        /// method after the jump.
        /// </summary>
        public void MoveCompleteEvent()
        {
            if (currentPlayerPlace.type == place.TYPE.normal)
            {
                setTurn();
                StartCoroutine(showTurn());
            }
            else if (currentPlayerPlace.type == place.TYPE.wheel)
            {
                StartCoroutine(ShowAndSpinWheel());
            }
            else if (currentPlayerPlace.type == place.TYPE.extraMove)
            {
                int steps = 0;
                bool reverse = false;

                // Shortcut table: square → signed step count and tween curve. 8→11, 12→2, 14→16,
                // 18→16, 22→26, 25→21, 30→27, 32→38, 39→31, 45→48, 47→41. Each target in this
                // table is a normal square, so the delayed re-check always ends the turn.
                Debug.Log("index is " + currentPlayerPlace.index);

                Vector3 offset;
                if (turn == 1)
                    offset = new Vector3(-0.06f, 0f, 0f);
                else
                    offset = new Vector3(0.06f, 0f, 0f);

                Sounds.X.Play(Sounds.X.click, 1f);
                int curveIndex = 0;

                if (currentPlayerPlace.index == 8)
                {
                    curveIndex = 0;
                    steps = 3;
                    reverse = false;
                }
                else if (currentPlayerPlace.index == 12)
                {
                    curveIndex = 1;
                    steps = 10;
                    reverse = true;
                }
                else if (currentPlayerPlace.index == 14)
                {
                    steps = 2;
                    curveIndex = 2;
                    reverse = false;

                }
                else if (currentPlayerPlace.index == 18)
                {
                    steps = 2;
                    curveIndex = 3;
                    reverse = true;

                }
                else if (currentPlayerPlace.index == 22)
                {
                    steps = 4;
                    curveIndex = 4;
                    reverse = false;
                }
                else if (currentPlayerPlace.index == 30)
                {
                    steps = 3;
                    curveIndex = 6;
                    reverse = true;
                }
                else if (currentPlayerPlace.index == 32)
                {
                    steps = 6;
                    curveIndex = 7;
                    reverse = false;
                }
                else if (currentPlayerPlace.index == 39)
                {
                    steps = 8;
                    curveIndex = 7;
                    reverse = true;
                }
                else if (currentPlayerPlace.index == 45)
                {
                    steps = 3;
                    curveIndex = 8;
                    reverse = false;
                }
                else if (currentPlayerPlace.index == 47)
                {
                    steps = 6;
                    curveIndex = 9;
                    reverse = true;
                }
                else if (currentPlayerPlace.index == 25)
                {
                    steps = 4;
                    curveIndex = 5;
                    reverse = true;
                }

                // The signed steps are used as an index offset. From square 12, reverse 10 gives
                // -10, so the target is places[2].
                steps = steps * (reverse ? -1 : 1);
                Vector3 targetPos = places[currentPlayerPlace.index + steps].pos + offset;
                print("using curve " + curveIndex + " target" + (currentPlayerPlace.index + steps));
                // Squares 25 and 47 aim a hundredth of a unit off the target and pass an extra
                // vector to the tween. The other shortcuts use the plain target.
                if (currentPlayerPlace.index == 25)
                {
                    Animation2D.DoAnimate(currentPlayerTrans, targetPos - new Vector3(0.01f, 0f, 0f), Animation2D.AnimationMode.Global, false, 0f, shortcutCurves[curveIndex], 1f, new Vector3 (10, 0, 0));
                }
                else if (currentPlayerPlace.index == 47)
                {
                    Animation2D.DoAnimate(currentPlayerTrans, targetPos + new Vector3(0, 0.01f, 0), Animation2D.AnimationMode.Global, false, 0f, shortcutCurves[curveIndex], 1f, new Vector3(0, 500, 0));
                }
                else
                {
                    Animation2D.DoAnimate(currentPlayerTrans, targetPos, Animation2D.AnimationMode.Global, false, 0f, shortcutCurves[curveIndex], 1f);
                }
                if (reverse)
                    Sounds.X.Play(Sounds.X.redArrow, 1f);
                else
                    Sounds.X.Play(Sounds.X.greenArrow, 1f);
                // The logical place changes at once, while the token is still animating.
                // MoveCompleteEvent then runs 2.1 s later, after the 1 s tween, and handles the
                // new square. stopEverything cancels this pending call.
                currentPlayerPlace = places[currentPlayerPlace.index + steps];
                Invoke("MoveCompleteEvent", 2.1f);
            }
        }

        public void Action_card_TouchDown(int index)
        {
            enableInput(false);
        }

        /// <summary>
        /// The wheel result runs through Move like a dice roll, so its landing square is handled
        /// again by MoveCompleteEvent.
        /// </summary>
        public void wheelCompleteEvent(bool backward, int steps)
        {            
            StartCoroutine(Move(steps, backward));
        }

        #region MODES
        /// <summary>
        /// Toggles the musix value between 1 and 0. Any value other than 1 becomes 1.
        /// </summary>
        public void Action_music_TouchDown()
        {
            Sounds.X.musix = (Sounds.X.musix == 1) ? 0 : 1;
        }
        #endregion

        /// <summary>
        /// Leaves a game in progress. It halts all pending game steps, puts the main screen 20
        /// units behind the player-select screen and glides the camera to it.
        /// </summary>
        public void Action_BackB_TouchDown()
        {
            stopEverything();
            mainScript.Mainscreen.position = mainScript.playerSelect.position + new Vector3(0, 0, 20);
            Animation2D.DoAnimate(mainCamTrans, mainScript.Mainscreen.position - new Vector3(0f, 0f, 20f), Animation2D.AnimationMode.Global, false, 0f, new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), 0.6f, Vector3.one);
            // Runs 0.7 s later, after the 0.6 s camera tween, to move the screen and camera back
            // to their origin positions and hand control to mainScript.
            Invoke("resetMainScreen", 0.7f);
        }

        /// <summary>
        /// Leaves the win screen. The win screen is moved in front of the camera's start point, so
        /// the jump is not visible, and then the camera glides to the main screen as the other back
        /// button does.
        /// </summary>
        public void Action_BackW_TouchDown()
        {
            Vector3 cam = mainScript.playerSelect.position + new Vector3(0, 0, 20);
            winScreen.position = cam;
            cam.z = -20f;
            Sounds.X.source.Stop();            
            mainCamTrans.position = cam;
            Animation2D.DoAnimate(mainCamTrans, mainScript.Mainscreen.position - new Vector3(0f, 0f, 20f), Animation2D.AnimationMode.Global, false, 0f, new PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), 0.6f, Vector3.one);
            Invoke("resetWinScreen", 0.7f);
        }

        /// <summary>
        /// Returns the win screen to its fixed resting position. It then swaps control back to
        /// mainScript by disabling this component.
        /// </summary>
        public void resetWinScreen()
        {
            winScreen.position = new Vector3(53.33334f, 0f, 0f);
            mainScript.enabled = true;
            this.enabled = false;
        }

        #region events
        /// <summary>
        /// Disables the back button for the rest of the game. Only resetGame enables it again. The
        /// trophy texture follows the winner's colour.
        /// </summary>
        public void WinEvent()
        {
            Debug.Log("Winner is player " + turn);
            backButtonCol.enabled = false;
            StartCoroutine(fireWorks());

            // trophies[0] goes with the green player and trophies[1] with the red one, the same
            // mapping player1isGrreen gives the tokens.
            if (player1isGrreen)
            {
                if (turn == 1)
                {
                    trophy.mainTexture = trophies[0];
                }
                else
                {
                    trophy.mainTexture = trophies[1];
                }
            }
            else
            {
                if (turn == 1)
                {
                    trophy.mainTexture = trophies[1];
                }
                else
                {
                    trophy.mainTexture = trophies[0];
                }
            }
        }
        #endregion

        #region hit testing
        /// <summary>
        /// The board must exist before OnEnable, because resetGame reads places[0]. Unity runs
        /// Awake before the first OnEnable of the same component.
        /// </summary>
        public void Awake()
        {            
            Initialize();
            Debug.Log(places.Length);
            mainCam = Camera.main;
            mainCamTrans = mainCam.transform;
            ButtonXExtension.SetButtonClickSound(Sounds.X.click, 1f);
        }

        /// <summary>
        /// Input is processed every frame. The wheel spin also advances here while spinning is set.
        /// </summary>
        public void Update()
        {
            ButtonXExtension.ProcessInput(this, mainCam);
            if (spinning)
            { 
                // The timer rises 0.3 per second, so a spin lasts about 3.3 s. Each frame rotates
                // the wheel by dx eased toward 0, and the sound pitch falls from 1 to 0 with it.
                if (timer < 1f)
                {
                    Sounds.X.wheelSource.pitch = 1 - timer;
                    wheelTrans.localEulerAngles -= new Vector3(0, 0, Mathf.Lerp(dx, 0, timer));
                    timer += (Time.deltaTime * 0.3f);
                }
                else
                {
                    spinning = false;
                    timer = 0;
                    dx = 1;
                    Sounds.X.wheelSource.pitch = 1f;
                    Sounds.X.wheelSource.Stop();
                    // Reads the final z angle, which Unity reports in 0..360, and maps it to a
                    // wheel sector.
                    float trot = wheelTrans.localEulerAngles.z;
                    int steps = 6;
                    bool backward = false;
                    // Sectors: 30–90 back 6, 90–150 forward 1, 150–208 back 1, 208–268 forward 3,
                    // 268–328 back 3. Any angle from 328 round to 30, both ends included, keeps
                    // the default of forward 6. An angle of 100, for example, gives forward 1.
                    if (trot > 30f && trot < 90f)
                    {
                        steps = 6;
                        backward = true;
                    }
                    else if (trot >= 90f && trot < 150f)
                    {
                        steps = 1;
                        backward = false;
                    }
                    else if (trot >= 150f && trot < 208f)
                    {
                        steps = 1;
                        backward = true;
                    }
                    else if (trot >= 208f && trot < 268f)
                    {
                        steps = 3;
                        backward = false;
                    }
                    else if (trot >= 268f && trot < 328f)
                    {
                        steps = 3;
                        backward = true;
                    }
                    StartCoroutine(HideWheel(steps, backward));
                }   

            }
        }
        #endregion
        #endregion

       

        #region "Logic"

        public Collider[] cols;

        /// <summary>
        /// Turns every collider in cols on or off. Touch targets outside this array, such as the
        /// back button, are not affected.
        /// </summary>
        public void enableInput(bool enable)
        {
            for (int i = 0 ; i < cols.Length ; i++)
            {
                cols[i].enabled = enable;
            }
        }

        /// <summary>
        /// One board square: its world position, its array index, its square type, and its links to
        /// the neighbouring squares. Square 0 has no prevPlace and square 51 has no nextPlace.
        /// </summary>
        public class place
        {
            public enum TYPE
            {
                normal = 1,
                wheel,
                extraMove,
                end
            }
            public Vector3 pos;

            public int index;
            public place nextPlace;
            public place prevPlace;
            public TYPE type;

            public place (Vector3 p, int i, place prev, place next)
            {
                pos = p;
                index = i;
                prevPlace = prev;
                nextPlace = next;
            }
        }

        /// <summary>
        /// Builds or refreshes the 52-square chain from placeTrans, so placeTrans needs at least 52
        /// entries. Each square's position is its transform lifted 0.4 up and 5 toward the camera.
        /// </summary>
        public void Initialize()
        {
            // An existing array is kept. Its entries 1..50 that are already set are reused with
            // their links, and only their type is set again.
            if (places == null)
                places = new place[52];
            places[0] = new place(placeTrans[0].position + new Vector3(0f, 0.4f,-5f), 0, null, null);
            places[51] = new place(placeTrans[51].position + new Vector3(0f, 0.4f, -5f), 51, null, null);
            places[0].type = place.TYPE.normal;
            places[51].type = place.TYPE.end;

            // Each new square links back to the previous one and sets that square's nextPlace, so
            // the chain grows in index order. Squares 5, 20, 35 and 43 are wheel squares. Eleven
            // squares are shortcut squares, matching MoveCompleteEvent's table.
            for (int i = 1; i < places.Length - 1; i++)
            {
                if (places[i] == null)
                {
                    places[i] = new place(placeTrans[i].position + new Vector3(0f, 0.4f, -5f), i, places[i - 1], null);
                    places[i - 1].nextPlace = places[i];
                }

                if (i == 5 || i == 35 || i == 20 || i == 43)
                {
                    places[i].type = place.TYPE.wheel;
                }
                else if (i == 8 || i == 14 || i == 22 || i == 32 || i == 45 || i == 12 || i == 18 || i == 25 || i == 30 || i == 39 || i == 47)
                {
                    places[i].type = place.TYPE.extraMove;
                }
                else
                {
                    places[i].type = place.TYPE.normal;
                }
            }

            // Squares 0 and 51 are recreated before the loop, so their links are restored here
            // once 50 and 1 exist.
            places[51].prevPlace = places[50];
            places[50].nextPlace = places[51];
            places[0].nextPlace = places[1];
        }
        #endregion

        #region Stop everything

        public void stopEverything()
        {
            // Stops any pending chains of moves, spins and turns before leaving the game. A
            // scheduled shortcut follow-up is cancelled too; other Invokes are not stopped by this.
            StopAllCoroutines();
            CancelInvoke("MoveCompleteEvent");
            spinning = false;
            timer = 0f;

            // Only the current player's token has its animations stopped. This covers a move or
            // shortcut jump cut off by the back button.
            Animation2D.StopAndRemoveAllAnimations(currentPlayerTrans);            

            Sounds.X.source.Stop();
            Sounds.X.wheelSource.Stop();
        }

        /// <summary>
        /// Puts the main screen at the origin and the camera 20 units in front of it. Control then
        /// goes back to mainScript.
        /// </summary>
        public void resetMainScreen()
        {
            mainScript.Mainscreen.position = Vector3.zero;
            mainCamTrans.position = new Vector3(0f,0f,-20f);
            mainScript.enabled = true;
            this.enabled = false;
        }
        #endregion

        #region enabling/disabling

        /// <summary>
        /// Each time the game is shown, it restarts from square 0 with player 1 to move. Input
        /// stays off until showTurn finishes its badge animation and turns it on.
        /// </summary>
        public void OnEnable()
        {
            resetGame();
            Sounds.X.wheelSource.Stop();
            StartCoroutine(showTurn());
            enableInput(false);
            if (player1isGrreen)
            {
                player1Mat.mainTexture = greenSomething;
                player2Mat.mainTexture = redSomething;
                diceBackMat.mainTexture = greenCircle;
            }
            else
            {
                player1Mat.mainTexture = redSomething;
                player2Mat.mainTexture = greenSomething;
                diceBackMat.mainTexture = redCircle;
            }
        }

        /// <summary>
        /// Resets state for a new game: both tokens on square 0 with their side offsets, player 1
        /// to move, all turn flags cleared, and a random face from 0..5 on the dice.
        /// </summary>
        public void resetGame()
        {
            Sounds.X.wheelSource.pitch = 1f;
            CardParent.SetActive(false);
            wheelparent.gameObject.SetActive(false);
            turnInd.SetActive(false);
            diceNum = Random.Range(0, 100) % 6;
            player1place = places[0];
            player2place = places[0];
            textObj.SetActive(false);
            player1Trans.position = player1place.pos + new Vector3(-0.06f, 0f, 0);
            player2Trans.position = player2place.pos + new Vector3(0.06f, 0f, 0);
            turn = 1;
            extraTurn = false;
            skipTurn1 = false;
            skipTurn2 = false;
            backButtonCol.enabled = true;

        }

        #endregion

        #region swapping turn

        /// <summary>
        /// Passes the turn after a move. An extraTurn is used up in place of the switch, so the
        /// same player moves again.
        /// </summary>
        public void setTurn()
        {
            if (extraTurn)
            {
                extraTurn = false;
                return;
            }

            // With the turn toggled, a set skip flag for the player now due to move is used up and
            // the turn flips back. For example, after player 1 moves with skipTurn2 set, the turn
            // goes to 2, the flag is cleared, and player 1 moves again.
            if (turn == 1)
                turn = 2;
            else
                turn = 1;

            if (!skipTurn1 || !skipTurn2)
            {
                if (skipTurn1 && turn == 1)
                {
                    skipTurn1 = false;
                    turn = 2;
                }
                if (skipTurn2 && turn == 2)
                {
                    skipTurn2 = false;
                    turn = 1;
                }
            }
            else if (skipTurn1 && skipTurn2)
            {

            }
        }
        #endregion

        #region cards
        /// <summary>
        /// Deals three card faces, all good or all bad. In most deals all three are move cards.
        /// Sometimes one card at random becomes an extra-turn or skip-turn card, and its
        /// moveTypeOfCard entry is set false.
        /// </summary>
        public void setRandoms(bool goodCards)
        {
            if (randomCards == null)
                randomCards = new Texture[3];
            int odd = -1;
            // Random.Range with ints excludes the upper bound, so this draws 1..99 and succeeds
            // for 25 of 99 values. For example, odd = 1 with good cards gives [forward, extraTurn,
            // forward] and flags [true, false, true].
            if (Random.Range(1, 100) <= 25)
                odd = Random.Range(0, 100) % 3;
            if (odd != -1)
            {
                if (goodCards)
                    randomCards[odd] = goodCardExtraTurn;
                else
                    randomCards[odd] = badCardSkipTurn;

                moveTypeOfCard[odd] = false;
            }
            for (int i = 0; i < 3; i++)
            {
                if (i != odd)
                {
                    moveTypeOfCard[i] = true;
                    if (goodCards)
                        randomCards[i] = goodCardGoForward;
                    else
                        randomCards[i] = badCardGoBack;
                }
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Set by ShowAndSpinWheel and cleared by Update when the spin ends, or by stopEverything.
        /// </summary>
        private bool spinning;

        /// <summary>
        /// Spin progress from 0 to 1, used both as the Lerp factor and to lower the wheel sound's
        /// pitch.
        /// </summary>
        private float timer = 0;
        /// <summary>
        /// Starting rotation speed of a spin in degrees per frame, chosen in ShowAndSpinWheel and
        /// reset to 1 after each spin.
        /// </summary>
        private float dx = 0;
        /// <summary>
        /// The three card faces dealt by setRandoms, created on first use.
        /// </summary>
        public Texture[] randomCards;
        #endregion

    }
}
