/*
 * Provides a shared base for the board-game tests and tests a dice race board game in two
 * variants. BoardGameScene resets the engine, PlayerPrefs and PRIDALIN's static tween lists for
 * each test, and sends console output to a log. Dispose fails the test if the log holds
 * "[Exception]". Its helpers create components on inactive objects, fill unset public fields, and
 * step the engine for a time or until a condition holds. BoardGamesTests builds a 52-square board,
 * drives moves through the dice, wheel and turn methods, and waits about 1 s plus 0.56 s per
 * square before checking where the token landed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PRIDALIN;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The scene objects the board games read, built on the stand-in. Each test starts from an empty engine.
	public abstract class BoardGameScene : IDisposable
	{
		/// <summary>
		/// Collects all console output during the test; _out keeps the original writer so Dispose
		/// can restore it.
		/// </summary>
		readonly System.IO.StringWriter _log = new System.IO.StringWriter();
		readonly System.IO.TextWriter _out = Console.Out;
		protected Camera Cam;

		protected BoardGameScene()
		{
			Engine.Reset();
			PlayerPrefs.DeleteAll();
			InputX.enabled = true;
			// Engine.Reset destroys the pooled tween controllers PRIDALIN keeps for the whole run.
			foreach (string field in new[] { "pool", "activeAnimationsTweens" })
				((List<TweenController>)typeof(Animation2D).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// Output is captured only after the reset and cleanup, so the log holds just this
			// test's run.
			Console.SetOut(_log);
			Cam = NewCamera();
		}

		/// <summary>
		/// An orthographic camera at z -20, with size 5, sees a 10-unit-high view around the
		/// origin. Subclasses change the size or position to suit their boards.
		/// </summary>
		protected static Camera NewCamera()
		{
			Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
			cam.tag = "MainCamera";
			cam.orthographic = true;
			cam.orthographicSize = 5;
			cam.transform.position = new Vector3(0, 0, -20);
			return cam;
		}

		public virtual void Dispose()
		{
			Console.SetOut(_out);
			// Runs after the test body, so an exception logged at any point fails the test with
			// the whole log as its message.
			Assert.False(_log.ToString().Contains("[Exception]"), _log.ToString());
		}

		protected string Log { get { return _log.ToString(); } }

		// A component on an inactive object, so Awake and OnEnable wait until its fields are set.
		protected static T Add<T>(string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		// A game beside its Sounds (awake); both furnished, the game still inactive.
		protected static TGame Furnished<TSounds, TGame>() where TSounds : Component where TGame : Component
		{
			TSounds sounds = Add<TSounds>("Sounds");
			Furnish(sounds);
			sounds.gameObject.SetActive(true);
			TGame game = Add<TGame>("Game");
			Furnish(game);
			return game;
		}

		protected static TextAsset Text(string name)
		{
			// Builds a TextAsset through its non-public constructor taking a name and content,
			// here with empty bytes.
			return (TextAsset)Activator.CreateInstance(typeof(TextAsset), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { name, new byte[0] }, null);
		}

		protected static PRIDALINAnimationCurve Linear() { return new PRIDALINAnimationCurve(AnimationCurve.Linear(0, 0, 1, 1)); }

		/// <summary>
		/// Calls make with 0 … count-1 in order; a count of 0 gives an empty array.
		/// </summary>
		protected static T[] Many<T>(int count, Func<int, T> make)
		{
			T[] items = new T[count];
			for (int i = 0; i < count; i++) items[i] = make(i);
			return items;
		}

		protected static Transform Spot(string name, float x, float y)
		{
			Transform t = new GameObject(name).transform;
			t.position = new Vector3(x, y, 0);
			return t;
		}

		// Every unset public field of the engine types a scene gives gets a fresh object of its own.
		protected static void Furnish(object target)
		{
			foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				object value = f.GetValue(target);
				// Set fields are left alone, but a UnityEngine.Object that compares equal to null
				// (a destroyed object) counts as unset.
				if (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null)) continue;
				Type t = f.FieldType;
				object made = null;
				if (t == typeof(GameObject)) made = new GameObject(f.Name);
				else if (t == typeof(Transform)) made = new GameObject(f.Name).transform;
				else if (t == typeof(Material)) made = new Material((Shader)null);
				else if (t == typeof(Texture) || t == typeof(Texture2D)) made = new Texture2D(2, 2);
				else if (t == typeof(Renderer) || t == typeof(MeshRenderer)) made = new GameObject(f.Name).AddComponent<MeshRenderer>();
				else if (t == typeof(Collider) || t == typeof(BoxCollider)) made = new GameObject(f.Name).AddComponent<BoxCollider>();
				else if (t == typeof(AudioClip)) made = AudioClip.Create(f.Name, 4410, 1, 44100, false);
				else if (t == typeof(AudioSource)) made = new GameObject(f.Name).AddComponent<AudioSource>();
				else if (t == typeof(TextMesh)) made = new GameObject(f.Name).AddComponent<TextMesh>();
				else if (t == typeof(TextAsset)) made = Text(f.Name);
				else if (t == typeof(PRIDALINAnimationCurve)) made = Linear();
				// Field types not listed above stay null.
				if (made != null) f.SetValue(target, made);
			}
		}

		protected static void Run(float seconds, float dt = 0.05f)
		{
			// The 0.001 guards against float error. For example, 1.05 / 0.05 gives about
			// 21.000002, and without it the ceiling would be 22 frames instead of 21. A time of 0
			// runs no frames.
			int frames = (int)Math.Ceiling(seconds / dt - 0.001f);
			for (int i = 0; i < frames; i++) Engine.Step(dt);
		}

		protected static void RunUntil(Func<bool> done, float maxSeconds, float dt = 0.05f)
		{
			// The condition is checked before every step, and stepping stops once it holds or the
			// summed time reaches maxSeconds. The final assert fails if it never held.
			for (float t = 0; t < maxSeconds && !done(); t += dt) Engine.Step(dt);
			Assert.True(done(), "not reached within " + maxSeconds + " s");
		}


		// A tap on the collider at a world point, seen through the camera (ButtonX takes the release).
		protected void Tap(Camera cam, Vector3 world)
		{
			// The button is held for one frame, then released for one frame; the point is mapped
			// to screen coordinates by the given camera.
			Input.SetMousePosition(cam.WorldToScreenPoint(world));
			Input.SetMouseButton(0, true);
			Engine.Step(0.05f);
			Input.SetMouseButton(0, false);
			Engine.Step(0.05f);
		}

		protected static void AssertNear(Vector3 expected, Vector3 actual, float within = 0.01f)
		{
			Assert.True((expected - actual).magnitude < within, "expected " + expected + " got " + actual);
		}
	}

	// The dice race with arrows and wheel squares (global Game), and its copy LuckyUnLucky.Game.
	[Collection("Engine")]
	public class BoardGamesTests : BoardGameScene
	{
		/// <summary>
		/// Sounds gets two music textures on top of its furnished fields before it wakes.
		/// </summary>
		Sounds NewSounds()
		{
			Sounds sounds = Add<Sounds>("Sounds");
			Furnish(sounds);
			sounds.musicTex = new Texture[] { new Texture2D(2, 2), new Texture2D(2, 2) };
			sounds.gameObject.SetActive(true);
			return sounds;
		}

		// The global Game clashes with the test namespace Game, so it is reached through its menu's field.
		static void AddAs<T>(out T component, string name) where T : Component { component = Add<T>(name); }

		/// <summary>
		/// Squares 0 to 51 lie one unit apart along y = 0. The game gets six dice faces, ten
		/// shortcut curves, three card flags and no colliders. mainScript points back at the menu.
		/// </summary>
		ToddlerFlyGame.MainScreenAndPlayerSelect NewGame()
		{
			NewSounds();
			ToddlerFlyGame.MainScreenAndPlayerSelect menu = Add<ToddlerFlyGame.MainScreenAndPlayerSelect>("Menu");
			AddAs(out menu.game, "Game");
			var game = menu.game;
			Furnish(game);
			game.mainScript = menu;
			game.placeTrans = Many(52, i => Spot("square" + i, i, 0));
			game.diceTex = Many<Texture>(6, i => new Texture2D(2, 2));
			game.shortcutCurves = Many(10, i => Linear());
			game.trophies = new Texture[2];
			game.moveTypeOfCard = new bool[3];
			game.cols = new Collider[0];
			// The players are GameObjects made by Furnish, so they need a renderer added here.
			game.player1.AddComponent<MeshRenderer>();
			game.player2.AddComponent<MeshRenderer>();
			game.gameObject.SetActive(true);
			return menu;
		}

		[Fact]
		public void Game_AGreenArrowCarriesTheTokenForward()
		{
			var game = NewGame().game;
			game.player1place = game.places[2];

			// From square 2, a roll of 6 lands on 8, whose green arrow carries the token 3 further
			// to 11.
			game.DiceRollCompleteEvent(6);
			Run(5f);

			Assert.Equal(11, game.player1place.index);
			Run(1.5f);
			// The token is expected to sit 0.06 left of square 11's position.
			AssertNear(game.places[11].pos + new Vector3(-.06f, 0, 0), game.player1.transform.position);
			Run(1f);
			// After the move, the turn passes to player 2.
			Assert.Equal(2, game.turn);
		}

		[Theory]
		[InlineData(9, 3, 2)]    // 12: red arrow back 10
		[InlineData(20, 2, 26)]  // 22: green arrow on 4
		[InlineData(24, 1, 21)]  // 25: red arrow back 4
		[InlineData(44, 3, 41)]  // 47: red arrow back 6
		public void Game_ArrowSquaresJumpByTheirTable(int from, int roll, int to)
		{
			// For example, the row (9, 3, 2) goes 9 + 3 = 12, then back 10 along the red arrow to
			// 2.
			var game = NewGame().game;
			game.player1place = game.places[from];

			game.DiceRollCompleteEvent(roll);
			// 1 s, plus 0.56 s for each square rolled, plus 0.2 s spare.
			Run(1f + roll * 0.56f + 0.2f);

			Assert.Equal(to, game.player1place.index);
		}

		[Fact]
		public void Game_AMoveEndsOnTheLastSquareWithAWin()
		{
			var game = NewGame().game;
			game.player1place = game.places[49];
			Texture green = game.trophies[0] = new Texture2D(2, 2);
			game.player1isGrreen = true;

			game.DiceRollCompleteEvent(5);
			Run(3f);

			// A roll of 5 from 49 would pass the end, so the move stops on 51, the last of the 52
			// squares.
			Assert.Equal(51, game.player1place.index);
			// With player1isGrreen set, the first trophy texture is the one shown; the back button
			// is disabled and the turn stays with player 1.
			Assert.Same(green, game.trophy.mainTexture);
			Assert.False(game.backButtonCol.enabled);
			Assert.Equal(1, game.turn);
		}

		[Fact]
		public void Game_MovingBackStopsOnTheFirstSquare()
		{
			var game = NewGame().game;
			game.player1place = game.places[2];

			game.wheelCompleteEvent(true, 6);
			Run(3f);

			// Six squares back from 2 stops at 0 rather than going below the first square.
			Assert.Equal(0, game.player1place.index);
		}

		[Theory]
		[InlineData(false, false, false, 1, 2)]
		[InlineData(true, false, false, 1, 1)]   // an extra turn keeps the player
		[InlineData(false, false, true, 1, 1)]   // player 2 sits out
		[InlineData(false, true, false, 2, 2)]   // player 1 sits out
		[InlineData(false, true, true, 1, 2)]    // both flagged: neither is used
		public void Game_TurnPassesByTheCardFlags(bool extra, bool skip1, bool skip2, int from, int expected)
		{
			// For example, with only skip2 set, player 1 moves again because player 2 sits out.
			// With both skip flags set, the turn passes normally from 1 to 2.
			var game = NewGame().game;
			game.turn = from;
			game.extraTurn = extra;
			game.skipTurn1 = skip1;
			game.skipTurn2 = skip2;

			game.setTurn();

			Assert.Equal(expected, game.turn);
		}

		[Fact]
		public void Game_TheWheelSquareSpinsAndMovesByTheSectorItStopsOn()
		{
			var game = NewGame().game;
			game.player1place = game.places[3];

			game.DiceRollCompleteEvent(2);
			Run(1f + 2 * 0.56f + 0.1f);
			Assert.Equal(5, game.player1place.index);
			// The wheel has stopped once its parent is hidden and the wheel carries a non-zero
			// angle.
			RunUntil(() => !game.wheelparent.gameObject.activeSelf && game.wheelTrans.localEulerAngles.z != 0, 12f);

			float angle = game.wheelTrans.localEulerAngles.z;
			int moves = 6;
			bool back = false;
			// Sectors by angle: 30–90 is back 6, 90–150 forward 1, 150–208 back 1, 208–268 forward
			// 3, 268–328 back 3, and anything else forward 6. For example, 100° gives forward 1,
			// landing on 6.
			if (angle > 30 && angle < 90) back = true;
			else if (angle >= 90 && angle < 150) moves = 1;
			else if (angle >= 150 && angle < 208) { moves = 1; back = true; }
			else if (angle >= 208 && angle < 268) moves = 3;
			else if (angle >= 268 && angle < 328) { moves = 3; back = true; }
			Run(2f + moves * 0.56f + 0.2f);
			int expected = 5 + (back ? -moves : moves);
			int[] arrows = { 8, 12, 14, 18, 22, 25, 30, 32, 39, 45, 47 };
			// If the landing square is an arrow, the token jumps on, so the test checks only that
			// it left 5.
			if (Array.IndexOf(arrows, expected) < 0) Assert.Equal(expected, game.player1place.index);
			else Assert.NotEqual(5, game.player1place.index);
		}

		/// <summary>
		/// The dice collider sits at (0, -3), the point the dice test taps through the camera.
		/// </summary>
		LuckyUnLucky.Game NewLucky()
		{
			LuckyUnLucky.Game game = Furnished<LuckyUnLucky.Sounds, LuckyUnLucky.Game>();
			game.mainScript = Add<LuckyUnLucky.MainScreenAndPlayerSelect>("Menu");
			game.placeTrans = Many(52, i => Spot("square" + i, i, 0));
			game.diceTex = Many<Texture>(6, i => new Texture2D(2, 2));
			game.shortcutCurves = Many(10, i => Linear());
			game.trophies = new Texture[2];
			game.moveTypeOfCard = new bool[3];
			game.player1.AddComponent<MeshRenderer>();
			game.player2.AddComponent<MeshRenderer>();
			BoxCollider dice = new GameObject("Dice").AddComponent<BoxCollider>();
			dice.transform.position = new Vector3(0, -3, 0);
			game.cols = new Collider[] { dice };
			game.gameObject.SetActive(true);
			return game;
		}

		[Fact]
		public void LuckyUnLucky_ATappedDiceMovesTheTokenByItsFace()
		{
			var game = NewLucky();
			// Four seconds pass before the tap, giving the game time to settle before it takes a
			// dice tap.
			Run(4f);

			Tap(Cam, new Vector3(0, -3, 0));
			Assert.False(game.cols[0].enabled);
			// 16 faces of 0.103 s, each taking three 0.05 s frames.
			Run(2.5f);
			// The token moves diceNum + 1 squares from square 0.
			int face = game.diceNum + 1;
			RunUntil(() => game.player1place.index == face, 1f + face * 0.56f + 0.2f);
		}

		[Theory]
		[InlineData(5, 3, 11)]   // 8: green arrow forward 3
		[InlineData(11, 1, 2)]   // 12: red arrow back 10
		[InlineData(29, 3, 38)]  // 32: green arrow forward 6
		[InlineData(33, 6, 31)]  // 39: red arrow back 8
		public void LuckyUnLucky_ArrowSquaresJumpByTheirTable(int from, int roll, int to)
		{
			// For example, the row (5, 3, 11) goes 5 + 3 = 8, then forward 3 along the green arrow
			// to 11.
			var game = NewLucky();
			game.player1place = game.places[from];

			game.DiceRollCompleteEvent(roll);
			Run(1f + roll * 0.56f + 0.2f);

			Assert.Equal(to, game.player1place.index);
		}
	}
}
