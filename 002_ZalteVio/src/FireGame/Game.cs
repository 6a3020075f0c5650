/*
 * Runs a two-player race along a 52-square board: a die roll or a spinning wheel gives a step
 * count, the current token walks square by square, and the square it lands on decides what happens
 * next. Control passes between coroutines by callbacks: Action_Dice or the wheel in Update leads
 * to DiceRollCompleteEvent, then Move, then MoveCompleteEvent, which either changes turn and shows
 * the turn banner, deals three cards on green or red squares, or ends the game on the last square.
 * Card play runs Action_card or an automatic pick, then FlipCard, HideCards and
 * CardSelectionComplete, which may start another Move. Shared state (turn, the skip and extra-turn
 * flags, each player's place) lives in fields, and enableInput gates every human action between
 * steps. In one-player mode, player 2's wheel spin and card pick are made automatically.
 */
using UnityEngine;
using System.Collections;
using PRIDALIN;

namespace FireGame
{
    public class Game : MonoBehaviour
    {
        #region public refs
        /// <summary>
        /// Current die face as a 0-based index into diceTex; only set through diceNum so the die
        /// texture stays in step.
        /// </summary>
        private int DICE_NUM;

        /// <summary>
        /// Yields 0 to 5 from a 0 to 99 draw taken modulo 6; callers add 1 to get a move of 1 to 6
        /// squares.
        /// </summary>
        int randomDice
        {
            get
            {
                return Random.Range(0, 100) % 6;
            }
        }

        public Material diceMat;
        public Material diceBackMat;
        public Texture[] diceTex;

        public Camera mainCam;
        public Transform mainCamTrans;
        public MainScreenAndPlayerSelect mainScript;
        public Transform winScreen;
        public Material trophy;
        public TextAsset[] TrophieAssets;
        public Texture[] trophies;

        public Transform[] placeTrans;
        public place[] places;
        /// <summary>
        /// Set by a good non-move card; setTurn consumes it once to keep the same player on the
        /// next turn change.
        /// </summary>
        public bool extraTurn;
        /// <summary>
        /// Set by a bad non-move card for player 1; setTurn passes over player 1 once and then
        /// clears it.
        /// </summary>
        public bool skipTurn1;
        public bool skipTurn2;
        public int turn;
        public TextMesh text;
        public Transform textTrans;
        public GameObject textObj;

        /// <summary>
        /// onePlayer makes player 2 automatic: showTurn spins the wheel for it and ShowCards picks
        /// its card.
        /// </summary>
        public MODE mode;

        /// <summary>
        /// Decides colours everywhere: true gives player 1 the green textures and player 2 the red
        /// ones, false the reverse; also decides which trophy texture WinEvent shows.
        /// </summary>
        public bool player1isGrreen = false;

        public Material Card1Mat;
        public Material Card2Mat;
        public Material Card3Mat;
        public Transform card1;
        public Transform card2;
        public Transform card3;
        public GameObject CardParent;
        /// <summary>
        /// One entry per dealt card, filled by setRandoms: true means the card moves the token,
        /// false means it grants an extra turn or a skipped turn.
        /// </summary>
        public bool[] moveTypeOfCard;
        public TextAsset[] CardAssets;
        public Texture goodCardGoForward;
        public Texture goodCardExtraTurn;
        public Texture badCardGoBack;
        public Texture badCardSkipTurn;
        public Texture goodCardBack;
        public Texture badCardBack;

        public GameObject player1;
        public GameObject player2;

        private Transform p1t;
        private Transform p2t;
        private Material p1m;
        private Material p2m;

        public place player1place;
        public place player2place;

        public GameObject turnInd;
        public Transform turnIndTrans;
        public Material turnIndMat;
        public Material turnIndBackMat;
        public PRIDALIN.PRIDALINAnimationCurve enter;
        public PRIDALIN.PRIDALINAnimationCurve exit;
        public PRIDALIN.PRIDALINAnimationCurve ease;
        public Texture greenCircle;
        public Texture redCircle;
        public Texture greenSomething;
        public Texture redSomething;
        public PRIDALIN.PRIDALINAnimationCurve cardsAnimation;
        public PRIDALIN.PRIDALINAnimationCurve cardsHideAnimation;
        public GameObject fireWork;
        public Collider backButtonCol;

        public enum MODE
        {
            onePlayer = 1, twoPlayer
        }

        /// <summary>
        /// One board square in a doubly linked chain built by Initialize; index 0 is the start and
        /// has no prevPlace, index 51 is the end and has no nextPlace.
        /// </summary>
        public class place
        {
            public enum TYPE
            {
                normal = 1, red, green, end
            }

            public Vector3 pos;
            public int index;
            public place nextPlace;
            public place prevPlace;
            /// <summary>
            /// Chosen in Initialize and read by MoveCompleteEvent to decide what landing here
            /// triggers.
            /// </summary>
            public TYPE type;

            public place(Vector3 p, int i, place prev, place next)
            {
                pos = p;
                index = i;
                prevPlace = prev;
                nextPlace = next;
            }
        }
        #endregion
        #region Public Getters
        /// <summary>
        /// Writing the face also swaps the die material's texture, so the value must be a valid
        /// index into diceTex.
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
        /// The first read creates this renderer's own material instance and caches it, so later
        /// texture changes affect only this token.
        /// </summary>
        public Material player1Mat
        {
            get
            {
                if (p1m == null)
                {
                    p1m = player1.renderer.material;
                }
                return p1m;
            }
        }

        public Material player2Mat
        {
            get
            {
                if (p2m == null)
                {
                    p2m = player2.renderer.material;
                }
                return p2m;
            }
        }

        public Transform player1Trans
        {
            get
            {
                if (p1t == null)
                {
                    p1t = player1.transform;
                }
                return p1t;
            }
        }

        public Transform player2Trans
        {
            get
            {
                if (p2t == null)
                {
                    p2t = player2.transform;
                }
                return p2t;
            }
        }

        /// <summary>
        /// Any turn value other than 1 selects player 2; the same rule holds for
        /// currentPlayerPlace.
        /// </summary>
        public Transform currentPlayerTrans
        {
            get { return turn == 1 ? player1Trans : player2Trans; }
        }

        /// <summary>
        /// Reads and writes the place of whichever player owns the turn, so Move can walk either
        /// token with the same code.
        /// </summary>
        public place currentPlayerPlace
        {
            get { return turn == 1 ? player1place : player2place; }
            set
            {
                if (turn == 1)
                {
                    player1place = value;
                }
                else
                {
                    player2place = value;
                }
            }
        }
        #endregion

        #region IEnumreators

        /// <summary>
        /// Shows the turn banner: it starts two units above the visible top of the orthographic
        /// camera, slides down, holds one second, then slides back up. After that it either spins
        /// the wheel for the automatic player or hands input back to a human.
        /// </summary>
        private IEnumerator showTurn()
        {
            yield return new WaitForSeconds(1);
            Vector3 pos = new Vector3(0, mainCam.orthographicSize + 2, -5);
            turnIndTrans.localPosition = pos;
            // Green textures go to whichever player is green; the die backing is retinted too, so
            // it matches the player about to roll.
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
            Sounds.X.Play(Sounds.X.indicator, 1);
            Animation2D.DoAnimate(
                turnIndTrans,
                new Vector3(0, 0, -5),
                Animation2D.AnimationMode.AddToCurrent, false, 0,
                enter, 0.5f,
                Vector3.up);
            // Polls each frame until the banner has reached or passed y = 0, so the hold starts
            // only once the slide-in is done.
            while (turnIndTrans.localPosition.y > 0)
            {
                yield return 0;
            }
            yield return new WaitForSeconds(1f);
            Sounds.X.Play(Sounds.X.indicator, 1);
            Animation2D.DoAnimate(
                turnIndTrans,
                pos,
                Animation2D.AnimationMode.AddToCurrent, false, 0,
                enter, 0.5f,
                Vector3.up);
            while (turnIndTrans.localPosition.y < pos.y)
            {
                yield return 0;
            }
            turnInd.SetActive(false);
             // The automatic player 2 never gets input; timeToSpinWheel is set first because
             // Action_Wheel returns early without it.
             if (mode == MODE.onePlayer && turn == 2)
            {
                timeToSpinWheel = true;
                Action_Wheel();
                yield break;
            }
            enableInput(true);
        }

        /// <summary>
        /// Draws a new face into diceNum and reports it plus one, so the move is 1 to 6 squares.
        /// </summary>
        private IEnumerator rollDice()
        {
            diceNum = randomDice;
            yield return new WaitForSeconds(0.103f);
			
			DiceRollCompleteEvent(diceNum + 1);
        }

        /// <summary>
        /// Walks the current token one square per step, waiting between squares so each 0.5 s
        /// animation finishes, then calls MoveCompleteEvent. With backward set, it walks toward the
        /// start instead.
        /// </summary>
        private IEnumerator Move(int steps, bool backward)
        {
            yield return new WaitForSeconds(1f);
            Vector3 offset;
            // Player 1 stands 0.06 units left of the square centre and player 2 0.06 units right,
            // so two tokens on one square don't overlap.
            if (turn == 1)
            {
                offset = new Vector3(-0.06f, 0, 0);
            }
            else
            {
                offset = new Vector3(0.06f, 0, 0);
            }
            if (backward == false)
            {
                for (int i = 0; i < steps; i++)
                {
                    // Reaching the last square ends the walk early, so a roll of 5 from square 48
                    // stops at 51.
                    if (currentPlayerPlace.nextPlace == null)
                    {
                        steps = 0;
                        break;
                    }
                    var target = currentPlayerPlace.nextPlace.pos + offset;

                    Sounds.X.Play(Sounds.X.click, 1);
                    
                    Animation2D.DoAnimate(currentPlayerTrans, target,
                        Animation2D.AnimationMode.SetTo, false, 0f,
						new PRIDALIN.PRIDALINAnimationCurve(UnityEngine.AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), 0.5f, Vector3.one);
                    // The 0.56 s wait is slightly longer than the 0.5 s animation, so each hop
                    // completes before the place is advanced.
                    yield return new WaitForSeconds(0.56f);

                    currentPlayerPlace = currentPlayerPlace.nextPlace;
                }
            }
            if (backward == true)
            {
                for (int i = 0; i < steps; i++)
                {
                    Animation2D.DoAnimate(currentPlayerTrans,
                    currentPlayerPlace.prevPlace.pos + offset,
                       Animation2D.AnimationMode.SetTo, false, 0f,
						 new PRIDALIN.PRIDALINAnimationCurve(UnityEngine.AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), 0.5f, Vector3.one);
                    yield return new WaitForSeconds(0.5f);
                    Sounds.X.Play(Sounds.X.click, 1);
                    // Stepping onto square 0 sets steps to 0, which ends the loop after this step;
                    // a 5-step push back from square 2 therefore stops at the start.
                    if (currentPlayerPlace.prevPlace.index == 0)
                    {
                        steps = 0;
                    }
                    currentPlayerPlace = currentPlayerPlace.prevPlace;
                }
            }
            // Runs after either direction, so a card move that lands on another coloured square
            // deals cards again.
            MoveCompleteEvent();
        }

        /// <summary>
        /// Deals three face-down cards that slide in from x = 11 to x = -3, 0 and 3, each starting
        /// 0.2 s after the previous one. It then either picks a card for the automatic player or
        /// waits for a human to click one.
        /// </summary>
        private IEnumerator ShowCards(bool goodCards)
        {
            // Card faces and move types are chosen before the cards appear, so FlipCard can just
            // read randomCards and moveTypeOfCard.
            setRandoms(goodCards);
            Vector3 pos = new Vector3(11, 0, -2);
            card1.localPosition = pos;
            card2.localPosition = pos;
            card3.localPosition = pos;
            if (goodCards)
            {
                Card1Mat.mainTexture = goodCardBack;
                Card2Mat.mainTexture = goodCardBack;
                Card3Mat.mainTexture = goodCardBack;
            }
            else
            {
                Card1Mat.mainTexture = badCardBack;
                Card2Mat.mainTexture = badCardBack;
                Card3Mat.mainTexture = badCardBack;
            }
            CardParent.SetActive(true);
            Animation2D.DoAnimate(card1,
                new Vector3(-3, 0, -2),
                Animation2D.AnimationMode.AddToCurrent,
                false,
                0,
                cardsAnimation, 1f, Vector3.right);
            Animation2D.DoAnimate(card2,
                new Vector3(0, 0, -2),
                Animation2D.AnimationMode.AddToCurrent,
                false,
                0.2f,
                cardsAnimation, 1f, Vector3.right);
            Animation2D.DoAnimate(card3,
                new Vector3(3, 0, -2),
                Animation2D.AnimationMode.AddToCurrent,
                false,
               0.4f,
                cardsAnimation, 1f, Vector3.right);
            yield return new WaitForSeconds(1.4f);
            // The automatic card pick draws 0 to 99 modulo 3 and adds 1, giving a card number from
            // 1 to 3.
            if (mode == MODE.onePlayer && turn == 2)
            {
                int card = Random.Range(0, 100) % 3 + 1;
                StartCoroutine(FlipCard(card, currentPlayerPlace.type == place.TYPE.green, moveTypeOfCard[card - 1]));
                yield break;
            }
            else
            {
                enableInput(true);
                // The first collider in cols stays off while the cards are showing, so only the
                // card colliders answer clicks.
                cols[0].enabled = false;
            }
        }

        /// <summary>
        /// Slides all three cards back to x = 11 in the opposite order of dealing, hides them, then
        /// passes the card's result on to CardSelectionComplete.
        /// </summary>
        private IEnumerator HideCards(bool move, int steps)
        {
            Animation2D.DoAnimate(card1,
                new Vector3(11, 0, -2),
                Animation2D.AnimationMode.AddToCurrent,
                false,
                0.4f,
                cardsHideAnimation, 1f, Vector3.right);
            Animation2D.DoAnimate(card2,
                new Vector3(11, 0, -2),
                Animation2D.AnimationMode.AddToCurrent,
                false,
                0.2f,
                cardsHideAnimation, 1f, Vector3.right);
            Animation2D.DoAnimate(card3,
                new Vector3(11, 0, -2),
                Animation2D.AnimationMode.AddToCurrent,
                false,
                0,
                cardsHideAnimation, 1f, Vector3.right);
            yield return new WaitForSeconds(1.4f);
            CardParent.SetActive(false);
            CardSelectionComplete(move, steps);
        }

        /// <summary>
        /// Flips card 1, 2 or 3 by squeezing its x scale to 0.1, swapping the texture, and growing
        /// it back. It applies the card's effect, shows it for two seconds, and flips it face down
        /// again before hiding all the cards. Any cardNum other than 2 or 3 uses card 1.
        /// </summary>
        private IEnumerator FlipCard(int cardNum, bool goodCard, bool moveCard)
        {
            Transform card = card1;
            // The inverse of card 1's x scale, applied to the label once it is parented to the
            // card, so the text keeps its own size.
            float invinitScale = 1 / card.localScale.x;
            Material cardMat = Card1Mat;
            Vector3 originalScale = card1.localScale;
            Vector3 zeroscale = originalScale;
			PRIDALIN.PRIDALINAnimationCurve ease = new PRIDALIN.PRIDALINAnimationCurve(UnityEngine.AnimationCurve.Linear(0f, 0f, 1f, 1f));
            zeroscale.x = 0.1f;
            if (cardNum == 2)
            {
                card = card2;
                cardMat = Card2Mat;
            }
            else if(cardNum == 3)
            {
                card = card3;
                cardMat = Card3Mat;
            }
            Animation2D.DoAnimate(card,
                zeroscale, Animation2D.AnimationMode.ScaleTo, false, 0f,
                ease,
                0.5f, Vector3.right);
            // Waits for the squeeze to reach 0.1 before swapping the texture, so the change
            // happens while the card is edge-on.
            while (card.localScale.x > 0.1f)
            {
                yield return 0;
            }
            cardMat.mainTexture = randomCards[cardNum-1];
            // Random.Range with integers excludes the upper bound, so a move card gives 1 to 5
            // steps, for example "+3" or "-3".
            int steps = Random.Range(1, 6);
            if (moveCard)
            {
                text.text = "<b>" + (goodCard ? "+" : "-") + steps + "</b>";
                // The label becomes a child of the flipped card so it sits at a fixed corner of
                // that card.
                textTrans.parent = card;
                textTrans.localScale = new Vector3(invinitScale, invinitScale, 1);
                textTrans.localPosition = new Vector3(-0.2791191f,0.4127207f,-0.01f);
                textObj.SetActive(true);
            }
            else
            {
                // Non-move cards act through flags only: good ones set extraTurn, bad ones mark
                // the current player to be skipped.
                if (goodCard == true)
                {
                    extraTurn = true;
                }
                else
                {
                    if (turn == 1)
                    {
                        skipTurn1 = true;
                    }
                    else
                    {
                        skipTurn2 = true;
                    }
                }
            }
            Animation2D.DoAnimate(card,
                originalScale, Animation2D.AnimationMode.ScaleTo, false, 0f,
                ease,
                0.5f, Vector3.right);
            while (card.localScale.x < originalScale.x)
            {
                yield return 0;
            }
            if (goodCard == true)
            {
                Sounds.X.Play(Sounds.X.goodcard, 1);
            }
            else
            {
                Sounds.X.Play(Sounds.X.badcard, 1);
            }
            // Keeps the revealed card on screen for two seconds so the player can read it.
            yield return new WaitForSeconds(2f);
            Animation2D.DoAnimate(card,
                zeroscale, Animation2D.AnimationMode.ScaleTo, false, 0f,
                ease,
                0.5f, Vector3.right);
            while (card.localScale.x > 0.1f)
            {
                yield return 0;
            }
            if (goodCard == true)
            {
                cardMat.mainTexture = goodCardBack;
            }
            else
            {
                cardMat.mainTexture = badCardBack;
            }
            // The label is detached and hidden only when a move card was shown, since only then
            // was it attached.
            if (moveCard == true)
            {
                textTrans.parent = null;
                textObj.SetActive(false);
            }
            Animation2D.DoAnimate(card,
                originalScale, Animation2D.AnimationMode.ScaleTo, false, 0f,
                ease,
                0.5f, Vector3.right);
            while (card.localScale.x < originalScale.x)
            {
                yield return 0;
            }
            // steps is passed even for non-move cards; CardSelectionComplete ignores it when move
            // is false.
            StartCoroutine(HideCards(moveCard, steps));
        }

        /// <summary>
        /// Launches five fireworks one second apart at random points within the camera's visible
        /// area, offset along x by a fixed amount. It then re-enables input, plays applause and
        /// moves the camera to the win screen.
        /// </summary>
        private IEnumerator fireWorks()
        {
            yield return new WaitForSeconds(1f);
            float xBound = PRIDALIN.UI.aspectRatio * Camera.main.orthographicSize;
            float yBound = Camera.main.orthographicSize;
            PRIDALIN.SoundPlayer.Play2DSound(Sounds.X.firework, 1f);
            PlayAudioClipParent3D(Sounds.X.firework, mainCam, 1f);
            for (int i = 0; i < 5; i++)
            {
                Instantiate(fireWork, new Vector3(Random.Range(-xBound, xBound) + 35.55556f, Random.Range(-yBound, yBound), fireWork.transform.position.z), Quaternion.identity);
                yield return new WaitForSeconds(1f);
            }
            // Input returns before the camera moves, so the win screen's buttons can be clicked as
            // soon as it arrives.
            enableInput(true);
            Sounds.X.Play(Sounds.X.clap, 1);
            Animation2D.DoAnimate(mainCamTrans, winScreen.position - new Vector3(0, 0, 20), Animation2D.AnimationMode.SetTo, false, 0, ease, 0.6f, Vector3.one);
        }

        #endregion

        #region Actions
        /// <summary>
        /// Input is turned off first so a second click can't start another roll while this one
        /// runs.
        /// </summary>
        public void Action_Dice()
        {
            enableInput(false);
            StartCoroutine(rollDice());
        }

        /// <summary>
        /// Shared end point for the die and the wheel; num is the number of squares to move
        /// forward.
        /// </summary>
        public void DiceRollCompleteEvent(int num)
        {
			StartCoroutine(Move(num, false));
        }

        /// <summary>
        /// Landing on a normal square passes the turn; green deals good cards, red deals bad ones,
        /// and the end square wins the game for the current turn owner.
        /// </summary>
        public void MoveCompleteEvent()
        {
            if (currentPlayerPlace.type == place.TYPE.normal)
            {
                setTurn();
                StartCoroutine(showTurn());
            }
            else if (currentPlayerPlace.type == place.TYPE.green || currentPlayerPlace.type == place.TYPE.red)
            {
                StartCoroutine(ShowCards(currentPlayerPlace.type == place.TYPE.green));
            }
            else if(currentPlayerPlace.type == place.TYPE.end)
            {
                WinEvent();
            }
        }

        /// <summary>
        /// index is the clicked card number from 1 to 3; it also picks the matching moveTypeOfCard
        /// entry.
        /// </summary>
        public void Action_card(int index)
        {
            enableInput(false);
            StartCoroutine(FlipCard(index, currentPlayerPlace.type == place.TYPE.green, moveTypeOfCard[index-1]));
        }

        /// <summary>
        /// A move card walks forward if the token stands on green and backward if it stands on red;
        /// any other card just passes the turn.
        /// </summary>
        public void CardSelectionComplete(bool move, int steps)
        {
            if (move == true)
            {
                StartCoroutine(Move(steps, currentPlayerPlace.type == place.TYPE.red));
            }
            else
            {
                setTurn();
                StartCoroutine(showTurn());
            }
        }

        /// <summary>
        /// Toggles the music setting: 1 becomes 0 and any other value becomes 1.
        /// </summary>
        public void Action_music()
        {
            if (Sounds.X.musix == 1)
            {
                Sounds.X.musix = 0;
            }
            else
            {
                Sounds.X.musix = 1;
            }
        }
        
        /// <summary>
        /// Leaves the game: it stops every running step, puts the main screen 20 units behind the
        /// player-select screen, and moves the camera there. After 0.7 s, just past the 0.6 s
        /// camera move, it calls resetMainScreen.
        /// </summary>
        public void Action_BackB()
        {
            PlayAudioClipParent3D(Sounds.X.click, mainCam,1);
            stopEverything();
            // The main screen is moved next to the player-select screen before the camera
            // animation reads its position as the target.
            mainScript.Mainscreen.position =  mainScript.playerSelect.position + new Vector3(0,0,20);
           Animation2D.DoAnimate(mainCamTrans,
               mainScript.Mainscreen.position - new Vector3(0, 0, 20),
               Animation2D.AnimationMode.SetTo, false, 0,
               new PRIDALIN.PRIDALINAnimationCurve(UnityEngine.AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), 0.6f, Vector3.one);
            Invoke("resetMainScreen",0.7f);
        }

        /// <summary>
        /// Leaves the win screen. The win screen is moved next to player-select and the camera is
        /// snapped in front of it, then the camera moves to the main screen. resetWinScreen runs
        /// after 0.7 s.
        /// </summary>
        public void Action_BackW()
        {
            PlayAudioClipParent3D(Sounds.X.click, mainCam,1);
			UnityEngine.Vector3 pos = mainScript.playerSelect.position + new Vector3(0,0,20);
            winScreen.position = pos;
            pos.z = -20;
            Sounds.X.source.Stop();
			mainCamTrans.position = pos;
            Animation2D.DoAnimate(mainCamTrans, mainScript.Mainscreen.position - new Vector3(0, 0, 20), Animation2D.AnimationMode.SetTo, false, 0, new PRIDALIN.PRIDALINAnimationCurve(UnityEngine.AnimationCurve.EaseInOut(0f, 0f, 1f, 1f)), 0.6f, Vector3.one);
            Invoke("resetWinScreen",0.7f);
        }

        /// <summary>
        /// Puts the win screen back at its fixed position and hands control back to mainScript by
        /// disabling this component.
        /// </summary>
        public void resetWinScreen()
        {
            winScreen.position = new Vector3(53.33334f, 0, 0);
            mainScript.enabled = true;
            this.enabled = false;
        }

        /// <summary>
        /// The back button's collider is turned off for the rest of the win sequence.
        /// </summary>
        public void WinEvent()
        {
            Debug.Log("Winner is player "+turn);
            backButtonCol.enabled = false;
            StartCoroutine(fireWorks());
            // Trophy 0 goes to the green player and trophy 1 to the red one, whichever player
            // number won.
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

        #region Monobehvaiour Overrides
        /// <summary>
        /// The board and the card and trophy textures are built here, once, before OnEnable first
        /// uses places[0].
        /// </summary>
        public void Awake()
        {
            Initialize();
			Debug.Log(places.Length);
            mainCam = Camera.main;
            mainCamTrans = mainCam.transform;
        }

        /// <summary>
        /// True while the wheel spins; Update drives the spin only while this is set.
        /// </summary>
        public bool rotate;
        public bool timeToSpinWheel;
        public Transform Wheel;
        /// <summary>
        /// Starting turn per frame in degrees, between 23 and 47; Update scales it down to 0 as
        /// timer goes from 0 to 1.
        /// </summary>
        public float delta;
        /// <summary>
        /// Spin progress from 0 to 1; it rises by 0.2 per second, so a spin lasts about five
        /// seconds.
        /// </summary>
        public float timer = 0;
        public int stepsToMove;
        /// <summary>
        /// Every collider that enableInput switches on or off together.
        /// </summary>
        public Collider[] cols;
        /// <summary>
        /// Face textures of the three dealt cards, in card order, filled by setRandoms.
        /// </summary>
        public Texture[] randomCards;

        /// <summary>
        /// Each frame hands input to ButtonXExtension and, while the wheel spins, advances it and
        /// reads its result once the spin ends.
        /// </summary>
        public void Update()
        {
            PRIDALIN.ButtonXExtension.ProcessInput(this, mainCam);
            if (rotate)
            {
                timeToSpinWheel = false;
                if (!Sounds.X.source.isPlaying)
                {
                    Sounds.X.Play(Sounds.X.wheelSound, 1);
                }
                // The per-frame turn shrinks linearly from delta to 0 as timer rises, so the wheel
                // slows to a stop.
                Wheel.localEulerAngles += new Vector3(0, 0, Mathf.Lerp(delta, 0, timer));
                // The wheel sound's pitch drops with the spin speed and is reset to 1 when the
                // spin ends.
                Sounds.X.source.pitch = 1 - timer;
                if (timer >= 1)
                {
                    rotate = false;
                    if (Sounds.X.source.isPlaying)
                    {
                        Sounds.X.source.Stop();
                        Sounds.X.source.pitch = 1;
                    }
                    float val = Wheel.localEulerAngles.z;
                    int target = 3;
                    // The wheel angle is shifted by 30 degrees and split into six 60-degree
                    // sectors, giving 1 to 6. For example, an angle of 100 becomes 130, which is
                    // sector 2, which gives target 3.
                    val = (val + 30)%360;
                    target = ((int)(val/60)) + 1;
                    print("value - " + target);
					
					stepsToMove = target;
                    DiceRollCompleteEvent(target);
                }
                else
                {
                    // Timer is advanced only on frames before it reaches 1, so the final frame
                    // reads the angle after its last turn.
                    timer += Time.deltaTime * 0.2f;
                }
            }
        }

         /// <summary>
         /// Starts a spin only when spinning is allowed and no cards are showing.
         /// </summary>
         public void Action_Wheel()
        {
            if (!timeToSpinWheel)
            {
                return;
            }
            if (CardParent.activeSelf)
            {
                return;
            }
            rotate = true;
            timer = 0;
            // A larger delta spins the wheel further before it stops, which randomizes the result.
            delta = Random.Range(23f, 47f);
            enableInput(false);
        }

        /// <summary>
        /// Switches every collider in cols and the wheel permission together, so no human input is
        /// accepted while a step is running.
        /// </summary>
        public void enableInput(bool enable)
        {
            timeToSpinWheel = enable;
            for (int i = 0; i < cols.Length; i++)
            {
                cols[i].enabled = enable;
            }
        }
        /// <summary>
        /// Decodes the trophy and card images from TextAsset bytes into textures, then builds the
        /// 52 linked squares from the placeTrans positions. Each square is raised 0.4 and pulled to
        /// z = -5.
        /// </summary>
        public void Initialize()
        {
            Texture2D tex_trophy1 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				tex_trophy1.filterMode = FilterMode.Bilinear;
				Texture2D tex_trophy2 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				tex_trophy2.filterMode = FilterMode.Bilinear;
			
				Texture2D goodCard1 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				goodCard1.filterMode = FilterMode.Bilinear;
				Texture2D goodCard2 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				goodCard2.filterMode = FilterMode.Bilinear;
				Texture2D badCard1 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				badCard1.filterMode = FilterMode.Bilinear;
				Texture2D badCard2 = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				badCard2.filterMode = FilterMode.Bilinear;
				Texture2D goodCardBack = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				goodCardBack.filterMode = FilterMode.Bilinear;
				Texture2D badCardBack = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				badCardBack.filterMode = FilterMode.Bilinear;

				
            
            // LoadImage replaces the 2x2 placeholder with the decoded image at the image's own
            // size.
            tex_trophy1.LoadImage(TrophieAssets[0].bytes);
            trophies[0] = tex_trophy1;
            tex_trophy2.LoadImage(TrophieAssets[1].bytes);
            trophies[1] = tex_trophy2;
            
            goodCard1.LoadImage(CardAssets[0].bytes);
            goodCardGoForward = goodCard1;
            goodCard2.LoadImage(CardAssets[1].bytes);
            goodCardExtraTurn = goodCard2;
            
            badCard1.LoadImage(CardAssets[2].bytes);
            badCardGoBack = badCard1;
            badCard2.LoadImage(CardAssets[3].bytes);
            badCardSkipTurn = badCard2;

            
            
            goodCardBack.LoadImage(CardAssets[4].bytes);
            this.goodCardBack = goodCardBack;
            badCardBack.LoadImage(CardAssets[5].bytes);
            this.badCardBack = badCardBack;

            // A 52-element array is created only when places is null; squares 0 and 51 are always
            // created, and the others only if their entry is empty.
            if (places == null)
            {
                places = new place[52];
            }

            places[0] = new place(placeTrans[0].position + new Vector3(0, 0.4f, -5), 0, null, null);
            places[51] = new place(placeTrans[51].position + new Vector3(0, 0.4f, -5), 51, null, null);

            places[0].type = place.TYPE.normal;
            places[51].type = place.TYPE.end;

            // Each new square links back to the one before it, and that square links forward to
            // it, building the chain in index order.
            for (int i = 1; i < places.Length - 1; i++)
            {
                if (places[i] == null)
                {
                    places[i] = new place(placeTrans[i].position + new Vector3(0, 0.4f, -5), i, places[i - 1], null);
                    places[i - 1].nextPlace = places[i];
                }
                // Six fixed squares are green and six are red; all the others from 1 to 50 are
                // normal.
                if (i == 5 || i == 13 || i == 22 || i == 28 || i == 35 || i == 44)
                {
                    places[i].type = place.TYPE.green;
                }
                else if (i == 11 || i == 17 || i == 26 || i == 33 || i == 39 || i == 46)
                {
                    places[i].type = place.TYPE.red;
                }
                else
                {
                    places[i].type = place.TYPE.normal;
                }
            }
            // The end square was made before the loop, so its links to square 50 are set here,
            // along with the start's forward link.
            places[51].prevPlace = places[50];
            places[50].nextPlace = places[51];
            places[0].nextPlace = places[1];
        }
        #endregion

        #region INit stop and resets

        /// <summary>
        /// Halts every coroutine on this component, any animation on the current token, and the
        /// wheel and its sound, so leaving mid-turn leaves nothing running.
        /// </summary>
        public void stopEverything()
        {
            StopAllCoroutines();
			Animation2D.StopAndRemoveAllAnimations(currentPlayerTrans);
            Sounds.X.source.Stop();
            Sounds.X.source.pitch = 1;
            rotate = false;
        }

        /// <summary>
        /// Puts the main screen and camera back at their home positions and gives control back to
        /// mainScript.
        /// </summary>
        public void resetMainScreen()
        {
            mainScript.Mainscreen.position = Vector3.zero;
            mainCamTrans.position = new Vector3(0, 0, -20);
            mainScript.enabled = true;
            this.enabled = false;
        }

        /// <summary>
        /// Every time the component is enabled, a fresh game starts with player 1's turn banner and
        /// the colour set chosen by player1isGrreen.
        /// </summary>
        public void OnEnable()
        {
            resetGame();
            StartCoroutine(showTurn());
            // showTurn waits a second before anything else, so this runs first and input stays off
            // until the banner is done.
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
        /// Clears all per-game state: both tokens go to square 0 at their side offsets, it becomes
        /// player 1's turn, and the cards, banner and label are hidden.
        /// </summary>
        public void resetGame()
        {
            rotate = false;
            CardParent.SetActive(false);
            turnInd.SetActive(false);
            diceNum = Random.Range(0, 100) % 6;
            player1place = places[0];
            player2place = places[0];
            textObj.SetActive(false);
            player1Trans.position = player1place.pos + new Vector3(-0.06f, 0, 0);
            player2Trans.position = player2place.pos + new Vector3(0.06f, 0, 0);
            turn = 1;
            extraTurn = false;
            skipTurn1 = false;
            skipTurn2 = false;
            backButtonCol.enabled = true;
        }

        /// <summary>
        /// Passes the turn, taking an extra turn or a pending skip into account.
        /// </summary>
        public void setTurn()
        {
            // An extra turn keeps the same player and is used up here.
            if (extraTurn)
            {
                extraTurn = false;
                return;
            }
            if (turn == 1)
            {
                turn = 2;
            }
            else
            {
                turn = 1;
            }
            // Skips apply only when at least one flag is clear. For example, if skipTurn1 is set
            // and turn has just become 1, the flag is cleared and turn becomes 2. If both flags
            // are set, neither applies.
            if ((skipTurn1 == false) || (skipTurn2 == false))
            {
                if ((skipTurn1 == true) && (turn == 1))
                {
                    skipTurn1 = false;
                    turn = 2;
                }
                if ((skipTurn2 == true) && (turn == 2))
                {
                    skipTurn2 = false;
                    turn = 1;
                }
            }
        }
        #endregion

        /// <summary>
        /// Chooses the three card faces for a deal. With about a one in four chance one card
        /// becomes the extra-turn or skip card, and the rest are move cards of the same kind.
        /// </summary>
        public void setRandoms(bool goodCards)
        {
            if (randomCards == null)
            {
                randomCards = new Texture[3];
            }
            // The draw is 1 to 99, so values up to 25 give the special card 25 times out of 99.
            int prob = Random.Range(1,100);
            int index = -1;
            if (prob <= 25)
            {
                index = Random.Range(0, 100) % 3;
            }
            if (index != -1)
            {
                if (goodCards == true)
                    randomCards[index] = goodCardExtraTurn;
                else
                    randomCards[index] = badCardSkipTurn;
                // moveTypeOfCard is updated alongside randomCards so FlipCard treats the special
                // card as a flag card rather than a move.
                moveTypeOfCard[index] = false;
            }
            for (int i = 0; i < 3; i++)
            {
                if (i == index)
                    continue;
                moveTypeOfCard[i] = true;
                if (goodCards == true)
                    randomCards[i] = goodCardGoForward;
                else
                    randomCards[i] = badCardGoBack;
            }
        }

        /// <summary>
        /// Plays a clip once from a temporary object attached to the given camera, so the sound
        /// follows the view. The large minimum distance and linear rolloff keep it at full volume.
        /// </summary>
        private AudioSource PlayAudioClipParent3D (AudioClip clip, Camera transform, float volume) {
		GameObject go = new GameObject ("One shot audio2");
		go.transform.parent = transform.transform;
		go.transform.localPosition = Vector3.zero;
		AudioSource source = go.AddComponent<AudioSource> ();		
		source.minDistance = 300;
		source.clip = clip;
		source.volume = volume;	
		source.rolloffMode = AudioRolloffMode.Linear;
		source.Play ();
		// The temporary object is destroyed once the clip's length has passed.
		Destroy (go, clip.length);
		return source;
	}

    }
}
