/*
 * Tests sprite loading and playback against the engine's shared state. Each test builds a
 * SpriteDatabase with one camera, writes an atlas definition into the Resources folder, wraps it
 * in a SpriteAtlasAsset with a 256x128 texture and one material, and loads it. The loaded sheets
 * are checked for frames, pixel rects, animations, materials and picking. They are also written
 * out as sheet bytes, tile-sheet bytes or a ResourcePackage, and the read-back copy must match.
 * Playback tests attach a SpriteAnimated to a GameObject, drive it with Engine.Step or StepAnim,
 * and record listener callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Sprites: SpriteDatabase atlases (XML and binary sheets) and SpriteAnimated playback (004_Rapid).
    [Collection("Engine")]
    public class Rapid004SpriteTests : IDisposable
    {
        // 256x128 texture; hero frames are 64x64, the coin sits top right.
        const string AtlasXml =
@"<SpriteSheet Name=""ignored"">
  <Frames>
    <Frame Id=""hero_000"" Flags=""None"" Uvs=""0 0 0.25 0.5"" Offset=""-1 -1 -0.5 0""/>
    <Frame Id=""hero_001"" Flags=""None"" Uvs=""0.25 0 0.25 0.5"" Offset=""-0.5 -1 0 0""/>
    <Frame Id=""hero_002"" Flags=""None"" Uvs=""0.5 0 0.25 0.5"" Offset=""0 -1 0.5 0""/>
    <Frame Id=""coin"" Flags=""IsSolid"" Uvs=""0.75 0.5 0.25 0.5"" Offset=""0.5 0 1 1""/>
  </Frames>
  <Animations>
    <Animation Id=""walk"" FrameTime=""0.22"">
      <Frame Frame=""hero_000""/><Frame Frame=""hero_001""/><Frame Frame=""hero_002""/>
    </Animation>
    <Animation Id=""jump"" LoopMode=""Once"" Loops=""0"" Next=""walk"">
      <Frame Frame=""hero_002"" Time=""0.15"" Event=""7""/><Frame Frame=""hero_000"" Time=""0.15""/>
    </Animation>
  </Animations>
  <Sprites>
    <Sprite Name=""hero"" Frame=""hero_000"" Animations=""walk jump""/>
    <Sprite Name=""coin""/>
  </Sprites>
</SpriteSheet>";

        /// <summary>
        /// Engine.Reset and the null assignments clear static state left by an earlier test in the
        /// Engine collection; SpriteDatabase.Current is set again by NewDatabase.
        /// </summary>
        public Rapid004SpriteTests()
        {
            Engine.Reset();
            ResourceDatabase.Current = null;
            SpriteDatabase.Current = null;
            RTime.Clock = null;
        }

        /// <summary>
        /// Clears the same statics as the constructor, so a test that fails still leaves none of
        /// its engine state for the next one.
        /// </summary>
        public void Dispose()
        {
            ResourceDatabase.Current = null;
            SpriteDatabase.Current = null;
            RTime.Clock = null;
            Engine.Reset();
        }

        static string ResourcesRoot
        {
            get
            {
                // An environment variable can point the tests at another Resources folder; when it
                // is unset or empty, the Resources folder beside the test binaries is used.
                string root = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
                return string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root;
            }
        }

        /// <summary>
        /// Writes the bytes under Rapid004Tests in the Resources root and loads them back as a
        /// TextAsset. The Resources path is given without the file extension, so heroes.xml is
        /// found as Rapid004Tests/heroes, and a .bytes file the same way.
        /// </summary>
        static TextAsset WriteResource(string name, byte[] bytes)
        {
            string dir = Path.Combine(ResourcesRoot, "Rapid004Tests");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, name), bytes);
            return Resources.Load<TextAsset>("Rapid004Tests/" + Path.GetFileNameWithoutExtension(name));
        }

        /// <summary>
        /// Builds an atlas asset around a definition file, which may be null as in the load-error
        /// test. The 256x128 texture is the size the definition's UVs are measured against, and the
        /// material is named after the atlas.
        /// </summary>
        static SpriteAtlasAsset NewAtlas(string name, TextAsset definition)
        {
            var atlas = ScriptableObject.CreateInstance<SpriteAtlasAsset>();
            atlas.name = name;
            atlas.DefinitionFile = definition;
            atlas.MainTexture = new Texture2D(256, 128);
            var mat = new Material(Shader.Find("Diffuse"));
            mat.name = name + "_mat";
            atlas.Materials = new[] { mat };
            return atlas;
        }

        static SpriteDatabase NewDatabase()
        {
            var db = new SpriteDatabase();
            SpriteDatabase.Current = db;
            var cam = new GameObject("cam").AddComponent<Camera>();
            // With 32 here the 256x128 texture measures (8, 4) in world units in the first test:
            // 256/32 by 128/32.
            db.SetCameras(new List<SpriteCameraSetting> { new SpriteCameraSetting(32f, cam) }, new[] { cam });
            return db;
        }

        static SpriteAtlasAsset XmlAtlas()
        {
            return NewAtlas("heroes", WriteResource("heroes.xml", System.Text.Encoding.UTF8.GetBytes(AtlasXml)));
        }

        [Fact]
        public void SpriteDatabase_LoadsXmlAtlasAndFindsSprite()
        {
            var db = NewDatabase();
            var atlas = XmlAtlas();

            // LoadAtlas returns the number of sheets loaded from the definition; a sprite sheet
            // gives one.
            Assert.Equal(1, db.LoadAtlas(atlas));

            SpriteType hero = db.FindSprite("hero");
            Assert.NotNull(hero);
            Assert.Equal("hero_000", hero.StaticFrame.Id);
            // hero_000 has UVs 0 0 0.25 0.5, which on the 256x128 texture is 64x64 pixels from the
            // origin.
            Assert.Equal(new PointRect2(0, 0, 64, 64), hero.StaticFrame.PixelRect);
            Assert.Equal(new[] { "walk", "jump" }, new[] { hero.Animations[0].Id, hero.Animations[1].Id });
            // jump names walk as its Next, so the link resolves to the same animation object the
            // sprite holds at index 0.
            Assert.Same(hero.Animations[0], hero.Animations[1].Next);
            Assert.Same(atlas.Materials[0], hero.Sheet.GetMaterial(0));
            Assert.Same(atlas.MainTexture, atlas.Materials[0].mainTexture);
            // Sheets take the atlas name, whatever the XML says.
            Assert.Same(hero.Sheet, db.FindSheet("heroes"));
            Assert.Equal(new Vector2(8f, 4f), hero.GetTextureSizeWorld(0));
            // The coin sprite has no Frame attribute, yet its static frame is frame 3, the fourth
            // frame in the XML and the one with Id coin.
            Assert.Equal(new SpriteFrameReference(3, hero.Sheet), db.FindSprite("coin").StaticFrame);
            // The coin's UVs 0.75 0.5 0.25 0.5 cover pixels x 192 to 256 and y 64 to 128, so (200,
            // 100) hits it. (200, 10) is right of the hero frames, which end at x 192, and below y
            // 64, so it lies outside every frame.
            Assert.Equal(3, hero.Sheet.PickFrame(new Point2(200, 100)).Index);
            Assert.True(hero.Sheet.PickFrame(new Point2(200, 10)).IsNull);
            Assert.Null(db.FindSprite("ghost"));
        }

        [Fact]
        public void SpriteDatabase_UnloadedAtlasHidesItsSpritesUntilLoadedAgain()
        {
            var db = NewDatabase();
            var atlas = XmlAtlas();
            db.LoadAtlas(atlas);

            // Passing false keeps the atlas registered, so it can be reloaded by name below;
            // unloading also clears the material's texture.
            Assert.True(db.UnloadAtlas(atlas, false));
            Assert.Null(db.FindSprite("hero"));
            Assert.Null(atlas.Materials[0].mainTexture);

            // Reloading by name brings the sprites back without adding a second sheet or a second
            // atlas entry.
            Assert.Equal(1, db.LoadAtlas("heroes"));
            Assert.NotNull(db.FindSprite("hero"));
            Assert.Single(db.Sheets);
            Assert.Single(db.SpriteAtlases);

            // Passing true also drops the atlas from SpriteAtlases, so a second unload by name
            // finds nothing and returns false.
            Assert.True(db.UnloadAtlas("heroes", true));
            Assert.Empty(db.SpriteAtlases);
            Assert.False(db.UnloadAtlas("heroes", true));
        }

        [Fact]
        public void SpriteDatabase_LoadErrors()
        {
            var db = NewDatabase();

            // Only the null case has its message checked; an unknown name and an atlas with no
            // definition file just have to throw.
            Assert.Equal("Null atlas.", Assert.Throws<Exception>(() => db.LoadAtlas((SpriteAtlasAsset)null)).Message);
            Assert.Throws<Exception>(() => db.LoadAtlas("nowhere"));
            Assert.Throws<Exception>(() => db.LoadAtlas(NewAtlas("empty", null)));
        }

        [Fact]
        public void SpriteDatabase_LoadsASheetWithoutSprites()
        {
            var db = NewDatabase();
            // Cuts the XML just before the Sprites element and closes the root again, leaving only
            // frames and animations.
            string xml = AtlasXml.Substring(0, AtlasXml.IndexOf("  <Sprites>")) + "</SpriteSheet>";

            Assert.Equal(1, db.LoadAtlas(NewAtlas("frames", WriteResource("frames.xml", System.Text.Encoding.UTF8.GetBytes(xml)))));
            Assert.Empty(db.FindSheet("frames").SpriteTypes);
        }

        [Fact]
        public void SpriteSheet_BinaryDefinitionLoadsLikeTheXml()
        {
            var db = NewDatabase();
            db.LoadAtlas(XmlAtlas());
            // The loaded sheet is serialised, and the bytes are saved as a .bytes resource so the
            // second database loads the binary form instead of the XML.
            byte[] bytes = db.FindSheet("heroes").ToBytes(false);

            var db2 = NewDatabase();
            Assert.Equal(1, db2.LoadAtlas(NewAtlas("heroes_bytes", WriteResource("heroes_bytes.bytes", bytes))));

            SpriteType hero = db2.FindSprite("hero");
            Assert.Equal("hero_000", hero.StaticFrame.Id);
            SpriteAnimation jump = hero.FindAnim("jump");
            Assert.Equal(LoopMode.Once, jump.LoopMode);
            Assert.Same(hero.FindAnim("walk"), jump.Next);
            Assert.Equal(7, jump.GetFrameEvent(0));
            Assert.Equal("hero_002", jump.GetFrame(0).Id);
            // walk gives each of its three frames the 0.22 s FrameTime, 0.66 s in all.
            Assert.Equal(0.66f, hero.FindAnim("walk").GetTotalTime(), 4);
            Assert.Equal(new Rect(0.75f, 0.5f, 0.25f, 0.5f), db2.FindSprite("coin").StaticFrame.Sheet.Frames.Uvs[3]);
        }

        [Fact]
        public void SpriteTileSheet_BytesReadBackInStep()
        {
            const string tilesXml =
@"<TileSheet Name=""ignored"" TileSize=""32"" Padding=""2"">
  <Tiles Count=""2"">
    <Ground>
      <Grass Position=""0 0"" Solid=""true""/>
      <Water><Calm><A Position=""1 0""/><B Position=""2 0""/></Calm></Water>
    </Ground>
  </Tiles>
  <Frames><Frame Id=""cloud"" Flags=""None"" Uvs=""0.5 0.5 0.25 0.5"" Offset=""-1 -1 1 1""/></Frames>
</TileSheet>";
            var db = NewDatabase();
            var atlas = NewAtlas("tiles", WriteResource("tiles.xml", System.Text.Encoding.UTF8.GetBytes(tilesXml)));
            // The tile definition reports two sheets loaded, where the sprite atlases report one.
            Assert.Equal(2, db.LoadAtlas(atlas));
            SpriteTileSheet sheet = db.FindTileMap("tiles");

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            sheet.WriteBytes(writer);
            // A trailing string after the sheet bytes checks that ReadBytes stops exactly where
            // WriteBytes ended; reading it back last fails if the copy read too few or too many
            // bytes.
            writer.Write("next");
            stream.Position = 0;
            var reader = new BinaryReader(stream);
            var copy = new SpriteTileSheet(atlas);
            copy.ReadBytes(reader);

            // TileSize 32 and Padding 2 come from the TileSheet attributes, while the name matches
            // the atlas rather than the XML's Name attribute.
            Assert.Equal(new object[] { "tiles", 32, 2 }, new object[] { copy.Name, copy.TileSize, copy.Padding });
            Assert.Equal(sheet.GetUvs(new Point2(2, 1)), copy.GetUvs(new Point2(2, 1)));
            Assert.Equal("next", reader.ReadString());
        }

        [Fact]
        public void ResourcePackage_SpriteAtlasRoundTripsAndLoads()
        {
            var resources = new ResourceDatabase();
            var atlas = XmlAtlas();
            // The Same check below expects reading the package to give back this very Material
            // instance, which is registered in the resource database's AnyPackage here.
            resources.AnyPackage.AddMaterials(atlas.Materials[0]);
            var pkg = new ResourcePackage("sprites");
            pkg.AddSpriteAtlas(atlas);

            byte[] bytes = pkg.SerializeBytes(1);
            var copy = new ResourcePackage();
            // Reads a fresh package from the serialised bytes; the atlas is then looked up by its
            // name, heroes.
            copy.ReadBytes(new BinaryReader(new MemoryStream(bytes)));

            SpriteAtlasAsset read = copy.SpriteAtlases.TryFind("heroes");
            Assert.NotNull(read);
            Assert.Equal(256, read.MainTexture.width);
            Assert.Same(atlas.Materials[0], read.GetMaterial(0));

            var db = NewDatabase();
            // The atlas read from the package still loads into a database, so its definition and
            // materials survived the round trip.
            Assert.Equal(1, db.LoadAtlas(read));
            Assert.Equal("hero_000", db.FindSprite("hero").StaticFrame.Id);
        }

        [Fact]
        public void SpriteAnimated_PlaysFramesOverTimeAndLoops()
        {
            var db = NewDatabase();
            db.LoadAtlas(XmlAtlas());
            // Without a RapidRuntime ticking it, the clock keeps its 1/60 s smoothed delta, so at
            // speed 6 every frame advances the animation by 0.1 s.
            new Clock(true, true);

            var sprite = new GameObject("hero").AddComponent<SpriteAnimated>();
            sprite.SetType(db.FindSprite("hero"));
            // After SetType alone the component is disabled; in the later tests it is enabled
            // while an animation runs and disabled once a Once animation ends.
            Assert.False(sprite.enabled);
            // Plays animation index 0, walk, at speed 6; PlayAnim reports true when the animation
            // starts.
            Assert.True(sprite.PlayAnim(0, 6f));

            var frames = new List<int>();
            for (int i = 0; i < 7; i++)
            {
                // Each step advances the animation 0.1 s, so after step n it is at 0.1n s. 0.3 s
                // falls in frame 1 (0.22 to 0.44 s), and 0.7 s wraps past 0.66 s to 0.04 s, frame
                // 0.
                Engine.Step();
                frames.Add(sprite.CurrentFrameIndex);
            }

            // Walk frames last 0.22 s: 0, 0, 1, 1, 2, 2, then back to 0.
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 0 }, frames);
            Assert.Equal("hero_000", sprite.Frame.Id);
            Assert.True(sprite.IsAnimating);
        }

        /// <summary>
        /// Records play, loop, end and stop callbacks in order as text; per-frame callbacks are
        /// ignored so the recorded lists stay short.
        /// </summary>
        class Listener : ISpriteAnimationListener
        {
            public readonly List<string> Calls = new List<string>();
            public void OnAnimationPlay(SpriteAnimated sender) { Calls.Add("play " + sender.CurrentAnimation.Id); }
            public void OnAnimationFrame(SpriteAnimated sender, int frame) { }
            public void OnAnimationLooped(SpriteAnimated sender) { Calls.Add("looped"); }
            public void OnAnimationEnd(SpriteAnimated sender) { Calls.Add("end"); }
            public void OnPlaybackStopped(SpriteAnimated sender) { Calls.Add("stopped"); }
        }

        [Theory]
        [InlineData(0, "play jump,play walk")]
        [InlineData(1, "play jump,looped")]
        public void SpriteAnimated_EndOfAnimationChainsOrLoops(int loops, string expected)
        {
            var db = NewDatabase();
            db.LoadAtlas(XmlAtlas());
            new Clock(true, true);
            var sprite = new GameObject("hero").AddComponent<SpriteAnimated>();
            sprite.SetType(db.FindSprite("hero"));
            var listener = new Listener();
            sprite.Listener = listener;

            // Plays jump in Loop mode with the given loop count. With 0 loops the end passes on to
            // jump's Next, walk; with 1 loop the animation wraps once and reports looped.
            sprite.PlayAnim("jump", 1f, loops, LoopMode.Loop);
            // Two frames of 0.15 s: 0.35 s passes the end once.
            Assert.False(sprite.StepAnim(0.35f));

            // Either way the sprite keeps playing, so StepAnim returns false and the component
            // stays enabled.
            Assert.Equal(expected, string.Join(",", listener.Calls));
            Assert.True(sprite.enabled);
        }

        [Fact]
        public void SpriteAnimated_OnceWithoutNextStopsAtTheLastFrame()
        {
            var db = NewDatabase();
            db.LoadAtlas(XmlAtlas());
            new Clock(true, true);
            var sprite = new GameObject("hero").AddComponent<SpriteAnimated>();
            sprite.SetType(db.FindSprite("hero"));
            var listener = new Listener();
            sprite.Listener = listener;

            // Plays walk in Once mode with 0 loops, overriding the looping it has in the XML; walk
            // names no Next animation to pass on to.
            sprite.PlayAnim("walk", 1f, 0, LoopMode.Once);
            // One second is past walk's 0.66 s, so playback ends: StepAnim returns true, the last
            // frame, index 2, stays shown, and the component is disabled.
            Assert.True(sprite.StepAnim(1f));

            Assert.Equal(2, sprite.CurrentFrameIndex);
            Assert.False(sprite.enabled);
            // Ending fires end but not stopped.
            Assert.Equal("play walk,end", string.Join(",", listener.Calls));
        }
    }
}
