/*
 * Checks engine features against exact numbers worked out from each test's inputs: pixel
 * conversion for an orthographic camera, gamepad axes, the resource collector's lifecycle, Scale9
 * and repeating-UV quad meshes, multi-effects, impact effects, audio variation picking, ease
 * tweeners and 2D matrix and trajectory maths. Each test builds its own objects and scene. The
 * constructor and Dispose reset the engine, the runtime and scene time around every test. The
 * "Engine" collection keeps these tests from running in parallel with others that share that
 * state. The fixed 0.125 s frame time is what the tweener test's frame counts are worked out from.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rapid;
using Rapid.Collections;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // PixelTransformations, gamepad axes, ResourceCollector, Scale9/repeating UV quads,
    // MultiEffect, AudioEffectCollection, tweeners, Matrix2x3/Trajectory2 and the
    // Point4 colour sums (004_Rapid).
    [Collection("Engine")]
    public class Rapid004MoreTests : IDisposable
    {
        /// <summary>
        /// Runs before every test: it clears engine and runtime singletons, then fixes each frame
        /// at 0.125 s, so Engine.Run(4) covers half a second.
        /// </summary>
        public Rapid004MoreTests()
        {
            Engine.Reset();
            RapidRuntime.Dispose();
            AppScene.FrameTime(0.125f);
        }

        /// <summary>
        /// Disposes the collector singleton and stops scene time before the final engine reset, so
        /// nothing a test created is left for the next one.
        /// </summary>
        public void Dispose()
        {
            ResourceCollector.Dispose();
            AppScene.StopTime();
            Engine.Reset();
        }

        /// <summary>
        /// Used with reflection to set the private fields startKey, endKey and _animations in the
        /// tweener test.
        /// </summary>
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void ImageExtensions_AverageRgbCountsOnlyPixelsAboveTheAlphaThreshold()
        {
            // Row by row: opaque red, opaque blue, a fully transparent pixel and green at alpha
            // 100.
            var map = Grid2.CreateGrid<Color32>(new Point2(2, 2), new[] {
                new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255), new Color32(0, 0, 0, 0), new Color32(0, 255, 0, 100) });
            // Red and blue average to 255/2 = 127 in their channels, and green stays 0, so the
            // alpha-100 pixel is left out: a pixel must be strictly above the threshold to count.
            Assert.Equal(new Color32(127, 0, 127, 255), map.GetAvarageRgbInMapArea(Point2.Zero, new Point2(1, 1), 100));
            // The row at y 1 holds only the transparent and alpha-100 pixels, so nothing counts
            // and the result is black with alpha 255.
            Assert.Equal(new Color32(0, 0, 0, 255), map.GetAvarageRgbInMapArea(new Point2(0, 1), new Point2(1, 1), 100));
        }

        [Fact]
        public void PixelTransformations_ConvertsScreenPixelsForTheCameraAndFollowsItsSize()
        {
            // Orthographic size 5 is half the view height, so 10 world units span the 768-pixel
            // screen height.
            var cam = new GameObject("Camera").AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 5;
            cam.transform.position = new Vector3(2, 0, -10);
            // PixelTransformations.Current is read only after the runtime component exists.
            new GameObject("[Runtime]").AddComponent<RapidRuntime>();
            PixelTransformations pixels = PixelTransformations.Current;

            // 1024x768 under orthographic size 5: 76.8 pixels a world unit.
            Assert.Equal(3f, pixels.ScreenToWorld(new Vector2(512 + 76.8f, 384), 0).x, 3);
            // The upper-left corner is 512 pixels left and 384 up from the screen centre; at 76.8
            // pixels a unit this is about (-6.67, 5), and the expected value has no camera x of 2
            // added, unlike ScreenToWorld above.
            Assert.Equal(new Vector2(-512, 384) * (10f / 768f), pixels.GetWorldFromScreenAnchor(TextAnchor.UpperLeft, Vector2.zero, 0));
            // Doubling the size to 10 halves the density to 38.4 pixels a unit, so after the step
            // 76.8 pixels convert to 2 units.
            cam.orthographicSize = 10;
            Engine.Step();
            Assert.Equal(2f, pixels.PixelsToWorld(76.8f, 0), 3);
        }

        [Fact]
        public void InputManager_GamepadAxisReadsItsStickAndCountsAsReceiving()
        {
            var manager = new InputManager(false, 2, false);
            // Asking by name for the second gamepad's first axis must give an InputAxis.
            var axis = Assert.IsType<InputAxis>(manager.GetInput("Gamepad2Axis1"));
            Input.SetAxis("Gamepad2Axis1", 0.8f);
            // The axis value is only checked after Update has run on the manager.
            manager.Update();
            Assert.Equal(0.8f, axis.GetValue());
            var receiving = new List<InputAxis>();
            // With the stick at 0.8, this axis is the only one the manager reports as receiving.
            manager.AllReceivingAxes(receiving);
            Assert.Equal(new[] { axis }, receiving);
            // Sets the axis back to zero so the value does not carry into later tests.
            Input.SetAxis("Gamepad2Axis1", 0f);
        }

        [Fact]
        public void ResourceCollector_LoadsGlobalPackagesAndSetsUpTheManagersUntilDestroyed()
        {
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var tex = new Texture2D(2, 2) { name = "logo" };
            var asset = ResourcePackageAsset.Create("global");
            asset.Texture2Ds = new[] { tex };
            var go = new GameObject("Resources");
            // The object stays inactive while the component is added, so GlobalResources is
            // assigned before activation makes the collector load it.
            go.SetActive(false);
            var collector = go.AddComponent<ResourceCollector>();
            collector.GlobalResources = new List<ResourcePackageAsset> { asset };
            go.SetActive(true);

            Assert.Same(collector, ResourceCollector.Current);
            Assert.Same(tex, ResourceCollector.Current.ResourceDatabase.TryFindTexture2D("logo"));
            Assert.NotNull(PoolCollector.Current);
            Assert.NotNull(SpriteDatabase.Current);
            // Loading the global packages leaves the GlobalResources list empty.
            Assert.Empty(collector.GlobalResources);

            // Destroy takes effect on the next engine step; after it, both Current singletons are
            // null.
            UnityEngine.Object.Destroy(go);
            Engine.Step();
            Assert.Null(ResourceCollector.Current);
            Assert.Null(PoolCollector.Current);
        }

        [Fact]
        public void Scale9Quad_KeepsBordersAndStretchesTheMiddle()
        {
            var quad = new GameObject("Window").AddComponent<Scale9Quad>();
            var grid = ScriptableObject.CreateInstance<Scale9Grid>();
            // Borders are a Rect, so x and y give the left and bottom sizes, and xMax and yMax
            // give the right and top.
            grid.Borders = new Rect(1, 1, 1, 1);
            quad.Grid = grid;
            quad.Size2 = new Vector2(10, 4);

            // Left and bottom borders 1 (xMin, yMin), right and top 2 (xMax, yMax), centred.
            Vector3[] v = quad.GetComponent<MeshFilter>().mesh.vertices;
            // A width of 10 centred runs from -5 to 5: one unit in from the left is -4, and two
            // units in from the right is 3.
            Assert.Equal(new[] { -5f, -4f, 3f, 5f }, new[] { v[0].x, v[1].x, v[5].x, v[9].x });
            // A height of 4 centred runs from -2 to 2: one unit up from the bottom is -1, and two
            // units down from the top is 0.
            Assert.Equal(new[] { -2f, -1f, 0f, 2f }, new[] { v[0].y, v[2].y, v[14].y, v[26].y });
            // Bounds2.Max is half the size, (10/2, 4/2).
            Assert.Equal(new Vector2(5, 2), quad.Bounds2.Max);
        }

        [Fact]
        public void RepeatingUVQuad_RepeatsTheTextureOverItsSizeAndLoopsTheOffset()
        {
            var go = new GameObject("Sky");
            // Kept inactive until LoopUVs and the material's 32x32 texture are set.
            go.SetActive(false);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { mainTexture = new Texture2D(32, 32) };
            var quad = go.AddComponent<RepeatingUVQuad>();
            quad.LoopUVs = true;
            go.SetActive(true);
            quad.Width = 64;
            quad.Height = 32;
            Engine.Step();
            // After one step, 64x32 over a 32x32 texture repeats twice across and once up, so the
            // far corner uv[3] is (2, 1).
            Assert.Equal(new Vector2(2, 1), go.GetComponent<MeshFilter>().mesh.uv[3]);

            quad.UVOffset = new Vector2(1.25f, 0);
            // With LoopUVs the offset keeps only its fraction: 1.25 becomes 0.25.
            Assert.Equal(0.25f, quad.UVOffset.x, 5);
            // The mesh already shows the offset without a step: 2 + 0.25 across.
            Assert.Equal(new Vector2(2.25f, 1), go.GetComponent<MeshFilter>().mesh.uv[3]);

            // A custom rect shows its own part of the texture: x 8..16 and y 16..32 of 32x32.
            quad.UVOffset = Vector2.zero;
            // The chained assignment sets all three flags to true.
            quad.UseCustomPixelRect = quad.UvsSetWidth = quad.UvsSetHeight = true;
            quad.PixelRect = new Rect(8, 16, 8, 16);
            quad.InitializeUVs();
            Vector2[] uv = go.GetComponent<MeshFilter>().mesh.uv;
            // 8/32 = 0.25 and 16/32 = 0.5 give the near corner; (8+8)/32 = 0.5 and (16+16)/32 = 1
            // give the far corner.
            Assert.Equal(new[] { new Vector2(0.25f, 0.5f), new Vector2(0.5f, 1f) }, new[] { uv[1], uv[3] });
        }

        [Fact]
        public void MultiEffect_SpawnsAllSubEffectsOrOneInTurn()
        {
            // Particles and Emitted are helpers from MiniGamesATests: one builds a particle type,
            // the other reads how many particles it has emitted.
            ParticleType a = MiniGamesATests.Particles("A"), b = MiniGamesATests.Particles("B");
            var all = new MultiEffect("Both");
            all.AddSubEffect(a, Vector3.zero);
            all.AddSubEffect(b, Vector3.right);
            // In the default mode one spawn fires both sub-effects, and each emits the same count.
            all.Spawn(Vector3.zero);
            int one = MiniGamesATests.Emitted(a);
            Assert.True(one > 0);
            Assert.Equal(one, MiniGamesATests.Emitted(b));

            all.SpawnMode = MultiEffectSpawnMode.One;
            all.Spawn(Vector3.zero);
            all.Spawn(Vector3.zero);
            all.Spawn(Vector3.zero);
            // Of the three single spawns, a gets one and b gets two, so here the turns start at b.
            Assert.Equal(new[] { 2 * one, 3 * one }, new[] { MiniGamesATests.Emitted(a), MiniGamesATests.Emitted(b) });
            // Initializing an effect with no sub-effects must throw exactly Exception, even with a
            // null package.
            Assert.Throws<Exception>(() => new MultiEffect("Empty").Initialize((IResourcePackage)null));
        }

        [Fact]
        public void PhysicMaterialExtended_PicksTheEffectOfTheHighestThresholdTheForceReaches()
        {
            var material = ScriptableObject.CreateInstance<PhysicMaterialExtended>();
            MultiEffect hard = new MultiEffect("Hard"), soft = new MultiEffect("Soft");
            material.CollisionEffects = new[] { hard, soft };
            // Thresholds pair with effects by index and are listed from high to low.
            material.CollisionImpactThresholds = new[] { 10f, 1f };
            // 12 reaches 10, which gives the hard effect; 3 reaches only 1, which gives the soft
            // one; 0.5 reaches neither, which gives null.
            Assert.Same(hard, material.GetImpactEffect(12f));
            Assert.Same(soft, material.GetImpactEffect(3f));
            Assert.Null(material.GetImpactEffect(0.5f));
        }

        static AudioVariation Voice(string name)
        {
            // A one-second mono clip of 44100 samples at 44100 Hz, with one source allocated, so a
            // single play makes the variation busy.
            return new AudioVariation { Clip = AudioClip.Create(name, 44100, 1, 44100, false), AllocateNum = 1 };
        }

        [Fact]
        public void AudioEffectCollection_TakesTurnsOrPicksByIntensity()
        {
            // A collector with a volume group is created before the collection is initialized or
            // played.
            new GameObject("Audio").AddComponent<AudioEffectCollector>().SoundEffectsVolume = new VolumeGroup();
            var collection = ScriptableObject.CreateInstance<AudioEffectCollection>();
            collection.Variations = new List<AudioVariation> { Voice("Soft"), Voice("Loud") };
            collection.Initialize();

            collection.Play();
            int first = collection.LastPlayed;
            collection.Play();
            // Default play mode takes turns, so the second play picks the other variation.
            Assert.NotEqual(first, collection.LastPlayed);
            Assert.False(collection.Variations[0].Get(0).IsFree);
            Assert.False(collection.Variations[1].Get(0).IsFree);
            // Both variations' only sources are busy, and both plays are counted.
            Assert.Equal(2, collection.PlayCount);

            collection.PlayMode = AudioPlayMode.IntensityToVariation;
            // By intensity, 0.8 picks the second of the two variations and 0.2 the first.
            Assert.Same(collection.Variations[1], collection.Get(0.8f));
            Assert.Same(collection.Variations[0], collection.Get(0.2f));
        }

        [Fact]
        public void BezierCurveTweener2_MovesAStarAlongTheCurveAroundItsAnchor()
        {
            var animation = new EaseAnimation2();
            typeof(EaseAnimation2).GetField("startKey", Flags).SetValue(animation, new EaseAnimationKeyframe2 { Scale = Vector2.one });
            typeof(EaseAnimation2).GetField("endKey", Flags).SetValue(animation, new EaseAnimationKeyframe2 { Scale = new Vector2(3, 3) });
            var collection = ScriptableObject.CreateInstance<EaseAnimationCollection2>();
            collection.Animations = new List<EaseAnimation2> { animation };
            var go = new GameObject("Curve");
            go.SetActive(false);
            go.transform.position = new Vector3(1, 1, 0);
            var curve = go.AddComponent<BezierCurveTweener2>();
            // The animator reads its collection from the private _animations field; the object is
            // still inactive when it is set.
            typeof(EaseAnimator2).GetField("_animations", Flags).SetValue(curve, collection);
            curve.EndLocation = new Vector2(4, 0);
            // The chained assignment gives both control offsets the same value.
            curve.Curve1 = curve.Curve2 = new Vector2(0, 2);
            go.SetActive(true);

            Transform star = new GameObject("Star").transform;
            // At time 0.5, a cubic Bézier from (0,0) to (4,0) with controls (0,2) and (4,2), the
            // second offset from the end point, gives x 0.375·4 + 0.125·4 = 2 and y 0.375·2 +
            // 0.375·2 = 1.5. Adding the anchor (1,1) gives (3, 2.5). The second argument, -1,
            // becomes z.
            curve.Animate(star, -1f, 0.5f);
            Assert.Equal(new Vector3(3, 2.5f, -1), star.position);
            // Scale lies half way from 1 to 3, and z stays 1.
            Assert.Equal(new Vector3(2, 2, 1), star.localScale);
        }

        [Fact]
        public void ColorTweener_FadesItsQuadInThenOut()
        {
            var go = new GameObject("Fade");
            go.SetActive(false);
            var quad = go.AddComponent<SpriteQuad>();
            var fade = go.AddComponent<ColorTweener>();
            fade.StartColor = new Color32(255, 255, 255, 0);
            fade.EndColor = new Color32(255, 255, 255, 255);
            // Linear easing makes the alpha proportional to elapsed time.
            fade.Tweener.EaseType = EaseType.Linear;
            go.SetActive(true);

            // Four frames are 0.5 s; alpha near 127.5 means the default run lasts one second.
            Engine.Run(4);
            Assert.InRange(quad.Tint.a, 127, 128);
            // The frame that lands on the end still runs; the next one finishes.
            Engine.Run(5);
            Assert.False(fade.IsPlaying);
            Assert.Equal(255, quad.Tint.a);
            // Out plays back towards the start colour, and eight frames are a full second.
            fade.Out();
            Engine.Run(8);
            Assert.Equal(0, quad.Tint.a);
            // Over 2 s, 0.5 s in is a quarter of the way.
            fade.Play(2f);
            // Setting AnimationTime seeks within the current two-second play.
            fade.AnimationTime = 0.5f;
            Assert.Equal(0.5f, fade.AnimationTime, 4);
            Assert.Equal(0.25f, fade.CurrentValue, 4);
            // The linear curve gives 0.5 at 0.5, which maps to 2 + 0.5·(4 − 2) = 3.
            Assert.Equal(3f, new SimpleTween { UseCurve = true, Curve = AnimationCurve.Linear(0, 0, 1, 1), Start = 2, End = 4 }.Sample(0.5f), 4);
        }

        [Fact]
        public void Matrix2x3_MapsPointsOutAndDirectionsBack()
        {
            var m = new Matrix2x3(new Vector2(2, 3), Vector2.up);
            // The second argument is where the x axis points: right becomes up, offset by (2, 3),
            // which gives (2, 4).
            Assert.Equal(new Vector2(2, 4), m.MultiplyPoint(Vector2.right));
            // Directions go the other way: world up maps back onto right.
            Assert.Equal(Vector2.right, m.RotateIntoWorldSpace(Vector2.up));
            Assert.Equal(new Vector2(5, 7), Matrix2x3.Identity.MultiplyPoint(new Vector2(5, 7)));
            // Distance 10 over the vector's length 5 gives a time of 2.
            Assert.Equal(2f, Trajectory2.GetTime(new Vector2(3, 4), 10f));
            // 10·1 − ½·9.8·1² = 5.1.
            Assert.Equal(5.1f, Trajectory2.GetDistance(10f, 9.8f, 1f), 4);
        }
    }
}
