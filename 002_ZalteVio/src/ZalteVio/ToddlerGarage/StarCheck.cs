/*
 * Shows the star row and drives level completion. GameScript sets AddStar after each find; Update
 * then lights the star child at index score and raises score, and the fifth star plays applause
 * and particles and sets showParticel. On the next frame, with score at five, the star-score
 * screen is shown, score goes back to 0 and VictoryScript's Victory flag is set. Later frames wait
 * until that screen reports IsDone, then hide the stars, close the screen and start the next level
 * with a new target.
 */
using UnityEngine;
using Rapid.Unity;

namespace ZalteVio.ToddlerGarage
{  
    public class StarCheck : MonoExtended
    {
        public GameObject VictoryObj;
        public GameObject Game;
        public GameObject ParticelEffect;
        public GameObject[] ChildeList;
        public bool showParticel = false;
        public float LerpValue = 0f;
        public bool Randombool = false;
        public int counter = 0;
        public bool AddStar = false;
        public GameObject Applause;
	    // Use this for initialization
	    void Start ()
        {
        
	    }
        void OnEnable()
        {
        }

        // Update is called once per frame
	    void Update ()
        {
            if (showParticel == true)
            {
                // Runs once per win, because score is set back to 0 right after; later frames take
                // the else branch and wait for the score screen.
                if (Game.GetComponent<GameScript>().score >= 5)
                {
                    if (Game.GetComponent<GameScript>().NigthMode)
                    {
                        StarScoreScreen.Instance.Show(10);
                    }
                    else
                    {
                        StarScoreScreen.Instance.Show(5);
                    }

                    Game.GetComponent<GameScript>().score = 0;

                // viktorykode
                    VictoryObj.GetComponent<VictoryScript>().Victory = true;
                }
                else
                {
                    if (StarScoreScreen.Instance.IsDone == true )
                    {
                        // Only the first star is checked; if it is lit, all of them are hidden.
                        if (ChildeList[0].activeSelf == true)
                        {
                            for (int i = 0; i < ChildeList.Length; i++)
                            {
                                ChildeList[i].SetActive(false);
                            }
                        }
                        StarScoreScreen.Instance.Hide();
                        Game.GetComponent<GameScript>().ChangeLevel();
                        Game.GetComponent<GameScript>().NewPersoneToFind();
                        showParticel = false;
                    }
                }
                // stoppar alla *^
                ParticelEffect.particleSystem.Stop();
                // reseterar
                counter = 0;
            }
            // A star that arrives while score is still 5 or more first clears the row and restarts
            // the count at 0.
            if (AddStar == true)
            {
                if (Game.GetComponent<GameScript>().score >= 5)
                {
                    // come in game, reset stars
                    if (ChildeList[0].activeSelf == true)
                    {
                        for (int i = 0; i < ChildeList.Length; i++)
                        {
                            ChildeList[i].SetActive(false);
                        }
                    }
                    Game.GetComponent<GameScript>().score = 0;
                }
                // A score of 0 to 4 selects the star to light, so ChildeList needs at least five
                // entries; the star that brings score to 5 starts the win sequence.
                ChildeList[Game.GetComponent<GameScript>().score].SetActive(true);
                AddStar = false;
                Game.GetComponent<GameScript>().score = Game.GetComponent<GameScript>().score + 1;
                // win proto type
                if (Game.GetComponent<GameScript>().score >= 5)
                {

                    Applause.audio.Play();


                    showParticel = true;
                    ParticelEffect.particleSystem.Play();
                }
            }
        }
        /// <summary>
        /// Hides every star; GameScript.ResetGame calls this when a game restarts.
        /// </summary>
        public void ClearData()
        {
            foreach (GameObject GameObethis in ChildeList)
            {
                GameObethis.SetActive(false);
            }
        }
            
    }
}
