/*
 * Runs a find-the-character round over a scrollable scene. Each level copies a set of character
 * sprites and spot positions into shared arrays, and one index, ID, is the target shown in the
 * portrait; touching near that spot's screen position marks it found. Start lays out the corner
 * sprites, fits the menu image and aims the key point, then calls ResetGame, which starts a random
 * level through ChangeLevel. Update passes each find to StarCheck through its AddStar flag and
 * calls NewPersoneToFind for the next target; StarCheck raises score and, at five stars, calls
 * ChangeLevel and NewPersoneToFind itself. In night mode DarkLigth is shown and follows the
 * finger, and a help mode glides the camera and that light onto the target.
 */
using UnityEngine;
using Rapid.Unity;

namespace ZalteVio.ToddlerGarage
{
public class GameScript : MonoExtended
{
    /// <summary>
    /// Set on every help-mode frame and cleared only after a find is processed, so the next find,
    /// even one made after help ends, adds no star.
    /// </summary>
    public bool SkipPoint = false;

    public float DeistanceFromSides = 20;
    public bool InMEnu = true;
    public float DrawSpeed = 0.1f;
    public float DrawSpeed2 = 0.07f;
    public Sprite[] Level1BGSPrites;
    public Sprite[] Level2BGSPrites;
    public Sprite[] Level3BGSPrites;
    public Sprite[] Level4BGSPrites;
    public Sprite[] Level5BGSPrites;
    public GameObject BlackTexture;
    public Camera MainCamera;
    public GameObject StarCheck;
    public Sprite[] SearchListLevel1;
    public Sprite[] SearchListLevel2;
    public Sprite[] SearchListLevel3;
    public Sprite[] SearchListLevel4;
    public Sprite[] SearchListLevel5;
    /// <summary>
    /// Holds the current level's character sprites, copied from a SearchListLevel array by
    /// ChangeLevel; its length sets how many entries of the level and marker arrays are read.
    /// </summary>
    public Sprite[] AllCharactherList;
    public Vector3[] CurrentPositionList;
    public Vector3[] PositionListLevel1;
    public Vector3[] PositionListLevel2;
    public Vector3[] PositionListLevel3;
    public Vector3[] PositionListLevel4;
    public Vector3[] PositionListLevel5;
    /// <summary>
    /// Scene markers moved onto the current level's spots. An enabled SpriteRenderer on a marker
    /// means that spot was already found; NewPersoneToFind skips such spots and ChangeLevel hides
    /// them all again.
    /// </summary>
    public Transform[] PositionList2;
    public Sprite[] CheckBoxList;
    
    /// <summary>
    /// Index of the character being searched for, into both AllCharactherList and PositionList2.
    /// </summary>
    public int ID = 0;
    /// <summary>
    /// Stars earned so far; StarCheck increments it and sets it back to 0 after five.
    /// </summary>
    public int score = 0;
    public GameObject Portriat;

    void Start()
    {
        // Screen edges mapped to world space at a depth of 502.1 from the camera, used to pin the
        // four corner sprites.
        float MaxX = MainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 1.0f, 
                                                               Screen.height * 0.5f, 
                                                               502.1f)).x;
        float MinX =  MainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.0f, 
                                                               Screen.height * 0.5f, 
                                                               502.1f)).x;
        float MinY = MainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, 
                                                               Screen.height * 0.0f, 
                                                               502.1f)).y;

        float MaxY =  MainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, 
                                                               Screen.height * 1.0f, 
                                                               502.1f)).y;
        

        // Each corner sprite is inset by 0.55 of its own rendered size, which puts its edge 5% of
        // its size in from the screen edge: help at top right, portrait at bottom left, star row
        // at top left and back at bottom right. All four take HelpButton's z so they share one
        // depth.
        HelpButton.transform.position = new Vector3(MaxX-
                                                    HelpButton.GetComponent<SpriteRenderer>().bounds.size.x* 0.55f,
                                                    MaxY-
                                                    HelpButton.GetComponent<SpriteRenderer>().bounds.size.y* 0.55f,
                                                     HelpButton.transform.position.z);
    
        Portriat.transform.position = new Vector3(MinX+
                                                    Portriat.GetComponent<SpriteRenderer>().bounds.size.x* 0.55f,
                                                    MinY+
                                                    Portriat.GetComponent<SpriteRenderer>().bounds.size.y* 0.55f,
                                                     HelpButton.transform.position.z);

        StarCheck.transform.position = new Vector3(MinX +
                                                StarCheck.GetComponent<SpriteRenderer>().bounds.size.x * 0.55f,
                                                MaxY -
                                                StarCheck.GetComponent<SpriteRenderer>().bounds.size.y * 0.55f,
                                                HelpButton.transform.position.z);
                                                
        BackButton.transform.position = new Vector3(MaxX-
                                                    BackButton.GetComponent<SpriteRenderer>().bounds.size.x* 0.55f,
                                                    MinY+
                                                    BackButton.GetComponent<SpriteRenderer>().bounds.size.y* 0.55f,
                                                     HelpButton.transform.position.z);

        // Loads level 1's characters and spots before ResetGame picks a random level, and the
        // portrait is set again from the loaded level after ResetGame; every array indexed here
        // needs at least AllCharactherList.Length entries.
        for (int i = 0; i < AllCharactherList.Length; i++)
        {
            AllCharactherList[i] = SearchListLevel1[i];
            PositionList2[i].transform.position = (PositionListLevel1[i]);
        }
        // Integer Random.Range excludes the upper bound, so ID falls in 0 to Length - 1.
        int TempValue = Random.Range(0, AllCharactherList.Length);
        ID = TempValue;
        Portriat.GetComponent<SpriteRenderer>().sprite = AllCharactherList[ID];


        // Scales the menu image to fill the orthographic view exactly. Example: orthographicSize 5
        // on a 1920x1080 screen gives a view 10 units high and about 17.78 wide, so an 8 by 4.5
        // unit sprite gets a scale of about 2.22 on both axes.
        float ImageWidth = MainMenu.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        float ImageHeight = MainMenu.GetComponent<SpriteRenderer>().sprite.bounds.size.y;

        float ScreenHeight = MainCamera.orthographicSize * 2f;
        float ScreenWidth = (ScreenHeight / Screen.height) * Screen.width;

        MainMenu.transform.localScale = new Vector3(ScreenWidth / ImageWidth,
                                                    ScreenHeight / ImageHeight,
                                                    1f);

        // Kept in screen space (z 0) for placing DarkLigth below, while LightPoint is the same
        // center mapped into the world.
        Vector3 LightPointFar = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        Vector3 LightPoint = MainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
        // Moves the aim point to halfway between the camera x and the point's x, and lifts it half
        // a unit.
        float xDiff1 = (MainCamera.transform.position.x - LightPoint.x) * 0.5f;
        LightPoint = new Vector3(MainCamera.transform.position.x - xDiff1, LightPoint.y + 0.5f, LightPoint.z);

        // Forces KeyPoint to 90 degrees about x with no z roll, keeping only its current y angle.
        Quaternion tempRotationMainObj = KeyPoint.transform.localRotation;
        float tempQuar_xxx = KeyPoint.transform.localRotation.eulerAngles.y;
        tempRotationMainObj.eulerAngles = new Vector3(90f, tempQuar_xxx, 0f);
        KeyPoint.transform.localRotation = tempRotationMainObj;

        // The child's local position is saved here and written back after its own child is aimed.
        Vector3 tempPos = KeyPoint.transform.GetChild(0).localPosition;
        float tempY = tempPos.y;

        // Aims KeyPoint's grandchild at the light point, with an up vector tilted by the
        // horizontal direction from the light point to the camera, then keeps only the z angle of
        // the result so the grandchild just spins about its local z.
        KeyPoint.transform.GetChild(0).GetChild(0).LookAt(LightPoint,
            new Vector3(-(MainCamera.transform.position - LightPoint).normalized.x*0.5f,0.4f,0f).normalized );
        // set rotatation
        Quaternion rotTemp = KeyPoint.transform.GetChild(0).GetChild(0).localRotation;
        rotTemp.eulerAngles = new Vector3(0f, 0f, rotTemp.eulerAngles.z);
        KeyPoint.transform.GetChild(0).GetChild(0).localRotation = rotTemp;
        KeyPoint.transform.GetChild(0).localPosition = new Vector3(tempPos.x, tempY, tempPos.z);

        // Subtracting (0, -0.8, -2) moves the light 0.8 up and 2 along +z from the screen-center
        // point.
        DarkLigth.transform.position = MainCamera.ScreenToWorldPoint(LightPointFar);
        DarkLigth.transform.position -= new Vector3(0f,- 0.8f, -2f);

        // ResetGame loads another level into AllCharactherList, so the portrait is refreshed from
        // that list using the same ID.
        ResetGame();
        Portriat.GetComponent<SpriteRenderer>().sprite = AllCharactherList[ID];
    }
    public bool NigthMode = false;
    public GameObject DarkBG;
    public GameObject DarkLigth;
    public float DistanceDebug;
    public GameObject KeyPoint;
    public GameObject MainMenu;
    public GameObject CheckBox;
    public GameObject HelpButton;
    public GameObject BackButton;
    public GameObject ApplauseSound;
    public GameObject ButtonSound;
    public GameObject CatchSound;
    public Vector3 OldMousePosition;
    public float CheckTimmer = 0f;
    public bool MTDown = false;
    public GameObject Ett;
    public GameObject Tva;
    public GameObject Tre;
    public Vector3 CameraOldPosition;
    public float LerpTimmer = 0f;
    public float OrgLerpTimmer = 0f;
    public  float LerpBlend =0f;
    public bool WantedHelp = false;
    public Vector3 DarkLigithOldPosition;
    public float DarkLampOldRotation;
    public GameObject[] WierdList;
    public int LevelID = 0;
    public bool ChangeLevelBool = false;

    // Update is called once per frame
    void Update()
    {
        // check if box is on oin
        if (CheckBox.activeSelf == true)
        {
            // CheckTimmer is set to 0.8 s by the touch that turns CheckBox on. The find is applied
            // only when the timer runs out, and another touch near the target in the meantime
            // restarts it.
            CheckTimmer -= Time.deltaTime;
            if (CheckTimmer < 0f)
            {
                // Showing the marker displays the spot as found and keeps NewPersoneToFind from
                // choosing it again.
                PositionList2[ID].GetComponent<SpriteRenderer>().enabled = true;
                if (SkipPoint == false)
                {
                    // StarCheck lights the star and raises score in its own Update; only its flag
                    // is set here.
                    StarCheck.GetComponent<StarCheck>().AddStar = true;
                }
                SkipPoint = false;
                // At score 4 no new target is picked here. When a star was requested, StarCheck
                // reaches five and, once its score screen is done, calls ChangeLevel and
                // NewPersoneToFind itself.
                if (score == 4)
                { 
                    // do nothting
                }
                else
                {
                    NewPersoneToFind();
                }
                CheckBox.SetActive(false);
            }
        }
        // help mode
        if (WantedHelp == true)
        {
            // Kept set for the whole glide, so the find the player is being shown earns no star.
            SkipPoint = true;
            // XX is 1.5 times the scaled width and YY half the scaled height of DarkBG's first
            // child. The camera center is kept within -XX plus half the view width and XX minus
            // half the view width, and likewise for y with YY.
            float XX = (DarkBG.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.bounds.size.x*1.5f * DarkBG.transform.GetChild(0).localScale.x);
            float YY = (DarkBG.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.bounds.size.y * 0.5f * DarkBG.transform.GetChild(0).localScale.y);
            // World units per screen pixel. Example: orthographicSize 5 and pixelHeight 1000 give
            // 0.01, so a 1600-pixel-wide screen has a half view width of 8 units, and with XX 20
            // the camera x stays between -12 and 12.
            float pixelRatio = (MainCamera.orthographicSize * 2) / MainCamera.pixelHeight;

            // LerpBlend falls from 1 toward 0 as LerpTimmer runs down from OrgLerpTimmer.
            // Vector3.Lerp clamps it, so the camera moves from CameraOldPosition to the target
            // spot, keeping the old z, and stays there once the timer is below 0.
            LerpBlend = LerpTimmer /OrgLerpTimmer;
            MainCamera.transform.position = Vector3.Lerp(
                                                    new Vector3( PositionList2[ID].position.x,
                                                                PositionList2[ID].position.y, 
                                                                CameraOldPosition.z), 
                                                    CameraOldPosition, 
                                                    LerpBlend);

            // Each of these ends up negative only when the target lies past a camera limit. X
            // gives how far the target is left of the leftmost camera x, and MX how far it is
            // right of the rightmost. With limits of -12 and 12, a target at x 15 gives MX -3 and
            // X 0.
            float DistanceFromCameraX = PositionList2[ID].position.x -(-XX + (pixelRatio * Screen.width)  * 0.5f);
            float DistanceFromCameraMX = -PositionList2[ID].position.x -(-XX + (pixelRatio * Screen.width) * 0.5f);

            float DistanceFromCameraY = PositionList2[ID].position.y -(-YY + (pixelRatio * Screen.height)  * 0.5f);
            float DistanceFromCameraMY = -PositionList2[ID].position.y -(-YY + (pixelRatio * Screen.height) * 0.5f);

            DistanceFromCameraX = Mathf.Min(DistanceFromCameraX, 0f); 
            DistanceFromCameraMX = Mathf.Min(DistanceFromCameraMX, 0f);

            DistanceFromCameraY = Mathf.Min(DistanceFromCameraY, 0f); 
            DistanceFromCameraMY = Mathf.Min(DistanceFromCameraMY, 0f);

            // Offsets the light from center by the part of the target the camera cannot reach. In
            // the example above the local x becomes 0 + 3 = 3, and any vertical overshoot shifts
            // the local z away from 2.5.
            DarkLigth.transform.localPosition = Vector3.Lerp(
                                            new Vector3(DistanceFromCameraX + -DistanceFromCameraMX,
                                                        DarkLigithOldPosition.y, 
                                                        2.5f +-DistanceFromCameraY + DistanceFromCameraMY), 
                                            DarkLigithOldPosition, 
                                            LerpBlend);

            Quaternion xOldRotation = new Quaternion();
            Quaternion xDesiredRotation = new Quaternion();   
                
            // Turns the light's child from DarkLampOldRotation back to 0 degrees about z, using
            // the same blend.
            xOldRotation.eulerAngles = new Vector3(0f, 0f, DarkLampOldRotation);
            xDesiredRotation.eulerAngles = new Vector3(0f, 0f, 0f);


            DarkLigth.transform.GetChild(0).localRotation = Quaternion.Lerp(
                                            xDesiredRotation, 
                                            xOldRotation, 
                                            LerpBlend);

            // Checked before the decrement, so help ends on the frame after the timer first goes
            // negative.
            if (LerpTimmer < 0f)
            {
                WantedHelp = false;
            }
            LerpTimmer -= Time.deltaTime;
            
            // lerp range fix
            MainCamera.transform.position = new Vector3( Mathf.Max(MainCamera.transform.position.x, -XX + (pixelRatio * Screen.width) * 0.5f),
                                                        Mathf.Max(MainCamera.transform.position.y, -YY + (pixelRatio * Screen.height) * 0.5f),
                                                        MainCamera.transform.position.z);
            MainCamera.transform.position = new Vector3( Mathf.Min(MainCamera.transform.position.x, XX -(pixelRatio * Screen.width) * 0.5f),
                                                        Mathf.Min(MainCamera.transform.position.y, YY -(pixelRatio * Screen.height) * 0.5f),
                                                        MainCamera.transform.position.z);
            // set arrow

            // move arrow to new
            float DistanceFromCameraX2 = Mathf.Max(PositionList2[ID].position.x, XX -(pixelRatio * Screen.width) * 0.5f) - (XX-(pixelRatio * Screen.width)*0.5f);
            float DistanceFromCameraMX2 = Mathf.Min(PositionList2[ID].position.x, -XX +(pixelRatio * Screen.width) * 0.5f) + (XX - (pixelRatio * Screen.width) * 0.5f);

            // The arrow point is pushed out by three times that overshoot on both x and y, so in
            // the example x goes from 15 to 24 and y rises by 9.
            Vector3 NewPosition = PositionList2[ID].position + new Vector3((DistanceFromCameraX2 * 3.0f) - (DistanceFromCameraMX2* 3.0f), 
                                                (DistanceFromCameraX2 * 3.0f) - (DistanceFromCameraMX2 * 3.0f), 
                                                0f);

            Vector3 LightPoint = NewPosition;
            // Aimed as in Start, at the point halfway in x between the camera and the pushed-out
            // point, half a unit above it.
            float xDiff1 = (MainCamera.transform.position.x - LightPoint.x) * 0.5f;
            LightPoint = new Vector3(MainCamera.transform.position.x - xDiff1, LightPoint.y + 0.5f, LightPoint.z);

            Quaternion tempRotationMainObj = KeyPoint.transform.localRotation;
            float tempQuar_xxx = KeyPoint.transform.localRotation.eulerAngles.y;
            tempRotationMainObj.eulerAngles = new Vector3(90f, tempQuar_xxx, 0f);
            KeyPoint.transform.localRotation = tempRotationMainObj;
            
            Vector3 tempPos = KeyPoint.transform.GetChild(0).localPosition;
            float tempY = tempPos.y;

            KeyPoint.transform.GetChild(0).GetChild(0).LookAt(LightPoint,
                new Vector3((MainCamera.transform.position - LightPoint).normalized.x*0.2f, 0.5f, 0f).normalized);
             Quaternion rotTemp = KeyPoint.transform.GetChild(0).GetChild(0).localRotation;
            rotTemp.eulerAngles = new Vector3(0f, 0f, rotTemp.eulerAngles.z);
            KeyPoint.transform.GetChild(0).GetChild(0).localRotation = rotTemp;

            KeyPoint.transform.GetChild(0).localPosition = new Vector3(tempPos.x, tempY, tempPos.z);
        }

        // While the menu is up, the camera is parked at (-150, 0, -3) every frame and the buttons,
        // light, portrait and stars are hidden. MenuScript ends this state by clearing InMEnu.
        if (InMEnu == true)
        {
            HelpButton.SetActive(false);
            BackButton.SetActive(false);

            MainCamera.transform.position = new Vector3(-150f, 0f, -3f);

            if(DarkLigth.activeSelf == true)
            {
                DarkLigth.SetActive(false);
            }
            if (Portriat.activeSelf == true)
            {
                Portriat.SetActive(false);
                StarCheck.SetActive(false);
            }
        }
        else // in game
        {
            HelpButton.SetActive(true);
            BackButton.SetActive(true);

            // Portrait and star row are switched together, based only on the portrait's current
            // state.
            if (Portriat.activeSelf == false)
            {
                Portriat.SetActive(true);
                StarCheck.SetActive(true);
            }

            // DarkLigth is shown only in night mode and hidden otherwise.
            if (NigthMode == true)
            {
                 if (DarkLigth.activeSelf == false)
                {
                    DarkLigth.SetActive(true);
                }
            }
            else
            {
                 if (DarkLigth.activeSelf == true)
                {
                    DarkLigth.SetActive(false);
                }
            }

			// Only the first touch is read.
			if (Input.touches.Length > 0) {
				Touch touch = Input.touches[0];

				if (touch.phase == TouchPhase.Began) {
					// A touch that begins within 150 screen pixels of the target's projected
					// position counts as a catch; the find itself is applied when CheckTimmer runs
					// out above.
					Vector2 orgPos = MainCamera.WorldToScreenPoint (PositionList2 [ID].position);
					if ((touch.position - orgPos).magnitude < 150f) {
						CatchSound.audio.Play ();
						CheckBox.SetActive (true);
						CheckTimmer = 0.8f;
					}
				}

				// Same camera limits as in help mode, recomputed from DarkBG's first child on
				// every frame.
				float XX = (DarkBG.transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite.bounds.size.x * 1.5f * DarkBG.transform.GetChild (0).localScale.x);
				float YY = (DarkBG.transform.GetChild (0).GetComponent<SpriteRenderer> ().sprite.bounds.size.y * 0.5f * DarkBG.transform.GetChild (0).localScale.y);
				Vector3 NewPosition = new Vector3 (touch.position.x, touch.position.y, 0f);
				float pixelRatio = (MainCamera.orthographicSize * 2) / MainCamera.pixelHeight;

				if (NigthMode == true) {
					// In night mode the camera does not follow drags. While MTDown is set, holding
					// the finger in the left or right 20% of the screen scrolls it 1.5 units per
					// second, clamped to the limits, and the light's screen x is held at no less
					// than 15% or no more than 85% of the width.
					if (MTDown == true) {
						if (NewPosition.x < Screen.width * 0.2f) {
							MainCamera.transform.position -= new Vector3 (Time.deltaTime * 1.5f, 0f, 0f);
							MainCamera.transform.position = new Vector3 (Mathf.Max (MainCamera.transform.position.x, -XX + (pixelRatio * Screen.width) * 0.5f),
						                                            MainCamera.transform.position.y, MainCamera.transform.position.z);
							NewPosition = new Vector3 (Mathf.Max ((Screen.width * 0.15f), NewPosition.x), NewPosition.y, NewPosition.z);
						} else if (NewPosition.x > Screen.width * 0.8f) {
							MainCamera.transform.position += new Vector3 (Time.deltaTime * 1.5f, 0f, 0f);
							MainCamera.transform.position = new Vector3 (Mathf.Min (MainCamera.transform.position.x, XX - (pixelRatio * Screen.width) * 0.5f),
						                                            MainCamera.transform.position.y, MainCamera.transform.position.z);
							NewPosition = new Vector3 (Mathf.Min ((Screen.width * 0.85f), NewPosition.x), NewPosition.y, NewPosition.z);
						}
					}

					if (MTDown == true) {
						// Vertically, the bottom 20% scrolls down with the light's screen y kept
						// at 20 pixels or more, and the upper half scrolls up with that y capped
						// at half the screen height.
						if (NewPosition.y < Screen.height * 0.2f) {
							float desred = NewPosition.y;
							desred = Mathf.Max (desred, 20f);
							NewPosition = new Vector3 (NewPosition.x, desred, NewPosition.z);
							MainCamera.transform.position -= new Vector3 (0f, Time.deltaTime * 1.5f, 0f);
							Vector3 tempvar = MainCamera.transform.position;
							MainCamera.transform.position = new Vector3 (tempvar.x, Mathf.Max (tempvar.y, -YY + (pixelRatio * Screen.height) * 0.5f),
						                                             tempvar.z);
							NewPosition = new Vector3 (NewPosition.x, desred, NewPosition.z);
						} else if (NewPosition.y > Screen.height * 0.5f) {
							float desred = NewPosition.y;
							desred = Mathf.Min (desred, Screen.height * 0.5f);
							MainCamera.transform.position += new Vector3 (0f, Time.deltaTime * 1.5f, 0f);
							Vector3 tempvar = MainCamera.transform.position;
							MainCamera.transform.position = new Vector3 (tempvar.x, Mathf.Min (tempvar.y, YY - (pixelRatio * Screen.height) * 0.5f),
						                                             tempvar.z);
							NewPosition = new Vector3 (NewPosition.x, desred, NewPosition.z);
						}
					}
				} else {
					// Day mode pans by drag. Both points are mapped with the same camera, so their
					// difference is this frame's finger movement in world units, reversed; the
					// camera moves against the finger and the scene appears to follow it.
					MainCamera.transform.position += MainCamera.ScreenToWorldPoint (touch.position) - MainCamera.ScreenToWorldPoint (touch.deltaPosition + touch.position);
					MainCamera.transform.position = new Vector3 (Mathf.Max (MainCamera.transform.position.x, -XX + (pixelRatio * Screen.width) * 0.5f),
						Mathf.Max (MainCamera.transform.position.y, -YY + (pixelRatio * Screen.height) * 0.5f),
					                      MainCamera.transform.position.z);
					MainCamera.transform.position = new Vector3 (Mathf.Min (MainCamera.transform.position.x, XX - (pixelRatio * Screen.width) * 0.5f),
						Mathf.Min (MainCamera.transform.position.y, YY - (pixelRatio * Screen.height) * 0.5f),
					                      MainCamera.transform.position.z);
				}
				// set arrow
				if (MTDown == true) {

					// Puts the light at the clamped touch point; subtracting (0, -0.8, z) raises
					// it 0.8 and sets its world z to 0.
					DarkLigth.transform.position = MainCamera.ScreenToWorldPoint (NewPosition);
					DarkLigth.transform.position -= new Vector3 (0f, -0.8f, DarkLigth.transform.position.z);
					// The key point is aimed at the actual touch, not the clamped one, halfway in
					// x toward the camera and half a unit up.
					Vector3 LightPoint = MainCamera.ScreenToWorldPoint (new Vector3 (touch.position.x, touch.position.y, 0f));
					float xDiff1 = (MainCamera.transform.position.x - LightPoint.x) * 0.5f;
					LightPoint = new Vector3 (MainCamera.transform.position.x - xDiff1, LightPoint.y + 0.5f, LightPoint.z);

					Quaternion tempRotationMainObj = KeyPoint.transform.localRotation;
					float tempQuar_xxx = KeyPoint.transform.localRotation.eulerAngles.y;
					tempRotationMainObj.eulerAngles = new Vector3 (90f, tempQuar_xxx, 0f);
					KeyPoint.transform.localRotation = tempRotationMainObj;

					Vector3 tempPos = KeyPoint.transform.GetChild (0).localPosition;
					float tempY = tempPos.y;

					KeyPoint.transform.GetChild (0).GetChild (0).LookAt (LightPoint,
		                                                    new Vector3 ((MainCamera.transform.position - LightPoint).normalized.x * -0.2f, 0.5f, 0f).normalized);
					Quaternion rotTemp = KeyPoint.transform.GetChild (0).GetChild (0).localRotation;
					rotTemp.eulerAngles = new Vector3 (0f, 0f, rotTemp.eulerAngles.z);
					KeyPoint.transform.GetChild (0).GetChild (0).localRotation = rotTemp;

					KeyPoint.transform.GetChild (0).localPosition = new Vector3 (tempPos.x, tempY, tempPos.z);
				}
				// Clearing MTDown when the touch ends stops edge scrolling and light moves until
				// it is set again.
				if (MTDown == true && touch.phase == TouchPhase.Ended) {
					MTDown = false;
				}
			}
        }
    }
    /// <summary>
    /// Rolls random indices until one is neither the current ID nor an already found spot, giving
    /// up after 5000 retries. On a give-up it moves to the next level through ChangeLevel, which
    /// hides all found markers, and rolls again. With a single character the first loop is skipped
    /// and the first roll, 0, is kept. Each accepted ID also updates the portrait.
    /// </summary>
    public void NewPersoneToFind()
    {
        float tempv = 5000f;
        int TempValue = Random.Range(0, AllCharactherList.Length);
        float execet = 0f;

        if (AllCharactherList.Length > 1)
        {
            while (ID == TempValue || PositionList2[TempValue].GetComponent<SpriteRenderer>().enabled == true)
            {
                if (execet >= 5000f)
                    break;
                execet = execet + 1.0f;

                TempValue = Random.Range(0, AllCharactherList.Length);
            }
        }
        // execet reaches 5000 only through the break, so a value below it means the roll was
        // accepted.
        if (execet < tempv)
        {
            ID = TempValue;
            Portriat.GetComponent<SpriteRenderer>().sprite = AllCharactherList[ID];
        }
        else
        {
            ChangeLevel();

            execet = 0f;
            // After ChangeLevel every marker is hidden, so this search in practice only has to
            // avoid the current ID.
            while (ID == TempValue || PositionList2[TempValue].GetComponent<SpriteRenderer>().enabled == true)
            {
                if (execet >= 5000f)
                    break;
                execet = execet + 1.0f;

                TempValue = Random.Range(0, AllCharactherList.Length);
            }
            if (execet < tempv)
            {
                // set texture
                ID = TempValue;
                Portriat.GetComponent<SpriteRenderer>().sprite = AllCharactherList[ID];
            }
        }
    }
    /// <summary>
    /// Advances LevelID by one and loads that level. It hides all markers, puts the level's three
    /// background sprites on the first child of Ett, Tva and Tre, and copies its characters and
    /// spot positions into AllCharactherList and the markers. LevelID 0 and 1 use the Level1 and
    /// Level2 arrays, 2 uses Level4 and 3 uses Level5. Any higher value wraps to 0 with Level1, so
    /// the call after level 3 gives 0.
    /// </summary>
    public void ChangeLevel()
        {
            LevelID = LevelID + 1;

            // clear 
            for (int i = 0; i < PositionList2.Length; i++)
            {
                // Hiding every marker resets which spots count as found for the new level.
                PositionList2[i].GetComponent<SpriteRenderer>().enabled = false;
            }

            if (LevelID == 0)
            {
                Ett.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level1BGSPrites[0];
                Tva.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level1BGSPrites[1];
                Tre.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level1BGSPrites[2];

                // Each level's search and position arrays need at least AllCharactherList.Length
                // entries, and each background array at least three.
                for (int i = 0; i < AllCharactherList.Length; i++)
                {
                    AllCharactherList[i] = SearchListLevel1[i];
                    PositionList2[i].transform.position = (PositionListLevel1[i]);
                }

            }
            else if (LevelID == 1)
            {
                Ett.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level2BGSPrites[0];
                Tva.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level2BGSPrites[1];
                Tre.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level2BGSPrites[2];

                for (int i = 0; i < AllCharactherList.Length; i++)
                {
                    AllCharactherList[i] = SearchListLevel2[i];
                    PositionList2[i].transform.position = (PositionListLevel2[i]);
                }
            }
            else if (LevelID == 2)
            {

                Ett.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level4BGSPrites[0];
                Tva.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level4BGSPrites[1];
                Tre.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level4BGSPrites[2];

                for (int i = 0; i < AllCharactherList.Length; i++)
                {

                    AllCharactherList[i] = SearchListLevel4[i];
                    PositionList2[i].transform.position = (PositionListLevel4[i]);
                }
            }
            else if (LevelID == 3)
            {
                Ett.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level5BGSPrites[0];
                Tva.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level5BGSPrites[1];
                Tre.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level5BGSPrites[2];

                for (int i = 0; i < AllCharactherList.Length; i++)
                {

                    AllCharactherList[i] = SearchListLevel5[i];
                    PositionList2[i].transform.position = (PositionListLevel5[i]);
                }
            }
            else
            {
                LevelID = 0;

                Ett.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level1BGSPrites[0];
                Tva.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level1BGSPrites[1];
                Tre.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Level1BGSPrites[2];

                for (int i = 0; i < AllCharactherList.Length; i++)
                {
                    AllCharactherList[i] = SearchListLevel1[i];
                    PositionList2[i].transform.position = (PositionListLevel1[i]);
                }
            }
        }
        /// <summary>
        /// Clears the star row, sets score to 0 and starts a random level. Random.Range(0, 4) gives
        /// 0 to 3, and ChangeLevel's increment turns that into 1, 2, 3, or 4, which wraps to 0.
        /// </summary>
        public void ResetGame()
        {
            StarCheck.GetComponent<StarCheck>().ClearData();
            score = 0;
            LevelID = Random.Range(0, 4);
            ChangeLevel();
        }
}
}
