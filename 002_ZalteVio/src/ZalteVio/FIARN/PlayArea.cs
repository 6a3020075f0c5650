/*
 * Runs a two-player drop-token board game. A token appears in the current player's box, the player
 * drags it over a column, and on release it animates into the lowest free cell recorded in FIAR.X.
 * After each drop a coroutine waits for the animation, switches turns and asks
 * FIAR.X.UpdatePriorities for a result: 0 continues play, 1 or 2 is a win, and any other value
 * restarts the board. In single-player mode the second player's moves come from FIAR.X.decision
 * and are animated by AIDragDrop. Wins blink the tokens FIAR.X.GetFour returns, clear the board
 * and fill a best-of-three scoreboard, and the back buttons stop all coroutines before handing
 * control to the main screen.
 */
using System.Collections;

using UnityEngine;

using PRIDALIN;
using ZalteVio;
using ZalteVio.ToddlerGarage;
using System.Collections.Generic;



namespace ZalteVio.FIARN
{

    public class PlayArea : MonoBehaviour
    {
        /// <summary>
        ///    REFERENCES TO OTHER GAME OBJECT  ///
        /// </summary>
        public AudioSource BG;
        public Collider DropBoxCol;
        /// <summary>
        /// Bounds copied from DropBoxCol in Start; a released token must lie inside it for a drop
        /// to count.
        /// </summary>
        Bounds DropBox;
        public Material player1Character, player2Character;
        public Transform player1CharTrans, player2CharTrans;
     

        /// <summary>
        /// Template token that every board token is cloned from; Start moves it 100 units along x,
        /// and its z is the depth given to released pointer positions.
        /// </summary>
        public GameObject leftDown;
        public Transform refForColumnCount;
      
        public Texture green, red;



        /// <summary>
        /// Player whose move it is, 1 or 2; nextTurn flips it, and putTokenInBox, GoBack and the
        /// box checks in Update select by it.
        /// </summary>
        public int turn;

        /// <summary>
        ///  ANIMATION CURVES   ///
        /// </summary>
        public PRIDALINAnimationCurve bounce, linear;

        /// <summary>
        /// Token currently in hand or being animated; putTokenInBox and AIDragDrop replace it each
        /// time they spawn one, so only the latest token is reachable through it.
        /// </summary>
        public Token currentDraggingToken;

        /// <summary>
        ///   BOUNDS AND COLLIDERS
        /// </summary>
        public Bounds[] columnBounds;
        /// <summary>
        /// Column colliders whose bounds Start caches into columnBounds in column order; the
        /// colliders are then disabled so they no longer take raycasts.
        /// </summary>
        public Collider[] columnColls;
   
        public GameObject coliderParent;
       
        public Material winMaterial;
        public Transform WinTransform;
  
       

        public Camera cam,mainCam;
        Transform mainCamTrans;
        GameObject temp;
     
        public int columnToDrop;

        float z;
        /// <summary>
        /// Last node a token was placed in, by a player or the computer; winEvent passes it to
        /// FIAR.X.GetFour.
        /// </summary>
        Node aa;

        /// <summary>
        /// Set on a press over the current player's box and cleared on release; only a release
        /// while it is set counts as a drop.
        /// </summary>
        public bool dragging;

        /// <summary>
        /// Main screen component that is re-enabled when a back button leaves this view.
        /// </summary>
        public MainScreenAndChoosePlayer that;

        public Transform main, diff, play,winTrans;
        public Material musicButtonMaterial;
        public Texture musicOff, musicOn;

        public Transform player1Box,player2Box;
        /// <summary>
        /// Bounds captured from the player boxes' colliders in Start, used to decide whether a
        /// press started inside the current player's box.
        /// </summary>
        public Bounds player1BoxBounds,player2BoxBounds;

        /// <summary>
        /// Zero-based index of the current game in the best-of-three match; it also selects which
        /// scoreboard slot is painted.
        /// </summary>
        int gameCount;
        int p1WinCount, p2WinCount;
      
        /// <summary>
        /// Scoreboard slot materials, one per game; reset to numbersScore[i], then painted
        /// greenScore for the winner and redScore for the loser.
        /// </summary>
        public Material[] p1Scores, p2Scores;
        public Texture[] numbersScore;
        public Texture greenScore, redScore;

        public GameObject fireWork;
        public Transform winScreen;

     /// <summary>
     /// Scales each character quad to its texture's aspect ratio with the width fixed at 2; a 200
     /// by 300 texture gives h = 1.5 and scale (2, 3, 2).
     /// </summary>
     void setAndScalePlayerTextures()
        {
           float h=(float)FIAR.X.player1Character.height/(float)FIAR.X.player1Character.width;
            
            player1CharTrans.localScale = new Vector3(2, h*2, 2);
            h =(float)FIAR.X.player2Character.height/ (float)FIAR.X.player2Character.width;
            player2CharTrans.localScale = new Vector3(2,h*2 ,2);
            player1Character.mainTexture = FIAR.X.player1Character;
            player2Character.mainTexture = FIAR.X.player2Character;
        }
        /// <summary>
        /// Runs on every enable, including each return from the main screen, so each visit starts
        /// with fresh textures, scores and a new first token. On the first enable it runs before
        /// Start, and the first token only appears after the one-second delay in resetThisView.
        /// </summary>
        void OnEnable()
        {
            setAndScalePlayerTextures();
            resetThisView();
          
        }
        /// <summary>
        /// Starts a match: player 1 gets a token after one second, and the win counts and
        /// scoreboard slots go back to their numbered textures. p2Scores and numbersScore need at
        /// least as many entries as p1Scores.
        /// </summary>
        void resetThisView()
        {
            turn = 1;
            StartCoroutine(putTokenInBox(turn , 1f));

            gameCount = 0;
            p1WinCount = p2WinCount = 0;
            for (int i = 0; i < p1Scores.Length; i++)
            {
                p1Scores[i].mainTexture = numbersScore[i];
                p2Scores[i].mainTexture = numbersScore[i];
            }
        }
        /// <summary>
        /// Caches collider bounds once and then disables those colliders, so box and column tests
        /// use the stored Bounds and raycasts no longer hit them.
        /// </summary>
        void Start()
        {
            TouchDragManager.Instance.enabled = true;
            TouchDragManager.Instance.SetCamera(mainCam);
            // Clones are spawned at explicit positions, so moving the template aside does not
            // affect them.
            leftDown.transform.Translate(100, 0, 0);
           
            DropBox = DropBoxCol.bounds;
            player1BoxBounds = player1Box.collider.bounds;
            player2BoxBounds = player2Box.collider.bounds;
            player1Box.collider.enabled = false;
            player2Box.collider.enabled = false;
            
            // Fixed at seven columns, so columnColls must not have more than seven entries.
            columnBounds = new Bounds[7];
            for (int i = 0; i < columnColls.Length; i++)
            {
                columnBounds[i] = columnColls[i].bounds;
                columnColls[i].enabled = false;
            }
 
            turn =  1;

            InputX.enabled = true;
            // Released pointer positions take this depth so they share the tokens' plane.
            z = leftDown.transform.position.z;
            mainCamTrans = mainCam.transform;
        }

        void Update()
        {
          
            // Hides the star score screen once it reports it is done.
            if (StarScoreScreen.Instance != null && StarScoreScreen.Instance.IsDone && StarScoreScreen.Instance.IsDone)
            {
                StarScoreScreen.Instance.Hide();
               
            }

            // Runs button raycasts first; the press test below reads the hit they leave in
            // lastHitInfo.
            ButtonXExtension.ProcessInput( this, mainCam);
            if (InputX.GetMouseButtonDown(0))
            {
                // Instantiate names clones after their source plus "(Clone)", so this matches
                // spawned clones of an object named Token.
                if (ButtonXExtension.lastHitInfo.collider.name == "Token(Clone)")
                {

                    Vector3 screenPoint = mainCam.ScreenToWorldPoint(Input.mousePosition);
                    screenPoint.z = -5;
                    // A press only starts a drag inside the box of the player whose turn it is, so
                    // a player cannot pick up the other player's token.
                    if (player1BoxBounds.Contains(screenPoint) && turn == 1)
                    {
                        dragging = true;

                    }
                    else if (player2BoxBounds.Contains(screenPoint) && turn == 2)
                    {
                        dragging = true;
                    }
                }

            }

            // On release the token itself must be inside DropBox, while the column comes from the
            // pointer position; any failed check sends the token back to its box.
            if (InputX.GetMouseButtonUp(0) && dragging)
            {
                Vector3 screenPoint = mainCam.ScreenToWorldPoint(Input.mousePosition);
                screenPoint.z = z;

                if (DropBox.Contains(currentDraggingToken.transform.position))
                {
                    int col = getColumn(screenPoint);

                    // lastPosInColumn holds the next free row of each column; 6 means the column
                    // is full, since rows run from 0 to 5.
                    if (col != -1 && FIAR.X.lastPosInColumn[col] < 6)
                    {
                        int row = (FIAR.X.lastPosInColumn[col]);

                        // Snaps the drop x to the column's cell so the fall is straight down.
                        screenPoint.x = FIAR.X.stateMatrix[row, col].pos.x;

                        FIAR.X.stateMatrix[row, col].token = currentDraggingToken;

                        if (turn == 1)
                        {
                            FIAR.X.stateMatrix[row, col].ofPlayer = 1;
                        }
                        else
                        {
                            FIAR.X.stateMatrix[row, col].ofPlayer = 2;
                        }
                        // The placed token can no longer be dragged.
                        TouchDragExtensions.RemoveDragListener(currentDraggingToken.transform);

                        // Make the token go bounce and fall on the apt place based on the last Position.
                        if (currentDraggingToken.transform.position.y < refForColumnCount.position.y + 0.4f)
                        {
                            // The drop sound starts one second later, after the lift in upAndDrop.
                            Sounds.X.Play(Sounds.X.tokenDrop, 1, 1f);

                            StartCoroutine(upAndDrop(row, col, screenPoint));
                        }
                        else
                        { // if token dragges only a little bit upwaards then doesn't go up and bounce but directly goes bounce
                            // Depth -2 is used for falling tokens, matching upAndDrop.
                            screenPoint.z = -2;
                            currentDraggingToken.transform.position = screenPoint;
                            Sounds.X.Play( Sounds.X.tokenDrop, 1, 0.5f);
                            // The 1.5 s bounce ends within the 2.2 s wait in afterTokenDrop.
                            currentDraggingToken.transform.DoAnimate(FIAR.X.stateMatrix[row, col].pos, Animation2D.AnimationMode.EaseTo, false, 0f, bounce, 1.5f, Vector3.one);
                        }
                        // Keeps the placed token from being hit by later presses.
                        currentDraggingToken.collider.enabled = false;

                        // Always true here because the branch needs fewer than 6; row 5, for
                        // example, advances the column to 6, which marks it full.
                        if (FIAR.X.lastPosInColumn[col] + 1 < 7)
                        {
                            FIAR.X.lastPosInColumn[col] += 1;
                        }
                        // Remembered for winEvent.
                        aa = FIAR.X.stateMatrix[row, col];
                        // Evaluation waits inside the coroutine so the token has landed first.
                        StartCoroutine(afterTokenDrop(row, col));

                    }
                    else
                    {
                        GoBack();
                    }
                }
                else
                {
                    GoBack();
                }
                // Cleared on every release path, so the next press must start a new drag.
                dragging = false;
            }
        }

        /// <summary>
        /// Lifts a token that was released low on the board. It rises linearly to 1.5 units above
        /// the top cell (row 5) of the chosen column, is then placed at the column's x at that
        /// height, and bounces down into its cell; pos already carries the column's x from Update.
        /// </summary>
        IEnumerator upAndDrop(int row, int col, Vector3 pos)
        {
            Transform t = currentDraggingToken.transform;

            Vector3 target = FIAR.X.stateMatrix[5, col].pos + new Vector3(0, 0.1f * 15, 0);

            target.z=-5;
            currentDraggingToken.transform.DoAnimate(target, Animation2D.AnimationMode.EaseTo, false, 0f, linear, 0.5f, Vector3.one);

            // Polls each frame until the rise reaches the target height.
            while (t.position.y < target.y)
            {
                yield return 0;
            }

            pos.y = target.y;
            pos.z = -2; 

            t.position = pos;

            t.DoAnimate(FIAR.X.stateMatrix[row, col].pos, Animation2D.AnimationMode.EaseTo, false, 0f, bounce, 1.5f, Vector3.one);
        }

        /// <summary>
        /// Returns a rejected token to the current player's box over 0.5 s; it stays draggable
        /// because its drag listener was not removed.
        /// </summary>
        void GoBack()
        {
            if (turn == 1)
            {
                currentDraggingToken.transform.DoAnimate(player1Box.position, Animation2D.AnimationMode.EaseTo, false, 0f, linear, 0.5f, Vector3.one);

            }
            else
            {
                currentDraggingToken.transform.DoAnimate(player2Box.position, Animation2D.AnimationMode.EaseTo, false, 0f, linear, 0.5f, Vector3.one);

            }
        }
       
      
     
        /// <summary>
        /// Back button from the play view: destroys the token in hand, clears the board state and
        /// stops every running coroutine, so pending turns, computer moves and score updates don't
        /// continue after leaving.
        /// </summary>
        void Action_Back_PA()
        {
            PlayAudioClipParent3D(Sounds.X.click, mainCam.transform,1);
            if (currentDraggingToken != null && currentDraggingToken.gameObject != null)
                Destroy(currentDraggingToken.gameObject);
            FIAR.X.reset();
            StopAllCoroutines();
            Sounds.X.source.Stop();
            StartCoroutine(PAtoMain());

        }
        /// <summary>
        /// Places the play area 20 units nearer than the difficulty screen, puts the camera 20
        /// units in front of it, and slides the camera to (0, 0, -20) over 0.5 s. After 0.6 s the
        /// play area goes back to where it was and control passes to the main screen component.
        /// </summary>
        IEnumerator PAtoMain()
        {
            Vector3 origin = play.position;
            play.position = diff.position - new Vector3(0, 0, 20);

            mainCamTrans.position = play.position - new Vector3(0, 0, 20);

            mainCamTrans.DoAnimate(new Vector3(0, 0, -20), Animation2D.AnimationMode.EaseTo, false, 0f, linear, 0.5f, Vector3.right);
            yield return new WaitForSeconds(0.6f);

            play.position = origin;
            
            // Disabling this component stops Update; a later enable goes through OnEnable and
            // resets the match.
            that.enabled = true;
            enabled = false;
        }
         /// <summary>
         /// Same as Action_Back_PA, but winTrans is the area moved during the transition.
         /// </summary>
         void Action_Back_WS()
        {
            PlayAudioClipParent3D(Sounds.X.click,mainCam.transform,1);
            if (currentDraggingToken != null && currentDraggingToken.gameObject != null)
                Destroy(currentDraggingToken.gameObject);
            
            FIAR.X.reset();
            StopAllCoroutines();
            Sounds.X.source.Stop();
            StartCoroutine(WStoMain());
        }
        IEnumerator WStoMain()
        {
            Vector3 origin = winTrans.position;
            winTrans.position = diff.position-new Vector3(0,0,20);

            mainCamTrans.position = winTrans.position-new Vector3(0,0,20);
          
            mainCamTrans.DoAnimate(new Vector3(0,0,-20), Animation2D.AnimationMode.EaseTo, false, 0f, linear, 0.5f,Vector3.right);
            yield return new WaitForSeconds(0.6f);

            winTrans.position = origin;
          
            that.enabled = true;
            enabled = false;
        
        }
        /// <summary>
        /// Toggles background music; any volume other than exactly 1 counts as off, so the next
        /// press sets it to 1.
        /// </summary>
        void Action_Music()
        {
            if (BG.volume == 1)
            {
                    BG.volume = 0;
                
                musicButtonMaterial.mainTexture = musicOff;
            }
            else
            {
                    BG.volume = 1;
               
                musicButtonMaterial.mainTexture = musicOn;
            }
        }
        

        /// <summary>
        /// Runs after a player's drop. The 2.2 s wait covers the 1.5 s bounce, plus the lift when
        /// used, before the turn flips. In single-player mode, when it is now player 2's turn, a
        /// result of 0 hands the move to Act; otherwise a 0 gives the next player a token at once.
        /// A result of 1 or 2 starts the win sequence, and any other result clears the board and
        /// restarts with player 1.
        /// </summary>
        IEnumerator afterTokenDrop(int row, int col)
        {
            yield return new WaitForSeconds(2.2f);

            nextTurn();

            if (FIAR.X.singlePlayer == true && turn == 2)
            {
                // The turn has already flipped, but the evaluated position is the cell just
                // filled.
                int caseValue = FIAR.X.UpdatePriorities(row, col);
                // if none is won then player 2 acts
                if (caseValue == 0)
                {
                    Act();
                }

                else if (caseValue == 1 || caseValue == 2)

                {
                    winEvent(caseValue);
                    StartCoroutine(UpdateScoreBoard(caseValue));

                }
                else
                {
                    FIAR.X.reset();
                    turn = 1;
                    StartCoroutine(putTokenInBox(turn, 1));
                }






            }
            else
            {
                int caseValue = FIAR.X.UpdatePriorities(row, col);


                if (caseValue == 0)
                {

                    StartCoroutine(putTokenInBox(turn, 0));
                }

                else if (caseValue == 1 || caseValue == 2)

                {
                    winEvent(caseValue);

                    StartCoroutine(UpdateScoreBoard(caseValue));



                }
                else
                {
                    FIAR.X.reset();
                    turn = 1;
                    StartCoroutine(putTokenInBox(turn, 1));
                }
                // Input is re-enabled only in the two-player branch.
                InputX.enabled = true;
            }






        }

        /// <summary>
        /// Spawns the next token for player 1 or 2 above and behind its box and bounces it in over
        /// 1 s; after 1.1 s it snaps onto the box and becomes draggable. Any other player value
        /// spawns nothing, and a delay of 0 skips the initial wait.
        /// </summary>
        IEnumerator putTokenInBox(int player, float delay)
        {
            if (delay != 0)
            {
               

                yield return new WaitForSeconds(delay);
            }
            if (player == 1)
            {
                currentDraggingToken = new Token();
                Sounds.X.Play(Sounds.X.tokenInBox , 1);
                currentDraggingToken.gameObject = Instantiate(leftDown, player1Box.position + new Vector3(0, 2, 6), Quaternion.identity) as GameObject;
                currentDraggingToken.renderer.material.mainTexture = FIAR.X.player1TokenTexture;
                currentDraggingToken.transform.DoAnimate(player1Box.position + new Vector3(0, 0, 6), Animation2D.AnimationMode.EaseTo, false, 0f, bounce, 1f, Vector3.one);
                yield return new WaitForSeconds(1.1f);
                // Snaps to the box position itself, dropping the offset of 6 used during the entry
                // animation.
                currentDraggingToken.transform.position = player1Box.position;
                TouchDragExtensions.AddDragListener(currentDraggingToken.transform);
            }

            if (player == 2)
            {

                currentDraggingToken = new Token();
                Sounds.X.Play(Sounds.X.tokenInBox, 1);
                currentDraggingToken.gameObject = Instantiate(leftDown, player2Box.position + new Vector3(0, 2, 6), Quaternion.identity) as GameObject;
                currentDraggingToken.renderer.material.mainTexture = FIAR.X.player2TokenTexture;
                currentDraggingToken.transform.DoAnimate(player2Box.position + new Vector3(0, 0, 6), Animation2D.AnimationMode.EaseTo, false, 0f, bounce, 1f, Vector3.one);
                yield return new WaitForSeconds(1.1f);
                currentDraggingToken.transform.position = player2Box.position;
                TouchDragExtensions.AddDragListener(currentDraggingToken.transform);

            }
        }

        /// <summary>
        ///   Only when the player ends drag
        /// </summary>

        // Pos - gives the player touch point....

        int getColumn(Vector3 pos)
        {
            // The pointer's depth is replaced with the columns' depth so only x and y decide
            // containment. The first column whose bounds contain the point wins, and -1 means the
            // release was outside every column.
            pos.z = columnBounds[0].center.z;

            for (int i = 0; i < columnBounds.Length; i++)
            {

                if (columnBounds[i].Contains(pos))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Computer move: FIAR.X.decision picks a cell for the current turn, which is recorded as
        /// that player's with a fresh Token before any animation, and AIDragDrop then spawns the
        /// visible token.
        /// </summary>
        void Act()
        {
           
            Node decidedNode = FIAR.X.decision(turn);

            int row = decidedNode.row;
            // Remembered as the last move for winEvent.
            aa = decidedNode;
            FIAR.X.stateMatrix[row, decidedNode.col].ofPlayer = turn;

            FIAR.X.stateMatrix[row, decidedNode.col].token = new Token();

            StartCoroutine(AIDragDrop(decidedNode));



        }
        /// <summary>
        /// Animates the computer's move like a drag. The token appears in player 2's box with its
        /// collider off, hovers over two random columns other than the target and then over the
        /// target, drops with a bounce, and the move is evaluated after 2.2 s. Unlike
        /// afterTokenDrop, the turn only flips when the game continues (result 0), and the next
        /// token then goes to the next player without delay.
        /// </summary>
        IEnumerator AIDragDrop(Node decidedNode)
        {
            int row = decidedNode.row;
            int col = decidedNode.col;


            // Hover height, 0.5 above the reference point; the final drop also starts from here.
            float yOfThis =refForColumnCount.position.y+0.5f; 
            Sounds.X.Play(Sounds.X.tokenInBox, 1);
            currentDraggingToken = decidedNode.token;
            currentDraggingToken.gameObject = Instantiate(leftDown, player2Box.position + new Vector3(0, 2, 6), Quaternion.identity) as GameObject;
            currentDraggingToken.collider.enabled=false;
            currentDraggingToken.renderer.material.mainTexture = FIAR.X.player2TokenTexture;

            currentDraggingToken.transform.DoAnimate(player2Box.position + new Vector3(0, 0, 6), Animation2D.AnimationMode.EaseTo, false, 0f, bounce, 1f, Vector3.one);
            yield return new WaitForSeconds(2.1f);
            currentDraggingToken.transform.position = player2Box.position;

                // Random.Range with int arguments excludes the maximum, so decoy columns come from
                // 0 to 5 and are redrawn until they differ from the target.
                int rand = UnityEngine.Random.Range(0, 6);

                while (rand == col)
                {
                    rand = UnityEngine.Random.Range(0, 6);
                }

           
                Vector3 target = FIAR.X.stateMatrix[0, rand].pos;

                target.z=-5;
                target.y = yOfThis;

                currentDraggingToken.transform.DoAnimate(target, Animation2D.AnimationMode.EaseTo, false, 0f, linear, 1f , Vector3.one);
          

                yield return new WaitForSeconds(1.1f);

           
            rand = UnityEngine.Random.Range(0, 6);

            while (rand == col)
            {
                rand = UnityEngine.Random.Range(0, 6);
            }
           
            target = FIAR.X.stateMatrix[0, rand].pos; 
            
            target.y = yOfThis;

            currentDraggingToken.transform.DoAnimate(target, Animation2D.AnimationMode.EaseTo, false, 0f, linear, 1f, Vector3.one);

            yield return new WaitForSeconds(1.1f);
           

           

            target = FIAR.X.stateMatrix[row, col].pos;
            target.y = yOfThis;
            currentDraggingToken.transform.DoAnimate(target, Animation2D.AnimationMode.EaseTo, false, 0f, linear, 1f, Vector3.one);

            yield return new WaitForSeconds(1.1f);
            // Depth -2 for the fall, as in the player's drop.
            target.z=-2;
            currentDraggingToken.transform.position = target;
            Sounds.X.Play(Sounds.X.tokenDrop, 1, 0.5f);
         
            currentDraggingToken.transform.DoAnimate(FIAR.X.stateMatrix[row, col].pos, Animation2D.AnimationMode.EaseTo, false, 0f, bounce, 1.5f, Vector3.one);

            currentDraggingToken.collider.enabled = false;

            // Advances the column's next free row, capped below 7.
            if (FIAR.X.lastPosInColumn[col] + 1 < 7)
            {
                FIAR.X.lastPosInColumn[col] += 1;
            }
            aa = FIAR.X.stateMatrix[row, col];

            yield return new WaitForSeconds(2.2f);

            int caseValue = FIAR.X.UpdatePriorities(row, col);

            if (caseValue==0)
            {
                nextTurn();
                StartCoroutine(putTokenInBox(turn,0));
            }
           
            else if ( caseValue==1||caseValue==2)
               
            {
                winEvent(caseValue);
                
                StartCoroutine(UpdateScoreBoard(caseValue));
               


            }
            else
            {
                FIAR.X.reset();
                turn = 1;
                StartCoroutine(putTokenInBox(turn,1));
            }


           

        }

        /// <summary>
        /// Blinks the tokens FIAR.X.GetFour finds for the last placed node; nothing blinks when it
        /// returns null.
        /// </summary>
        void winEvent(int winner)
        {

            
            Node[] winners = FIAR.X.GetFour(aa);
           
                if (winners != null)
                {
                StartCoroutine(blink(winners));

                }
        

        }
        /// <summary>
        /// fire works on win
        /// </summary>

        IEnumerator startFireWorks()
        {
            // The half-width of the orthographic view is the aspect ratio times orthographicSize,
            // so size 5 at aspect 1.6 gives x within 8 of the camera. Five fireworks spawn one
            // second apart, so input returns about 5.5 s after the start.
            yield return new WaitForSeconds(0.5f);
            float x_Bound = PRIDALIN.UI.aspectRatio * mainCam.orthographicSize;
            float y_Bound = mainCam.orthographicSize;

            PlayAudioClipParent3D(Sounds.X.firework, mainCam.transform, 1);


            for (int i = 0; i < 5; i++)

            {
                Instantiate(fireWork, new Vector3(UnityEngine.Random.Range(-x_Bound, x_Bound)+mainCam.transform.position.x, UnityEngine.Random.Range(-y_Bound, y_Bound), fireWork.transform.position.z), Quaternion.identity);

                yield return new WaitForSeconds(1);
            }
           
            InputX.enabled = true;
        }
        /// <summary>
        /// Clears the board and records a won game. After 2 s, which outlasts the 1.5 s blink,
        /// every placed token flies to height orthographicSize + 1, top row first, each starting
        /// 0.05 s after the previous one; a full board of 42 tokens gives a final delay of 2.1 s.
        /// The result is then painted into slot gameCount, and the match ends when either player
        /// reaches two wins.
        /// </summary>
        IEnumerator UpdateScoreBoard(int winner)
        {
            
            yield return new WaitForSeconds(2);

            Vector3 pos;
            pos = new Vector3();

            pos.y = mainCam.orthographicSize+1;
            float delay = 0;
            for (int i=5; i >=0;i--)
            {
                
            
                for (int j=0;j<7;j++)
                {
                    Token drop = FIAR.X.stateMatrix[i, j].token;
                    if (drop != null&&drop.gameObject!=null)
                    {
                        pos.x = drop.transform.position.x;
                        pos.z = drop.transform.position.z;
                        drop.transform.DoAnimate(pos, Animation2D.AnimationMode.EaseTo, false, delay , linear, 0.5f, Vector3.one);
                        delay += 0.05f;
                    }
                }
            }

            yield return new WaitForSeconds(delay+1);


            // Best of three: wins of 1-0 and then 1-1 leave gameCount at 2 for a deciding game,
            // while 2-0 ends the match after the second game. Restarted boards with other results
            // never reach this code, so gameCount stays the same for them.
            if (gameCount <= 2)
            {
                if (winner == 1)
                {
                   p1Scores[gameCount].mainTexture = greenScore;
                    p2Scores[gameCount].mainTexture = redScore;
                    p1WinCount++;

                }
                else
                {
                   p1Scores[gameCount].mainTexture = redScore;
                    p2Scores[gameCount].mainTexture = greenScore;
                   
                    p2WinCount++;
                }

                if (p1WinCount == 2 || p2WinCount == 2)
                {
                    if(p1WinCount>p2WinCount)
                    {
                        winMaterial.mainTexture = FIAR.X.player1Character;
                        WinTransform.localScale = player1CharTrans.localScale;
                    }
                    else {
                        winMaterial.mainTexture = FIAR.X.player2Character;
                        WinTransform.localScale = player2CharTrans.localScale;
                    }
                    
                    StartCoroutine(startFireWorks());
                    // Waits out the fireworks before the clap and the camera move to the win
                    // screen.
                    yield return new WaitForSeconds(6);
                    Sounds.X.Play(Sounds.X.clap,1f);
                    mainCam.transform.DoAnimate(winScreen.position - new Vector3(0, 0, 20), Animation2D.AnimationMode.EaseTo, false, 0, linear, 0.5f, Vector3.one);

                    // Stars are shown only when player 1 wins a single-player match: 5 for easy,
                    // 10 for medium and 15 otherwise.
                    if (p1WinCount == 2 && GetComponent<FIAR>().singlePlayer)
                    {

                        if (StarScoreScreen.Instance != null)
                        {
                            if (GetComponent<FIAR>().diffMode == FIAR.difficulty.easy)
                                StarScoreScreen.Instance.Show(5);
                            else if (GetComponent<FIAR>().diffMode == FIAR.difficulty.medium)
                                StarScoreScreen.Instance.Show(10);
                            else
                                StarScoreScreen.Instance.Show(15);
                        }
                    }
                    
                  


                }
                else
                {
                    // With no one at two wins yet, the next game starts with player 1.
                    if(gameCount !=2)
                    {
                        FIAR.X.reset();
                        turn = 1;
                        StartCoroutine(putTokenInBox(turn, 1));
                        gameCount++;
                    }
                  
                }
            }
          

            
           


        }
        /// <summary>
        /// Fades the winning tokens to 20% alpha and back twice, 0.5 s per step, ending fully
        /// opaque; c is reused with only its alpha changed.
        /// </summary>
        IEnumerator blink(Node[] x)
        {
            Color c = Color.white;
            c.a = 0.2f;
            Sounds.X.Play(Sounds.X.blink, 1f);
            for (int i = 0; i < x.Length; i++)
            {
                x[i].token.renderer.material.color = c;

            }
           
            c.a = 1f;
           yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < x.Length; i++)
            {
                x[i].token.renderer.material.color = c;

            }
            
            c.a = 0.2f;
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < x.Length; i++)
            {
                x[i].token.renderer.material.color = c;

            }

            c.a = 1f;
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < x.Length; i++)
            {
                x[i].token.renderer.material.color = c;

            }
        }
        /// <summary>
        /// Any turn value other than 1 becomes 1.
        /// </summary>
        void nextTurn()
        {
            if (turn == 1)
            {
                turn = 2;
            }
            else
            {
                turn = 1;
            }
        }

       


        #region AUDIO


        /// <summary>
        /// Plays a clip from a temporary object at a world position and destroys that object once
        /// the clip's length has passed.
        /// </summary>
        AudioSource PlayAudioClip3D(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.Play();
            Destroy(go, clip.length);
            return source;
        }

        /// <summary>
        /// Like PlayAudioClip3D, but parents the temporary object to transform so the sound follows
        /// it, such as the camera.
        /// </summary>
        AudioSource PlayAudioClipParent3D(AudioClip clip, Transform transform, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.Play();
            Destroy(go, clip.length);
            return source;
        }
        #endregion
    }
}
