/*
 * Tests a wheel race game where rock-paper-scissors rounds are played at switch and stop squares.
 * NewBoard builds GameInfo first and then the inactive board holding MainScreenAndPlayerSelect and
 * GameState. It lays 42 steps in rows of eight near x = 200 and places the wheel and throw buttons
 * beside them. The tests press buttons with Tap through the camera and wait on GameState's fields
 * with RunUntil. The first test starts from the menu; the rest enable GameState directly in
 * two-player mode, put player 1 on a chosen square and play the rounds to win or lose.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The wheel race with rock-paper-scissors at the switch and stop squares (GameState, its
	// menu MainScreenAndPlayerSelect and GameInfo).
	[Collection("Engine")]
	public class BoardGamesWheelTests : BoardGameScene
	{
		GameState _state;
		MainScreenAndPlayerSelect _menu;

		static BoxCollider Button(string name, Vector3 at)
		{
			BoxCollider box = new GameObject(name).AddComponent<BoxCollider>();
			box.transform.position = at;
			return box;
		}

		// Green squares 0-23 (3, 7 and 11 lead to switches, 14 and 18 to stop 2, 15 follows stop 1),
		// red squares 24-41.
		void NewBoard()
		{
			GameInfo info = Add<GameInfo>("GameInfo");
			Furnish(info);
			// GameInfo wakes before the board, so it exists when the board's components start.
			info.gameObject.SetActive(true);

			GameObject board = new GameObject("Board");
			// The board stays inactive until both components are furnished and configured.
			board.SetActive(false);
			_menu = board.AddComponent<MainScreenAndPlayerSelect>();
			_state = board.AddComponent<GameState>();
			Furnish(_menu);
			Furnish(_state);
			_menu.MianCam = Cam;
			_menu.that = _state;
			_menu.main.position = new Vector3(0, 0, 0);
			_menu.select.position = new Vector3(100, 0, 0);
			_menu.play.position = new Vector3(200, 0, 0);
			_menu.win.position = new Vector3(300, 0, 0);
			_menu.playerTextures = new Texture[] { new Texture2D(2, 2), new Texture2D(2, 2) };

			_state.MainCam = Cam;
			_state.MedalAsset = Many(3, i => Text("medal" + i));
			_state.CupAsset = Many(2, i => Text("cup" + i));
			_state.curtainAsset = Many(2, i => Text("curtain" + i));
			_state.curtainTextures = new Texture[2];
			// Step n sits at (200 + n % 8, n / 8). For example, step 24 is at (200, 3) and step 11
			// at (203, 1).
			Transform[] Path(int first, int count) { return Many(count, i => Spot("step" + (first + i), 200 + (first + i) % 8, (first + i) / 8)); }
			_state.greenPath1 = Path(0, 4);
			_state.greenPath2 = Path(4, 4);
			_state.greenPath3 = Path(8, 4);
			_state.greenPath4 = Path(12, 4);
			_state.greenPath5 = Path(16, 4);
			_state.greenPath6 = Path(20, 4);
			_state.redPath1 = Path(24, 6);
			_state.redPath2 = Path(30, 7);
			_state.redPath3 = Path(37, 5);
			_state.scores = Many(3, i => new Material((Shader)null));
			_state.numberTextures = Many<Texture>(3, i => new Texture2D(2, 2));
			_state.randomObject.sharedMaterial = new Material((Shader)null);
			_state.Winner.sharedMaterial = new Material((Shader)null);
			// The order matters: index 0 is the wheel and index 1 is rock, which ThrowsShown
			// reads.
			_state.cols = new Collider[]
			{
				Button("Wheel", new Vector3(203, -3, 0)),
				Button("Rock", new Vector3(198, -3, 0)),
				Button("Paper", new Vector3(199.5f, -3, 0)),
				Button("Scissor", new Vector3(201, -3, 0)),
			};
			_state.RPSGame.SetActive(false);
			// The game stays disabled until the menu enables it, which the first test waits for.
			_state.enabled = false;
			// Menu buttons for one player and for the green colour, tapped through the camera at
			// the origin.
			Button("OnePlayer", new Vector3(0, -2, 0));
			Button("Green", new Vector3(100, -2, 0));
			board.SetActive(true);
		}

		void TapButton(string name)
		{
			// The button is looked up in cols by its object name.
			Tap(Cam, Array.Find(_state.cols, c => c.name == name).transform.position);
		}

		// A round is open once all three throws are shown again and their buttons are on.
		bool ThrowsShown()
		{
			return _state.RPSGame.activeSelf && _state.cols[1].enabled && _state.rock.color.a > 0.9f && _state.paper.color.a > 0.9f && _state.scissor.color.a > 0.9f;
		}

		static string Beating(string throw_)
		{
			// The button that beats the given throw; randomSelected is compared to lowercase
			// names.
			return throw_ == "rock" ? "Paper" : throw_ == "paper" ? "Scissor" : "Rock";
		}

		static string LosingTo(string throw_)
		{
			return throw_ == "rock" ? "Scissor" : throw_ == "paper" ? "Rock" : "Paper";
		}

		[Fact]
		public void GameState_FromTheMenuAWheelSpinMovesTheFirstPlayer()
		{
			NewBoard();
			Tap(Cam, new Vector3(0, -2, 0));
			Run(0.6f);
			Tap(Cam, new Vector3(100, -2, 0));
			RunUntil(() => _state.enabled && _state.timeToSpinWheel && _state.cols[0].enabled, 8f);
			Assert.Equal(GameInfo.PlayerColor.Green, GameInfo.A.Player1Color);
			Assert.Equal(GameInfo.PlayerColor.Red, GameInfo.A.Player2Color);

			TapButton("Wheel");
			RunUntil(() => _state.stepsToMove == 0 && _state.Player1Pos != _state.steps[0], 8f);

			float angle = _state.Wheel.localEulerAngles.z;
			// Angles 267–327 or 90–150 give step 2; 30–90 or above 210 and below 267 give step 1;
			// anything else gives step 3.
			int expected = (angle >= 267 && angle < 327) || (angle >= 90 && angle < 150) ? 2 : (angle >= 30 && angle < 90) || (angle > 210 && angle < 267) ? 1 : 3;
			Assert.Same(_state.steps[expected], _state.Player1Pos);
			Run(3f);
			Assert.Equal(GameState.Player.two, _state.turn);
		}

		[Theory]
		[InlineData(true, 4)]    // won: on along green
		[InlineData(false, 24)]  // lost: onto the red branch
		public void GameState_TheRoundAtASwitchDecidesTheBranch(bool win, int expected)
		{
			NewBoard();
			// The camera is moved to x = 200 so the wheel and throw buttons are in view.
			Cam.transform.position = new Vector3(200, 0, -20);
			GameInfo.A.gameMode = GameInfo.GameMode.TwoPlayer;
			_menu.enabled = false;
			_state.Player1Pos = _state.steps[3];
			_state.enabled = true;
			RunUntil(() => _state.timeToSpinWheel && _state.cols[0].enabled, 8f);

			TapButton("Wheel");
			RunUntil(() => _state.Player1Pos == _state.switch1, 8f);
			// Two rounds are played, each won or lost the same way.
			for (int game = 0; game < 2; game++)
			{
				RunUntil(ThrowsShown, 12f);
				TapButton(win ? Beating(_state.randomSelected) : LosingTo(_state.randomSelected));
				Run(0.5f);
			}

			// Winning carries the player on along green to step 4; losing puts them on red step
			// 24.
			RunUntil(() => _state.Player1Pos == _state.steps[expected], 15f);
			Assert.False(_state.RPSGame.activeSelf);
		}

		[Fact]
		public void GameState_LosingAtAStopKeepsThePlayerThere()
		{
			NewBoard();
			Cam.transform.position = new Vector3(200, 0, -20);
			GameInfo.A.gameMode = GameInfo.GameMode.TwoPlayer;
			_menu.enabled = false;
			_state.Player1Pos = _state.stop2;
			_state.enabled = true;

			for (int game = 0; game < 2; game++)
			{
				RunUntil(ThrowsShown, 12f);
				// Both rounds are lost from stop2.
				TapButton(LosingTo(_state.randomSelected));
				Run(0.5f);
			}
			RunUntil(() => !_state.RPSGame.activeSelf && _state.turn == GameState.Player.two, 15f);

			// After losing, player 1 is still on stop2 and the turn has passed to player 2.
			Assert.Same(_state.stop2, _state.Player1Pos);
		}
	}
}
