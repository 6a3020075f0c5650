/*
 * Checks the binary save and read of resource packages, header versions, merging packages and
 * package assets, turning pools into effects, database lookups, deletes and references, and single
 * resource collections. RoundTrip writes a package to bytes, reads them into a fresh package and
 * reports the bytes left over, so each test can check that reading consumes exactly what writing
 * produced. Reference tests write several values, then a marker, then more, so that a reader
 * falling out of step shows up in the marker. The constructor and Dispose clear the database and
 * pool singletons that tests here set or depend on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid.Collections;
using Rapid.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Resources: ResourcePackage binary save/read, ResourceDatabase lookups and references,
    // ResourceCollection (004_Rapid).
    [Collection("Engine")]
    public class Rapid004ResourceTests : IDisposable
    {
        public Rapid004ResourceTests()
        {
            Engine.Reset();
            // Clears the database singleton so lookups see only what a test builds.
            ResourceDatabase.Current = null;
        }

        public void Dispose()
        {
            ResourceDatabase.Current = null;
            // The LoadPools theory assigns this singleton, so it is cleared after each test.
            PoolCollector.Current = null;
            Engine.Reset();
        }

        /// <summary>
        /// unread is the stream length minus the reader's position after ReadBytes; it is 0 when
        /// the read consumes exactly the written bytes.
        /// </summary>
        static ResourcePackage RoundTrip(ResourcePackage pkg, out long unread)
        {
            byte[] bytes = pkg.SerializeBytes(1);
            var copy = new ResourcePackage();
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                copy.ReadBytes(reader);
                unread = reader.BaseStream.Length - reader.BaseStream.Position;
            }
            return copy;
        }

        static Material NamedMaterial(string name)
        {
            // Materials are looked up by name, so the name is set right after creation.
            var m = new Material(Shader.Find("Diffuse"));
            m.name = name;
            return m;
        }

        [Fact]
        public void ResourcePackage_SavedBytesReadBackIntoANewPackage()
        {
            var pkg = new ResourcePackage("ui");
            // Creates only the text and binary collections, with capacities 2 and 1; the header
            // test below checks that an uncreated Texts comes back null.
            pkg.InitializeDeadCollections(texts: 2, binaries: 1);
            pkg.Texts.Add(new TextResource("greeting", "hello"));
            pkg.Texts.Add(new TextResource("farewell", "bye"));
            pkg.Binaries.Add(new BinaryResource("blob", new byte[] { 1, 2, 3 }));
            // Initialize leaves the projectile and drag arrays, empty here, null.
            var stone = ScriptableObject.CreateInstance<PhysicMaterialExtended>();
            stone.Material = new PhysicMaterial("stone") { bounciness = 0.25f };
            stone.CollisionEffects = new[] { new MultiEffect("hard"), new MultiEffect("soft") };
            stone.CollisionImpactThresholds = new[] { 10f, 1f };
            // Initialize runs before the material is added to the package.
            stone.Initialize();
            pkg.AddPhysicMaterial(stone);

            long unread;
            var copy = RoundTrip(pkg, out unread);

            // Nothing is left unread, so every block the header announced was read.
            Assert.Equal(0, unread);
            Assert.Equal("ui", copy.PackageName);
            Assert.Equal(2, copy.Texts.Count);
            Assert.Equal("bye", copy.Texts.TryFind("farewell").Text);
            Assert.Equal(new byte[] { 1, 2, 3 }, ((BinaryResource)copy.TryFindResource("blob")).Bytes);
            PhysicMaterialExtended readStone = copy.PhysicMaterialsExtended.TryFind("stone");
            Assert.Equal(0.25f, readStone.Material.bounciness);
            // Collision effects come back as effects with the same ids, in the same order.
            Assert.Equal(new[] { "hard", "soft" }, Array.ConvertAll(readStone.CollisionEffects, e => e.Id));
            Assert.Equal(new[] { 10f, 1f }, readStone.CollisionImpactThresholds);
            // Arrays that were null before saving stay null after reading.
            Assert.Null(readStone.ProjectileHitEffects);
            Assert.Null(readStone.CollisionDragEffects);
            Assert.Null(readStone.CollisionDragThresholds);
        }

        [Fact]
        public void ResourcePackage_HeaderCountsEveryBlockWritten()
        {
            // Only a later collection holds items: empty collections before it must not use up
            // the block count of the header.
            var pkg = new ResourcePackage("data");
            pkg.InitializeDeadCollections(binaries: 1);
            pkg.Binaries.Add(new BinaryResource("level", new byte[] { 9 }));
            // The font lands in a collection after the binaries, behind the empty collections this
            // test is about.
            pkg.AddFont(new Font { name = "Arial" });

            long unread;
            var copy = RoundTrip(pkg, out unread);

            Assert.Equal(0, unread);
            Assert.Equal(new byte[] { 9 }, copy.Binaries.TryFind("level").Bytes);
            Assert.Equal("Arial", copy.Fonts[0].name);
            // Texts was never created, so it does not come back as an empty collection.
            Assert.Null(copy.Texts);
        }

        [Fact]
        public void ResourcePackage_UnknownVersionReadsNothingMore()
        {
            var copy = new ResourcePackage("kept");
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // The stream holds an int version of 2 and then a name string.
            writer.Write(2);
            writer.Write("other");
            stream.Position = 0;

            // ReadHeaderBytes returns the version it read; for this version it does not take the
            // name, so PackageName stays "kept".
            Assert.Equal(2, copy.ReadHeaderBytes(new BinaryReader(stream)));
            Assert.Equal("kept", copy.PackageName);
        }

        [Fact]
        public void ResourcePackage_MergesIntoAFreshPackage()
        {
            // The source has texts, a cubemap and an effect, and none of its other collections.
            var source = new ResourcePackage("source");
            source.InitializeDeadCollections(texts: 1, cubemaps: 1);
            source.Texts.Add(new TextResource("greeting", "hello"));
            var sky = new Cubemap { name = "sky" };
            source.Cubemaps.Add(sky);
            var boom = new MultiEffect("boom");
            source.AddEffect(boom);

            var merged = new ResourcePackage("merged");
            // The target has none of these collections beforehand; Merge must create them.
            merged.Merge(source);

            // The checks use the same instances, not copies.
            Assert.Equal("hello", merged.Texts.TryFind("greeting").Text);
            Assert.Same(sky, merged.Cubemaps.TryFind("sky"));
            Assert.Same(boom, merged.Effects.TryFind("boom"));

            // A package asset's text and binary assets, as the resource database adds the asset.
            string dir = Directory.CreateTempSubdirectory("Rapid004Resources").FullName;
            File.WriteAllText(Path.Combine(dir, "farewell.txt"), "bye");
            string saved = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
            // Resources.Load reads farewell.txt from the directory named by this variable. The old
            // value is restored and the directory deleted right after the load.
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", dir);
            var farewell = Resources.Load<TextAsset>("farewell");
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", saved);
            Directory.Delete(dir, true);
            var asset = ResourcePackageAsset.Create("asset");
            asset.TextAssets = new[] { farewell };
            // The same TextAsset fills both arrays, so one file is both a text and a binary
            // resource.
            asset.BinaryAssets = new[] { farewell };

            var db = new ResourceDatabase();
            db.AddPackageAsset(asset);

            Assert.Equal("bye", db.TryFindText("farewell").Text);
            // The binary is the asset's own bytes.
            Assert.Equal(farewell.bytes, db.TryFindBinary("farewell").Bytes);
        }

        // A pooled object that is an effect spawner itself.
        class PooledSpark : PooledObject, IEffectSpawner
        {
            /// <summary>
            /// Every member here returns an empty value or does nothing; the tests only need a
            /// pooled component that is an IEffectSpawner.
            /// </summary>
            public string Id { get { return name; } }
            public int Instances { get { return 0; } }
            public GameObject GetInstance(int index) { return null; }
            public void Spawn(Vector3 position, Quaternion rotation) { }
            public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay) { }
            public bool OneShot { get { return true; } }
            public float MinLifeTime { get { return 0; } }
            public float MaxLifeTime { get { return 0; } }
            public IEffect IGetEffect() { return null; }
            public void SpawnIntensity(Vector3 position, float intensity) { }
            public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity) { }
            public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity) { }
            public void SpawnDuration(Vector3 position, float duration) { }
        }

        static Pool EffectPool<T>(string name) where T : Component
        {
            // The prefab holds one T component and is made inactive before the pool is built from
            // it.
            var prefab = new GameObject(name);
            prefab.AddComponent<T>();
            prefab.SetActive(false);
            return new Pool(prefab, 0, 0, false, false, true, "Effects", false, false);
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(false, false)]
        [InlineData(true, false)]
        public void ResourcePackage_LoadPoolsAddsThePoolEffectsToAPackageWithoutEffects(bool debugMessages, bool throwExceptions)
        {
            // LoadPools needs a pool collector to be set.
            PoolCollector.Current = new PoolCollector();
            var sparks = new ResourcePackage("sparks");
            Pool spark = EffectPool<PooledSpark>("Spark");
            sparks.AddPool(spark);
            var fades = new ResourcePackage("fades");
            fades.AddPool(EffectPool<FadeOutRemove>("Fade"));

            sparks.LoadPools(debugMessages, throwExceptions);
            fades.LoadPools(debugMessages, throwExceptions);

            // A prefab that is itself a spawner becomes the package's only effect, as the same
            // object.
            Assert.Same(spark.IPooledPrefab, Assert.Single(sparks.Effects));
            // Any other prefab is wrapped in a PoolEffectReference.
            Assert.IsType<PoolEffectReference<IEffect>>(Assert.Single(fades.Effects));
        }

        [Fact]
        public void ResourceDatabase_EarlierPackagesShadowLaterOnesAndTypedLookupLooksPastThem()
        {
            var db = new ResourceDatabase();
            var first = new ResourcePackage("first");
            first.InitializeDeadCollections(texts: 1);
            first.Texts.Add(new TextResource("logo", "text"));
            var second = new ResourcePackage("second");
            var tex = new Texture2D(4, 4) { name = "logo" };
            second.AddTextures2D(new[] { tex });
            // Of the four entries, which include a null and a repeat of first, three end up in
            // Packages.
            db.AddPackages(new IResourcePackage[] { first, second, null, first });

            Assert.Equal(3, db.Packages.Count);
            // An untyped lookup returns the first package's text, so earlier packages win.
            Assert.IsType<TextResource>(db.TryFindResource("logo"));
            // Giving the type name "texture2d" skips the text and finds the second package's
            // texture.
            Assert.Same(tex, db.TryFindResource("logo", "texture2d"));
            Assert.Same(tex, db.TryFindTexture2D("logo"));
            Assert.Same(second, db.ContainsTexture2D(tex));
            // The path's first part names the package.
            Assert.Same(second, db.SearchPackageInPath("second/logo"));
            Assert.Null(db.TryFindResource("missing"));
        }

        [Fact]
        public void ResourceDatabase_DeleteResourceRemovesAndDestroys()
        {
            var db = new ResourceDatabase();
            var mat = NamedMaterial("red");
            db.AnyPackage.AddMaterials(mat);

            // Deleting by object removes it from its package; the destroy takes effect on the next
            // step, after which Unity's == reports null.
            Assert.True(db.DeleteResource((object)mat));
            Assert.Null(db.TryFindMaterial("red"));
            Engine.Step();
            Assert.True(mat == null);

            // An object in no package, or a name no package holds, gives false.
            Assert.False(db.DeleteResource((object)NamedMaterial("loose")));
            Assert.False(db.DeleteResource("nothing"));

            db.AnyPackage.AddMaterials(NamedMaterial("blue"));
            // Deleting by name works the same as deleting by object.
            Assert.True(db.DeleteResource("blue"));
            Assert.Null(db.TryFindMaterial("blue"));
        }

        [Fact]
        public void ResourceDatabase_ReferencesReadBackInStepWithTheWriter()
        {
            var db = new ResourceDatabase();
            var mat = NamedMaterial("stone");
            db.AnyPackage.AddMaterials(mat);
            var orphan = NamedMaterial("orphan");

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // A package material, an unsupported object, nothing, and a material in no package.
            db.WriteReferencesBytes(writer, new List<object> { mat, new object(), null, orphan, mat });
            // Marker to check that the reader is in step.
            writer.Write(12345);
            db.WriteReferenceBytes(writer, mat);
            stream.Position = 0;
            var reader = new BinaryReader(stream);

            var read = new List<Material>();
            db.ReadReferences(reader, read, ResourcePackage.MaterialCollectionIndex);

            // The unsupported object, the null and the material in no package all read back as
            // null.
            Assert.Equal(new[] { mat, null, null, null, mat }, read);
            // Reading the marker here proves the five references consumed exactly what was
            // written.
            Assert.Equal(12345, reader.ReadInt32());
            Assert.Same(mat, db.ReadReference(reader, ResourceRequestResult.FindBestSimilar));
        }

        [Fact]
        public void ResourceDatabase_ReferenceToAMissingPackageReadsAsNull()
        {
            var db = new ResourceDatabase();
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // A package reference is a type byte, then the package name, then the resource name.
            writer.Write((byte)ResourceReferenceType.FromPackage);
            writer.Write("gone");
            writer.Write("stone");
            stream.Position = 0;

            Assert.Null(db.ReadReference(new BinaryReader(stream), ResourcePackage.MaterialCollectionIndex));
            // Though the package is missing, both strings are still read, so the stream is at its
            // end.
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void ResourceCollection_FindRulesAndValidCount()
        {
            // A collection with capacity 2 that finds textures by their Unity names.
            var col = new ResourceCollection<Texture2D>("Textures", 2, new UnityResourceIdLookup<Texture2D>());
            var a = new Texture2D(2, 2) { name = "ui/button" };
            var b = new Texture2D(2, 2) { name = "ui/panel" };
            col.AddRange(new[] { a, b });

            Assert.Same(a, col.Find("ui/button"));
            // Find throws for a missing name or an empty one; the indexer returns null instead.
            Assert.Throws<Exception>(() => col.Find("ui/none"));
            Assert.Throws<Exception>(() => col.Find(""));
            Assert.Null(col["ui/none"]);
            // 4 is the length of "res/", and the rest is "ui/panel".
            Assert.Same(b, col.TryFindResource("res/ui/panel", 4));
            Assert.Equal("texture2d", col.ResourceTypeName);

            var found = new List<object>();
            // The match ignores case, and only the panel's name contains "panel".
            col.SearchContains("PANEL", found);
            Assert.Equal(new object[] { b }, found);

            UnityEngine.Object.DestroyImmediate(a);
            // A destroyed texture is still counted in Count but not among the valid resources.
            Assert.Equal(2, col.Count);
            Assert.Equal(1, col.GetValidResourcesCount());

            // Removes the resource by its name.
            col.RemoveResource("ui/panel");
            Assert.Equal(1, col.Count);
        }
    }
}
