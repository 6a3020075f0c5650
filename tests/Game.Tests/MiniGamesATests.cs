/*
 * Runs the movie app's mini-games in a stepped engine. Each Make method writes the files a game
 * loads into a temp Resources folder, builds the game inactive with its pools, particles and UI
 * fields, then activates it and starts it in Start's fixed order. Tests feed pointers through
 * AssignPointer and ReleasePointer and advance frames with Run, which fails the test when the
 * captured console log records an exception. StartScene, MakeMovieHost and the static helpers are
 * internal so other test classes can reuse them. Dispose restores the console, clears
 * MovieApp.Instance, ends the scene and deletes the folder.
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
using ZalteVio.Movies;

namespace Game.Tests
{
    // Movie app mini-games: Game1 jigsaw, Game2 butterflies, Game3 colouring, Game4 fire truck,
    // Game5 side-scrolling car, Game6 whack-a-mole; each built as its scene holds it and run as the
    // movie app runs a game (initialize, reset, start), taps handed to AssignPointer.
    public class MiniGamesATests : IDisposable
    {
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly string _resources;
        /// <summary>
        /// The console is sent to _log so Run can scan it for logged exceptions; Dispose restores
        /// it.
        /// </summary>
        readonly TextWriter _savedOut = Console.Out;
        readonly StringWriter _log = new StringWriter();

        public MiniGamesATests()
        {
            // The scene is started before the host, which needs its camera and databases.
            _resources = StartScene("MiniGamesATests", _log);
            MakeMovieHost();
        }

        // The scene start of the movie app's games: the test's log, seed, screen, databases and Resources folder.
        internal static string StartScene(string name, TextWriter log)
        {
            TestScene.Begin();
            Console.SetOut(log);
            // A fixed seed makes spawn positions and timing repeat from run to run.
            UnityEngine.Random.seed = 7;
            // The screen size that world-to-screen conversions use.
            Screen.SetResolution(1024, 768, false);
            ResourceDatabase.Current = new ResourceDatabase();
            PoolCollector.Current = new PoolCollector();
            string resources = TestScene.NewResources(name);
            AppScene.MakeLanguage();
            // Set after the folder is made, so resource loads read from this test's folder.
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", resources);
            return resources;
        }

        // The camera and the host app, as far as the games call it: its fader.
        internal static void MakeMovieHost()
        {
            TestScene.SpriteCameras(TestScene.MakeCamera(new Vector3(0, 0, -10)));
            var app = new GameObject("MovieApp");
            // Left inactive; the games only use its Fader, so the app itself never wakes here.
            app.SetActive(false);
            MovieApp.Instance = app.AddComponent<MovieApp>();
            MovieApp.Instance.Fader = AppScene.MakeFade(new GameObject("FadeRoot"));
        }

        public void Dispose()
        {
            Console.SetOut(_savedOut);
            // A static instance, cleared so a later test can't reach this one's app.
            MovieApp.Instance = null;
            TestScene.End(_savedResources);
            Directory.Delete(_resources, true);
        }

        // Frames of the player loop; an exception the engine caught and logged fails the test.
        void Run(int frames)
        {
            // 0.05 s per frame: 20 frames are one second of game time.
            for (int i = 0; i < frames; i++) Engine.Step(0.05f);
            // The whole log is the failure message, so a failing test shows the exception.
            Assert.False(_log.ToString().Contains("[Exception]"), _log.ToString());
        }

        internal static Vector2 Screen2(Vector3 world)
        {
            // The implicit conversion to Vector2 drops the screen depth.
            return Camera.main.WorldToScreenPoint(world);
        }

        internal static InputPointer Pointer(Vector3 world)
        {
            var pointer = new InputPointer();
            pointer.Assign(Screen2(world));
            return pointer;
        }

        void WritePng(string path, int width, int height, Func<int, int, Color32> pixel)
        {
            var tex = new Texture2D(width, height);
            var pixels = new Color32[width * height];
            // Row-major: i % width is x and i / width is y. With width 4, i = 6 gives (2, 1).
            for (int i = 0; i < pixels.Length; i++) pixels[i] = pixel(i % width, i / width);
            tex.SetPixels32(pixels);
            // The path is relative to the test's folder and gets ".png"; missing subfolders are
            // created.
            string file = Path.Combine(_resources, path + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, tex.EncodeToPNG());
        }

        internal static T Inactive<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            // The GameObject stays inactive, so the caller can fill fields before it wakes.
            return go.AddComponent<T>();
        }

        internal static TextureResourced Textured(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<TextureResourced>();
        }

        // A scene's particle effect: a legacy emitter whose particles can be counted.
        internal static ParticleType Particles(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<ParticleEmitter>();
            // Emitted below unwraps this same extended emitter to count particles.
            return new ParticleType(go.AddComponent<ParticleEmitterExtended>());
        }

        internal static int Emitted(ParticleType particles)
        {
            // The cast holds only for a ParticleType made by Particles.
            return ((ParticleEmitterExtended)particles.GetEffect()).Emitter.particleCount;
        }

        // A pool of prefabs with component T; setup fills the prefab before it is woken.
        internal static PoolReference Pool<T>(string id, Action<T> setup = null) where T : Component
        {
            var prefab = new GameObject(id);
            prefab.SetActive(false);
            var c = prefab.AddComponent<T>();
            if (setup != null) setup(c);
            // Activated once with the setup in place so the prefab wakes, then deactivated to
            // serve as an inactive template.
            prefab.SetActive(true);
            prefab.SetActive(false);
            // Registered with the current collector; callers reach the pool only through the
            // reference to its id.
            PoolCollector.Current.Add(new Pool(prefab, 0, 4, false, false, false, "Generic", false, false), null);
            return new PoolReference(id);
        }

        // As the movie app runs a game; Game6's LoadGame needs its sprite sheet package, so it is left out.
        internal static void Start(MiniGame game, bool load = true)
        {
            // The games expect this order: initialize, load, post-load, activate, reset, unpause,
            // then start.
            game.InitializeGame();
            if (load) game.LoadGame();
            game.PostLoadGame();
            game.SetActive(true);
            game.ResetGame();
            game.UnPause();
            game.StartGame();
        }

        // ---- Game1 jigsaw ----

        Game1 MakeJigsaw(out Game1PuzzlePiece piece, out Transform slot)
        {
            // Plain 4 × 4 textures for the picture's background and outline.
            WritePng("puzzle/bg", 4, 4, (x, y) => new Color32(0, 0, 255, 255));
            WritePng("puzzle/outline", 4, 4, (x, y) => new Color32(0, 0, 0, 255));
            var game = Inactive<Game1>("Game1");
            game.Background = new GameObject("Background");
            game.BackgroundRes = Textured("BgRes");
            game.OutlineRes = Textured("OutlineRes");
            game.OutlineMat = new Material(Shader.Find("Diffuse"));
            game.PieceColors = new List<Color> { Color.red, Color.green };
            game.StarParticles = Particles("Stars");
            // Pieces are shuffled into x -400 to -300 and y -300 to -200; the board below spans
            // ±500 by ±380.
            game.ShuffleBoundMin = new Vector2(-400, -300);
            game.ShuffleBoundMax = new Vector2(-300, -200);
            game.BoardBoundMin = new Vector2(-500, -380);
            game.BoardBoundMax = new Vector2(500, 380);

            var container = Inactive<Game1PuzzleContainer>("Puzzle");
            container.BackgroundPath = "puzzle/bg";
            container.OutlinePath = "puzzle/outline";
            container.Honk = container.gameObject.AddComponent<AudioSource>();
            slot = new GameObject("Slot").transform;
            slot.parent = container.transform;
            // The slot where the piece belongs, at (200, 100).
            slot.position = new Vector3(200, 100, 0);
            var go = new GameObject("Piece");
            go.transform.parent = slot;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
            container.AnyPiece = go.AddComponent<MeshRenderer>();
            container.AnyPiece.sharedMaterial = new Material(Shader.Find("Diffuse"));
            piece = go.AddComponent<Game1PuzzlePiece>();
            piece.Collider = go.AddComponent<BoxCollider>();
            piece.Collider.center = Vector3.zero;
            // A 100 × 100 collider centred on the piece: a tap more than 50 units off its centre
            // misses, as the 200-unit tap in the second test does.
            piece.Collider.size = new Vector3(100, 100, 1);
            game.Puzzles = new List<Game1PuzzleContainer> { container };
            game.gameObject.SetActive(true);
            Start(game);
            return game;
        }

        [Fact]
        public void Game1_APieceDroppedAtItsSlotSnapsInAndCompletesThePuzzle()
        {
            Game1PuzzlePiece piece;
            Transform slot;
            var game = MakeJigsaw(out piece, out slot);
            // Shuffled into the shuffle area, coloured from the piece colours.
            Assert.InRange(piece.transform.position.x, -400f, -300f);
            Assert.True(piece.HidenPiece.activeSelf);

            // Pressed at the piece's centre, then moved 4 right and 3 up from the slot, 5 units
            // away.
            var pointer = Pointer(piece.Center2);
            Assert.True(game.AssignPointer(pointer));
            pointer.ScreenPosition = Screen2(slot.position + new Vector3(4, 3, 0));
            Run(1);
            game.ReleasePointer(pointer);
            // One second of frames for the piece to ease in.
            Run(20);

            // Eased into its slot, the piece is laid: it and its outline copy are hidden.
            Assert.False(piece.Active);
            Assert.False(piece.HidenPiece.activeSelf);
            Assert.True(Emitted(game.StarParticles) > 0);
            // With every piece laid, a tap on the picture is taken (stars and honk).
            Assert.True(game.AssignPointer(Pointer(slot.position)));
        }

        [Fact]
        public void Game1_APieceDroppedAwayFromItsSlotStaysLooseAndFarTapsTakeNothing()
        {
            Game1PuzzlePiece piece;
            Transform slot;
            var game = MakeJigsaw(out piece, out slot);
            Assert.False(game.AssignPointer(Pointer(piece.Center2 + new Vector2(200, 0))));

            var pointer = Pointer(piece.Center2);
            Assert.True(game.AssignPointer(pointer));
            // Beyond the board the piece stops at its edge.
            pointer.ScreenPosition = Screen2(slot.position + new Vector3(900, 30, 0));
            Run(1);
            // The drag aims at slot.x + 900 = 1100, but the centre stops at 500, the board's right
            // bound.
            Assert.Equal(500f, piece.Center2.x, 3);
            game.ReleasePointer(pointer);
            Run(20);
            Assert.True(piece.Active);
            // No piece was laid, so no stars.
            Assert.Equal(0, Emitted(game.StarParticles));
        }
        // ---- Game6 whack-a-mole ----

        // Sprite frames "car" and "truck" from the book tests' sheet, standing in for the mole art.
        void LoadSprites()
        {
            // The sheet goes under "Story", next to the card pool the book tests use.
            Directory.CreateDirectory(Path.Combine(_resources, "Story"));
            File.WriteAllText(Path.Combine(_resources, "Story", "Cards.xml"), AppsBookTests.CardsSheet);
            AppsBookTests.MakeCardPool();
        }

        StageSequence MakeStage()
        {
            // Tests read the stage's Active flag and LevelWinText to see a level change.
            var sequence = Inactive<StageSequence>("Stage");
            sequence.TransitionHandle = new GameObject("Transition").transform;
            sequence.LevelWinText = new GameObject("LevelText").AddComponent<TextMesh>();
            sequence.FireworksSound = sequence.gameObject.AddComponent<AudioSource>();
            sequence.Fireworks = new List<PoolReference> { Pool<PooledObject>("Firework") };
            sequence.gameObject.SetActive(true);
            return sequence;
        }

        Game6 MakeMoles(int holes)
        {
            LoadSprites();
            var bg = new Texture2D(8, 8);
            // The background image the game finds under the "molebg" prefix.
            File.WriteAllBytes(Path.Combine(_resources, "molebg1.bytes"), bg.EncodeToPNG());
            var game = Inactive<Game6>("Game6");
            game.SkyQuad = new GameObject("Sky").AddComponent<RepeatingUVQuad>();
            game.BgQuad = new GameObject("Bg").AddComponent<SpriteQuad>();
            game.BackgroundPathPrefix = "molebg";
            game.BackgroundIndexes = new List<int> { 0 };
            var level = new GameObject("Level1");
            for (int i = 0; i < holes; i++)
            {
                var hole = new GameObject("Hole" + i).AddComponent<Rapid.Sprites.Sprite>();
                hole.transform.parent = level.transform;
                // Holes 300 units apart at y = -100: x = -300, 0 and 300 for three holes.
                hole.transform.position = new Vector3(-300 + 300 * i, -100, 0);
            }
            game.LevelHoles = new List<GameObject> { level };
            var type = new Game6EnemyType { AppearFrame = "car", TauntFrame = "truck", HitFrame = "car", DizzyFrame = "truck" };
            type.Initialize();
            game.EnemyTypes = new List<Game6EnemyType> { type };
            game.MolePool = Pool<Game6Enemy>("Mole", m => m.gameObject.AddComponent<Rapid.Sprites.Sprite>());
            game.Minus1 = Pool<PooledObject>("Minus1");
            game.DirtParticles = Particles("Dirt");
            game.HitParticles = Particles("Hit");
            game.ScoreText = new GameObject("Score").AddComponent<TextMesh>();
            game.Lives = new List<SpriteEdit>();
            for (int i = 0; i < 5; i++)
                game.Lives.Add(new GameObject("Life" + i).AddComponent<SpriteEdit>());
            game.gameObject.SetActive(true);
            // Started without LoadGame, as the note on Start explains.
            Start(game, false);
            return game;
        }

        Game6Enemy WaitForMole(Game6 game)
        {
            // Up to 200 frames (10 s), returning the first pooled mole that can be hit.
            for (int frame = 0; frame < 200; frame++)
            {
                Run(1);
                foreach (Game6Enemy mole in game.MolePool.PoolHandle.GetAllObjects())
                    if (mole.CanHit) return mole;
            }
            throw new Xunit.Sdk.XunitException("no mole came up");
        }

        [Fact]
        public void Game6_AWhackedMoleScoresAndCostsNoLife()
        {
            var game = MakeMoles(3);
            var mole = WaitForMole(game);
            Assert.Equal("0/1", game.ScoreText.text);

            // A tap at the centre of the mole's renderer bounds.
            game.AssignPointer(Pointer(mole.renderer.bounds.center));
            Assert.Equal("1/1", game.ScoreText.text);
            Assert.False(mole.CanHit);
            // A second tap on the dazed mole counts nothing.
            game.AssignPointer(Pointer(mole.renderer.bounds.center));
            Assert.Equal("1/1", game.ScoreText.text);
            Assert.True(Emitted(game.HitParticles) > 0);

            Run(20);
            Assert.False(mole.Active);
            // A hit costs no life: all five icons stay active.
            Assert.True(game.Lives.TrueForAll(l => l.gameObject.activeSelf));
        }

        [Fact]
        public void Game6_AMoleLeftAloneCostsALifeAndTheLastOneEndsTheLevel()
        {
            var stage = MakeStage();
            var game = MakeMoles(2);
            // Set after Start, so the score text still reads "0/1" below.
            game.EnemiesPerLevel = 1;
            var mole = WaitForMole(game);
            // A tap beside the mole misses it.
            game.AssignPointer(Pointer(mole.renderer.bounds.center + new Vector3(200, 0, 0)));
            Assert.Equal("0/1", game.ScoreText.text);

            // 3.5 s of frames: the mole leaves unhit. The last icon, Lives[4], goes first and
            // Lives[3] stays.
            Run(70);
            Assert.False(mole.Active);
            Assert.False(game.Lives[4].gameObject.activeSelf);
            Assert.True(game.Lives[3].gameObject.activeSelf);
            // Every mole of the level has come and gone: the stage screen shows the next level.
            Assert.True(stage.Active);
            Assert.Equal("Level 2", stage.LevelWinText.text);
        }
        // ---- Game3 colouring ----

        static Rapid.Unity.Gui.Button Click(MiniGame game, string name, Color color = default(Color))
        {
            // A new button carrying the colour, passed straight to OnClick. The name selects the
            // action: "color1", "trash" or "prev".
            var button = new GameObject(name).AddComponent<Rapid.Unity.Gui.Button>();
            button.gameObject.AddComponent<ColorAttachement>().Color = color;
            ((Game3)game).OnClick(button, default(Rapid.Unity.Gui.WorldPointer));
            return button;
        }

        // Canvas pixels of the colour, over all the canvas tiles.
        static int Painted(Game3 game, Color32 color)
        {
            int count = 0;
            // Compares red, green and blue only, ignoring alpha, over every SpriteQuad tile under
            // the canvas root.
            foreach (SpriteQuad tile in game.CanvasRoot.GetComponentsInChildren<SpriteQuad>())
                foreach (Color32 c in ((Texture2D)tile.renderer.material.mainTexture).GetPixels32())
                    if (c.r == color.r && c.g == color.g && c.b == color.b) count++;
            return count;
        }

        // A 64 x 64 picture, its left half a red region and its right half blue, on a 256 x 1024 canvas.
        Game3 MakeColouring()
        {
            var colours = new Texture2D(64, 64);
            var pixels = new Color32[64 * 64];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = i % 64 < 32 ? new Color32(255, 0, 0, 255) : new Color32(0, 0, 255, 255);
            colours.SetPixels32(pixels);
            Directory.CreateDirectory(Path.Combine(_resources, "paintings"));
            File.WriteAllBytes(Path.Combine(_resources, "paintings", "car_color.bytes"), colours.EncodeToPNG());
            File.WriteAllBytes(Path.Combine(_resources, "paintings", "car_outline.bytes"), new Texture2D(64, 64).EncodeToPNG());

            var game = Inactive<Game3>("Game3");
            game.AnchoredElements = new List<CameraRelative>();
            game.Sets = new List<PaintFillSet> { new PaintFillSet { ResourcePath = "car" } };
            game.IndexOrder = new[] { 0 };
            game.CanvasRoot = new GameObject("CanvasRoot").transform;
            // The canvas is 256 × 1024 pixels, rooted at (-200, -384).
            game.CanvasRoot.position = new Vector3(-200, -384, 0);
            game.PaletteQuad = new GameObject("Palette").AddComponent<SpriteQuad>();
            game.PaletteQuad.Size2 = new Vector2(144, 768);
            game.PaletteQuad.Position2 = new Vector2(400, 0);
            game.TopQuad = new GameObject("Top").AddComponent<SpriteQuad>();
            game.TopQuad.Anchors = SpriteFlags.AnchorLeft;
            game.BgQuad = new GameObject("Bg").AddComponent<SpriteQuad>();
            game.PaintBrush = new GameObject("Brush").AddComponent<SpriteQuad>();
            game.PaintBucket = new GameObject("Bucket").AddComponent<SpriteQuad>();
            game.PrevBtn = new GameObject("Prev").AddComponent<SpriteQuad>();
            game.NextBtn = new GameObject("Next").AddComponent<SpriteQuad>();
            game.ColorableItems = new List<SpriteEdit>();
            game.BrushTextures = new[] { new Texture2D(16, 16), new Texture2D(32, 32) };
            game.Brushes = new[] { new GameObject("B16").AddComponent<SpriteQuad>(), new GameObject("B32").AddComponent<SpriteQuad>() };
            game.QuadPool = Pool<PooledObject>("CanvasQuad", q => q.gameObject.AddComponent<SpriteQuad>());
            game.gameObject.SetActive(true);
            Start(game);
            return game;
        }

        [Fact]
        public void Game3_ATapColoursTheTappedRegionOfThePicture()
        {
            var game = MakeColouring();
            var green = new Color32(0, 255, 0, 255);
            Click(game, "color1", Color.green);
            // Choosing a colour paints nothing by itself.
            Assert.Equal(0, Painted(game, green));

            // The picture's left edge is Inset left of the canvas centre line; a tap in its red half.
            Assert.True(game.AssignPointer(Pointer(new Vector3(-140, 0, 0))));
            // The red half is 32 × 64 = 2048 pixels; 256 × 1024 - 2048 = 260096 pixels stay white.
            Assert.Equal(32 * 64, Painted(game, green));
            Assert.Equal(256 * 1024 - 32 * 64, Painted(game, new Color32(255, 255, 255, 255)));
        }

        [Fact]
        public void Game3_TapsBesideThePictureFillAroundItAndFreeModeFillsTheWholeArea()
        {
            var game = MakeColouring();
            var green = new Color32(0, 255, 0, 255);
            Click(game, "color1", Color.green);
            // Outside the picture: everything but the picture's solid pixels, and the background.
            game.AssignPointer(Pointer(new Vector3(-190, 300, 0)));
            // 256 × 1024 - 64 × 64 = 258048 pixels: everything but the picture. The background
            // quad takes the colour too.
            Assert.Equal(256 * 1024 - 64 * 64, Painted(game, green));
            Assert.Equal((Color)green, (Color)game.BgQuad.Tint);
            // Taps on the palette never paint.
            Click(game, "trash");
            // After "trash" the count is 0: the clear removed the earlier fill, and this tap added
            // none.
            game.AssignPointer(Pointer(new Vector3(300, 0, 0)));
            Assert.Equal(0, Painted(game, green));

            // Paging back from the first picture gives free mode: the fill runs over the
            // connected white area, cut to the screen's height.
            Click(game, "prev");
            // The top quad is hidden in free mode.
            Assert.False(game.TopQuad.Active);
            game.AssignPointer(Pointer(new Vector3(-100, 0, 0)));
            // 256 × 768 = 196608 pixels, the canvas width by the screen height.
            Assert.Equal(256 * 768, Painted(game, green));
        }
        // ---- Game2 butterflies ----

        Game2 MakeButterflies()
        {
            var game = Inactive<Game2>("Game2");
            game.SkyBackground = new GameObject("Sky").AddComponent<RepeatingUVQuad>();
            game.Background = new GameObject("Bg").AddComponent<SpriteQuad>();
            File.WriteAllBytes(Path.Combine(_resources, "meadow.bytes"), new Texture2D(8, 8).EncodeToPNG());
            game.Backgrounds = new List<string> { "meadow" };
            // A single butterfly pool, read by Leftmost as Entitys[0].
            game.Entitys = new List<PoolReference> { Pool<Game2Entity>("Butterfly") };
            game.Powerup = Pool<Game2Powerup>("Jar", j =>
            {
                j.Emitter = j.gameObject.AddComponent<ParticleEmitter>();
                j.gameObject.AddComponent<SpriteEdit>();
            });
            game.Plus1 = Pool<PooledObject>("Plus1");
            game.Minus1 = Pool<PooledObject>("Minus1");
            game.CatchEffect = Particles("Catch");
            game.StarEffect = Particles("Star");
            game.PowerUpEffect = Particles("PowerUp");
            game.PowerMeter = new GameObject("Meter").AddComponent<SpriteQuad>();
            game.PowerMeterTopQuad = new GameObject("MeterTop").AddComponent<SpriteQuad>();
            game.PowerMeterTop = game.PowerMeterTopQuad.transform;
            game.ScoreText = new GameObject("Score").AddComponent<TextMesh>();
            game.MusicPlayer = game.gameObject.AddComponent<AudioSource>();
            // The net: hidden until a drag, shown while its "catch" swing plays.
            var net = Inactive<Animation>("Net");
            // A 0.5 s clip is 10 frames at 0.05 s; the test waits 15 before checking the net is
            // hidden.
            net.AddClip(new AnimationClip { length = 0.5f }, "catch");
            game.BugCatcher = net.gameObject.AddComponent<Game2BugCatcher>();
            game.BugCatcher._animation = net;
            game.BugCatcher.Net = net.transform;
            game.gameObject.SetActive(true);
            Start(game);
            // The app's fade ends before play runs.
            Run(30);
            return game;
        }

        /// <summary>
        /// A lazy iterator, so each enumeration rereads which pooled objects are active.
        /// </summary>
        static IEnumerable<PooledObject> ActiveIn(PoolReference pool)
        {
            foreach (PooledObject o in pool.PoolHandle.GetAllObjects())
                if (o.Active) yield return o;
        }

        // The butterfly furthest from leaving on the right.
        static PooledObject Leftmost(PoolReference pool)
        {
            PooledObject left = null;
            foreach (PooledObject o in ActiveIn(pool))
                if (left == null || o.Position3.x < left.Position3.x) left = o;
            return left;
        }

        void Swing(Game2 game, Vector3 at)
        {
            var pointer = Pointer(at);
            Assert.True(game.AssignPointer(pointer));
            // A taken swing leaves the pointer Handled.
            Assert.Equal(ActionState.Handled, pointer.State);
        }

        [Fact]
        public void Game2_ACaughtButterflyScoresAndReachingTheTargetStartsTheNextLevel()
        {
            var stage = MakeStage();
            var game = MakeButterflies();
            // The target is set, then ResetGame restarts play before 30 more frames.
            game.ScorePerLevel = 10;
            game.ResetGame();
            Run(30);
            var butterfly = Leftmost(game.Entitys[0]);
            // The chosen butterfly is on the left, from -900 to 0.
            Assert.InRange(butterfly.Position3.x, -900f, 0f);

            Swing(game, butterfly.Position3);
            Run(1);
            Assert.False(butterfly.Active);
            // One catch scores 10, which meets the target of 10 and starts level 2.
            Assert.Equal("10", game.ScoreText.text);
            Assert.Single(ActiveIn(game.Plus1));
            Assert.True(stage.Active);
            Assert.Equal("Level 2", stage.LevelWinText.text);
            // The swing ends with its clip and the net hides.
            Run(15);
            Assert.False(game.BugCatcher.Active);
        }

        [Fact]
        public void Game2_AnEscapedButterflyCostsPointsDownToZeroAndASwingInTheAirCatchesNothing()
        {
            var game = MakeButterflies();
            // A swing at (400, -300), where no butterfly is expected.
            Swing(game, new Vector3(400, -300, 0));
            Run(1);
            Assert.Equal("0", game.ScoreText.text);

            // Butterflies cross the screen and leave on the right; at 0 points nothing is taken.
            Run(200);
            // After 200 frames (10 s) the score is still 0, and no minus marker appeared.
            Assert.Equal("0", game.ScoreText.text);
            Assert.Empty(ActiveIn(game.Minus1));
            // Caught then let go: the catch's points go again.
            var butterfly = Leftmost(game.Entitys[0]);
            Swing(game, butterfly.Position3);
            Run(1);
            Assert.Equal("10", game.ScoreText.text);
            Run(200);
            // Once the caught butterfly escapes, the 10 points go again and a Minus1 marker shows.
            Assert.Equal("0", game.ScoreText.text);
            Assert.NotEmpty(ActiveIn(game.Minus1));
        }
        // ---- Game5 side-scrolling car ----

        internal static T Prefab<T>(PoolReference pool) where T : PooledObject
        {
            // The pool is initialized first so its prefab can be read.
            pool.Initialize();
            return (T)pool.AccessPrefab();
        }

        // The scrolling scenery (also Game7's), woken with the scene before the game loads.
        internal static GameScrollingBase MakeScrolling(string resources)
        {
            foreach (string png in new[] { "sky", "road", "forest1", "forest2" })
                File.WriteAllBytes(Path.Combine(resources, png + (png.StartsWith("forest") ? ".bytes" : ".png")), new Texture2D(64, 64).EncodeToPNG());
            var scroll = Inactive<GameScrollingBase>("Scrolling");
            scroll.SkyBackground = Textured("Sky");
            scroll.SkyBackground.ResourcesPath = "sky";
            scroll.SkyBackgroundQuad = scroll.SkyBackground.gameObject.AddComponent<RepeatingUVQuad>();
            scroll.RoadRes = Textured("Road");
            scroll.Road = scroll.RoadRes.gameObject.AddComponent<RepeatingUVQuad>();
            scroll.RoadsPaths = new[] { "road" };
            scroll.Backgrounds = new List<RepeatingUVQuad> { new GameObject("Bg1").AddComponent<RepeatingUVQuad>(), new GameObject("Bg2").AddComponent<RepeatingUVQuad>() };
            scroll.BackgroundSets = new List<GameBackgroundSet> { new GameBackgroundSet { BackgroundPathPrefix = "forest", Backgrounds = 2 } };
            scroll.PropSets = new List<GamePropSet> { new GamePropSet { Name = "Forest", PropTypes = new List<PooledObject> { Prefab<PooledObject>(Pool<PooledObject>("Tree")) } } };
            scroll.SpawnPosition = new Vector3(1200, 0, 0);
            scroll.ExtraScrolling = new GameObject("Extra").AddComponent<RepeatingUVQuad>();
            scroll.gameObject.SetActive(true);
            // One step wakes the scenery before the game that shares it is built.
            Engine.Step(0.05f);
            return scroll;
        }

        Game5 MakeCarGame()
        {
            var game = Inactive<Game5>("Game5");
            game.SharedBase = MakeScrolling(_resources);
            game.StarPrefab = Prefab<Game5Pickup>(Pool<Game5Pickup>("Star"));
            game.TripleStarPrefab = Prefab<Game5Pickup>(Pool<Game5Pickup>("Triple", p => p.Pickup = Game5Pickup.PickupType.Triple));
            game.SuperStarPrefab = Prefab<Game5Pickup>(Pool<Game5Pickup>("Super", p => p.Pickup = Game5Pickup.PickupType.Super));
            game.ExtraLifePrefab = Prefab<Game5Pickup>(Pool<Game5Pickup>("Life", p => p.Pickup = Game5Pickup.PickupType.Life));
            game.ObstacleTypes = new List<PooledObject> { Prefab<Game5Obstacle>(Pool<Game5Obstacle>("Rock", o => o.gameObject.AddComponent<Rapid.Sprites.Sprite>())) };
            // Stars and rocks spawn at (1200, -200), the car's height, since the car sits at
            // (-300, -200).
            game.StarSpawnPosition = game.ObstacleSpawnPosition = new Vector3(1200, -200, 0);
            game.CarTransform = new GameObject("Car").transform;
            game.CarTransform.position = new Vector3(-300, -200, 0);
            game.CarOffsetTransform = new GameObject("CarBody").transform;
            game.CarOffsetTransform.parent = game.CarTransform;
            game.CarCollider = game.CarTransform.gameObject.AddComponent<BoxCollider>();
            // A 200 × 100 box that pickups and rocks run into.
            game.CarCollider.size = new Vector3(200, 100, 10);
            game.PoliceCarRadius = 60;
            game.CarAnim = game.CarTransform.gameObject.AddComponent<Animation>();
            foreach (string clip in new[] { "drive", "jump", "jump2" })
                game.CarAnim.AddClip(new AnimationClip { length = 1f }, clip);
            game.Wheels = new List<Game5Wheel>();
            game.StarParticles = Particles("Stars");
            game.Goal = new GameObject("Goal").transform;
            game.Plus1 = Pool<PooledObject>("Plus1");
            game.Minus1 = Pool<PooledObject>("Minus1");
            game.Lives = new List<GameObject>();
            for (int i = 0; i < 5; i++) game.Lives.Add(new GameObject("Life" + i));
            game.StarsText = new GameObject("Stars").AddComponent<TextMesh>();
            game.SuperEmitter = new GameObject("Super").AddComponent<ParticleEmitter>();
            game.EngineSource = game.gameObject.AddComponent<AudioSource>();
            game.gameObject.SetActive(true);
            Start(game);
            return game;
        }

        [Fact]
        public void Game5_TheCarCollectsPickupsAndAnObstacleCostsALife()
        {
            var game = MakeCarGame();
            // Stars and rocks come in from the right at the car's height and scroll into it.
            int stars = 0;
            // Up to 600 frames (30 s), stopping once a Minus1 marker is active, which follows the
            // first rock hit.
            for (int frame = 0; frame < 600 && !ActiveIn(game.Minus1).GetEnumerator().MoveNext(); frame++)
            {
                Run(1);
                // Keeps the highest star count shown; int.Parse throws if the text isn't a whole
                // number.
                stars = Math.Max(stars, int.Parse(game.StarsText.text));
            }
            Assert.True(stars > 0);
            Assert.True(Emitted(game.StarParticles) > 0);
            // A rock was hit: each hit takes an icon (a sixth hit ends the run).
            Assert.NotEmpty(ActiveIn(game.Minus1));
            // The first hit hides the last icon, Lives[4].
            Assert.False(game.Lives[4].activeSelf);
            Assert.True(game.Lives[3].activeSelf);
            // Up to 600 more frames for a second hit, which hides Lives[3].
            for (int frame = 0; frame < 600 && game.Lives[3].activeSelf; frame++)
                Run(1);
            Assert.False(game.Lives[3].activeSelf);
            Assert.True(game.Lives[2].activeSelf);
        }
    }
}
