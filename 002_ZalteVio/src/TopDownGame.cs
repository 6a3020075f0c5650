/*
 * A Unity component that runs one chase round: an intro countdown, then a phase where obstacles
 * scroll down and the car's progress clock races the thief's clock until the car catches up, or
 * the round fades to black and restarts. Start records the car's height, the base fall speed and
 * both countdown values, and RestartGame restores them, so Start must run before any restart. Each
 * Update plays the timed effects, then either runs the intro or moves obstacles, handles their
 * release times and collisions, and changes Life, Score and speed. updatelife and UpdateStar copy
 * Life and Score onto lists of icon objects.
 */
using UnityEngine;
using System.Collections.Generic;

//this is where the top down game logic happens
public class TopDownGame : MonoBehaviour
{
	public CarScript Car;
	public AudioClip Star;
	public AudioClip crash;
	public AudioClip Jump;

	/// <summary>
	/// Rate per second at which FalSpeed climbs toward WantedSpeed; slowing down uses twice this
	/// rate.
	/// </summary>
	public float SpeedAcelaration;
	public float MaxFalSpeed;
	/// <summary>
	/// Current downward speed of every obstacle; it is compared with the base value saved in Start
	/// to choose the thief clock's rate.
	/// </summary>
	public float FalSpeed;
	/// <summary>
	/// Car progress clock, checked against each obstacle's TimmerList and mapped over 0..50 onto
	/// PIcon's height.
	/// </summary>
	public float GameTimmer = 0.0f;
	public float WantedSpeed;
	/// <summary>
	/// While above zero, Bomb and RealOb hits cost nothing and FalSpeed is pushed toward
	/// WantedSpeed.
	/// </summary>
	public float invisibilityTimmer = 0;
	public float TimmerExtraSpeed;
	
	public ZalteVio.Movies.TDGame TDScript;
	
	public List<obsticaleScript> obsticaleList = new List<obsticaleScript>();

	/// <summary>
	/// Score needed for the Goal obstacle; if the goal's release time comes with a lower Score, the
	/// round reloads.
	/// </summary>
	public int LevelScoreCLear;
	/// <summary>
	/// Number of Point pickups that must be exceeded before they turn into one Score.
	/// </summary>
	public int SmalScoreCount;
	//car
	public int Score = 0;
	public int SmalStarCount;
	/// <summary>
	/// Pickups never raise this above 4, and RestartGame sets it to 4.
	/// </summary>
	public int Life = 0;
	public bool goalspawned = false;
	public bool Won = false;
	public bool Win = false;
	//thief
	public bool StartB = false;
	/// <summary>
	/// Set when the car's clock gets within 0.4 of the thief's clock; it stops collisions, obstacle
	/// release and the clocks.
	/// </summary>
	public bool SpawnThief = false;
	
	
	/// <summary>
	/// Base fall speed, captured from FalSpeed in Start; boosts and damage slowdowns return
	/// FalSpeed to it.
	/// </summary>
	float OriginolSpeed = 0;
	
	public Animator ThiefAnimator;
	
	public ParticleSystem PSys;
	
	/// <summary>
	/// StartTimmer and thiefStart are intro countdowns, with thiefStart running first; their Old
	/// copies let RestartGame restore them.
	/// </summary>
	public float StartTimmer;
	float OldStartTimmer;
	public float thiefStart; 
	float OldthiefStart;
	/// <summary>
	/// Bank light alpha, which moves back and forth between 0.75 and 1; BankLigthFade gives the
	/// direction.
	/// </summary>
	float BankLigthfadeTimmer = 1;
	
	float oldCpos;
	
	
	/// <summary>
	/// Lerp factor for the car's climb from oldCpos; it grows by deltaTime, so the climb takes
	/// about a second.
	/// </summary>
	float fade = 0;
	
		
	/// <summary>
	/// Thief progress clock; it starts 3.2 ahead of GameTimmer, and the chase is lost after 46.
	/// </summary>
	float theiftimmer = 0;
	
	public Transform PIcon;
	public Transform TIcon;

	public UvScrollScript UV1;
	public UvScrollScript UV2;

	public Transform BankTransform;
	
	public SpriteRenderer BankLigth;
	
	public ParticleEmitter MoneyEmitter;
	
	public Transform ThiefTransform;
	
	float LerpTheif;
	
	Vector3 Oldthiefpos;
	
	/// <summary>
	/// Slide factor for the side UI panels; at 0.62 per second it reaches 1 in about 1.6 s.
	/// </summary>
	float LerpUI = 0;
	
	public Transform RigthUI;
	public Transform LeftUI;
	public List<GameObject> LifeList;
	public List<GameObject> StarList;
	
	bool BankLigthFade = false;
	
	/// <summary>
	/// Time left on star power, set to 3.6 s when Score reaches 4; while it runs, hits are ignored.
	/// </summary>
	float StarTimmer;
	
	public GameObject Aura;
	
	/// <summary>
	/// Time left on the 1.4 s hit animation that tints and tilts the car.
	/// </summary>
	float LifeTimmer = 0;
	/// <summary>
	/// Local x that the left panel slides to; the right panel goes to the mirrored value.
	/// </summary>
	float UIXpos;
	public Material BlackMat;
	
	float AuraTimmer;
	public AudioClip AuraAudio;
	
	/// <summary>
	/// Recovery time after a hit; it slows the car's clock, speeds up the thief's clock and ignores
	/// further hits.
	/// </summary>
	float damageSlow = 0;
	
	// Use this for initialization
	void Start () 
	{
		// oldCpos is the height the car climbs from and is reset to by RestartGame.
		oldCpos = Car.transform.localPosition.y;
		OriginolSpeed = FalSpeed;
		theiftimmer = 3.2f;
		WantedSpeed = OriginolSpeed;
		ThiefAnimator.StopPlayback ();
		ThiefAnimator.gameObject.SetActive(false);
		OldthiefStart = thiefStart;
		OldStartTimmer = StartTimmer;
		updatelife ();
		// The left screen edge in world space is converted into LeftUI's local space, then moved
		// in by 40% of its sprite width so the panel stays partly on screen.
		UIXpos = Camera.main.ScreenToWorldPoint(Vector3.zero).x;
		UIXpos = LeftUI.transform.worldToLocalMatrix.MultiplyPoint(new Vector3(UIXpos, LeftUI.transform.position.y, LeftUI.transform.position.z)).x;
		if(LeftUI.GetComponent<SpriteRenderer>().sprite)
		{
			UIXpos += (LeftUI.GetComponent<SpriteRenderer>().sprite.bounds.size.x * 0.4f);
		}
		
		
		// sharedMaterial is changed, so every renderer using this material gets the offset.
		UV1.GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset = new Vector2(-0.00085f,0);
		UV2.GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset = new Vector2(-0.00085f,0);
		// The loader's Start is called directly, so the car light's sprite is in place before the
		// aura copies it; the component is then removed.
		if(Car.LLigth.GetComponent<Spriteloader>())
		{
			Car.LLigth.GetComponent<Spriteloader>().Start();
			Destroy(Car.LLigth.GetComponent<Spriteloader>());
			Aura.GetComponent<SpriteRenderer>().sprite = Car.LLigth.GetComponent<SpriteRenderer>().sprite;
		}
		else
		{
			Aura.GetComponent<SpriteRenderer>().sprite = Car.LLigth.GetComponent<SpriteRenderer>().sprite;
		}
		
		// In both branches the bank light and aura get the car light's sprite.
		if(BankLigth.GetComponent<Spriteloader>())
		{
			BankLigth.GetComponent<Spriteloader>().Start();
			Destroy(BankLigth.GetComponent<Spriteloader>());
			Aura.GetComponent<SpriteRenderer>().sprite = Car.LLigth.GetComponent<SpriteRenderer>().sprite;
			BankLigth.sprite = Car.LLigth.GetComponent<SpriteRenderer>().sprite;
		}
		else
		{
			Aura.GetComponent<SpriteRenderer>().sprite = Car.LLigth.GetComponent<SpriteRenderer>().sprite;
			BankLigth.sprite = Car.LLigth.GetComponent<SpriteRenderer>().sprite;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// After the catch, each scroller's Tiling drops by 0.35 per second to zero; obstacle
		// movement is scaled by UV1.Tiling, so the scene slows to a stop.
		if(SpawnThief)
		{
			UV1.Tiling -= Time.deltaTime * .35f;
			if(UV1.Tiling < 0)
			{
				UV1.Tiling = 0;
			}
			UV2.Tiling -= Time.deltaTime *  .35f;
			if(UV2.Tiling < 0)
			{
				UV2.Tiling = 0;
			}
		}
		
		AuraTimmer += Time.deltaTime;
		// The sine wave maps to 0..1, then 0..0.8, then 0.5..1.3, times 4, so the aura's scale
		// moves between 2 and 5.2 about every 1.57 s.
		float Scale = (((Mathf.Sin(AuraTimmer * 4) * 0.5f + 0.5f) * 0.8f) + 0.5f) * 4;
		Aura.transform.localScale = new Vector3(Scale,Scale,1);
		
		// Early in a round, including just after a restart sets the thief clock to 3.2, the black
		// overlay fades out at one alpha unit per second.
		if(theiftimmer < 10)
		{
			float color = BlackMat.color.a - Time.deltaTime;
			if(color < 0)
			{
				color = 0;
			}
			BlackMat.color = new Color(0,0,0,color);
		}
		
		if(LifeTimmer > 0)
		{
			LifeTimmer -= Time.deltaTime;
			// Hit animation, first 0.65 s. With x = LifeTimmer - 0.75, SHould2 comes out equal to
			// x, so the tint is (1, 1-2x, 1-2x, 1-x); at x = 0.65 it is strongly red and mostly
			// see-through. The tilt factor |(x/0.65 - 0.5)*1.4|*1.2 is 0.84 at both ends and 0 at
			// x = 0.325, so the car swings to -30 degrees and back.
			if(LifeTimmer > 0.75f)
			{
				float SHould6 = LifeTimmer - 0.75f;
				float SHould5 = SHould6 - (SHould6/2);
				if(SHould5 <0)
				{
					SHould5 = -SHould5;
				}
				SHould5 -=1;
				if(SHould5 <0)
				{
					SHould5 = -SHould5;
				}
				float SHould = SHould6 * 0.5f;
				float SHould2 = SHould6;
				SHould2 -= SHould;
				if(SHould <0)
				{
					SHould2 = -SHould2;
				}
				SHould2*=2;
				Car.GetComponent<SpriteRenderer>().color = new Color(1,1 - (SHould2 * 2),1 - (SHould2*2),1- SHould2);
				SHould5 -=0.2f;
				if(SHould5 <0)
				{
					SHould5 = -SHould5;
				}
				
				
				
				
				float SHould8 = LifeTimmer -0.75f;
				float SHould7 = 0.65f;
				float fracturedValue = SHould8/SHould7;
				fracturedValue = (fracturedValue-0.5f)*1.4f;
				if(fracturedValue <0)
				{
					fracturedValue = -fracturedValue;
				}
				Car.transform.rotation = Quaternion.Slerp(Quaternion.Euler(0,0,-30),Quaternion.identity,fracturedValue*1.2f);
			}
			else
			{
				// Last 0.75 s: the same tint using LifeTimmer itself, and the tilt swings to +30
				// degrees at LifeTimmer 0.375, ending at full white.
				float SHould5 = LifeTimmer - (LifeTimmer/2);
				if(SHould5 <0)
				{
					SHould5 = -SHould5;
				}
				SHould5 -=1;
				if(SHould5 <0)
				{
					SHould5 = -SHould5;
				}
				float SHould = LifeTimmer * 0.5f;
				float SHould2 = LifeTimmer;
				SHould2 -= SHould;
				if(SHould <0)
				{
					SHould2 = -SHould2;
				}
				SHould2*=2;
				Car.GetComponent<SpriteRenderer>().color = new Color(1,1 - (SHould2 * 2),1 - (SHould2*2),1- SHould2);
				
				
				
				
				float SHould8 = LifeTimmer;
				float SHould7 = 0.75f;
				float fracturedValue = SHould8/SHould7;
				fracturedValue = (fracturedValue-0.5f)*1.4f;
				if(fracturedValue <0)
				{
					fracturedValue = -fracturedValue;
				}
				Car.transform.rotation = Quaternion.Slerp(Quaternion.Euler(0,0,30),Quaternion.identity,fracturedValue*1.2f);
			}
			// The tint and tilt are set back once the timer has run out, because the formulas
			// above do not end exactly at white and upright.
			if(LifeTimmer <=0)
			{
				Car.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);
				Car.transform.rotation = Quaternion.identity;
			}
		}
		if(StarTimmer >0)
		{
			StarTimmer -= Time.deltaTime;
			// The aura is hidden for the last 0.35 s of star power; when the timer ends,
			// ResetScore clears Score.
			if(StarTimmer <=0.35f)
			{
				if(Aura.activeSelf)
				{
					Aura.SetActive (false);
				}
			}
			if(StarTimmer <=0)
			{
				ResetScore();
			}
		}
		if(!BankLigthFade)
		{
			// At 0.9 per second over a range of 0.25, each swing of the bank light takes about
			// 0.28 s.
			BankLigthfadeTimmer -= Time.deltaTime * .9f;
			if(BankLigthfadeTimmer < 0.75f)
			{
				BankLigthfadeTimmer = 0.75f;
				BankLigthFade = true;
			}
		}
		else
		{
			BankLigthfadeTimmer += Time.deltaTime * .9f;
			if(BankLigthfadeTimmer > 1)
			{
				BankLigthfadeTimmer = 1;
				BankLigthFade = false;
			}
		}
		
		
		BankLigth.color = new Color(1,1,1,BankLigthfadeTimmer);
		// Mathf.Lerp clamps its factor, so the icons stop at the top once their clock passes 50;
		// the thief icon gets an extra 0.1, so at its starting 3.2 its factor is 0.164.
		PIcon.transform.localPosition = new Vector3(0, Mathf.Lerp(-4.79162f,4.79162f,GameTimmer/50), PIcon.transform.localPosition.z);
		TIcon.transform.localPosition = new Vector3(0, Mathf.Lerp(-4.79162f,4.8916197f,(theiftimmer/50) + 0.1f), PIcon.transform.localPosition.z);
		
		
		// Intro order: thiefStart counts down, then StartTimmer counts down with the thief shown
		// and the panels sliding in, then the siren plays while the car climbs to 164.8307. The
		// chase starts only after the climb.
		if(!StartB)
		{
			if(thiefStart <= 0)
			{
				if(StartTimmer <= 0)
				{
					ThiefAnimator.StopPlayback ();
					if(!Car.SirenSource.isPlaying)
					{
						Car.SirenSource.Play ();
					}
					if(Car.transform.localPosition.y >= 164.8307f)
					{
						Car.transform.localPosition = new Vector3(Car.transform.localPosition.x, 164.8307f, Car.transform.localPosition.z);
						StartB = true;
						UV1.enabled = true;
						UV2.enabled = true;
						// The thief's position is saved so its final move can start from where the
						// intro left it.
						Oldthiefpos = ThiefTransform.transform.localPosition;
					}
					else
					{
						Car.transform.localPosition = new Vector3(Car.transform.localPosition.x, Mathf.Lerp(oldCpos,164.8307f,fade), Car.transform.localPosition.z);
						fade+= Time.deltaTime;
					}
					LerpUI += Time.deltaTime * .62f;
					if(LerpUI > 1)
					{
						LerpUI = 1;
					}
					LeftUI.transform.localPosition = new Vector3(Mathf.Lerp(-18,-UIXpos,LerpUI),LeftUI.transform.localPosition.y, LeftUI.transform.localPosition.z);
					RigthUI.transform.localPosition = new Vector3(Mathf.Lerp(18,UIXpos,LerpUI),RigthUI.transform.localPosition.y, RigthUI.transform.localPosition.z);
					
				}
				else
				{
					
					if(!ThiefAnimator.gameObject.activeSelf)
					{
						ThiefAnimator.gameObject.SetActive(true);
					}
					StartTimmer -= Time.deltaTime;
					
					LerpUI += Time.deltaTime * .62f;
					if(LerpUI > 1)
					{
						LerpUI = 1;
					}
					LeftUI.transform.localPosition = new Vector3(Mathf.Lerp(-18,-UIXpos,LerpUI),LeftUI.transform.localPosition.y, LeftUI.transform.localPosition.z);
					RigthUI.transform.localPosition = new Vector3(Mathf.Lerp(18,UIXpos,LerpUI),RigthUI.transform.localPosition.y, RigthUI.transform.localPosition.z);
				}
			}
			else
			{
				thiefStart -= Time.deltaTime;
			}
			
			
		}
		else
		{
			if(!SpawnThief)
			{
				// Money emission is 9/(gap*2.5), where gap is the thief clock minus the car clock;
				// for example, a gap of 3 gives 1.2 and a gap of 0.5 gives 7.2. A catch only
				// counts before the thief clock reaches 44.
				float Should = theiftimmer - GameTimmer;
				if(theiftimmer < 44 && Should <= 0.4f)
				{
					SpawnThief = true;
					Should = 1;
				}
				Should = 9/(Should * 2.5f);
				MoneyEmitter.minEmission = Should;
				MoneyEmitter.maxEmission = Should;
				if(SpawnThief)
				{
					MoneyEmitter.minEmission = 0;
					MoneyEmitter.maxEmission = 0;
				}
				
			}
			else if (LerpTheif < 1)
			{
				// After the catch, the thief moves to a fixed point over one second, and then the
				// round counts as won.
				LerpTheif += Time.deltaTime;
				ThiefTransform.transform.localPosition = Vector3.Lerp(Oldthiefpos,new Vector3(-207,0,64),LerpTheif);
				
			}
			else 
			{ 
				Win = true;
			}
			if(BankTransform.localPosition.y > -100f)
			{
				// The bank sinks by 500 units per second until it is below -100.
				BankTransform.localPosition -= new Vector3(0,Time.deltaTime * 500,0);
			}
			
			LerpUI += Time.deltaTime * .62f;
			if(LerpUI > 1)
			{
				LerpUI = 1;
			}
			LeftUI.transform.localPosition = new Vector3(Mathf.Lerp(-18,-UIXpos,LerpUI),LeftUI.transform.localPosition.y, LeftUI.transform.localPosition.z);
			RigthUI.transform.localPosition = new Vector3(Mathf.Lerp(18,UIXpos,LerpUI),RigthUI.transform.localPosition.y, RigthUI.transform.localPosition.z);
			
			
			if(!Win)
			{
				// Thief clock rates: 0.75 with star power, 1.2 while recovering, 0.93 at a changed
				// speed, 0.89 otherwise. The car clock also gains TimmerExtraSpeed per second
				// below, so with it at 1, normal play closes the gap by 0.11 per second, star
				// power by 0.35, and recovery widens it by 0.53.
				if(StarTimmer > 0)
				{
					GameTimmer += Time.deltaTime * TimmerExtraSpeed *0.1f;
					theiftimmer += Time.deltaTime * 0.75f;
				}
				else if(damageSlow > 0)
				{
					theiftimmer += Time.deltaTime * (1.2f);
					damageSlow -= Time.deltaTime;
					GameTimmer -= Time.deltaTime * TimmerExtraSpeed*0.33f;
				}
				else if(FalSpeed != OriginolSpeed)
				{
					theiftimmer += Time.deltaTime * (0.93f);
				}
				else
				{
					theiftimmer += Time.deltaTime * 0.89f;
				}
				// Between 44 and 46 on the thief clock the screen fades to black; after 46 the
				// round restarts.
				if(theiftimmer > 44f && !SpawnThief)
				{
					float color = BlackMat.color.a + Time.deltaTime;
					if(color > 1)
					{
						color = 1;
					}
					BlackMat.color = new Color(0,0,0,color);
				}
				
				if(theiftimmer > 46)
				{
					RestartGame();
					Car.ResetGame();
				}
			}
			
			if(invisibilityTimmer > 0)
			{
				// FalSpeed rises to WantedSpeed, and WantedSpeed goes back to base when the timer
				// ends.
				if(FalSpeed < WantedSpeed)
				{
					FalSpeed += Time.deltaTime * SpeedAcelaration;
					if(FalSpeed> WantedSpeed)
					{
						FalSpeed = WantedSpeed;
					}
				}
				invisibilityTimmer -= Time.deltaTime;
				if(invisibilityTimmer <= 0)
				{
					WantedSpeed = OriginolSpeed;
				}
			}
			else if (FalSpeed > OriginolSpeed)
			{
				
				// Above base speed, FalSpeed drops at twice the acceleration rate; it is set back
				// to base only if the car is still recovering from a hit.
				FalSpeed -= Time.deltaTime * SpeedAcelaration * 2f;
				if(FalSpeed<OriginolSpeed &&  damageSlow > 0)
				{
					FalSpeed = OriginolSpeed;
				}
			}
			else if ( damageSlow > 0)
			{
				
				// While recovering at base speed, FalSpeed keeps dropping until it is more than 3
				// below base, and is then set back to base.
				FalSpeed -= Time.deltaTime * SpeedAcelaration * 2f;
				if(FalSpeed < OriginolSpeed - 3)
				{
					FalSpeed = OriginolSpeed;
				}
			}
			
			if(!Win)
			{
				GameTimmer += Time.deltaTime * TimmerExtraSpeed;
			}
			
			bool reload = false;
			// Obstacles move down by FalSpeed per second; after the catch, UV1.Tiling scales that
			// speed down to zero.
			foreach(var OB in obsticaleList)
			{
				if(!SpawnThief)
				{
					OB.transform.position -= new Vector3(0,Time.deltaTime * (FalSpeed), 0);
				}
				else
				{
					OB.transform.position -= new Vector3(0,Time.deltaTime * (FalSpeed) * UV1.Tiling, 0);
				}
				
				// Once Score goes above the threshold, the goal is placed at y 897, only once per
				// round.
				if(OB.CurrentType == obsticaleScript.ObEnumType.Goal && !goalspawned && Score > LevelScoreCLear)
				{
					OB.transform.localPosition = new Vector3(OB.transform.localPosition.x,897,OB.transform.localPosition.z);
					goalspawned = true;
				}
				if(!Win) 
				{
					// ID points to the obstacle's next release time. When GameTimmer passes it,
					// the obstacle is moved, enabled and shown, and ID moves on. Once reload is
					// set, obstacles later in the list are not released in this frame.
					if (OB.ID < OB.TimmerList.Count)
					{
						if(!SpawnThief)
						{
							if(OB.TimmerList[OB.ID]< GameTimmer)
							{
								if(OB.CurrentType == obsticaleScript.ObEnumType.Goal)
								{
									if(Score < LevelScoreCLear)
									{
										reload = true;
									}
									else
									{
										OB.transform.localPosition = new Vector3(OB.transform.localPosition.x,897,OB.transform.localPosition.z);
									}
								}
								if(!reload)
								{
									OB.DOMovment();
									OB.enabled = true;
									OB.ID +=1;
									if(OB.renderer)
									{
										OB.renderer.enabled = true;
									}
								}
							}
						}
					}
				}
				// Collisions are checked only for released obstacles, and only while the round is
				// running and Life is above zero.
				if(OB.enabled && !Win && !SpawnThief && Life > 0)
				{
					if(OB.CheckCollision(Car.transform.position))
					{
						
						// During star power or recovery, only Life, Point and BombDetonator
						// pickups have an effect; everything else passes through.
						if(StarTimmer >0 || damageSlow > 0)
						{
							//bonus coins
							if(OB.CurrentType == obsticaleScript.ObEnumType.Life)
							{ 
								PlayAudioClipParent3D(Star, 1f);
								if(Life < 4)
								{	
									Life += 1;
								}
								updatelife();
							}
							if(OB.CurrentType == obsticaleScript.ObEnumType.Point)
							{ 
								PlayAudioClipParent3D(Star, 1f);
								SmalStarCount+= 1;
								// With SmalScoreCount 4, the fifth Point raises Score by one; once
								// Score is 3, every Point raises it.
								if(SmalStarCount > SmalScoreCount || Score ==3)
								{
									Score+=1;
									SmalStarCount = 0;
									UpdateStar();
								}
							}
							if(OB.CurrentType == obsticaleScript.ObEnumType.BombDetonator)
							{ 
								PlayAudioClipParent3D(Jump, 1f);
								// The detonator calls DisableChildren on every Bomb in the list,
								// not only the one nearby.
								foreach(var obsticaleBomb in obsticaleList)
								{
									if(obsticaleBomb.CurrentType == obsticaleScript.ObEnumType.Bomb)
									{
										obsticaleBomb.DisableChildren();
									}
								}
							}
						}
						else
						{
							
							
							if(OB.CurrentType == obsticaleScript.ObEnumType.Bomb)
							{
								// A hit costs one life and starts both 1.4 s timers, unless the
								// boost timer is still running.
								if(invisibilityTimmer <= 0)
								{
									PlayAudioClipParent3D(crash, 1f);
									Life-= 1;
									updatelife();
									LifeTimmer = 1.4f;
									damageSlow = 1.4f;
								}	
							}
							else if(OB.CurrentType == obsticaleScript.ObEnumType.BombDetonator)
							{
								PlayAudioClipParent3D(Jump, 1f);
								foreach(var obsticaleBomb in obsticaleList)
								{
									if(obsticaleBomb.CurrentType == obsticaleScript.ObEnumType.Bomb)
									{
										obsticaleBomb.DisableChildren();
									}
								}
							}
							else if(OB.CurrentType == obsticaleScript.ObEnumType.Point)
							{ 
								PlayAudioClipParent3D(Star, 1f);
								SmalStarCount+= 1;
								if(SmalStarCount > SmalScoreCount || Score ==3)
								{
									Score+=1;
									SmalStarCount = 0;
									UpdateStar();
								}
							}
							else if(OB.CurrentType == obsticaleScript.ObEnumType.BigPoint)
							{ 
								PlayAudioClipParent3D(Star, 1f);
								Score+=1;
								UpdateStar();
							}
							else if(OB.CurrentType == obsticaleScript.ObEnumType.Life)
							{ 
								PlayAudioClipParent3D(Star, 1f);
								if(Life < 4)
								{	
									Life += 1;
								}
								updatelife();
							}
							else if(OB.CurrentType == obsticaleScript.ObEnumType.RealOb)
							{
								if(invisibilityTimmer <= 0)
								{
									PlayAudioClipParent3D(crash, 1f);
									//hit, lose points, then lose control for a while
									Life-= 1;
									LifeTimmer = 1.4f;
									updatelife();
									damageSlow = 1.4f;
								}	
							}
							else if(OB.CurrentType == obsticaleScript.ObEnumType.SpeedBoost)
							{
								PlayAudioClipParent3D(Jump, 1f);
								// Gives 5.5 s of immunity; WantedSpeed is only capped here, not
								// raised.
								invisibilityTimmer = 5.5f;
								if(WantedSpeed > MaxFalSpeed)
								{
									WantedSpeed = MaxFalSpeed;
								}
							}
							else if(OB.CurrentType == obsticaleScript.ObEnumType.SlowDown)
							{
								PlayAudioClipParent3D(Jump, 1f);
								// Gives at least 0.6 s on the same timer, and adds 250 to
								// WantedSpeed only when the car is at base speed, capped at
								// MaxFalSpeed.
								if(invisibilityTimmer < 0.6f)
								{
									invisibilityTimmer = 0.6f;
								}
								if(FalSpeed == OriginolSpeed)
								{
									WantedSpeed += 250;
								}
								if(WantedSpeed > MaxFalSpeed)
								{
									WantedSpeed  = MaxFalSpeed;
								}
							}
							else if(OB.CurrentType == obsticaleScript.ObEnumType.Goal)
							{
								Win = true;
								// Deactivating the parent also turns off this object's hierarchy,
								// so Update stops running.
								transform.parent.gameObject.SetActive(false);
							}
						}
					}
				}
			}
			if(reload)
			{
				// A goal reached with too low a Score sends every obstacle back to y -197 and
				// restarts the whole round.
				foreach(var OB in obsticaleList)
				{
					OB.transform.localPosition = new Vector3(OB.transform.localPosition.x,-197,OB.transform.localPosition.z);
					OB.ResetChildren();
				}
				GameTimmer =0;
				
				RestartGame();
				Car.ResetGame();
			}
			if(Life <=0)
			{
				// At zero lives the screen fades to black over about a second, and the round
				// restarts when it is fully black.
				float color = BlackMat.color.a + Time.deltaTime;
				if(color > 1)
				{
					color = 1;
					RestartGame();
					Car.ResetGame();
				}
				BlackMat.color = new Color(0,0,0,color);
			}
			
		}
		
		// Space restarts the round at any time, in any phase.
		if(Input.GetKeyDown(KeyCode.Space))
		{
			RestartGame();
			Car.ResetGame();
		}
	}
	void updatelife()
	{
		// The first Life icons are shown and the rest hidden; for example, Life 2 with four icons
		// shows icons 0 and 1.
		for(var due = 0; due < LifeList.Count; due ++)
		{
			if(due >= Life)
			{
				LifeList[due].SetActive(false);
			}
			else
			{
				LifeList[due].SetActive(true);
			}
		}
	}
	void UpdateStar()
	{
		for(var due = 0; due < StarList.Count; due ++)
		{
			if(due >= Score)
			{
				StarList[due].SetActive(false);
			}
			else
			{
				StarList[due].SetActive(true);
			}
		}
		// Score 4 or more starts 3.6 s of star power with the aura and its sound; RestartGame
		// calls this with Score 0, so it does not start then.
		if(Score >= 4)
		{
			StarTimmer = 3.6f;
			Aura.SetActive(true);
			PlayAudioClipParent3D(AuraAudio, 1f);
		}
	}
	void ResetScore()
	{
		// SmalStarCount is not touched here, so partial Point progress carries over after star
		// power.
		for(var due = 0; due < StarList.Count; due ++)
		{
			StarList[due].SetActive(false);
		}
		Score = 0;
	}
	/// <summary>
	/// Puts every round field, the bank, the car, the panels, the background and the obstacles back
	/// to their starting state; Car.ResetGame is called after it by every caller here.
	/// </summary>
	void RestartGame ()
	{
		BankTransform.GetComponent<AudioSource>().Play ();
		BankTransform.localPosition = new Vector3(BankTransform.localPosition.x,198.8755f, BankTransform.localPosition.z);
		Car.transform.localPosition = new Vector3(0,oldCpos, Car.transform.localPosition.z);
		Car.SirenSource.Stop ();
		ThiefAnimator.gameObject.SetActive(false);
		GameTimmer = 0.0f;
		theiftimmer = 3.2f;
		thiefStart = OldthiefStart;
		StartTimmer = OldStartTimmer;
		
		UV1.enabled = false;
		UV2.enabled = false;
		UV1.GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset = new Vector2(-0.00085f,0);
		UV2.GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset = new Vector2(-0.00085f,0);
		
		// Only the first background child of each scroller is moved back, to a fixed height.
		UV1.ChildBGTransform[0].transform.localPosition = new Vector3(UV1.ChildBGTransform[0].transform.localPosition.x,324.3f, UV1.ChildBGTransform[0].transform.localPosition.z);
		UV2.ChildBGTransform[0].transform.localPosition = new Vector3(UV2.ChildBGTransform[0].transform.localPosition.x,624.6f, UV2.ChildBGTransform[0].transform.localPosition.z);
		// Life and Score are set before the icon refreshes so the icons match the new values.
		Life = 4;
		SmalStarCount = 0;
		Score = 0;
		updatelife();
		UpdateStar();
		StartB = false;
		// A caught thief or a won round is cleared too, so the new round starts as the first did.
		SpawnThief = false;
		Win = false;
		LerpTheif = 0;
		goalspawned = false;
		LerpUI = 0;
		LeftUI.transform.localPosition = new Vector3(-18,LeftUI.transform.localPosition.y, LeftUI.transform.localPosition.z);
		RigthUI.transform.localPosition = new Vector3(18,RigthUI.transform.localPosition.y, RigthUI.transform.localPosition.z);
		fade = 0;
		foreach(var OB in obsticaleList)
		{
			OB.transform.localPosition = new Vector3(OB.transform.localPosition.x,-197,OB.transform.localPosition.z);
			OB.ResetChildren();
		}
	}
	

	
	/// <summary>
	/// Plays a clip on a temporary object placed at the camera, with linear rolloff from 300 units,
	/// and destroys the object after the clip's length; the source is returned for further changes.
	/// </summary>
	AudioSource PlayAudioClipParent3D(AudioClip clip, float volume)
	{
		GameObject audioplayer = new GameObject("One shot audio2");
		audioplayer.transform.parent = transform.parent;
		audioplayer.transform.parent = Camera.main.transform; // placed the sound near the camera, but still overriden with the main sound
		audioplayer.transform.localPosition = Vector3.zero;
		AudioSource source = audioplayer.AddComponent<AudioSource>();
		source.minDistance = 300.0f;
		source.clip = clip;
		source.volume = volume;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.Play();
		Destroy (audioplayer, clip.length);
		return source;
	}
	
}
