/*
 * Exercises the toddler garage app's builder and paint game. The garage tests build an inactive
 * GarageScreen and a two-car Garage asset by hand, drive the screen's private SetGarage,
 * ChangePart, SetInterior, SaveParts and LoadParts by reflection, and read the car back as a part
 * list and from PlayerPrefs under one key. A locked app is checked for which garages it opens. The
 * paint tests write a 64 x 64 outline into a temporary resources folder, lay out a 128 x 128
 * canvas of four pooled 64 x 64 tiles, tap it and read the tile pixels back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rapid.Collections;
using Rapid.Input;
using Rapid.Unity;
using Rapid.Sprites;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.ToddlerGarage;
using GuiButton = Rapid.Unity.Gui.Button;
using Sprite = Rapid.Sprites.Sprite;

namespace Game.Tests
{
    // Toddler garage app (002 ToddlerGarage/): the garage builder keeps a built car in PlayerPrefs, the paint
    // game fills a region of its outline picture.
    public class AppsToddlerGarageTests : IDisposable
    {
        /// <summary>
        /// The PlayerPrefs key the garage saves under; the constructor and Dispose wipe all prefs,
        /// so no save leaks between tests.
        /// </summary>
        const string PrefId = "Garage.Test";

        public AppsToddlerGarageTests()
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            SpriteDatabase.Current = new SpriteDatabase();
        }

        public void Dispose()
        {
            // Clears the shared singletons some tests install, so the next test starts with none.
            PlayerPrefs.DeleteAll();
            SpriteDatabase.Current = null;
            Rapid.Unity.Localization.LanguageDatabase.Current = null;
            Engine.Reset();
        }

        // The scene's garage screen: the roots the builder fills and the driving UI it links the interior to.
        static GarageScreen NewScreen()
        {
            // The screen's object stays inactive for the whole test, so its Awake never runs and
            // the tests call its private methods directly.
            var obj = new GameObject("GarageScreen");
            obj.SetActive(false);
            var screen = obj.AddComponent<GarageScreen>();
            screen.GarageBuilderRoot = new GameObject("Builder");
            screen.CarRoot = new GameObject("CarRoot").transform;
            screen.InteriorRoot = new GameObject("InteriorRoot").transform;

            // The driving UI and its driver are built inactive; the screen only needs to hold
            // references to them.
            var uiObj = new GameObject("DrivingUi");
            uiObj.SetActive(false);
            var ui = uiObj.AddComponent<DrivingUi>();
            var driverObj = new GameObject("Driver");
            driverObj.SetActive(false);
            ui.Handle = driverObj.AddComponent<DrivingGame>();
            ui.HornSound = uiObj.AddComponent<AudioSource>();
            ui.SpecialAudio = uiObj.AddComponent<AudioSource>();
            ui.EnginesAudio = uiObj.AddComponent<AudioSource>();
            ui.EnginesTurboAudio = uiObj.AddComponent<AudioSource>();
            screen.DrivingUi = ui;

            // The interior button keeps a child named icon that carries a Sprite, and the car
            // button has a Sprite of its own.
            var interiorButton = new GameObject("InteriorButton");
            screen.InteriorButton = interiorButton.AddComponent<GuiButton>();
            var icon = new GameObject("icon");
            icon.transform.parent = interiorButton.transform;
            icon.AddComponent<Sprite>();
            screen.CarButtonSprite = new GameObject("CarIcon").AddComponent<Sprite>();
            return screen;
        }

        static CarPart NewPart(CarPartId id, float x)
        {
            // A prefab: awoken once, then kept inactive out of the scene's way.
            var obj = new GameObject(id + "_" + x);
            var part = obj.AddComponent<CarPart>();
            obj.SetActive(false);
            part.Id = id;
            // x marks where the part sits on the car: fronts at 3, backs at -3, the main wheels at
            // -2 and the extra wheel at 2.
            obj.transform.position = new Vector3(x, 0, 0);
            return part;
        }

        static CarPartCollection NewCollection(CarPartId id, params CarPart[] variations)
        {
            // Each variation is one car's version of the part, indexed by car; this builder has
            // two entries in UiScales and no icon names.
            return new CarPartCollection
            {
                Id = id,
                Variations = new List<CarPart>(variations),
                ExtraVariations = new List<CarPartVariations>(),
                UiScales = new List<float> { 0.5f, 0.5f },
                IconSprites = new List<string>(),
            };
        }

        static GameObject NewInterior(string name)
        {
            // Each interior holds a child named SteeringWheel.
            var interior = new GameObject(name);
            new GameObject("SteeringWheel").transform.parent = interior.transform;
            return interior;
        }

        // Two cars: a front, a back and a pair of wheels each (the second wheel as the extra position).
        static Garage NewGarage()
        {
            // The asset is shared by every screen that loads it; the save test reads
            // InteriorInstances from it after a second screen has loaded.
            var garage = ScriptableObject.CreateInstance<Garage>();
            garage.PrefId = PrefId;
            garage.GarageBg = new GameObject("Background");
            // Both cars' main wheel sits at -2; each car also gets one extra variation at 2, the
            // second wheel, which Build reports as position 1.
            var wheels = NewCollection(CarPartId.Wheels, NewPart(CarPartId.Wheels, -2), NewPart(CarPartId.Wheels, -2));
            for (int car = 0; car < 2; car++)
                wheels.ExtraVariations.Add(new CarPartVariations { Variations = new List<CarPart> { NewPart(CarPartId.Wheels, 2) } });
            garage.Parts = new List<CarPartCollection>
            {
                NewCollection(CarPartId.Front, NewPart(CarPartId.Front, 3), NewPart(CarPartId.Front, 3)),
                NewCollection(CarPartId.Back, NewPart(CarPartId.Back, -3), NewPart(CarPartId.Back, -3)),
                wheels,
            };
            garage.Interiors = new[] { NewInterior("Cabin"), NewInterior("Cockpit") };
            garage.InteriorIcons = new string[0];
            garage.SpriteAtlases = new string[0];
            garage.InteriorSpriteAtlases = new string[0];
            return garage;
        }

        static object Call(GarageScreen screen, string method, params object[] args)
        {
            // Invokes a non-public instance method of GarageScreen by name. A renamed method makes
            // GetMethod return null and the call throw, and the arguments must match the parameter
            // types, such as a CarPartId and two ints for ChangePart.
            return typeof(GarageScreen).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, args);
        }

        static string Build(GarageScreen screen)
        {
            var parts = new List<string>();
            // One Id:CarIndex:PositionIndex entry per active part, in _activeParts order. A
            // single-slot part shows position -1 and the wheels show 0 and 1, so the default car
            // reads Front:0:-1 Back:0:-1 Wheels:0:0 Wheels:0:1.
            foreach (CarPart p in screen._activeParts) parts.Add(p.Id + ":" + p.CarIndex + ":" + p.PositionIndex);
            return string.Join(" ", parts);
        }

        [Fact]
        public void BuiltCar_IsSavedToPlayerPrefs_AndLoadedBackIntoTheGarage()
        {
            Garage garage = NewGarage();
            GarageScreen builder = NewScreen();
            // SetGarage builds car 0 with every part in its slot and fills CarRoot.
            Call(builder, "SetGarage", garage);
            Assert.Equal("Front:0:-1 Back:0:-1 Wheels:0:0 Wheels:0:1", Build(builder));
            Assert.False(builder.CarRoot.childCount == 0);

            // The child puts the second car's front and wheels on and picks the second interior.
            Call(builder, "ChangePart", CarPartId.Front, 1, -1);
            // ChangePart takes the part, the car index and the position, so each wheel position
            // needs its own call.
            Call(builder, "ChangePart", CarPartId.Wheels, 1, 0);
            Call(builder, "ChangePart", CarPartId.Wheels, 1, 1);
            Call(builder, "SetInterior", 1);
            Call(builder, "SaveParts");
            // The exact stored text is pinned, so any change to the save format fails this test.
            Assert.Equal("1;1;2;0;3;1;0;3;1;1;1;", PlayerPrefs.GetString(PrefId));

            // Next visit: a new screen loads the same garage and finds the saved car.
            GarageScreen next = NewScreen();
            // A second screen with the same asset stands for the next visit; only PlayerPrefs
            // carries the car across.
            Call(next, "SetGarage", garage);
            Assert.True((bool)Call(next, "LoadParts"));
            Assert.Equal("Front:1:-1 Back:0:-1 Wheels:1:0 Wheels:1:1", Build(next));
            // The saved interior 1 is moved under the new screen's InteriorRoot and shown, while
            // interior 0 is hidden.
            Assert.Same(garage.InteriorInstances[1].transform.parent, next.InteriorRoot);
            Assert.True(garage.InteriorInstances[1].activeSelf);
            Assert.False(garage.InteriorInstances[0].activeSelf);
        }

        [Fact]
        public void NoSave_LeavesTheFirstCar()
        {
            GarageScreen screen = NewScreen();
            Call(screen, "SetGarage", NewGarage());
            // With no key, LoadParts returns false and the car SetGarage built stays as it was.
            Assert.False((bool)Call(screen, "LoadParts"));
            Assert.Equal("Front:0:-1 Back:0:-1 Wheels:0:0 Wheels:0:1", Build(screen));
        }

        [Fact]
        public void ASaveNamingAPartTheGarageLacks_IsDeleted()
        {
            // Part id 4 (COUNT) has no slot on the car.
            PlayerPrefs.SetString(PrefId, "4;1;2;0;3;0;0;3;0;1;0;");
            // LoadParts rejects this save, returns false and deletes the key, so the same save is
            // not read again.
            GarageScreen screen = NewScreen();
            Call(screen, "SetGarage", NewGarage());
            Assert.False((bool)Call(screen, "LoadParts"));
            Assert.False(PlayerPrefs.HasKey(PrefId));
        }

        [Fact]
        public void LockedApp_OpensOnlyTheFreeGarage()
        {
            // A language database is present for the popup's text.
            new GameObject("Language").AddComponent<Rapid.Unity.Localization.LanguageDatabase>();
            var popupObj = new GameObject("ErrorPopup");
            popupObj.SetActive(false);
            // The error popup is set up inactive, then switched on.
            var popup = popupObj.AddComponent<PopupDialog>();
            popup.IsError = true;
            popup.Text = new GameObject("Text").AddComponent<TextMesh>();
            popup.Animator = popupObj.AddComponent<Rapid.Unity.EaseAnimator2>();
            popupObj.SetActive(true);
            // A fresh app has no purchase, so it starts locked.
            var app = new GameObject("App").AddComponent<ToddlerGarageApp>();
            GarageScreen screen = NewScreen();
            screen.LoadingFader = new GameObject("Fader").AddComponent<Rapid.Unity.Behaviours.ColorTweener>();
            var doors = new GameObject("Doors").transform;
            new GameObject("inner").AddComponent<Rapid.Unity.EaseAnimator2>().transform.parent = doors;
            var button = new GameObject("button_car_mcqueen").AddComponent<GuiButton>();
            button.transform.parent = doors;

            Assert.False(ToddlerGarageApp.IsPurchased);
            Assert.True(app.Locked);
            // The same button is passed both times, so only the garage name decides. The first
            // name is refused: the error popup shows, the app stays on the main menu and the
            // screen stays on garage select.
            screen.OpenGarage("button_car_mcqueen", button);
            Assert.True(popupObj.activeSelf);
            Assert.Equal(ToddlerGarageApp.AppScreen.MainMenu, app.CurrentScreen);
            Assert.Equal(GarageScreen.State.GarageSelect, screen.CurrentState);

            // The other name opens even while the app is locked: the app moves to the garage
            // screen and the screen starts loading.
            screen.OpenGarage("button_car_paulie", button);
            Assert.Equal(ToddlerGarageApp.AppScreen.Garage, app.CurrentScreen);
            Assert.Equal(GarageScreen.State.LoadGarage, screen.CurrentState);
        }

        [Fact]
        public void PaintBucket_FillsTheTappedRegionOfThePicture_UpToItsOutline()
        {
            // A tap left of the line fills the left half of the picture red, up to column 63 just
            // before the line; the right half stays white.
            WithPaintGame(paint =>
            {
                // Canvas pixel = world position; the picture sits at (32,32)-(96,96), its line at x 64.
                Assert.True(Tap(paint, 40, 64));

                Assert.Equal((Color32)Color.red, CanvasPixel(paint, 40, 64));
                Assert.Equal((Color32)Color.red, CanvasPixel(paint, 63, 90));
                Assert.Equal((Color32)Color.white, CanvasPixel(paint, 70, 64));
                Assert.Equal((Color32)Color.white, CanvasPixel(paint, 95, 33));
                // The filled region touches the picture's edge, so the margin round the picture is painted too.
                Assert.Equal((Color32)Color.red, CanvasPixel(paint, 10, 10));
                Assert.Equal((Color32)Color.red, CanvasPixel(paint, 120, 64));
            });
        }

        [Theory]
        // on the outline itself
        [InlineData(64, 64)]
        // at the canvas's far corner
        [InlineData(128, 20)]
        public void PaintBucket_OnTheOutlineOrOffTheCanvas_PaintsNothing(int x, int y)
        {
            WithPaintGame(paint =>
            {
                // The tap's result is ignored; what is checked is that no pixel on either side of
                // the line or in the margin changed colour.
                Tap(paint, x, y);
                foreach (var p in new[] { new Vector2(40, 64), new Vector2(70, 64), new Vector2(10, 10) })
                    Assert.Equal((Color32)Color.white, CanvasPixel(paint, (int)p.x, (int)p.y));
            });
        }

        // Runs body on a loaded paint game in bucket mode with red picked, its outline picture (64 x 64,
        // see-through, split by an opaque line at x 32) served from a resources folder of the test's own.
        static void WithPaintGame(Action<ToddlerPaint> body)
        {
            // A folder unique to this run under the system temp path, holding the paintings
            // subfolder the game loads from.
            string resources = Path.Combine(Path.GetTempPath(), "h002c_paint_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(resources, "paintings"));
            var outline = new Texture2D(64, 64);
            var pixels = new Color32[64 * 64];
            // Color32 defaults to all zeros, so each pixel starts see-through; column 32 of each
            // row (index y * 64 + 32) then becomes opaque black, the line.
            for (int y = 0; y < 64; y++) pixels[y * 64 + 32] = new Color32(0, 0, 0, 255);
            outline.SetPixels32(pixels);
            // Saved as PNG bytes, with a file name that starts with the set's resource path, car.
            File.WriteAllBytes(Path.Combine(resources, "paintings", "car_outline.bytes"), outline.EncodeToPNG());
            // The previous value is kept so that finally can restore it.
            string oldResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", resources);
            try
            {
                ToddlerPaint paint = NewPaintGame();
                // LoadGame and then ResetGame, so the outline is loaded and the canvas laid out
                // before any tap.
                paint.LoadGame();
                paint.ResetGame();
                // Clicking a button named color_red that carries a red ColorAttachement picks red.
                var red = new GameObject("color_red").AddComponent<GuiButton>();
                red.gameObject.AddComponent<ColorAttachement>().Color = Color.red;
                paint.OnClick(red, default(Rapid.Unity.Gui.WorldPointer));
                body(paint);
            }
            finally
            {
                // Restores the environment, deletes the folder and drops the resource and pool
                // singletons, so none of them reaches later tests.
                Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", oldResources);
                Directory.Delete(resources, true);
                ResourceDatabase.Current = null;
                PoolCollector.Current = null;
            }
        }

        static bool Tap(ToddlerPaint paint, float x, float y)
        {
            // A pointer at a world point; AssignPointer's result tells whether the paint game took
            // it.
            var pointer = new InputPointer();
            pointer.Assign(new Vector2(x, y));
            return paint.AssignPointer(pointer);
        }

        // The paint game's scene: a 128 x 128 canvas at the origin with one world unit a pixel, its canvas
        // tiles from a pool, and the "car" outline set.
        static ToddlerPaint NewPaintGame()
        {
            var camObj = new GameObject("VectorCamera");
            var cam = camObj.AddComponent<Camera>();
            cam.orthographic = true;
            // A half height of 384 with the camera at y 384 puts the view's bottom edge at y 0 and
            // its top at 768, at a scale of 1.
            cam.orthographicSize = 384;
            camObj.transform.position = new Vector3(512, 384, -10);
            SpriteDatabase.Current.SetCameras(new List<SpriteCameraSetting> { new SpriteCameraSetting(1f, cam) }, new[] { cam });
            ResourceDatabase.Current = new ResourceDatabase();
            PoolCollector.Current = new PoolCollector();
            var quadPrefab = new GameObject("CanvasQuad");
            quadPrefab.AddComponent<SpriteQuad>();
            quadPrefab.AddComponent<PooledObject>();
            quadPrefab.SetActive(false);
            // The canvas tiles come from this pool of CanvasQuad copies; the 128 x 128 canvas
            // takes four 64 x 64 tiles.
            PoolCollector.Current.Add(new Pool(quadPrefab, 0, 4, false, false, false, "Generic", false, false), null);
            // An app instance is present alongside the paint game.
            new GameObject("App").AddComponent<ToddlerGarageApp>();

            var obj = new GameObject("PaintGame");
            obj.SetActive(false);
            var paint = obj.AddComponent<ToddlerPaint>();
            // The paint game finds its pool by this Id.
            paint.QuadPool.Id = "CanvasQuad";
            // Canvas and canvas area both span 0..128, with the frame centred on (64,64), so the
            // 64 x 64 outline covers 32..96 and its line column 32 lands at x 64.
            paint.CanvasMin = NewPoint(0, 0);
            paint.CanvasMax = NewPoint(128, 128);
            paint.CanvasAreaMin = NewPoint(0, 0);
            paint.CanvasAreaMax = NewPoint(128, 128);
            paint.FrameCenter = NewPoint(64, 64);
            paint.TopQuad = new GameObject("Outline").AddComponent<SpriteQuad>();
            paint.BrushTextures = new[] { new Texture2D(8, 8), new Texture2D(16, 16) };
            paint.Sets = new List<PaintFillSet> { new PaintFillSet { ResourcePath = "car", UseColorMap = false } };
            // Activated only once every field is set.
            obj.SetActive(true);
            return paint;
        }

        static Transform NewPoint(float x, float y)
        {
            var t = new GameObject("Point").transform;
            t.position = new Vector3(x, y, 0);
            return t;
        }

        // The colour shown at a canvas pixel: read from the tile texture on the quad that covers it.
        static Color32 CanvasPixel(ToddlerPaint paint, int x, int y)
        {
            // Tiles are 64 pixels square, two per row, and are read as CanvasMin's children in row
            // order, bottom row first. For example (70,64) gives child (64/64)*2 + 70/64 = 3 and
            // local pixel (6,0), which is element 0*64 + 6 = 6.
            int tilesX = 128 / 64;
            Transform quad = paint.CanvasMin.GetChild((y / 64) * tilesX + x / 64);
            var tile = (Texture2D)quad.GetComponent<Renderer>().material.mainTexture;
            return tile.GetPixels32()[(y % 64) * 64 + x % 64];
        }
    }
}
