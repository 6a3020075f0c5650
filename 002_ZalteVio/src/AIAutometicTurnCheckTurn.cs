/*
 * Runs a timed turn-change sequence each time this component is re-enabled after its first enable,
 * but only while the static is_game_Start flag is true. Measured from OnEnable: at 1.5 s it asks
 * UIDiceRollingObject to show the turn and zooms the camera out; at 3 s it animates the turn
 * indicator and dice; at 6 s it updates the upper-left corner; at 9 s it re-enables InputX. Which
 * side's materials appear depends on comparing the two turn counters with is_Harry_Player_1.
 * Everything is chained through Invoke by method name, so renaming a method silently breaks the
 * chain.
 */
using UnityEngine;
using PRIDALIN;

public class AIAutometicTurnCheckTurn : MonoBehaviour {

		public Camera MainCamera;
		public AudioClip clip_nextPlayerUp ;
		public GameObject BackButtonDisable;
		public PRIDALINAnimationCurve TurnIndicatorCurve;
		public UIControllerScript UIDiceRollingObject;
		public Camera zoomingCamera;
		public Transform uiCameraZoomOutPosition;
		public Material material_Harry_SmielyFace ;
		public Material material_Police_SmielyFace ;
		public Renderer UpperLeftCorner_ForTurnIndicator ;
		public GameObject pulie_Object_to_Assign;
		public GameObject Harry_Object_to_Assign;
		public GameObject hintIndicastorObject_Around_Dice;
		private bool FirstFrame = false;
		public Transform PlayerIndication_Upper_Position;
		public Transform PlayerIndication_Middle_Position;
		public Transform PlayerIndication_Bottom_Position;
		public Transform PlayerIndicationObjectAtEveryTurnEnd;
		public Material material_Harry_TurnIndicator ;
		public Material material_Police_TurnIndicator ;
		public Renderer Turn_Indicatror_ObjectRenendrar ;
		public GameObject DiceAnimationObject;
		public Transform DiceAnimationSourcePosition;
		public Transform DiceAnimationDestinationPosition;
		private float ZoomOutSize = 5;

		public GameObject upperLeft_playerIndicatorObject;
		public Transform upperLeft_playerIndicatorSourcePosition;
		public Transform upperLeft_playerIndicatorDestinationPosition;

		public static bool is_game_Start = false;

		/// <summary>
		/// Resets the flag at start, so the sequence only runs once the flag is set true again
		/// after this point.
		/// </summary>
		void Start () {
				is_game_Start = false;
		}

		void OnEnable () {
				// Unity calls OnEnable before Start, so on the very first enable the flag is
				// forced false and the sequence is skipped; only later enables can run it.
				if (!FirstFrame) {
						is_game_Start = false;
				}
		
				if (is_game_Start) {
			
						// When player 1's counter is ahead, the hint around the dice is shown 7 s
						// later.
						if (UIDiceRollingObject.turn_Counter_Player_1 > UIDiceRollingObject.turn_Counter_Player_2) {
								Invoke ("DiseHintIndicationActivation", 7);
						}
						PRIDALINZoomExtended.StopZoom (zoomingCamera);
						// Moving the zoom camera under this object's parent before zooming out
						// makes it zoom relative to that parent.
						zoomingCamera.transform.parent = this.transform.parent;
						Invoke ("zoomingOutAfterWholeChanceComplition", 1.5f);
						
			
						// In single-player mode, when player 1's counter is behind, the dice roll
						// is started automatically 9 s after enable.
						if (UIControllerScript.Is_Game_in_SinglePlayerMode && UIDiceRollingObject.turn_Counter_Player_1 < UIDiceRollingObject.turn_Counter_Player_2) {
				
								Invoke ("callDiceGenerationAfterDelay", 9);
						}
				}

				FirstFrame = true;

		}

		void OnDisable () {

				// Only these four invokes are cancelled on disable; the sound, upper-left and
				// InputX invokes scheduled later keep their timers.
				if (UIControllerScript.Is_Game_in_SinglePlayerMode) {
						CancelInvoke ("callDiceGenerationAfterDelay");
				}
		
				CancelInvoke ("zoomingOutAfterWholeChanceComplition");
				CancelInvoke ("DiseHintIndicationActivation");	
				CancelInvoke ("AnimateDiceAndPlayerIndicationAtEveryTurnEnd");
		}

		void callDiceGenerationAfterDelay () {
				UIDiceRollingObject.GenerateRendomNumberToDiceWithAnimation ();
		}

		void zoomingOutAfterWholeChanceComplition () {
				UIDiceRollingObject.checkForPlayerPiceAnimationToIndicateTurn ();
				PRIDALINZoomExtended.DoZoom (zoomingCamera, ZoomOutSize, uiCameraZoomOutPosition.position, 1);
				Invoke ("AnimateDiceAndPlayerIndicationAtEveryTurnEnd", 1.5f);
		}

		void DiseHintIndicationActivation () {
				hintIndicastorObject_Around_Dice.SetActive (true);
		}

		void AnimateDiceAndPlayerIndicationAtEveryTurnEnd () {
				PlayerIndicationObjectAtEveryTurnEnd.position = PlayerIndication_Upper_Position.localPosition;

				// Example: is_Harry_Player_1 true with counters 3 and 2 gives the Harry indicator;
				// with equal counters 2 and 2 the comparison fails and the Police one is used.
				if (UIDiceRollingObject.is_Harry_Player_1) {
						if (UIDiceRollingObject.turn_Counter_Player_1 > UIDiceRollingObject.turn_Counter_Player_2) {
								Turn_Indicatror_ObjectRenendrar.material = material_Harry_TurnIndicator;
						} else {
								Turn_Indicatror_ObjectRenendrar.material = material_Police_TurnIndicator;
						}
				} else {
						if (UIDiceRollingObject.turn_Counter_Player_1 > UIDiceRollingObject.turn_Counter_Player_2) {
								Turn_Indicatror_ObjectRenendrar.material = material_Police_TurnIndicator;
						} else {
								Turn_Indicatror_ObjectRenendrar.material = material_Harry_TurnIndicator;
						}
				}
		
				// The two sound delays, 1.3 s and 4.3 s, line up with the 1.2 and 4.2 figures
				// passed to the two indicator animations below.
				Invoke ("playSoudAtPlayerUpSound", 1.3f);
		
				PlayerIndicationObjectAtEveryTurnEnd.transform.DoAnimate (PlayerIndication_Middle_Position.localPosition, Animation2D.AnimationMode.Animate, false, 1.2f, TurnIndicatorCurve, 1, new Vector3 (1, 1, 1));
				PlayerIndicationObjectAtEveryTurnEnd.transform.DoAnimate (PlayerIndication_Bottom_Position.localPosition, Animation2D.AnimationMode.Animate, false, 4.2f, TurnIndicatorCurve, 1, new Vector3 (1, 1, 1));
		
				Invoke ("playSoudAtPlayerUpSound", 4.3f);
				DiceAnimationObject.transform.localPosition = DiceAnimationSourcePosition.localPosition;
				DiceAnimationObject.transform.DoAnimate (DiceAnimationDestinationPosition.localPosition, Animation2D.AnimationMode.Animate, false, 3, TurnIndicatorCurve, 1, new Vector3 (1, 1, 1));
				Invoke ("animateUpperLeftCorner", 3);
		
				Invoke ("SetOnInputX", 6);
		}

		void playSoudAtPlayerUpSound () {
				if (UIControllerScript.is_Sound_ON) {
						PlayAudioClipParent3D (clip_nextPlayerUp, MainCamera.transform, 1);
			
				}
		
		}

		void SetOnInputX () {
				InputX.enabled = true;
		}

		void animateUpperLeftCorner () {
				// Uses the same counter comparison as the indicator material, so the corner face
				// and the turn indicator always name the same side.
				if (UIDiceRollingObject.is_Harry_Player_1) {
						if (UIDiceRollingObject.turn_Counter_Player_1 > UIDiceRollingObject.turn_Counter_Player_2) {
								UpperLeftCorner_ForTurnIndicator.material = material_Harry_SmielyFace;
						} else {
								UpperLeftCorner_ForTurnIndicator.material = material_Police_SmielyFace;
						}
				} else {
						if (UIDiceRollingObject.turn_Counter_Player_1 > UIDiceRollingObject.turn_Counter_Player_2) {
								UpperLeftCorner_ForTurnIndicator.material = material_Police_SmielyFace;
						} else {
								UpperLeftCorner_ForTurnIndicator.material = material_Harry_SmielyFace;
						}
				}
				// Turns the back button's collider back on at this point in the sequence.
				BackButtonDisable.GetComponent<BoxCollider> ().enabled = true;


				upperLeft_playerIndicatorObject.transform.localPosition = upperLeft_playerIndicatorSourcePosition.localPosition;
				upperLeft_playerIndicatorObject.transform.DoAnimate (upperLeft_playerIndicatorDestinationPosition.localPosition, Animation2D.AnimationMode.Animate, false, 0, TurnIndicatorCurve, 1, new Vector3 (1, 1, 1));

		}

		/// <summary>
		/// Plays a one-off sound on a temporary object parented to the given transform at its
		/// origin, so the sound follows it. The object is destroyed after clip.length seconds,
		/// which means clip must not be null.
		/// </summary>
		private AudioSource PlayAudioClipParent3D (AudioClip clip, Transform transform, float volume) {
				GameObject go = new GameObject ("One shot audio2");
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				AudioSource source = go.AddComponent<AudioSource> ();
				source.minDistance = 300;
				source.clip = clip;
				source.volume = volume;
				source.rolloffMode = AudioRolloffMode.Linear;
				source.Play ();
				Destroy (go, clip.length);

				return source;
		}
}
