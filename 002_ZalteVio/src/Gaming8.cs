/*
 * Runs a mini game with twelve levels. It loads one level prefab at a time and keeps progress in
 * the PlayerPrefs key "SnakeLevelCleared". SetActive puts the shared GameSelectionScript under
 * this object and calls Init on it. OnFadeIn loads the prefab for Level once the selection object
 * is hidden and nothing is loaded, and raises the stored count the first time a level is played.
 * Update watches the instance's TruckScript each frame: a Win raises Level and shows the next
 * stage screen, while Dead destroys the instance and shows the selection object again.
 */
using UnityEngine;

using Rapid;
using Rapid.Unity;
using Rapid.Sprites;
using Rapid.Unity.Localization;
using ZalteVio.Movies;


public class Gaming8 : ZalteVio.Movies.MiniGame
{

	
		
	/// <summary>
	/// Count of unlocked levels. After the first play of level N it is N+1, so Level &gt;=
	/// LevelsCLeared marks a level not played before.
	/// </summary>
	public int LevelsCLeared = 1;
	public GameSelectionScript GameScript;
	/// <summary>
	/// Level of the next prefab to load. Update raises it by one after each win.
	/// </summary>
	public int Level = 1;
	
	public GameObject GameObj;
	

	public override void InitializeGame()
	{

		// The stored clear count falls back to the field's starting value before it is read here.
		PlayerPrefs.SetInt("SnakeLevelCleared", PlayerPrefs.GetInt("SnakeLevelCleared", LevelsCLeared));
		LevelsCLeared = PlayerPrefs.GetInt("SnakeLevelCleared");

		
	}
		
	public override void ResetGame()
	{
	}
		
	public override void ClearGame()
	{
	}
		
		
	public override void SetActive(bool active)
	{
		base.SetActive(active);
		if (active)
		{
			GameScript.transform.parent = transform;
			GameScript.GameLevelText = "SnakeLevelCleared";
			GameScript.Init(2);
			LevelsCLeared = PlayerPrefs.GetInt("SnakeLevelCleared");
			if(!GameObj)
			{
			}

			
		}
		else
		{
			// Leaving the game drops any loaded instance and shows the selection object again.
			if(GameObj)
				Destroy(GameObj);
			GameScript.gameObject.SetActive(true);
		}
	}

	public override void OnFadeIn()
	{
		// A level loads only while the selection object is hidden. If the selection object is
		// still showing, a gold reward is given instead.
		if(!GameScript.gameObject.activeSelf)
		{
			if(!GameObj)
			{
				EndScreen.Instance.SkyBackground.gameObject.SetActive(false);
				GameObject game;
				if(Level == 1)
					game = Resources.Load("Prefab/Snake1.1") as GameObject;
				else if(Level == 2)
					game = Resources.Load("Prefab/Snake1.2") as GameObject;
				else if(Level == 3)
					game = Resources.Load("Prefab/Snake1.3") as GameObject;	
				else if(Level == 4)
					game = Resources.Load("Prefab/Snake1.4") as GameObject;
				else if(Level == 5)
					game = Resources.Load("Prefab/Snake2.1") as GameObject;
				else if(Level == 6)
					game = Resources.Load("Prefab/Snake2.2") as GameObject;
				else if(Level == 7)
					game = Resources.Load("Prefab/Snake2.3") as GameObject;
				else if(Level == 8)
					game = Resources.Load("Prefab/Snake2.4") as GameObject;
				else if(Level == 9)
					game = Resources.Load("Prefab/Snake3.1") as GameObject;
				else if(Level == 10)
					game = Resources.Load("Prefab/Snake3.2") as GameObject;
				else if(Level == 11)
					game = Resources.Load("Prefab/Snake3.3") as GameObject;
				else
				{
					game = Resources.Load("Prefab/Snake3.4") as GameObject;
					// Level 12, the last, and any level past it load the last prefab as level 12.
					Level = 12;
				}
				GameObj = Instantiate(game) as GameObject;

				GameScript.GameRef = GameObj;	
				// On the first play of a level the count is raised and saved. Bronze is given when
				// the count is 4 before the increment, and silver when it is 7. For example, first
				// playing level 4 with a count of 4 gives bronze and saves 5.
				if(Level >= LevelsCLeared)
				{
					if(LevelsCLeared == 4)
						PrizeScreen.RewardBronze();
					else if(LevelsCLeared == 7)
						PrizeScreen.RewardSilver();
					LevelsCLeared ++;

					PlayerPrefs.SetInt("SnakeLevelCleared",LevelsCLeared);
				}
			}
		}
		else 
			PrizeScreen.RewardGold();
	}
	public override void LoadGame()
	{
		base.LoadGame();
	}
		
	public override void QuitGame()
	{
		base.QuitGame();
	}
		
	public override void Continue()
	{
		base.Continue();
		SetActive(true);
	}
		
		
	private void ResetScore()
	{
	}
	private void NextLevel(int Score)
	{
		// Runs after Update has raised Level, so Level-1 is the stage just cleared. Replays show
		// StageSequence. First clears that reach level 5 or 9 show a trophy instead. For example,
		// with a count of 5, winning level 4 makes Level 5, 5 < 5 fails, and trophy 0 is shown.
		if(Level < LevelsCLeared)
			StageSequence.Instance.Show(this,Level-1, 0);
		else 
		{
			if(Level == 5)
				StageTrophy.Instance.Show(this,0);
			else if(Level == 9)
				StageTrophy.Instance.Show(this,1);
			else
				StageSequence.Instance.Show(this,Level-1, 0);
		}		
	}
		
	public override void NextLevel()
	{
	}
	
	void Update()
	{
		// When no instance is held, this takes GameScript.GameRef as the current game unless that
		// instance has already won.
		if(GameScript.gameObject && !GameObj)
		{
			if(GameScript.GameRef && !GameScript.GameRef.GetComponentInChildren<TruckScript>().Win)
			{
				GameObj = GameScript.GameRef;
			}
		}
		else if(!GameScript.gameObject.activeSelf && !GameObj)
			GameScript.gameObject.SetActive(true);
			
		if(GameObj)
		{
			// Each win is handled once. GameObj is cleared afterwards, and because the instance
			// still reports Win, the check above does not take it back during its 2-second delayed
			// destroy.
			if(GameObj.transform.GetComponentInChildren<TruckScript>().Win)	
			{
				Level ++;
				// Level 13 marks the final clear of level 12, and 14 is saved only when it is cleared
				// for the first time.
				if(Level != 13)
				{
					NextLevel(0);
					Destroy(GameObj,2);
				}
				else
				{
					// LevelsCLeared is 13 here only when level 12 has just been played for the
					// first time. Once 14 is stored, replays skip the trophy.
					if(LevelsCLeared == Level)	
					{
						StageTrophy.Instance.Show(this,2);
						PlayerPrefs.SetInt("SnakeLevelCleared",14);							
					}
					Destroy(GameObj);
					GameScript.gameObject.SetActive(true);
					LevelsCLeared = PlayerPrefs.GetInt("SnakeLevelCleared");
				}
				GameObj = null;
			}
			// Dead is checked only when no win was handled this frame, because the win path clears
			// GameObj.
			if(GameObj && GameObj.transform.GetComponentInChildren<TruckScript>().Dead)
			{
				Destroy(GameObj);
				GameScript.gameObject.SetActive(true);
			}
		}
	}
		#region IGuiEventReciever implementation
		
	public void OnClick(Rapid.Unity.Gui.IGuiClickable sender, Rapid.Unity.Gui.WorldPointer pointer)
	{
		switch(sender.Name)
		{
		case "go":
			break;
		case "reset":
			break;
		}
	}
	
	public void OnSubmit(Rapid.Unity.Gui.TextInput sender)
	{
	}
	
	public void OnSnap(Rapid.Unity.Gui.ScrollList sender)
	{
	}
		
		#endregion
}
