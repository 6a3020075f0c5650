/*
 * Builds a bead pegboard in a temporary Resources folder and checks that a level lays guide pegs
 * from its level file, that dragging paints beads and then irons them, and that the ironed picture
 * is saved to the gallery. The constructor copies the shipped Beads files, writes a sprite sheet
 * for every bead sprite, points UNITY_STANDIN_RESOURCES at the folder, and sets up the camera,
 * sprite database, bead pool and an inactive BeadBoard that is switched on only once every field
 * is set. Tests call OpenLevel first, read the guide positions with Pegs and feed them to Drag.
 * Dispose restores the variable and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Xml;
using UnityEngine;
using Xunit;
using ZalteVio;
using GuiButton = Rapid.Unity.Gui.Button;
using Sprite = Rapid.Sprites.Sprite;

namespace Game.Tests
{
    using static TestScene;

    // Bead pegboard (BeadBoard, Bead, BeadIron, BeadsLevel) with the shipped colour list and level file.
    public class AppsBeadBoardTests : IDisposable
    {
        /// <summary>
        /// Lower-case colour names that make up the bead sprite ids; "red" comes first, and auto
        /// paint is expected to use that colour.
        /// </summary>
        static readonly string[] Colors = { "red", "yellow", "green", "blue", "white", "black" };

        /// <summary>
        /// Read once per test instance and handed back to TestScene.End in Dispose, so the variable
        /// set at 274 does not outlive the test.
        /// </summary>
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly string _resources;
        readonly BeadBoard _board;

        public AppsBeadBoardTests()
        {
            Engine.Reset();
            // Clearing the prefs makes BeadsGalleryCount start at 0, which the gallery test
            // asserts before and after ironing.
            PlayerPrefs.DeleteAll();
            AppScene.FrameTime(0.05f);

            // The shipped bead files, and a sprite sheet naming every bead sprite they use.
            _resources = Path.Combine(Path.GetTempPath(), "AppsBeadBoardTests" + Guid.NewGuid().ToString("N"));
            // xUnit builds a new instance for each test, and the Guid suffix gives each one its
            // own folder.
            Directory.CreateDirectory(Path.Combine(_resources, "Beads"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppScene.ShippedResources(), "Beads")))
                File.Copy(file, Path.Combine(_resources, "Beads", Path.GetFileName(file)));
            var sheet = new StringBuilder("<SpriteSheet><Frames>");
            var sprites = new StringBuilder("<Sprites>");
            foreach (string c in Colors)
            {
                // Five variants for each colour: 6 colours x 5 = 30 frames, all with the same uvs,
                // each listed under Frames and under Sprites.
                foreach (string id in new[] { "bead_" + c + "_outline", "bead_" + c, "bead_" + c + "_filled", "bead_" + c + "_small", "bead_" + c + "_filled_small" })
                {
                    sheet.Append("<Frame Id=\"" + id + "\" Flags=\"None\" Uvs=\"0 0 0.125 0.125\" Offset=\"-1 -1 1 1\"/>");
                    sprites.Append("<Sprite Name=\"" + id + "\"/>");
                }
            }
            // Written as Atlas.xml so that Resources.Load at 286 finds it as "Beads/Atlas".
            File.WriteAllText(Path.Combine(_resources, "Beads", "Atlas.xml"), sheet + "</Frames>" + sprites + "</Sprites></SpriteSheet>");
            // This must be set before the Resources.Load calls at 286, 307 and 308, or they would
            // not see the temporary folder.
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _resources);

            // The pegboard's camera shows one world unit a pixel.
            var camObj = new GameObject("VectorCamera");
            var cam = camObj.AddComponent<Camera>();
            cam.orthographic = true;
            // A half-height of 384 centred on y 384 spans world y 0 to 768, and x is centred on
            // 512. Drag passes the world positions of the pegs straight in as screen positions,
            // and that only works with this mapping.
            cam.orthographicSize = 384;
            camObj.transform.position = new Vector3(512, 384, -10);
            SpriteDatabase.Current = new SpriteDatabase();
            SpriteDatabase.Current.SetCameras(new List<SpriteCameraSetting> { new SpriteCameraSetting(1f, cam) }, new[] { cam });
            var atlas = ScriptableObject.CreateInstance<SpriteAtlasAsset>();
            atlas.name = "BeadsAtlas";
            atlas.DefinitionFile = Resources.Load<TextAsset>("Beads/Atlas");
            atlas.MainTexture = new Texture2D(64, 64);
            atlas.Materials = new[] { new Material(Shader.Find("Diffuse")) };
            SpriteDatabase.Current.LoadAtlas(atlas);
            ResourceDatabase.Current = new ResourceDatabase();
            PoolCollector.Current = new PoolCollector();

            // The bead prefab, kept out of play as a prefab asset is; its copies wake as they are made.
            var prefab = new GameObject("Bead");
            prefab.AddComponent<Sprite>();
            prefab.AddComponent<Bead>();
            var assets = new GameObject("Prefabs");
            assets.SetActive(false);
            prefab.transform.parent = assets.transform;
            // The prefab's name "Bead" is the same id that BeadPool.Id is given at 306.
            PoolCollector.Current.Add(new Pool(prefab, 0, 16, false, false, false, "Generic", false, false), null);

            var go = new GameObject("BeadBoard");
            // Kept inactive while its fields are filled, and switched on at 339, so it wakes with
            // every reference already set.
            go.SetActive(false);
            go.transform.position = new Vector3(512, 384, 0);
            _board = go.AddComponent<BeadBoard>();
            _board.BeadPool.Id = "Bead";
            _board.ColorListFile = Resources.Load<TextAsset>("Beads/BeadColors");
            _board.Levels = new[] { new BeadsLevel { PointsFile = Resources.Load<TextAsset>("Beads/BeadsLevel1"), MainTextureResourcePath = "Beads/Board" } };
            // The 200-unit board size feeds the peg position checked in the first test.
            _board.Board = Textured("Board", 200);
            _board.Board.ResourcesPath = "Beads/Board";
            _board.Paper = Textured("Paper", 400);
            _board.PaperAnimator = AppScene.MakeAnimator(_board.Paper.gameObject);
            _board.HintsRoot = new GameObject("Hints").transform;
            _board.BeadsRoot = new GameObject("Beads").transform;
            _board.SplashRoot = new GameObject("Splash");
            _board.UiRoot = new GameObject("Ui");
            _board.SplashAnimators = new[] { AppScene.MakeAnimator(_board.SplashRoot) };
            _board.UiAniamtors = new[] { AppScene.MakeAnimator(_board.UiRoot) };
            _board.AutoPaintOn = new GameObject("AutoPaintOn");
            _board.BeadButtons = new List<Bead>();
            // Six colour buttons, each a Sprite plus a Bead, added in the same order as Colors.
            foreach (string c in new[] { "Red", "Yellow", "Green", "Blue", "White", "Black" })
            {
                var button = new GameObject(c);
                button.AddComponent<Sprite>();
                _board.BeadButtons.Add(button.AddComponent<Bead>());
            }
            var iron = new GameObject("Iron");
            iron.transform.parent = go.transform;
            var ironSprite = iron.AddComponent<Sprite>();
            ironSprite.Size2 = new Vector2(300, 300);
            _board.BeadIron = iron.AddComponent<BeadIron>();
            _board.BeadIron.Sprite = ironSprite;
            // The iron starts inactive; the tests expect it to stay that way until every peg has a
            // bead.
            iron.SetActive(false);
            _board.GalleryAnimator = AppScene.MakeAnimator(new GameObject("Gallery"));
            _board.GalleryRoot = _board.GalleryAnimator.transform;
            _board.GalleryAnchors = new[] { new GameObject("G0").transform, new GameObject("G1").transform };
            _board.GalleryBtn = new GameObject("btn_gallery").AddComponent<GuiButton>();
            _board.GalleryBackBtn = new GameObject("btn_back").AddComponent<GuiButton>();
            go.SetActive(true);
        }

        // A quad with a texture already on it, as the scene's board and paper hold one.
        static TextureResourced Textured(string name, float size)
        {
            var go = new GameObject(name);
            var quad = go.AddComponent<SpriteQuad>();
            quad.Size2 = new Vector2(size, size);
            // The texture is put on the quad's material before TextureResourced is added.
            quad.renderer.material.mainTexture = new Texture2D(8, 8);
            return go.AddComponent<TextureResourced>();
        }

        public void Dispose()
        {
            TestScene.End(_savedResources);
            Directory.Delete(_resources, true);
        }

        /// <summary>
        /// World positions of the guide beads, in child order, as the board placed them under
        /// HintsRoot.
        /// </summary>
        List<Vector3> Pegs()
        {
            var pegs = new List<Vector3>();
            foreach (Transform hint in _board.HintsRoot)
                pegs.Add(hint.position);
            return pegs;
        }

        static string SpriteId(Transform bead)
        {
            return bead.GetComponent<Sprite>().SpriteType.Id;
        }

        /// <summary>
        /// A new button named btn_01 stands in for the level button; the board sees only the button
        /// and an empty pointer. The 25 frames let the level finish appearing before the test
        /// drags.
        /// </summary>
        void OpenLevel()
        {
            _board.SetActive(true);
            _board.OnClick(new GameObject("btn_01").AddComponent<GuiButton>(), default(WorldPointer));
            Run(25);
        }

        // Drags one pointer through the given points, a frame at each.
        void Drag(IList<Vector3> points)
        {
            // The pointer starts on the first point in the Holding state, and the board must
            // accept it, as the assert checks.
            var pointer = new InputPointer();
            pointer.Assign(points[0]);
            pointer.State = ActionState.Holding;
            Assert.True(_board.AssignPointer(pointer));
            foreach (Vector3 p in points)
            {
                pointer.ScreenPosition = p;
                Run(1);
            }
            // After every point has had its frame, the state moves from Holding to Start for one
            // last frame.
            pointer.State = ActionState.Start;
            Run(1);
        }

        [Fact]
        public void Level_ShowsAGuideBeadOnEveryPegOfTheLevelFile()
        {
            OpenLevel();
            List<Vector3> pegs = Pegs();
            // The shipped level file holds five pegs.
            Assert.Equal(5, pegs.Count);
            // Peg at uv (1, 0.5) of a 200-unit board: 0.886 and 0.5 board heights left and down of its centre.
            Assert.Contains(pegs, p => Mathf.Abs(p.x - (512 - 177.2f + 200)) < 0.01f && Mathf.Abs(p.y - 384) < 0.01f);
            // The outline sprite on each guide names the colour that peg asks for, in child order.
            Assert.Equal(new[] { "bead_red_outline", "bead_yellow_outline", "bead_red_outline", "bead_blue_outline", "bead_blue_outline" },
                _board.HintsRoot.Cast().ConvertAll(SpriteId));
        }

        [Fact]
        public void Beads_ArePlacedOnThePegs_ThenIronedAndKeptInTheGallery()
        {
            OpenLevel();
            List<Vector3> pegs = Pegs();
            Assert.False(_board.BeadIron.Active);

            // Auto paint: dragging over the pegs puts a bead of the first colour on each.
            Drag(pegs);
            // All five beads are red although the guides ask for yellow and blue too, so auto
            // paint ignores the guide colours.
            Assert.Equal(5, _board.BeadsRoot.childCount);
            foreach (Transform bead in _board.BeadsRoot)
                Assert.Equal("bead_red", SpriteId(bead));
            Assert.True(_board.BeadIron.Active);
            // Nothing is saved yet: the gallery only grows once the beads are ironed.
            Assert.Equal(0, PlayerPrefs.GetInt("BeadsGalleryCount"));

            // The iron is picked up where it stands and drawn over the beads.
            var path = new List<Vector3> { _board.BeadIron.transform.position };
            path.AddRange(pegs);
            Drag(path);
            foreach (Transform bead in _board.BeadsRoot)
                Assert.Equal("bead_red_filled", SpriteId(bead));

            // The ironed picture is stored under index 0, one child per bead, each naming the
            // small filled sprite.
            Assert.Equal(1, PlayerPrefs.GetInt("BeadsGalleryCount"));
            XmlNode saved = new XmlCollection(PlayerPrefs.GetString("BeadsGallery0")).Root;
            Assert.Equal(5, saved.Count);
            Assert.Equal("bead_red_filled_small", saved.GetChild(0).GetAttribute("Sprite").Value);
        }

        [Fact]
        public void Iron_IsNotOfferedUntilEveryPegHasABead()
        {
            OpenLevel();
            List<Vector3> pegs = Pegs();
            // Only the first four of the five pegs are dragged over.
            Drag(pegs.GetRange(0, 4));
            Assert.Equal(4, _board.BeadsRoot.childCount);
            Assert.False(_board.BeadIron.Active);
            // Far from every peg nothing is painted.
            Drag(new[] { new Vector3(900, 700, 0) });
            Assert.Equal(4, _board.BeadsRoot.childCount);
        }
    }

    /// <summary>
    /// Returns the children in order as a List, so that 402 can call ConvertAll on them.
    /// </summary>
    static class TransformChildren
    {
        public static List<Transform> Cast(this Transform t)
        {
            var list = new List<Transform>();
            foreach (Transform c in t) list.Add(c);
            return list;
        }
    }
}
