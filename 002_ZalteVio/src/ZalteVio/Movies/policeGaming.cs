/*
 * Loads one prefab-based game while active and removes it when inactive; every other MiniGame
 * override is empty or forwards to the base class. GameObj is created and destroyed only in
 * SetActive, and End shows the end screen, disables the component and resets Level, VisualLevel,
 * Life and GameSpeedAdd.
 */
using UnityEngine;
namespace ZalteVio.Movies
{
    public class policeGaming : MiniGame
    {
        public enum State
        {
            Running,

            Solved
        }

        //Spawnable
        public Rapid.Unity.AudioReference ScoreSound;
        public Rapid.Unity.ParticleType SuperScoreEffect; //Make sure the particle has no scripts attached (I.E no subclasses)

        public GameSelectionScript GameScript;
        public GameObject GameObj;

        // Tools
        public Rapid.Unity.AudioReference LaidPieceSound;
        public Rapid.Unity.AudioReference SolvedSound;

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

        public override void InitializeGame()
        {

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
                // Reactivating while GameObj still exists keeps the running instance; a new one is
                // loaded only when none is present.
                if (!GameObj)
                {



                    GameObject Map;

                    // The prefab is loaded from Resources on each activation that needs a new
                    // instance.
                    Map = Resources.Load<GameObject>("Prefab/policeGame");

                    GameObj = Instantiate(Map) as GameObject;

                }
            }
            else
            {
                // Destroy takes effect at the end of the frame, so nulling GameObj right away
                // makes the next activation's check see it as gone.
                Destroy(GameObj);
                GameObj = null;

            }
        }

        public override void Continue()
        {
        }


        public override void OnFadeIn()
        {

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

            // Disabling the component stops Unity from calling Update on it.
            enabled = false;



            Level = 1;
            VisualLevel = 1;
            Score = 0;
            Life = 5;
            GameSpeedAdd = 0.0f;
        }

        void NextLevel(int Score)
        {

        }

        public void Update()
        {
        }

        bool IsSolved()
        {


            return true;
        }

        /// <summary>
        /// Pointer ownership is forwarded to MiniGame unchanged.
        /// </summary>
        public override bool AssignPointer(Rapid.Input.InputPointer pointer)
        {
            return base.AssignPointer(pointer);
        }

        public override void ReleasePointer(Rapid.Input.InputPointer pointer)
        {
            base.ReleasePointer(pointer);
        }

        #endregion
        #region IGuiEventReciever

        /// <summary>
        /// GUI handlers with empty bodies; events reaching them have no effect.
        /// </summary>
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

        #region Gizmos

        void OnDrawGizmosSelected()
        {
        }

        #endregion
    }
}
