/*
 * Hosts each MiniGame the way MovieApp does: Launch starts it and Quit ends it. The game sits over
 * a level-select panel from MakeSelection, and its level prefabs are registered in Resources under
 * the paths it loads. The constructor builds the shared EndScreen, StageSequence and firework
 * pool, and each test clicks with Click or calls OnFadeIn directly. It then sets Win, Victory or
 * Life on the loaded level's component and runs frames. Progress is checked through PlayerPrefs
 * keys, the panel's LockList, GameRef and active state, and the stage text. Dispose restores the
 * environment variable and deletes the per-test resource folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.LabyrinthGame;
using ZalteVio.Movies;

namespace Game.Tests
{
    using static TestScene;

    // Movie app mini-games: Game7 cannon, Game10 fly game, Gaming1 spin, Gaming2 helicopter levels, Gaming6
    // picture puzzle, and the level wrappers LabGame, TDGame, policeGaming, each hosted as MovieApp hosts them.
    public class MiniGamesBTests : IDisposable
    {
        /// <summary>
        /// Read once so Dispose can put the variable back as it was.
        /// </summary>
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly string _resources;
        readonly Camera _cam;
        readonly GameObject _assets;
        readonly StageSequence _stage;

        public MiniGamesBTests()
        {
            Begin();
            // Each test gets its own resource database and pool collector, so earlier
            // registrations do not carry over.
            ResourceDatabase.Current = new ResourceDatabase();
            PoolCollector.Current = new PoolCollector();
            AppScene.MakeLanguage();
            _resources = NewResources("MiniGamesBTests");
            // Points the resource lookup at this test's folder, where WriteImage puts the puzzle
            // images.
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _resources);
            // The camera through which Click and Drag turn world points into screen positions.
            _cam = MakeCamera(new Vector3(512, 384, -10));
            // Prefabs sit under an inactive holder, as assets they do not run; their copies do.
            _assets = new GameObject("Assets");
            _assets.SetActive(false);

            // Built while inactive, so its Awake runs only once every field below is set; the
            // Game10 test later expects EndScreen.Instance to be shown.
            var end = new GameObject("EndScreen");
            end.SetActive(false);
            var screen = end.AddComponent<EndScreen>();
            screen.Bg = new GameObject("Bg");
            screen.ScoreCountSound = end.AddComponent<AudioSource>();
            screen.SkyBackground = new GameObject("Sky").AddComponent<RepeatingUVQuad>();
            screen.Bronze = new GameObject("Bronze");
            screen.Silver = new GameObject("Silver");
            screen.Gold = new GameObject("Gold");
            screen.ScoreText = new GameObject("Score").AddComponent<TextMesh>();
            end.SetActive(true);

            var firework = new GameObject("Firework");
            firework.AddComponent<PooledObject>();
            firework.SetActive(false);
            // Registers the inactive firework prefab in the pool collector; the stage and each
            // game's PoolReference fields refer to it as "Firework".
            PoolCollector.Current.Add(new Pool(firework, 0, 4, false, false, false, "Generic", false, false), null);
            // Built inactive like the end screen. Its LevelWinText shows "Level n\nScore s" after
            // a win.
            var stage = new GameObject("Stage");
            stage.SetActive(false);
            _stage = stage.AddComponent<StageSequence>();
            _stage.TransitionHandle = new GameObject("Transition").transform;
            _stage.LevelWinText = new GameObject("LevelText").AddComponent<TextMesh>();
            _stage.FireworksSound = stage.AddComponent<AudioSource>();
            _stage.Fireworks = new List<PoolReference> { new PoolReference("Firework") };
            stage.SetActive(true);
        }

        public void Dispose()
        {
            // Clears the MovieApp set by the Game10 test and releases the mouse, so no state
            // passes to the next test.
            MovieApp.Instance = null;
            Input.SetMouseButton(0, false);
            End(_savedResources);
            Directory.Delete(_resources, true);
        }

        // As MovieApp does: InitializeGame at its start, LoadGame and PostLoadGame on launch, then RunGame.
        static void Launch(MiniGame game)
        {
            // The order follows MovieApp: initialise, load and post-load, then show, reset,
            // unpause and start. One frame then runs so start-up effects are visible.
            game.InitializeGame();
            game.LoadGame();
            game.PostLoadGame();
            game.SetActive(true);
            game.ResetGame();
            game.UnPause();
            game.StartGame();
            Run(1);
        }

        // As MovieApp's quit: pause, hide, quit.
        static void Quit(MiniGame game)
        {
            // Quit pauses and hides the game before QuitGame, then runs one frame so destroyed
            // objects are gone before the asserts.
            game.Pause();
            game.SetActive(false);
            game.QuitGame();
            Run(1);
        }

        // A prefab the game loads from Resources, with a component of each type on a child.
        GameObject Prefab(string name, params Type[] parts)
        {
            // Parented under the inactive _assets holder, so the prefab itself never runs; only
            // the copies the games load do. Every type in parts must be a Behaviour, or the cast
            // below throws; with no parts, the child is empty.
            var prefab = new GameObject(name);
            prefab.transform.parent = _assets.transform;
            var child = new GameObject("Level");
            child.transform.parent = prefab.transform;
            foreach (Type t in parts)
                ((Behaviour)child.AddComponent(t)).enabled = false; // the level's own play is tested elsewhere
            return prefab;
        }

        /// <summary>
        /// Presses in one frame and releases in the next, so the clicked object sees both the press
        /// and the release.
        /// </summary>
        void Click(Vector3 world)
        {
            Input.SetMousePosition(_cam.WorldToScreenPoint(world));
            Input.SetMouseButton(0, true);
            Run(1);
            Input.SetMouseButton(0, false);
            Run(1);
        }

        // The level-select panel: three level buttons at x 100, 300, 500 and their lock covers.
        GameSelectionScript MakeSelection()
        {
            var go = new GameObject("Select");
            var select = go.AddComponent<GameSelectionScript>();
            for (int i = 0; i < 3; i++)
            {
                var button = new GameObject("Level" + (i + 1));
                button.transform.position = new Vector3(100 + 200 * i, 300, 0);
                // A scale of 100 makes each default BoxCollider a 100 x 100 square around its
                // button, so buttons 200 apart never overlap.
                button.transform.localScale = new Vector3(100, 100, 1);
                button.AddComponent<BoxCollider>();
                select.LevelList.Add(button);
                select.LockList.Add(new GameObject("Lock" + (i + 1)));
            }
            select.MainCam = _cam;
            select.MenuBackButton = new GameObject("MenuBack");
            select.BackButton = new GameObject("Back");
            // The collider centre is moved far away, so clicks on the level buttons can never land
            // on the back button.
            select.BackButton.AddComponent<BoxCollider>().center = new Vector3(5000, 5000, 0);
            var back = select.BackButton.AddComponent<LabButton>();
            back.BtnCollider = select.BackButton.collider;
            back.Sender = go;
            return select;
        }

        static T MakeGame<T>(GameSelectionScript select) where T : MiniGame
        {
            // The game is kept inactive until its fields are set. GetField needs a public
            // GameScript field on T, or SetValue is called on null and throws. Every public
            // ParticleType field then gets its own emitter, and every PoolReference field the
            // shared firework pool.
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            T game = go.AddComponent<T>();
            typeof(T).GetField("GameScript").SetValue(game, select);
            // The scene's effects: a particle emitter and the firework pool.
            foreach (var f in typeof(T).GetFields())
                if (f.FieldType == typeof(ParticleType))
                {
                    var fx = new GameObject(f.Name);
                    fx.AddComponent<ParticleEmitter>();
                    f.SetValue(game, new ParticleType(fx.AddComponent<ParticleEmitterExtended>()));
                }
                else if (f.FieldType == typeof(PoolReference))
                    f.SetValue(game, new PoolReference("Firework"));
            go.SetActive(true);
            return game;
        }

        static bool[] Locks(GameSelectionScript select)
        {
            // One entry per level, true where that level's lock cover is active, meaning the level
            // is still locked.
            return select.LockList.ConvertAll(l => l.activeSelf).ToArray();
        }

        [Fact]
        public void LabGame_ALockedLevelStaysShutUntilTheOneBeforeIsPlayed()
        {
            var select = MakeSelection();
            var lab = MakeGame<LabGame>(select);
            GameObject lake = Prefab("Lake", typeof(ObjectiveScript));
            // A camera inside the level, which the back button is expected to take as its MainCam
            // once the level loads.
            lake.transform.GetChild(0).gameObject.AddComponent<Camera>();
            Resources.Add("Prefab/LakeLevelTest", lake);
            Resources.Add("Prefab/FarmLevelTest", Prefab("Farm", typeof(ObjectiveScript)));
            Launch(lab);
            // With no stored progress, only level 1 is open.
            Assert.Equal(new[] { false, true, true }, Locks(select));

            // Level 2 is locked: its button starts nothing.
            Click(select.LevelList[1].transform.position);
            Assert.True(select.gameObject.activeSelf);
            Assert.Null(lab.GameObj);

            Click(select.LevelList[0].transform.position);
            Assert.False(select.gameObject.activeSelf);
            Assert.Equal("Lake(Clone)", lab.GameObj.name);
            Assert.Equal(new Vector3(-6000, -505, 1000), lab.GameObj.transform.position);
            // Starting level 1 stores 2 as the cleared count.
            Assert.Equal(2, PlayerPrefs.GetInt("LabLevelCleared"));
            Assert.Same(lab.GameObj.GetComponentInChildren<Camera>(), select.BackButton.GetComponent<LabButton>().MainCam);

            // Won: the stage screen, then level 2 loads.
            lab.GameObj.GetComponentInChildren<ObjectiveScript>().Win = true;
            Run(1);
            // One frame after the win, the stage shows level 1 with score 0; 70 more frames load
            // level 2 from the Farm prefab.
            Assert.Equal("Level 1\nScore 0", _stage.LevelWinText.text);
            Run(70);
            Assert.Equal(2, lab.Level);
            Assert.Equal("Farm(Clone)", lab.GameObj.name);

            // Quit drops the level; back in, level 2 is open and level 3 too, as it was started.
            Quit(lab);
            Assert.Null(GameObject.Find("Farm(Clone)"));
            Assert.True(select.gameObject.activeSelf);
            lab.SetActive(true);
            // Starting level 2 had stored 3, so on return all three locks are off.
            Assert.Equal(new[] { false, false, false }, Locks(select));
        }

        [Fact]
        public void LabGame_KeepsTheStoredProgressWhenTheAppStartsAgain()
        {
            PlayerPrefs.SetInt("LabLevelCleared", 2);
            var select = MakeSelection();
            var lab = MakeGame<LabGame>(select);
            Launch(lab);
            // Launch keeps the stored count of 2, so levels 1 and 2 stay open and only level 3 is
            // locked.
            Assert.Equal(2, PlayerPrefs.GetInt("LabLevelCleared"));
            Assert.Equal(new[] { false, false, true }, Locks(select));
        }

        [Fact]
        public void Gaming2_AWonHelicopterLevelScoresAndLoadsTheNext()
        {
            var select = MakeSelection();
            var heli = MakeGame<Gaming2>(select);
            GameObject level = Prefab("Heli", typeof(HelicopterGame), typeof(HeliMovment));
            // The same prefab is registered under both paths, so whichever of the two the game
            // asks for resolves.
            Resources.Add("Prefab/FlyGame5002 4", level);
            Resources.Add("Prefab/FlyGame5002 5", level);
            PlayerPrefs.SetInt("HeliLevelCleared", 4);  // saved progress: levels 1 to 4 are open
            Launch(heli);

            Click(select.LevelList[1].transform.position);
            var game = heli.GameObj.GetComponentInChildren<HelicopterGame>();
            Assert.Equal(2, game.Level);
            // Level 2 is the second button; the level starts with 5 lives and the panel's GameRef
            // points at the loaded level.
            Assert.Equal(5, game.Life);
            Assert.Same(heli.GameObj, select.GameRef);

            // Sore is the level's score field as named. Score 7 and 4 lives at the win are carried
            // into heli and then into level 3.
            game.Sore = 7;
            game.Life = 4;
            game.Victory = true;
            Run(1);
            Assert.Equal("Level 2\nScore 7", _stage.LevelWinText.text);
            Assert.Equal(7, heli.Score);
            Assert.Equal(4, heli.Life);
            Run(70);
            Assert.Equal(3, heli.GameObj.GetComponentInChildren<HelicopterGame>().Level);
            Assert.Equal(4, heli.GameObj.GetComponentInChildren<HelicopterGame>().Life);

            Quit(heli);
            Assert.Null(heli.GameObj);
            Assert.True(select.gameObject.activeSelf);
        }

        [Fact]
        public void Gaming2_NoLivesLeft_ReturnsToTheLevelSelect()
        {
            var select = MakeSelection();
            var heli = MakeGame<Gaming2>(select);
            Resources.Add("Prefab/FlyGame5002 2", Prefab("Heli", typeof(HelicopterGame), typeof(HeliMovment)));
            Launch(heli);
            Click(select.LevelList[0].transform.position);
            GameObject level = heli.GameObj;

            // With no lives left, one frame drops the level and clears GameRef, and the panel
            // comes back.
            level.GetComponentInChildren<HelicopterGame>().Life = 0;
            Run(1);
            Assert.Null(heli.GameObj);
            Assert.Null(select.GameRef);
            Assert.True(select.gameObject.activeSelf);
            Run(3);
            // After three more frames the level is destroyed; Unity's overloaded == reports
            // destroyed objects as null.
            Assert.True(level == null);
        }

        [Theory]
        // Starting the first level past the cleared count unlocks the next; bronze when that count was 4,
        // silver at 7; replaying a cleared level changes nothing.
        [InlineData(4, 4, 5, 1, 0)]
        [InlineData(7, 7, 8, 0, 1)]
        [InlineData(5, 5, 6, 0, 0)]
        [InlineData(5, 2, 5, 0, 0)]
        public void Gaming2_StartingANewLevelUnlocksAndRewards(int cleared, int level, int clearedAfter, int bronze, int silver)
        {
            var select = MakeSelection();
            var heli = MakeGame<Gaming2>(select);
            GameObject prefab = Prefab("Heli", typeof(HelicopterGame), typeof(HeliMovment));
            // The same prefab is registered under every level path, so any level number has a
            // prefab to load.
            foreach (string n in new[] { "", " 2", " 4", " 5", " 8", " 6", " 9", " 7", " 10", " 11", " 12", " 13" })
                Resources.Add("Prefab/FlyGame5002" + n, prefab);
            Launch(heli);
            // Set after Launch, so the loaded progress does not overwrite it.
            heli.LevelsCLeared = cleared;
            select.gameObject.SetActive(false);
            heli.Level = level;
            // OnFadeIn is called directly to start the level instead of clicking. Traced: cleared
            // 4 at level 4 gives 5 and a bronze; 7 at 7 gives 8 and a silver; 5 at 5 gives 6 with
            // no prize; 5 at 2 leaves 5.
            heli.OnFadeIn();

            Assert.Equal(level, heli.GameObj.GetComponentInChildren<HelicopterGame>().Level);
            Assert.Equal(clearedAfter, heli.LevelsCLeared);
            Assert.Equal(bronze, PlayerPrefs.GetInt(PrizeScreen.BronzeKey));
            Assert.Equal(silver, PlayerPrefs.GetInt(PrizeScreen.SilverKey));
        }

        [Fact]
        public void TDGame_AWonChaseShowsTheStageAndQuitDropsIt()
        {
            var select = MakeSelection();
            var chase = MakeGame<TDGame>(select);
            Resources.Add("Prefab/Level84TopDown", Prefab("Chase", typeof(TopDownGame)));
            PlayerPrefs.SetInt("SnakeLevelCleared", 3);  // saved progress: levels 1 to 3 are open
            Launch(chase);
            // The third button starts level 3, which the stored count of 3 leaves open.
            Click(select.LevelList[2].transform.position);
            Assert.Equal(3, chase.Level);
            GameObject level = chase.GameObj;

            level.GetComponentInChildren<TopDownGame>().Win = true;
            Run(1);
            // One frame after the win, Level is already 4 and the level object is gone, while the
            // stage still shows level 3.
            Assert.Equal(4, chase.Level);
            Assert.Null(chase.GameObj);
            Assert.Equal("Level 3\nScore 0", _stage.LevelWinText.text);

            Quit(chase);
            Assert.True(select.gameObject.activeSelf);
        }

        [Fact]
        public void Gaming8_TheTwelfthLevelFollowsTheEleventhAndItsWinIsTheFinalClear()
        {
            var trophyGo = new GameObject("Trophy");
            // The trophy is built inactive like the stage, with no fireworks, and is shown for the
            // final clear.
            trophyGo.SetActive(false);
            var trophy = trophyGo.AddComponent<StageTrophy>();
            trophy.TransitionHandle = new GameObject("TrophyTransition").transform;
            trophy.FireworksSound = trophyGo.AddComponent<AudioSource>();
            trophy.Fireworks = new List<PoolReference>();
            trophy.TropySprite = new GameObject("TrophySprite").AddComponent<SpriteEdit>();
            trophyGo.SetActive(true);
            var select = MakeSelection();
            var truck = MakeGame<Gaming8>(select);
            Resources.Add("Prefab/Snake3.3", Prefab("Truck11", typeof(TruckScript)));
            Resources.Add("Prefab/Snake3.4", Prefab("Truck12", typeof(TruckScript)));
            PlayerPrefs.SetInt("SnakeLevelCleared", 11);  // saved progress: levels 1 to 11 are open
            Launch(truck);
            select.gameObject.SetActive(false);
            // Starts level 11 directly through OnFadeIn, with the panel hidden as a click would
            // leave it.
            truck.Level = 11;
            truck.OnFadeIn();

            // Level 11 won: the stage screen, then the last level loads as level 12 and opens level 13.
            truck.GameObj.GetComponentInChildren<TruckScript>().Win = true;
            Run(1);
            Assert.Equal("Level 11\nScore 0", _stage.LevelWinText.text);
            Run(70);
            Assert.Equal("Truck12(Clone)", truck.GameObj.name);
            Assert.Equal(12, truck.Level);
            // Loading level 12 raised the stored count to 13.
            Assert.Equal(13, PlayerPrefs.GetInt("SnakeLevelCleared"));

            // Level 12 won for the first time: the gold trophy, 14 saved, back on the panel.
            truck.GameObj.GetComponentInChildren<TruckScript>().Win = true;
            Run(1);
            Assert.True(trophy.Active);
            Assert.Equal(14, PlayerPrefs.GetInt("SnakeLevelCleared"));
            Assert.True(select.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(typeof(Gaming1), "Prefab/SpinGame")]
        [InlineData(typeof(policeGaming), "Prefab/policeGame")]
        public void PrefabGames_HoldTheirGameWhileShownAndDropItOnQuit(Type type, string path)
        {
            Resources.Add(path, Prefab("Inner"));
            var go = new GameObject(type.Name);
            var game = (MiniGame)go.AddComponent(type);
            // Read through reflection, because each game type declares its own public GameObj
            // field.
            var field = type.GetField("GameObj");
            Launch(game);
            var inner = (GameObject)field.GetValue(game);
            Assert.Equal("Inner(Clone)", inner.name);
            Assert.True(inner.activeInHierarchy);
            // Shown again, it keeps the one it has.
            game.SetActive(true);
            // Showing the game again keeps the same loaded object; it is not loaded a second time.
            Assert.Same(inner, field.GetValue(game));

            Quit(game);
            Assert.Null(field.GetValue(game));
            // Quit clears the field, destroys the loaded object and hides the game.
            Assert.True(inner == null);
            Assert.False(go.activeSelf);
        }

        [Fact]
        public void Game10_TheFlyGameRunsOnItsOwnCameraAndItsScoreEarnsAMedal()
        {
            GameObject fly = Prefab("FlyGame");
            fly.transform.GetChild(0).gameObject.AddComponent<Camera>();
            Resources.Add("FlyGame/FlyGame", fly);
            var appGo = new GameObject("MovieApp");
            // MovieApp is built inactive with a fader, so Game10 finds MovieApp.Instance without
            // MovieApp's own start-up running.
            appGo.SetActive(false);
            MovieApp.Instance = appGo.AddComponent<MovieApp>();
            MovieApp.Instance.Fader = AppScene.MakeFade(new GameObject("FadeRoot"));

            var go = new GameObject("Game10");
            go.SetActive(false);
            var game = go.AddComponent<Game10>();
            game.MainCamera = _cam;
            game.MainListener = _cam.gameObject.AddComponent<AudioListener>();
            go.SetActive(true);
            Launch(game);
            Camera flyCam = GameObject.Find("FlyGame(Clone)").GetComponentInChildren<Camera>();
            Assert.True(flyCam.enabled);
            // While the fly game runs, its own camera is on, and the main camera and listener are
            // off.
            Assert.False(_cam.enabled);
            Assert.False(game.MainListener.enabled);

            // Win restores the main camera and listener, turns the fly camera off, hides the fly
            // game and shows the end screen.
            game.Win(250);
            Assert.True(_cam.enabled);
            Assert.False(flyCam.enabled);
            Assert.True(game.MainListener.enabled);
            Assert.False(flyCam.gameObject.activeInHierarchy);
            // 250 is past bronze (99), within silver (299).
            Assert.Equal(1, PlayerPrefs.GetInt(PrizeScreen.SilverKey));
            Assert.True(EndScreen.Instance.gameObject.activeSelf);

            Quit(game);
            Assert.True(flyCam == null);
        }
        // ---- Gaming6 picture puzzle ----

        static SpriteQuad Quad(string name, Vector3 pos, Transform parent = null)
        {
            // A SpriteQuad with its own Diffuse material, so each quad's texture can be checked
            // separately.
            var quad = new GameObject(name).AddComponent<SpriteQuad>();
            quad.transform.parent = parent;
            quad.transform.position = pos;
            quad.renderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
            return quad;
        }

        void WriteImage(string path, int width, int height)
        {
            // Writes a PNG of the given size as a .bytes file under this test's resource folder,
            // at the path the game asks for.
            string file = Path.Combine(_resources, path + ".bytes");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new Texture2D(width, height).EncodeToPNG());
        }

        // Two pictures of two pieces each: holders at x 200 and 400, the outlines where each picture puts them.
        Gaming6 MakePuzzle()
        {
            // The pieces are 240 x 120 and 120 x 240; the background is 8 x 8.
            WriteImage("Puzzle/bg", 8, 8);
            WriteImage("Pieces/p1", 240, 120);
            WriteImage("Pieces/p2", 120, 240);
            var go = new GameObject("Gaming6");
            go.SetActive(false);
            var game = go.AddComponent<Gaming6>();
            var fx = new GameObject("Stars");
            fx.AddComponent<ParticleEmitter>();
            game.StarEffect = new ParticleType(fx.AddComponent<ParticleEmitterExtended>());
            game.RootPath = "Puzzle/";
            game.RootPathPieces = "Pieces/";
            game.OutlineMaterial = new Material(Shader.Find("Diffuse"));
            game.BackgroundQuad = Quad("Background", Vector3.zero);
            game.PieceHolders = new[] { Quad("Holder1", new Vector3(200, 100, 0)), Quad("Holder2", new Vector3(400, 100, 0)) };
            game.Pieces = new[] { Quad("Outline1", Vector3.zero), Quad("Outline2", Vector3.zero) };
            game.Levels = new PuzzleLevel[2];
            for (int i = 0; i < 2; i++)
            {
                var positions = new GameObject("Positions" + i).transform;
                // Level 0 puts its outline spots at y 500 and level 1 at y 300, with spot 1 at x
                // 600 and spot 2 at x 800.
                Quad("Spot1", new Vector3(600, 500 - 200 * i, 0), positions);
                Quad("Spot2", new Vector3(800, 500 - 200 * i, 0), positions);
                game.Levels[i] = new PuzzleLevel { Background = "bg", Pieces = new[] { "p1", "p2" }, PiecePositions = positions };
            }
            go.SetActive(true);
            Launch(game);
            return game;
        }

        // The 240 x 120 piece at holder scale 2.4.
        static void AssertHolderSize(SpriteQuad holder)
        {
            // 240 / 2.4 = 100 and 120 / 2.4 = 50, checked to within 0.01.
            Assert.True((holder.Size2 - new Vector2(100, 50)).magnitude < 0.01f);
        }

        void Drag(Gaming6 game, SpriteQuad holder, Vector3 to)
        {
            var pointer = new InputPointer();
            // The pointer is pressed over the holder, and the game must take it. It is moved in
            // the next frame and released (state Start) in the frame after.
            pointer.Assign(_cam.WorldToScreenPoint(holder.transform.position));
            Assert.True(game.AssignPointer(pointer));
            Run(1);
            pointer.ScreenPosition = _cam.WorldToScreenPoint(to);
            Run(1);
            pointer.State = ActionState.Start;
            Run(1);
        }

        [Fact]
        public void Gaming6_PiecesDroppedOnTheirOutlinesCompleteThePictureAndTheNextLoads()
        {
            Gaming6 game = MakePuzzle();
            SpriteQuad[] holders = game.PieceHolders;
            // The second picture is shown first; holders at texture size / 2.4.
            Assert.Same(game.Levels[1].PiecePositions, game.Pieces[0].transform.parent.parent);
            AssertHolderSize(holders[0]);

            Drag(game, holders[0], game.Pieces[0].transform.position);
            Assert.False(holders[0].Active);
            // The placed holder hides and its piece texture moves onto the outline, while the
            // other holder stays available.
            Assert.Same(holders[0].renderer.material.mainTexture, game.Pieces[0].renderer.sharedMaterial.mainTexture);
            Assert.True(holders[1].Active);

            Drag(game, holders[1], game.Pieces[1].transform.position);
            Assert.False(holders[1].Active);
            // Solved: after three seconds the next picture (wrapping to the first) with its holders back.
            Run(61);
            Assert.Same(game.Levels[0].PiecePositions, game.Pieces[0].transform.parent.parent);
            Assert.True(holders[0].Active && holders[1].Active);
            // Outline 1 is back at level 0's spot 1, at (600, 500, 0).
            Assert.Equal(new Vector3(600, 500, 0), game.Pieces[0].transform.position);

            Quit(game);
            Assert.False(game.gameObject.activeSelf);
        }

        [Theory]
        // onto the other piece's outline; onto its own outline but 100 away (reach 80)
        [InlineData(1, 0)]
        [InlineData(0, 100)]
        public void Gaming6_AMissedDropReturnsThePieceToItsHolder(int outline, float off)
        {
            Gaming6 game = MakePuzzle();
            SpriteQuad holder = game.PieceHolders[0];
            // Traced: outline 1 belongs to the other piece, and 100 off its own outline is past
            // the reach of 80, so both drops miss.
            Drag(game, holder, game.Pieces[outline].transform.position + new Vector3(off, 0, 0));
            Assert.True(holder.Active);
            // The missed piece returns to its holder's origin at its holder size.
            Assert.Equal(Vector3.zero, holder.transform.localPosition);
            AssertHolderSize(holder);
            // It can be picked up again.
            Drag(game, holder, game.Pieces[0].transform.position);
            // A correct drop after the miss still places the piece.
            Assert.False(holder.Active);
        }
    }
}
