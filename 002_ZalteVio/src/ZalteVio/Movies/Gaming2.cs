/*
 * Runs a mini game level by level. For each Level it loads one prefab, hands it the level number
 * and the remaining Life, and keeps progress in the PlayerPrefs key "HeliLevelCleared". SetActive
 * attaches the shared GameSelectionScript and starts a fresh run when nothing is loaded. OnFadeIn
 * builds the level once the selection object is hidden. Update reads the instance's HelicopterGame
 * each frame to spawn score stars and report countdown ticks. On Victory it carries score and
 * lives into the next level; when Life reaches 0 it tears the level down and shows the selection
 * again.
 */
using UnityEngine;

using Rapid;
using Rapid.Unity;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity.Localization;

namespace ZalteVio.Movies
{
	public class Gaming2 : MiniGame
	{
		public enum State
		{
			Running = 0,
			Solved = 1
		} 

		public GameObject Ball;
		public GameObject GameObj;
		
		public AudioReference LaidPieceSound;
		public AudioReference SolvedSound;

		/// <summary>
		/// Level of the next prefab to load. Winning level 11 raises it to 12, which Update treats
		/// as the final clear. OnFadeIn sets it to 0 for any value outside 1 to 11.
		/// </summary>
		public int Level = 1;
        /// <summary>
        /// NextLevel raises VisualLevel by 1 and GameSpeedAdd by 0.25 after each win, and End
        /// resets both.
        /// </summary>
        public int VisualLevel = 1;
        /// <summary>
        /// Lives carried from one level instance to the next. They are copied into HelicopterGame
        /// before Init and read back after a win.
        /// </summary>
        public int Life = 5;
        public float GameSpeedAdd  = 0;

        public int Score = 0;

		public int LevelsCLeared = 1;
		public GameSelectionScript GameScript;

        public ParticleType StarParticles;
        public PoolReference Plus1;

        public PoolReference Count1;
        public PoolReference Count2;
        public PoolReference Count3;
        /// <summary>
        /// Last whole-second value of the start countdown, kept so that each tick is reported only
        /// once.
        /// </summary>
        int num;
		private void Start()
		{
		}
		
		public override void InitializeGame()
		{
			// The stored clear count falls back to the field's starting value before it is read here.
			PlayerPrefs.SetInt("HeliLevelCleared", PlayerPrefs.GetInt("HeliLevelCleared", LevelsCLeared));
			LevelsCLeared = PlayerPrefs.GetInt("HeliLevelCleared");

            StarParticles.Initialize();
            Plus1.Initialize();

            Count1.Initialize();
            Count2.Initialize();
            Count3.Initialize();
        }
		
		public override void ResetGame()
		{
		}
		
		public override void ClearGame()
		{
		}

		public override void QuitGame()
		{
			base.QuitGame();
		}
		
		public override void SetActive(bool active)
		{
			// Toggles this object directly rather than through base.SetActive.
			base.gameObject.SetActive(active);
			if (active)
			{
				GameScript.transform.parent = transform;
				GameScript.GameLevelText = "HeliLevelCleared";
				GameScript.Init(3);
                //Reset
                if (!GameObj)
                {
                    // A fresh run starts only when no level instance exists. An existing instance
                    // keeps the current score and lives.
                    Score = 0;
                    Life = 5;
                    EndScreen.Instance.SkyBackground.gameObject.SetActive(false);
                }
			}
			else
			{
				// Deactivating discards the level instance and returns to the selection object.
				Destroy(GameObj);
				GameObj = null;
				GameScript.gameObject.SetActive(true);
			}
		}
		
		public override void Continue()
		{
		}

        public override void OnFadeIn()
        {
         
			if(!GameScript.gameObject.activeSelf)
			{
				if(!GameObj)
				{
					EndScreen.Instance.SkyBackground.gameObject.SetActive(false);
					GameObject game;
					if(Level == 1)
						game = Resources.Load("Prefab/FlyGame5002 2") as GameObject;
					else if(Level == 2)
						game = Resources.Load("Prefab/FlyGame5002 4") as GameObject;
					else if(Level == 3)
						game = Resources.Load("Prefab/FlyGame5002 5") as GameObject;	
					else if(Level == 4)
						game = Resources.Load("Prefab/FlyGame5002 8") as GameObject;
					else if(Level == 5)
						game = Resources.Load("Prefab/FlyGame5002 6") as GameObject;
					else if(Level == 6)
						game = Resources.Load("Prefab/FlyGame5002 9") as GameObject;
					else if(Level == 7)
						game = Resources.Load("Prefab/FlyGame5002 7") as GameObject;
					else if(Level == 8)
						game = Resources.Load("Prefab/FlyGame5002 10") as GameObject;
					else if(Level == 9)
						game = Resources.Load("Prefab/FlyGame5002 11") as GameObject;
					else if(Level == 10)
						game = Resources.Load("Prefab/FlyGame5002 12") as GameObject;
					else if(Level == 11)
						game = Resources.Load("Prefab/FlyGame5002 13") as GameObject;
					else
					{
						// Any Level outside 1 to 11 loads the base prefab and marks Level as 0,
						// which HelicopterGame receives as level 1.
						game = Resources.Load("Prefab/FlyGame5002") as GameObject;
						Level = 0;
					}
					GameObj = Instantiate(game) as GameObject;
					if(Level == 0)
						GameObj.GetComponentInChildren<HelicopterGame>().Level = 1;	
					else
						GameObj.GetComponentInChildren<HelicopterGame>().Level = Level;
					// Level and Life are written to the component before Init is called on it.
					GameObj.GetComponentInChildren<HelicopterGame>().Life = Life;	
					GameObj.GetComponentInChildren<HelicopterGame>().Init();	
					GameScript.GameRef = GameObj;	
					
					// On the first play of a level the stored count is raised. Bronze is given at
					// a count of 4 and silver at 7, both checked before the increment. With a
					// stored count of 1 or more, Level 0 never counts as a first play.
					if(Level >= LevelsCLeared)
					{
						if(LevelsCLeared == 4)
							PrizeScreen.RewardBronze();
						else if(LevelsCLeared == 7)
							PrizeScreen.RewardSilver();
						LevelsCLeared ++;

						PlayerPrefs.SetInt("HeliLevelCleared",LevelsCLeared);
						
					}
				}
			}
			else 
				PrizeScreen.RewardGold();
				
				
         
        }
		
		public void AddScoreEffect(Vector3 pos,bool Score)
        {
            StarParticles.Spawn(pos);
        }
        public void AddCountEffect(Vector3 pos,int Num)
        {
	
        }
		
		public override void NextLevel()
		{
		}
		
		public void PreviousPuzzle()
		{
		}
		
		private void InitPuzzle()
		{
		}
		
		/// <summary>
		/// Shows the end screen with the score, disables this component, and sets Level,
		/// VisualLevel, Life and GameSpeedAdd back to their starting values.
		/// </summary>
		private void End(int Score)
		{
			EndScreen.Instance.Show(Score, this);
			base.enabled = false;
			Level = 1;
			VisualLevel = 1;
			Score = 0;
			Life = 5;
			GameSpeedAdd = 0f;
		}
		/// <summary>
		/// Runs after Level has been raised. On replays, StageSequence receives the level's score.
		/// On first clears, a trophy is shown on reaching level 5 or 9; otherwise a stage screen is
		/// shown with a score of 0.
		/// </summary>
		private void NextLevel(int Score)
		{
			if(Level < LevelsCLeared)
				StageSequence.Instance.Show(this,Level-1, Score);
			else
			{
				if(Level == 5)
					StageTrophy.Instance.Show(this,0);
				else if(Level == 9)
					StageTrophy.Instance.Show(this,1);
				else
					StageSequence.Instance.Show(this,Level-1, 0);
			}
			VisualLevel++;
			GameSpeedAdd += 0.25f;
		}
		public void Update()
		{
			// When no instance is held, this adopts GameScript.GameRef unless it already reports
			// Victory. That way a won level waiting for its delayed destroy is not picked up
			// again.
			if(GameScript.gameObject && !GameObj)
			{
				if(GameScript.GameRef && !GameScript.GameRef.GetComponentInChildren<HelicopterGame>().Victory)
				{
					GameObj = GameScript.GameRef;
				}
			}
			else if(!GameScript.gameObject.activeSelf && !GameObj)
				GameScript.gameObject.SetActive(true);
			if(GameObj)
			{
				// AddEffects is a one-shot flag. After stars spawn at the Heli object's position,
				// both it and StarScore are cleared so the effect fires only once.
				if(GameObj.GetComponentInChildren<HelicopterGame>().AddEffects)
				{
					AddScoreEffect(GameObj.GetComponentInChildren<HelicopterGame>().Heli.transform.position,GameObj.GetComponentInChildren<HelicopterGame>().StarScore);
					GameObj.GetComponentInChildren<HelicopterGame>().AddEffects = false;
                    GameObj.GetComponentInChildren<HelicopterGame>().StarScore = false;
				}
                if(GameObj.GetComponentInChildren<HeliMovment>().StartTimmer > 0)
                {
                    // Only the integer part of the timer is compared. For example, a timer going
                    // 2.9, 2.4, 1.8 reports 2 and then 1.
                    if(num != (int)GameObj.GetComponentInChildren<HeliMovment>().StartTimmer)
                    {
                         num = (int)GameObj.GetComponentInChildren<HeliMovment>().StartTimmer;
                        AddCountEffect(Vector3.zero,num);
                    }
                }
				if(GameObj.GetComponentInChildren<HelicopterGame>().Victory)	
				{
					Level ++;
					// A Level of 12 means level 11 was just won. For any other win, the level's
					// Sore is added to Score, Life is carried forward, and the instance is
					// destroyed after 2 seconds.
					if(Level != 12)
					{
						NextLevel(GameObj.GetComponentInChildren<HelicopterGame>().Sore);
						Score += GameObj.GetComponentInChildren<HelicopterGame>().Sore;
						Life = GameObj.GetComponentInChildren<HelicopterGame>().Life;
						Destroy(GameObj,2);
						GameObj = null;
					}
					else
					{
						// The final trophy and the stored value 14 come only when level 11 was
						// played for the first time, which left the count at 12.
						if(LevelsCLeared == Level)	
						{
							StageTrophy.Instance.Show(this,2);
							PlayerPrefs.SetInt("HeliLevelCleared",14);							
						}
						Destroy(GameObj);
						GameScript.gameObject.SetActive(true);
						LevelsCLeared = PlayerPrefs.GetInt("HeliLevelCleared");
					}
				}
				else if(GameObj.GetComponentInChildren<HelicopterGame>().Life == 0)
				{
					transform.GetChild(0).GetComponent<GameSelectionScript>().SetActive(true);
					Destroy(GameScript.GameRef);
					GameScript.GameRef = null;
					Destroy(GameObj,2);
					GameObj = null;
				}
			}
		}
		
		private bool IsSolved()
		{
			return true;
		}
		
		public override bool AssignPointer(InputPointer pointer)
		{
			return base.AssignPointer(pointer);
		}
		
		public override void ReleasePointer(InputPointer pointer)
		{
			base.ReleasePointer(pointer);
		}
		
		#region IGuiEventReciever implementation
		
		public void OnClick(Rapid.Unity.Gui.IGuiClickable sender, Rapid.Unity.Gui.WorldPointer pointer)
		{
		}

		public void OnSubmit(Rapid.Unity.Gui.TextInput sender)
		{			
		}

		public void OnSnap(Rapid.Unity.Gui.ScrollList sender)
		{
		}
		
		#endregion
		
		private void OnDrawGizmosSelected()
		{
		} 
	}
}
