/*
 * Runs a turn-change sequence each time its object is enabled. After a delay it zooms the main
 * camera out, places the dice button, and shows the turn indicator for the player whose turn it
 * is. It also recolours the dice background, plays a swoosh, and then deactivates itself. Whose
 * turn it is comes from comparing the two static turn counters on DiceManager, and the colour
 * comes from is_Green_Player_1. Steps are chained with Invoke calls, and OnDisable cancels the two
 * that belong to the chain.
 */
using UnityEngine;
using PRIDALIN;

public class AIManager : MonoBehaviour 
{
	public AudioClip clip_swoosch_in_player_sign;
	
	public Camera MainCam;
	public Transform cameraZoomOutPosition;
	public float zoomOutSize = 5 ;
	public float zoomOutTime=0.5f;

	public GameObject Dice_Object;
	public Transform Dice_Object_UpperPosition;
	public Transform Dice_Object_LowerPosition;
	public DiceManager DiceManager_ScriptObject;

	public Transform TurnIndicatorObject_UpperPosition;
	public Transform TurnIndicatorObject_MiddlePosition;
	
	public GameObject TurnIndicator_Player_Red;
	public GameObject TurnIndicator_Player_Green;
	
	public Material DiceAnimated_Object_Bg;
	
	public Texture2D Red_Button_BG;
	public Texture2D Green_Button_BG;
	
	public PRIDALINAnimationCurve curve_TransectionEffect;
	
	
	void Start () 
	{
		TurnIndicator_Player_Red.SetActive(false);
		TurnIndicator_Player_Green.SetActive(false);
	}
	
	void OnEnable()
	{
		// This delay starts the chain, so the indicator logic runs 2.5 + 1 = 3.5 seconds after the
		// object is enabled.
		Invoke("zoomOut_AtTurnEnd",2.5f);
	}
	
	void OnDisable()
	{
		// turnIndicator_Animation_PostTurnManagement calls zoomOut_AtTurnEnd just before
		// deactivating the object, and that call schedules a new indicator call. Cancelling here
		// removes it.
		CancelInvoke("zoomOut_AtTurnEnd");
		CancelInvoke("turnIndicator_Animation_PostTurnManagement");
	}
	
	void zoomOut_AtTurnEnd () 
	{
		// The camera goes under this object's parent rather than under this object, so it stays
		// outside the hierarchy that is deactivated at the end of the sequence.
		MainCam.transform.parent = transform.parent;
	  	PRIDALINZoomExtended.DoZoom(MainCam, zoomOutSize, cameraZoomOutPosition.position, zoomOutTime);
		Invoke("turnIndicator_Animation_PostTurnManagement",1.00f);
		
	}
	
	void AiPlayer_Auto_Movements_AfterSometimeOfActivation()
	{
		DiceManager_ScriptObject.diceAnimation();
	}
	
	void MoveDiceButton_ToDownPosition()
	{
		// In two-player mode the collider is always enabled. In single-player mode the higher turn
		// counter decides. If the counters are equal in single-player mode, no branch matches and
		// the collider keeps its current state.
		if (DiceManager.is_game_In_SinglePlayerMode==false)
		{
			//two player mode
			Dice_Object.collider.enabled=true;
		}else if (DiceManager.turn_Counter_Player_1 > DiceManager.turn_Counter_Player_2)
		{
			//single palyer
			//let player play
			Dice_Object.collider.enabled=true;
		}else if (DiceManager.turn_Counter_Player_2 > DiceManager.turn_Counter_Player_1)
		{
			//Activate the AI player
			Dice_Object.collider.enabled=false;
			// When player 2 leads in single-player mode, the player cannot click the dice. Five
			// seconds later AutomaticAICaller rolls it through DiceManager.CallDiceAnimation.
			Invoke("AutomaticAICaller",5);
		}
		
		
		// Resetting to the upper position first means the animation starts from the same point on
		// every turn change.
		Dice_Object.transform.localPosition = Dice_Object_UpperPosition.localPosition;
		Animation2D.DoAnimate(Dice_Object.transform, Dice_Object_LowerPosition.localPosition,Animation2D.AnimationMode.EaseInOut,false, 3.0f, curve_TransectionEffect,0.4f);
	}
	
	void turnIndicator_Animation_PostTurnManagement()
	{

		MoveDiceButton_ToDownPosition();
		
		
		// The flag maps player number to colour: if it is true, player 1 is green and player 2 is
		// red, otherwise they are swapped. For example, with counters 4 and 3 and green as player
		// 1, the green indicator is shown.
		if (DiceManager.is_Green_Player_1)
		{
			//first player green
			//second player red
			//check the turn counter of both the players
			
			//Turn status
			if (DiceManager.turn_Counter_Player_1 > DiceManager.turn_Counter_Player_2)
			{
				//player1 turn
				SettingUp_DiceObjectTo_GREEN();
				TurnIndicator_Player_Green.SetActive(true);
				TurnIndicator_Player_Green.transform.localPosition =TurnIndicatorObject_UpperPosition.localPosition;
				Animation2D.DoAnimate(TurnIndicator_Player_Green.transform,TurnIndicatorObject_MiddlePosition.localPosition,Animation2D.AnimationMode.EaseInOut,false, 0, curve_TransectionEffect,0.5f);
				Animation2D.DoAnimate(TurnIndicator_Player_Green.transform,TurnIndicatorObject_UpperPosition.localPosition,Animation2D.AnimationMode.EaseInOut,false, 2.5f, curve_TransectionEffect,0.5f);
			}else if (DiceManager.turn_Counter_Player_2 > DiceManager.turn_Counter_Player_1)
			{
				//player2 turn
				SettingUp_DiceObjectTo_RED();
				TurnIndicator_Player_Red.SetActive(true);
				TurnIndicator_Player_Red.transform.localPosition =TurnIndicatorObject_UpperPosition.localPosition;
				Animation2D.DoAnimate(TurnIndicator_Player_Red.transform,  TurnIndicatorObject_MiddlePosition.localPosition,Animation2D.AnimationMode.EaseInOut,false, 0, curve_TransectionEffect,0.5f);
				Animation2D.DoAnimate(TurnIndicator_Player_Red.transform,  TurnIndicatorObject_UpperPosition.localPosition,Animation2D.AnimationMode.EaseInOut,false, 2.5f, curve_TransectionEffect,0.5f);
			}
		}else
		{
			//first player red
			//second player green
			//Turn status
			if (DiceManager.turn_Counter_Player_1 > DiceManager.turn_Counter_Player_2)
			{
				//player1 turn
				SettingUp_DiceObjectTo_RED();
				TurnIndicator_Player_Red.SetActive(true);
				TurnIndicator_Player_Red.transform.localPosition = TurnIndicatorObject_UpperPosition.localPosition;
				Animation2D.DoAnimate(TurnIndicator_Player_Red.transform,  TurnIndicatorObject_MiddlePosition.localPosition,Animation2D.AnimationMode.EaseInOut,false,0, curve_TransectionEffect,0.5f);
				Animation2D.DoAnimate(TurnIndicator_Player_Red.transform,  TurnIndicatorObject_UpperPosition.localPosition,Animation2D.AnimationMode.EaseInOut,false, 2.5f, curve_TransectionEffect,0.5f);
			}else if (DiceManager.turn_Counter_Player_2 > DiceManager.turn_Counter_Player_1)
			{
				//player2 turn
				SettingUp_DiceObjectTo_GREEN();
				TurnIndicator_Player_Green.SetActive(true);
				TurnIndicator_Player_Green.transform.localPosition = TurnIndicatorObject_UpperPosition.localPosition;
				Animation2D.DoAnimate(TurnIndicator_Player_Green.transform,  TurnIndicatorObject_MiddlePosition.localPosition,Animation2D.AnimationMode.EaseInOut,false, 0, curve_TransectionEffect,0.5f);
				Animation2D.DoAnimate(TurnIndicator_Player_Green.transform,  TurnIndicatorObject_UpperPosition.localPosition,Animation2D.AnimationMode.EaseInOut,false, 2.5f, curve_TransectionEffect,0.5f);
			}
		}
		 
		 
		// This call must come before SetActive(false), so that the indicator call it schedules is
		// cancelled by OnDisable.
		zoomOut_AtTurnEnd();
		gameObject.SetActive(false);	
	}
	
	
	void swoch_in_Sound()
	{
		PlayAudioClipParent3D(clip_swoosch_in_player_sign,MainCam.transform, 1f);
	}
	void SettingUp_DiceObjectTo_RED()
	{
		swoch_in_Sound();
		// The swoosh plays once now and once again 2.5 seconds later, giving two sounds per turn
		// change.
		Invoke("swoch_in_Sound",2.5f);
		// This assigns the texture to the referenced material itself, so every renderer that
		// shares DiceAnimated_Object_Bg changes too.
		DiceAnimated_Object_Bg.mainTexture=Red_Button_BG;
	}
	
	void SettingUp_DiceObjectTo_GREEN()
	{
		swoch_in_Sound();
		Invoke("swoch_in_Sound",2.5f);
		
		DiceAnimated_Object_Bg.mainTexture=Green_Button_BG;
	}
	
	
	void AutomaticAICaller()
	{
		DiceManager_ScriptObject.CallDiceAnimation();
	}
	
	/// <summary>
	/// Creates a temporary object with an AudioSource at a world position and plays the clip. The
	/// object is destroyed after clip.length seconds, so the returned source is usable only until
	/// then.
	/// </summary>
	AudioSource PlayAudioClip3D(AudioClip clip, Vector3 position, float volume)
	{ 
	  GameObject go = new GameObject("One shot audio");
	  go.transform.position = position;
		
	  AudioSource source = go.AddComponent<AudioSource>();
	  	
	  source.clip = clip;
	  source.volume = volume;
	  source.rolloffMode = AudioRolloffMode.Linear;
		
	  source.Play ();
	  Destroy(go, clip.length);
		
	  return source;
	}
	
	AudioSource PlayAudioClipParent3D(AudioClip clip, Transform transform, float volume)
	{ 
		GameObject go = new GameObject("One shot audio");
		// Unlike PlayAudioClip3D, the sound object is parented to the given transform at its
		// origin, so it follows that transform.
		go.transform.parent=transform;
		go.transform.localPosition=Vector3.zero;
		AudioSource source = go.AddComponent<AudioSource>();
		// With linear rolloff, a minDistance of 300 keeps the sound at full volume within 300
		// units of the listener.
		source.minDistance=300;
		source.clip = clip;
		source.volume = volume;
		source.rolloffMode = AudioRolloffMode.Linear;
	
		source.Play ();
		Destroy(go, clip.length);
		return source;
	}
}
