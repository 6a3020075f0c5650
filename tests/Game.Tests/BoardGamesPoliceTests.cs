/*
 * Sets up the police-car board with 81 square spots, card decks, two player objects and an
 * end-of-turn object whose dice animation is the board's dice, then moves player 1 through rolls,
 * card picks and arrow squares. Move sets player 1's square and roll, sends
 * movePawnWithAnimationPlayer1 and runs long enough for the walk. The card tests seed
 * UnityEngine.Random just before sending a card button message, so the seed decides the card
 * dealt, and they identify that card by its index in its deck's material array. The full-game test
 * starts from menu taps alone and records each car's square after three turns.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The police-car dice board with card squares (UIControllerScript): two rings of squares,
	// 1-40 and 41-80; bad cards on 2, 12, 24 ..., good cards on 8, 18, 26 ...
	[Collection("Engine")]
	public class BoardGamesPoliceTests : BoardGameScene
	{
		UIControllerScript _ui;

		void NewBoard()
		{
			_ui = Add<UIControllerScript>("UI");
			Furnish(_ui);
			_ui.uiCamera = Cam;
			_ui.SecondaryCamera = new GameObject("Second Camera").AddComponent<Camera>();
			_ui.DiceIndicatorObject.AddComponent<BoxCollider>();
			// Square i at (i % 9, i / 9); indices 0 to 80, so square 80 has a spot of its own.
			_ui.SetpPositionTransform = Many(81, i => Spot("square" + i, i % 9, i / 9));
			_ui.FireWorkParticle = Many(8, i => new GameObject("fire" + i));
			_ui.DiceTextures = Many(6, i => new Texture2D(2, 2));
			_ui.BadCardMAterials = Many(4, i => new Material((Shader)null));
			_ui.GoodCardMAterials = Many(4, i => new Material((Shader)null));
			_ui.Bad_Card_ToBeShowned_Object.AddComponent<MeshRenderer>();
			_ui.Good_Card_ToBeShowned_Object.AddComponent<MeshRenderer>();
			_ui.badCardsPositions = Many(3, i => Spot("bad" + i, i, 0));
			_ui.goodCardsPositions = Many(3, i => Spot("good" + i, i, 0));
			_ui.player_1_GameObject = new GameObject("Paulie");
			_ui.player_2_GameObject = new GameObject("Harry");
			// The scene's end-of-turn object, its dice animation being the board's dice.
			AIAutometicTurnCheckTurn turnEnd = Add<AIAutometicTurnCheckTurn>("TurnEnd");
			Furnish(turnEnd);
			turnEnd.UIDiceRollingObject = _ui;
			// The chained assignment gives both camera fields the test camera.
			turnEnd.MainCamera = turnEnd.zoomingCamera = Cam;
			turnEnd.BackButtonDisable.AddComponent<BoxCollider>();
			turnEnd.DiceAnimationObject = _ui.DiceIndicatorObject;
			turnEnd.DiceAnimationSourcePosition = _ui.DiceIndicatorObject_Source_Position;
			turnEnd.DiceAnimationDestinationPosition = _ui.DiceIndicatorObject_Destination_Position;
			_ui.AIAutometicTurnCheckTurnObject = turnEnd;
			turnEnd.gameObject.SetActive(true);
			_ui.gameObject.SetActive(true);
			Engine.Step(0.05f);
		}

		void Move(int from, int roll)
		{
			_ui.player_1_CurrentPosition_Counter = from;
			_ui.DiceValueToBemoved = roll;
			_ui.SendMessage("movePawnWithAnimationPlayer1");
			// Worked: a roll of 6 runs 6 × 0.4 + 1.5 = 3.9 s.
			Run(roll * 0.4f + 1.5f);
		}

		int Card(Material[] materials, GameObject shown)
		{
			// Array.IndexOf gives −1 when the shown material is not in the deck.
			return Array.IndexOf(materials, shown.renderer.material);
		}

		/// <summary>
		/// First number in the card text; int.Parse throws when there is none.
		/// </summary>
		static int Number(TextMesh text) { return int.Parse(Regex.Match(text.text, "[0-9]+").Value); }

		[Fact]
		public void UIController_ARolledDiceMovesTheFirstCar()
		{
			NewBoard();
			// Seed 3 fixes the roll, and the car is expected on 29 + roll.
			UnityEngine.Random.seed = 3;
			_ui.player_1_CurrentPosition_Counter = 29;
			_ui.diceAnimationRate = 0.05f;
			_ui.DiceIndicatorObject.name = "Button_Character_RollDices";
			_ui.DiceIndicatorObject.transform.position = new Vector3(0, -3, 0);

			Tap(Cam, new Vector3(0, -3, 0));
			RunUntil(() => _ui.DiceValueToBemoved > 0, 2f);
			int roll = _ui.DiceValueToBemoved;
			RunUntil(() => _ui.DiceValueToBemoved == 0, 3f + roll * 0.4f);
			Run(0.5f);

			Assert.Equal(29 + roll, _ui.player_1_CurrentPosition_Counter);
			Assert.Equal(0, _ui.turn_Counter_Player_1);
			Assert.Equal(1, _ui.turn_Counter_Player_2);
		}

		// Taps only: the menu, the car, the dice. Each turn's end re-runs the end-of-turn sequence, which
		// brings the dice back and, against the computer, rolls for it.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void UIController_TheTurnGoesToTheOtherCarAndComesBack(bool twoPlayers)
		{
			NewBoard();
			UnityEngine.Random.seed = 7;
			_ui.diceAnimationRate = 0.05f;
			// The camera and both of its anchor points are placed at (0, 0, −20).
			Cam.transform.position = _ui.MainCameraAtPlayerSelectioScreenPosition.position = _ui.MainCameraAtPlayAreaScreenPosition.position = new Vector3(0, 0, -20);
			Camera second = _ui.SecondaryCamera;
			second.orthographic = true;
			second.orthographicSize = 5;
			second.transform.position = Cam.transform.position;
			_ui.DiceIndicatorObject.name = "Button_Character_RollDices";
			// The same three collider objects serve as player 2's bad-card and good-card
			// colliders.
			_ui.BadCardColliderForPlayer_2 = _ui.GoodCardColliderForPlayer_2 = Many(3, i => new GameObject("card" + i, typeof(BoxCollider)));
			_ui.PlayerEmotionAt_UpperLeftCorner = _ui.GoodCardMAterials;
			_ui.PlayerTurnIndicatorObject.AddComponent<MeshRenderer>();
			_ui.DiceIndicatorObject_Source_Position.position = new Vector3(0, -9, 0);
			_ui.DiceIndicatorObject_Destination_Position.position = new Vector3(0, -3, 0);
			// Button objects are placed by name: the game-mode button at (−3, 0), Paulie at (3, 0)
			// and Harry at (3, 3).
			Spot(twoPlayers ? "Button_DoublePlayerGame" : "Button_SinglePlayerGame", -3, 0).gameObject.AddComponent<BoxCollider>();
			Spot("Button_Character_Paulie", 3, 0).gameObject.AddComponent<BoxCollider>();
			Spot("Button_Character__Harry", 3, 3).gameObject.AddComponent<BoxCollider>();

			Tap(Cam, new Vector3(-3, 0, 0));
			Run(1.5f);
			Tap(Cam, new Vector3(3, 0, 0));
			if (twoPlayers) Tap(Cam, new Vector3(3, 3, 0));
			Run(7f);
			int[] seen = new int[3];
			for (int turn = 0; turn < 3; turn++)
			{
				// The tap is made for turns 0 and 2, and for turn 1 only with two players.
				if (twoPlayers || turn != 1)
				{
					// The dice counts as tappable once its collider is on and it has reached the
					// destination at y −3.
					RunUntil(() => _ui.DiceIndicatorObject.collider.enabled && _ui.DiceIndicatorObject.transform.position.y == -3, 15f);
					Tap(second, new Vector3(0, -3, 0));
				}
				// Waits for player 1's counter to read turn % 2: 0 after turns 0 and 2, 1 after
				// turn 1.
				RunUntil(() => _ui.turn_Counter_Player_1 == turn % 2, 20f);
				seen[turn] = turn % 2 == 0 ? _ui.player_1_CurrentPosition_Counter : _ui.player_2_CurrentPosition_Counter;
			}
			// With seed 7: car 1 on 6 after turn 0, car 2 on 3 after turn 1, car 1 on 10 after
			// turn 2.
			Assert.Equal(new[] { 6, 3, 10 }, seen);
		}

		[Theory]
		[InlineData(1)]   // card 0: back
		[InlineData(3)]   // card 1: back
		[InlineData(13)]  // card 2: a ring drop
		[InlineData(2)]   // card 3: the turn goes over
		public void UIController_ABadCardSquareDealsACardThatIsCarriedOut(int seed)
		{
			NewBoard();
			// 10 + 2 lands on 12, a bad-card square. The card panel opens and the dice collider is
			// off.
			Move(10, 2);
			Assert.True(_ui.BadCardsPerent_Obj.activeSelf);
			Assert.False(_ui.DiceIndicatorObject.collider.enabled);

			// Set just before the pick, so the listed seeds deal cards 0 to 3.
			UnityEngine.Random.seed = seed;
			_ui.SendMessage("Action_Button_Red_Card_1");
			int card = Card(_ui.BadCardMAterials, _ui.Bad_Card_ToBeShowned_Object);
			Run(4f);
			Assert.False(_ui.BadCardsPerent_Obj.activeSelf);
			if (card <= 1)
			{
				int back = Number(_ui.Bad_Card_text_1_2);
				Assert.StartsWith("<color=black>-", _ui.Bad_Card_text_1_2.text);
				// A back card counts down from 12, so −3 would end on 9; the turn counter stays 0.
				RunUntil(() => _ui.player_1_CurrentPosition_Counter == 12 - back && _ui.DiceValueToBemoved == 0, back * 0.4f + 1f);
				Assert.Equal(0, _ui.turn_Counter_Player_1);
			}
			else if (card == 2)
				Assert.Equal(12, _ui.player_1_CurrentPosition_Counter);  // only outer squares 46-78 drop inward
			else
			{
				// Card 3 expects player 1's counter at −1 and player 2's at 2.
				Assert.Equal(-1, _ui.turn_Counter_Player_1);
				Assert.Equal(2, _ui.turn_Counter_Player_2);
			}
		}

		[Theory]
		[InlineData(1)]   // card 0: back
		[InlineData(3)]   // card 1: back
		[InlineData(13)]  // card 2: a ring drop
		[InlineData(2)]   // card 3: the turn goes over
		public void UIController_AGoodCardSquareDealsACardThatIsCarriedOut(int seed)
		{
			NewBoard();
			// 6 + 2 lands on 8, a good-card square.
			Move(6, 2);
			Assert.True(_ui.GoodCardsPerent_Obj.activeSelf);

			UnityEngine.Random.seed = seed;
			_ui.SendMessage("Action_Button_Green_Card_1_player_1");
			int card = Card(_ui.GoodCardMAterials, _ui.Good_Card_ToBeShowned_Object);
			Run(4f);
			if (card <= 1)
			{
				int forward = Number(_ui.Good_Card_text_1_2);
				// Waits for the move to end off square 8, then 1.5 s more for any arrow.
				RunUntil(() => _ui.DiceValueToBemoved == 0 && _ui.player_1_CurrentPosition_Counter != 8, forward * 0.4f + 1f);
				Run(1.5f);
				int landed = 8 + forward;
				int[] arrowsFrom = { 4, 16, 22 };
				// Squares 4, 16 and 22 carry arrows and 12 deals a card, so the end square is
				// checked only for other landings.
				if (Array.IndexOf(arrowsFrom, landed) < 0 && landed != 12) Assert.Equal(landed, _ui.player_1_CurrentPosition_Counter);
				Assert.Equal(0, _ui.turn_Counter_Player_1);
			}
			else if (card == 3)
			{
				// Good card 3 expects player 1's counter at 1 and player 2's at 0.
				Assert.Equal(1, _ui.turn_Counter_Player_1);
				Assert.Equal(0, _ui.turn_Counter_Player_2);
			}
		}

		[Fact]
		public void UIController_ADropCardOnTheSecondRingMovesTheCar41Back()
		{
			NewBoard();
			// 44 + 2 lands on 46, a bad-card square on the second ring. Seed 13 deals card 2,
			// which is expected to move the car 41 back, to 5.
			Move(44, 2);

			UnityEngine.Random.seed = 13;
			_ui.SendMessage("Action_Button_Red_Card_1");

			Assert.Same(_ui.BadCardMAterials[2], _ui.Bad_Card_ToBeShowned_Object.renderer.material);
			Assert.Equal(5, _ui.player_1_CurrentPosition_Counter);
		}

		[Theory]
		[InlineData(2, 2, 45)]   // arrow 4 -> 45
		[InlineData(14, 2, 57)]  // 16 -> 57
		[InlineData(50, 4, 13)]  // 54 -> 13
		[InlineData(30, 3, 33)]  // no arrow on 33
		public void UIController_ArrowSquaresMoveTheCarBetweenTheRings(int from, int roll, int expected)
		{
			NewBoard();

			Move(from, roll);

			// Worked: 2 + 2 = 4 leads up to 45, 14 + 2 = 16 to 57, and 50 + 4 = 54 down to 13.
			Assert.Equal(expected, _ui.player_1_CurrentPosition_Counter);
		}

		[Fact]
		public void UIController_ReachingSquare80EndsTheGameWithTheCarsTrophy()
		{
			NewBoard();
			_ui.is_Harry_Player_1 = false;

			// 77 + 6 = 83 runs past 80. The car is expected to stop on 80, and with
			// is_Harry_Player_1 false the trophy shown is Police_Trophy.
			Move(77, 6);

			Assert.Equal(80, _ui.player_1_CurrentPosition_Counter);
			Assert.Same(_ui.Police_Trophy, _ui.TrophyObjectRenderer.sharedMaterial);
		}
	}
}
