/*
 * Runs a mini-game played as a series of twelve prefab levels, keeping a progress counter in
 * PlayerPrefs under "LabLevelCleared". SetActive hands the shared GameSelectionScript this game's
 * key and shows or tears down the current level. OnFadeIn instantiates the prefab for Level,
 * places it and its back button, and advances the stored progress. Update polls the level's
 * ObjectiveScript each frame: on AddStar it spawns a score effect, and on Win it moves on through
 * StageSequence, or through StageTrophy after the last level. StageTrophy then calls NextLevel,
 * OnFadeIn and Continue back on this object.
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
    public class LabGame : MiniGame
	{
		public enum State
		{
			Running,
			
			Solved
		}

		//Spawnable
		public AudioReference ScoreSound;
		public ParticleType SuperScoreEffect; //Make sure the particle has no scripts attached (I.E no subclasses)

        public GameSelectionScript GameScript;
        public GameObject GameObj;

        // Tools
        public AudioReference LaidPieceSound;
		public AudioReference SolvedSound;

        // Logic
        public float GameSpeedAdd = 0.0f;
        /// <summary>
        /// Values 1 to 12 select a prefab in OnFadeIn; Update increments it on each win, and 13
        /// means the last level was won.
        /// </summary>
        public int Level = 1;
        public int VisualLevel = 1;
        public int Score = 0;
        public int Life = 5;
		/// <summary>
		/// Mirrors the stored progress; OnFadeIn increments it when a level at or above it is
		/// loaded, not when that level is won.
		/// </summary>
		public int LevelsCLeared = 1;

		#region Unity / MiniGame

		void Start()
		{
		}

		public override void InitializeGame()
		{
            // The stored progress defaults to 1 when none has been saved yet, so a first
            // initialization starts from the first level.
            if (!PlayerPrefs.HasKey("LabLevelCleared"))
                PlayerPrefs.SetInt("LabLevelCleared", 1);
            LevelsCLeared = PlayerPrefs.GetInt("LabLevelCleared");
            GameScript.UpdateLevel(LevelsCLeared);

			// Both are used from Update, so they are set up once here before any level runs.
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

		/// <summary>
		/// Deactivating destroys the loaded level at once and shows the selection object again;
		/// activating keeps Score and Life while a level is still loaded.
		/// </summary>
		public override void SetActive(bool active)
		{
			base.gameObject.SetActive(active);

			if (active)
			{


                GameScript.transform.parent = transform;
                GameScript.GameLevelText = "LabLevelCleared";
                GameScript.Init(0);

                LevelsCLeared = PlayerPrefs.GetInt("LabLevelCleared");
                if (!GameObj)
                {
                    Score = 0;
                    Life = 5;
                }

			}
			else
			{
                GameScript.SetInactiveButonCamera();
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
            // A level is loaded only while the selection object is hidden and none is loaded yet;
            // with the selection showing, the menu camera tag and back button are restored
            // instead.
            if (!GameScript.gameObject.activeSelf)
            {

                if (!GameObj)
                    {

                        EndScreen.Instance.SkyBackground.gameObject.SetActive(false);

                        GameObject Map;
                        if (Level == 1)
                        {
                            Map = Resources.Load<GameObject>("Prefab/LakeLevelTest");
                        }
                        else if (Level == 2)
                        {
                            Map = Resources.Load<GameObject>("Prefab/FarmLevelTest");
                        }
                        else if (Level == 3)
                        {
                            Map = Resources.Load<GameObject>("Prefab/ZooLevelTest");
                        }
                        else if (Level == 4)
                        {
                            Map = Resources.Load<GameObject>("Prefab/ConstructionLevelTest");
                        }
                        else if (Level == 5)
                        {
                            Map = Resources.Load<GameObject>("Prefab/GardenLevelTest");
                        }
                        else if (Level == 6)
                        {
                            Map = Resources.Load<GameObject>("Prefab/TrainLevelTest");
                        }
                        else if (Level == 7)
                        {
                            Map = Resources.Load<GameObject>("Prefab/SeaLevelTest");
                        }
                        else if (Level == 8)
                        {
                            Map = Resources.Load<GameObject>("Prefab/SkyLevelTest");
                        }
                        else if (Level == 9)
                        {
                            Map = Resources.Load<GameObject>("Prefab/PercyLevelTest");
                        }
                        else if (Level == 10)
                        {
                            Map = Resources.Load<GameObject>("Prefab/WheelieLevelTest");
                        }
                        else if (Level == 11)
                        {
                            Map = Resources.Load<GameObject>("Prefab/TroyLevelTest");
                        }

                        else if (Level == 12)
                        {
                            Map = Resources.Load<GameObject>("Prefab/CalamityLevelTest");
                        }
                        else
                        {
                            // Any Level outside 1 to 12 loads the first prefab and restarts the
                            // count at 1.
                            Map = Resources.Load<GameObject>("Prefab/LakeLevelTest");
                            Level = 1;
                        }

                        GameObj = Instantiate(Map) as GameObject;
                        GameScript.GameRef = GameObj;

                        GameScript.UpdateButonCamera();
                        // Untagging the menu camera stops Camera.main from returning it while the
                        // level is up; the else branch below sets the tag back.
                        GameScript.MainCam.tag = "Untagged";
                        // Each level gets its own 1500-unit slot along x: Level 1 sits at x =
                        // -6000 and Level 12 at x = 10500, rotated 90 degrees about X.
                        GameScript.GameRef.transform.position = new Vector3((-5 + Level) * 1500, -505, 1000);
                        GameScript.GameRef.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));

                        GameScript.BackButton.GetComponent<LabButton>().MainCam = GameScript.GameRef.GetComponentInChildren<Camera>();
                        // The button keeps a fixed offset of (455, 10, 330) from the level's
                        // position, so it follows the level's slot.
                        GameScript.BackButton.transform.position = new Vector3((-5 + Level) * 1500 + 455, -495, 1330);

                        // Progress rises only when a level at or beyond the counter is loaded.
                        // Example: with the counter at 3, loading level 3 stores 4, while
                        // replaying level 2 changes nothing.
                        if (Level >= LevelsCLeared)
                        {
                            LevelsCLeared++;
                            PlayerPrefs.SetInt("LabLevelCleared", LevelsCLeared);
                        }
                    }
                }
                else
                {
                    GameScript.MainCam.tag = "MainCamera";
                    GameScript.MenuBackButton.SetActive(true);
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

            // Disabling the component stops Update from polling the level.
            enabled = false;



            Level = 1;
            VisualLevel = 1;
            Score = 0;
            Life = 5;
            GameSpeedAdd = 0.0f;
        }

        void NextLevel(int Score)
        {
            // Update has already incremented Level, so Level - 1 is the number of the level just
            // won.
            if (Level < LevelsCLeared)
            {
                StageSequence.Instance.Show(this, Level - 1, 0);
            }
           
                StageSequence.Instance.Show(this, Level - 1, 0);


           

            VisualLevel++;
            // Each win adds 0.25, so three wins give 0.75; End puts it back to 0.
            GameSpeedAdd += 0.25f;
        }

        public void Update()
        {
            // Adopts a level created through GameScript.GameRef. The Win check keeps a just-won
            // level, still waiting for its delayed Destroy, from being picked up again after
            // GameObj is cleared.
            if (GameScript.gameObject && !GameObj)
            {
                if ( (GameScript.GameRef && !GameScript.GameRef.GetComponentInChildren<LabyrinthGame.ObjectiveScript>().Win) )
                {
                    GameObj = GameScript.GameRef;
                }
            }
            else if (!GameScript.gameObject.activeSelf && !GameObj)
            {
                GameScript.gameObject.SetActive(true);
            }

            if (GameObj)
            {
                if (GameObj.GetComponentInChildren<LabyrinthGame.ObjectiveScript>().AddStar)
                {
                    // Fires on every frame that AddStar stays true, 65 units above the objective.
                    SuperScoreEffect.Spawn(GameObj.GetComponentInChildren<LabyrinthGame.ObjectiveScript>().transform.position + new Vector3(0, 65, 0));
                    ScoreSound.Play();
                }

                // A win on levels 1 to 11 shows the stage sequence and destroys the level two
                // seconds later; a win on level 12 makes Level 13 and takes the final branch.
                if (GameObj.GetComponentInChildren<LabyrinthGame.ObjectiveScript>().Win)
                {
                    Level++;
                    if (Level != 13)
                    {
                        GameScript.SetInactiveButonCamera();
                        NextLevel(0);
                        Destroy(GameObj, 2f);
                    }
                    else
                    {
                        // Holds on a first full run, where loading level 12 with the counter at 12
                        // raised it to 13: the gold trophy (ID 2) is shown and 14 stored. On a
                        // replay, the menu camera and back button are restored instead.
                        if (LevelsCLeared == Level)
                        {
                            StageTrophy.Instance.Show(this, 2);
                            PlayerPrefs.SetInt("LabLevelCleared", 1 + 13);
                        }
                        else
                        {
                            GameScript.MainCam.tag = "MainCamera";
                            GameScript.MenuBackButton.SetActive(true);
                        }
                        
                        GameScript.SetInactiveButonCamera();
                        Destroy(GameObj);
                        GameScript.gameObject.SetActive(true);
                        LevelsCLeared = PlayerPrefs.GetInt("LabLevelCleared");
                    }

                    // Cleared so later frames stop polling the won level.
                    GameObj = null;
                }
            }
		}

		bool IsSolved()
		{


			return true;
		}

		/// <summary>
		/// Pointer handling passes straight through to MiniGame.
		/// </summary>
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

		/// <summary>
		/// GUI handlers with empty bodies; clicks, submits and snaps have no effect here.
		/// </summary>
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
    }
}
