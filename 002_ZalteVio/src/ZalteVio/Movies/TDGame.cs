/*
 * Runs a level-based mini-game whose progress counter lives in PlayerPrefs under
 * "SnakeLevelCleared". SetActive prepares the shared GameSelectionScript, and OnFadeIn
 * instantiates the level prefab and advances progress. Update polls the level's TopDownGame for
 * Win and moves on. Each level receives a reference back to this component through TDScript, and
 * SpawnEf is exposed for score effects. Progress milestones grant prizes through PrizeScreen and
 * trophies through StageTrophy.
 */
using Rapid;
using Rapid.Collections;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using Rapid.Xml;
using UnityEngine;
using Object = UnityEngine.Object;





    namespace ZalteVio.Movies
{



    public class TDGame : MiniGame
	{
		public enum State
		{
			Running,
			
			Solved
		}

        public GameObject GameObj;

        // Tools
        public AudioReference LaidPieceSound;
		public AudioReference SolvedSound;

        // Logic
        public float GameSpeedAdd = 0.0f;
        public int Level = 1;
        public int VisualLevel = 1;
        public int Score = 0;
        public int Life = 5;
		public int LevelsCLeared = 1;

		#region Unity / MiniGame

		void Start()
		{
		}

        public GameSelectionScript GameScript;
        public ParticleType SuperScoreEffect; //Make sure the particle has no scripts attached (I.E no subclasses)
        public AudioReference ScoreSound;

        /// <summary>
        /// Relies on InitializeGame having set up SuperScoreEffect and ScoreSound.
        /// </summary>
        public void SpawnEf(Vector3 Position)
        {
            SuperScoreEffect.Spawn(Position);
            ScoreSound.Play();
        }

        public override void InitializeGame()
        {
            // The stored clear count falls back to the field's starting value before it is read
            // here.
            PlayerPrefs.SetInt("SnakeLevelCleared", PlayerPrefs.GetInt("SnakeLevelCleared", LevelsCLeared));
            LevelsCLeared = PlayerPrefs.GetInt("SnakeLevelCleared");

            SuperScoreEffect.Initialize();
            ScoreSound.Initialize();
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
			base.gameObject.SetActive(active);

			if (active)
			{


                GameScript.transform.parent = transform;
                GameScript.GameLevelText = "SnakeLevelCleared";
                GameScript.Init(4);

                LevelsCLeared = PlayerPrefs.GetInt("SnakeLevelCleared");
                // A level still loaded keeps its Score and Life when the game is reactivated.
                if (!GameObj)
                {
                    Score = 0;
                    Life = 5;
                }

			}
			else
			{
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
            // Loads a level only while the selection object is hidden and none is loaded; with the
            // selection showing, this grants the gold prize instead.
            if (!GameScript.gameObject.activeSelf)
            {

                if (!GameObj)
                    {

                        EndScreen.Instance.SkyBackground.gameObject.SetActive(false);
                        GameObject Map;
                        // Every level uses the same prefab, and any Level other than 1 to 3 also
                        // resets Level to 1.
                        if (Level == 1)
                        {
                            Map = Resources.Load<GameObject>("Prefab/Level84TopDown");
                        }
                        else if (Level == 2)
                        {
                            Map = Resources.Load<GameObject>("Prefab/Level84TopDown");
                        }
                        else if (Level == 3)
                        {
                            Map = Resources.Load<GameObject>("Prefab/Level84TopDown");
                        }
                        else
                        {
                            Map = Resources.Load<GameObject>("Prefab/Level84TopDown");
                            Level = 1;
                        }

                        GameObj = Instantiate(Map) as GameObject;
                        // Gives the new level's TopDownGame a reference back to this component.
                        GameObj.GetComponentInChildren<TopDownGame>().TDScript = transform.GetComponent<TDGame>();
                        GameScript.GameRef = GameObj;
                        if (Level >= LevelsCLeared)
                        {
                            // Milestones are checked before the increment: a counter of 4 grants
                            // bronze and 7 silver, when a level at or above the counter is loaded.
                            if (LevelsCLeared == 4)
                            {
                                PrizeScreen.RewardBronze();
                            }
                            else if (LevelsCLeared == 7)
                            {
                                PrizeScreen.RewardSilver();
                            }
                            LevelsCLeared++;
                            PlayerPrefs.SetInt("SnakeLevelCleared", LevelsCLeared);
                        }
                    }
                }
                else
                {
                    PrizeScreen.RewardGold();
                }
		}

		public override void NextLevel()
		{
			

		}

        public void PreviousPuzzle()
        {
            
        }

        void InitPuzzle()
        {
            
        }

        void End(int Score)
        {
            // Final score
            EndScreen.Instance.Show(Score, this);

            enabled = false;



            Level = 1;
            VisualLevel = 1;
            Score = 0;
            Life = 5;
            GameSpeedAdd = 0.0f;
        }

        void NextLevel(int Score)
        {
            // Update has already incremented Level. A replay goes through StageSequence with the
            // score; otherwise Level 5 shows the bronze trophy (ID 0), 9 the silver (ID 1), and
            // any other level the stage sequence.
            if (Level < LevelsCLeared)
            {
                StageSequence.Instance.Show(this, Level - 1, Score);
            }
            else if (Level == 5)
            {
                StageTrophy.Instance.Show(this, 0);
            }
            else if (Level == 9)
            {
                StageTrophy.Instance.Show(this, 1);
            }
            else
            {
                StageSequence.Instance.Show(this, Level - 1, 0);

            }

            VisualLevel++;
            // Each win adds 0.25; End resets it to 0.
            GameSpeedAdd += 0.25f;
        }

		bool IsSolved()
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

		#endregion
		#region IGuiEventReciever

		public void OnClick(IGuiClickable sender, WorldPointer pointer)
		{
		}

		public void OnSubmit(TextInput sender)
		{
		}

		public void OnSnap(ScrollList sender)
		{
		}

		#endregion

		#region Gizmos

		void OnDrawGizmosSelected()
        {
        }

        #endregion
        public void Update()
        {
            if (GameScript.gameObject && !GameObj)
            {
                // The Win check keeps a just-won level, still waiting for its delayed Destroy,
                // from being adopted again after GameObj is cleared; an adopted level also gets
                // TDScript set.
                if ((GameScript.GameRef && !GameScript.GameRef.GetComponentInChildren<TopDownGame>().Win))
                {
                    GameObj = GameScript.GameRef;
                    GameObj.GetComponentInChildren<TopDownGame>().TDScript = transform.GetComponent<TDGame>();
                }
            }
            else if (!GameScript.gameObject.activeSelf && !GameObj)
            {
                GameScript.gameObject.SetActive(true);
            }
            if (GameObj)
            {
                if (GameObj.GetComponentInChildren<TopDownGame>().Win)
                {
                    Level++;
                    // The final branch runs when Level reaches 12, that is, after a win on level
                    // 11.
                    if (Level != 12)
                    {
                        NextLevel(0);
                        Destroy(GameObj, 2f);
                    }
                    else
                    {
                        // The gold trophy and a stored 14 follow only when the counter equals 12;
                        // either way, the level is destroyed at once and the selection shown
                        // again.
                        if (LevelsCLeared == Level)
                        {
                            StageTrophy.Instance.Show(this, 2);
                            PlayerPrefs.SetInt("SnakeLevelCleared", 1 + 13);
                        }
                        Destroy(GameObj);
                        GameScript.gameObject.SetActive(true);
                        LevelsCLeared = PlayerPrefs.GetInt("SnakeLevelCleared");
                    }

                    // Cleared so later frames stop polling the won level.
                    GameObj = null;
                }
            }
        }
    }
}
