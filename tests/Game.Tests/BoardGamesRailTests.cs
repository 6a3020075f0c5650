/*
 * Tests two rail-building puzzles, Gaming1378 and Game8. The constructor writes a one-frame sprite
 * sheet into a fresh temporary folder and points UNITY_STANDIN_RESOURCES at it. It then loads that
 * sheet as an atlas and aims the camera at the board; Dispose undoes each of these steps.
 * NewRailGame sets the game's fields by reflection, builds its stations, train and level panel,
 * and calls the start-up methods in the app's order. The tests re-deal until the start sits on the
 * middle row, lay one rail with a pointer drag (Lay), press start (Go), and wait for the goal, the
 * score and the next level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using UnityEngine;
using Xunit;
using ZalteVio.Movies;
using Sprite = Rapid.Sprites.Sprite;

namespace Game.Tests
{
	// The rail-building train puzzle Gaming1378 with its level panel: rails dragged onto the board
	// between start and goal, then the train runs the track.
	[Collection("Engine")]
	public class BoardGamesRailTests : BoardGameScene
	{
		/// <summary>
		/// The single frame and sprite are both named "rail", and every sprite name the tests hand
		/// the games (tile types, background, train poses) uses that name, so the atlas resolves
		/// all of them.
		/// </summary>
		const string Sheet = "<SpriteSheet><Frames><Frame Id=\"rail\" Flags=\"None\" Uvs=\"0 0 1 1\" Offset=\"-1 -1 1 1\"/></Frames>"
			+ "<Sprites><Sprite Name=\"rail\"/></Sprites></SpriteSheet>";
		/// <summary>
		/// Read once per test instance so Dispose can put the variable back exactly as it was,
		/// including removing it if it was unset.
		/// </summary>
		readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
		/// <summary>
		/// The "N" format gives 32 hex digits with no hyphens, so each test instance gets a folder
		/// of its own.
		/// </summary>
		readonly string _resources = Path.Combine(Path.GetTempPath(), "BoardGamesRailTests" + Guid.NewGuid().ToString("N"));

		public BoardGamesRailTests()
		{
			AppScene.FrameTime(0.05f);
			AppScene.MakeLanguage();
			Directory.CreateDirectory(_resources);
			// The file must exist and the variable must point at its folder before Resources.Load
			// on the atlas reads "Rail".
			File.WriteAllText(Path.Combine(_resources, "Rail.xml"), Sheet);
			Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _resources);
			// Fresh databases and pool collector for every test; Dispose sets all three back to
			// null.
			SpriteDatabase.Current = new SpriteDatabase();
			ResourceDatabase.Current = new ResourceDatabase();
			PoolCollector.Current = new PoolCollector();
			SpriteAtlasAsset atlas = ScriptableObject.CreateInstance<SpriteAtlasAsset>();
			atlas.name = "Rail";
			atlas.DefinitionFile = Resources.Load<TextAsset>("Rail");
			atlas.MainTexture = new Texture2D(64, 64);
			atlas.Materials = new[] { new Material((Shader)null) };
			SpriteDatabase.Current.LoadAtlas(atlas);
			// The 700 x 700 board from the origin, one pixel a world unit.
			Cam.orthographicSize = 384;
			// Centring on (350, 350) frames the board that starts at the origin; z of -10 keeps
			// the camera in front of objects at z 0.
			Cam.transform.position = new Vector3(350, 350, -10);
			SpriteDatabase.Current.SetCameras(new List<SpriteCameraSetting> { new SpriteCameraSetting(1f, Cam) }, new[] { Cam });
		}

		/// <summary>
		/// Teardown runs in reverse: shared databases are cleared, time is stopped, the environment
		/// variable is restored, and the temporary folder is deleted recursively. base.Dispose
		/// comes last, so its console-log check covers everything before it.
		/// </summary>
		public override void Dispose()
		{
			SpriteDatabase.Current = null;
			ResourceDatabase.Current = null;
			PoolCollector.Current = null;
			AppScene.StopTime();
			Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _savedResources);
			Directory.Delete(_resources, true);
			base.Dispose();
		}

		/// <summary>
		/// The prefab stays inactive while T and the optional setup are added, so no Awake runs on
		/// half-built objects. It is then switched on once and off again, which runs Awake while it
		/// exists in a finished state. It is registered under the same id that the returned
		/// PoolReference names.
		/// </summary>
		static PoolReference Pool<T>(string id, Action<GameObject> setup = null) where T : Component
		{
			GameObject prefab = new GameObject(id);
			prefab.SetActive(false);
			prefab.AddComponent<T>();
			if (setup != null) setup(prefab);
			prefab.SetActive(true);
			prefab.SetActive(false);
			PoolCollector.Current.Add(new Pool(prefab, 0, 4, false, false, false, "Generic", false, false), null);
			return new PoolReference(id);
		}

		/// <summary>
		/// Every type connects left and right. Passing true for all adds top and bottom, so
		/// Type(true) is a crossing and Type(false) a straight horizontal piece; blocked marks the
		/// obstacle type.
		/// </summary>
		static RailTileType Type(bool all, bool blocked = false)
		{
			return new RailTileType { Sprites = new List<string> { "rail" }, ConnectLeft = true, ConnectRight = true, ConnectTop = all, ConnectBottom = all, Blocked = blocked };
		}

		/// <summary>
		/// The tile is built as Start or Goal, with a Glow child sprite and a Sparks grandchild
		/// emitter. It is activated only after the whole hierarchy exists.
		/// </summary>
		static RailTile Station(string name)
		{
			RailTile tile = Add<RailTile>(name);
			tile.gameObject.AddComponent<Sprite>();
			GameObject glow = new GameObject("Glow");
			glow.transform.parent = tile.transform;
			glow.AddComponent<Sprite>();
			GameObject sparks = new GameObject("Sparks");
			sparks.transform.parent = glow.transform;
			sparks.AddComponent<ParticleEmitter>();
			tile.gameObject.SetActive(true);
			return tile;
		}

		/// <summary>
		/// Reads public or private instance fields. The field must exist on the runtime type, since
		/// a missing name leaves GetField null.
		/// </summary>
		static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
		}

		/// <summary>
		/// Only public fields are looked up, and an unknown name is skipped silently, so one list
		/// of settings can be applied to game types that lack some of those fields.
		/// </summary>
		static void Set(object target, string name, object value)
		{
			FieldInfo f = target.GetType().GetField(name);
			if (f != null) f.SetValue(target, value);
		}

		/// <summary>
		/// The stage object is inactive while its transition handle, win text, sound and firework
		/// pool are set, then activated.
		/// </summary>
		static StageSequence NewStage()
		{
			GameObject stage = new GameObject("Stage");
			stage.SetActive(false);
			StageSequence sequence = stage.AddComponent<StageSequence>();
			sequence.TransitionHandle = new GameObject("Transition").transform;
			sequence.LevelWinText = new GameObject("LevelText").AddComponent<TextMesh>();
			sequence.FireworksSound = stage.AddComponent<AudioSource>();
			sequence.Fireworks = new List<PoolReference> { Pool<PooledObject>("Firework") };
			stage.SetActive(true);
			return sequence;
		}

		// Gaming1378 or Game8 as its scene holds it: every tile type runs left to right, the
		// stations every way. Gaming1378 also has its level panel and board object.
		T NewRailGame<T>() where T : MiniGame
		{
			NewStage();
			T game = Add<T>(typeof(T).Name);
			// Index 0 connects every way and index 1 is the straight left-right piece. Both
			// RailHorizontalIndex and RailVerticalIndex point at 1.
			Set(game, "TileTypes", new List<RailTileType> { Type(true), Type(false) });
			Set(game, "ObstacleTileType", Type(true, true));
			Set(game, "RailHorizontalIndex", 1);
			Set(game, "RailVerticalIndex", 1);
			Set(game, "BackgroundTileSprites", new List<string> { "rail" });
			Set(game, "BackgroundTilePool", Pool<PooledObject>("Background", p => p.AddComponent<Sprite>()));
			Set(game, "TilePool", Pool<RailTile>("Tile", p => p.AddComponent<Sprite>()));
			Set(game, "StartTile", Station("Start"));
			Set(game, "GoalTile", Station("Goal"));
			Train train = Add<Train>("Train");
			train.Poses = new List<string>(Many(8, i => "rail"));
			train.gameObject.AddComponent<Sprite>();
			train.gameObject.AddComponent<MeshRenderer>();
			train.gameObject.SetActive(true);
			Set(game, "Train", train);
			Set(game, "FreeObjects", new List<Sprite>());
			Sprite item = new GameObject("Item").AddComponent<Sprite>();
			// (800, 100) lies right of the 700-wide board. Lay starts its drag from this point to
			// pick up the offered rail.
			item.transform.position = new Vector3(800, 100, 0);
			Set(game, "RailItems", new List<Sprite> { item });
			GameObject marker = new GameObject("Marker");
			// The marker stays inactive while its quad and tweener are attached and assigned, then
			// turns on.
			marker.SetActive(false);
			Set(game, "TileMarkerQuad", marker.AddComponent<SpriteQuad>());
			Set(game, "TileMarker", marker.AddComponent<ColorTweener>());
			marker.SetActive(true);
			Set(game, "OpenColors", new Color[2]);
			Set(game, "ClosedColors", new Color[2]);
			// Three digits read together in the tests as a three-character score such as "002".
			Set(game, "ScoreTextDigits", Many(3, i => new GameObject("Digit" + i).AddComponent<TextMesh>()));
			GameObject stars = new GameObject("Stars");
			stars.AddComponent<ParticleEmitter>();
			Set(game, "SuperScoreEffect", new ParticleType(stars.AddComponent<ParticleEmitterExtended>()));
			Set(game, "Plus5", Pool<PooledObject>("Plus5"));
			Set(game, "Plus1", Pool<PooledObject>("Plus1"));
			Set(game, "Minus1", Pool<PooledObject>("Minus1"));
			Set(game, "TrainRunningSound", game.gameObject.AddComponent<AudioSource>());
			foreach (string name in new[] { "Trianobj", "TrianDrop" })
			{
				GameObject go = new GameObject(name);
				go.AddComponent<MeshRenderer>();
				Set(game, name, go);
			}
			foreach (string name in new[] { "BGM1", "BGP1", "BGP5" }) Set(game, name, new GameObject(name));
			GameObject board = new GameObject("Board");
			// The board starts hidden; the first test checks that choosing a level on the panel
			// shows it.
			board.SetActive(false);
			Set(game, "GameTranform", board);
			GameSelectionScript panel = Add<GameSelectionScript>("Levels");
			panel.MainCam = Cam;
			// Twelve 40 x 40 buttons named RailLevel1 to RailLevel12, placed at x = 100, 150 … 650
			// and y = 600. Tapping (100, 600) hits RailLevel1, whose name is also the PlayerPrefs
			// key the first test reads.
			for (int i = 0; i < 12; i++)
			{
				BoxCollider button = new GameObject("RailLevel" + (i + 1)).AddComponent<BoxCollider>();
				button.size = new Vector3(40, 40, 1);
				button.transform.position = new Vector3(100 + i * 50, 600, 0);
				panel.LevelList.Add(button.gameObject);
			}
			panel.gameObject.SetActive(true);
			Set(game, "GameScript", panel);
			game.gameObject.SetActive(true);

			// As the movie app starts a game.
			game.InitializeGame();
			// The four calls run in this order: initialize, load, post-load, then start.
			game.LoadGame();
			game.PostLoadGame();
			game.StartGame();
			return game;
		}

		static void Go(IGuiEventReciever game)
		{
			// A click from a fresh Button with a default pointer goes through the game's GUI-event
			// interface. The tests show that this click starts the train only when a track is
			// laid.
			game.OnClick(new GameObject("go").AddComponent<Rapid.Unity.Gui.Button>(), default(WorldPointer));
		}

		// Drags the offered rail from its place onto a board tile and lets go.
		void Lay(MiniGame game, Vector3 tile)
		{
			// Each Engine.Step gives the game one frame to see one change: the press on the item,
			// the move over the tile, then the release. The assertion fails if the game refuses
			// the pointer at the item's position.
			InputPointer pointer = new InputPointer();
			pointer.Assign(Cam.WorldToScreenPoint(new Vector3(800, 100, 0)));
			pointer.State = ActionState.Holding;
			Assert.True(game.AssignPointer(pointer));
			Engine.Step(0.05f);
			pointer.ScreenPosition = Cam.WorldToScreenPoint(tile);
			Engine.Step(0.05f);
			pointer.State = ActionState.Start;
			Engine.Step(0.05f);
		}

		[Fact]
		public void Gaming1378_ThePanelStartsALevelAndAConnectedTrackTakesTheTrainToTheGoal()
		{
			Gaming1378 game = NewRailGame<Gaming1378>();
			// Before any tap, the level panel is showing and is a child of the game.
			Assert.True(game.GameScript.gameObject.activeSelf);
			Assert.Same(game.transform, game.GameScript.transform.parent);

			// Tapping the first level button hides the panel, shows the board and selects level 0.
			Tap(Cam, new Vector3(100, 600, 0));
			Assert.False(game.GameScript.gameObject.activeSelf);
			Assert.True(game.GameTranform.activeSelf);
			Assert.Equal(0, game._level);
			// On the first 3 x 3 board the goal row mirrors the start row; deal until they face each other.
			while (Field<Point2>(game, "_startPos").y != 1)
			{
				// ResetGame re-deals the board and SetGridSize runs again after it; the loop stops
				// once _startPos.y is 1, the middle row of three.
				game.ResetGame();
				game.SetGridSize();
			}
			Run(0.5f);

			// With start and goal both on the middle row, one rail at the board centre (350, 350)
			// joins them.
			Lay(game, new Vector3(350, 350, 0));
			Assert.Equal(Gaming1378.State.Building, game._state);
			Go(game);
			Assert.Equal(Gaming1378.State.RunningTrain, game._state);

			RunUntil(() => game._state == Gaming1378.State.Goal, 20f);
			// The three digit meshes are concatenated in order, so a score of 2 reads "002".
			Assert.Equal("002", game.ScoreTextDigits[0].text + game.ScoreTextDigits[1].text + game.ScoreTextDigits[2].text);
			RunUntil(() => game._level == 1, 6f);
			// Finishing level 0 stores 2 under RailLevel1.
			Assert.Equal(2, PlayerPrefs.GetInt("RailLevel1"));
		}

		[Fact]
		public void Gaming1378_WithoutATrackTheTrainDoesNotLeave()
		{
			Gaming1378 game = NewRailGame<Gaming1378>();
			Tap(Cam, new Vector3(100, 600, 0));
			Run(0.5f);

			// With no rail laid, the start click leaves the game in Building instead of
			// RunningTrain.
			Go(game);

			Assert.Equal(Gaming1378.State.Building, game._state);
		}

		[Fact]
		public void Game8_AConnectedTrackTakesTheTrainToTheGoalAndTheNextBoardIsBigger()
		{
			Game8 game = NewRailGame<Game8>();
			while (Field<Point2>(game, "_startPos").y != 1) game.ResetGame();
			Run(0.5f);

			Lay(game, new Vector3(350, 350, 0));
			Go(game);
			// _state is read as an object and compared by its ToString name, so the test never
			// names Game8's state type.
			Assert.Equal("RunningTrain", Field<object>(game, "_state").ToString());

			RunUntil(() => Field<object>(game, "_state").ToString() == "Goal", 20f);
			Assert.Equal("002", game.ScoreTextDigits[0].text + game.ScoreTextDigits[1].text + game.ScoreTextDigits[2].text);
			RunUntil(() => Field<int>(game, "_level") == 1, 6f);
			// After the first 3 x 3 board is cleared, the next board is 4 x 4.
			Assert.Equal(new Point2(4, 4), Field<Point2>(game, "_tileGridSize"));
		}
	}
}
