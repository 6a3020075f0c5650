/*
 * Builds a TopDownGame chase in NewChase and adds falling rows with Row. Start then activates the
 * game, and Run and RunUntil advance engine time. Row needs NewChase first, because it parents
 * each row under _game and adds it to _game.obsticaleList. Activation comes after every Row, so
 * the game starts with all its rows and fields set. Each test then reads the game's Life,
 * SmalStarCount, StartB, Win and GameTimmer, and each row's ID and position.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// TDGame's top-down chase (TopDownGame): rows of pickups and hazards (obsticaleScript) fall
	// towards the police car and act on the car they reach.
	[Collection("Engine")]
	public class BoardGamesChaseTests : BoardGameScene
	{
		/// <summary>
		/// The chase under test. NewChase sets it; Row, Start and every assertion read it.
		/// </summary>
		TopDownGame _game;

		/// <summary>
		/// Creates a fresh named GameObject and returns the one component of type T added to it, so
		/// each referenced field gets its own object.
		/// </summary>
		static T With<T>(string name) where T : Component
		{
			return new GameObject(name).AddComponent<T>();
		}

		/// <summary>
		/// Builds a road quad with its own material and a disabled UvScrollScript, so the component
		/// is present but its own Update never runs.
		/// </summary>
		static UvScrollScript Scroll(string name)
		{
			MeshRenderer quad = With<MeshRenderer>(name);
			quad.sharedMaterial = new Material((Shader)null);
			UvScrollScript scroll = quad.gameObject.AddComponent<UvScrollScript>();
			scroll.enabled = false;
			return scroll;
		}

		void NewChase()
		{
			Cam.orthographicSize = 384;
			_game = Add<TopDownGame>("TopDown");
			Furnish(_game);
			CarScript car = With<SpriteRenderer>("Car").gameObject.AddComponent<CarScript>();
			// The car component is switched off, so its own Update does not run during these
			// tests.
			car.enabled = false;
			car.LLigth = With<SpriteRenderer>("Light");
			car.SirenSource = With<AudioSource>("Siren");
			car.LeftCollider = With<SpriteRenderer>("Left").gameObject.AddComponent<BoxCollider>();
			car.RigthCollider = With<SpriteRenderer>("Right").gameObject.AddComponent<BoxCollider>();
			car.PositionList = new List<Transform>(Many(3, i => new GameObject("lane" + i).transform));
			_game.Car = car;
			_game.ThiefAnimator = With<Animator>("Thief");
			_game.UV1 = Scroll("Road1");
			_game.UV2 = Scroll("Road2");
			// Each road scroller gets one child piece in ChildBGTransform.
			_game.UV1.ChildBGTransform.Add(new GameObject("piece1").transform);
			_game.UV2.ChildBGTransform.Add(new GameObject("piece2").transform);
			_game.BankTransform.gameObject.AddComponent<AudioSource>();
			_game.BankLigth = With<SpriteRenderer>("BankLight");
			_game.MoneyEmitter = With<ParticleEmitter>("Money");
			_game.LeftUI.gameObject.AddComponent<SpriteRenderer>();
			_game.Aura.AddComponent<SpriteRenderer>();
			// Four life markers match Life = 4; the rock test expects LifeList[3] to go inactive
			// when Life drops to 3.
			_game.LifeList = new List<GameObject>(Many(4, i => new GameObject("life" + i)));
			_game.StarList = new List<GameObject>(Many(4, i => new GameObject("star" + i)));
			_game.FalSpeed = 500;
			_game.MaxFalSpeed = 1000;
			_game.SpeedAcelaration = 500;
			_game.TimmerExtraSpeed = 1;
			// With SmalScoreCount at 2, the goal test's single star is too few to win.
			_game.SmalScoreCount = 2;
			_game.LevelScoreCLear = 100;
			_game.Life = 4;
		}

		// A row with one item straight in the car's lane; it drops in when GameTimmer passes at.
		obsticaleScript Row(obsticaleScript.ObEnumType type, float at)
		{
			obsticaleScript row = Add<obsticaleScript>(type + "Row");
			// Parenting under the game makes the localPosition below, and the positions the tests
			// assert, relative to the game.
			row.transform.parent = _game.transform;
			row.transform.localPosition = new Vector3(0, -197, 0);
			row.CurrentType = type;
			row.TimmerList = new List<float> { at };
			// The row's own Update is off, yet the tests see it move, so it is driven through the
			// game that lists it.
			row.enabled = false;
			SpriteRenderer item = With<SpriteRenderer>(type.ToString());
			// A 64 x 64 texture at one pixel per unit gives the item a 64-unit sprite centred on
			// the row.
			item.sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 1);
			item.transform.parent = row.transform;
			item.transform.localPosition = Vector3.zero;
			row.gameObject.SetActive(true);
			// Registered last, once the row and its item are fully built.
			_game.obsticaleList.Add(row);
			return row;
		}

		/// <summary>
		/// Activates the game only after NewChase and every Row have set it up. One 0.05 s step
		/// lets its start-up run before the test advances time.
		/// </summary>
		void Start()
		{
			_game.gameObject.SetActive(true);
			Engine.Step(0.05f);
		}

		[Fact]
		public void Chase_ASmallStarIsPickedUpOnceAsItPassesTheCar()
		{
			NewChase();
			obsticaleScript row = Row(obsticaleScript.ObEnumType.Point, 0.5f);
			Start();

			// The round must be running (StartB) before the star row can drop in.
			RunUntil(() => _game.StartB, 2f);
			// ID turning 1 marks the row dropping in; its y is checked at that moment.
			RunUntil(() => row.ID == 1, 1f);
			Assert.Equal(897f, row.transform.localPosition.y, 0);
			// Two more seconds carry the row past the car. The star then counts exactly once, its
			// item is hidden, and the row ends below y 0.
			Run(2f);

			Assert.Equal(1, _game.SmalStarCount);
			Assert.False(row.transform.GetChild(0).gameObject.activeSelf);
			Assert.True(row.transform.localPosition.y < 0);
		}

		[Fact]
		public void Chase_ARockCostsOneLifeAndTheDamageWindowShieldsFromTheNext()
		{
			NewChase();
			// The rock at 0.5 s and the bomb at 0.55 s reach the car close together. Only one life
			// is lost, so the second hit falls inside the damage window.
			Row(obsticaleScript.ObEnumType.RealOb, 0.5f);
			Row(obsticaleScript.ObEnumType.Bomb, 0.55f);
			Start();

			Run(5f);

			Assert.Equal(3, _game.Life);
			// The life lost hides the last marker, LifeList[3], and leaves LifeList[2] shown.
			Assert.False(_game.LifeList[3].activeSelf);
			Assert.True(_game.LifeList[2].activeSelf);
		}

		[Theory]
		[InlineData(true, 4)]
		[InlineData(false, 3)]
		public void Chase_TheDetonatorDefusesTheBombsOnTheRoad(bool detonator, int lives)
		{
			NewChase();
			// Traced: with the detonator row ahead of the bombs, Life stays 4; without it, the
			// bombs cost one life and leave 3. In both cases the bomb item ends hidden.
			if (detonator) Row(obsticaleScript.ObEnumType.BombDetonator, 0.5f);
			obsticaleScript bombs = Row(obsticaleScript.ObEnumType.Bomb, 0.6f);
			Start();

			Run(5f);

			Assert.Equal(lives, _game.Life);
			Assert.False(bombs.transform.GetChild(0).gameObject.activeSelf);
		}

		[Fact]
		public void Chase_ReachingTheGoalWithTooFewStarsRestartsTheRound()
		{
			NewChase();
			obsticaleScript star = Row(obsticaleScript.ObEnumType.Point, 0.5f);
			// The goal comes one second after the only star, so it is reached holding one star
			// against SmalScoreCount 2.
			obsticaleScript goal = Row(obsticaleScript.ObEnumType.Goal, 1.5f);
			Start();

			RunUntil(() => star.ID == 1, 3f);
			// The restart shows as the timer back near zero with the round not running.
			RunUntil(() => _game.GameTimmer < 0.1f && !_game.StartB, 3f);

			// Both rows are reset: IDs back to 0 and the goal back at its starting y of -197.
			Assert.Equal(0, star.ID);
			Assert.Equal(0, goal.ID);
			Assert.Equal(-197f, goal.transform.localPosition.y, 0);
			Assert.False(_game.Win);
		}

		[Fact]
		public void Chase_SpaceAfterTheThiefIsCaughtStartsARoundThatPlays()
		{
			NewChase();
			Row(obsticaleScript.ObEnumType.RealOb, 0.5f);
			Start();
			RunUntil(() => _game.StartB, 2f);
			// Jumping the timer to 10 ends the chase as won before the rock at 0.5 s can reach the
			// car, so Life stays 4.
			_game.GameTimmer = 10;  // the car has closed on the thief
			RunUntil(() => _game.Win, 3f);
			Assert.Equal(4, _game.Life);

			// Space is held for exactly one 0.05 s step, then released.
			Input.SetKey(KeyCode.Space, true);
			Engine.Step(0.05f);
			Input.SetKey(KeyCode.Space, false);
			RunUntil(() => _game.StartB, 3f);
			Run(2f);

			// The new round's timer runs and its rock costs a life.
			Assert.False(_game.SpawnThief);
			Assert.False(_game.Win);
			Assert.True(_game.GameTimmer > 1f);
			Assert.Equal(3, _game.Life);
		}
	}
}
