/*
 * Runs a two-player board race in which a spinning wheel sets how far a token moves and a
 * best-of-three rock-paper-scissors match decides what happens on junction and stop squares. Awake
 * links scene markers into a graph of step nodes, and resetGame places both tokens on the first
 * node. Update spins the wheel, turns its final angle into 1 to 3 moves and walks the current
 * token along NORMAL nodes. checkCurrentStep then announces a winner, passes the turn through
 * nextTurn and showTurn, or opens a match (gameStart, an Action_ pick, fadeOut, Check, blink,
 * gameEnd, afterRPScomplete). The fields turn, won, winCount and gameCount carry state between
 * these coroutines, and in one-player mode player two's spin and pick are made automatically.
 */
using UnityEngine;
using System.Collections;
using PRIDALIN;

using Rapid.Unity;
using System;

public class GameState : MonoBehaviour 
{
	/// <summary>
	/// Each entry holds encoded image bytes that Awake decodes into textures; MedalAsset needs at
	/// least three entries and CupAsset at least two.
	/// </summary>
	public TextAsset[] CupAsset;
	public TextAsset[] MedalAsset;
	/// <summary>
	/// Must have at least as many entries as curtainTextures, because Awake indexes it by
	/// curtainTextures.Length.
	/// </summary>
	public TextAsset[] curtainAsset;

	public AudioSource BG;
	public AudioClip clickSound;

	public Camera MainCam;
	/// <summary>
	/// Re-enabled by afterWin and repositionMainScreen at the same moment this component disables
	/// itself.
	/// </summary>
	public MainScreenAndPlayerSelect that;

	/// <summary>
	/// Scene markers whose world positions become step nodes. Awake chains them in the order green
	/// 1–6, then red 1–3, and its fixed indices (4, 24, 30, 37 and others) depend on how many
	/// transforms each path holds.
	/// </summary>
	public Transform[] greenPath1;
	public Transform[] greenPath2;
	public Transform[] greenPath3;
	public Transform[] greenPath4;
	public Transform[] greenPath5;
	public Transform[] greenPath6;
	public Transform[] redPath1;
	public Transform[] redPath2;
	public Transform[] redPath3;

	/// <summary>
	/// Positions of the junction and stop nodes, which are kept outside the steps array.
	/// </summary>
	public Transform switch1Trans;
	public Transform switch2Trans;
	public Transform switch3Trans;

	public Transform stop1Trans;
	public Transform stop2Trans;

	/// <summary>
	/// Only NORMAL nodes are walked by a spin; reaching SWITCH or STOP starts a rock-paper-scissors
	/// match, and END wins the game.
	/// </summary>
	public enum type
	{
		NORMAL = 1,
		SWITCH = 2,
		STOP = 3,
		END = 4
	}

	/// <summary>
	/// Board node. NORMAL and STOP nodes continue through next; SWITCH nodes leave next null and
	/// branch to nextGreen after a won match or to nextRed after a lost one.
	/// </summary>
	public class step
	{
		public type stepType;
		public Vector3 pos;
		public step nextGreen;
		public step nextRed;
		public step next;
	}

	/// <summary>
	/// Sized to 42 in Awake. All nine paths together must fit in it, and steps[41] must exist
	/// because stop1 links from it.
	/// </summary>
	public step[] steps;

	public step switch1;
	public step switch2;
	public step switch3;
	public step stop1;
	public step stop2;


	public Material darkBGMaterial;
	public GameObject RPSGame;
	public Transform scoreBoardTrans;

	public Texture winMedal;
	public Texture looseMedal;
	public Texture stopMedal;
	public Material medal;
	public Transform Player1Trans;
	public Transform Player2Trans;

	/// <summary>
	/// The token of whichever player holds the turn, so a single movement routine serves both
	/// players.
	/// </summary>
	private Transform currentPlayerTrans
	{
		get
		{
			if(turn == Player.one)
				return Player1Trans;
			
			else return Player2Trans;
		}
	}

	/// <summary>
	/// Both start at steps[0] after resetGame; they can also hold SWITCH and STOP nodes that are
	/// not in the steps array.
	/// </summary>
	public step Player1Pos;
	public step Player2Pos;

	/// <summary>
	/// The setter is how a move is recorded for the player who holds the turn.
	/// </summary>
	private step currentPlayerStep
	{
		get
		{
			if(turn == Player.one)
				return Player1Pos;
			
			else return Player2Pos;
		}
		set
		{
			if(turn == Player.one)
				Player1Pos = value;
			
			else Player2Pos = value;
		}
	}
	public Transform Wheel;

	public enum Player
	{
		one = 1,
		two = 2
	}

	/// <summary>
	/// Flipped only by nextTurn and set back to player one by resetGame; the winner announced by
	/// checkCurrentStep is whoever holds it at that moment.
	/// </summary>
	public Player turn;

	/// <summary>
	/// Gate for Action_Wheel. It is set when a turn starts normally and cleared when the wheel
	/// starts turning or when the player is parked on a STOP node.
	/// </summary>
	public bool timeToSpinWheel;

	/// <summary>
	/// Update overwrites this on every spin, so moves left over when a SWITCH, STOP or END node
	/// cuts a walk short are dropped.
	/// </summary>
	public int stepsToMove;

	public PRIDALINAnimationCurve linear;

	/// <summary>
	/// Added to a node's position when placing a token. The two players get different x/y shifts
	/// and z depths so both tokens stay visible on the same node; resetGame uses its own offsets
	/// with z at 0.
	/// </summary>
	private Vector3 offset
	{
		get
		{
			if(turn == Player.one)
			return new Vector3(-0.1f, 0.45f, -1);
			
			return new Vector3(0.1f,0.3f,-2);
		}
	}

	public Texture redSymbol;
	public Texture greenSymbol;
	public Texture redBack;
	public Texture greenBack;

	public Material turnIndicatorMaterial;
	public Material turnIndicatorMaterialBG;
	public GameObject turnIndicator;

	/// <summary>
	/// Decodes the images, builds the board graph and then calls resetGame, which needs steps[0].
	/// Each Texture2D starts at 1×1, and LoadImage resizes it to the decoded image.
	/// </summary>
	public void Awake()
	{
		PlayerPrefsX.SetInt("music", 1);
		GameInfo.A.musicState = 1;
		PlayerPrefs.Save();

		var t = new Texture2D(1, 1, TextureFormat.RGB24, false);
		t.LoadImage(MedalAsset[0].bytes);
		winMedal = t;

		t = new Texture2D(1, 1, TextureFormat.RGB24, false);
		t.LoadImage(MedalAsset[1].bytes);
		looseMedal = t;

		t = new Texture2D(1, 1, TextureFormat.RGB24, false);
		t.LoadImage(MedalAsset[2].bytes);
		stopMedal = t;

		t = new Texture2D(1, 1, TextureFormat.RGB24, false);
		t.LoadImage(CupAsset[0].bytes);
		greenCup = t;

		t = new Texture2D(1, 1, TextureFormat.RGB24, false);
		t.LoadImage(CupAsset[1].bytes);
		redCup = t;

		for (int i = 0; i < curtainTextures.Length; i++) 
		{
			t = new Texture2D(1, 1, TextureFormat.RGB24, false);
			t.LoadImage(curtainAsset[i].bytes);
			curtainTextures[i] = t;
		}

		// Green paths fill the array first and red paths after them; stepsInedex tracks the next
		// free slot across all nine loops.
		steps = new step[42];

		var stepsInedex = 0;
		// The first green node has no predecessor, so only later entries link back through next.
		for (int i = 0; i < greenPath1.Length; i++) 
		{
			if(i != 0)
			{
				steps[i] = new step();
				steps[i].stepType = type.NORMAL;
				steps[i-1].next = steps[i];
				steps[i].pos = greenPath1[i].position;
			}
			else
			{
				steps[i] = new step();
				steps[i].stepType = type.NORMAL;
				steps[i].pos = greenPath1[i].position;
			}
			stepsInedex ++;
		}

		for (int i = 0; i < greenPath2.Length; i++) 
		{
			steps[stepsInedex] = new step();
			steps[stepsInedex].stepType = type.NORMAL;
			steps[stepsInedex - 1].next = steps[stepsInedex];
			steps[stepsInedex].pos = greenPath2[i].position;
			stepsInedex ++;
		}

		for (int i = 0; i < greenPath3.Length; i++) 
		{
			steps[stepsInedex] = new step();
			steps[stepsInedex].stepType = type.NORMAL;
			steps[stepsInedex - 1].next = steps[stepsInedex];
			steps[stepsInedex].pos = greenPath3[i].position;
			stepsInedex ++;
		}

		for (int i = 0; i < greenPath4.Length; i++) 
		{
			steps[stepsInedex] = new step();
			steps[stepsInedex].stepType = type.NORMAL;
			steps[stepsInedex].pos = greenPath4[i].position;
			steps[stepsInedex - 1].next = steps[stepsInedex];
			stepsInedex ++;
		}

		for (int i = 0; i < greenPath5.Length; i++) 
		{
			steps[stepsInedex] = new step();
			steps[stepsInedex].stepType = type.NORMAL;
			steps[stepsInedex].pos = greenPath5[i].position;
			steps[stepsInedex - 1].next = steps[stepsInedex];
			stepsInedex ++;
		}

		// The last marker of greenPath6 becomes the END node that finishes the race.
		for (int i = 0; i < greenPath6.Length; i++) 
		{
			if(i != greenPath6.Length - 1)
			{
				steps[stepsInedex] = new step();
				steps[stepsInedex].stepType = type.NORMAL;
				steps[stepsInedex].pos = greenPath6[i].position;
				steps[stepsInedex - 1].next = steps[stepsInedex];

			}
			else
			{
				steps[stepsInedex] = new step();
				steps[stepsInedex].stepType = type.END;
				steps[stepsInedex].pos = greenPath6[i].position;
				steps[stepsInedex - 1].next = steps[stepsInedex];
			}
			stepsInedex ++;
		}
		
		// The first red node is not linked from the node before it, so the red chain starts
		// detached and is entered only through a switch's nextRed.
		for (int i = 0; i < redPath1.Length; i++) 
		{
			steps[stepsInedex] = new step();
			steps[stepsInedex].stepType = type.NORMAL;
			steps[stepsInedex].pos = redPath1[i].position;
			if(i != 0)
			{
				steps[stepsInedex - 1].next = steps[stepsInedex];
			}
			stepsInedex ++;
		}

		for (int i = 0; i < redPath2.Length; i++) 
		{
			steps[stepsInedex] = new step();
			steps[stepsInedex].stepType = type.NORMAL;
			steps[stepsInedex].pos = redPath2[i].position;
			steps[stepsInedex - 1].next = steps[stepsInedex];
			stepsInedex ++;
		}

		for (int i = 0; i < redPath3.Length; i++) 
		{
			steps[stepsInedex] = new step();
			steps[stepsInedex].stepType = type.NORMAL;
			steps[stepsInedex].pos = redPath3[i].position;
			steps[stepsInedex - 1].next = steps[stepsInedex];
			stepsInedex ++;
		}

		// Junctions and stops are spliced in by overwriting next at fixed indices, replacing the
		// straight links made above. For example, steps[3].next pointed to steps[4]; after this
		// block it points to switch1, which leads to steps[4] on a win or steps[24] on a loss.
		switch1 = new step();
		switch1.next = null;
		switch1.pos = switch1Trans.position;
		switch1.stepType = type.SWITCH;
		switch1.nextGreen = steps[4];
		switch1.nextRed = steps[24];
		steps[3].next = switch1;

		switch2 = new step();
		switch2.next = null;
		switch2.stepType = type.SWITCH;
		switch2.pos = switch2Trans.position;
		switch2.nextGreen = steps[8];
		switch2.nextRed = steps[30];
		// Two incoming links: steps[7] on the green chain and steps[29] on the red chain both end
		// at switch2, so the detour from switch1 rejoins here.
		steps[7].next = switch2;
		steps[29].next = switch2;

		switch3 = new step();
		switch3.next = null;
		switch3.stepType = type.SWITCH;
		switch3.pos = switch3Trans.position;
		switch3.nextGreen = steps[12];
		switch3.nextRed = steps[37];
		steps[11].next = switch3;

		// stop1 collects the chains at steps[36] and steps[41] and leads on to steps[15]. Setting
		// steps[36].next also cuts its link to steps[37], where switch3's red branch begins.
		stop1 = new step();
		stop1.next = steps[15];
		stop1.stepType = type.STOP;
		stop1.pos = stop1Trans.position;
		steps[36].next = stop1;
		steps[41].next = stop1;

		stop2 = new step();
		stop2.stepType = type.STOP;
		stop2.pos = stop2Trans.position;
		stop2.next = steps[19];
		// stop2 is entered from steps[18] and, because steps[14].next is overwritten, also from
		// steps[14]. It continues to steps[19], so a token arriving from steps[14] skips steps[15]
		// to steps[18].
		steps[18].next = stop2;
		steps[14].next = stop2;

		resetGame();

	}

	/// <summary>
	/// Shows the first turn banner each time this screen is enabled; showTurn adds one second to
	/// the delay, so it waits two seconds.
	/// </summary>
	void OnEnable()
	{			
		StartCoroutine("showTurn",1f);
		musicButtonBounds = musicButtonCol.bounds;
	}

	/// <summary>
	/// Does not stop running coroutines, invokes or animations; Action_Back stops those itself
	/// before scheduling the call that reaches this method.
	/// </summary>
	public void resetGame()
	{
		Player1Pos = steps[0];
		Player2Pos = steps[0];
		Player1Trans.position = Player1Pos.pos + new Vector3(-0.12f, 0.45f, 0f);
		Player2Trans.position = Player2Pos.pos + new Vector3(0.1f,0.3f,0f);
		turn = Player.one;
		timeToSpinWheel = true;
		enableInput(true);
		timer = 0;
		delta = 0;
		rotate = false;
		turnIndicator.SetActive(false);
	}

	void enableInputX()
	{
		InputX.enabled = true;
	}

	/// <summary>
	/// Each frame passes input to ButtonXExtension.ProcessInput and, while rotate is set, advances
	/// the spin. When the spin ends, it turns the wheel angle into a move and starts the walk.
	/// </summary>
	public void Update()
	{
		// Hides the star score screen once it reports that it is done.
		if(ZalteVio.ToddlerGarage.StarScoreScreen.Instance) 
		{
			if(ZalteVio.ToddlerGarage.StarScoreScreen.Instance.IsDone)
				if(ZalteVio.ToddlerGarage.StarScoreScreen.Instance.IsDone)
					ZalteVio.ToddlerGarage.StarScoreScreen.Instance.Hide();
		}

		ButtonXExtension.ProcessInput(this, GameInfo.A.mainCam);
		if(rotate)
		{
			timeToSpinWheel = false;
			// The per-frame turn is lerped from delta down to zero as timer rises, so the wheel
			// slows down. timer grows by 0.2 per second, so a spin lasts about five seconds, and
			// the audio pitch falls from 1 toward 0 along with it.
			Wheel.localEulerAngles += new Vector3(0,0,Mathf.Lerp(delta,0f,timer));
			GameInfo.A.audioSource.pitch = 1 - timer;
			if(timer >= 1)
			{
				rotate = false;
				if(GameInfo.A.audioSource.isPlaying)
				{
					GameInfo.A.audioSource.Stop();
					GameInfo.A.audioSource.pitch = 1;
				}

				// localEulerAngles.z comes back in [0, 360), so the ranges below cover the whole
				// circle.
				var ang = Wheel.localEulerAngles.z;

				// Angle sectors map to moves. [267,327) and [90,150) give 2; [30,90) and (210,267)
				// give 1; everything else ([327,360), [0,30), [150,210]) keeps 3. For example,
				// 100° gives 2 and exactly 210° gives 3.
				var step = 3;

				if(((ang >= 267 && ang < 327) || (ang >= 90 && ang < 150)))
				{
					step = 2;
				}
				else if((ang >= 30 && ang < 90) || (ang > 210 && ang < 267))
				{
					step = 1;
				}

				stepsToMove = step;

				var time = 0f;
				var sound = 0;
				// Walks only through NORMAL nodes, so it stops on the first SWITCH, STOP or END
				// reached, even with moves left, and a SWITCH's null next is never followed. Each
				// hop starts 0.6 s after the previous one. Example: a 3 from steps[2] hops to
				// steps[3] at 0 s and to switch1 at 0.6 s, then stops with time 1.2 and sound 2.
				while(currentPlayerStep.stepType == type.NORMAL && stepsToMove>0)
				{
					Animation2D.DoAnimate(currentPlayerTrans,currentPlayerStep.next.pos + offset,Animation2D.AnimationMode.Translate,false,time,linear,0.5f,Vector3.one);
					time = time + 0.6f;
					currentPlayerStep = currentPlayerStep.next;
					stepsToMove--;
					sound++;
				}

				// Both coroutines share this timeline: checkCurrentStep waits until the last hop
				// has finished, and playStepSoundFor clicks once per hop.
				StartCoroutine(checkCurrentStep(time));

				StartCoroutine(playStepSoundFor(sound));
			}
			else
			timer = timer + Time.deltaTime * 0.2f;
		}
	}

	/// <summary>
	/// Plays one click per hop, 0.6 s apart, matching the hop spacing used in Update.
	/// </summary>
	IEnumerator playStepSoundFor(int count)
	{
		Debug.Log("playStepSoundFor starts");
		while(count>0)
		{
			yield return new WaitForSeconds(.6f);
			count--;
			PlayAudioClipParent3D(clickSound,MainCam.transform,1f);
		}
		Debug.Log("playStepSoundFor exits:" + Time.time);
	}

	/// <summary>
	/// Applies a finished match to the current token and then passes the turn. On a SWITCH the
	/// token always leaves, to nextGreen after a win or to nextRed after a loss. On a STOP it
	/// advances only after a win; otherwise it stays, and showTurn starts another match on that
	/// player's next turn.
	/// </summary>
	void afterRPScomplete()
	{
		var time = 0f;
		if(currentPlayerStep.stepType == type.SWITCH)
		{
			PlayAudioClipParent3D(GameInfo.A.firstStepAfterRPS,MainCam.transform,1f);
			if(won)
			{
				Animation2D.DoAnimate(currentPlayerTrans,currentPlayerStep.nextGreen.pos + offset,Animation2D.AnimationMode.Translate,false,time,linear,0.5f,Vector3.one);
				time = time + 0.5f;
				currentPlayerStep = currentPlayerStep.nextGreen;
				stepsToMove = 0;
			}
			else
			{
				Animation2D.DoAnimate(currentPlayerTrans,currentPlayerStep.nextRed.pos + offset,Animation2D.AnimationMode.Translate,false,time,linear,0.5f,Vector3.one);
				time = time + 0.5f;
				currentPlayerStep = currentPlayerStep.nextRed;
				stepsToMove = 0;
			}
		}
		else if(currentPlayerStep.stepType == type.STOP)
		{
			if(won)
			{
				PlayAudioClipParent3D(GameInfo.A.firstStepAfterRPS,MainCam.transform,1f);
				Animation2D.DoAnimate(currentPlayerTrans,currentPlayerStep.next.pos + offset,Animation2D.AnimationMode.Translate,false,time,linear,0.5f,Vector3.one);
				time = time + 0.5f;
				currentPlayerStep = currentPlayerStep.next;
				stepsToMove = 0;
			}
		}
		// Passes on the 0.5 s hop (or 0) so the next banner waits for the hop to finish.
		nextTurn(time);
	}

	/// <summary>
	/// Decides what the node reached after a walk means. A delay under 0.5 s skips the wait, so a
	/// call with 0 acts immediately; otherwise it waits until 0.1 s after the last hop ends.
	/// </summary>
	IEnumerator checkCurrentStep(float delay)
	{
		Debug.Log("checkcurrentstep started");
		if(delay >= 0.5f)
		{
			yield return new WaitForSeconds(delay + 0.1f);
		}
		if(currentPlayerStep.stepType == type.END)
		{
			stepsToMove = 0;
			PRIDALIN.Animation2D.StopAndRemoveAllAnimations(currentPlayerTrans);
			AnnounceWinner();
		}
		else if(currentPlayerStep.stepType == type.SWITCH || currentPlayerStep.stepType == type.STOP)
		{
			startGame();
		}
		else
		{
			nextTurn(0);
		}
		Debug.Log("checkcurrentStep exit:" + Time.time);
	}
	public Renderer Winner;
	public Renderer WinnerBack;
	public GameObject winScreen;
	public GameObject fireWork;
	/// <summary>
	/// Locks InputX, shows the winner's cup and the win screen, and leaves the rest of the
	/// celebration to startFireWorks.
	/// </summary>
	void AnnounceWinner()
	{
		PRIDALIN.InputX.enabled = false;
		setWinnerTextures();
		StartCoroutine(startFireWorks());
		winScreen.SetActive(true);
	}

	/// <summary>
	/// Spawns five fireworks one second apart: x is random within ±aspectRatio·orthographicSize
	/// around the camera's x, and y is random within ±orthographicSize. Afterwards it restores
	/// input, moves the camera to the winner screen and, in one-player mode, shows the star score
	/// only when player one won.
	/// </summary>
	IEnumerator startFireWorks()
	{
		yield return new WaitForSeconds(1);
		var xBound = PRIDALIN.UI.aspectRatio * MainCam.orthographicSize;
		var yBound = MainCam.orthographicSize;
		PlayAudioClipParent3D(GameInfo.A.fireWork,MainCam.transform,1f);
		for (int i = 0; i < 5; i++) 
		{
			Instantiate(fireWork,new Vector3(UnityEngine.Random.Range(-xBound,xBound)+MainCam.transform.position.x,UnityEngine.Random.Range(-yBound,yBound),fireWork.transform.position.z),Quaternion.identity);
			yield return new WaitForSeconds(1);
		}

		enableInput(true);

		GameInfo.A.Play(GameInfo.A.clap);
		GameInfo.A.mainCamTrans.position =  GameInfo.A.WinnerScreenPos;

		PRIDALIN.InputX.enabled = true;

		if(GameInfo.A.gameMode == GameInfo.GameMode.OnePlayer && turn == Player.one) 
		{
			if(ZalteVio.ToddlerGarage.StarScoreScreen.Instance)
				ZalteVio.ToddlerGarage.StarScoreScreen.Instance.Show(15);
		}
	}
	/// <summary>
	/// The 0.7 s invoke outlasts the 0.5 s camera slide, so afterWin hides the win screen only
	/// after the camera has left it.
	/// </summary>
	void Action_ResetGame()
	{
		PlayAudioClipParent3D(clickSound,MainCam.transform,1f);
		resetGame();
		GameInfo.A.audioSource.Stop();
		Animation2D.DoAnimate(GameInfo.A.mainCamTrans,GameInfo.A.MainScreenPos,Animation2D.AnimationMode.Translate,false,0,linear,0.5f,Vector3.one);
		Invoke("afterWin",0.7f);
	}

	void afterWin()
	{
		winScreen.SetActive(false);
		that.enabled = true;
		enabled = false;
	}
	/// <summary>
	/// Picks the cup by the winning player's colour. Because it writes to sharedMaterial, every
	/// renderer that uses that material shows the change.
	/// </summary>
	void setWinnerTextures()
	{
		if(turn == Player.one)
		{
			if(GameInfo.A.Player1Color == GameInfo.PlayerColor.Green)
			{
				Winner.sharedMaterial.mainTexture = greenCup;
			}
			else
				Winner.sharedMaterial.mainTexture = redCup;
		}
		else if(GameInfo.A.Player2Color == GameInfo.PlayerColor.Green)
		{
			Winner.sharedMaterial.mainTexture = greenCup;
		}
		else
			Winner.sharedMaterial.mainTexture = redCup;
	}
	/// <summary>
	/// Flips turn first, so the wheel background and the banner that follow show the player about
	/// to play.
	/// </summary>
	void nextTurn(float delay)
	{
		if(turn == Player.one)
			turn = Player.two;
		else
			turn = Player.one;

		if(turn == Player.one)
		{
			if(GameInfo.A.Player1Color == GameInfo.PlayerColor.Green)
			{
				WheelBack.mainTexture = greenBack;
			}
			else
				WheelBack.mainTexture = redBack;
		}
		else if(GameInfo.A.Player2Color == GameInfo.PlayerColor.Green)
		{
			WheelBack.mainTexture = greenBack;
		}
		else
			WheelBack.mainTexture = redBack;

		StartCoroutine("showTurn",delay);
	}

	/// <summary>
	/// Input stays off for the whole banner. delay is raised by one, so nextTurn(0) waits 1 s and
	/// nextTurn(0.5) waits 1.5 s before the banner slides in over 0.5 s, holds, and slides out.
	/// </summary>
	IEnumerator showTurn(float delay)
	{
		Debug.Log("Showturn started:" + Time.time);
		enableInput(false);
			delay++;
		if(delay > 0)
			yield return new WaitForSeconds(delay);

		if(turn == Player.one)
		{
			if(GameInfo.A.Player1Color == GameInfo.PlayerColor.Red)
			{
				turnIndicatorMaterial.mainTexture = redSymbol;
				turnIndicatorMaterialBG.mainTexture = redBack;
			}
			else
			{
				turnIndicatorMaterial.mainTexture = greenSymbol;
				turnIndicatorMaterialBG.mainTexture = greenBack;
			}
		}
		else if(GameInfo.A.Player2Color == GameInfo.PlayerColor.Red)
		{
			turnIndicatorMaterial.mainTexture = redSymbol;
			turnIndicatorMaterialBG.mainTexture = redBack;
		}
		else
		{
			turnIndicatorMaterial.mainTexture = greenSymbol;
			turnIndicatorMaterialBG.mainTexture = greenBack;
		}


		turnIndicator.SetActive(true);

		var toAnimate = turnIndicator.transform;

		// The banner starts 7 units above its resting position, slides to y 0, and later returns
		// to 7.
		toAnimate.localPosition = new Vector3(0,7,toAnimate.localPosition.z);

		GameInfo.A.Play(GameInfo.A.swoosch);

		Animation2D.DoAnimate(toAnimate,new Vector3(0,0,toAnimate.localPosition.z),Animation2D.AnimationMode.TranslateWithVector,false,0,linear,0.5f,Vector3.up);

		yield return new WaitForSeconds(1);

		GameInfo.A.Play(GameInfo.A.swoosch);

		Animation2D.DoAnimate(toAnimate,new Vector3(0,7,toAnimate.localPosition.z),Animation2D.AnimationMode.TranslateWithVector,false,0,linear,0.5f,Vector3.up);

		yield return new WaitForSeconds(.6f);

		turnIndicator.SetActive(false);

		// A player parked on a STOP node does not spin and goes straight into another
		// rock-paper-scissors match.
		if(currentPlayerStep.stepType == type.STOP)
		{
			timeToSpinWheel = false;
			checkCurrentStepMethod();
		}
		else
		{
			timeToSpinWheel = true;
			// In one-player mode player two spins automatically; timeToSpinWheel was just set, so
			// Action_Wheel's guard passes.
			if(turn == Player.one)
			{
				enableInput(true);
				InputX.enabled = true;
			}
			else if(GameInfo.A.gameMode == GameInfo.GameMode.OnePlayer && turn == Player.two) 
			{
				Action_Wheel();
			}
			else            
				enableInput(true);
			}
			Debug.Log("showturn exit:" + Time.time);
		// Runs after every banner. prepareForNextGame draws a fresh hidden hand at the start of
		// each round, which replaces this one.
		setRandom();
	}
	
	void checkCurrentStepMethod()
	{
		StartCoroutine(checkCurrentStep(0));
	}

	/// <summary>
	/// Starts a spin only when timeToSpinWheel allows it. delta, the first frame's rotation in
	/// degrees, is drawn from 23 to 47, and Update clears the flag on the first rotating frame.
	/// </summary>
	void Action_Wheel()
	{
		if(!timeToSpinWheel)
		{
			return;
		}
		rotate = true;
		GameInfo.A.Play(GameInfo.A.wheelSound);
		timer = 0;
		delta = UnityEngine.Random.Range(23f,47f);
	}

	/// <summary>
	/// Stops every coroutine, invoke and running animation before leaving, so no pending walk,
	/// banner or match fires afterward. The main screen object is placed 20 units along z past the
	/// select screen, and the camera slides to the select screen's position.
	/// </summary>
	void Action_Back()
	{	
		PlayAudioClipParent3D(clickSound,MainCam.transform,1f);
		StopAllCoroutines();
		rotate = false;
		CancelInvoke();
		PRIDALIN.Animation2D.StopAndRemoveAllAnimations(turnIndicator.transform);
		turnIndicator.SetActive(false);
		GameInfo.A.audioSource.pitch = 1;
		PRIDALIN.Animation2D.StopAndRemoveAllAnimations(currentPlayerTrans);
		GameInfo.A.audioSource.Stop();
		GameInfo.A.main.position = GameInfo.A.select.position + new Vector3(0,0,20);
		Animation2D.DoAnimate(GameInfo.A.mainCamTrans,GameInfo.A.main.position - new Vector3(0,0,20),Animation2D.AnimationMode.Translate,false,0,linear,0.5f,Vector3.one);
		Invoke("repositionMainScreen",0.7f);
	}
	/// <summary>
	/// Runs after the back slide: resets the board, returns the main screen object to the origin
	/// and the camera to MainScreenPos, then hands control to that.
	/// </summary>
	void repositionMainScreen()
	{
		resetGame();
		GameInfo.A.main.position = Vector3.zero;
			GameInfo.A.mainCamTrans.position = GameInfo.A.MainScreenPos;
		that.enabled = true;
			enabled = false;
	}
	/// <summary>
	/// Starts gameStart by name so that StopCoroutine can cancel a running copy first; stopping by
	/// string works only for coroutines started by string.
	/// </summary>
	void startGame()
	{
		StopCoroutine("gameStart");
		StartCoroutine("gameStart");
	}

	/// <summary>
	/// Opens a match: clears the score, waits 1 s, shows the overlay and prepares round one, then
	/// slides the scoreboard in from past the left edge while fading the overlay in.
	/// </summary>
	IEnumerator gameStart()
	{
		Debug.Log("gameStart started...:" + Time.time);
		enableInput(false);
		resetScore();
		sameFirstTime = false;
		Color c = darkBGMaterial.color;
		c = new Color(0,0,0,0);
		darkBGMaterial.color = c;
		yield return new WaitForSeconds(1);
		RPSGame.SetActive(true);
		prepareForNextGame();
		Color temp = Color.black;
		Color tempRPS = Color.white;
		temp.a = 0;
		tempRPS.a = 0;

		randomObject.sharedMaterial.color = tempRPS;
		
		Vector3 originPos = scoreBoardTrans.position;

		// The left edge of the view is at -aspectRatio·orthographicSize; subtracting the board's
		// scale moves it fully off-screen before it slides back to originPos over 0.5 s.
		float pos = PRIDALIN.UI.aspectRatio * (-GameInfo.A.mainCam.orthographicSize);
		scoreBoardTrans.position = new Vector3(pos - scoreBoardTrans.localScale.x,scoreBoardTrans.position.y,scoreBoardTrans.position.z);
		
		Animation2D.DoAnimate(scoreBoardTrans,originPos,Animation2D.AnimationMode.Translate,false,0,linear,0.5f,Vector3.right);
		// Alpha steps by 0.08 per frame from 0 to about 0.96 (13 frames). The dark backdrop
		// follows only while f < 0.4, so it stays at about 0.32.
		for (float f = 0; f <= 1; f = f + .08f) 
		{
			temp.a = f;
			tempRPS.a = f;
			
			if(f < .4f)
			{
				darkBGMaterial.color = temp;
			}
			frame.color = tempRPS;
			
			curtainMaterial.color = tempRPS;
			
			scissor.color = tempRPS;
			
			paper.color = tempRPS;
			
			rock.color = tempRPS;
			
			blueBG.color = tempRPS;
			yield return 0;
		}
			
		randomObject.sharedMaterial.color = Color.white;
		// The computer's first pick is scheduled here, because prepareForNextGame skips round one
		// while gameCount is 0 and sameFirstTime is false. CancelInvoke prevents a duplicate pick.
		if(GameInfo.A.gameMode == GameInfo.GameMode.OnePlayer && turn == Player.two)
		{
			CancelInvoke("selectOne");
			Invoke("selectOne",1f);
		}
		else
			enableInput(true);

		Debug.Log("gameStart exit...:" + Time.time);
	}

	/// <summary>
	/// The computer's pick in one-player mode goes through the same Action_ method a human uses. Of
	/// the 1000 values, 334 map to 1 (paper) and 333 each to rock and scissor.
	/// </summary>
	void selectOne()
	{
		var ran = UnityEngine.Random.Range(0,1000)%3 + 1;

		if(ran == 1)
		{
			Action_Paper();
		}
		
		else if(ran == 2)
		{
			Action_Rock();
		}
		else if(ran == 3)
		{
			Action_Scissor();
		}
	}

	/// <summary>
	/// Closes a match 1.5 s after the deciding blink. It slides the scoreboard off to the left,
	/// fades out and hides the overlay, shows a medal for 2 s, restores the scoreboard, then
	/// applies the result through afterRPScomplete.
	/// </summary>
	IEnumerator gameEnd()
	{
		Debug.Log("gameEnd started:" + Time.time);
		yield return new WaitForSeconds(1.5f);
		Color temp = darkBGMaterial.color;
		
		Color tempRPS = Color.white;
		
		tempRPS.a = 1f;
		
		Vector3 originPos = scoreBoardTrans.position;
		
		// The target is measured from the board's current x, one aspectRatio·orthographicSize to
		// the left, minus its scale.
		float pos = originPos.x - PRIDALIN.UI.aspectRatio * GameInfo.A.mainCam.orthographicSize;
		
		Vector3 target = new Vector3(pos - scoreBoardTrans.localScale.x,scoreBoardTrans.position.y,scoreBoardTrans.position.z);

		Animation2D.DoAnimate(scoreBoardTrans,target,Animation2D.AnimationMode.Translate,false,0,linear,0.5f,Vector3.right);

		// The backdrop keeps its alpha until f drops below 0.4 and then fades with the rest; after
		// the loop, every material is set fully transparent.
		for (float f = 1; f > 0; f = f - .08f) 
		{
			
			temp.a = f;
			tempRPS.a = f;
			if(f < .4f)
			{
				darkBGMaterial.color = temp;
				
			}
			frame.color = tempRPS;

			randomObject.sharedMaterial.color = tempRPS;
			
			curtainMaterial.color = tempRPS;
			
			scissor.color = tempRPS;
			
			paper.color = tempRPS;
			
			rock.color = tempRPS;
			
			blueBG.color = tempRPS;
			yield return 0;
		}
		tempRPS.a = 0f;

		frame.color = tempRPS;
		
		randomObject.sharedMaterial.color = tempRPS;
		
		darkBGMaterial.color = tempRPS;
		
		curtainMaterial.color = tempRPS;
		
		scissor.color = tempRPS;
		
		paper.color = tempRPS;
		
		rock.color = tempRPS;
		
		blueBG.color = tempRPS;
			RPSGame.SetActive(false);

		// won is checked first, so any win shows the win medal; a loss shows the stop medal or the
		// loss medal depending on the node type.
		if(won)
		{
			medal.mainTexture = winMedal;
		}
		else if(currentPlayerStep.stepType == type.STOP)
		{
			medal.mainTexture = stopMedal;
		}
		else if(currentPlayerStep.stepType == type.SWITCH)
		{
			medal.mainTexture = looseMedal;
		}

		splashScreen.SetActive(true);

		yield return new WaitForSeconds(2f);
		
		// Puts the scoreboard back while it is hidden, ready for the next match's slide-in.
		scoreBoardTrans.position = originPos;
		splashScreen.SetActive(false);
		afterRPScomplete();
		enableInput(true);
		Debug.Log("gameEnd exit:" + Time.time);
	}

	public Material frame;
	public Material blueBG;
	public Material rock;
	public Material paper;
	public Material scissor;
	
	public Renderer randomObject;
	public Transform randomObjectTrans;
	
	public string userSelected;
	public string randomSelected;
	public GameObject splashScreen;
	private int winCount;
	private int gameCount;
	private bool sameFirstTime;

    public Collider[] cols;

	/// <summary>
	/// Chooses the hidden hand: i is 1, 2 or 3 (rock, paper, scissor), with 34 of the 100 values
	/// giving rock and 33 each giving the others. Each branch's scale, texture and randomSelected
	/// string must match, because Check compares the strings.
	/// </summary>
	void setRandom()
	{
		var ran = UnityEngine.Random.Range(0,100);

		int i = ran % 3;

		i = i + 1;

		if(i == 1)
		{
			randomObjectTrans.localScale = new Vector3(1.9641039f,1.491116f,1.491116f);
			randomObject.sharedMaterial.mainTexture = rock.mainTexture;
			randomSelected = "rock";
		}
		else if(i == 2)
		{
			randomObjectTrans.localScale = new Vector3(1.9914879f,2.112466f,2.112466f);
			randomObject.sharedMaterial.mainTexture = paper.mainTexture;
			randomSelected = "paper";
		}
		else if(i == 3)
		{
			randomObjectTrans.localScale = new Vector3(1.9137167f,2.018578f,2.018578f);
			randomObject.sharedMaterial.mainTexture = scissor.mainTexture;
			randomSelected = "scissor";
		}
	}

	/// <summary>
	/// One slot per round. Check writes scores[gameCount], so gameCount is at most 2 whenever Check
	/// runs.
	/// </summary>
	public Material[] scores;
	public Texture[] numberTextures;

	public Bounds musicButtonBounds;
	public Collider musicButtonCol;

	private ButtonX b;

	public Texture greenTexture;
	public Texture redTexture;

	public Material curtainMaterial;
	public Texture[] curtainTextures;

	/// <summary>
	/// Restores the three slots to numberTextures[0..2], closes the curtain and makes the
	/// computer's hand opaque again.
	/// </summary>
	void resetScore()
	{
		winCount = 0;
		gameCount = 0;
		scores[0].mainTexture = numberTextures[0];
		scores[1].mainTexture = numberTextures[1];
		scores[2].mainTexture = numberTextures[2];
		curtainMaterial.mainTexture = curtainTextures[0];
		randomObject.sharedMaterial.color = Color.white;
	}

	/// <summary>
	/// Compares the two hands as strings: winner 1 is a tie, 2 means userSelected beats
	/// randomSelected, and 3 means it loses.
	/// </summary>
	void Check()
	{
		Debug.Log("user: " + userSelected + "\n" + "Random: " + randomSelected + "\n" + "sameFirstTim");
		curtainMaterial.mainTexture = curtainTextures[1];

		var winner = 0;
		if(userSelected == randomSelected)
		{
			winner = 1;
		}
		else if((userSelected == "rock" && randomSelected == "scissor") || (userSelected == "scissor" && randomSelected == "paper") || (userSelected == "paper" && randomSelected == "rock"))
		{
			winner = 2;
		}
		else
		{
			winner = 3;
		}
		// A tie does not count as a round, because the two-material blink goes to
		// prepareForNextGame without raising gameCount, so the round is replayed. sameFirstTime
		// records a tie in round one so that prepareForNextGame still schedules the computer's
		// pick.
		if(winner == 1)
		{
			if(gameCount == 0)
			{
				sameFirstTime = true;
			}
			else
				sameFirstTime = false;

			PlayAudioClipParent3D(GameInfo.A.same,MainCam.transform,1f);
			if(userSelected == "rock")
			{
				StartCoroutine(blink(rock,randomObject.sharedMaterial));
			}
			else if(userSelected == "paper")
			{
				StartCoroutine(blink(paper,randomObject.sharedMaterial));	
			}
			else if(userSelected == "scissor")
			{
				StartCoroutine(blink(scissor,randomObject.sharedMaterial));
			}
			return;
		}
		else if(winner == 2)
		{
			// A win marks this round's slot green and a loss marks it red; the single-material
			// blink then counts the round and decides whether the match is over.
			winCount++;
			PlayAudioClipParent3D(GameInfo.A.wins,MainCam.transform,1f);
			if(userSelected == "rock")
			{
				StartCoroutine(blink(rock));
			}
			else if(userSelected == "paper")
			{
				StartCoroutine(blink(paper));	
			}
			else if(userSelected == "scissor")
			{
				StartCoroutine(blink(scissor));
			}

			scores[gameCount].mainTexture = greenTexture;
		}
		else if(winner == 3)
		{
			PlayAudioClipParent3D(GameInfo.A.loose,MainCam.transform,1f);
			StartCoroutine(blink(randomObject.sharedMaterial));
			scores[gameCount].mainTexture = redTexture;
		}
	}

	/// <summary>
	/// The click plays only for a human pick: player one in one-player mode, or either player in
	/// two-player mode (&amp;&amp; binds before ||). Input stays locked until prepareForNextGame or
	/// gameEnd reopens it, and the two unpicked hands fade before Check runs.
	/// </summary>
	void Action_Rock()
	{
		if(GameInfo.A.gameMode == GameInfo.GameMode.OnePlayer && turn == Player.one || GameInfo.A.gameMode == GameInfo.GameMode.TwoPlayer)
		{
			PlayAudioClipParent3D(clickSound,MainCam.transform,1f);
		}
		InputX.enabled = false;
		enableInput(false);
		userSelected = "rock";
		StartCoroutine(fadeOut(paper,scissor));
	}
	void Action_Scissor()
	{
		if(GameInfo.A.gameMode == GameInfo.GameMode.OnePlayer && turn == Player.one || GameInfo.A.gameMode == GameInfo.GameMode.TwoPlayer)
		{
			PlayAudioClipParent3D(clickSound,MainCam.transform,1f);
		}
		InputX.enabled = false;
		enableInput(false);
		userSelected = "scissor";
		StartCoroutine(fadeOut(paper,rock));
	}
	void Action_Paper()
	{
		if(GameInfo.A.gameMode == GameInfo.GameMode.OnePlayer && turn == Player.one || GameInfo.A.gameMode == GameInfo.GameMode.TwoPlayer)
		{
			PlayAudioClipParent3D(clickSound,MainCam.transform,1f);
		}
		PRIDALIN.InputX.enabled = false;
		enableInput(false);
		userSelected = "paper";
		StartCoroutine(fadeOut(scissor,rock));
	}

	/// <summary>
	/// Sets up one round: closed curtain, a fresh hidden hand and opaque hands. Player one, and
	/// player two in two-player mode, get input back; the computer in one-player mode picks after 1
	/// s, except in round one, which gameStart schedules.
	/// </summary>
	void prepareForNextGame()
	{
		curtainMaterial.mainTexture = curtainTextures[0];
		setRandom();
		rock.color = Color.white;
		scissor.color = Color.white;
		paper.color = Color.white;
		if(turn == Player.one)
		{
			enableInput(true);
			PRIDALIN.InputX.enabled = true;
		}
		else
		{
			if(GameInfo.A.gameMode == GameInfo.GameMode.OnePlayer)
			{
				if(gameCount > 0 || sameFirstTime)
				{
					Invoke("selectOne",1f);
				}
			}
			else if(GameInfo.A.gameMode == GameInfo.GameMode.TwoPlayer)
			{
				enableInput(true);
				PRIDALIN.InputX.enabled = true;
			}
		}
	}

	/// <summary>
	/// Fades the two unpicked hands from alpha 1 by 0.05 per frame (about 20 frames), waits 1 s and
	/// then scores the round. The hands stay faded until prepareForNextGame sets them back to
	/// white.
	/// </summary>
	IEnumerator fadeOut(Material m1,Material m2)
	{
		Debug.Log("FadeOut started:" + Time.time);
		Color temp1 = Color.white;
		temp1.a = 1;
		for (float f = 1; f > 0; f = f - .05f) 
		{
			temp1.a = f;
			
			m1.color = temp1;
			
			m2.color = temp1;
			yield return 0;
		}
		yield return new WaitForSeconds(1);
		Check();
		Debug.Log("FadeOut exit:" + Time.time);
	}
	

	/// <summary>
	/// Blinks the winning hand after 1.2 s, then counts the round. The match ends after three
	/// rounds, or after two if both were won or both lost. Example: a win then a loss leaves
	/// gameCount 2 and winCount 1, so a third round follows; winning it makes winCount 2 and won
	/// true.
	/// </summary>
	IEnumerator blink(Material m)
	{
		Debug.Log("Blink started:" + Time.time);
		yield return new WaitForSeconds(1.2f);
		Color temp1 = Color.white;
			temp1.a = 1;
			for (float f = 1; f > 0; f = f - .05f) 
				
			{
			
				temp1.a = f;
			
				m.color = temp1;
				yield return 0;
				
			}
			
			for (float f = 0; f < 1; f = f + .05f) 
			{
			
				temp1.a = f;
			
				m.color = temp1;
				yield return 0;
				
			}
		yield return new WaitForSeconds(1f);
		gameCount++;
		if(gameCount == 3 || (gameCount == 2 && winCount == 2) || (gameCount == 2 && winCount == 0))
		{
			// Two losses end the match as lost; any other ending counts as won only with at least
			// two wins, so one win in three loses.
			if(gameCount == 2 && winCount == 0)
			{
				won = false;
			}
			else
			won = winCount>= 2;
			StartCoroutine(gameEnd());
		}
		else
		{
			yield return new WaitForSeconds(1);
			prepareForNextGame();
		}
		Debug.Log("Blink end:" + Time.time);
	}

	/// <summary>
	/// Tie version: blinks both matching hands and replays the round without changing gameCount or
	/// winCount.
	/// </summary>
	IEnumerator blink(Material m1,Material m2)
	{
		Debug.Log("Blink started:" + Time.time);
		yield return new WaitForSeconds(1.2f);
		Color temp1 = Color.white;
			temp1.a = 1;
			for (float f = 1; f > 0; f = f - .05f) 
				
			{
			
				temp1.a = f;
			
				m1.color = temp1;
			
				m2.color = temp1;
				yield return 0;
			}
			
			for (float f = 0; f < 1; f = f + .05f) 
			{
			
				temp1.a = f;
			
				m1.color = temp1;
			
				m2.color = temp1;
				yield return 0;
			}
		yield return new WaitForSeconds(1);
		prepareForNextGame();
		
		Debug.Log("Blink end:" + Time.time);
	}

	/// <summary>
	/// Switches every collider in cols together; it is called with false whenever a banner, walk or
	/// round must not take clicks.
	/// </summary>
	void enableInput(bool enable)
	{
		foreach(Collider c in cols)
		{
			c.enabled = enable;
		}
	}

	/// <summary>
	/// Creates a separate AudioSource under the given transform, at its local origin, and destroys
	/// it after the clip's length, so several sounds can overlap.
	/// </summary>
	private AudioSource PlayAudioClipParent3D(AudioClip clip, Transform transform, float volume)
	{
		GameObject audioGameObject = new GameObject("One shot audio2");
		audioGameObject.transform.parent = transform;
		audioGameObject.transform.localPosition = Vector3.zero;
		AudioSource audioSource = audioGameObject.AddComponent<AudioSource>();
		audioSource.minDistance = 300f;
		audioSource.clip = clip;
		audioSource.volume = volume;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.Play();
		Destroy(audioGameObject, clip.length);
		return audioSource;
	}
	/// <summary>
	/// Toggles the background music between volume 0 and 1; any volume other than exactly 1 is
	/// treated as off and switched to 1.
	/// </summary>
	void Action_music()
	{
		if(BG.volume == 1)
		{
			BG.volume = 0;
			musicButtonMaterial.mainTexture = musicOff;
		}
		else
		{
			BG.volume = 1;
			musicButtonMaterial.mainTexture = musicOn;
		}
	}

	public Texture musicOn;
	public Texture musicOff;
	public Material WheelBack;
	public Material musicButtonMaterial;
	public Texture greenCup;
	public Texture redCup;

	/// <summary>
	/// timer runs from 0 to 1 over a spin, delta is the first frame's rotation in degrees, and
	/// rotate tells Update that a spin is in progress.
	/// </summary>
	private float timer = 0;
	private float delta = 0;
	private bool rotate = false;

	private Vector3 clickPos;
	/// <summary>
	/// Result of the last match; set in blink and read by gameEnd and afterRPScomplete.
	/// </summary>
	private bool won;
}
