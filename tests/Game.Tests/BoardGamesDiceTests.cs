/*
 * Sets up a DiceManager board of 52 squares in rows of ten and moves player 1, either by tapping
 * the dice or by setting a square and a roll and sending moveDice_Player_1. NewBoard activates the
 * manager and steps once before pointing Player_1 and Player_2 at the green and red pawns.
 * DiceValueToBemoved and both turn counters are static, so every DiceManager shares them; the
 * tests read them after each move.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The dice race with green and red arrows and a fortune wheel (DiceManager).
	[Collection("Engine")]
	public class BoardGamesDiceTests : BoardGameScene
	{
		DiceManager _dice;

		static GameObject Indicator(string name)
		{
			GameObject go = new GameObject(name);
			GameObject child = new GameObject("mesh");
			child.transform.parent = go.transform;
			child.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			return go;
		}

		void NewBoard()
		{
			_dice = Add<DiceManager>("DiceManager");
			_dice.Player_IndicatorAT_PlayerSelectionScreen_Green = Indicator("green sign");
			_dice.Player_IndicatorAT_PlayerSelectionScreen_Red = Indicator("red sign");
			Furnish(_dice);
			_dice.MainCam = Cam;
			_dice.SecCam = new GameObject("Second Camera").AddComponent<Camera>();
			_dice.processInputCam = Cam;
			// Square i sits at (i % 10, i / 10), so square 23 is at (3, 2).
			_dice.allPosition = Many(52, i => Spot("square" + i, i % 10, i / 10));
			_dice.DiceMaterials = Many(6, i => new Material((Shader)null));
			_dice.FireParticles = Many(10, i => new GameObject("fire" + i));
			_dice.Ai_TurnManagerObject.SetActive(false);
			_dice.Dice_Object.AddComponent<BoxCollider>();
			_dice.Dice_Object.name = "Button_DiceAnimation";
			_dice.Dice_Object.transform.position = new Vector3(0, -3, 0);
			_dice.diceAnimationRate = 0.05f;
			_dice.gameObject.SetActive(true);
			Engine.Step(0.05f);
			_dice.Player_1 = _dice.Player_Green;
			_dice.Player_2 = _dice.Player_Red;
		}

		void Move(int from, int roll)
		{
			_dice.CurrentPosition_Player_1 = from;
			// The roll is set through the static field before the move message is sent.
			DiceManager.DiceValueToBemoved = roll;
			_dice.SendMessage("moveDice_Player_1");
		}

		[Fact]
		public void DiceManager_ATappedDiceMovesTheFirstPlayer()
		{
			NewBoard();

			Tap(Cam, new Vector3(0, -3, 0));
			// The dice collider sits at the tapped point (0, −3) and is expected to be disabled at
			// once.
			Assert.False(_dice.Dice_Object.collider.enabled);
			RunUntil(() => DiceManager.DiceValueToBemoved > 0, 2f);
			int roll = DiceManager.DiceValueToBemoved;
			// DiceValueToBemoved drops back to 0 once the move ends; the wait grows with the roll.
			RunUntil(() => DiceManager.DiceValueToBemoved == 0, 3.5f + roll * 0.4f);
			Run(0.5f);

			Assert.Equal(roll, _dice.CurrentPosition_Player_1);
			// After the move, player 1's counter is expected at 0, player 2's at 1, and the AI
			// turn object active.
			Assert.Equal(0, DiceManager.turn_Counter_Player_1);
			Assert.Equal(1, DiceManager.turn_Counter_Player_2);
			Assert.True(_dice.Ai_TurnManagerObject.activeSelf);
		}

		// Landing exactly on square 51 wins; a roll past it bounces back for the steps left.
		[Theory]
		[InlineData(49, 4, 49)]
		[InlineData(47, 4, 51)]
		[InlineData(45, 4, 49)]
		public void DiceManager_TheLastSquareWinsOnlyOnAnExactRoll(int from, int roll, int expected)
		{
			NewBoard();

			Move(from, roll);
			// 0.4 s allowed for each step, plus 1.5 s.
			Run(roll * 0.4f + 1.5f);

			// Worked: 47 + 4 lands on 51 and wins. From 49, a roll of 4 walks 50, 51 and then back
			// 50, 49. 45 + 4 simply reaches 49.
			Assert.Equal(expected, _dice.CurrentPosition_Player_1);
			Assert.Equal(expected == 51, _dice.HumanPlayerWon);
			Assert.Equal(expected == 51, _dice.Green_PlayerWinningObject.activeSelf);
		}

		[Theory]
		[InlineData(0, 2, 21)]   // green arrow 2 -> 21
		[InlineData(6, 3, 31)]   // green arrow 9 -> 31
		[InlineData(8, 4, 10)]   // red arrow 12 -> 10
		[InlineData(45, 3, 29)]  // red arrow 48 -> 29
		[InlineData(10, 1, 11)]  // no arrow on 11
		public void DiceManager_ArrowsCarryThePlayerAtTheEndOfItsTurn(int from, int roll, int expected)
		{
			NewBoard();

			Move(from, roll);
			Run(roll * 0.4f + 1.5f);

			Assert.Equal(expected, _dice.CurrentPosition_Player_1);
			Run(1f);
			// The pawn is expected 0.05 to the right of its square's centre once the arrow move
			// has settled.
			AssertNear(_dice.allPosition[expected].position + new Vector3(0.05f, 0, 0), _dice.Player_1.transform.position);
		}

		[Theory]
		[InlineData(true, 7)]
		[InlineData(false, 5)]
		public void DiceManager_AWheelSquareMovesTheSamePlayerByTheWheel(bool plus, int expected)
		{
			NewBoard();
			FortuneWheel wheel = Add<FortuneWheel>("FortuneWheel");
			Furnish(wheel);
			wheel.tempValue = new float[6];
			wheel.constantValue = 4000;
			foreach (Transform marker in new[] { wheel.plus_1, wheel.minus_1, wheel.plus_3, wheel.minus_3, wheel.plus_6, wheel.minus_6 })
				marker.position = new Vector3(50, 50, 0);
			(plus ? wheel.plus_1 : wheel.minus_1).position = wheel.ReferencePoint.position;
			wheel.diceManeger_ScriptObject = _dice;
			wheel.gameObject.SetActive(true);
			_dice.ScriptObj_FortuneWheelScript = wheel;

			Move(3, 3);
			Run(3 * 0.4f + 1.5f);
			// 3 + 3 lands on square 6, the wheel square. Player 1's counter reads 1 while the
			// wheel is pending and 0 once the wheel has moved the same player.
			Assert.Equal(6, _dice.CurrentPosition_Player_1);
			Assert.Equal(1, DiceManager.turn_Counter_Player_1);

			Run(7f);
			Assert.Equal(expected, _dice.CurrentPosition_Player_1);
			Assert.Equal(0, DiceManager.turn_Counter_Player_1);
		}

	}
}
