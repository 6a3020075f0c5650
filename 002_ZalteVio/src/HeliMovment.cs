/*
 * Drives the player craft: a start countdown with lights and sound, then per-frame vertical motion
 * from a value that gravity lowers and taps raise, with a bounce at the floor and a damped stop at
 * the ceiling. It also blinks the current life icon, pulses an aura with a repeating engine sound,
 * swaps damage sprites that are undone when DamagedTimmer runs out, spins the craft while StarLoop
 * holds instead of moving it, and eases it to a set height. It reads HelicopterGame state (Life,
 * LifeList, LevelClear, WaterLevel). StartBlink, StarLoop, MoveYPosbool and DonTJump are only
 * cleared here, so they are set from outside this file.
 */
using UnityEngine;

public class HeliMovment : MonoBehaviour {
	public bool StartBool = true;
	public HelicopterGame Game;
	public Vector3 Pos = Vector3.zero;
	/// <summary>
	/// Vertical displacement added to position once per frame, not multiplied by deltaTime.
	/// </summary>
	public float DragforceDown;
	public float falldownSpeed;
	public float SppedTran = 2;
	public float DamagedTimmer;
	public float FadeValue;
	public float FadeSpeed;
	public float ScaleValue;
	public bool FadeDown;
	public AudioClip StarSound;
	public AudioClip JumpSound;
	public bool StarLoop;
	public int SListNum;
	public GameObject Aura;
	public Sprite DamageSprite;
	public Sprite DamageSpriteElectricuted;
	public float StarTimmer;
	private bool Increas;
	public RuntimeAnimatorController Org;
	public RuntimeAnimatorController Invi;

	public AudioClip EngienSound;
	private AudioSource Engien;
	public bool StartBlink;
	private float _BlinkTImmer;
	private bool _Blink;
	private int _blinkCounter;

	public float DilayJump;       //This is here so the player dousnt waist jump by holding down mouse botten at start of the game...isht
	public float WantedYPos;
	public float OldYPos;
	public bool MoveYPosbool;
	private float Tran;

	/// <summary>
	/// Reset to false at the end of every Update, so it must be set again each frame to block a
	/// tap.
	/// </summary>
	public bool DonTJump;
	public bool MovmentHitted;
	public GameObject StartHolder;
	public GameObject RedLigth;
	public GameObject GreenLigth;
	public AudioClip StartSound;
	public float StartTimmer = 4.8f;


	//Temp edit for waterlevel
	private float BottomLine = -0.8f;



	// Use this for initialization
	void Start () {
		DragforceDown = 0;
		// Every vertical speed, cap and jump is multiplied by this parent x scale, so a scale of 2
		// doubles them.
		ScaleValue = transform.parent.localScale.x;





		if(Game.WaterLevel)
		{
			BottomLine = -0.4f;
		}
	}
	private void MoveSList()           //Remade to use time and not frames.
	{
		StarTimmer -= Time.deltaTime;
		if(StarTimmer < 0)
		{
			StarTimmer = 0;
			StarLoop = false;
		}
		
		
		Quaternion Qu = transform.rotation;
		// Each 2.5 seconds of remaining timer is one full turn: StarTimmer 2.5 gives -360 degrees,
		// 1.25 gives -180, and 0 leaves the craft upright.
		Qu.eulerAngles = new Vector3(0,0,(360*StarTimmer/-2.5f));
		transform.rotation = Qu;
	}
	// Update is called once per frame
	void Update () 
	{
		MovmentHitted = false;
		if(MoveYPosbool)
		{
			// At 2.5 per second the ease from OldYPos to WantedYPos takes 0.4 seconds.
			Tran+=Time.deltaTime*2.5f;
			if(Tran>1)
			{
				Tran = 1;
				MoveYPosbool = false;
			}
			transform.position = new Vector3(transform.position.x, Mathf.Lerp(OldYPos,WantedYPos,Tran),transform.position.z);
			if(!MoveYPosbool)
			{
				// Resetting Tran lets the next move start again from OldYPos.
				Tran = 0; 
			}
		}


		if(StartBlink)
		{
			
			
			// The icon alternates shown and hidden every 0.2 seconds, starting hidden. The counter
			// rises at each return to shown, so the blink stops after five cycles, about 2
			// seconds, and leaves the icon visible.
			if(_Blink)
			{
				// Guards against index -1 when Life is 0.
				if(0<=Game.Life-1)
				{
					if(!Game.LifeList[Game.Life-1].activeSelf)
					{
						Game.LifeList[Game.Life-1].SetActive(true);
					}
				}

				if(_BlinkTImmer < 0.2f)
				{
					_BlinkTImmer+=Time.deltaTime;
					if(_BlinkTImmer >=0.2f)
					{
						_Blink = false; 
						_BlinkTImmer = 0; 
					}
				}
			}
			else
			{
				if(0<=Game.Life-1)
				{
					if(Game.LifeList[Game.Life-1].activeSelf)
					{
						Game.LifeList[Game.Life-1].SetActive(false);
					}
				}
				if(_BlinkTImmer < 0.2f)
				{
					_BlinkTImmer+=Time.deltaTime;
					if(_BlinkTImmer >=0.2f)
					{
						_Blink = true; 
						_BlinkTImmer = 0; 
						_blinkCounter++;
					}
				}
			}
			
			if(_blinkCounter>4)
			{
				_blinkCounter = 0;
				_Blink = true; 
				_BlinkTImmer = 0; 
				StartBlink = false;
				
				
				
				if(0<=Game.Life-1)
				{
					if(!Game.LifeList[Game.Life-1].activeSelf)
					{
						Game.LifeList[Game.Life-1].SetActive(true);
					}
				}
			}
			
		}
		if(Aura.activeSelf)
		{
			// The one-shot object is destroyed at clip end, after which Unity's null check is
			// true, so the sound restarts and keeps playing while the aura is active.
			if(!Engien)
			{
				Engien =PlayAudioClipParent3D( EngienSound , Camera.main.transform , 1);
			}
			// sharedMaterial changes the material asset itself, so every renderer using it pulses
			// together.
			float F = Aura.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_TintColor").a;
			if(Increas)
				F+= Time.deltaTime*1f;
				
			else
				F-= Time.deltaTime*1f;
				
			// Alpha ping-pongs between 0.5 and 1 at 1 per second, half a second each way.
			if(F>1)
			{
				F = 1;
				Increas = false;
			}
			else if(F<0.5f)
			{
				F = 0.5f;
				Increas = true;
			}
			
			Aura.GetComponent<MeshRenderer>().sharedMaterial.SetColor("_TintColor",new Color(1,1,0,F));
		}
		else
		{
			if(Engien)
			{
				Engien.Stop();
			}
		}
		// StartTimmer counts down from 4.8. The red light shows from 3 to 2.5 and again from 2 to
		// 1.5, the green light from 1 to 0.2, and below 0 play begins.
		if(StartBool)
		{
			StartTimmer -= Time.deltaTime;
			if(StartTimmer<1)
			{
				
				if(StartTimmer>0.2f)
				{
					if(!GreenLigth.activeSelf)
						GreenLigth.SetActive(true);
				}
				
			}
			else if(StartTimmer<2)
			{
				if(StartTimmer>1.5f)
				{
					if(!RedLigth.activeSelf)
						RedLigth.SetActive(true);
				}
				else
				{
					RedLigth.SetActive(false);
				}
			}
			else if(StartTimmer<3)
			{
				// The sound plays only on the frame the red light is first shown.
				if(StartTimmer>2.5f)
				{
					if(!RedLigth.activeSelf)
					{
						PlayAudioClipParent3D( StartSound , Camera.main.transform , 1);
						RedLigth.SetActive(true);
					}
				}
				else
				{
					RedLigth.SetActive(false);
				}
			}
			
			if(StartTimmer< 0)
				StartBool = false;
		}
		else
		{
			// The start banner rises 1 unit per second until local y reaches 10, then is hidden.
			if(StartHolder.transform.localPosition.y<10)
			{
				StartHolder.transform.localPosition += new Vector3(0,Time.deltaTime*1f,0);
			}
			else
			{
				if(StartHolder.activeSelf)
				{
					StartHolder.SetActive(false);
				}
			}
			
			// Once the damage time is used up, this undoes DamagedSprite and turns off the aura
			// with its original animator controller; the timer keeps running below zero.
			if(!(DamagedTimmer>0))
			{
				if(!GetComponentInChildren<Animator>().enabled)
				{
					
					GetComponentInChildren<SpriteRenderer>().color = new Color(1,1,1);
					GetComponentInChildren<SpriteRenderer>().sprite = DamageSprite;
					
					GetComponentInChildren<Animator>().enabled = true;
				}
				
				if(Aura.activeSelf)
				{
					Aura.SetActive(false);
					transform.GetChild(0).GetComponent<Animator>().runtimeAnimatorController = Org;
				}
			}
			DamagedTimmer -= Time.deltaTime;
			
			// The clamp runs before gravity and before a tap, so a value set late in the previous
			// frame is cut to the range here before it moves the craft.
			if(DragforceDown >0.036f*ScaleValue)
			{
				DragforceDown = 0.036f*ScaleValue;
			}
			if(DragforceDown < -0.055f*ScaleValue)
			{
				DragforceDown = -0.055f*ScaleValue;
			}
			
			if(DragforceDown > -0.055f*ScaleValue)
				DragforceDown -= Time.deltaTime*falldownSpeed*ScaleValue;
			
			
			if(!Game.LevelClear)  //From game
			{
				if(!StarLoop)
				{
					if(DilayJump<=0)
					{
						// Only the first touch and only the frame it begins count as a tap.
						if(Input.touches.Length>0)
						{
							if(!DonTJump)
							{
								if(Input.touches[0].phase==TouchPhase.Began)
								{
									Jump(1); 
								}
							}
						}
					}
				}
			}
			if(DilayJump>0)
			{
				DilayJump -= Time.deltaTime;
				DragforceDown = 0; 
			}
			
			if(!StarLoop)
				transform.position+= new Vector3(0,DragforceDown,0);
			else
				MoveSList();
			
			
			if(!Game.LevelClear)
			{
				if(transform.localPosition.y < -0.8f)
				{
					if(!Game.LevelClear)
					{
						// The reflected value is always below 5.5 and so becomes 5.5, above the
						// 0.036×ScaleValue cap. Next frame's clamp makes every floor hit rebound
						// at the top rising speed.
						DragforceDown = -DragforceDown *0.5f;
						if(DragforceDown < 5.5f)
							DragforceDown = 5.5f;
						
						PlayAudioClipParent3D(  JumpSound , Camera.main.transform , 1);
					}
					transform.localPosition = new Vector3(transform.localPosition.x,-0.8f,transform.localPosition.z);
				}
			}
			else
			{
				// After the level is clear there is no bounce; the craft just rests on BottomLine.
				if(transform.localPosition.y < BottomLine)
				{
					transform.localPosition = new Vector3(transform.localPosition.x,BottomLine,transform.localPosition.z);
				}
			}
			if(transform.localPosition.y > 2.8f)
			{
				// At the ceiling the motion is reversed and cut to 30 percent.
				DragforceDown = -DragforceDown*0.3f;
				transform.localPosition = new Vector3(transform.localPosition.x,2.8f,transform.localPosition.z);
			}
		}
		DonTJump = false;
	}
	public void DamagedSprite(bool Thunder)
	{
		// The check on the animator makes repeated hits during damage leave the first damage
		// sprite in place. Disabling the animator keeps the chosen sprite until Update restores
		// it.
		if(GetComponentInChildren<Animator>().enabled == true)
		{
			
			if(Thunder)
			{
				GetComponentInChildren<SpriteRenderer>().sprite = DamageSpriteElectricuted;
			}
			else
			{
				GetComponentInChildren<SpriteRenderer>().sprite = DamageSprite;
				GetComponentInChildren<SpriteRenderer>().color = new Color(1,0.5f,0.5f);
			}
			
			GetComponentInChildren<Animator>().enabled = false;
		}
	}
	public void Jump(float Multiplyer)
	{
		// A tap adds 0.05×ScaleValue, more than the 0.036×ScaleValue cap. Update calls this after
		// clamping, so the full boost moves the craft on the tap frame, then the next frame cuts
		// it to the cap.
		DragforceDown += 0.05f*Multiplyer*ScaleValue;
	}
	
	
	/// <summary>
	/// Creates a child audio object at the given transform's origin, plays the clip once with
	/// linear rolloff from distance 300, and returns its source.
	/// </summary>
	private  AudioSource PlayAudioClipParent3D( AudioClip clip, Transform transform, float volume ){
		GameObject Obj = new GameObject("One shot audio");
		
		Obj.transform.parent = transform;
		Obj.transform.localPosition = Vector3.zero;
		
		AudioSource Ado = Obj.AddComponent<AudioSource>();
		
		Ado.clip = clip;
		Ado.volume = volume;
		
		Ado.minDistance = 300;
		Ado.rolloffMode = AudioRolloffMode.Linear;
		
		Ado.Play();
		
		// The object lives only for one play of the clip, so the returned source becomes null
		// afterwards.
		Destroy(Obj, clip.length);
		return Ado;
	}
}
