/*
 * Runs the movie app's fire truck game (Game4) and cannon game (Game7) in a scene built with the
 * MiniGamesATests helpers, and checks them only through what a player would see. The constructor
 * writes the textures and sprite sheet the games load by name, loads the atlas, and builds the
 * shared stage sequence and end screen. Each test then builds one game, drives it with Run and
 * scripted pointer input, and waits on _stage or _end becoming active to tell a won level from a
 * finished game. Dispose resets the console and the app and input singletons and deletes the
 * resources folder.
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
    using static MiniGamesATests;

    // Movie app mini-games Game4 fire truck and Game7 cannon, hosted as MovieApp hosts them (scene parts
    // and helpers as in MiniGamesATests).
    public class MiniGamesFireCannonTests : IDisposable
    {
        /// <summary>
        /// Two frames, each covering half of the texture's width, alternate every 0.1 s in the
        /// "spray" animation used by the "water" sprite; the other two sprites each sit on one
        /// frame.
        /// </summary>
        const string Sheet =
            "<SpriteSheet><Frames><Frame Id=\"w0\" Flags=\"None\" Uvs=\"0 0 0.5 1\" Offset=\"-1 -1 1 1\"/><Frame Id=\"w1\" Flags=\"None\" Uvs=\"0.5 0 0.5 1\" Offset=\"-1 -1 1 1\"/></Frames>"
            + "<Animations><Animation Id=\"spray\" FrameTime=\"0.1\"><Frame Frame=\"w0\"/><Frame Frame=\"w1\"/></Animation></Animations>"
            + "<Sprites><Sprite Name=\"water\" Frame=\"w0\" Animations=\"spray\"/><Sprite Name=\"studsmatta_01\" Frame=\"w0\"/><Sprite Name=\"studsmatta_02\" Frame=\"w1\"/></Sprites></SpriteSheet>";

        /// <summary>
        /// Handed to TestScene.End in Dispose, which closes the scene this constructor opened.
        /// </summary>
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly string _resources;
        /// <summary>
        /// Dispose puts this writer back with Console.SetOut; Run searches _log for logged
        /// exceptions.
        /// </summary>
        readonly TextWriter _savedOut = Console.Out;
        readonly StringWriter _log = new StringWriter();
        /// <summary>
        /// Shared by every test: the stage sequence shows between levels and the end screen when a
        /// game is over.
        /// </summary>
        readonly StageSequence _stage;
        readonly EndScreen _end;

        public MiniGamesFireCannonTests()
        {
            // Files written to this folder load by name without extension, so "Sheet.xml" below is
            // loaded as Resources.Load("Sheet").
            _resources = StartScene("MiniGamesFireCannonTests", _log);
            // The names match the ResourcesPath values "sky" and "road" and the level BgPath
            // "house" that the games load.
            foreach (string png in new[] { "sky", "road", "house" })
                File.WriteAllBytes(Path.Combine(_resources, png + ".png"), new Texture2D(64, 64).EncodeToPNG());
            File.WriteAllText(Path.Combine(_resources, "Sheet.xml"), Sheet);
            // The atlas must be loaded before any game is built, because Water looks up the
            // "water" sprite in SpriteDatabase.Current.
            var atlas = ScriptableObject.CreateInstance<SpriteAtlasAsset>();
            atlas.DefinitionFile = Resources.Load<TextAsset>("Sheet");
            // With a 64 by 32 texture each half-width frame comes out 32 by 32 pixels.
            atlas.MainTexture = new Texture2D(64, 32);
            atlas.Materials = new[] { new Material(Shader.Find("Diffuse")) };
            SpriteDatabase.Current.LoadAtlas(atlas);
            MakeMovieHost();

            // Every field is filled while the object is inactive and it is activated last, so it
            // starts with all of them set; the end screen below follows the same order.
            _stage = Inactive<StageSequence>("Stage");
            _stage.TransitionHandle = new GameObject("Transition").transform;
            _stage.LevelWinText = new GameObject("LevelText").AddComponent<TextMesh>();
            _stage.FireworksSound = _stage.gameObject.AddComponent<AudioSource>();
            _stage.Fireworks = new List<PoolReference> { Pool<PooledObject>("Firework") };
            _stage.gameObject.SetActive(true);
            _end = Inactive<EndScreen>("EndScreen");
            _end.Bg = new GameObject("Bg");
            // One AudioSource serves both the score count and the applause.
            _end.ScoreCountSound = _end.ApplauseSound = _end.gameObject.AddComponent<AudioSource>();
            _end.BgQuad = new GameObject("EndBg").AddComponent<SpriteQuad>();
            _end.SkyRes = Textured("EndSky");
            _end.SkyRes.ResourcesPath = "sky";
            _end.SkyBackground = _end.SkyRes.gameObject.AddComponent<RepeatingUVQuad>();
            _end.Bronze = new GameObject("Bronze");
            _end.Silver = new GameObject("Silver");
            _end.Gold = new GameObject("Gold");
            _end.ScoreText = new GameObject("EndScore").AddComponent<TextMesh>();
            _end.gameObject.SetActive(true);
        }

        public void Dispose()
        {
            // The singletons are cleared so that the next test's scene does not pick up this
            // test's app or input hub.
            Console.SetOut(_savedOut);
            MovieApp.Instance = null;
            InputHub.Current = null;
            InputManager.Dispose();
            TestScene.End(_savedResources);
            Directory.Delete(_resources, true);
        }

        // Frames until done holds (at most max); an exception the engine caught and logged fails the test.
        void Run(int max, Func<bool> done = null)
        {
            // The condition is checked before each 0.05 s step, so 200 steps give at most 10 s of
            // game time, and no step runs if it already holds. Reaching max does not fail the test
            // by itself; the assertions that follow must catch a timeout.
            for (int i = 0; i < max && (done == null || !done()); i++) Engine.Step(0.05f);
            Assert.False(_log.ToString().Contains("[Exception]"), _log.ToString());
        }

        static Transform Child(string name, Transform parent, Vector3 local)
        {
            var t = new GameObject(name).transform;
            t.parent = parent;
            t.localPosition = local;
            return t;
        }

        static Animation Clips(GameObject go, params string[] names)
        {
            var animation = go.AddComponent<Animation>();
            // Each name gets an empty clip 0.5 s long.
            foreach (string name in names) animation.AddClip(new AnimationClip { length = 0.5f }, name);
            return animation;
        }

        // Sounds the scene leaves empty.
        static void NoSounds(MiniGame game)
        {
            // Every public field of type AudioReference gets a new, empty reference.
            foreach (var f in game.GetType().GetFields())
                if (f.FieldType == typeof(AudioReference)) f.SetValue(game, new AudioReference());
        }

        // ---- Game4 fire truck ----

        static SpriteAnimated Water(string name, Transform parent, Vector3 local)
        {
            var sprite = Child(name, parent, local).gameObject.AddComponent<SpriteAnimated>();
            // The "water" sprite carries the "spray" animation.
            sprite.SetType(SpriteDatabase.Current.FindSprite("water"));
            return sprite;
        }

        // A house with fire windows at y 100 from x 250 on; the truck comes in from x -600, its beam reaching 400.
        Game4 MakeFireGame(int windows)
        {
            // The truck stays inactive while its components and references are added and is
            // activated only after they are all set.
            var truckGo = new GameObject("Truck");
            truckGo.transform.position = new Vector3(-600, -300, 0);
            var hose = Child("Hose", truckGo.transform, new Vector3(0, 50, 0));
            var beam = Water("Beam", hose, Vector3.zero);
            // The splash sits 400 along the beam, which is how far the water reaches.
            var splash = Water("Splash", beam.transform, new Vector3(0, 400, 0));
            truckGo.SetActive(false);
            var truck = truckGo.AddComponent<Firetruck>();
            truck.Animator = Clips(truckGo, "Take 001");
            truck.Hose = hose;
            truck.WaterBeam = beam;
            truck.WaterSplash = splash;
            truck.Wheels = new List<Wheel>();
            truckGo.SetActive(true);

            var game = Inactive<Game4>("Game4");
            NoSounds(game);
            game.Firetruck = truck;
            var root = new GameObject("House").transform;
            // The loop runs windows + 1 times: MakeFireGame(6) places seven windows at x 150, 250
            // and so on up to 750.
            for (int i = 0; i <= windows; i++) Child("Window" + i, root, new Vector3(150 + 100 * i, 100, 0));
            game.Levels = new List<Game4Level> { new Game4Level { BgPath = "house", Root = root } };
            game.LevelOrder = new List<int> { 0 };
            game.LevelsRoot = new GameObject("Levels").transform;
            game.BgQuad = Textured("Bg");
            game.BgQuad.gameObject.AddComponent<SpriteQuad>();
            game.RoadRes = Textured("Road");
            game.RoadRes.ResourcesPath = "road";
            game.RoadRes.gameObject.AddComponent<RepeatingUVQuad>();
            game.SkyRes = Textured("Sky");
            game.SkyRes.ResourcesPath = "sky";
            game.SkyBackground = game.SkyRes.gameObject.AddComponent<RepeatingUVQuad>();
            // Each Fire in the pool gets a ParticleEmitter.
            game.FirePool = Pool<Fire>("Fire", f => f.gameObject.AddComponent<ParticleEmitter>());
            game.FirePutoutEffect = Pool<PooledObject>("Steam");
            game.ScoreText = new GameObject("Score").AddComponent<TextMesh>();
            game.FireMeter = new GameObject("FireMeter").AddComponent<SpriteQuad>();
            game.GoalMeter = new GameObject("GoalMeter").AddComponent<SpriteQuad>();
            game.HoseSource = game.gameObject.AddComponent<AudioSource>();
            game.SirenSource = game.gameObject.AddComponent<AudioSource>();
            game.gameObject.SetActive(true);
            // Taps reach the game through the app's input hub.
            var hub = Inactive<InputHub>("InputHub");
            // The hub passes input on to the object set as AppHandle, here the game.
            hub.AppHandle = game.gameObject;
            hub.gameObject.SetActive(true);
            Start(game);
            return game;
        }

        /// <summary>
        /// Pools keep inactive objects as well, so the objects are filtered by Active before they
        /// are counted.
        /// </summary>
        static List<PooledObject> ActiveIn(PoolReference pool)
        {
            var active = new List<PooledObject>();
            foreach (PooledObject o in pool.PoolHandle.GetAllObjects())
                if (o.Active) active.Add(o);
            return active;
        }

        [Fact]
        public void Game4_TheTruckDrivesInAndItsWaterPutsOutTheFiresOfALevel()
        {
            var game = MakeFireGame(1);
            // The truck has stopped once a fire shows, and it must have driven about 800 from x
            // -600.
            Run(200, () => ActiveIn(game.FirePool).Count > 0);
            var fire = ActiveIn(game.FirePool)[0];
            Assert.InRange(game.Firetruck.Position3.x, 190f, 220f);

            // The player holds the pointer on the fire: the hose turns to it and the water puts it out.
            Input.SetMousePosition(Screen2(fire.Position3));
            Input.SetMouseButton(0, true);
            Run(60, () => !fire.Active);
            Assert.Equal("1", game.ScoreText.text);
            // A single active steam effect means the fire that went out produced one.
            Assert.Single(ActiveIn(game.FirePutoutEffect));

            // Held on, the window's next fires go out too; the tenth wins the level and the truck
            // drives off before the next level is shown.
            Run(1000, () => _stage.Active);
            Assert.Equal("10", game.ScoreText.text);
            Assert.Equal("Level 2", _stage.LevelWinText.text);
            Assert.True(game.Firetruck.Position3.x < -980f);
        }

        [Fact]
        public void Game4_WithNoWaterTheFifthFireEndsTheGame()
        {
            // No input is given, so fires pile up until the game ends; six windows give room for
            // them.
            var game = MakeFireGame(6);
            Run(400, () => _end.Active);
            Assert.True(_end.Active);
            Assert.Equal(Game4.MaxFires, ActiveIn(game.FirePool).Count);
            // The game has disabled itself once it ended.
            Assert.False(game.enabled);
        }

        // ---- Game7 cannon ----

        // The cannon at (-300, -150): its rod rests 100 along the barrel, the puller 60 behind it.
        Game7 MakeCannon(int lives)
        {
            var game = Inactive<Game7>("Game7");
            NoSounds(game);
            // The floor the tests expect the bird to rest on is at y -260, the same height as this
            // spawn point.
            game.SharedBase = MakeScrolling(_resources);
            game.SharedBase.SpawnPosition = game.ObstacleSpawnPosition = new Vector3(1200, -260, 0);
            game.Objs = new GameObject("Objs");
            // The number of LifeObjects is the number of shots; a shot deactivates the last one
            // still active.
            game.LifeObjects = new GameObject[lives];
            for (int i = 0; i < lives; i++) game.LifeObjects[i] = new GameObject("Life" + i);
            game.CanonRoot = new GameObject("Canon").transform;
            game.CanonRoot.position = new Vector3(-300, -150, 0);
            game.CanonAnimator = Clips(game.CanonRoot.gameObject, "Take 001");
            game.CanonAim = Child("Aim", game.CanonRoot, Vector3.zero);
            // The rod hangs under Aim, so it turns with the aim; the puller hangs under the root
            // and does not.
            game.CanonRod = Child("Rod", game.CanonAim, new Vector3(100, 0, 0));
            game.CanonPuller = Child("Puller", game.CanonRoot, new Vector3(-60, 0, 0));
            game.CanonShake = Child("Shake", game.CanonRoot, Vector3.zero);
            // The bird hangs on this anchor while the cannon aims; tests treat the bird under
            // game.transform as fired and under the anchor as still loaded.
            game.CanonCrowAnchor = Child("Anchor", game.CanonAim, Vector3.zero);
            game.CrowHead = new GameObject("Head").AddComponent<SpriteAnimatedEdit>();
            game.CrowRoot = new GameObject("Crow").transform;
            game.CrowAnimator = Clips(game.CrowRoot.gameObject, "crow_fly", "crow_crash", "crow_flax");
            game.CameraMan = new GameObject("CameraMan").transform;
            game.SmokeEffect = Particles("Smoke");
            game.SmokeTrail = new GameObject("Trail").AddComponent<ParticleEmitter>();
            game.TrampolinePool = Pool<Trampoline>("Trampoline", t => t.gameObject.AddComponent<Rapid.Sprites.Sprite>());
            game.ObstacleTypes = new List<PooledObject> { Prefab<Game5Obstacle>(Pool<Game5Obstacle>("Rock", o => o.gameObject.AddComponent<Rapid.Sprites.Sprite>())) };
            game.UiSprites = new List<SpriteEdit>();
            game.DistanceText = new GameObject("Distance").AddComponent<TextMesh>();
            game.Arrow = new GameObject("Arrow").transform;
            game.DragSource = game.gameObject.AddComponent<AudioSource>();
            game.gameObject.SetActive(true);
            Start(game);
            return game;
        }

        // Grabs the puller, drags it by the offset and lets go.
        void Pull(Game7 game, Vector3 by)
        {
            // The pointer is created on the puller, so the game must accept it.
            var pointer = Pointer(game.CanonPuller.position);
            Assert.True(game.AssignPointer(pointer));
            pointer.ScreenPosition = Screen2(game.CanonPuller.position + by);
            // Each change gets its own step, so the game reads the drag before it sees the
            // pointer's state change.
            Run(1);
            pointer.State = ActionState.Start;
            Run(1);
        }

        [Fact]
        public void Game7_APulledCannonLaunchesTheBirdWhichBouncesToAStopAndScoresItsDistance()
        {
            var game = MakeCannon(5);
            // Pulled back and a little down: fired up-right at full power.
            Pull(game, new Vector3(-100, -30, 0));
            // The bird's height just after the shot is the baseline for its peak.
            float top = game.CrowRoot.position.y;
            // The bird counts as launched once it is moved under the game's transform.
            Run(30, () => game.CrowRoot.parent == game.transform);
            // With five lives, one shot turns off LifeObjects[4] and leaves [3] on, so lives are
            // used from the end.
            Assert.False(game.LifeObjects[4].activeSelf);
            Assert.True(game.LifeObjects[3].activeSelf);
            // The rebound starts at floor height and only counts heights after the first floor
            // touch.
            float peak = top, rebound = -260;
            bool floored = false, trampolined = false;
            Run(1000, () =>
            {
                float y = game.CrowRoot.position.y;
                peak = Math.Max(peak, y);
                // The 0.1 margin allows for float error at the floor, which is at -260.
                floored |= y <= -259.9f;
                if (floored) rebound = Math.Max(rebound, y);
                trampolined |= ActiveIn(game.TrampolinePool).Exists(t => ((Trampoline)t).Bounced);
                return _stage.Active;
            });
            Assert.True(peak > top + 50);
            // It came down hard (smoke), bounced up off the floor and off a trampoline it met, and
            // along the floor until it stopped.
            Assert.True(rebound > -200);
            Assert.True(trampolined);
            Assert.True(Emitted(game.SmokeEffect) > 0);
            // Compared to three decimal places.
            Assert.Equal(-260f, game.CrowRoot.position.y, 3);
            Assert.True(int.Parse(game.DistanceText.text) > 20);
            // After the first level the stage text shows the shot's distance as the score.
            Assert.Equal("Level 1\nScore " + game.DistanceText.text, _stage.LevelWinText.text);
        }

        [Theory]
        // grabbed and let go unmoved; pulled 8 of the rod's 100
        [InlineData(0)]
        [InlineData(-8)]
        public void Game7_APullOfATenthOrLessFiresNothingAndATapOffThePullerIsNotTaken(float pull)
        {
            var game = MakeCannon(5);
            // A tap 55 above the puller is refused.
            Assert.False(game.AssignPointer(Pointer(game.CanonPuller.position + new Vector3(0, 55, 0))));
            // Pulls of 0 and -8 stay at or under 10, a tenth of the rod's 100.
            Pull(game, new Vector3(pull, 0, 0));
            Run(20);
            // The bird still hangs on the anchor and no life is used, so nothing fired.
            Assert.Same(game.CanonCrowAnchor, game.CrowRoot.parent);
            Assert.True(game.LifeObjects[4].activeSelf);
            // Still aiming: a full pull fires.
            Pull(game, new Vector3(-100, 0, 0));
            Run(30);
            Assert.False(game.LifeObjects[4].activeSelf);
        }

        [Fact]
        public void Game7_TheLastShotEndsTheGameScoringTheMeanDistance()
        {
            // Two lives means two shots, and the second one ends the game.
            var game = MakeCannon(2);
            Pull(game, new Vector3(-60, -60, 0));
            Run(1000, () => _stage.Active);
            int first = int.Parse(game.DistanceText.text);
            // The stage screen reloads the cannon and hands back.
            Run(200, () => !_stage.Active);
            Assert.Equal("0", game.DistanceText.text);
            Assert.Same(game.CanonCrowAnchor, game.CrowRoot.parent);

            Pull(game, new Vector3(-100, -30, 0));
            Run(1000, () => _end.Active);
            // The mean rounds up: shots of 31 and 46 give 38.5, so 39.
            int mean = (int)Math.Ceiling((first + int.Parse(game.DistanceText.text)) / 2f);
            // This fails if the second shot scored the same as the first or one less, so a passing
            // test shows a mean that differs from the first shot alone.
            Assert.NotEqual(first, mean);
            // The end screen counts up to it.
            Run(400);
            Assert.Equal(mean.ToString("000"), _end.ScoreText.text);
        }
    }
}
