/*
 * Builds scenes for the toddler garage's driving game, its star score screen and the movie app's
 * menu carousel, then steps frames and checks what they show. The constructor sets up the test
 * scene, billing state, the language database and the card sprite sheet in a per-class resources
 * folder. Dispose tears these down in reverse and deletes that folder. The builder helpers create
 * GameObjects inactive, fill their fields and activate them last, so the components wake with
 * their setup complete. Frames advance through TestScene's Run, and input arrives as InputPointer
 * objects handed to AssignPointer. Pools, particle counts and world-to-screen points come from
 * MiniGamesATests' helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.Movies;
using ZalteVio.ToddlerGarage;
using GuiButton = Rapid.Unity.Gui.Button;
using Sprite = Rapid.Sprites.Sprite;

namespace Game.Tests
{
    using static TestScene;

    // The toddler garage's driving game and star score screen, and the movie app's menu carousel, on scenes
    // built as the apps' would be.
    public class DrivingAndMenuTests : IDisposable
    {
        /// <summary>
        /// Captured at construction so End can put the resources variable back in Dispose, and
        /// later tests don't read this class's folder.
        /// </summary>
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        /// <summary>
        /// A copy of the card resources for this class only; Dispose deletes it recursively.
        /// </summary>
        readonly string _resources = AppsBookTests.CardsResources("DrivingAndMenuTests");

        public DrivingAndMenuTests()
        {
            // Order matters: the scene is begun before any object is made, and Dispose undoes each
            // step in reverse.
            Begin();
            GoogleIAB.Reset();
            AppScene.MakeLanguage();
            // The sprites "car" and "truck" (sheet "Cards") serve as the road's props.
            AppsBookTests.CardsScene(_resources);
            // At z = -10 the camera sits in front of everything at z = 0, which Screen2 relies on
            // to map taps onto world points.
            Camera.main.transform.position = new Vector3(0, 0, -10);
        }

        public void Dispose()
        {
            GoogleIAB.Reset();
            CameraManager.Dispose();
            // -1 sets every bit of the layer mask, so every layer is hit again for the next test
            // whatever a test left it at.
            Control.HitMask = -1;
            End(_savedResources);
            // Deleted last, after End has restored the resources variable that pointed here.
            Directory.Delete(_resources, true);
        }

        /// <summary>
        /// Sets position after parent, and position is world space, so the marker lands at the
        /// given world point whatever the parent's transform.
        /// </summary>
        static Transform At(string name, Vector3 position, Transform parent = null)
        {
            var t = new GameObject(name).transform;
            t.parent = parent;
            t.position = position;
            return t;
        }

        /// <summary>
        /// Both end markers are parented to the level, so the spawn line moves with the level
        /// object.
        /// </summary>
        static SpawnLine Line(Transform level, Vector3 from, Vector3 to)
        {
            return new SpawnLine { Point1 = At("P1", from, level), Point2 = At("P2", to, level) };
        }

        // ---- Driving ----

        // The level prefab: a drum road of radius 20 about the X axis, props along its sides, stars 30 degrees
        // ahead of its top, where the driver's camera looks.
        static void MakeLevel(string path)
        {
            // Built inactive and registered under a resource path, so it acts as a prefab template
            // rather than a live level.
            var level = new GameObject("Level");
            level.SetActive(false);
            var driver = level.AddComponent<DriverLevel>();
            driver.Road = new GameObject("Road").AddComponent<CylinderWorld>();
            driver.Road.transform.parent = level.transform;
            driver.Road.Radius = 20;
            driver.SpriteAtlas = "Cards";
            driver.SpawnsBirds = driver.SpawnsPuddles = false;
            // The mud splash pool uses the "Prop" id that MakeDrivingGame registers.
            driver.MudSplashPool.Id = "Prop";
            // Props spawn on the left (x = -6) over a short arc: sqrt(18² + 8²) ≈ 19.7 and
            // sqrt(18² + 12²) ≈ 21.6, both near the radius-20 surface.
            driver.SpawnLines.Add(Line(level.transform, new Vector3(-6, 18, 8), new Vector3(-6, 18, 12)));
            // A single point, since both ends are equal: 20·cos 30° ≈ 17.32 and 20·sin 30° = 10,
            // so the point lies on the road surface 30 degrees from the top.
            driver.ItemSpawnLines.Add(Line(level.transform, new Vector3(0, 17.32f, 10), new Vector3(0, 17.32f, 10)));
            Resources.Add(path, level);
            Resources.Add("DriverLevels/DriverStart", new GameObject("Start"));
            Resources.Add("DriverLevels/DriverGoal", new GameObject("Goal"));
        }

        static DrivingGame MakeDrivingGame()
        {
            MakeLevel("DriverLevels/Test");
            // The prop prefab gets a Sprite so spawned props can show atlas frames; its id is
            // copied into every scene pool below.
            PoolReference props = MiniGamesATests.Pool<PooledObject>("Prop", p => p.gameObject.AddComponent<Sprite>());
            MiniGamesATests.Pool<StarPickup>("Star", s => s.Particles = s.gameObject.AddComponent<ParticleEmitter>());

            var uiObj = new GameObject("DrivingUi");
            uiObj.SetActive(false);
            var ui = uiObj.AddComponent<DrivingUi>();
            ui.InteriorAnimator = uiObj.AddComponent<EaseAnimator2>();
            ui.InteriorAnchor = At("Interior", Vector3.zero);
            ui.QuitButton = new GameObject("Quit");
            ui.SpeedFast = new GameObject("Fast");
            ui.SpeedFast.SetActive(false);
            ui.SpeedSlow = new GameObject("Slow");
            ui.EnginesAudio = uiObj.AddComponent<AudioSource>();
            ui.EnginesTurboAudio = uiObj.AddComponent<AudioSource>();

            var obj = new GameObject("Driver");
            obj.SetActive(false);
            var game = obj.AddComponent<DrivingGame>();
            // The UI and the game reference each other: ui.Handle points to the game and game.Ui
            // to the UI.
            ui.Handle = game;
            game.Ui = ui;
            // The only level path, the same one MakeLevel registered the prefab under.
            game.LevelPaths = new[] { "DriverLevels/Test" };
            // The pools the scene holds for props, puddles and birds; this level only places props and stars.
            foreach (PoolReference p in new[] { game.PropPool, game.PropPoolBuoyancy, game.PropPoolCollidable, game.PuddlePool, game.BirdPool, game.BirdShitPool })
                p.Id = props.Id;
            game.StarPool.Id = "Star";
            // The effect the first test counts to tell when a star has been picked up.
            game.StarParticles = MiniGamesATests.Particles("StarFx");
            // The camera sits at (0, 20, -0.8): on top of the radius-20 drum, just behind its
            // highest point.
            game.CameraTransform = At("DriverCamera", new Vector3(0, 20, -0.8f));
            game.Background = At("Background", Vector3.zero);
            game.GarageSprite = new GameObject("Garage").AddComponent<SpriteRenderer>();
            game.TimerTextCounter = new GameObject("Timer").AddComponent<TextMesh>();
            game.ProgressStartAnchor = At("ProgressStart", Vector3.zero);
            // The bar is 100 units long, from x = 0 to x = 100; one of 20 stars is 100 / 20 = 5
            // units of it.
            game.ProgressEndAnchor = At("ProgressEnd", new Vector3(100, 0, 0));
            game.ProgressMarker = At("ProgressMarker", Vector3.zero);
            game.ProgressBarInAnimator = AppScene.MakeAnimator(new GameObject("ProgressBar"));
            // Activated only after every field is set, so the game wakes with all its references.
            obj.SetActive(true);
            return game;
        }

        [Fact]
        public void Driving_TheRoadTurnsUnderTheCar_AndAStarInItsPathIsPickedUp()
        {
            DrivingGame game = MakeDrivingGame();
            game.SetActive(true);
            CylinderWorld road = UnityEngine.Object.FindObjectOfType<CylinderWorld>();
            // Before any frame has run, the timer reads "00".
            Assert.Equal("00", game.TimerTextCounter.text);

            // One frame at a time, for at most 400 frames, stopping at the first particle the star
            // effect emits, which marks a pickup.
            for (int frame = 0; frame < 400 && MiniGamesATests.Emitted(game.StarParticles) == 0; frame++)
                Run(1);
            Assert.True(MiniGamesATests.Emitted(game.StarParticles) > 0);
            // Compared to 3 decimal places: the road turns at the game's normal speed.
            Assert.Equal(game.NormalSpeed, road.CurrentSpeed, 3);
            Assert.NotEqual("00", game.TimerTextCounter.text);
            // One star of the level's 20: the progress marker heads for 1/20 of the bar.
            Run(20);
            // After 20 more frames the marker has moved, but no further than one star's 5-unit
            // share of the bar.
            Assert.InRange(game.ProgressMarker.localPosition.x, 0.1f, 5f);
        }

        [Fact]
        public void Steer_StopsTheWheelAtItsLock_AndHandsBackTheAngleBeyondIt()
        {
            // Left inactive: Steer is called directly, with no frame loop.
            var game = MiniGamesATests.Inactive<DrivingGame>("Driver");
            // SteerToAngle -10 and SteerMax 20: a wheel angle of -190 asks for 19 units, -30 more for 3 (1 fits); 500 the other way ends at the other lock.
            Assert.Equal(0f, game.Steer(-190f), 3);
            Assert.Equal(-20f, game.Steer(-30f), 3);
            Assert.Equal(100f, game.Steer(500f), 3);
        }

        [Theory]
        [InlineData(0.7f, true)]
        [InlineData(0.9f, false)]
        public void BirdDropping_SticksToTheWindscreenOnlyWithin08Sideways(float x, bool sticks)
        {
            var game = MiniGamesATests.Inactive<DrivingGame>("Driver");
            // The camera is moved to x = 1, so the sideways offset below is measured from it.
            game.CameraTransform = At("DriverCamera", new Vector3(1, 20, -0.8f));
            var dropping = MiniGamesATests.Inactive<BirdShit>("Dropping");
            // The dropping sits x units to the side of the camera. The two cases put the cut-off
            // between 0.7 and 0.9.
            dropping.transform.position = new Vector3(1 + x, 21.7f, -10.6f);
            // The return value and the reparenting agree: a dropping that sticks is moved under
            // the camera transform.
            Assert.Equal(sticks, game.ShitDropped(dropping));
            Assert.Equal(sticks, dropping.transform.parent == game.CameraTransform);
        }

        // A dashboard rod (Lever) dragged up and right turns to 45 degrees, then stops seeking and disables itself.
        [Fact]
        public void Lever_TurnsToTheDraggedAngle_ThenDisablesItself()
        {
            var lever = MiniGamesATests.Inactive<Lever>("Rod");
            lever.Tweener = new SimpleTween();
            lever.AutoPlayOnEnable = false;
            lever.LeverHandle = At("Handle", Vector3.zero, lever.transform);
            lever.gameObject.SetActive(true);

            // The direction (1, 1) points 45 degrees up and to the right.
            lever.Drag(new Vector2(1, 1), 10);
            Run(40);

            // Unity reports Euler angles in [0, 360), so 315 is -45 degrees about z; precision 0
            // compares whole degrees.
            Assert.Equal(315f, lever.LeverHandle.localEulerAngles.z, 0);
            Assert.False(lever.enabled);
        }

        // ---- Star score screen ----

        [Fact]
        public void StarScore_SavesTheNewTotal_AndCountsEachLandedStarUpToIt()
        {
            // The stored total before the screen opens.
            PlayerPrefs.SetInt("StarsCollected", 7);
            var obj = new GameObject("StarScore");
            obj.SetActive(false);
            var screen = obj.AddComponent<StarScoreScreen>();
            screen.StarPool = MiniGamesATests.Pool<ScoreStar>("ScoreStar");
            screen.GetStarEffect = MiniGamesATests.Particles("StarFx");
            screen.AnimationCurve = AppScene.MakeAnimator<BezierCurveTweener2>(new GameObject("Curve"));
            screen.CountText = new GameObject("Count").AddComponent<TextMesh>();
            screen.StartAnchor = At("Start", Vector3.zero);
            screen.EndAnchor = At("End", new Vector3(100, 0, 0));
            screen.BankAnim = AppScene.MakeAnimator(new GameObject("Bank"));
            obj.SetActive(true);

            // Show(3) saves 7 + 3 = 10 at once, while the counter starts at the old total,
            // zero-padded to four digits.
            screen.Show(3);
            Assert.Equal(10, PlayerPrefs.GetInt("StarsCollected"));
            Assert.Equal("0007", screen.CountText.text);
            // After 40 frames (2 s at 0.05 s each) stars are still landing; 80 more frames bring
            // the counter to the saved total.
            Run(40);
            Assert.False(screen.IsDone);
            Run(80);
            Assert.Equal("0010", screen.CountText.text);
            Assert.True(MiniGamesATests.Emitted(screen.GetStarEffect) > 0);
            Assert.True(screen.IsDone);
        }

        // ---- Menu carousel ----

        [Fact]
        public void MenuCarousel_SnapsToAnItem_AndOnlyATapOnTheSnappedItemOpensItsScreen()
        {
            // Paired with CameraManager.Dispose in Dispose.
            CameraManager.Initialize();
            var root = new GameObject("MovieApp");
            root.SetActive(false);
            var app = root.AddComponent<MovieApp>();
            var storeGo = new GameObject("Store");
            storeGo.SetActive(false);
            app.Store = storeGo.AddComponent<MovieStore>();
            app.Music = root.AddComponent<AudioSource>();
            app.StoreScreen = new GameObject("StoreScreen");
            app.MainAnimator = AppScene.MakeAnimator(new GameObject("Main"));
            app.SecondAnimator = AppScene.MakeAnimator(new GameObject("Second"));
            app.TopKuliss = new GameObject("Top").AddComponent<SpriteQuad>();
            app.BottomKuliss = new GameObject("Bottom").AddComponent<SpriteQuad>();
            app.ScrollPageLeft = new GameObject("Left").AddComponent<Sprite>();
            app.ScrollPageRight = new GameObject("Right").AddComponent<Sprite>();
            app.ScrollGamePageLeft = new GameObject("GameLeft").AddComponent<Sprite>();
            app.ScrollGamePageRight = new GameObject("GameRight").AddComponent<Sprite>();
            app.AnimatorAnchor = At("AnimatorAnchor", Vector3.zero);
            app.MoviesAnchor = At("MoviesAnchor", Vector3.zero);
            app.GamesAnchor = At("GamesAnchor", Vector3.zero);
            // Both screen anchors start inactive; activeSelf is how the test tells which screen
            // opened.
            app.MoviesAnchor.gameObject.SetActive(false);
            app.GamesAnchor.gameObject.SetActive(false);
            // The carousel: one item a unit apart, upward from the screen's middle.
            app.MainOptions = new GameObject("Options").AddComponent<ScrollList>();
            app.MainOptions.ReciverObject = root;
            app.MainOptions.Snap = true;
            app.MainOptions.ScrollBack = 10f;
            var items = new List<GuiButton>();
            foreach (string name in new[] { "movies", "games", "store", "prizes" })
            {
                var item = new GameObject(name);
                // Each item needs a collider for taps to hit it.
                item.AddComponent<BoxCollider>();
                var button = item.AddComponent<GuiButton>();
                // Items click on release, so a tap opens its screen only when the pointer is let
                // go.
                button.ClickOnRelease = true;
                button.ReciverObject = root;
                app.MainOptions.Add(button);
                items.Add(button);
            }
            root.SetActive(true);
            // A few frames so the carousel lays out its items before the drag.
            Run(4);

            // Dragged down by 1.2 units from the first item, the carousel settles on the second, which bounces.
            var drag = new InputPointer();
            // The drag starts at y = 0.1 and moves down 0.3 per frame for four frames, to y =
            // -1.1: 1.2 units in all.
            drag.ScreenPosition = MiniGamesATests.Screen2(new Vector3(0, 0.1f, 0));
            // True means the app took the pointer for the carousel.
            Assert.True(app.AssignPointer(drag));
            for (int frame = 1; frame <= 4; frame++)
            {
                drag.ScreenPosition = MiniGamesATests.Screen2(new Vector3(0, 0.1f - 0.3f * frame, 0));
                Run(1);
            }
            drag.State = ActionState.Start;
            Run(60);
            // The second item, "games", is snapped and centred at y = 0.
            Assert.Same(items[1], app.MainOptions.SnappedElement);
            Assert.Equal(0f, items[1].transform.position.y, 3);
            // A drag opens no screen.
            Assert.False(app.MoviesAnchor.gameObject.activeSelf);

            // A tap on the item beside it opens nothing; one on the snapped item opens the games screen.
            Tap(app, new Vector3(0, -1, 0));
            // y = -1 is one unit below the snapped item, where "movies" now sits; its screen stays
            // closed.
            Assert.False(app.MoviesAnchor.gameObject.activeSelf);
            Tap(app, Vector3.zero);
            Assert.True(app.GamesAnchor.gameObject.activeSelf);
            // The opened games anchor is moved under AnimatorAnchor.
            Assert.Same(app.AnimatorAnchor, app.GamesAnchor.parent);
        }

        /// <summary>
        /// A fresh pointer pressed at a world point, then set to Start, the same step that ends the
        /// drag above, with two frames to handle it.
        /// </summary>
        static void Tap(MovieApp app, Vector3 world)
        {
            var pointer = new InputPointer();
            pointer.ScreenPosition = MiniGamesATests.Screen2(world);
            app.AssignPointer(pointer);
            pointer.State = ActionState.Start;
            Run(2);
        }
    }
}
