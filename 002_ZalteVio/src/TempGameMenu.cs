/*
 * Draws a two-level menu with Unity's immediate-mode OnGUI, where each level is a scene object
 * that is switched on when its button is clicked. Five public bool flags are the only state.
 * FlyGame and Labyrinth open a grid of level buttons. LoadedGame marks that a level object is
 * active, and while it is true only a Back button is drawn. Back deactivates every level object,
 * turns MainCam back on, clears every flag and resets BlackMa's color.
 */
using UnityEngine;

/// <summary>
/// Every GameObject field is dereferenced without a null check, so each one must be assigned in the
/// Inspector before its button or Back is pressed.
/// </summary>
public class TempGameMenu : MonoBehaviour {
	//for the demo
	//This will be just a temporary script to get acces to the different levels. 
	public bool FlyGame = false;
	public bool Labyrinth = false;
	public bool CityBuild =  false;
	public bool TopDown = false;
	/// <summary>
	/// Every level button sets this flag and only Back clears it, so it also decides which page is
	/// drawn.
	/// </summary>
	public bool LoadedGame = false;
	//City BUilder
	public GameObject CityBuilderObj;
	public GameObject CatchTheThief;
	//Labyrinth

	public GameObject LabLake;
	public GameObject LabSea;
	public GameObject LabConstruction;
	public GameObject LabGarden;
	public GameObject LabCalamity;
	public GameObject LabTroy;
	public GameObject LabWehelie;
	public GameObject LabPercy;
	public GameObject LabZoo;
	public GameObject LabFarm;
	public GameObject LabTrain;
	public GameObject LabSky;
	//Fly Game
	public GameObject HeliGreenCity;
	public GameObject HeliGreenDesert;
	public GameObject HeliGreenSnow;
	public GameObject HeliGreenSea;
	
	public GameObject HeliOrangeCity;
	public GameObject HeliOrangeDesert;
	public GameObject HeliOrangeSnow;
	public GameObject HeliOrangeSea;
	
	public GameObject HeliRedCity;
	public GameObject HeliRedDesert;
	public GameObject HeliRedSnow;
	public GameObject HeliRedSea;
	/// <summary>
	/// City Builder and Labyrinth levels switch this camera off, while Heli levels and Catch the
	/// thief leave it on; Back always switches it on again.
	/// </summary>
	public Camera MainCam;

	/// <summary>
	/// Nothing here reads this material; Back only writes its color.
	/// </summary>
	public Material BlackMa;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Unity may call this several times per frame, once per GUI event. GUI.Button returns true
	/// only for the event that completes the click, so each action runs once per click.
	/// </summary>
	void OnGUI()
	{
		// Nothing here sets CityBuild or TopDown to true, but if either is true this main page is
		// not drawn.
		if (!FlyGame && !Labyrinth && !CityBuild && !TopDown && !LoadedGame) 
		{
			if (GUI.Button (new Rect (10, 10, 200, 150), "City Builder")) {
				CityBuilderObj.SetActive(true);
				LoadedGame = true;
				MainCam.gameObject.SetActive(false);
			}
			if (GUI.Button (new Rect (200, 10, 200, 150), "Heli Game")) {
				FlyGame = true;
			}
			if (GUI.Button (new Rect (400, 10, 200, 150), "Labyrinth")) {
				Labyrinth = true;
			}
			// Unlike City Builder, this button leaves MainCam active.
			if (GUI.Button (new Rect (600, 10, 200, 150), "Catch the thief 'not done")) {
				CatchTheThief.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (400, 200, 200, 150), "Reload all the levels")) {
				// Application.LoadLevel reloads the named scene, which restores every object and
				// flag to its value saved in the scene.
				Application.LoadLevel("LabyrinthScene");
			}
		}
		else if (LoadedGame) {
			// Every level object is deactivated, whichever one was opened, so this button works
			// the same for every mode.
			if (GUI.Button (new Rect (10, 10, 200, 150), "Back")) {
				MainCam.gameObject.SetActive (true);
				CityBuilderObj.SetActive (false);
				CatchTheThief.SetActive(false);
				LabLake.SetActive(false);
				LabSea.SetActive(false);
				LabConstruction.SetActive(false);
				LabGarden.SetActive(false);
				LabCalamity.SetActive(false);
				LabTroy.SetActive(false);
				LabWehelie.SetActive(false);
				LabPercy.SetActive(false);
				LabZoo.SetActive(false);
				LabFarm.SetActive(false);
				LabTrain.SetActive(false);
				LabSky.SetActive(false);
				HeliGreenCity.SetActive(false);
				HeliGreenDesert.SetActive(false);
				HeliGreenSnow.SetActive(false);
				HeliGreenSea.SetActive(false);
				HeliOrangeCity.SetActive(false);
				HeliOrangeDesert.SetActive(false);
				HeliOrangeSnow.SetActive(false);
				HeliOrangeSea.SetActive(false);
				HeliRedCity.SetActive(false);
				HeliRedDesert.SetActive(false);
				HeliRedSnow.SetActive(false);
				HeliRedSea.SetActive(false);
				FlyGame = false;
				Labyrinth = false;
				CityBuild = false;
				TopDown = false;
				LoadedGame = false;
				// The color is black with alpha 0, which is fully transparent.
				BlackMa.color = new Color(0, 0, 0, 0);
			}
		}
		// These are separate ifs rather than else-ifs, so a grid starts drawing in the same OnGUI
		// pass in which its mode button was clicked.
		if (FlyGame && !LoadedGame) {
			// The Heli grid is three rows of four 180 by 150 buttons. The rows sit at y 10, 200
			// and 400, with columns at x 10, 200, 400 and 600. Each row uses one color and each
			// column one setting.
			if (GUI.Button (new Rect (10, 10, 180, 150), "Green City")) {
				// Heli levels keep MainCam active alongside the level object.
				HeliGreenCity.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (200, 10, 180, 150), "Green Desert")) {
				HeliGreenDesert.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (400, 10, 180, 150), "Green Snow")) {
				HeliGreenSnow.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (600, 10, 180, 150), "Green Sea")) {
				HeliGreenSea.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (10, 200, 180, 150), "orange City")) {
				HeliOrangeCity.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (200, 200, 180, 150), "orange Desert")) {
				HeliOrangeDesert.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (400, 200, 180, 150), "orange Snow")) {
				HeliOrangeSnow.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (600, 200, 180, 150), "orange Sea")) {
				HeliOrangeSea.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (10, 400, 180, 150), "Red City")) {
				HeliRedCity.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (200, 400, 180, 150), "Red Desert")) {
				HeliRedDesert.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (400, 400, 180, 150), "Red Snow")) {
				HeliRedSnow.SetActive(true);
				LoadedGame = true;
			}
			if (GUI.Button (new Rect (600, 400, 180, 150), "Red Sea")) {
				HeliRedSea.SetActive(true);
				LoadedGame = true;
			}

		}
		// The Labyrinth grid uses the same three-by-four layout as the Heli grid. Every button
		// here also switches off MainCam.
		if (Labyrinth && !LoadedGame) {
			if (GUI.Button (new Rect (10, 10, 180, 150), "Lake")) {
				LabLake.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (200, 10, 180, 150), "Sea")) {
				LabSea.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);

			}
			if (GUI.Button (new Rect (400, 10, 180, 150), "Construct")) {
				LabConstruction.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (600, 10, 180, 150), "Garden")) {
				LabGarden.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (10, 200, 180, 150), "Calamity")) {
				LabCalamity.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (200, 200, 180, 150), "Troy")) {
				LabTroy.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (400, 200, 180, 150), "wehelie")) {
				LabWehelie.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (600, 200, 180, 150), "percy")) {
				LabPercy.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (10, 400, 180, 150), "Zoo")) {
				LabZoo.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (200, 400, 180, 150), "Farm")) {
				LabFarm.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (400, 400, 180, 150), "Train")) {
				LabTrain.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
			if (GUI.Button (new Rect (600, 400, 180, 150), "Sky")) {
				LabSky.SetActive (true);
				LoadedGame = true;
				MainCam.gameObject.SetActive (false);
			}
		}
	}
}
