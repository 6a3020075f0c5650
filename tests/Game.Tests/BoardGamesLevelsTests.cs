/*
 * Tests GameSelectionScript, the level panel with one button and one lock object per level, and
 * Gaming8, which hosts that panel and its truck levels. Progress goes into PlayerPrefs before
 * Init, so Init's lock pass reads it; the game number and the key together decide how many levels
 * stay open. The Gaming8 tests pass a level to the game through the panel's GameRef and expect the
 * panel back when the truck dies.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZalteVio.Movies;

namespace Game.Tests
{
	// The level games' shared level panel (GameSelectionScript) and Gaming8's truck levels.
	[Collection("Engine")]
	public class BoardGamesLevelsTests : BoardGameScene
	{
		GameSelectionScript NewPanel(int levels)
		{
			GameSelectionScript panel = Add<GameSelectionScript>("Levels");
			panel.MainCam = Cam;
			panel.BackButton = new GameObject("Back");
			panel.MenuBackButton = new GameObject("MenuBack");
			for (int i = 0; i < levels; i++)
			{
				BoxCollider button = new GameObject("Level" + (i + 1)).AddComponent<BoxCollider>();
				// Level i + 1 sits at x = i − 3: Level1 at −3, Level2 at −2.
				button.transform.position = new Vector3(i - 3, 0, 0);
				panel.LevelList.Add(button.gameObject);
				panel.LockList.Add(new GameObject("Lock" + (i + 1)));
			}
			panel.gameObject.SetActive(true);
			return panel;
		}

		[Theory]
		[InlineData(2, "SnakeLevelCleared", 3, 3)]  // the highest open level is saved
		[InlineData(1, "FireLevelCleared", 3, 4)]   // Gaming1378 saves how many are cleared
		[InlineData(0, "LabLevelCleared", 0, 0)]
		public void LevelPanel_LocksTheLevelsPastTheSavedProgress(int game, string key, int saved, int open)
		{
			// Set before the panel is made, so Init reads it.
			PlayerPrefs.SetInt(key, saved);
			GameSelectionScript panel = NewPanel(6);

			panel.GameLevelText = key;
			panel.Init(game);

			// Levels lock from index open onward. Game 1 opens four levels for a saved 3, one more
			// than the other games.
			for (int i = 0; i < 6; i++) Assert.Equal(i >= open, panel.LockList[i].activeSelf);
		}

		[Fact]
		public void LevelPanel_ALockedLevelCannotBeStarted()
		{
			PlayerPrefs.SetInt("SnakeLevelCleared", 1);
			GameSelectionScript panel = NewPanel(3);
			panel.GameLevelText = "SnakeLevelCleared";
			panel.Init(2);

			// A saved 1 on game 2 opens only Level1, so Level2 at x −2 is locked and the panel is
			// expected to stay up.
			Tap(Cam, new Vector3(-2, 0, 0));

			Assert.True(panel.gameObject.activeSelf);
		}

		[Fact]
		public void LevelPanel_TheMazeBackButtonDropsTheLevelAndShowsThePanel()
		{
			GameSelectionScript panel = NewPanel(3);
			panel.GameLevelText = "LabLevelCleared";
			panel.Init(0);
			GameObject maze = new GameObject("Maze");
			Camera mazeCam = new GameObject("MazeCamera").AddComponent<Camera>();
			mazeCam.orthographic = true;
			mazeCam.orthographicSize = 5;
			mazeCam.transform.parent = maze.transform;
			// The maze camera at (100, 0, −20) and the back button at (102, 2) sit far from the
			// main camera's buttons, so the tap through that camera reaches only the back button.
			mazeCam.transform.position = new Vector3(100, 0, -20);
			LabButton back = panel.BackButton.AddComponent<LabButton>();
			back.Sender = panel.gameObject;
			back.BtnCollider = panel.BackButton.AddComponent<BoxCollider>();
			back.MainCam = mazeCam;
			panel.BackButton.transform.position = new Vector3(102, 2, 0);
			panel.GameRef = maze;
			panel.gameObject.SetActive(false);
			panel.UpdateButonCamera();
			// Cam's tag is cleared here; the test expects the back button to set it to MainCamera
			// again.
			Cam.tag = "Untagged";
			Assert.False(panel.MenuBackButton.activeSelf);

			Tap(mazeCam, new Vector3(102, 2, 0));

			Assert.True(panel.gameObject.activeSelf);
			Assert.Null(panel.GameRef);
			// Unity's overloaded == reports a destroyed object as null, which Assert.Null would
			// not see.
			Assert.True(maze == null);
			Assert.True(panel.MenuBackButton.activeSelf);
			Assert.False(panel.BackButton.activeSelf);
			Assert.Equal("MainCamera", Cam.tag);
		}

		[Fact]
		public void Gaming8_StartingTheGameKeepsTheSavedProgress()
		{
			PlayerPrefs.SetInt("SnakeLevelCleared", 3);
			Gaming8 game = Add<Gaming8>("Gaming8");

			game.InitializeGame();

			// InitializeGame keeps the saved 3 in LevelsCLeared and leaves the key unchanged.
			Assert.Equal(3, game.LevelsCLeared);
			Assert.Equal(3, PlayerPrefs.GetInt("SnakeLevelCleared"));
		}

		// A Gaming8 level as its prefab holds it: the truck and a rock in its way.
		static TruckScript Level(out GameObject level)
		{
			level = new GameObject("Snake1.1");
			GameObject truck = new GameObject("Truck");
			truck.transform.parent = level.transform;
			truck.AddComponent<BoxCollider>();
			TruckScript script = truck.AddComponent<TruckScript>();
			script.Speed = 2;
			GameObject rock = new GameObject("Rock");
			rock.transform.parent = level.transform;
			// The rock sits at (0, 3), three units from the truck at the origin.
			rock.transform.position = new Vector3(0, 3, 0);
			rock.AddComponent<BoxCollider>();
			rock.AddComponent<ObsScript>().Truck = truck.transform;
			return script;
		}

		[Fact]
		public void Gaming8_ATruckDyingOnARockEndsTheLevelBackOnThePanel()
		{
			Gaming8 game = Add<Gaming8>("Gaming8");
			game.GameScript = NewPanel(12);
			game.gameObject.SetActive(true);
			game.InitializeGame();
			game.SetActive(true);
			// The panel is expected to be re-parented under the Gaming8 object.
			Assert.Same(game.transform, game.GameScript.transform.parent);

			// As a level the panel started: the level is up and the panel is hidden.
			GameObject level;
			TruckScript truck = Level(out level);
			// The level is handed over through the panel's GameRef and the panel is hidden. A step
			// later, Gaming8 is expected to hold it as GameObj.
			game.GameScript.GameRef = level;
			game.GameScript.gameObject.SetActive(false);
			Engine.Step(0.05f);
			Assert.Same(level, game.GameObj);

			RunUntil(() => truck.Dead, 2f);
			Engine.Step(0.05f);

			// Once the truck dies, the level is destroyed, the panel is shown again and Level
			// reads 1.
			Assert.True(level == null);
			Assert.True(game.GameScript.gameObject.activeSelf);
			Assert.Equal(1, game.Level);
		}
	}
}
