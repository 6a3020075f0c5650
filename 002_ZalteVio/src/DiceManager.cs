/*
 * Runs a two-token race board game on a track of squares 0 to 51 held in allPosition. Menu and
 * selection buttons choose single or two-player mode and which colour is Player_1. A dice press
 * starts a chain of Invoke calls that spins the dice faces, zooms the camera onto the mover and
 * steps its token one square every 0.4 s. Whose turn it is lives in the static pair
 * turn_Counter_Player_1/turn_Counter_Player_2, where the larger value marks the mover; the pair is
 * swapped when a move ends, and one second later the landing square is checked against jump-up,
 * jump-down and fortune-wheel tables. Ending on square 51 starts a chain of zoom-out, winner
 * banner, staggered fireworks and completion screen. Most steps are scheduled by method-name
 * strings, so renaming any Invoke target silently breaks the chain.
 */
using System;
using PRIDALIN;
using ZalteVio.ToddlerGarage;
using UnityEngine;

public class DiceManager : MonoBehaviour
{
	/// <summary>
	/// Starts at 1 against player 2's 0, so player 1 rolls first. Statics keep their values across
	/// scene loads, so both reset methods set the pair back to 1 and 0 explicitly.
	/// </summary>
	public static int turn_Counter_Player_1 = 1;
	/// <summary>
	/// Set only by player_1_Wins and cleared in ResettingPlayeAre; gameCompletionTime reads it to
	/// decide whether the star score screen is shown.
	/// </summary>
	public bool HumanPlayerWon;

	public AudioSource AudioSource_BackGroundMusic;

	public Renderer SoundToggle_Renderer;
	public Material Sound_Off_Material;
	public Material Sound_On_Material;

	public AudioClip clip_Step_Move;
	public AudioClip clip_Dice_Shake;
	public AudioClip clip_Green_Arrow;
	public AudioClip clip_Red_Arrow;
	public AudioClip clip_swoosch_in_player_sign;
	public AudioClip clip_FireWorkAt_GameCompletion;
	public AudioClip clip_AppluseAt_GameCompletion_Screen;

	/// <summary>
	/// Static mode flag; the colour buttons branch on it, and both reset methods force it back to
	/// single-player.
	/// </summary>
	public static bool is_game_In_SinglePlayerMode = true;
	/// <summary>
	/// Records whether Player_1 holds the green token; player_1_Wins and player_2_Wins use it to
	/// pick which winner banner to show.
	/// </summary>
	public static bool is_Green_Player_1 = true;
	public static bool is_SoundOn = true;

	public Material DiceAnimated_Object_Bg;

	public Texture2D Red_Button_BG;
	public Texture2D Green_Button_BG;

	/// <summary>
	/// Lit one at a time by emitPartticles. ResettingPlayeAre turns off indices 0 to 9 with a fixed
	/// loop, so the array needs at least ten entries.
	/// </summary>
	public GameObject[] FireParticles;
	/// <summary>
	/// Index of the next particle for emitPartticles to light; reset to 0 before each firework run.
	/// </summary>
	public int fireParticleCounter;

	public GameObject Red_PlayerWinningObject;
	public GameObject Green_PlayerWinningObject;

	/// <summary>
	/// Orthographic size used when zooming onto a token. zoomOutValue defaults to 5, the same size
	/// the home and setup methods set directly.
	/// </summary>
	public float zoomInValue;
	public float zoomOutValue = 5f;
	public float zooming_Time = 0.5f;

	public GameObject Ai_TurnManagerObject;

	public Transform PlayerDefaultPosition_Red;
	public Transform PlayerDefaultPosition_Green;
	public Transform MainScreenPosition;
	public Transform PlayerSelectionScreenPositiom;
	public Transform PlayAreaScreenPosition;
	public Transform GameCompletionScreenPosition;

	public GameObject Player_Green;
	public GameObject Player_Red;
	public GameObject Player_1;
	public GameObject Player_2;

	/// <summary>
	/// Camera handed to ButtonXExtension.ProcessInput every frame. It switches to SecCam once the
	/// play area is ready and back to MainCam on a win or a reset.
	/// </summary>
	public Camera processInputCam;
	public Camera MainCam;
	public Camera SecCam;

	/// <summary>
	/// Board squares indexed by position. Moves read index ±1 around squares 0 to 51, and the jump
	/// tables read fixed indices, so 52 entries are needed.
	/// </summary>
	public Transform[] allPosition;
	/// <summary>
	/// Added for player 1 and subtracted for player 2 on every move, so two tokens on the same
	/// square are drawn side by side.
	/// </summary>
	float xOffSet = 0.05f;
	public Material[] DiceMaterials;
	public Renderer DeceAnimation_Quad;
	public float diceAnimationRate;

	/// <summary>
	/// Counts spin frames. diceAnimation raises it to 12, then settles the roll on the next call.
	/// </summary>
	int animationCounter;
	/// <summary>
	/// The face shown on the previous spin frame, so consecutive frames never repeat.
	/// </summary>
	int lastRandomGenerated;

	/// <summary>
	/// Steps still to walk in the current move. It is decremented once per step and is also filled
	/// by movePlayer_FromFortuneWheel.
	/// </summary>
	public static int DiceValueToBemoved;

	public int CurrentPosition_Player_1;
	public int CurrentPosition_Player_2;
	/// <summary>
	/// Set when a token reaches 51 with steps left (it then walks back) or when the wheel gives a
	/// negative value. Cleared when that player's move ends.
	/// </summary>
	public bool is_Player_1_InReverceState;
	public bool is_Player_2_InReverceState;

	public static int turn_Counter_Player_2;

	public PRIDALINAnimationCurve MovementAnimationCurve;
	public PRIDALINAnimationCurve TransectionCurve;
	public PRIDALINAnimationCurve TransactionEffect_Curve;
	public PRIDALINAnimationCurve curve_TransectionEffect;

	public GameObject SinglePlayerIndicatorAtPlayerSelectionScreen;
	public GameObject DoublePlayerIndicatorAtPlayerSelectionScreen;
	public GameObject Player_IndicatorAT_PlayerSelectionScreen_Green;
	public GameObject Player_IndicatorAT_PlayerSelectionScreen_Red;
	public bool is_Player_Selection_Done_Once;

	public Transform FortuneWheel_MiddlePosition;
	public Transform FortuneWheel_DownPosition;
	public GameObject FortuneWheel_Parent_Object;

	public GameObject Dice_Object;
	public Transform Dice_Object_UpperPosition;
	public Transform Dice_Object_LowerPosition;
	public FortuneWheel ScriptObj_FortuneWheelScript;
	public AIManager ai_ManagerScriptObject;

	public Transform TurnIndicatorObject_UpperPosition;
	public Transform TurnIndicatorObject_MiddlePosition;
	public GameObject TurnIndicator_Player_Red;
	public GameObject TurnIndicator_Player_Green;

	/// <summary>
	/// Scratch vector shared by every move and jump method; each one overwrites it before use.
	/// </summary>
	Vector3 tempPosition;

	/// <summary>
	/// Set by the quit button. Update then counts QuitGameTimmer up until the scene is replaced.
	/// </summary>
	bool Quit;
	float QuitGameTimmer;

	/// <summary>
	/// Forces sound on and stores music=1 at every start, whatever preference was saved before. The
	/// indicator colours go through sharedMaterial, so every renderer using those materials turns
	/// white as well.
	/// </summary>
	void Start ()
	{
		PRIDALIN.PlayerPrefsX.SetInt ("music", 1);
		PlayerPrefs.Save ();
		is_SoundOn = true;
		SoundToggle_Renderer.material = Sound_On_Material;
		AudioSource_BackGroundMusic.volume = 1f;
		ButtonXExtension.SetButtonClickSound (clip_Step_Move, 1f);
		ResettingPlayeAre ();

		Player_IndicatorAT_PlayerSelectionScreen_Green.GetComponentInChildren<MeshRenderer> ().sharedMaterial.color = Color.white;
		Player_IndicatorAT_PlayerSelectionScreen_Red.GetComponentInChildren<MeshRenderer> ().sharedMaterial.color = Color.white;

		TurnIndicator_Player_Red.transform.localPosition = TurnIndicatorObject_UpperPosition.localPosition;
		TurnIndicator_Player_Green.transform.localPosition = TurnIndicatorObject_UpperPosition.localPosition;
	}

	void Update ()
	{
		// Hides the star score screen as soon as it reports done.
		if (StarScoreScreen.Instance && StarScoreScreen.Instance.IsDone && StarScoreScreen.Instance.IsDone) {
			StarScoreScreen.Instance.Hide ();
		}

		ButtonXExtension.ProcessInput (this, processInputCam);

		// The scene load waits until more than 0.2 s of frame time has passed since the quit
		// press.
		if (Quit) {
			QuitGameTimmer += Time.deltaTime;
			if (QuitGameTimmer > 0.2f) {
				Sounds.X = null;
				Application.LoadLevel ("IndiaScene");
			}
		}
	}

	/// <summary>
	/// Restores the selection screen and turn state. Both selection indicators and their first
	/// child are shown again, the dice goes back down with its collider on, positions and counters
	/// are zeroed, and every pending Invoke here and on the AI manager is cancelled.
	/// </summary>
	void resettingWholeGameObjects ()
	{
		Animation2D.StopAndRemoveAllAnimations (TurnIndicator_Player_Green.transform);
		Animation2D.StopAndRemoveAllAnimations (TurnIndicator_Player_Red.transform);
		is_game_In_SinglePlayerMode = true;
		SinglePlayerIndicatorAtPlayerSelectionScreen.SetActive (false);
		DoublePlayerIndicatorAtPlayerSelectionScreen.SetActive (false);
		if (Player_IndicatorAT_PlayerSelectionScreen_Green.GetComponentInChildren<MeshRenderer> ()) {
			Player_IndicatorAT_PlayerSelectionScreen_Green.GetComponentInChildren<MeshRenderer> ().sharedMaterial.color = Color.white;
		}
		if (Player_IndicatorAT_PlayerSelectionScreen_Red.GetComponentInChildren<MeshRenderer> ()) {
			Player_IndicatorAT_PlayerSelectionScreen_Red.GetComponentInChildren<MeshRenderer> ().sharedMaterial.color = Color.white;
		}
		Player_IndicatorAT_PlayerSelectionScreen_Red.SetActive (true);
		Player_IndicatorAT_PlayerSelectionScreen_Green.SetActive (true);
		Player_IndicatorAT_PlayerSelectionScreen_Red.transform.GetChild (0).gameObject.SetActive (true);
		Player_IndicatorAT_PlayerSelectionScreen_Green.transform.GetChild (0).gameObject.SetActive (true);



		Dice_Object.transform.localPosition = Dice_Object_LowerPosition.localPosition;
		Dice_Object.collider.enabled = true;
		turn_Counter_Player_1 = 1;
		turn_Counter_Player_2 = 0;
		CurrentPosition_Player_1 = 0;
		CurrentPosition_Player_2 = 0;
		is_Player_1_InReverceState = false;
		is_Player_2_InReverceState = false;
		// Cancelling on both objects stops queued dice frames, steps, zooms and firework calls
		// from firing into the freshly reset board.
		ai_ManagerScriptObject.CancelInvoke ();
		CancelInvoke ();

		TurnIndicator_Player_Red.transform.localPosition = TurnIndicatorObject_UpperPosition.localPosition;
		TurnIndicator_Player_Green.transform.localPosition = TurnIndicatorObject_UpperPosition.localPosition;
	}


	/// <summary>
	/// When ToddlerContentMenu.Instance exists the game is closed through it; otherwise Quit is set
	/// and Update loads the next scene after its short delay.
	/// </summary>
	void Action_Button_Quit ()
	{
		if (ToddlerContentMenu.Instance) {
			PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
			ToddlerContentMenu.Instance.CloseGame ();
		} else {
			PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
			if (Sounds.X) {
				Sounds.X = null;
			}
			Quit = true;
		}
	}

	/// <summary>
	/// Flips is_SoundOn, swaps the toggle material, sets the background music volume to 0 or 1 and
	/// saves the music preference at once.
	/// </summary>
	void Action_Button_SoundOnOff_Toggle ()
	{
		if (is_SoundOn) {
			is_SoundOn = false;
			SoundToggle_Renderer.material = Sound_Off_Material;
			Debug.Log ("Sound State : " + is_SoundOn);
			AudioSource_BackGroundMusic.volume = 0f;
			PRIDALIN.PlayerPrefsX.SetInt ("music", 0);
			PlayerPrefs.Save ();
		} else {
			is_SoundOn = true;
			SoundToggle_Renderer.material = Sound_On_Material;
			Debug.Log ("Sound State : " + is_SoundOn);
			AudioSource_BackGroundMusic.volume = 1f;
			PRIDALIN.PlayerPrefsX.SetInt ("music", 1);
			PlayerPrefs.Save ();
		}
	}



	/// <summary>
	/// Cancels pending calls first. The camera is then unparented, because a zoom may have made it
	/// a child of a token, and its size is set back to 5 before it animates to the main screen and
	/// both reset methods run.
	/// </summary>
	void Action_Button_GoHomeFrom_LevelCompletionScreen ()
	{
		ai_ManagerScriptObject.CancelInvoke ();
		CancelInvoke ();
		this.MainCam.transform.parent = this.transform.parent;
		MainCam.orthographicSize = 5f;


		Animation2D.DoAnimate (this.MainCam.transform, MainScreenPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);

		PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
		ResettingPlayeAre ();
		resettingWholeGameObjects ();
	}

	/// <summary>
	/// Same sequence as the completion-screen home button, except that the click sound plays after
	/// the reset rather than before it.
	/// </summary>
	void Action_Button_GoHomeFrom_PlayAreaScreen ()
	{
		ai_ManagerScriptObject.CancelInvoke ();
		CancelInvoke ();
		this.MainCam.transform.parent = this.transform.parent;
		MainCam.orthographicSize = 5f;

		Animation2D.DoAnimate (this.MainCam.transform, MainScreenPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);

		ResettingPlayeAre ();
		resettingWholeGameObjects ();

		PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
	}

	/// <summary>
	/// Stores single-player mode and slides the camera to the player-selection screen.
	/// </summary>
	void Action_Button_Mode_SinglePlayer ()
	{
		PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
		SinglePlayerIndicatorAtPlayerSelectionScreen.SetActive (true);
		DoublePlayerIndicatorAtPlayerSelectionScreen.SetActive (false);
		is_game_In_SinglePlayerMode = true;

		Animation2D.DoAnimate (this.MainCam.transform, PlayerSelectionScreenPositiom.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);
	}

	/// <summary>
	/// Stores two-player mode and moves the camera to the same selection screen as single-player.
	/// </summary>
	void Action_Button_Mode_DoublePlayer ()
	{
		PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
		SinglePlayerIndicatorAtPlayerSelectionScreen.SetActive (true);
		DoublePlayerIndicatorAtPlayerSelectionScreen.SetActive (false);
		is_game_In_SinglePlayerMode = false;

		Animation2D.DoAnimate (this.MainCam.transform, PlayerSelectionScreenPositiom.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);
	}

	/// <summary>
	/// In single-player, green becomes Player_1 at once. The play area is prepared after 0.8 s and
	/// green's turn indicator animates after 1 s. In two-player the colour buttons are pressed
	/// twice, handled below.
	/// </summary>
	void Action_Button_Player_Green ()
	{
		PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);

		if (is_game_In_SinglePlayerMode) {
			Animation2D.DoAnimate (this.MainCam.transform, PlayAreaScreenPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);
			Invoke ("settingUpPlayeAreReady", 0.8f);
			Player_1 = Player_Green;
			Player_2 = Player_Red;
			is_Green_Player_1 = true;
			SettingUp_DiceObjectTo_GREEN ();
				
			Invoke ("Animate_TurnIndicatorAtFirstTime_For_GREEN_Player", 1f);
		} else {
			// First press in two-player: the pressed colour's indicator is hidden and the dice
			// background is set to green. No players are assigned yet.
			if (!is_Player_Selection_Done_Once) {
				is_Player_Selection_Done_Once = true;
				Player_IndicatorAT_PlayerSelectionScreen_Green.SetActive (false);
				SinglePlayerIndicatorAtPlayerSelectionScreen.SetActive (false);
				DoublePlayerIndicatorAtPlayerSelectionScreen.SetActive (true);
				SettingUp_DiceObjectTo_GREEN ();
			} else {
				is_Player_Selection_Done_Once = false;
				Animation2D.DoAnimate (this.MainCam.transform, PlayAreaScreenPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);
				Invoke ("settingUpPlayeAreReady", 0.8f);
				Player_1 = Player_Red;
				Player_2 = Player_Green;
				is_Green_Player_1 = false;
				Invoke ("Animate_TurnIndicatorAtFirstTime_For_RED_Player", 1f);
			}
		}
	}



	/// <summary>
	/// Mirror of Action_Button_Player_Green with the colours swapped. In single-player, red becomes
	/// Player_1.
	/// </summary>
	void Action_Button_Player_Red ()
	{
		PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
		if (is_game_In_SinglePlayerMode) {
			Animation2D.DoAnimate (this.MainCam.transform, PlayAreaScreenPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);
			Invoke ("settingUpPlayeAreReady", 0.8f);

			Player_1 = Player_Red;
			Player_2 = Player_Green;
			is_Green_Player_1 = false;

			SettingUp_DiceObjectTo_RED ();
			Invoke ("Animate_TurnIndicatorAtFirstTime_For_RED_Player", 1f);
		} else {
			if (!is_Player_Selection_Done_Once) {
				is_Player_Selection_Done_Once = true;
				Player_IndicatorAT_PlayerSelectionScreen_Red.SetActive (false);
				SinglePlayerIndicatorAtPlayerSelectionScreen.SetActive (false);
				DoublePlayerIndicatorAtPlayerSelectionScreen.SetActive (true);
				SettingUp_DiceObjectTo_RED ();
			} else {
				is_Player_Selection_Done_Once = false;
				Animation2D.DoAnimate (this.MainCam.transform, PlayAreaScreenPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);
				Invoke ("settingUpPlayeAreReady", 0.8f);
				Player_1 = Player_Green;
				Player_2 = Player_Red;
				is_Green_Player_1 = true;
				Invoke ("Animate_TurnIndicatorAtFirstTime_For_GREEN_Player", 1f);
			}
		}
	}

	/// <summary>
	/// Swaps the texture on the dice background material to match the colour chosen first.
	/// </summary>
	void SettingUp_DiceObjectTo_RED ()
	{
		DiceAnimated_Object_Bg.mainTexture = Red_Button_BG;
	}

	void SettingUp_DiceObjectTo_GREEN ()
	{
		DiceAnimated_Object_Bg.mainTexture = Green_Button_BG;
	}

	/// <summary>
	/// Runs 0.8 s after the starting colour press. Input moves to SecCam, the camera size is set
	/// back to 5, and both tokens return to their start spots.
	/// </summary>
	void settingUpPlayeAreReady ()
	{

		processInputCam = SecCam;
		SecCam.gameObject.SetActive (true);
		MainCam.orthographicSize = 5f;
		Player_Green.transform.localPosition = PlayerDefaultPosition_Green.localPosition;
		Player_Red.transform.localPosition = PlayerDefaultPosition_Red.localPosition;


	}


	/// <summary>
	/// Snaps green's indicator to the upper spot and slides it to the middle. A second animation
	/// with a 2.5 s delay slides it back up, and the swoosh plays at both moments.
	/// </summary>
	void Animate_TurnIndicatorAtFirstTime_For_GREEN_Player ()
	{
		TurnIndicator_Player_Green.transform.localPosition = TurnIndicatorObject_UpperPosition.localPosition;
		TurnIndicator_Player_Green.SetActive (true);
		swoch_in_Sound ();
		Invoke ("swoch_in_Sound", 2.5f);
		Animation2D.DoAnimate (TurnIndicator_Player_Green.transform, TurnIndicatorObject_MiddlePosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, curve_TransectionEffect);
		Animation2D.DoAnimate (TurnIndicator_Player_Green.transform, TurnIndicatorObject_UpperPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 2.5f, curve_TransectionEffect);
	}


	/// <summary>
	/// Same as the green version, applied to red's indicator.
	/// </summary>
	void Animate_TurnIndicatorAtFirstTime_For_RED_Player ()
	{
		TurnIndicator_Player_Red.transform.localPosition = TurnIndicatorObject_UpperPosition.localPosition;
		TurnIndicator_Player_Red.SetActive (true);
		swoch_in_Sound ();
		Invoke ("swoch_in_Sound", 2.5f);
		Animation2D.DoAnimate (TurnIndicator_Player_Red.transform, TurnIndicatorObject_MiddlePosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, curve_TransectionEffect);
		Animation2D.DoAnimate (TurnIndicator_Player_Red.transform, TurnIndicatorObject_UpperPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 2.5f, curve_TransectionEffect);
	}



	/// <summary>
	/// Snaps the dice to its lower spot, then animates it up over 0.4 s. diceAnimation schedules
	/// this 2 s after a roll settles.
	/// </summary>
	void MoveUp_DiceButtonAtEveryTurnEnd ()
	{
		Dice_Object.transform.localPosition = Dice_Object_LowerPosition.localPosition;
		Animation2D.DoAnimate (Dice_Object.transform, Dice_Object_UpperPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, MovementAnimationCurve, 0.4f);
	}


	void Action_Button_DiceAnimation_TouchDown ()
	{
		CallDiceAnimation ();
	}

	/// <summary>
	/// Plays the shake clip, disables the dice collider so it cannot be pressed again during the
	/// roll, and starts the spin after diceAnimationRate seconds.
	/// </summary>
	public void CallDiceAnimation ()
	{
		PlayAudioClipParent3D (clip_Dice_Shake, MainCam.transform, 1f);
		Dice_Object.collider.enabled = false;
		Invoke ("diceAnimation", diceAnimationRate);
	}

	void swoch_in_Sound ()
	{
		PlayAudioClipParent3D (clip_swoosch_in_player_sign, MainCam.transform, 1f);
	}

	/// <summary>
	/// Calls itself through Invoke. Calls one to twelve show random faces, each differing from the
	/// last, and raise animationCounter to 12. The thirteenth call resets the counter and picks the
	/// result: Range(0, 6) gives 0 to 5, so a pick of 3 shows material 3 and gives 4 steps. The
	/// final face may repeat the previous frame.
	/// </summary>
	public void diceAnimation ()
	{
		if (animationCounter == 12) {
			animationCounter = 0;
			int generatedValue = UnityEngine.Random.Range (0, 6);
			DeceAnimation_Quad.material = DiceMaterials [generatedValue];
			DiceValueToBemoved = generatedValue + 1;

			// The higher counter moves. At t+2 s the camera zooms onto that token and at t+3 s
			// stepping begins. If the counters are equal, neither player moves.
			if (turn_Counter_Player_1 > turn_Counter_Player_2) {

				Invoke ("zoomInToPlayer_1", 2f);
				Invoke ("moveDice_Player_1", 3f);
			} else if (turn_Counter_Player_2 > turn_Counter_Player_1) {

				Invoke ("zoomInToPlayer_2", 2f);

				Invoke ("moveDice_Player_2", 3f);
			}
			Invoke ("MoveUp_DiceButtonAtEveryTurnEnd", 2f);
		} else {
			animationCounter++;
			int tempValue = rendomValueExclusion ();
			DeceAnimation_Quad.material = DiceMaterials [tempValue];
			Invoke ("diceAnimation", diceAnimationRate);
		}
	}

	/// <summary>
	/// Redraws until the value differs from the previous frame's, then records it. The result is
	/// always 0 to 5.
	/// </summary>
	int rendomValueExclusion ()
	{
		int returnVlaue;
		do {
			returnVlaue = UnityEngine.Random.Range (0, 6);
		} while(lastRandomGenerated == returnVlaue);
		lastRandomGenerated = returnVlaue;
		return lastRandomGenerated;
	}

	/// <summary>
	/// Zooms toward Player_1. After zooming_Time + 0.2 s (0.7 s by default) the camera is parented
	/// to the token so it follows the steps.
	/// </summary>
	void zoomInToPlayer_1 ()
	{
		PRIDALINZoomExtended.DoZoom (MainCam, zoomInValue, Player_1.transform.position, zooming_Time);
		Invoke ("makeCamChieldOfPlayer_1", zooming_Time + 0.2f);
	}

	void makeCamChieldOfPlayer_1 ()
	{
		MainCam.transform.parent = Player_1.transform;
	}

	/// <summary>
	/// Same as zoomInToPlayer_1, for Player_2.
	/// </summary>
	void zoomInToPlayer_2 ()
	{
		PRIDALINZoomExtended.DoZoom (MainCam, zoomInValue, Player_2.transform.position, zooming_Time);
		Invoke ("makeCamChieldOfPlayer_2", zooming_Time + 0.2f);
	}

	void makeCamChieldOfPlayer_2 ()
	{
		MainCam.transform.parent = Player_2.transform;
	}

	/// <summary>
	/// Walks one square per call, re-invoking itself every 0.4 s while steps remain. Example: from
	/// 48 with 5 steps it goes 49, 50, then 51, where reverse is set, then back to 50 and 49. The
	/// next call finds 0 steps on 49 and ends the turn.
	/// </summary>
	void moveDice_Player_1 ()
	{
		bool is_ConditionOmit = false;
		if (DiceValueToBemoved > 0) {

			// Standing on 51 without bouncing back ends the game. is_ConditionOmit stops the step
			// sound, the decrement and the next scheduled call.
			if (CurrentPosition_Player_1 == 51 && !is_Player_1_InReverceState) {
				is_ConditionOmit = true;
				DiceValueToBemoved = 0;
				processInputCam = MainCam;
				doZoomOut ();
				player_1_Wins ();
				setOnFirePArticlesAtTheLevelCompletion ();
			} else if (!is_Player_1_InReverceState) {
				// Forward step. The target is the next square's position shifted by xOffSet,
				// animated over 0.4 s to match the re-invoke interval.
				tempPosition = allPosition [CurrentPosition_Player_1 + 1].position;
				tempPosition.x = tempPosition.x + xOffSet;
				Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
				CurrentPosition_Player_1++;
				// Arriving on 51 turns any remaining steps into backward steps. Arriving with none
				// left falls through to the win check on the next call.
				if (CurrentPosition_Player_1 == 51) {
					is_Player_1_InReverceState = true;
				}
			} else {
				// Backward step, used after bouncing off 51 or for a negative wheel result.
				tempPosition = allPosition [CurrentPosition_Player_1 - 1].position;
				tempPosition.x = tempPosition.x + xOffSet;
				Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
				CurrentPosition_Player_1--;
			}


			if (!is_ConditionOmit) {
				PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
				DiceValueToBemoved--;
				Invoke ("moveDice_Player_1", 0.4f);
			}
		} else { 
			// Example: from 46 a roll of 5 ends exactly on 51. Reverse is set, but 0 steps remain,
			// so this call declares the win.
			if (DiceValueToBemoved == 0 && CurrentPosition_Player_1 == 51) {
				processInputCam = MainCam;
				doZoomOut ();
				player_1_Wins ();
				setOnFirePArticlesAtTheLevelCompletion ();
			} else if (DiceValueToBemoved == 0) {
				Ai_TurnManagerObject.SetActive (true);
				is_Player_1_InReverceState = false;
				turn_Counter_Player_1 = 0;
				turn_Counter_Player_2 = 1;
				Invoke ("checkForAllPossibleExtraMovementsByPlayer_1", 1f);
			}
		}
	}

	/// <summary>
	/// Runs the three square checks in order. No jump target in the tables below is itself a
	/// trigger square, so at most one of the three acts per turn.
	/// </summary>
	void checkForAllPossibleExtraMovementsByPlayer_1 ()
	{
		checkFor_GreenPositions_By_Player_1 ();
		checkFor_RedPositions_By_Player_1 ();
		checkFor_FortuneWheel_ByPlayer_1 ();
	}

	/// <summary>
	/// Mirror of moveDice_Player_1 for Player_2. xOffSet is subtracted instead of added, and ending
	/// the move gives the turn back to player 1.
	/// </summary>
	void moveDice_Player_2 ()
	{
		bool is_ConditionOmit = false;
		if (DiceValueToBemoved > 0) {
			if (CurrentPosition_Player_2 == 51 && !is_Player_2_InReverceState) {
				is_ConditionOmit = true;
				DiceValueToBemoved = 0;
				processInputCam = MainCam;
				doZoomOut ();
				player_2_Wins ();
				setOnFirePArticlesAtTheLevelCompletion ();
			} else if (!is_Player_2_InReverceState) {
				tempPosition = allPosition [CurrentPosition_Player_2 + 1].position;
				tempPosition.x = tempPosition.x - xOffSet;
				Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
				CurrentPosition_Player_2++;
				if (CurrentPosition_Player_2 == 51) {
					is_Player_2_InReverceState = true;
				}
			} else if (!is_ConditionOmit) {
				tempPosition = allPosition [CurrentPosition_Player_2 - 1].position;
				tempPosition.x = tempPosition.x - xOffSet;
				Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
				CurrentPosition_Player_2--;
			}
			if (!is_ConditionOmit) {
				PlayAudioClipParent3D (clip_Step_Move, MainCam.transform, 1f);
				DiceValueToBemoved--;
				Invoke ("moveDice_Player_2", 0.4f);
			}
		} else {
			if (DiceValueToBemoved == 0 && CurrentPosition_Player_2 == 51) {
				processInputCam = MainCam;
				doZoomOut ();
				player_2_Wins ();
				setOnFirePArticlesAtTheLevelCompletion ();
			} else if (DiceValueToBemoved == 0) {
				Ai_TurnManagerObject.SetActive (true);
				is_Player_2_InReverceState = false;
				turn_Counter_Player_1 = 1;
				turn_Counter_Player_2 = 0;
				Invoke ("checkForAllPossibleExtraMovementsByPlayer_2", 1f);
			}
		}
	}

	/// <summary>
	/// Same three square checks as for player 1, run on player 2's position.
	/// </summary>
	void checkForAllPossibleExtraMovementsByPlayer_2 ()
	{
		checkFor_GreenPositions_By_Player_2 ();
		checkFor_RedPositions_By_Player_2 ();
		checkFor_FortuneWheel_ByPlayer_2 ();
	}


	/// <summary>
	/// Puts the wheel down and the camera on the main screen, clears the win flag and the selection
	/// state, and shows dice face 0. Input goes back to MainCam, both tokens return to their start
	/// spots, and banners, the AI object and fireworks are switched off.
	/// </summary>
	void ResettingPlayeAre ()
	{
		HumanPlayerWon = false;

		FortuneWheel_Parent_Object.transform.localPosition = FortuneWheel_DownPosition.localPosition;
		this.MainCam.transform.position = MainScreenPosition.position;
		is_game_In_SinglePlayerMode = true;
		is_Player_Selection_Done_Once = false;
		DeceAnimation_Quad.material = DiceMaterials [0];
		turn_Counter_Player_1 = 1;
		turn_Counter_Player_2 = 0;
		processInputCam = MainCam;
		SecCam.gameObject.SetActive (false);
		Player_Green.transform.localPosition = PlayerDefaultPosition_Green.localPosition;
		Player_Red.transform.localPosition = PlayerDefaultPosition_Red.localPosition;
		Red_PlayerWinningObject.SetActive (false);
		Green_PlayerWinningObject.SetActive (false);
		Ai_TurnManagerObject.SetActive (false);
		for (int i = 0; i < 10; i++) {
			FireParticles [i].SetActive (false);
		}
	}

	/// <summary>
	/// Forward jumps. Landing on 2, 3, 9, 16, 22, 30, 38 or 43 moves the token straight to 21, 25,
	/// 31, 27, 41, 33, 45 or 47 and plays the green-arrow clip. Longer jumps get longer animation
	/// times (0.4 to 0.7 s).
	/// </summary>
	void checkFor_GreenPositions_By_Player_1 ()
	{
		switch (CurrentPosition_Player_1) {
		case 2:
			tempPosition = allPosition [21].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.5f);
			CurrentPosition_Player_1 = 21;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 3:
			tempPosition = allPosition [25].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.7f);
			CurrentPosition_Player_1 = 25;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 9:
			tempPosition = allPosition [31].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.7f);
			CurrentPosition_Player_1 = 31;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 16:
			tempPosition = allPosition [27].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_1 = 27;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 22:
			tempPosition = allPosition [41].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_1 = 41;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 30:
			tempPosition = allPosition [33].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_1 = 33;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 38:
			tempPosition = allPosition [45].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_1 = 45;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 43:
			tempPosition = allPosition [47].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.7f);
			CurrentPosition_Player_1 = 47;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		}
	}

	/// <summary>
	/// Same forward-jump table as for player 1, with the x offset subtracted.
	/// </summary>
	void checkFor_GreenPositions_By_Player_2 ()
	{
		switch (CurrentPosition_Player_2) {
		case 2:
			tempPosition = allPosition [21].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.5f);
			CurrentPosition_Player_2 = 21;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 3:
			tempPosition = allPosition [25].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.7f);
			CurrentPosition_Player_2 = 25;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 9:
			tempPosition = allPosition [31].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.7f);
			CurrentPosition_Player_2 = 31;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 16:
			tempPosition = allPosition [27].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_2 = 27;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 22:
			tempPosition = allPosition [41].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_2 = 41;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 30:
			tempPosition = allPosition [33].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_2 = 33;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 38:
			tempPosition = allPosition [45].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_2 = 45;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		case 43:
			tempPosition = allPosition [47].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.7f);
			CurrentPosition_Player_2 = 47;
			PlayAudioClipParent3D (clip_Green_Arrow, MainCam.transform, 1f);
			break;
		}
	}

	/// <summary>
	/// Backward jumps. Landing on 12, 24, 28, 37, 44 or 48 moves the token to 10, 20, 15, 5, 23 or
	/// 29 and plays the red-arrow clip.
	/// </summary>
	void checkFor_RedPositions_By_Player_1 ()
	{
		switch (CurrentPosition_Player_1) {
		case 12:
			tempPosition = allPosition [10].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_1 = 10;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 24:
			tempPosition = allPosition [20].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.5f);
			CurrentPosition_Player_1 = 20;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 28:
			tempPosition = allPosition [15].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_1 = 15;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 37:
			tempPosition = allPosition [5].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.8f);
			CurrentPosition_Player_1 = 5;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 44:
			tempPosition = allPosition [23].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.7f);
			CurrentPosition_Player_1 = 23;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 48:
			tempPosition = allPosition [29].position;
			tempPosition.x = tempPosition.x + xOffSet;
			Animation2D.DoAnimate (Player_1.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.6f);
			CurrentPosition_Player_1 = 29;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		}
	}

	/// <summary>
	/// Same backward-jump table as for player 1, applied to player 2.
	/// </summary>
	void checkFor_RedPositions_By_Player_2 ()
	{
		switch (CurrentPosition_Player_2) {
		case 12:
			tempPosition = allPosition [10].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_2 = 10;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 24:
			tempPosition = allPosition [20].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.5f);
			CurrentPosition_Player_2 = 20;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 28:
			tempPosition = allPosition [15].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.4f);
			CurrentPosition_Player_2 = 15;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 37:
			tempPosition = allPosition [5].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.8f);
			CurrentPosition_Player_2 = 5;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 44:
			tempPosition = allPosition [23].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.7f);
			CurrentPosition_Player_2 = 23;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		case 48:
			tempPosition = allPosition [29].position;
			tempPosition.x = tempPosition.x - xOffSet;
			Animation2D.DoAnimate (Player_2.transform, tempPosition, Animation2D.AnimationMode.ExponentialOut, false, 0, MovementAnimationCurve, 0.6f);
			CurrentPosition_Player_2 = 29;
			PlayAudioClipParent3D (clip_Red_Arrow, MainCam.transform, 1f);
			break;
		}
	}

	/// <summary>
	/// Squares 6, 17, 34 and 46 raise the fortune wheel. The counters are set back so player 1
	/// keeps the turn, which lets movePlayer_FromFortuneWheel pick this player. The AI object is
	/// disabled while the wheel spins.
	/// </summary>
	void checkFor_FortuneWheel_ByPlayer_1 ()
	{
		switch (CurrentPosition_Player_1) {
		case 6:
		case 17:
		case 34:
		case 46:
			Ai_TurnManagerObject.SetActive (false);
			FortuneWheel_Parent_Object.transform.localPosition = FortuneWheel_DownPosition.localPosition;
			Animation2D.DoAnimate (FortuneWheel_Parent_Object.transform, FortuneWheel_MiddlePosition.position, Animation2D.AnimationMode.ExponentialOut, false, 0, TransactionEffect_Curve, 0.7f);
			turn_Counter_Player_1 = 1;
			turn_Counter_Player_2 = 0;
			ScriptObj_FortuneWheelScript.callWheelSpin ();
			break;
		}
	}

	/// <summary>
	/// Same wheel squares for player 2. The counters are set so that player 2 keeps the turn.
	/// </summary>
	void checkFor_FortuneWheel_ByPlayer_2 ()
	{
		switch (CurrentPosition_Player_2) {
		case 6:
		case 17:
		case 34:
		case 46:
			Ai_TurnManagerObject.SetActive (false);
			FortuneWheel_Parent_Object.transform.localPosition = FortuneWheel_DownPosition.localPosition;
			Animation2D.DoAnimate (FortuneWheel_Parent_Object.transform, FortuneWheel_MiddlePosition.position, Animation2D.AnimationMode.ExponentialOut, false, 0, TransactionEffect_Curve, 0.7f);
			turn_Counter_Player_1 = 0;
			turn_Counter_Player_2 = 1;
			ScriptObj_FortuneWheelScript.callWheelSpin ();
			break;
		}
	}

	/// <summary>
	/// Re-enables the AI turn manager object; can be triggered by name through Invoke.
	/// </summary>
	void setActive_AiTurnManagerObject ()
	{
		Ai_TurnManagerObject.SetActive (true);
	}

	/// <summary>
	/// Takes a signed step count. A negative value sets the mover's reverse flag and walks the
	/// absolute value backward. Example: player 1 on 17 with -3 walks to 14, and the turn then
	/// passes as after a normal roll. If the counters are equal, nothing moves.
	/// </summary>
	public void movePlayer_FromFortuneWheel (int generatedValue)
	{

		if (turn_Counter_Player_1 > turn_Counter_Player_2) {
			if (generatedValue < 0) {
				is_Player_1_InReverceState = true;
				generatedValue = generatedValue * (-1);
			}
			DiceValueToBemoved = generatedValue;
			moveDice_Player_1 ();
		} else if (turn_Counter_Player_2 > turn_Counter_Player_1) {
			if (generatedValue < 0) {
				is_Player_2_InReverceState = true;
				generatedValue = generatedValue * (-1);
			}
			DiceValueToBemoved = generatedValue;
			moveDice_Player_2 ();
		}

	}

	/// <summary>
	/// Hides SecCam, restarts the particle index, and after 1 s starts both the firework sequence
	/// and the firework clip.
	/// </summary>
	void setOnFirePArticlesAtTheLevelCompletion ()
	{
		SecCam.gameObject.SetActive (false);
		fireParticleCounter = 0;
		Invoke ("emitPartticles", 1f);
		Invoke ("playFireWorkClipAtTheGameCompletion", 1f);

	}

	void playFireWorkClipAtTheGameCompletion ()
	{
		PRIDALIN.SoundPlayer.Play3DSound (clip_FireWorkAt_GameCompletion, MainCam.transform.position, 1f);
	}

	/// <summary>
	/// Lights one particle every 0.5 s. With ten particles the first lights at 1 s and the last at
	/// 5.5 s; the call at 6 s sees the end of the array and schedules gameCompletionTime at 7 s.
	/// </summary>
	void emitPartticles ()
	{
		if (fireParticleCounter == FireParticles.Length) {
			Invoke ("gameCompletionTime", 1f);
			return;
		}
		FireParticles [fireParticleCounter].SetActive (true);
		fireParticleCounter++;
		Invoke ("emitPartticles", 0.5f);
	}

	/// <summary>
	/// Plays applause and moves the camera to the completion screen. The star screen appears only
	/// in single-player after player 1 has won, and the particles are switched off.
	/// </summary>
	void gameCompletionTime ()
	{
		PlayAudioClipParent3D (clip_AppluseAt_GameCompletion_Screen, MainCam.transform, 1f);
		Animation2D.DoAnimate (this.MainCam.transform, GameCompletionScreenPosition.localPosition, Animation2D.AnimationMode.ExponentialInOut_Local, false, 0, TransectionCurve);

		if (is_game_In_SinglePlayerMode && HumanPlayerWon && StarScoreScreen.Instance) {
			StarScoreScreen.Instance.Show (15);
		}

		for (int i = 0; i < FireParticles.Length; i++) {
			FireParticles [i].SetActive (false);
		}
	}

	/// <summary>
	/// Shows the banner for Player_1's colour and hides the other one. Only this method sets
	/// HumanPlayerWon.
	/// </summary>
	void player_1_Wins ()
	{
		HumanPlayerWon = true;
		if (is_Green_Player_1) {
			Green_PlayerWinningObject.SetActive (true);
			Red_PlayerWinningObject.SetActive (false);
		} else {
			Green_PlayerWinningObject.SetActive (false);
			Red_PlayerWinningObject.SetActive (true);
		}
	}

	/// <summary>
	/// Shows the banner for Player_2's colour, the opposite of is_Green_Player_1. HumanPlayerWon is
	/// left unchanged.
	/// </summary>
	void player_2_Wins ()
	{
		if (is_Green_Player_1) {
			Green_PlayerWinningObject.SetActive (false);
			Red_PlayerWinningObject.SetActive (true);
		} else {
			Green_PlayerWinningObject.SetActive (true);
			Red_PlayerWinningObject.SetActive (false);
		}

	}

	/// <summary>
	/// Unparents the camera from the token, then zooms back to zoomOutValue centred on the play
	/// area.
	/// </summary>
	void doZoomOut ()
	{
		this.MainCam.transform.parent = this.transform.parent;
		PRIDALINZoomExtended.DoZoom (MainCam, zoomOutValue, PlayAreaScreenPosition.position, zooming_Time);
	}

	/// <summary>
	/// Plays a one-shot clip from a temporary object left at a fixed world position, with linear
	/// rolloff. The object is destroyed after clip.length, so clip must not be null.
	/// </summary>
	AudioSource PlayAudioClip3D (AudioClip clip, Vector3 position, float volume)
	{
		// create a gameObject and place it at the position
		GameObject tempGameObject = new GameObject ("One shot audio");
		tempGameObject.transform.position = position;

		// add an audiosource to this temp gameobject and play the clip
		AudioSource audioSource = tempGameObject.AddComponent<AudioSource> ();

		audioSource.clip = clip;
		audioSource.volume = volume;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.Play ();
		// destroy the game objcet after the clip length has expired
		Destroy (tempGameObject, clip.length);

		return audioSource;
	}

	/// <summary>
	/// Like PlayAudioClip3D, but the temporary object is parented at the origin of the given
	/// transform, so the sound moves with it. A minDistance of 300 keeps nearby clips at full
	/// volume. Every click, step and jump sound in this class goes through this method.
	/// </summary>
	AudioSource PlayAudioClipParent3D (AudioClip clip, Transform transform, float volume)
	{
		// create a gameObject and attach it to the given transform
		GameObject tempGameObject = new GameObject ("One shot audio");
		tempGameObject.transform.parent = transform;
		tempGameObject.transform.localPosition = Vector3.zero;

		// add an audiosource to this temp gameobject and play the clip
		AudioSource audioSource = tempGameObject.AddComponent<AudioSource> ();

		audioSource.clip = clip;
		audioSource.volume = volume;
		audioSource.minDistance = 300f;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.Play ();
		// destroy the game objcet after the clip length has expired
		Destroy (tempGameObject, clip.length);

		return audioSource;
	}
}
