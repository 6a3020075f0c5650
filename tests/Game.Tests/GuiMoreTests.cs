/*
 * Checks GUI controls in a stepped engine: a sprite button's pressed look and click on release,
 * hover tracking from the mouse, a drag threshold, and language-driven fonts and flag sprites.
 * Each test starts with a reset engine, an orthographic camera at z = -10 and a GuiReceiver that
 * records clicks. Sheet writes a sprite-sheet XML and loads it as the current database. Make
 * builds a control with a collider that reports to the receiver, and At moves a pointer to a world
 * point. [Collection("Engine")] keeps these tests from running in parallel with the other classes
 * in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // SpriteButton, HoverControl, Dragable (005) and LanguageFontCollector and
    // SpriteLanguageDependent (006).
    [Collection("Engine")]
    public class GuiMoreTests : IDisposable
    {
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        /// <summary>
        /// Unique per instance: a GUID in "N" form (32 hex digits, no hyphens). The folder is
        /// created only when Sheet runs, hence the Exists check in Dispose.
        /// </summary>
        readonly string _resources = Path.Combine(Path.GetTempPath(), "GuiMoreTests" + Guid.NewGuid().ToString("N"));
        readonly Camera _camera;
        readonly GuiReceiver _receiver;

        public GuiMoreTests()
        {
            // Reset first so engine state left by earlier tests doesn't leak in.
            Engine.Reset();
            // -1 sets every bit of the mask, so controls on any layer can be hit.
            Control.HitMask = -1;
            _camera = new GameObject("Camera").AddComponent<Camera>();
            // Orthographic, so world x and y map linearly to screen points with no perspective.
            _camera.orthographic = true;
            _camera.transform.position = new Vector3(0f, 0f, -10f);
            _receiver = new GameObject("Receiver").AddComponent<GuiReceiver>();
        }

        public void Dispose()
        {
            // Clears the static database and language preference that Sheet and the language test
            // set, before the engine is reset.
            SpriteDatabase.Current = null;
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _savedResources);
            PlayerPrefs.DeleteKey(LanguageDatabase.LanguagePreferenceKey);
            if (Directory.Exists(_resources)) Directory.Delete(_resources, true);
            Engine.Reset();
        }

        // A one-frame-per-sprite sheet loaded as the sprite database.
        void Sheet(params string[] names)
        {
            Directory.CreateDirectory(_resources);
            // Each name becomes one Frame with full UVs (0 0 1 1) and offset -1 -1 1 1, plus one
            // Sprite of the same name. Sheet("up", "down") gives two of each.
            File.WriteAllText(Path.Combine(_resources, "Gui.xml"), "<SpriteSheet><Frames>"
                + string.Concat(names.Select(n => "<Frame Id=\"" + n + "\" Flags=\"None\" Uvs=\"0 0 1 1\" Offset=\"-1 -1 1 1\"/>"))
                + "</Frames><Sprites>" + string.Concat(names.Select(n => "<Sprite Name=\"" + n + "\"/>")) + "</Sprites></SpriteSheet>");
            // Set before the atlas's definition file "Gui" is loaded below.
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _resources);
            SpriteDatabase.Current = new SpriteDatabase();
            var atlas = ScriptableObject.CreateInstance<SpriteAtlasAsset>();
            atlas.name = "Gui";
            atlas.DefinitionFile = Resources.Load<TextAsset>("Gui");
            atlas.MainTexture = new Texture2D(8, 8);
            atlas.Materials = new[] { new Material((Shader)null) };
            SpriteDatabase.Current.LoadAtlas(atlas);
            // One camera setting, at scale 1, for the test camera.
            SpriteDatabase.Current.SetCameras(new List<SpriteCameraSetting> { new SpriteCameraSetting(1f, _camera) }, new[] { _camera });
        }

        /// <summary>
        /// Built inactive with a BoxCollider and its receiver set, then the optional setup runs and
        /// only then is it activated, so the control wakes fully configured.
        /// </summary>
        T Make<T>(Vector3 position, Action<T> setup = null) where T : Control
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            T control = go.AddComponent<T>();
            control.ReciverObject = _receiver.gameObject;
            if (setup != null) setup(control);
            go.SetActive(true);
            return control;
        }

        WorldPointer At(InputPointer pointer, float x, float y)
        {
            // Converts the world point through the test camera, so the pointer's screen position
            // and the WorldPointer's world point describe the same spot.
            pointer.ScreenPosition = _camera.WorldToScreenPoint(new Vector3(x, y, 0f));
            return new WorldPointer(pointer, _camera, new Vector2(x, y));
        }

        [Fact]
        public void SpriteButton_ShowsThePressedSpriteWhileHeldAndClicksOnRelease()
        {
            Sheet("up", "down");
            SpriteButton button = Make<SpriteButton>(Vector3.zero, b =>
            {
                b.gameObject.AddComponent<Rapid.Sprites.Sprite>();
                b.ClickSound = new AudioReference();
                b.NormalSprite = "up";
                b.PressedSprite = "down";
                b.ClickOnRelease = true;
            });
            var sprite = button.GetComponent<Rapid.Sprites.Sprite>();
            // One step lets the button apply its normal sprite.
            Engine.Step();
            Assert.Equal("up", sprite.SpriteType.Name);

            var pointer = new InputPointer();
            // Pressed at the button's centre; true means the button took the pointer and shows its
            // pressed sprite.
            Assert.True(Control.AssignPointer(new List<WorldPointer> { At(pointer, 0f, 0f) }, false));
            Assert.Equal("down", sprite.SpriteType.Name);
            // No click yet, because ClickOnRelease delays it.
            Assert.Empty(_receiver.Clicks);
            // Released at x = 0.1, still inside the default 1-unit box collider centred on the
            // button.
            button.Release(At(pointer, 0.1f, 0f));
            Assert.Equal("up", sprite.SpriteType.Name);
            // Exactly one click recorded, from this button.
            Assert.Equal(new IGuiClickable[] { button }, _receiver.Clicks);
        }

        [Fact]
        public void HoverControl_HoversWhileTheMouseIsOverIt()
        {
            HoverControl control = Make<HoverControl>(new Vector3(100, 100, 0), c => { c.HoverSound = new AudioReference(); c.LeaveSound = new AudioReference(); });
            // The mouse is set within 0.2 units of the control's position on each axis.
            Input.SetMousePosition(new Vector3(100.2f, 99.8f, 0));
            Engine.Step();
            Assert.True(control.IsOver);
            Assert.Same(control, HoverControl.LastHovered);
            Input.SetMousePosition(new Vector3(300, 300, 0));
            Engine.Step();
            Assert.False(control.IsOver);
            // LastHovered is cleared once the mouse leaves.
            Assert.Null(HoverControl.LastHovered);
        }

        [Theory]
        [InlineData(0.5f, true)]
        [InlineData(3f, false)]
        public void Dragable_StartsDraggingPastTheMinimumButLetsGoPastTheMaximum(float move, bool dragging)
        {
            Dragable drag = Make<Dragable>(Vector3.zero);
            var pointer = new InputPointer();
            // The mouse button is held, so the press stays down across the step.
            Input.SetMouseButton(0, true);
            Assert.True(Control.AssignPointer(new List<WorldPointer> { At(pointer, 0f, 0f) }, false));
            // Moves the pointer up by 0.5 or 3 units: 0.5 starts a drag, while 3 loses it, leaving
            // the pointer unassigned.
            At(pointer, 0f, move);
            Engine.Step();
            Assert.Equal(dragging, drag.IsDragging);
            Assert.Equal(dragging, pointer.State == ActionState.Dragging);
            Assert.Equal(dragging, pointer.AssignedObject != null);

            // Letting go ends any drag and clears the assignment in both cases.
            Input.SetMouseButton(0, false);
            Engine.Step();
            Assert.False(drag.IsDragging);
            Assert.Null(pointer.AssignedObject);
        }

        [Fact]
        public void Language_SwitchChangesTheFontOfTextAndTheSpriteOfFlags()
        {
            Sheet("flag_en", "flag_sv");
            AppScene.MakeLanguage();
            var english = new Font { name = "Latin" };
            var swedish = new Font { name = "Nordic" };
            var fonts = new GameObject("Fonts");
            fonts.SetActive(false);
            var collector = fonts.AddComponent<LanguageFontCollector>();
            // The default font is "Latin" at size 20; the Swedish entry below uses "Nordic" at
            // size 30.
            collector.DefaultFont = new LanguageFontCollector.LanguageFont { FontGroups = new List<LanguageFontCollector.FontGroup> { new LanguageFontCollector.FontGroup { Font = english, FontSize = 20 } } };
            collector.Fonts = new List<LanguageFontCollector.LanguageFont> { new LanguageFontCollector.LanguageFont {
                LanguageExtended = SystemLanguageExtended.Swedish, LanguagesExtended = new List<SystemLanguageExtended>(),
                FontGroups = new List<LanguageFontCollector.FontGroup> { new LanguageFontCollector.FontGroup { Font = swedish, FontSize = 30 } } } };
            fonts.SetActive(true);

            var label = new GameObject("Label");
            label.SetActive(false);
            TextMesh mesh = label.AddComponent<TextMesh>();
            label.AddComponent<MeshRenderer>();
            label.AddComponent<TextMeshLanguageDependent>().EntryID = "Yes";
            var flag = new GameObject("Flag");
            flag.SetActive(false);
            var sprite = flag.AddComponent<Rapid.Sprites.Sprite>();
            var flagLanguage = flag.AddComponent<SpriteLanguageDependent>();
            flagLanguage.DefaultSprite = "flag_en";
            flagLanguage.Entries = new List<LanguageValueKey> { new LanguageValueKey { LanguageExtended = SystemLanguageExtended.Swedish, Value = "flag_sv" } };
            // Activated after their language components are added, so they wake with their entry
            // and sprites set.
            label.SetActive(true);
            flag.SetActive(true);
            Engine.Step();
            // A single array comparison checks text, font, size and sprite name together.
            Assert.Equal(new object[] { "Yes", english, 20, "flag_en" }, new object[] { mesh.text, mesh.font, mesh.fontSize, sprite.SpriteType.Name });

            // No engine step follows: switching the language updates the label and the flag at
            // once.
            LanguageDatabase.CurrentLanguage = SystemLanguageExtended.Swedish;
            Assert.Equal(new object[] { "Ja", swedish, 30, "flag_sv" }, new object[] { mesh.text, mesh.font, mesh.fontSize, sprite.SpriteType.Name });
        }
    }
}
