/*
 * Acts as one of four buttons on mouse down, chosen by the first true flag in the order
 * WantedHelp, Back, QuitGame, with MTDown as the fallback. Each action plays the Button's audio
 * and writes into the GameScript on Game or calls a menu singleton.
 */
using UnityEngine;
using ZalteVio.ToddlerGarage;
using Rapid.Unity;

public class simpelOnMouseDown : MonoBehaviour 
{
    public GameObject Button, Game;
    public bool WantedHelp, Back, QuitGame;

    // Use this for initialization
    void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    void OnMouseDown()
    {
        if(WantedHelp)
        {
            Button.GetComponent<AudioSource>().audio.Play();
            this.Game.GetComponent<GameScript>().WantedHelp = true;
            this.Game.GetComponent<GameScript>().LerpTimmer = 0.5f;
            // Records the current camera position, the DarkLigth local position and its first
            // child's z rotation as the starting points, with both lerp timers set to 0.5.
            this.Game.GetComponent<GameScript>().CameraOldPosition = this.Game.GetComponent<GameScript>().MainCamera.transform.position;
            this.Game.GetComponent<GameScript>().OrgLerpTimmer = 0.5f;
            this.Game.GetComponent<GameScript>().DarkLigithOldPosition = this.Game.GetComponent<GameScript>().DarkLigth.transform.localPosition;
            this.Game.GetComponent<GameScript>().DarkLampOldRotation = this.Game.GetComponent<GameScript>().DarkLigth.transform.GetChild(0).transform.localRotation.eulerAngles.z;
        }
        else if (Back)
        {
            // Back is ignored, with no sound, while the star score screen is active and not yet
            // done.
            if (ZalteVio.ToddlerGarage.StarScoreScreen.Instance.IsDone || ZalteVio.ToddlerGarage.StarScoreScreen.Instance.Active == false)
            {
                Button.GetComponent<AudioSource>().audio.Play();
                this.Game.GetComponent<GameScript>().InMEnu = true;
                this.Game.GetComponent<GameScript>().ResetGame();
            }
        }
        else if (QuitGame)
        {
            Button.GetComponent<AudioSource>().audio.Play();
            ToddlerContentMenu.Instance.CloseGame();
        }
        else
        {
            Button.GetComponent<AudioSource>().audio.Play();
            this.Game.GetComponent<GameScript>().MTDown = true;
        }
    }
}
