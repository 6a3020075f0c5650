/*
 * Runs a two-piece board race from the main menu to the finishing celebration. It moves the camera
 * between screens, handles character selection, rolls the dice, steps each piece along an indexed
 * track, applies card and jump squares, resolves pieces that share a square, and plays the
 * fireworks at the end. Control passes through Unity Invoke calls made by method name: roll,
 * diceAnimation frames, callMovementForPlaye_N, one movePawnWithAnimationPlayerN call per step,
 * checkForPossibleMovements_N, a card pick, then possibly another movement. Whose turn it is lives
 * only in the two turn counters, which each stage reads and changes. Renaming a method that is
 * scheduled by string breaks the chain at run time, not at compile time.
 */
using UnityEngine;
using PRIDALIN;
using Rapid;
using System;
using ZalteVio.ToddlerGarage;



/// <summary>
/// One MonoBehaviour holds every scene reference and all game state. The two static flags
/// is_Sound_ON and Is_Game_in_SinglePlayerMode are shared through the class itself, not through an
/// instance.
/// </summary>
public class UIControllerScript : MonoBehaviour
{

    public GameObject BackButtonDisable;
    /// <summary>
    /// The sound buttons are shown one at a time; Start and both sound handlers leave exactly one
    /// of the pair active.
    /// </summary>
    public GameObject soundOnButton;
    public GameObject soundOffButton;
   
    /// <summary>
    /// Its mute flag is the only thing the sound buttons change in this class, apart from the
    /// stored preference.
    /// </summary>
    public AudioSource backGroundMusicAudioSource;   
   

    /// <summary>
    /// Every clip passed to PlayAudioClipParent3D must be assigned, because that method reads the
    /// clip's length to time the cleanup of the sound object.
    /// </summary>
    public AudioClip clip_Dice_Rolling, clip_FireWork, clip_CardSelection, clip_ButtonSelection, clip_CarPickUp, clip_SlidUp, clip_SlidDown, clip_yeahChield;
    public AudioClip clip_NextPlayerUp, clip_stepSound;
    public AudioClip clip_GoodCards, clip_BadCards;

    /// <summary>
    /// Used only in double-player selection, where choosing characters takes two presses. While
    /// false, the next character press assigns player 1's piece; once true, the next press starts
    /// the game.
    /// </summary>
    bool isPlayerSelectedOnce = false;

    

    /// <summary>
    /// Gates every effect sound played here. Nothing in this class assigns it except its
    /// initializer, so the sound buttons, which act on background music, leave effect sounds as
    /// they are.
    /// </summary>
    public static bool is_Sound_ON=true;

    /// <summary>
    /// Decides who picks player 2's cards and when the dice becomes tappable again. In
    /// single-player mode the dice collider is re-enabled only on player 1's turn, and player 2's
    /// cards are drawn by the Auto_ methods.
    /// </summary>
    public static bool Is_Game_in_SinglePlayerMode = true;

    /// <summary>
    /// Player 2's three bad-card and three good-card colliders. Both mode handlers index 0 to 2, so
    /// each array needs at least three entries. The colliders are switched off in single-player
    /// mode.
    /// </summary>
    public  GameObject[] BadCardColliderForPlayer_2, GoodCardColliderForPlayer_2;

    public GameObject PauliButtonAtPlayerSelectionScreen;
    public GameObject HarryButtonAtPlayerSelectionScreen;

    /// <summary>
    /// Start overwrites uiCameraZoomOutPosition with ActualUIZoomOutPosition, so any value set
    /// earlier for the former is never used by the zoom-outs.
    /// </summary>
    public Transform uiCameraZoomOutPosition, ActualUIZoomOutPosition;
    public Renderer TrophyObjectRenderer;
    public Material Harry_Trophy, Police_Trophy;


    public GameObject PlayerTurnIndicatorObject;
    public Material PauliCarMaterial, HarryCarMaterial;
    /// <summary>
    /// The player-turn indicator snaps to the Up position, then is sent to Middle and then Down
    /// each time play starts.
    /// </summary>
    public Transform PlayerTurnIndicator_Up_Position,PlayerTurnIndicator_Middle_Position,PlayerTurnIndicator_Down_Position;
    public GameObject EveryTurnIndicatorObject;
    public Transform EveryTurnIndicatorObject_Source_Position, EveryTurnIndicatorObject_Destination_Position;
    public GameObject DiceIndicatorObject;
    public Transform DiceIndicatorObject_Source_Position, DiceIndicatorObject_Destination_Position;
    /// <summary>
    /// Fixed camera targets for the main screen, the character-selection screen, the play area and
    /// the completion screen.
    /// </summary>
    public Transform MainCameraAtMainScreenPosition, MainCameraAtPlayerSelectioScreenPosition, MainCameraAtPlayAreaScreenPosition, MainCameraAtGameCompletionScreenPosition;

    /// <summary>
    /// Sizes passed to the camera's DoZoom. 3 is used while following a moving piece and 5 for
    /// zooming back out; the completion-screen return also resets orthographicSize to 5.
    /// </summary>
    private float ZoomInSize = 3.0f;
    private float ZoomOutSize = 5.0f;
    /// <summary>
    /// Direction of each piece's next step. True steps to the next higher board index and false to
    /// the next lower one. Bad cards set it to false; the end of a movement, or a backward stop at
    /// position 1, sets it back to true.
    /// </summary>
    bool is_Player_1_MovementDirectional = true;
    bool is_Player_2_MovementDirectional = true;
    /// <summary>
    /// Set while a movement comes from a card rather than the dice. If it is set when the movement
    /// ends, the turn counters are left alone, so a card move never passes the turn by itself. The
    /// flag is cleared at the end of every movement.
    /// </summary>
    bool is_MovemenetCalledFromCardSide_player_1 = false;
    bool is_MovemenetCalledFromCardSide_player_2 = false;
    public PRIDALINAnimationCurve MovementAnimationCurve, CardsAnimationCurve,PlayerContinousAnimation, CameraTransectionEffectCurve;
    /// <summary>
    /// PocessINPUT_Camera is the camera handed to ProcessInput every frame. It becomes
    /// SecondaryCamera when play starts, and goes back to uiCamera in Start, at level completion
    /// and on return from the completion screen.
    /// </summary>
    public Camera  uiCamera,SecondaryCamera,PocessINPUT_Camera;

    /// <summary>
    /// Only indexes 0 and 2 are read, so the array needs at least three entries.
    /// </summary>
    public Material[] PlayerEmotionAt_UpperLeftCorner;
    public Renderer playerTurnIndicatoAt_UpperLeftCorner;

    /// <summary>
    /// Board squares, indexed by the position counters. The counters run from 0 to 80 and a forward
    /// step reads counter + 1, so the array needs at least 81 entries.
    /// </summary>
    public Transform[] SetpPositionTransform;
  
    /// <summary>
    /// pulie_Object_to_Assign and Harry_Object_to_Assign are the two fixed pieces.
    /// player_1_GameObject and player_2_GameObject are set at character selection to point at one
    /// of them each.
    /// </summary>
    public GameObject pulie_Object_to_Assign, Harry_Object_to_Assign, player_1_GameObject, player_2_GameObject;
    /// <summary>
    /// Turn rule: player 1 moves when turn_Counter_Player_1 &gt; turn_Counter_Player_2, and player
    /// 2 moves when it is lower. Starting at 1 and 0 gives player 1 the first roll. Each finished
    /// dice movement takes one from the mover and gives one to the other, so 1/0 becomes 0/1 and
    /// then 1/0 again.
    /// </summary>
    public int turn_Counter_Player_1 = 1;
    /// <summary>
    /// Position counters run from 0 (start) to 80. A piece reaching 80 ends the game.
    /// </summary>
    public int player_1_CurrentPosition_Counter=0;
    public int player_2_CurrentPosition_Counter = 0;
    public int turn_Counter_Player_2=0;


    public Material DiceMaterial;
    /// <summary>
    /// Six face textures, indexed 0 to 5 by diceAnimation.
    /// </summary>
    public Texture2D[] DiceTextures;

    /// <summary>
    /// Delay in seconds between dice frames. A roll makes 13 scheduled calls, so the result appears
    /// about 13 times this value after the tap.
    /// </summary>
    public float diceAnimationRate;


    /// <summary>
    /// Index of the next firework to light. levelComplitionProcess resets it to 0.
    /// </summary>
    int temp_FireWork_Counter=0;
    /// <summary>
    /// Frames shown so far in the current roll. Twelve random frames come first; the thirteenth
    /// call settles the result.
    /// </summary>
    int animationCounter;
    /// <summary>
    /// Last face index shown. It is reset to 0 at the start of each roll so that consecutive frames
    /// can be kept different.
    /// </summary>
    int lastRandomGenerated;

    /// <summary>
    /// Steps still to move in the current movement. The dice or a movement card sets it to 1 to 6,
    /// each step takes one away, and a backward stop at position 1 forces it to 0.
    /// </summary>
    public int DiceValueToBemoved;

    /// <summary>
    /// Records which character player 1 controls. It picks the trophy material, the turn-indicator
    /// materials and which piece bounces for the current turn.
    /// </summary>
    public bool is_Harry_Player_1;

    /// <summary>
    /// Each card panel parent is reset to the source position, slides to the destination when
    /// shown, and slides back after a pick.
    /// </summary>
    public Transform Cards_Source_Position, Cards_Destination_Position;

    public GameObject BadCardsPerent_Obj;
    /// <summary>
    /// Shows the step count for the move-card kinds, for example "-4".
    /// </summary>
    public TextMesh Bad_Card_text_1_2;
    /// <summary>
    /// The revealed card, placed over the slot that was tapped. While it or its text is active,
    /// further taps on this panel are ignored.
    /// </summary>
    public GameObject Bad_Card_ToBeShowned_Object;
    public Transform[] badCardsPositions;


    public GameObject BadCardsPerent_Obj_ForSecondPlayer;
    public TextMesh Bad_Card_text_1_2_ForSecondPlayer;
    public GameObject Bad_Card_ToBeShowned_Object_ForSecondPlayer;
    public Transform[] badCardsPositions_ForSecondPlayer;

    /// <summary>
    /// Four materials in each array, indexed by the card kind 0 to 3 drawn in the
    /// Select_Rendom_Card_ methods. The kind alone decides the effect, so the material order must
    /// match the switch cases.
    /// </summary>
    public Material[] BadCardMAterials;
    public Material[] GoodCardMAterials;

    public GameObject GoodCardsPerent_Obj;
    public TextMesh Good_Card_text_1_2;
    public GameObject Good_Card_ToBeShowned_Object;
    public Transform[] goodCardsPositions;

    public GameObject GoodCardsPerent_Obj_ForSecondPlayer;
    public TextMesh Good_Card_text_1_2_ForSecondPlayer;
    public GameObject Good_Card_ToBeShowned_Object_ForSecondPlayer;
    public Transform[] goodCardsPositions_ForSecondPlayer;


    /// <summary>
    /// Single is shown while the first character is chosen. After the first pick in double-player
    /// mode, Double is shown and Single is hidden.
    /// </summary>
    public GameObject SinglePlayerObjectAtPlayerSelectionScreen, DoublePlayerObjectAtPlayerSelectionScreen;


    /// <summary>
    /// At least eight entries are needed, because Start and the fireworks index 0 to 7.
    /// </summary>
    public GameObject[] FireWorkParticle;

    /// <summary>
    /// Appears 10 s after play starts unless a dice roll cancels it first.
    /// </summary>
    public GameObject hintIndicastorObject_Around_Dice;
    /// <summary>
    /// Its GameObject is switched off and on again after turn changes, and kept off during card
    /// movements.
    /// </summary>
    public AIAutometicTurnCheckTurn AIAutometicTurnCheckTurnObject;


    /// <summary>
    /// Awake runs before any Start. It keeps the device screen awake for the whole session and
    /// calls Animation2D.CacheAnimation2D once.
    /// </summary>
    void Awake() {
    	Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Animation2D.CacheAnimation2D(1);
    }

    // Use this for initialization
    void Start()
    {
        // Resets to the main-menu state: game not started, music unmuted, hint and fireworks
        // hidden, input through uiCamera, both pieces at position 0, and player 1 to move first.
        AIAutometicTurnCheckTurn.is_game_Start = false;
        // Drops every pending Invoke on this component, so no step, sound or card pick scheduled
        // earlier can fire into the fresh state.
        CancelInvoke();

        soundOnButton.SetActive(true);
        soundOffButton.SetActive(false);
        backGroundMusicAudioSource.mute = false;

        hintIndicastorObject_Around_Dice.SetActive(false);

        setOffFireWorkParticles();
        SinglePlayerObjectAtPlayerSelectionScreen.SetActive(false);
        DoublePlayerObjectAtPlayerSelectionScreen.SetActive(false);

        // From here on, all zoom-outs use ActualUIZoomOutPosition.
        uiCameraZoomOutPosition = ActualUIZoomOutPosition;

        DiceIndicatorObject.collider.enabled=true;

        PocessINPUT_Camera = uiCamera;

        // The dice starts active and tappable, but it lies on the play area, which the camera
        // shows only after a character is chosen.
        DiceIndicatorObject.SetActive(true);

        // The camera is placed directly on the main screen, with no transition.
        uiCamera.transform.position = MainCameraAtMainScreenPosition.position;


        // Stays off until setOnSecondaryCamera runs, 1.2 s after the character press that starts
        // the game.
        SecondaryCamera.gameObject.SetActive(false);
        

        is_MovemenetCalledFromCardSide_player_1 = false;
        is_MovemenetCalledFromCardSide_player_2 = false;


        // 1 and 0 make player 1 the first mover, following the turn rule on the counter fields.
        turn_Counter_Player_1 = 1;
        turn_Counter_Player_2 = 0;

        player_1_CurrentPosition_Counter = 0;
        player_2_CurrentPosition_Counter = 0;

        is_Player_1_MovementDirectional = true;
        is_Player_2_MovementDirectional = true;

        // All four card panels start hidden at the source position, so their first slide-in starts
        // from there.
        BadCardsPerent_Obj.SetActive(false);
        BadCardsPerent_Obj.transform.position = Cards_Source_Position.position;
        GoodCardsPerent_Obj.SetActive(false);
        GoodCardsPerent_Obj.transform.position = Cards_Source_Position.position;

        BadCardsPerent_Obj_ForSecondPlayer.SetActive(false);
        BadCardsPerent_Obj_ForSecondPlayer.transform.position = Cards_Source_Position.position;
        GoodCardsPerent_Obj_ForSecondPlayer.SetActive(false);
        GoodCardsPerent_Obj_ForSecondPlayer.transform.position = Cards_Source_Position.position;


    }
	

    void Update()
    {        
		// Hides the star score screen once it reports IsDone. The check repeats every frame while
		// an instance exists.
		if(StarScoreScreen.Instance && StarScoreScreen.Instance.IsDone && StarScoreScreen.Instance.IsDone){
			StarScoreScreen.Instance.Hide();
		}
		
		// The camera stored in PocessINPUT_Camera decides which view receives input, so changing
		// that field redirects every tap.
		this.ProcessInput(PocessINPUT_Camera);
    }

    /// <summary>
    /// Leaves the game. If a ToddlerContentMenu instance exists, it closes the game through that;
    /// otherwise it clears Sounds.X and loads the "IndiaScene" scene. The button sound starts first
    /// on either path.
    /// </summary>
    void Action_Quit()
    {
        uiCamera.StopZoom();
        PlayAudioClipParent3D(clip_ButtonSelection, Camera.main, 1.0f);
		if (ToddlerContentMenu.Instance) {
			ToddlerContentMenu.Instance.CloseGame();
        }
		else {
			if (Sounds.X) {
				Sounds.X = null;
			}
			Application.LoadLevel("IndiaScene");
		}
    }

    /// <summary>
    /// Unmutes the background music, shows soundOnButton, and stores 1 under "music", also on
    /// Sounds.X when it is present. is_Sound_ON stays as it is.
    /// </summary>
    void Action_Button_SoundOff()
    {
        soundOnButton.SetActive(true);
        soundOffButton.SetActive(false);
        backGroundMusicAudioSource.mute = false;
		if (Sounds.X) {
			Sounds.X.musix = 1;
		}
		PlayerPrefsX.SetInt("music", 1);
        // Saving writes the preference straight away instead of leaving it to the next automatic
        // save.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Mirror of Action_Button_SoundOff: it mutes the music, shows soundOffButton and stores 0.
    /// </summary>
    void Action_Button_SoundOn()
    {
        soundOnButton.SetActive(false);
        soundOffButton.SetActive(true);
        backGroundMusicAudioSource.mute = true;
		if (Sounds.X) {
			Sounds.X.musix = 0;
		}
		PlayerPrefsX.SetInt("music", 0);
		PlayerPrefs.Save();
            
    }


    /// <summary>
    /// Sends the camera from the character-selection screen back to the main screen.
    /// </summary>
    void Action_Button_BackFromCharacterSelectionScreen()
    {
        Animation2D.DoAnimate(uiCamera.transform, MainCameraAtMainScreenPosition.position, Animation2D.AnimationMode.Move, false, 0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));       
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_ButtonSelection, uiCamera, 1.0f);
        }        
    }

    void Action_Button_BackFromPlayScreenScreen()
    {
        // Cancelling first stops a pending step, card pick or sound from the current game from
        // running after the menu takes over.
        CancelInvoke();
        uiCamera.StopZoom();
        PlayAudioClipParent3D(clip_ButtonSelection, Camera.main, 1.0f);
		if (ToddlerContentMenu.Instance) {
			ToddlerContentMenu.Instance.CloseGame();
        }
		else {
			if (Sounds.X) {
				Sounds.X = null;
			}
			Application.LoadLevel("IndiaScene");
		}
    }

    /// <summary>
    /// Returns from the completion screen to the main menu and resets the board the same way Start
    /// does, so the next game begins at positions 0 with player 1 to move.
    /// </summary>
    void Action_Button_BackFromLevelCompletionScreen()
    {
        CancelInvoke();
        // 5 matches ZoomOutSize and undoes any zoom left over from the game.
        uiCamera.orthographicSize = 5.0f;

        // levelComplitionProcess detaches the camera; here it goes back under this object's parent
        // before being moved.
        uiCamera.gameObject.transform.parent = transform.parent;
        uiCamera.gameObject.transform.position = MainCameraAtPlayAreaScreenPosition.position;

        uiCamera.StopZoom();
        SecondaryCamera.gameObject.SetActive(false);

        // Input returns to uiCamera because the secondary camera is switched off just above.
        PocessINPUT_Camera = uiCamera;

        DiceIndicatorObject.collider.enabled = true;
        DiceIndicatorObject.SetActive(true);
        // Stopping the animations on both the player aliases and the fixed pieces means none of
        // them carries a running animation into the reset.
        player_1_GameObject.transform.StopAndRemoveAllAnimations();
        player_2_GameObject.transform.StopAndRemoveAllAnimations();
        pulie_Object_to_Assign.transform.StopAndRemoveAllAnimations();
        Harry_Object_to_Assign.transform.StopAndRemoveAllAnimations();
        // Puts both pieces back at fixed local positions before the counters return to 0.
        pulie_Object_to_Assign.transform.localPosition = new Vector3(3.587975f, 3.006821f, 9.925879f);
        Harry_Object_to_Assign.transform.localPosition = new Vector3(2.73748f, 3.424427f, 9.901531f);

        is_MovemenetCalledFromCardSide_player_1 = false;
        is_MovemenetCalledFromCardSide_player_2 = false;
        
        turn_Counter_Player_1 = 1;
        turn_Counter_Player_2 = 0;

        player_1_CurrentPosition_Counter = 0;
        player_2_CurrentPosition_Counter = 0;

        is_Player_1_MovementDirectional = true;
        is_Player_2_MovementDirectional = true;

        BadCardsPerent_Obj.SetActive(false);
        BadCardsPerent_Obj.transform.position = Cards_Source_Position.position;
        GoodCardsPerent_Obj.SetActive(false);
        GoodCardsPerent_Obj.transform.position = Cards_Source_Position.position;

        BadCardsPerent_Obj_ForSecondPlayer.SetActive(false);
        BadCardsPerent_Obj_ForSecondPlayer.transform.position = Cards_Source_Position.position;
        GoodCardsPerent_Obj_ForSecondPlayer.SetActive(false);
        GoodCardsPerent_Obj_ForSecondPlayer.transform.position = Cards_Source_Position.position;


        // The camera moves to the main screen only after every field has been reset.
        Animation2D.DoAnimate(uiCamera.transform, MainCameraAtMainScreenPosition.position, Animation2D.AnimationMode.Move, false, 0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));       
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_ButtonSelection, uiCamera, 1.0f);
        }        
    }

    /// <summary>
    /// Enables player 2's card colliders so a second person can pick cards. It then resets the
    /// selection step and moves the camera to the character-selection screen with both character
    /// buttons showing.
    /// </summary>
    void Action_Button_DoublePlayerGame()
    {
        // Only indexes 0 to 2 are touched, so both collider arrays must hold at least three
        // entries.
        for (int i = 0; i < 3; i++)
        {
            BadCardColliderForPlayer_2[i].collider.enabled = true;
            GoodCardColliderForPlayer_2[i].collider.enabled = true;
        }

        SinglePlayerObjectAtPlayerSelectionScreen.SetActive(true);
        DoublePlayerObjectAtPlayerSelectionScreen.SetActive(false);

        // Going back to the selection screen always starts a fresh two-press selection.
        isPlayerSelectedOnce = false;
        Is_Game_in_SinglePlayerMode = false;

        Animation2D.DoAnimate(uiCamera.transform, MainCameraAtPlayerSelectioScreenPosition.position, Animation2D.AnimationMode.Move, false, 0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

        HarryButtonAtPlayerSelectionScreen.SetActive(true);
        PauliButtonAtPlayerSelectionScreen.SetActive(true);
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_ButtonSelection, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Same as the double-player handler, except that player 2's card colliders are disabled. In
    /// this mode player 2's cards are drawn by Auto_Bad_CardSelectionFor_player_2 and
    /// Auto_Good_CardSelectionFor_player_2.
    /// </summary>
    void Action_Button_SinglePlayerGame()
    {
        for (int i = 0; i < 3; i++)
        {
            BadCardColliderForPlayer_2[i].collider.enabled = false;
            GoodCardColliderForPlayer_2[i].collider.enabled = false;
        }
        SinglePlayerObjectAtPlayerSelectionScreen.SetActive(true);
        DoublePlayerObjectAtPlayerSelectionScreen.SetActive(false);

        isPlayerSelectedOnce = false;
        Is_Game_in_SinglePlayerMode = true;
        Animation2D.DoAnimate(uiCamera.transform, MainCameraAtPlayerSelectioScreenPosition.position, Animation2D.AnimationMode.Move, false, 0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
        HarryButtonAtPlayerSelectionScreen.SetActive(true);
        PauliButtonAtPlayerSelectionScreen.SetActive(true);
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_ButtonSelection, uiCamera, 1.0f);
        }
    }


    /// <summary>
    /// In single-player mode, one press starts the game with Paulie's piece as player 1. In
    /// double-player mode, the first press gives Paulie to player 1 and hides its button; the next
    /// character press, from either handler, starts the game.
    /// </summary>
    void Action_Button_Character_Paulie()
    {
        hintIndicastorObject_Around_Dice.SetActive(false);
        if (Is_Game_in_SinglePlayerMode)
        {
            // The hint appears 10 s later unless Action_Button_Character_RollDices cancels it
            // first.
            Invoke("setOnHintIndicatorAfterSomeTimeOfPlayStart", 10.0f);
            AIAutometicTurnCheckTurn.is_game_Start = true;

            DiceIndicatorObject.collider.enabled = true;
            DiceIndicatorObject.SetActive(true);

            is_Harry_Player_1 = false;

            // With Paulie as player 1 in single-player mode the indicator opens on material 2; the
            // Harry handler uses 0 in the same place.
            playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[2];

            // From here on, every player-1 method moves Paulie's piece.
            player_1_GameObject = pulie_Object_to_Assign;
            player_2_GameObject = Harry_Object_to_Assign;

            Animation2D.DoAnimate(uiCamera.transform, MainCameraAtPlayAreaScreenPosition.position, Animation2D.AnimationMode.Move, false, 0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
            playerSelectionIndicatorWhenPlayingStarts_CalledByPaulieCar();
            // The secondary camera comes on 1.2 s later, after the camera move has had time to
            // run, while input switches to it at once.
            Invoke("setOnSecondaryCamera", 1.2f);

            PocessINPUT_Camera = SecondaryCamera;

            // Clears any animation left on either piece before the turn bounce starts.
            player_1_GameObject.transform.StopAndRemoveAllAnimations();
            player_2_GameObject.transform.StopAndRemoveAllAnimations();
            // Starts the bounce on the piece whose turn the counters show, which at game start is
            // player 1's.
            checkForPlayerPiceAnimationToIndicateTurn();
        }
        else
        {
            if (!isPlayerSelectedOnce)
            {
                // Paulie's button is hidden, so the second press can only come from Harry's
                // button.
                isPlayerSelectedOnce = true;
                is_Harry_Player_1 = false;
                PauliButtonAtPlayerSelectionScreen.SetActive(false);

                player_1_GameObject = pulie_Object_to_Assign;
                player_2_GameObject = Harry_Object_to_Assign;

                SinglePlayerObjectAtPlayerSelectionScreen.SetActive(false);
                // Swapping these objects marks the selection screen as waiting for the second
                // press.
                DoublePlayerObjectAtPlayerSelectionScreen.SetActive(true);

                playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[0];
            }
            else
            {
                // Starts the game with the pieces chosen on the first press. The button pressed
                // second does not change player 1, because the aliases and is_Harry_Player_1 were
                // already set.
                Invoke("setOnHintIndicatorAfterSomeTimeOfPlayStart", 10.0f);
                AIAutometicTurnCheckTurn.is_game_Start = true;
                DiceIndicatorObject.collider.enabled = true;
                DiceIndicatorObject.SetActive(true);
                // The indicator material comes from the counters and is_Harry_Player_1, but it is
                // overwritten a few lines below with a fixed material.
                Check_For_UpperLeftCorner_TurnIndicator();

                Animation2D.DoAnimate(uiCamera.transform, MainCameraAtPlayAreaScreenPosition.position, Animation2D.AnimationMode.Move, false, 0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
                playerSelectionIndicatorWhenPlayingStarts_CalledByPaulieCar();
                Invoke("setOnSecondaryCamera", 1.2f);

                PocessINPUT_Camera = SecondaryCamera;

                player_1_GameObject.transform.StopAndRemoveAllAnimations();
                player_2_GameObject.transform.StopAndRemoveAllAnimations();
                checkForPlayerPiceAnimationToIndicateTurn();
                playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[0];

            }
        }

        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_ButtonSelection, uiCamera, 1.0f);
        }
    }


    /// <summary>
    /// Mirror of the Paulie handler with Harry's piece as player 1. Only the upper-left materials
    /// differ: 0 here in single-player mode and 2 after the second double-player press.
    /// </summary>
    void Action_Button_Character__Harry()
    {
        hintIndicastorObject_Around_Dice.SetActive(false);
        if (Is_Game_in_SinglePlayerMode)
        {
          
            Invoke("setOnHintIndicatorAfterSomeTimeOfPlayStart", 10.0f);
            AIAutometicTurnCheckTurn.is_game_Start = true;
            DiceIndicatorObject.collider.enabled = true;
            DiceIndicatorObject.SetActive(true);

            // Player 1 is Harry, which reverses the trophy and indicator choices made elsewhere.
            is_Harry_Player_1 = true;
            playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[0];

            player_1_GameObject = Harry_Object_to_Assign;
            player_2_GameObject = pulie_Object_to_Assign;

            Animation2D.DoAnimate(uiCamera.transform, MainCameraAtPlayAreaScreenPosition.position, Animation2D.AnimationMode.Move, false, 0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
            playerSelectionIndicatorWhenPlayingStarts_CalledByHarryCar();
            Invoke("setOnSecondaryCamera", 1.2f);

            PocessINPUT_Camera = SecondaryCamera;
            player_1_GameObject.transform.StopAndRemoveAllAnimations();
            player_2_GameObject.transform.StopAndRemoveAllAnimations();
            checkForPlayerPiceAnimationToIndicateTurn();
        }
        else
        {
            if (!isPlayerSelectedOnce)
            {
                isPlayerSelectedOnce = true;
                is_Harry_Player_1 = true;
                // Harry's button is hidden, so the second press must come from Paulie's button.
                HarryButtonAtPlayerSelectionScreen.SetActive(false);

                player_1_GameObject = Harry_Object_to_Assign;
                player_2_GameObject = pulie_Object_to_Assign;

                SinglePlayerObjectAtPlayerSelectionScreen.SetActive(false);
                DoublePlayerObjectAtPlayerSelectionScreen.SetActive(true);
            }
            else
            {
                Invoke("setOnHintIndicatorAfterSomeTimeOfPlayStart", 10.0f);
                AIAutometicTurnCheckTurn.is_game_Start = true;
                DiceIndicatorObject.collider.enabled = true;
                DiceIndicatorObject.SetActive(true);
                Check_For_UpperLeftCorner_TurnIndicator();

                Animation2D.DoAnimate(uiCamera.transform, MainCameraAtPlayAreaScreenPosition.position, Animation2D.AnimationMode.Move, false, 0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
                playerSelectionIndicatorWhenPlayingStarts_CalledByHarryCar();
                Invoke("setOnSecondaryCamera", 1.2f);

                PocessINPUT_Camera = SecondaryCamera;

                player_1_GameObject.transform.StopAndRemoveAllAnimations();
                player_2_GameObject.transform.StopAndRemoveAllAnimations();
                checkForPlayerPiceAnimationToIndicateTurn();
                playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[2];
            }
        }

        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_ButtonSelection, uiCamera, 1.0f);
        }
    }


    /// <summary>
    /// Scheduled 10 s after play starts; a dice roll cancels it first.
    /// </summary>
    void setOnHintIndicatorAfterSomeTimeOfPlayStart()
    {
        hintIndicastorObject_Around_Dice.SetActive(true);
    }

    /// <summary>
    /// Chooses the upper-left emotion material from who is player 1 and whose turn the counters
    /// show, with ties counted as player 1's turn. Example: with Harry as player 1, counters 1/0
    /// give material 2 and 0/1 give material 0; with Paulie as player 1 it is the reverse.
    /// </summary>
    void Check_For_UpperLeftCorner_TurnIndicator()
    {
        if (is_Harry_Player_1)
        {
            if (turn_Counter_Player_1 >= turn_Counter_Player_2)
            {
                playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[2];
            }
            else {
                playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[0];

            }
        }
        else
        {
            if (turn_Counter_Player_1 >= turn_Counter_Player_2)
            {
                playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[0];
            }
            else {
                playerTurnIndicatoAt_UpperLeftCorner.material = PlayerEmotionAt_UpperLeftCorner[2];
            }

        }

    }

    /// <summary>
    /// Clears both pieces' animations, restores their fixed base scales, then starts
    /// PlayerContinousAnimation on the piece whose turn the counters show, with ties going to
    /// player 1. The scales are reset after stopping so each bounce starts from the same size.
    /// </summary>
    public void checkForPlayerPiceAnimationToIndicateTurn()
    {

        pulie_Object_to_Assign.transform.StopAndRemoveAllAnimations();
        Harry_Object_to_Assign.transform.StopAndRemoveAllAnimations();
        pulie_Object_to_Assign.transform.localScale = new Vector3(1.607769f, 0.902800f, 0.902800f);
        Harry_Object_to_Assign.transform.localScale = new Vector3(1.454438f, 0.8167006f, 0.8167006f);

        
        // Same decision as Check_For_UpperLeftCorner_TurnIndicator, applied to pieces instead of
        // materials.
        if (is_Harry_Player_1)
        {
            if (turn_Counter_Player_1 >= turn_Counter_Player_2)
            {
                Animation2D.DoAnimate(Harry_Object_to_Assign.transform, new Vector3(1.65f, 1.01f, 0.8167006f), Animation2D.AnimationMode.RoundCurve, true, 0.0f, PlayerContinousAnimation, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
            }
            else {
                Animation2D.DoAnimate(pulie_Object_to_Assign.transform, new Vector3(1.65f, 1.01f, 0.8167006f), Animation2D.AnimationMode.RoundCurve, true, 0.0f, PlayerContinousAnimation, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
            }
        }
        else
        {
            if (turn_Counter_Player_1 >= turn_Counter_Player_2)
            {
                Animation2D.DoAnimate(pulie_Object_to_Assign.transform, new Vector3(1.65f, 1.01f, 0.8167006f), Animation2D.AnimationMode.RoundCurve, true, 0.0f, PlayerContinousAnimation, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
            }
            else {
                Animation2D.DoAnimate(Harry_Object_to_Assign.transform, new Vector3(1.65f, 1.01f, 0.8167006f), Animation2D.AnimationMode.RoundCurve, true, 0.0f, PlayerContinousAnimation, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
            }
        }

    }




    /// <summary>
    /// Scheduled twice per game start, to go with the two moves of the player-turn indicator.
    /// </summary>
    void nextPlayerUpSound()
    {
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_NextPlayerUp, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Brings the turn and dice indicators in from their source positions and drops the player-turn
    /// indicator from Up through Middle to Down. The next-player sound is scheduled for 1.4 s and
    /// 4.4 s. In single-player mode the material is always Paulie's car; in double-player mode it
    /// follows is_Harry_Player_1, so both versions of this method behave the same there.
    /// </summary>
    void playerSelectionIndicatorWhenPlayingStarts_CalledByPaulieCar()
    {
        if (Is_Game_in_SinglePlayerMode)
        {

            // Snapping to the source position first makes the slide start from the same place at
            // every game start.
            EveryTurnIndicatorObject.transform.localPosition = EveryTurnIndicatorObject_Source_Position.localPosition;
            Animation2D.DoAnimate(EveryTurnIndicatorObject.transform, EveryTurnIndicatorObject_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 5.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

            DiceIndicatorObject.transform.localPosition = DiceIndicatorObject_Source_Position.localPosition;
            Animation2D.DoAnimate(DiceIndicatorObject.transform, DiceIndicatorObject_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 5.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

            PlayerTurnIndicatorObject.SetActive(true);
            PlayerTurnIndicatorObject.renderer.material = PauliCarMaterial;
            PlayerTurnIndicatorObject.transform.localPosition = PlayerTurnIndicator_Up_Position.localPosition;
            // Two moves are queued on the same transform. They differ in the fifth argument (1.30
            // and 4.30), and the two sounds below are scheduled 0.1 s after those values.
            Animation2D.DoAnimate(PlayerTurnIndicatorObject.transform, PlayerTurnIndicator_Middle_Position.localPosition, Animation2D.AnimationMode.Move, false, 1.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
            Animation2D.DoAnimate(PlayerTurnIndicatorObject.transform, PlayerTurnIndicator_Down_Position.localPosition, Animation2D.AnimationMode.Move, false, 4.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

        }
        else
        {
            EveryTurnIndicatorObject.transform.localPosition = EveryTurnIndicatorObject_Source_Position.localPosition;
            Animation2D.DoAnimate(EveryTurnIndicatorObject.transform, EveryTurnIndicatorObject_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 5.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

            DiceIndicatorObject.transform.localPosition = DiceIndicatorObject_Source_Position.localPosition;
            Animation2D.DoAnimate(DiceIndicatorObject.transform, DiceIndicatorObject_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 5.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

            PlayerTurnIndicatorObject.SetActive(true);
            if (is_Harry_Player_1)
            {
                PlayerTurnIndicatorObject.renderer.material = HarryCarMaterial;
            }
            else {
                PlayerTurnIndicatorObject.renderer.material = PauliCarMaterial;
            }
            PlayerTurnIndicatorObject.transform.localPosition = PlayerTurnIndicator_Up_Position.localPosition; 
            Animation2D.DoAnimate(PlayerTurnIndicatorObject.transform, PlayerTurnIndicator_Middle_Position.localPosition, Animation2D.AnimationMode.Move, false, 1.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
            Animation2D.DoAnimate(PlayerTurnIndicatorObject.transform, PlayerTurnIndicator_Down_Position.localPosition, Animation2D.AnimationMode.Move, false, 4.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

        }

        // Both sounds stay pending until they fire, so a CancelInvoke before 4.4 s removes them.
        Invoke("nextPlayerUpSound", 1.4f);
        Invoke("nextPlayerUpSound", 4.4f);

    }

    /// <summary>
    /// Harry's version: in single-player mode it always shows Harry's car material; in
    /// double-player mode it is identical to the Paulie version.
    /// </summary>
    void playerSelectionIndicatorWhenPlayingStarts_CalledByHarryCar()
    {
        if (Is_Game_in_SinglePlayerMode)
        {

            EveryTurnIndicatorObject.transform.localPosition = EveryTurnIndicatorObject_Source_Position.localPosition;
            Animation2D.DoAnimate(EveryTurnIndicatorObject.transform, EveryTurnIndicatorObject_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 5.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

            DiceIndicatorObject.transform.localPosition = DiceIndicatorObject_Source_Position.localPosition;
            Animation2D.DoAnimate(DiceIndicatorObject.transform, DiceIndicatorObject_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 5.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

            PlayerTurnIndicatorObject.SetActive(true);
            PlayerTurnIndicatorObject.renderer.material = HarryCarMaterial;
            PlayerTurnIndicatorObject.transform.localPosition = PlayerTurnIndicator_Up_Position.localPosition;
            Animation2D.DoAnimate(PlayerTurnIndicatorObject.transform, PlayerTurnIndicator_Middle_Position.localPosition, Animation2D.AnimationMode.Move, false, 1.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
            Animation2D.DoAnimate(PlayerTurnIndicatorObject.transform, PlayerTurnIndicator_Down_Position.localPosition, Animation2D.AnimationMode.Move, false, 4.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
            
        }
        else
        {
            EveryTurnIndicatorObject.transform.localPosition = EveryTurnIndicatorObject_Source_Position.localPosition;
            Animation2D.DoAnimate(EveryTurnIndicatorObject.transform, EveryTurnIndicatorObject_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 5.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

            DiceIndicatorObject.transform.localPosition = DiceIndicatorObject_Source_Position.localPosition;
            Animation2D.DoAnimate(DiceIndicatorObject.transform, DiceIndicatorObject_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 5.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

            PlayerTurnIndicatorObject.SetActive(true);
            if (is_Harry_Player_1)
            {
                PlayerTurnIndicatorObject.renderer.material = HarryCarMaterial;
            }
            else
            {
                PlayerTurnIndicatorObject.renderer.material = PauliCarMaterial;
            }
            PlayerTurnIndicatorObject.transform.localPosition = PlayerTurnIndicator_Up_Position.localPosition;
            Animation2D.DoAnimate(PlayerTurnIndicatorObject.transform, PlayerTurnIndicator_Middle_Position.localPosition, Animation2D.AnimationMode.Move, false, 1.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
            Animation2D.DoAnimate(PlayerTurnIndicatorObject.transform, PlayerTurnIndicator_Down_Position.localPosition, Animation2D.AnimationMode.Move, false, 4.30f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

        }

        Invoke("nextPlayerUpSound", 1.4f);
        Invoke("nextPlayerUpSound", 4.4f);
    }

    /// <summary>
    /// Invoked 1.2 s after the press that starts the game; setOffSecondaryCamera reverses it at
    /// level completion.
    /// </summary>
    void setOnSecondaryCamera()
    {
        SecondaryCamera.gameObject.SetActive(true);
    }

    void setOffSecondaryCamera()
    {
        SecondaryCamera.gameObject.SetActive(false);
    }




    /// <summary>
    /// Dice tap: cancels only the pending hint, leaving other scheduled calls running, hides the
    /// hint and starts the roll.
    /// </summary>
    void Action_Button_Character_RollDices()
    {
        CancelInvoke("setOnHintIndicatorAfterSomeTimeOfPlayStart");
        hintIndicastorObject_Around_Dice.SetActive(false);
        GenerateRendomNumberToDiceWithAnimation();
    }


    /// <summary>
    /// Player 1 picks the first of three bad cards. The guard ignores taps while a revealed card or
    /// its text is showing, so the panel takes one pick until checkFor_Bed_Card_Places_player_1
    /// hides both again.
    /// </summary>
    void Action_Button_Red_Card_1()
    {
        if (Bad_Card_text_1_2.gameObject.activeSelf || Bad_Card_ToBeShowned_Object.activeSelf)
        {
            return;
        }
        Bad_Card_text_1_2.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object.SetActive(false);
        // The revealed card is placed over slot 0's x and y, with a fixed z shared by every card
        // placement.
        Bad_Card_ToBeShowned_Object.transform.localPosition = new Vector3(badCardsPositions[0].localPosition.x, badCardsPositions[0].localPosition.y, -0.07477951f);


        Select_Rendom_Card_BAD_1();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Same as the first red card, but the card is placed over slot 1.
    /// </summary>
    void Action_Button_Red_Card_2()
    {
        if (Bad_Card_text_1_2.gameObject.activeSelf || Bad_Card_ToBeShowned_Object.activeSelf)
        {
            return;
        }
        Bad_Card_text_1_2.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object.SetActive(false);
        Bad_Card_ToBeShowned_Object.transform.localPosition = new Vector3(badCardsPositions[1].localPosition.x, badCardsPositions[1].localPosition.y, -0.07477951f);

        Select_Rendom_Card_BAD_1();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Same as the first red card, but the card is placed over slot 2.
    /// </summary>
    void Action_Button_Red_Card_3()
    {
        if (Bad_Card_text_1_2.gameObject.activeSelf || Bad_Card_ToBeShowned_Object.activeSelf)
        {
            return;
        }
        Bad_Card_text_1_2.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object.SetActive(false);
        Bad_Card_ToBeShowned_Object.transform.localPosition = new Vector3(badCardsPositions[2].localPosition.x, badCardsPositions[2].localPosition.y, -0.07477951f);

        Select_Rendom_Card_BAD_1();
        if (is_Sound_ON)
        {
            // This handler plays the selection sound through SoundPlayer.Play2DSound instead of
            // PlayAudioClipParent3D.
            SoundPlayer.Play2DSound(clip_CardSelection, 1.0f);
        }
    }

    /// <summary>
    /// Player 1's good-card picks follow the same guard and placement pattern as the red cards,
    /// using the good panel and Select_Rendom_Card_GOOD_1.
    /// </summary>
    void Action_Button_Green_Card_1_player_1()
    {
        if (Good_Card_text_1_2.gameObject.activeSelf || Good_Card_ToBeShowned_Object.activeSelf)
        {
            return;
        }
        Good_Card_text_1_2.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object.SetActive(false);
        Good_Card_ToBeShowned_Object.transform.localPosition = new Vector3(goodCardsPositions[0].localPosition.x, goodCardsPositions[0].localPosition.y, -0.07477951f);


        Select_Rendom_Card_GOOD_1();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }

    void Action_Button_Green_Card_2_player_1()
    {
        if (Good_Card_text_1_2.gameObject.activeSelf || Good_Card_ToBeShowned_Object.activeSelf)
        {
            return;
        }
        Good_Card_text_1_2.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object.SetActive(false);
        Good_Card_ToBeShowned_Object.transform.localPosition = new Vector3(goodCardsPositions[1].localPosition.x, goodCardsPositions[1].localPosition.y, -0.07477951f);

        Select_Rendom_Card_GOOD_1();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }


    void Action_Button_Green_Card_3_player_1()
    {
        if (Good_Card_text_1_2.gameObject.activeSelf || Good_Card_ToBeShowned_Object.activeSelf)
        {
            return;
        }
        Good_Card_text_1_2.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object.SetActive(false);
        Good_Card_ToBeShowned_Object.transform.localPosition = new Vector3(goodCardsPositions[2].localPosition.x, goodCardsPositions[2].localPosition.y, -0.07477951f);

        Select_Rendom_Card_GOOD_1();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }


    /// <summary>
    /// Player 2's picks take taps only in double-player mode; in single-player mode these colliders
    /// are off and Auto_Bad_CardSelectionFor_player_2 does the same placement with a random slot.
    /// </summary>
    void Action_Button_Red_Card_1_player_2()
    {
        if (Bad_Card_text_1_2_ForSecondPlayer.gameObject.activeSelf || Bad_Card_ToBeShowned_Object_ForSecondPlayer.activeSelf)
        {
            return;
        }
        Bad_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.transform.localPosition = new Vector3(badCardsPositions_ForSecondPlayer[0].localPosition.x, badCardsPositions_ForSecondPlayer[0].localPosition.y, -0.07477951f);


        Select_Rendom_Card_BAD_2();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }

    void Action_Button_Red_Card_2_player_2()
    {
        if (Bad_Card_text_1_2_ForSecondPlayer.gameObject.activeSelf || Bad_Card_ToBeShowned_Object_ForSecondPlayer.activeSelf)
        {
            return;
        }
        Bad_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.transform.localPosition = new Vector3(badCardsPositions_ForSecondPlayer[1].localPosition.x, badCardsPositions_ForSecondPlayer[1].localPosition.y, -0.07477951f);

        Select_Rendom_Card_BAD_2();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }

    void Action_Button_Red_Card_3_player_2()
    {
        if (Bad_Card_text_1_2_ForSecondPlayer.gameObject.activeSelf || Bad_Card_ToBeShowned_Object_ForSecondPlayer.activeSelf)
        {
            return;
        }
        Bad_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.transform.localPosition = new Vector3(badCardsPositions_ForSecondPlayer[2].localPosition.x, badCardsPositions_ForSecondPlayer[2].localPosition.y, -0.07477951f);

        Select_Rendom_Card_BAD_2();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Player 2's good-card picks mirror the red ones, using the good panel and
    /// Select_Rendom_Card_GOOD_2.
    /// </summary>
    void Action_Button_Green_Card_1_player_2()
    {
        if (Good_Card_text_1_2_ForSecondPlayer.gameObject.activeSelf || Good_Card_ToBeShowned_Object_ForSecondPlayer.activeSelf)
        {
            return;
        }
        Good_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.transform.localPosition = new Vector3(goodCardsPositions_ForSecondPlayer[0].localPosition.x, goodCardsPositions_ForSecondPlayer[0].localPosition.y, -0.07477951f);

        Select_Rendom_Card_GOOD_2();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }

    void Action_Button_Green_Card_2_player_2()
    {
        if (Good_Card_text_1_2_ForSecondPlayer.gameObject.activeSelf || Good_Card_ToBeShowned_Object_ForSecondPlayer.activeSelf)
        {
            return;
        }
        Good_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.transform.localPosition = new Vector3(goodCardsPositions_ForSecondPlayer[1].localPosition.x, goodCardsPositions_ForSecondPlayer[1].localPosition.y, -0.07477951f);

        Select_Rendom_Card_GOOD_2();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }


    void Action_Button_Green_Card_3_player_2()
    {
        if (Good_Card_text_1_2_ForSecondPlayer.gameObject.activeSelf || Good_Card_ToBeShowned_Object_ForSecondPlayer.activeSelf)
        {
            return;
        }
        Good_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.transform.localPosition = new Vector3(goodCardsPositions_ForSecondPlayer[2].localPosition.x, goodCardsPositions_ForSecondPlayer[2].localPosition.y, -0.07477951f);

        Select_Rendom_Card_GOOD_2();
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CardSelection, uiCamera, 1.0f);
        }
    }


    /// <summary>
    /// Starts a roll: resets the frame counter and the last face, disables the dice collider so a
    /// second tap cannot start a parallel chain, and schedules the first frame.
    /// </summary>
    public void GenerateRendomNumberToDiceWithAnimation()
    {
        animationCounter = 0;
        // Resetting to 0 means the first frame of a roll never shows face index 0, because
        // rendomValueLastValueExclusion rejects the last value.
        lastRandomGenerated = 0;

        DiceIndicatorObject.collider.enabled = false;

        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_Dice_Rolling, uiCamera, 1.0f);
        }

        // The collider stays disabled for the whole roll and movement; the end of the movement, a
        // card, or checkForPossibleMovements_N turns it back on.
        Invoke("diceAnimation", diceAnimationRate);
    }

    /// <summary>
    /// makeCamPerentByPlayer_1 and makeCamPerentByPlayer_2 attach the camera to a player's piece so
    /// it follows that piece's moves.
    /// </summary>
    void makeCamPerentByPlayer_1()
    {
        uiCamera.transform.parent = player_1_GameObject.transform;
    }

    void makeCamPerentByPlayer_2()
    {
        uiCamera.transform.parent = player_2_GameObject.transform;
    }


    /// <summary>
    /// The first assignment is replaced by the second at once, so the camera ends up under this
    /// object's parent.
    /// </summary>
    void RemoveCamPerent()
    {
        uiCamera.transform.parent = null;
        uiCamera.gameObject.transform.parent = transform.parent;
    }


    /// <summary>
    /// Zooms in on player 1's piece, slides the dice indicator from its destination back to its
    /// source, and begins stepping 1.2 s later.
    /// </summary>
    void callMovementForPlaye_1()
    {

        uiCamera.DoZoom(ZoomInSize, player_1_GameObject.transform.position, 1.0f);

        // The indicator is snapped to the destination first, so the return slide always starts
        // from there.
        DiceIndicatorObject.transform.localPosition = DiceIndicatorObject_Destination_Position.localPosition;
        Animation2D.DoAnimate(DiceIndicatorObject.transform, DiceIndicatorObject_Source_Position.localPosition, Animation2D.AnimationMode.Move, false, 0.20f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
       

        Invoke("movePawnWithAnimationPlayer1", 1.2f);
    }


    void callMovementForPlaye_2()
    {
        
        // Player 2's version targets player_2_GameObject and starts movePawnWithAnimationPlayer2.
        uiCamera.DoZoom(ZoomInSize, player_2_GameObject.transform.position, 1.0f);

        DiceIndicatorObject.transform.localPosition = DiceIndicatorObject_Destination_Position.localPosition;
        Animation2D.DoAnimate(DiceIndicatorObject.transform, DiceIndicatorObject_Source_Position.localPosition, Animation2D.AnimationMode.Move, false, 0.20f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
       

        Invoke("movePawnWithAnimationPlayer2", 1.2f);

    }

    /// <summary>
    /// Scheduled by diceAnimation just before the first step of a dice movement.
    /// </summary>
    void playMovementSound()
    {
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_CarPickUp, uiCamera, 1.0f);
        }
    }


    /// <summary>
    /// Called repeatedly by Invoke. The first 12 calls show a random face that differs from the one
    /// before and reschedule themselves; the 13th draws the real result, shows it, and hands over
    /// to the mover the counters choose. Example: Random.Range(0, 6) returns 3, so texture 3 is
    /// shown and DiceValueToBemoved becomes 4.
    /// </summary>
    void diceAnimation()
    {
        if (animationCounter == 12)
        {
            // The pickup sound is scheduled 2.5 s out, shortly before the first step, which begins
            // at 1.5 + 1.2 = 2.7 s.
            Invoke("playMovementSound", 2.5f);
            animationCounter = 0;
            // Range(0, 6) with int arguments excludes 6, giving face indexes 0 to 5; adding 1
            // turns that into 1 to 6 steps.
            int dicevalue = UnityEngine.Random.Range(0, 6);
            DiceMaterial.mainTexture = DiceTextures[dicevalue];
            DiceValueToBemoved = dicevalue + 1;

            // If the counters are equal, neither call is scheduled and the chain stops here.
            if (turn_Counter_Player_1 > turn_Counter_Player_2)
            {
                Invoke("callMovementForPlaye_1", 1.5f);
            }
            else if (turn_Counter_Player_1 < turn_Counter_Player_2)
            {
                Invoke("callMovementForPlaye_2", 1.5f);
            }
        }
        else if (animationCounter < 12)
        {
            // The counter goes up before the frame is shown, so the twelfth frame leaves it at 12
            // and the next call takes the result branch.
            animationCounter++;
            int dicevalue = rendomValueLastValueExclusion();
            DiceMaterial.mainTexture = DiceTextures[dicevalue];
            Invoke("diceAnimation", diceAnimationRate);

        }
    }

    /// <summary>
    /// Draws until the face differs from the last one shown, so consecutive frames always change.
    /// Each draw repeats the last value with chance 1/6, so the loop usually ends after one or two
    /// draws.
    /// </summary>
    int rendomValueLastValueExclusion()
    {
        int dicevalue;
        do
        {
            dicevalue = UnityEngine.Random.Range(0, 6);

        }
        while (lastRandomGenerated == dicevalue);

        lastRandomGenerated = dicevalue;
        return lastRandomGenerated;

    }

    /// <summary>
    /// Moves player 1's piece one board square per call and reschedules itself every 0.4 s until
    /// the steps run out or position 80 is reached. Forward steps go to counter + 1. Backward steps
    /// go to counter − 1 and stop early at position 1, dropping the steps that remain. Example: at
    /// 3 with a −5 card the piece goes 3, 2, 1, and the next call ends the movement with three
    /// steps unused.
    /// </summary>
    void movePawnWithAnimationPlayer1()
    {
        uiCamera.StopZoom();
        // The camera is parented to the moving piece on every call, so it follows the piece
        // through the step.
        uiCamera.transform.parent = player_1_GameObject.transform;

        // The dice stays hidden for the whole movement; the ending branches bring it back.
        DiceIndicatorObject.SetActive(false);

        // A step happens only while steps remain and the piece is not on 80; otherwise the else-if
        // branch ends the movement.
        if (DiceValueToBemoved > 0 && player_1_CurrentPosition_Counter!=80)
        {
            if (is_Player_1_MovementDirectional)
            {
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 1].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));                
                // The step sound comes 0.1 s after the step starts.
                Invoke("playStepSoundatEveryPlayerMove", 0.1f);

                player_1_CurrentPosition_Counter++;
                // Reaching 80 flips the direction, but the next call sees 80 and goes to the
                // ending branch without stepping.
                if (player_1_CurrentPosition_Counter == 80)
                {
                    is_Player_1_MovementDirectional = false;
                }

            }
            else {
                // A backward move that reaches position 1 ends the movement here.
                // checkForPossibleMovements_1 is not scheduled on this path, so only the
                // shared-square check below runs for this landing.
                if (player_1_CurrentPosition_Counter == 1)
                {
                    DiceValueToBemoved = 0;
                    is_Player_1_MovementDirectional = true;
                    checkForUpperLeftCornerCarToBedisplayed();
                    if (!is_MovemenetCalledFromCardSide_player_1)
                    {
                        // A dice movement passes the turn (1/0 becomes 0/1); a card movement
                        // leaves the counters as the card set them.
                        turn_Counter_Player_1--;
                        turn_Counter_Player_2++;
                    }
                    is_MovemenetCalledFromCardSide_player_1 = false;


                    // Stops the follow zoom and detaches the camera from the piece before zooming
                    // back out to the overview.
                    uiCamera.StopZoom();
                    uiCamera.transform.parent = null;
                    uiCamera.gameObject.transform.parent = transform.parent;


                    uiCamera.DoZoom(ZoomOutSize, uiCameraZoomOutPosition.position, 1.0f);



                    // In double-player mode the dice is tappable again at once; in single-player
                    // mode this branch leaves the collider as it was.
                    if (!Is_Game_in_SinglePlayerMode)
                    {
                        DiceIndicatorObject.collider.enabled = true;
                    }
                    DiceIndicatorObject.SetActive(true);
                    checkForOppontPositionByPlayer_1();

                    return;
                }
                // Backward step: the target is read before the counter goes down.
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 1].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter--;
                Invoke("playStepSoundatEveryPlayerMove", 0.1f);

            }



            // One step used. The next call, 0.4 s later, matches the 0.40 passed to each step's
            // animation.
            DiceValueToBemoved--;
            Invoke("movePawnWithAnimationPlayer1", 0.4f);
        }
        else if (DiceValueToBemoved == 0 || player_1_CurrentPosition_Counter==80)
        {
            // Position 80 ends the game. The trophy material follows which character player 1 is,
            // then levelComplitionProcess runs.
            if (player_1_CurrentPosition_Counter == 80)
            {
                Debug.Log("Congratulation Player one Finished First....... Game Over");
                if (is_Harry_Player_1)
                {
                    TrophyObjectRenderer.material = Harry_Trophy;
                }
                else
                {
                    TrophyObjectRenderer.material = Police_Trophy;
                }
                // The rest of this branch still runs after levelComplitionProcess returns. Its
                // Invoke is scheduled after that method's CancelInvoke, so
                // checkForPossibleMovements_1 still fires 1.2 s later.
                levelComplitionProcess();
            }
            // Every movement ends with the direction reset to forward, so a bad card's backward
            // direction lasts only for its own movement.
            is_Player_1_MovementDirectional = true;
            if (!is_MovemenetCalledFromCardSide_player_1)
            {
                turn_Counter_Player_1--;
                turn_Counter_Player_2++;
            }
            // Clearing the flag here means the next dice movement will pass the turn again.
            is_MovemenetCalledFromCardSide_player_1 = false;

            DiceIndicatorObject.SetActive(true);
            if (!Is_Game_in_SinglePlayerMode)
            {
                DiceIndicatorObject.collider.enabled = true;
            }

            // The camera is detached but not zoomed out on this path.
            uiCamera.StopZoom();
            uiCamera.transform.parent = null;
            uiCamera.gameObject.transform.parent = transform.parent;
            // Square effects are checked 1.2 s after the piece stops.
            Invoke("checkForPossibleMovements_1", 1.2f);
        }
    }

    /// <summary>
    /// Applies the effects of player 1's landing square in a fixed order: bad-card square,
    /// good-card square, jump square, then shared square. Each check reads the counter at the
    /// moment it runs, so a jump changes what the shared-square check compares. Example: landing on
    /// 4 jumps to 45; if player 2 is on 45, player 2 is then sent down to 4.
    /// </summary>
    void checkForPossibleMovements_1()
    {

        checkFor_Bed_Card_Places_player_1(player_1_CurrentPosition_Counter);
        checkFor_Good_Card_Places_player_1(player_1_CurrentPosition_Counter);
        checkFor_Red_Green_Arrow_By_Player_1();
        checkForOppontPositionByPlayer_1();

        // In single-player mode the dice is re-enabled here only on player 1's turn; on player 2's
        // turn it stays disabled.
        if (Is_Game_in_SinglePlayerMode)
        {
            if (turn_Counter_Player_1 > turn_Counter_Player_2)
            {
                DiceIndicatorObject.collider.enabled = true;
            }
        }
        // Restarts the AIAutometicTurnCheckTurn object now that the turn may have changed.
        checkForUpperLeftCornerCarToBedisplayed();
    }

    /// <summary>
    /// Player 2's stepping follows the same rules as movePawnWithAnimationPlayer1, using player 2's
    /// counter, direction and card flag. A dice movement here passes the turn back from player 2 to
    /// player 1.
    /// </summary>
    void movePawnWithAnimationPlayer2()
    {
        uiCamera.StopZoom();
        // The camera follows player 2's piece through each step.
        uiCamera.transform.parent = player_2_GameObject.transform;

        DiceIndicatorObject.SetActive(false);

        if (DiceValueToBemoved > 0 && player_2_CurrentPosition_Counter!=80)
        {
            if (is_Player_2_MovementDirectional)
            {
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 1].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                Invoke("playStepSoundatEveryPlayerMove", 0.1f);


                player_2_CurrentPosition_Counter++;
                if (player_2_CurrentPosition_Counter == 80)
                {
                    is_Player_2_MovementDirectional = false;
                }
            }
            else
            {
                // Backward stop at position 1 for player 2, ending the movement without scheduling
                // checkForPossibleMovements_2.
                if (player_2_CurrentPosition_Counter == 1)
                {
                    DiceValueToBemoved = 0;
                    is_Player_2_MovementDirectional = true;

                    checkForUpperLeftCornerCarToBedisplayed();
                    if (!is_MovemenetCalledFromCardSide_player_2)
                    {
                        turn_Counter_Player_2--;
                        turn_Counter_Player_1++;

                    }
                    is_MovemenetCalledFromCardSide_player_2 = false;

                    DiceIndicatorObject.SetActive(true);
                    // Unlike player 1's stop-at-1 branch, this one enables the dice collider in
                    // both modes.
                    DiceIndicatorObject.collider.enabled = true;


                    uiCamera.StopZoom();
                    uiCamera.transform.parent = null;
                    uiCamera.gameObject.transform.parent = transform.parent;

                    uiCamera.DoZoom(ZoomOutSize, uiCameraZoomOutPosition.position, 1.0f);

                    // Only the shared-square check runs for a landing at position 1.
                    checkForOppontPositionByPlayer_2();

                    return;
                }
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 1].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter--;
                Invoke("playStepSoundatEveryPlayerMove", 0.1f);

            }

            DiceValueToBemoved--;
            Invoke("movePawnWithAnimationPlayer2", 0.4f);

        }
        else if (DiceValueToBemoved == 0 || player_2_CurrentPosition_Counter==80)
        {
            // Player 2 reaching 80 shows the trophy of whichever character is not player 1.
            if (player_2_CurrentPosition_Counter == 80)
            {
                Debug.Log("Congratulation Player Two Finished First....... Game Over");

                if (is_Harry_Player_1)
                {
                    TrophyObjectRenderer.material = Police_Trophy;
                }
                else {
                    TrophyObjectRenderer.material = Harry_Trophy;
                }

                levelComplitionProcess();
            }
            is_Player_2_MovementDirectional = true;
            if (!is_MovemenetCalledFromCardSide_player_2)
            {
               
                // A dice movement by player 2 gives the turn to player 1 (0/1 becomes 1/0).
                turn_Counter_Player_2--;
                turn_Counter_Player_1++;
            }
            is_MovemenetCalledFromCardSide_player_2 = false;
            DiceIndicatorObject.SetActive(true);
            if (!Is_Game_in_SinglePlayerMode)
            {
                DiceIndicatorObject.collider.enabled = true;
            }

            uiCamera.StopZoom();
            uiCamera.transform.parent = null;
            uiCamera.gameObject.transform.parent = transform.parent;

            // Player 2's square effects are checked 1.2 s after the piece stops, as for player 1.
            Invoke("checkForPossibleMovements_2", 1.2f);
        }
    }


    /// <summary>
    /// Runs player 2's square checks in the same order as checkForPossibleMovements_1, then
    /// re-enables the dice in single-player mode only if the counters now give player 1 the turn.
    /// </summary>
    void checkForPossibleMovements_2()
    {

        checkFor_Bed_Card_Places_player_2(player_2_CurrentPosition_Counter);
        checkFor_Good_Card_Places_player_2(player_2_CurrentPosition_Counter);
        checkFor_Red_Green_Arrow_By_Player_2();
        checkForOppontPositionByPlayer_2();

        if (Is_Game_in_SinglePlayerMode)
        {
            if (turn_Counter_Player_1 > turn_Counter_Player_2)
            {
                DiceIndicatorObject.collider.enabled = true;
            }
        }
        checkForUpperLeftCornerCarToBedisplayed();
    }

    //   Checking For Bed Cards
    //===================================================
    void checkFor_Bed_Card_Places_player_1(int place_Number_Counter)
    {
        // The panel is reset to the source position on every call, even when the square is not a
        // bad-card square. The switch lists the bad-card squares 2, 12, 24, 32, 46, 50, 58, 64, 70
        // and 78; any other position returns here.
        BadCardsPerent_Obj.transform.position = Cards_Source_Position.position;
        switch (place_Number_Counter)
        {
            case 2: break;
            case 12: break;
            case 24: break;
            case 32: break;
            case 46: break;
            case 50: break;
            case 58: break;
            case 64: break;
            case 70: break;
            case 78: break;

            default: return;
        }




        // The dice is hidden and untappable while a card is chosen. Either the Select_Rendom_Card_
        // methods or the end of the card movement bring it back.
        DiceIndicatorObject.SetActive(false);
        DiceIndicatorObject.collider.enabled = false;

        // Hiding the revealed card and its text re-arms the guard in the card tap handlers.
        Bad_Card_text_1_2.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object.SetActive(false);
        BadCardsPerent_Obj.SetActive(true);
        // Slides the panel from the source to the destination position.
        Animation2D.DoAnimate(BadCardsPerent_Obj.transform, Cards_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 0, CardsAnimationCurve, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_BadCards, uiCamera, 1.0f);
        }
    }

    //===================== Player 1 Good Card  places ======================
    void checkFor_Good_Card_Places_player_1(int place_Number_Counter)
    {
        // The good-card squares are 8, 18, 26, 38, 52, 56, 62 and 72. None of them is on the
        // bad-card list, so at most one panel opens per landing.
        GoodCardsPerent_Obj.transform.position = Cards_Source_Position.position;
        switch (place_Number_Counter)
        {

            case 8: break;
            case 18: break;
            case 26:  break;
            case 38:  break;
            case 52: break;
            case 56: break;
            case 62: break;
            case 72: break;
            default: return;
        }

        DiceIndicatorObject.SetActive(false);
        DiceIndicatorObject.collider.enabled = false;

        Good_Card_text_1_2.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object.SetActive(false);
        GoodCardsPerent_Obj.SetActive(true);
        Animation2D.DoAnimate(GoodCardsPerent_Obj.transform, Cards_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 0, CardsAnimationCurve, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_GoodCards, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Player 2's bad-card check. In single-player mode it also schedules
    /// Auto_Bad_CardSelectionFor_player_2 for 1.8 s after the panel opens.
    /// </summary>
    void checkFor_Bed_Card_Places_player_2(int place_Number_Counter)
    {
        BadCardsPerent_Obj_ForSecondPlayer.transform.position = Cards_Source_Position.position;
        switch (place_Number_Counter)
        {
            case 2: break;
            case 12: break;
            case 24: break;
            case 32: break;
            case 46: break;
            case 50: break;
            case 58: break;
            case 64: break;
            case 70: break;
            case 78: break;

            default: return;
        }

        DiceIndicatorObject.collider.enabled = false;
        DiceIndicatorObject.SetActive(false);

        Bad_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        BadCardsPerent_Obj_ForSecondPlayer.SetActive(true);
        Animation2D.DoAnimate(BadCardsPerent_Obj_ForSecondPlayer.transform, Cards_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 0, CardsAnimationCurve, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));

        if (Is_Game_in_SinglePlayerMode)
        {
            // In double-player mode nothing is scheduled; the pick waits for a tap on one of
            // player 2's card colliders.
            Invoke("Auto_Bad_CardSelectionFor_player_2", 1.8f);
        }
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_BadCards, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Picks one of the three slots at random (Range(0, 3) gives 0 to 2) and reveals a card there,
    /// as a tap on player 2's panel would, but without the selection sound.
    /// </summary>
    void Auto_Bad_CardSelectionFor_player_2()
    {
        int cardSelector = UnityEngine.Random.Range(0, 3);
        Bad_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.transform.localPosition = new Vector3(badCardsPositions_ForSecondPlayer[cardSelector].localPosition.x, badCardsPositions_ForSecondPlayer[cardSelector].localPosition.y, -0.07477951f);
        Select_Rendom_Card_BAD_2();
    }

    //===================Player 2 Good Card  Places Condition ==================
    void checkFor_Good_Card_Places_player_2(int place_Number_Counter)
    {
        // Player 2's good-card check: same squares and steps as player 1's, plus the automatic
        // pick 1.8 s later in single-player mode.
        GoodCardsPerent_Obj_ForSecondPlayer.transform.position = Cards_Source_Position.position;

        switch (place_Number_Counter)
        {

            case 8: break;
            case 18: break;
            case 26:  break;
            case 38:  break;
            case 52: break;
            case 56: break;
            case 62: break;
            case 72: break;
            default: return;
        }

        DiceIndicatorObject.collider.enabled = false;
        DiceIndicatorObject.SetActive(false);

        Good_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        GoodCardsPerent_Obj_ForSecondPlayer.SetActive(true);
        Animation2D.DoAnimate(GoodCardsPerent_Obj_ForSecondPlayer.transform, Cards_Destination_Position.localPosition, Animation2D.AnimationMode.Move, false, 0, CardsAnimationCurve, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
        if (Is_Game_in_SinglePlayerMode)
        {
            Invoke("Auto_Good_CardSelectionFor_player_2", 1.8f);
        }
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_GoodCards, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Good-card counterpart of Auto_Bad_CardSelectionFor_player_2: a random slot from 0 to 2, then
    /// Select_Rendom_Card_GOOD_2.
    /// </summary>
    void Auto_Good_CardSelectionFor_player_2()
    {
        int cardSelector = UnityEngine.Random.Range(0, 3);
        Good_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(false);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.transform.localPosition = new Vector3(goodCardsPositions_ForSecondPlayer[cardSelector].localPosition.x, goodCardsPositions_ForSecondPlayer[cardSelector].localPosition.y, -0.07477951f);
        Select_Rendom_Card_GOOD_2();
    }

    //======================  For  Player 1 Card  RANDOM SELECTION AND ALTERNATE WORK ==================
    void Select_Rendom_Card_BAD_1()
    {
        // Draws one of four bad-card kinds, 0 to 3, for player 1. Kinds 0 and 1 move back 1 to 6
        // steps, kind 2 takes the red-star drop, and kind 3 passes a turn to player 2.
        int random_Card_Selector = UnityEngine.Random.Range(0, 4);
        Bad_Card_ToBeShowned_Object.renderer.material = BadCardMAterials[random_Card_Selector];
        Bad_Card_ToBeShowned_Object.SetActive(true);
        switch (random_Card_Selector)
        {
            case 0:
                int temp_Cardrendomizer = UnityEngine.Random.Range(1, 7);
                // The text shows the step count; for example, 4 steps back reads "-4".
                Bad_Card_text_1_2.text = "<color=black>-" + temp_Cardrendomizer + "</color>";
                Bad_Card_text_1_2.gameObject.SetActive(true);
                DiceValueToBemoved = temp_Cardrendomizer;
                // The backward direction and the card flag make the coming movement step down and
                // leave the turn counters unchanged when it ends.
                is_Player_1_MovementDirectional = false;

                is_MovemenetCalledFromCardSide_player_1 = true;
                // The AIAutometicTurnCheckTurn object stays off for the whole card movement.
                checkForUpperLeftCornerCarToBedisplayed_DuringCardMove();

                // doZoomToPlayerOne waits a further 1.2 s, so the card's steps begin about 3.3 s
                // after the pick.
                Invoke("doZoomToPlayerOne", 2.1f);

                break;
            case 1:
                temp_Cardrendomizer = UnityEngine.Random.Range(1, 7);
                Bad_Card_text_1_2.text = "<color=black>-" + temp_Cardrendomizer + "</color>";
                Bad_Card_text_1_2.gameObject.SetActive(true);
                DiceValueToBemoved = temp_Cardrendomizer;

                is_Player_1_MovementDirectional = false;
                is_MovemenetCalledFromCardSide_player_1 = true;

                checkForUpperLeftCornerCarToBedisplayed_DuringCardMove();

                Invoke("doZoomToPlayerOne", 2.1f);

                break;
            case 2:
                // The dice becomes tappable here only in single-player mode and only on player 1's
                // turn.
                if (Is_Game_in_SinglePlayerMode && turn_Counter_Player_1 > turn_Counter_Player_2)
                {
                    DiceIndicatorObject.collider.enabled = true;
                }
                movePlayer_1_from_Outer_To_Inner_Circle_AtTimeOfRedStar();
                // Kinds 2 and 3 move nothing step by step, so the dice is brought back on its own
                // after 3.0 s.
                Invoke("activateDiceObject", 3.0f);
                break;
            case 3:
                // Example: after player 1's dice move the counters are 0/1, and this makes them
                // −1/2. Player 2's next move turns that into 0/1, which is still player 2's turn,
                // so player 2 rolls twice in a row.
                turn_Counter_Player_1--;
                turn_Counter_Player_2++;
                if (Is_Game_in_SinglePlayerMode)
                {
                    if (turn_Counter_Player_1 > turn_Counter_Player_2)
                    {
                        DiceIndicatorObject.collider.enabled = true;
                    }
                }

                Invoke("activateDiceObject", 3.0f);

                break;
        }
        // In double-player mode the dice is tappable as soon as a card is picked, whatever its
        // kind.
        if (!Is_Game_in_SinglePlayerMode)
        {
            DiceIndicatorObject.collider.enabled = true;
        }
        // Sends the panel back to the source position; it is hidden at 2.85 s.
        Animation2D.DoAnimate(BadCardsPerent_Obj.transform, Cards_Source_Position.localPosition, Animation2D.AnimationMode.Move, false, 2.0f, CardsAnimationCurve, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
        Invoke("setOfBedCards_afterSomeTimeOfselection", 2.85f);

    }

    /// <summary>
    /// Scheduled 3.0 s after a kind 2 or kind 3 card.
    /// </summary>
    void activateDiceObject()
    {
        DiceIndicatorObject.SetActive(true);
    }

    /// <summary>
    /// Schedules the first card step 1.2 s later.
    /// </summary>
    void doZoomToPlayerOne()
    {
        Invoke("movePawnWithAnimationPlayer1", 1.2f);
    }

    void setOfBedCards_afterSomeTimeOfselection()
    {
        BadCardsPerent_Obj.SetActive(false);
    }





    /// <summary>
    /// Good-card counterpart for player 1. Kinds 0 and 1 move forward 1 to 6 steps, kind 2 takes
    /// the green-star climb, and kind 3 gives player 1 another turn.
    /// </summary>
    void Select_Rendom_Card_GOOD_1()
    {
        int random_Card_Selector = UnityEngine.Random.Range(0, 4);
        Good_Card_ToBeShowned_Object.renderer.material = GoodCardMAterials[random_Card_Selector];
        Good_Card_ToBeShowned_Object.SetActive(true);
        switch (random_Card_Selector)
        {
            case 0:
                int temp_Cardrendomizer = UnityEngine.Random.Range(1, 7);
                // The text shows the step count with a plus sign; for example, 3 steps forward
                // reads "+3".
                Good_Card_text_1_2.text = "<color=black>+" + temp_Cardrendomizer + "</color>";
                Good_Card_text_1_2.gameObject.SetActive(true);
                DiceValueToBemoved = temp_Cardrendomizer;

                // Forward direction with the card flag: the movement steps up and does not pass
                // the turn.
                is_Player_1_MovementDirectional = true;
                is_MovemenetCalledFromCardSide_player_1 = true;

                checkForUpperLeftCornerCarToBedisplayed_DuringCardMove();

                Invoke("doZoomToPlayerOne", 2.1f);

                break;
            case 1:
                temp_Cardrendomizer = UnityEngine.Random.Range(1, 7);
                Good_Card_text_1_2.text = "<color=black>+" + temp_Cardrendomizer + "</color>";
                Good_Card_text_1_2.gameObject.SetActive(true);
                DiceValueToBemoved = temp_Cardrendomizer;

                is_Player_1_MovementDirectional = true;
                is_MovemenetCalledFromCardSide_player_1 = true;

                checkForUpperLeftCornerCarToBedisplayed_DuringCardMove();

                Invoke("doZoomToPlayerOne", 2.1f);

                break;
            case 2:
                if (Is_Game_in_SinglePlayerMode && turn_Counter_Player_1 > turn_Counter_Player_2)
                {
                    DiceIndicatorObject.collider.enabled = true;
                }
                movePlayer_1_from_Inner_To_Outer_Circle_AtTimeOfGreenStar();
                Invoke("activateDiceObject", 3.0f);

                break;
            case 3:
                // Example: starting from 0/1 after player 1's dice move, this gives 1/0, so player
                // 1 rolls again.
                turn_Counter_Player_1++;
                turn_Counter_Player_2--;
                if (Is_Game_in_SinglePlayerMode)
                {
                    if (turn_Counter_Player_1 > turn_Counter_Player_2)
                    {
                        DiceIndicatorObject.collider.enabled = true;
                    }
                }
                // The AIAutometicTurnCheckTurn object is restarted because the turn has just
                // changed.
                checkForUpperLeftCornerCarToBedisplayed();

                Invoke("activateDiceObject", 3.0f);

                break;
        }
        if (!Is_Game_in_SinglePlayerMode)
        {
            DiceIndicatorObject.collider.enabled = true;
        }
        Animation2D.DoAnimate(GoodCardsPerent_Obj.transform, Cards_Source_Position.localPosition, Animation2D.AnimationMode.Move, false, 2.0f, CardsAnimationCurve, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
        Invoke("setOfGoodCards_afterSomeTimeOfselection_Player_1", 2.85f);
    }


    /// <summary>
    /// Hides player 1's good-card panel 2.85 s after a pick.
    /// </summary>
    void setOfGoodCards_afterSomeTimeOfselection_Player_1()
    {
        GoodCardsPerent_Obj.SetActive(false);
    }





    //===========================================================================================================


    void Select_Rendom_Card_BAD_2()
    {
        // Player 2's bad-card draw: the same four kinds as Select_Rendom_Card_BAD_1, applied to
        // player 2's counter, direction and flag.
        int random_Card_Selector = UnityEngine.Random.Range(0, 4);
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.renderer.material = BadCardMAterials[random_Card_Selector];
        Bad_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(true);
        switch (random_Card_Selector)
        {
            case 0:
                int temp_Cardrendomizer = UnityEngine.Random.Range(1, 7);
                Bad_Card_text_1_2_ForSecondPlayer.text = "<color=black>-" + temp_Cardrendomizer + "</color>";
                Bad_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(true);
                DiceValueToBemoved = temp_Cardrendomizer;
                is_Player_2_MovementDirectional = false;

                is_MovemenetCalledFromCardSide_player_2 = true;
                checkForUpperLeftCornerCarToBedisplayed_DuringCardMove();

                // Player 2's card steps begin after doZoomToPlayerTwo's extra 1.2 s.
                Invoke("doZoomToPlayerTwo", 2.1f);

                break;
            case 1:
                temp_Cardrendomizer = UnityEngine.Random.Range(1, 7);
                Bad_Card_text_1_2_ForSecondPlayer.text = "<color=black>-" + temp_Cardrendomizer + "</color>";
                Bad_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(true);
                DiceValueToBemoved = temp_Cardrendomizer;
                is_Player_2_MovementDirectional = false;
                is_MovemenetCalledFromCardSide_player_2 = true;

                checkForUpperLeftCornerCarToBedisplayed_DuringCardMove();

                Invoke("doZoomToPlayerTwo", 2.1f);

                break;
            case 2:
                movePlayer_2_from_Outer_To_Inner_Circle_AtTimeOfRedStar();
                // Here the single-player collider is enabled without the turn test used in player
                // 1's kind 2 case.
                if (Is_Game_in_SinglePlayerMode)
                {
                    DiceIndicatorObject.collider.enabled = true;
                }

                Invoke("activateDiceObject", 3.0f);

                break;
            case 3:
                // Gives player 1 the extra turn, the reverse of player 1's kind 3 card.
                turn_Counter_Player_2--;
                turn_Counter_Player_1++;
                if (Is_Game_in_SinglePlayerMode)
                {
                    if (turn_Counter_Player_1 > turn_Counter_Player_2)
                    {
                        DiceIndicatorObject.collider.enabled = true;
                    }
                }

                Invoke("activateDiceObject", 3.0f);

                break;
        }
        if (!Is_Game_in_SinglePlayerMode)
        {
            DiceIndicatorObject.collider.enabled = true;
        }
        Animation2D.DoAnimate(BadCardsPerent_Obj_ForSecondPlayer.transform, Cards_Source_Position.localPosition, Animation2D.AnimationMode.Move, false, 2.0f, CardsAnimationCurve, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
        Invoke("setOfBedCards_player_2_afterSomeTimeOfselection", 2.85f);
    }

    /// <summary>
    /// Hides player 2's bad-card panel 2.85 s after a pick.
    /// </summary>
    void setOfBedCards_player_2_afterSomeTimeOfselection()
    {
        BadCardsPerent_Obj_ForSecondPlayer.SetActive(false);
    }

    /// <summary>
    /// Schedules player 2's first card step 1.2 s later.
    /// </summary>
    void doZoomToPlayerTwo()
    {
        Invoke("movePawnWithAnimationPlayer2", 1.2f);
    }

    /// <summary>
    /// Player 2's good-card draw: forward 1 to 6 steps, the green-star climb, or an extra turn for
    /// player 2.
    /// </summary>
    void Select_Rendom_Card_GOOD_2()
    {
        int random_Card_Selector = UnityEngine.Random.Range(0, 4);
        Good_Card_ToBeShowned_Object_ForSecondPlayer.renderer.material = GoodCardMAterials[random_Card_Selector];
        Good_Card_ToBeShowned_Object_ForSecondPlayer.SetActive(true);
        switch (random_Card_Selector)
        {
            case 0:
                int temp_Cardrendomizer = UnityEngine.Random.Range(1, 7);
                Good_Card_text_1_2_ForSecondPlayer.text = "<color=black>+" + temp_Cardrendomizer + "</color>";
                Good_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(true);
                DiceValueToBemoved = temp_Cardrendomizer;

                is_Player_2_MovementDirectional = true;
                is_MovemenetCalledFromCardSide_player_2 = true;
                checkForUpperLeftCornerCarToBedisplayed_DuringCardMove();

                Invoke("doZoomToPlayerTwo", 2.1f);

                break;
            case 1:
                temp_Cardrendomizer = UnityEngine.Random.Range(1, 7);
                Good_Card_text_1_2_ForSecondPlayer.text = "<color=black>+" + temp_Cardrendomizer + "</color>";
                Good_Card_text_1_2_ForSecondPlayer.gameObject.SetActive(true);
                DiceValueToBemoved = temp_Cardrendomizer;

                is_Player_2_MovementDirectional = true;
                is_MovemenetCalledFromCardSide_player_2 = true;
                checkForUpperLeftCornerCarToBedisplayed_DuringCardMove();

                Invoke("doZoomToPlayerTwo", 2.1f);

                break;
            case 2:
                movePlayer_2_from_Inner_To_Outer_Circle_AtTimeOfGreenStar();
                if (Is_Game_in_SinglePlayerMode)
                {
                    DiceIndicatorObject.collider.enabled = true;
                }

                Invoke("activateDiceObject", 3.0f);

                break;
            case 3:
                // Example: from 1/0 after player 2's dice move this gives −1/2... wait, from 1/0
                // it gives 0/1, so player 2 rolls again.
                turn_Counter_Player_2++;
                turn_Counter_Player_1--;
                if (Is_Game_in_SinglePlayerMode)
                {
                    if (turn_Counter_Player_1 > turn_Counter_Player_2)
                    {
                        DiceIndicatorObject.collider.enabled = true;
                    }
                }
                checkForUpperLeftCornerCarToBedisplayed();

                Invoke("activateDiceObject", 3.0f);

                break;
        }
        if (!Is_Game_in_SinglePlayerMode)
        {
            DiceIndicatorObject.collider.enabled = true;
        }
        Animation2D.DoAnimate(GoodCardsPerent_Obj_ForSecondPlayer.transform, Cards_Source_Position.localPosition, Animation2D.AnimationMode.Move, false, 2.0f, CardsAnimationCurve, 0.8f, new Vector3(1.0f, 1.0f, 0.0f));
        Invoke("setOfGoodCards_player_2_afterSomeTimeOfselection", 2.85f);
    }



    /// <summary>
    /// Hides player 2's good-card panel 2.85 s after a pick.
    /// </summary>
    void setOfGoodCards_player_2_afterSomeTimeOfselection()
    {
        GoodCardsPerent_Obj_ForSecondPlayer.SetActive(false);
    }


    //----------------Player one Card  Movement
    void movePlayer_1_from_Outer_To_Inner_Circle_AtTimeOfRedStar()
    {
        // Red-star effect for player 1. Only from positions 46, 50, 58, 64, 70 and 78 does the
        // piece drop 41 squares (for example, 58 goes to 17), followed by a shared-square check at
        // the new position. From the other bad-card squares (2, 12, 24 and 32) nothing happens.
        switch (player_1_CurrentPosition_Counter)
        {
            case 46:
                // The target is read at counter − 41 before the counter itself changes.
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_1();
                break;
            case 50:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_1();
                break;
            case 58:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_1();
                break;
            case 64:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_1();
                break;
            case 70:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_1();
                break;
            case 78:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }

                checkForOppontPositionByPlayer_1();
                break;

        }
    }
    //----------------Player one Card  Movement
    void movePlayer_1_from_Inner_To_Outer_Circle_AtTimeOfGreenStar()
    {
        // Green-star effect for player 1. Only from 8, 18, 26 and 38 does the piece climb 41
        // squares (for example, 26 goes to 67); the good-card squares 52, 56, 62 and 72 give no
        // climb. Unlike the red-star drop, no shared-square check follows.
        switch (player_1_CurrentPosition_Counter)
        {
            case 8:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 18:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 26:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 38:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;

        }
    }

    //----------------Player two Card  Movement
    void movePlayer_2_from_Outer_To_Inner_Circle_AtTimeOfRedStar()
    {
        // Player 2's red-star drop: the same squares and the same 41-square offset, followed by
        // player 2's shared-square check.
        switch (player_2_CurrentPosition_Counter)
        {
            case 46:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;

                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_2();
                break;
            case 50:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_2();
                break;
            case 58:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_2();
                break;
            case 64:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_2();
                break;
            case 70:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_2();
                break;
            case 78:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                checkForOppontPositionByPlayer_2();
                break;

        }
    }
    //----------------Player two Card  Movement
    void movePlayer_2_from_Inner_To_Outer_Circle_AtTimeOfGreenStar()
    {
        // Player 2's green-star climb: the same squares and offset, with no shared-square check.
        switch (player_2_CurrentPosition_Counter)
        {
            case 8:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 18:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 26:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 38:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;

        }
    }

    //=================================================================================
    //=======================For opponent Player 1=====================================
    void checkForOppontPositionByPlayer_1()
    {
        // Runs when player 1's piece shares a square with player 2's. In the 1 to 39 range player
        // 1's piece climbs 41; in the 41 to 80 range player 2's piece drops 41. Positions 0 and 40
        // trigger nothing, so both pieces can sit at the start together. Example: both on 10 sends
        // player 1 to 51; both on 50 sends player 2 to 9.
        if (player_1_CurrentPosition_Counter == player_2_CurrentPosition_Counter)
        {
            if (player_1_CurrentPosition_Counter <= 39 && player_1_CurrentPosition_Counter >= 1)
            {
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                if (player_1_CurrentPosition_Counter == 39)
                {
                    if (is_Harry_Player_1)
                    {
                        TrophyObjectRenderer.material = Harry_Trophy;
                    }
                    else
                    {
                        TrophyObjectRenderer.material = Police_Trophy;
                    }
                    levelComplitionProcess();
                }
            }
            else if (player_1_CurrentPosition_Counter >= 41 && player_1_CurrentPosition_Counter <= 80)
            {
                // Here it is the other player's piece that moves, with its own counter used for
                // the target.
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
            }


        }
    }
    //==========================For opponent Player 2===================================
    void checkForOppontPositionByPlayer_2()
    {
        // Player 2's version: the roles are swapped, so player 2 climbs in the low range and
        // player 1 drops in the high range.
        if (player_2_CurrentPosition_Counter == player_1_CurrentPosition_Counter)
        {
            if (player_2_CurrentPosition_Counter <= 39 && player_2_CurrentPosition_Counter >= 1)
            {
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                if (player_2_CurrentPosition_Counter == 39)
                {
                    if (is_Harry_Player_1)
                    {
                        TrophyObjectRenderer.material = Police_Trophy;
                    }
                    else {
                        TrophyObjectRenderer.material = Harry_Trophy;
                    }
                    levelComplitionProcess();
                }
            }
            else if (player_2_CurrentPosition_Counter >= 41 && player_2_CurrentPosition_Counter <= 80)
            {
                // Player 1's piece is sent down 41, for example from 63 to 22.
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
            }

        }

    }
    //========================================================================
    //----------------Player one Red Green Arrow
    void checkFor_Red_Green_Arrow_By_Player_1()
    {
        // Jump squares for player 1. From 4, 16, 22, 28 and 36 the piece climbs 41 (for example,
        // 22 goes to 63); from 48, 54, 60, 66 and 74 it drops 41 (for example, 60 goes to 19).
        // None of these squares is a card square, so a landing opens a card panel or jumps, never
        // both.
        switch (player_1_CurrentPosition_Counter)
        {
            case 4:
                // Player 1's climbs play clip_SlidDown, while player 2's climbs play clip_SlidUp.
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 16:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 22:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 28:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 36:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 48:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 54:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 60:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 66:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 74:
                Animation2D.DoAnimate(player_1_GameObject.transform, SetpPositionTransform[player_1_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_1_CurrentPosition_Counter = player_1_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;

        }
    }
    //-----------------Player Two Red Green Arrow
    void checkFor_Red_Green_Arrow_By_Player_2()
    {
        // Player 2's jump squares: the same positions and offsets as player 1's.
        switch (player_2_CurrentPosition_Counter)
        {
            case 4:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 16:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 22:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 28:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 36:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter + 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter + 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidUp, uiCamera, 1.0f);
                }
                break;
            case 48:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 54:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 60:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 66:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;
            case 74:
                Animation2D.DoAnimate(player_2_GameObject.transform, SetpPositionTransform[player_2_CurrentPosition_Counter - 41].localPosition, Animation2D.AnimationMode.Move, false, 0, MovementAnimationCurve, 0.40f, new Vector3(1.0f, 1.0f, 1.0f));
                player_2_CurrentPosition_Counter = player_2_CurrentPosition_Counter - 41;
                if (is_Sound_ON)
                {
                    PlayAudioClipParent3D(clip_SlidDown, uiCamera, 1.0f);
                }
                break;

        }
    }



    /// <summary>
    /// Ends the game. It plays the celebration sounds, marks the game as not started, detaches the
    /// camera and cancels every pending Invoke, then returns input to uiCamera. It schedules its
    /// own follow-ups: fireworks at 0.3 s, zoom-out at 0.5 s and hiding the dice at 1.1 s, while
    /// the camera heads for the completion-screen position.
    /// </summary>
    void levelComplitionProcess()
    {

        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_FireWork, uiCamera, 1.0f);
            PlayAudioClipParent3D(clip_yeahChield, uiCamera, 1.0f);
        }

        // The shared static flag goes back to false, as it is in Start.
        AIAutometicTurnCheckTurn.is_game_Start = false;

        uiCamera.transform.parent = null;

        uiCamera.StopZoom();
        // This must come before the Invokes below; placed after them, it would cancel the
        // fireworks, the zoom-out and the dice hiding as well.
        CancelInvoke();
       

        // Input leaves the secondary camera because that camera is switched off on the next line.
        PocessINPUT_Camera = uiCamera;
        setOffSecondaryCamera();
        Animation2D.DoAnimate(EveryTurnIndicatorObject.transform, EveryTurnIndicatorObject_Source_Position.localPosition, Animation2D.AnimationMode.Move, false,0, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));

        Invoke("setOffDiceObject", 1.1f);
        Invoke("zoomoutAtLevelComplition", 0.5f);

        temp_FireWork_Counter = 0;
        // The counter is reset before the first firework call, so each finish lights all eight
        // again.
        Invoke("FireWorkAtLevelComplition", 0.3f);

        Animation2D.DoAnimate(DiceIndicatorObject.transform, DiceIndicatorObject_Source_Position.localPosition, Animation2D.AnimationMode.Move, false, 0.0f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
        // The camera move to the completion screen passes 5.0 in the argument slot that the other
        // moves here set to 0.
        Animation2D.DoAnimate(uiCamera.transform, MainCameraAtGameCompletionScreenPosition.position, Animation2D.AnimationMode.Move, false, 5.0f, CameraTransectionEffectCurve, 1.0f, new Vector3(1.0f, 1.0f, 1.0f));
    }

    void setOffDiceObject()
    {
        DiceIndicatorObject.SetActive(false);
    }

    void RemoveZoomElementFromUiCamera()
    {
        uiCamera.StopZoom();
    }

    /// <summary>
    /// Scheduled 0.5 s into level completion, using the same target as every other zoom-out.
    /// </summary>
    void zoomoutAtLevelComplition()
    {
        uiCamera.DoZoom(ZoomOutSize, uiCameraZoomOutPosition.position, 1);
    }



    /// <summary>
    /// Lights one firework per call at 0.3 s intervals for indexes 0 to 7. On the ninth call it
    /// turns them all off and, only if player 1 finished on 80, shows the star score screen with
    /// 15. Example: started 0.3 s after completion, the last firework lights at 2.4 s and the
    /// cleanup runs at 2.7 s.
    /// </summary>
    void FireWorkAtLevelComplition()
    {
        if (temp_FireWork_Counter < 8)
        {
            FireWorkParticle[temp_FireWork_Counter].SetActive(true);
            Invoke("FireWorkAtLevelComplition", 0.3f);
            temp_FireWork_Counter++;
        }
        else
        {
            // The cleanup loops over the whole array, while Start's reset covers only indexes 0 to
            // 7.
            for (int i = 0; i < FireWorkParticle.Length; i++)
            {
                FireWorkParticle[i].SetActive(false);
            }
			// A finish by player 2 shows no score screen.
			if (player_1_CurrentPosition_Counter == 80) {
				if (StarScoreScreen.Instance) {
					StarScoreScreen.Instance.Show(15);
				}
			}
        }

    }


    void setOffFireWorkParticles()
    {

        // The fixed count of 8 needs at least eight entries in FireWorkParticle.
        for (int i = 0; i < 8; i++)
        {
            FireWorkParticle[i].SetActive(false);
        }
    }

    void checkForUpperLeftCornerCarToBedisplayed()
    {
        // Switching the object off and then on makes Unity call OnDisable and then OnEnable on its
        // components. This happens after turn changes, and after the card pause set by the next
        // method.
        AIAutometicTurnCheckTurnObject.gameObject.SetActive(false);
        AIAutometicTurnCheckTurnObject.gameObject.SetActive(true);
    }
	/// <summary>
	/// Leaves that object disabled for the whole card movement; the next call to
	/// checkForUpperLeftCornerCarToBedisplayed turns it back on.
	/// </summary>
	void checkForUpperLeftCornerCarToBedisplayed_DuringCardMove (){
        AIAutometicTurnCheckTurnObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Scheduled 0.1 s after each single-square step.
    /// </summary>
    void playStepSoundatEveryPlayerMove()
    {
        if (is_Sound_ON)
        {
            PlayAudioClipParent3D(clip_stepSound, uiCamera, 1.0f);
        }
    }

    /// <summary>
    /// Plays a sound by creating an empty game object parented to passed transform gameobject with an AudioSource and AudioClip
    /// </summary>
    AudioSource PlayAudioClipParent3D(AudioClip clip, Camera transform, float volume)
    {
        //Create an empty game object
        GameObject go = new GameObject("One shot audio2");
        // The new object is parented to the given camera at local zero, so the sound moves with
        // that camera.
        go.transform.parent = transform.transform;
        go.transform.localPosition = Vector3.zero;

        //Create the source
        AudioSource source = go.AddComponent<AudioSource>();
        // With linear rolloff and a minDistance of 300, a listener within 300 units hears the clip
        // at full volume.
        source.minDistance = 300;
        source.clip = clip;
        source.volume = volume;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.Play();
        // The object is destroyed after the clip's length, which is why every clip passed in must
        // be assigned.
        Destroy(go, clip.length);
        return source;
    }


}
