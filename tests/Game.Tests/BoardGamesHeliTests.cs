/*
 * Builds a helicopter level: a HelicopterGame, a HeliMovment under its own root, and a pad with a
 * MovmentScript parked far off at x = 1000. The tests run the engine clock and read the game's
 * flags (SpawnPad, LevelClear, Victory, FirstTurnDone) and the helicopter's StartBool and
 * DragforceDown. The assertions tie these flags to a start countdown, the distance to the goal,
 * the star count and the floor.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The helicopter flight (HelicopterGame, HeliMovment, MovmentScript).
	[Collection("Engine")]
	public class BoardGamesHeliTests : BoardGameScene
	{
		HelicopterGame _game;
		HeliMovment _heli;

		void NewFlight(float distance)
		{
			GameObject world = new GameObject("World");
			_game = Add<HelicopterGame>("HelicopterGame");
			_game.transform.parent = world.transform;
			Furnish(_game);
			// No pad is in play at the start; the flight test expects one once SpawnPad is set.
			_game.PadInPlay = null;
			_game.DistanceToGoal = distance;
			_game.GameSpeed = 1;
			_game.MovmentList = new List<MovmentScript>();
			_game.LifeList = new List<GameObject> { new GameObject("life0"), new GameObject("life1"), new GameObject("life2") };
			_game.Life = 2;

			GameObject root = new GameObject("HeliRoot");
			root.transform.parent = world.transform;
			_heli = Add<HeliMovment>("Heli");
			_heli.transform.parent = root.transform;
			_heli.gameObject.AddComponent<BoxCollider>();
			GameObject sprite = new GameObject("Sprite");
			sprite.transform.parent = _heli.transform;
			sprite.AddComponent<SpriteRenderer>();
			sprite.AddComponent<Animator>();
			Furnish(_heli);
			_heli.Aura.SetActive(false);
			_heli.Game = _game;
			_heli.falldownSpeed = 0.1f;
			_game.Heli = _heli;

			GameObject pad = new GameObject("Pad");
			GameObject padSprite = new GameObject("PadSprite");
			padSprite.transform.parent = pad.transform;
			padSprite.AddComponent<Animator>();
			pad.AddComponent<BoxCollider>().size = new Vector3(1, 4, 40);
			MovmentScript mover = pad.AddComponent<MovmentScript>();
			mover.Type = MovmentScript.TypeInfo.pad;
			mover.Pad = true;
			mover.Inited = true;
			mover.movmentSpeed = 5;
			mover.Game = _game;
			mover.Heli = _heli.transform;
			pad.transform.position = new Vector3(1000, 0, 0);
			_game.Pad = pad;

			_game.gameObject.SetActive(true);
			_heli.gameObject.SetActive(true);
		}

		static void Touch()
		{
			// A single began touch lasts one 0.05 s step and is then cleared, so only that step
			// sees it.
			Input.SetTouches(new Touch(0, new Vector2(500, 300), TouchPhase.Began));
			Engine.Step(0.05f);
			Input.SetTouches();
		}

		[Fact]
		public void Helicopter_AfterTheCountdownItFliesToThePadAndClearsTheLevel()
		{
			NewFlight(2f);
			// Countdown: StartBool is still true and GameTimmer still 0 at 4.7 s, and StartBool is
			// false by 4.9 s.
			Run(4.7f);
			Assert.True(_heli.StartBool);
			Assert.Equal(0f, _game.GameTimmer);

			Run(0.2f);
			Assert.False(_heli.StartBool);
			float y = _heli.transform.position.y;
			Touch();
			Run(0.1f);
			Assert.True(_heli.transform.position.y > y);

			RunUntil(() => _game.SpawnPad, 2f);
			Engine.Step(0.05f);
			Assert.NotNull(_game.PadInPlay);
			// Local position expected for the pad in play.
			Assert.Equal(new Vector3(11.5f, -2.2f, 11), _game.PadInPlay.transform.localPosition);
			RunUntil(() => _game.LevelClear, 4f);
			// GameSpeed is 1, so the timer must reach 99% of the distance of 2 before LevelClear.
			Assert.True(_game.GameTimmer > 2f * 0.99f);
			RunUntil(() => _game.Victory, 4f);
		}

		[Theory]
		[InlineData(6, true)]    // more stars than the limit: the pad comes
		[InlineData(5, false)]   // not more: another lap from the full distance
		public void Helicopter_InStarModeTheGoalNeedsMoreStarsThanTheLimit(int stars, bool pad)
		{
			NewFlight(1f);
			_game.StarMode = true;
			_game.StarLimit = 5;
			_game.Sore = stars;
			// The tests that zero StartTimmer run for far less than the 4.7 s countdown of the
			// first test.
			_heli.StartTimmer = 0;

			Run(0.9f);

			// Six stars against a limit of 5 spawn the pad. With five stars a new lap starts
			// instead: DistanceToGoal is back near its full 1 and the timer is near 0.
			Assert.Equal(pad, _game.SpawnPad);
			Assert.Equal(!pad, _game.FirstTurnDone);
			if (!pad)
			{
				Assert.True(_game.DistanceToGoal > 0.7f);
				Assert.True(_game.GameTimmer < 0.3f);
			}
		}

		[Theory]
		[InlineData(6, 12, 5.6f)]
		[InlineData(20, 12, 11.2f)]
		public void Helicopter_TheProgressBarFollowsTheStars(int stars, int limit, float height)
		{
			NewFlight(5f);
			_game.Sore = stars;
			_game.StarLimit = limit;

			_game.UpdateProgPos();

			// Worked: 6 of 12 gives 5.6. 20 of 12 gives 11.2, the same height as 12 of 12, so the
			// bar is expected to stop at the limit.
			Assert.Equal(height, _game.ProgScale.localScale.y, 3);
		}

		[Fact]
		public void Helicopter_TheFloorBouncesItBackUp()
		{
			NewFlight(50f);
			_heli.StartTimmer = 0;
			_heli.transform.localPosition = new Vector3(0, -0.7f, 0);

			RunUntil(() => _heli.DragforceDown > 0, 2f);
			// Starting at −0.7, the helicopter falls to −0.8, where DragforceDown becomes 5.5. The
			// next step lifts it above −0.8.
			Assert.Equal(-0.8f, _heli.transform.localPosition.y, 3);
			Assert.Equal(5.5f, _heli.DragforceDown);

			Engine.Step(0.05f);
			Assert.True(_heli.transform.localPosition.y > -0.8f);
		}
	}
}
