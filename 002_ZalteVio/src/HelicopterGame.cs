/*
 * Runs a level once the player craft's countdown ends. A distance-to-goal value counts down, and
 * when it runs out, or in star mode once the star count passes StarLimit, a landing pad is spawned
 * once and every MovmentScript gets ClearField. In star mode, running out of distance without
 * enough stars instead resets the movement scripts, GameTimmer and the distance, and sets
 * FirstTurnDone. It also shows life icons and a star progress bar, and stores Time.deltaTime in
 * Delta.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelicopterGame : MonoBehaviour {
	public List<MovmentScript> MovmentList;
	public HeliMovment Heli;
	public GameObject Pad;
	public GameObject PadInPlay;
	public Transform ProgObj;
	public Transform ProgScale;
	public Transform LifeHolderTrans;
	public float GameSpeed;
	public float DistanceToGoal;
	private float OriginalDistanceToGoal;
	public float GameTimmer;
	public int Life;
	public int Level;
	public int Sore;
	public int  StarLimit;
	public bool LevelClear;
	public bool SpawnPad;
	public bool Victory;
	public bool StarMode;
	public bool FirstTurnDone;
	
	public bool AddEffects;
	public bool StarScore;
	
	public bool WaterLevel;
	
	public float Delta;
	
	public List<GameObject> LifeList = new List<GameObject>();
	

	public void UpdateLife()
	{
		for(int i = 0; i<LifeList.Count; i++)
		{
			// Shows the first Life icons: with Life 2 and four icons, indices 0 and 1 are shown
			// and 2 and 3 hidden.
			if(i<=Life-1)
			{
				LifeList[i].SetActive(true);
			}
			else
			{
				LifeList[i].SetActive(false);
			}
		}
	}
	
	public void UpdateProgPos()
	{
		// The bar fills at Sore equal to StarLimit: 5 of 20 stars gives 0.25, a y scale of 2.8.
		float num = (float)Sore / (float)StarLimit;
		
		if(num>1)
		{
			num = 1;
		}
		ProgScale.localScale = new Vector3(ProgScale.localScale.x,11.2f*num,1);

	}
	
	
	
// Use this for initialization
	void Start () {
		
		Application.targetFrameRate = 60; //Set framerate to 60 fps
		
		UpdateLife();
		
		// Places both holders at the world x of the screen point 70 pixels from the left edge.
		float rx = Camera.main.ScreenToWorldPoint(new Vector3(70,0,0)).x;
		ProgObj.position = new Vector3(rx,ProgObj.position.y,ProgObj.position.z);
		LifeHolderTrans.position = new Vector3(rx,LifeHolderTrans.position.y,LifeHolderTrans.position.z);
		// Kept so a star-mode retry can restore the full distance.
		OriginalDistanceToGoal = DistanceToGoal;
	}
	public void Init()
	{
		foreach(MovmentScript ms in MovmentList)
		{
			// Entries whose objects are gone are skipped.
			if(ms)
				ms.Init();
		}
	}
// Update is called once per frame
	void Update () {
		
		Delta = Time.deltaTime; 
		
		
		
		// Nothing advances while the countdown is still running.
		if(!Heli.StartBool)
		{
			GameTimmer+=Time.deltaTime*1.35f;
			
			
			if(StarMode)
			{
				// The comparison is strictly greater, so with StarLimit 20 the pad needs 21 stars,
				// while the progress bar is full at 20.
				if(Sore>StarLimit)
				{
					SpawnPad = true;
				}
			}
			
			if(!SpawnPad)
			{
				if(DistanceToGoal>0)
				{
					// The distance falls at 1.35 per second, the same rate as GameTimmer.
					DistanceToGoal-=Time.deltaTime*1.35f;
					
					if(DistanceToGoal<0)
					{
						if(StarMode)
						{
							if(Sore>StarLimit)
							{
								SpawnPad = true;
							}
							else
							{
								foreach(MovmentScript MVM in MovmentList)
								{
									MVM.Rest();
								}
								
								GameTimmer = 0;
								DistanceToGoal = OriginalDistanceToGoal;
								FirstTurnDone = true;
							}
						}
						else
						{
							SpawnPad = true;
						}
					}
				}
			}
			else
			{
				// PadInPlay stays set after spawning, so only one pad is made while it exists.
				if(!PadInPlay)
				{
					if(!FirstTurnDone)
					{
						// The position given to Instantiate is replaced by the localPosition set
						// after parenting.
						PadInPlay =(GameObject) Instantiate(Pad,new Vector3(5.5f,-2.3f,9),Quaternion.identity);
						//Water change
						PadInPlay.transform.parent = transform.parent;
						if(WaterLevel)
						{
							PadInPlay.transform.localPosition = new Vector3(11.5f,-1.77f,11);
						}
						else
						{
							PadInPlay.transform.localPosition = new Vector3(11.5f,-2.2f,11);
						}
						PadInPlay.transform.localScale = new Vector3(2,2,2);
						PadInPlay.GetComponent<MovmentScript>().Game = GetComponent<HelicopterGame>();
						PadInPlay.GetComponent<MovmentScript>().Heli = Heli.transform;
						PadInPlay.transform.GetChild(0).GetComponent<Animator>().speed = 0.25f;
						
						// Both branches finish the same way, with ClearField called on every
						// movement script.
						for(int i = 0; i< MovmentList.Count; i++)
						{
							MovmentList[i].ClearField();
						}
					}
					else
					{
						PadInPlay =(GameObject) Instantiate(Pad,new Vector3(5.5f,-2.3f,9),Quaternion.identity);
						PadInPlay.transform.parent = transform.parent;
						//Water change
						if(WaterLevel)
						{
							PadInPlay.transform.localPosition = new Vector3(11.5f,-1.77f,11);
						}
						else
						{
							PadInPlay.transform.localPosition = new Vector3(11.5f,-2.2f,11);
						}
						PadInPlay.transform.localScale = new Vector3(2,2,2);
						PadInPlay.GetComponent<MovmentScript>().Game = GetComponent<HelicopterGame>();
						PadInPlay.GetComponent<MovmentScript>().Heli = Heli.transform;
						PadInPlay.transform.GetChild(0).GetComponent<Animator>().speed = 0.25f;
						
						
						for(int i = 0; i< MovmentList.Count; i++)
						{
							MovmentList[i].ClearField();
						}
					}
				}
			}
			
			
		}
	}
	
	
}
