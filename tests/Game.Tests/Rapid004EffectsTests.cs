/*
 * Tests object pools, a colour fade, audio voice allocation and volume, and eased 2D animation,
 * driving them frame by frame through Engine.Step and Engine.Run. Each test starts from a reset
 * Engine and RapidRuntime with a new global Clock, and RTime.SmoothDelta is set to 0.125, so one
 * frame counts as 1/8 s and four frames as half a second; Dispose resets both again and restores
 * 1/60. Helpers build pools, audio collectors, variations and animators in code, with SetField
 * writing the private fields an asset would fill. Audio tests create the collector before any
 * variation.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rapid;
using Rapid.Unity;
using Rapid.Xml;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Pooling, audio voices, easing (004_Rapid), run on the engine stand-in's frames.
    public class Rapid004EffectsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and Dispose
        /// after it.
        /// </summary>
        public Rapid004EffectsTests()
        {
            Engine.Reset();
            RapidRuntime.Dispose();
            // A global clock that is not ticked: real time runs, frame time stays fixed.
            new Clock(true, true);
            // The frame counts and expected positions in the fade and ease tests are worked out
            // from this 1/8 s frame.
            RTime.SmoothDelta = 0.125f;
        }

        public void Dispose()
        {
            Engine.Reset();
            RapidRuntime.Dispose();
            // Restores the per-frame delta so later tests see 1/60 again.
            RTime.SmoothDelta = 1f / 60f;
        }

        // Stands for the values Unity loads into serialized private fields from an asset.
        static void SetField(object target, string name, object value)
        {
            var type = target.GetType();
            FieldInfo field = null;
            // Type.GetField does not return private fields declared on a base type, so the search
            // walks up the base types until one declares the name.
            while (field == null && type != null)
            {
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                type = type.BaseType;
            }
            // If no type declares the name, field is still null here and the call throws, failing
            // the test.
            field.SetValue(target, value);
        }

        /// <summary>
        /// maxNum 0 leaves the pool uncapped and allocate creates that many objects up front, as
        /// the tests below show.
        /// </summary>
        static Pool NewPool(int maxNum, int allocate)
        {
            var prefab = new GameObject("Coin");
            prefab.AddComponent<PooledObject>();
            prefab.SetActive(false);
            return new Pool(prefab, maxNum, allocate, false, false, true, "Generic", false, false);
        }

        class Listener : ISpawnerListener<IPooled>
        {
            public int Created, Spawned, Destroyed;
            public void OnCreateObject(ISpawner<IPooled> spawner, IPooled obj) { Created++; }
            public void OnDestroyObject(ISpawner<IPooled> spawner, IPooled obj) { Destroyed++; }
            public void OnSpawnObject(ISpawner<IPooled> spawner, IPooled obj) { Spawned++; }
        }

        [Fact]
        public void Pool_SpawnsDespawnsAndReusesObjects()
        {
            // Two objects exist before any spawn, and both start inactive.
            Pool pool = NewPool(0, 2);
            Assert.Equal(2, pool.Instances);
            Assert.All(pool.GetAllObjects(), p => Assert.False(p.Active));

            IPooled a = pool.SpawnGet(new Vector3(1, 2, 0));
            IPooled b = pool.SpawnGet(new Vector3(3, 4, 0));
            Assert.NotSame(a, b);
            Assert.True(a.Active);
            Assert.Equal(new Vector3(1, 2, 0), a.Position3);
            Engine.Step();

            a.DeSpawn();
            Assert.False(a.Active);
            Assert.True(a.IsRecycable);
            IPooled c = pool.SpawnGet(new Vector3(5, 6, 0));
            // The despawned object is handed out again with its new position, so the instance
            // count stays at 2.
            Assert.Same(a, c);
            Assert.Equal(new Vector3(5, 6, 0), c.Position3);
            Assert.Equal(2, pool.Instances);

            pool.DeSpawnAll();
            Assert.False(b.Active);
        }

        [Fact]
        public void Pool_WithOneFreeObjectReusesIt()
        {
            // With nothing allocated up front, the first spawn creates the only object and the
            // second reuses it.
            Pool pool = NewPool(0, 0);
            IPooled a = pool.SpawnGet(Vector3.zero);
            a.DeSpawn();
            Assert.Same(a, pool.SpawnGet(Vector3.zero));
            Assert.Equal(1, pool.Instances);
        }

        [Fact]
        public void Pool_CappedPoolHandsOutFreeObjectsUpToItsLimit()
        {
            Pool single = NewPool(1, 0);
            IPooled only = single.SpawnGet(Vector3.zero);
            Assert.NotNull(only);
            // Once the single capped object is out, every way of spawning returns null rather than
            // growing the pool, including delayed spawns and spawns through a PoolReference.
            Assert.Null(single.GetObject(Vector3.zero));
            Assert.Null(single.SpawnGet(Vector3.zero));
            Assert.Null(single.SpawnGet(Vector3.zero, Quaternion.identity));
            Assert.Null(single.SpawnGetDelayed(Vector3.zero, Quaternion.identity, 0.1f));
            Assert.Null(new PoolReference(single).SpawnGet(Vector3.zero));

            Pool pool = NewPool(2, 0);
            IPooled a = pool.SpawnGet(Vector3.zero);
            IPooled b = pool.SpawnGet(Vector3.zero);
            Assert.Null(pool.GetObject(Vector3.zero));
            b.DeSpawn();
            // Despawning b frees a slot in the full pool, and the next spawn returns that same
            // object.
            Assert.Same(b, pool.SpawnGet(Vector3.zero));
            Assert.Equal(2, pool.Instances);
        }

        [Fact]
        public void Pool_ChecksTheLastLeasedSlotToo()
        {
            // Runs once uncapped and once capped at 3, both with three objects made up front, and
            // in both the object in the final slot must be found again after it is released.
            foreach (int cap in new[] { 0, 3 })
            {
                Pool pool = NewPool(cap, 3);
                IPooled[] leased = { pool.SpawnGet(Vector3.zero), pool.SpawnGet(Vector3.zero), pool.SpawnGet(Vector3.zero) };
                if (cap > 0) Assert.Null(pool.GetObject(Vector3.zero));
                leased[2].DeSpawn();
                Assert.Same(leased[2], pool.SpawnGet(Vector3.zero));
                Assert.Equal(3, pool.Instances);
            }
        }

        [Fact]
        public void Pool_DelayedSpawnActivatesAfterTheDelay()
        {
            Pool pool = NewPool(0, 0);
            // The object is returned at once but only becomes active after the delay, at the
            // requested position.
            IPooled late = pool.SpawnGetDelayed(new Vector3(2, 0, 0), Quaternion.identity, 0.1f);
            Engine.Run(3);
            Assert.False(late.Active);
            Engine.Run(5);
            Assert.True(late.Active);
            Assert.Equal(new Vector3(2, 0, 0), late.Position3);
        }

        [Fact]
        public void Pool_ReservedObjectsAreNotRecycled()
        {
            Pool pool = NewPool(0, 1);
            IPooled a = pool.SpawnGet(Vector3.zero);
            a.Reserved = true;
            a.DeSpawn();
            // The reserved object stays out of reuse even though it was despawned, so a second
            // instance is created.
            IPooled b = pool.SpawnGet(Vector3.zero);
            Assert.NotSame(a, b);
            // Despawning and clearing the flags makes the reserved object recyclable again.
            pool.DeSpawnAndUnReserveAll();
            Assert.False(a.Reserved);
            Assert.True(a.IsRecycable);
        }

        [Fact]
        public void Pool_SavesActiveObjectsAndLoadsThemBack()
        {
            Pool pool = NewPool(0, 0);
            pool.SpawnGet(new Vector3(1, 2, 3));
            pool.SpawnGet(new Vector3(4, 5, 6)).DeSpawn();
            // Only the active object is written, so the node has one child, and the type attribute
            // carries the prefab's name.
            XmlNode saved = pool.Save();
            Assert.Equal("Coin", saved.GetAttribute("Type").Value);
            Assert.Equal(1, saved.Count);

            pool.DeSpawnAll();
            // Loading after DeSpawnAll brings back one active object at the saved position.
            pool.Load(saved);
            var active = pool.GetAllObjects().FindAll(p => p.Active);
            Assert.Single(active);
            Assert.Equal(new Vector3(1, 2, 3), active[0].Position3);
        }

        [Fact]
        public void Pool_LoadSkipsWhatAFullPoolCannotTakeAndPlacesNodesWithoutPosition()
        {
            Pool pool = NewPool(1, 0);
            var saved = new XmlNode("Pool");
            saved.Add(new XmlNode("PooledObject"));
            pool.Load(saved);
            // A saved child without a position still spawns, placed at the origin.
            IPooled only = Assert.Single(pool.GetAllObjects());
            Assert.True(only.Active);
            Assert.Equal(Vector3.zero, only.Position3);

            // The pool's one object is already active and the cap is 1, so loading again adds
            // nothing.
            pool.Load(pool.Save());
            Assert.Equal(1, pool.Instances);
        }

        [Fact]
        public void Pool_TellsListenersAndRemovesObjects()
        {
            Pool pool = NewPool(0, 0);
            var listener = new Listener();
            pool.Register(listener);
            IPooled a = pool.SpawnGet(Vector3.zero);
            pool.SpawnGet(Vector3.zero);
            // The listener was registered before any spawn, so each of the two new objects is
            // reported both as created and as spawned.
            Assert.Equal(2, listener.Created);
            Assert.Equal(2, listener.Spawned);

            pool.Remove(a);
            // The removal takes effect once a frame has run.
            Engine.Step();
            Assert.Equal(1, pool.Instances);
            Assert.False(pool.Contains(a));
            // Unity's overloaded == reports a destroyed object as null even though the C#
            // reference is not, so Assert.Null could not be used here.
            Assert.True(a.gameObject == null);
            // A pool built without a prefab throws.
            Assert.Throws<Exception>(() => new Pool(null, 0, 0, false, false, true, "Generic", false, false));
        }

        /// <summary>
        /// Clone copies Count from the source, the state CloneObject must carry over.
        /// </summary>
        class Counter : PooledObject
        {
            public int Count;
            public override void Clone(Rapid.Unity.ICloneable source) { Count = ((Counter)source).Count; }
        }

        /// <summary>
        /// The same checks run with lazyClone both off and on.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Pool_CloneObjectCopiesTheSourceObjectsState(bool lazyClone)
        {
            var prefab = new GameObject("Counter");
            prefab.AddComponent<Counter>();
            prefab.SetActive(false);
            var pool = new Pool(prefab, 0, 0, false, false, true, "Generic", lazyClone, false);
            IPooled source = pool.SpawnGet(new Vector3(1, 2, 0));
            // A used object for the clone, woken up so its component cache is filled.
            pool.SpawnGet(Vector3.zero).DeSpawn();
            ((Counter)source).Count = 5;

            IPooled clone = pool.CloneObject(source);

            Assert.NotSame(source, clone);
            Assert.Equal(5, ((Counter)clone).Count);
            Assert.Equal(new Vector3(1, 2, 0), clone.Position3);
        }

        /// <summary>
        /// Gives FadeOutRemove an IColorable to write into; the test reads only Tint.
        /// </summary>
        class Tinted : MonoBehaviour, IColorable
        {
            public string Name { get { return name; } }
            public Color32 Tint { get; set; }
            public byte Opacity { get; set; }
            public float OpacityPercent { get; set; }
        }

        [Fact]
        public void FadeOutRemove_FadesFromStartToEndColourThenDespawns()
        {
            var go = new GameObject("Fade");
            var tinted = go.AddComponent<Tinted>();
            var fade = go.AddComponent<FadeOutRemove>();
            fade.StartColor = new Color32(255, 255, 255, 255);
            fade.EndColor = new Color32(255, 255, 255, 0);
            // At 1/8 s per frame, a 4 s fade takes 32 frames.
            fade.Duration = 4f;
            fade.Spawn();
            Assert.Equal(fade.StartColor, tinted.Tint);

            // Frames of 1/8 s: one frame in, the colour has moved 1/32 of the way.
            Engine.Step();
            // 255 × 31/32 ≈ 247.03, stored as 247.
            Assert.Equal(247, tinted.Tint.a);
            Engine.Run(15);
            // After 16 of 32 frames the alpha is 127.5, and 127 is expected.
            Assert.Equal(127, tinted.Tint.a);
            Engine.Run(16);
            // After all 32 frames the alpha reaches 0 and the fade object is no longer active.
            Assert.Equal(0, tinted.Tint.a);
            Assert.False(fade.Active);
        }

        static AudioEffectCollector NewCollector()
        {
            var collector = new GameObject("Audio").AddComponent<AudioEffectCollector>();
            // The collector is added in code, so its volume group is set here.
            collector.SoundEffectsVolume = new VolumeGroup();
            return collector;
        }

        static AudioVariation NewVariation(int maxNum, int allocate, bool overwrite)
        {
            var variation = new AudioVariation();
            // 44100 samples at 44100 Hz make a one-second mono clip.
            variation.Clip = AudioClip.Create("Hit", 44100, 1, 44100, false);
            variation.MaxNum = maxNum;
            variation.AllocateNum = allocate;
            variation.OverwriteFirstPlayed = overwrite;
            variation.Initialize(null);
            return variation;
        }

        [Fact]
        public void AudioVariation_TakesFreeVoicesAndGrowsUpToItsLimit()
        {
            NewCollector();
            AudioVariation variation = NewVariation(2, 1, false);
            Assert.Equal(1, variation.InstanceCount);
            // Voice names are numbered from 1.
            Assert.Equal("Sound_Hit_1", variation.Get(0).name);

            variation.Play();
            Assert.False(variation.Get(0).IsFree);
            variation.Play();
            Assert.Equal(2, variation.InstanceCount);
            Assert.Equal("Sound_Hit_2", variation.Get(1).name);
            // Both voices busy and the limit reached: the request is dropped.
            Assert.Null(variation.Get());
            variation.Play();
            Assert.Equal(2, variation.InstanceCount);

            // After the one-second clip both voices are free again and are used in turn.
            Engine.Run(70);
            Assert.True(variation.Get(0).IsFree);
            // Consecutive Get calls hand out the free voices in turn: voice 0 first, then voice 1.
            Assert.Same(variation.Get(0), variation.Get());
            Assert.Same(variation.Get(1), variation.Get());
        }

        [Fact]
        public void AudioVariation_ReusesTheLastPlayedVoiceOnceItStops()
        {
            NewCollector();
            AudioVariation variation = NewVariation(3, 3, false);
            variation.Play();
            variation.Play();
            variation.Play();
            // All three voices are playing; stopping the last one makes it the voice Get returns.
            variation.Get(2).Stop();
            Assert.Same(variation.Get(2), variation.Get());
        }

        [Fact]
        public void AudioVariation_OverwriteTakesTheNextVoiceEvenWhilePlaying()
        {
            NewCollector();
            AudioVariation variation = NewVariation(2, 2, true);
            variation.Play();
            variation.Play();
            // With overwrite on and both voices busy, Get returns a playing voice rather than
            // null, and the pool does not grow.
            AudioEffect next = variation.Get();
            Assert.NotNull(next);
            Assert.False(next.IsFree);
            Assert.Equal(2, variation.InstanceCount);
        }

        [Fact]
        public void AudioVariation_OverwriteGrowsThePoolWhileUnderItsLimit()
        {
            NewCollector();
            AudioVariation variation = NewVariation(3, 1, true);
            variation.Play();
            variation.Play();
            // Under its limit of 3, the second play adds a voice instead of overwriting voice 0,
            // which keeps playing.
            Assert.Equal(2, variation.InstanceCount);
            Assert.False(variation.Get(0).IsFree);
        }

        [Fact]
        public void AudioEffectCollector_StartKeepsTheSavedAudioOff()
        {
            // The saved setting is written before the collector exists, so its first frame reads
            // it and pauses the listener.
            PlayerPrefs.SetInt("AudioEnabled", 0);
            try
            {
                NewCollector();
                Engine.Step();
                Assert.True(AudioListener.pause);
            }
            finally
            {
                // PlayerPrefs and AudioListener.pause are global, so they are restored even when
                // an assert fails.
                PlayerPrefs.DeleteKey("AudioEnabled");
                AudioListener.pause = false;
            }
        }

        [Fact]
        public void AudioVariation_VolumeFollowsTheSoundEffectsGroupAndPlaysAreThrottled()
        {
            AudioEffectCollector collector = NewCollector();
            Engine.Step();
            // 1.4 is clamped to 1, and the clamped value is also saved to PlayerPrefs.
            collector.SetSoundEffectsVolume(1.4f);
            Assert.Equal(1f, collector.SoundEffectsVolume.Volume);
            Assert.Equal(1f, PlayerPrefs.GetFloat("SoundEffectsVolume", 0f));
            collector.SetSoundEffectsVolume(0.5f);

            AudioVariation variation = NewVariation(0, 1, false);
            variation.MasterVolume = 0.8f;
            variation.Play(new Vector3(1, 0, 0));
            AudioEffect voice = variation.Get(0);
            // The voice volume is the group volume times the master volume: 0.5 × 0.8 = 0.4.
            Assert.Equal(0.4f, voice.audio.volume, 4);
            // The position passed to Play becomes the voice's local position.
            Assert.Equal(new Vector3(1, 0, 0), voice.transform.localPosition);

            // Within the minimum time between plays further plays are dropped (the busy voice
            // would otherwise make the pool grow).
            variation.MinTimeBetween = 10f;
            variation.Play();
            variation.Play();
            Assert.Equal(1, variation.InstanceCount);
        }

        [Fact]
        public void AudioEffect_PauseKeepsTheVoiceBusyAndLoopsNeverEnd()
        {
            NewCollector();
            AudioVariation variation = NewVariation(0, 1, false);
            AudioEffect voice = variation.PlayLooped(Vector3.zero);
            Assert.False(voice.OneShot);
            // 120 frames are 15 s, well past the one-second clip, yet the looped voice stays busy.
            Engine.Run(120);
            Assert.False(voice.IsFree);
            variation.Pause(true);
            Assert.False(voice.audio.isPlaying);
            // A paused voice is silent but still counts as busy, so it is not handed out again.
            Assert.False(voice.IsFree);
            variation.Pause(false);
            Assert.True(voice.audio.isPlaying);
            voice.Stop();
            Assert.True(voice.IsFree);
        }

        static EaseAnimator2 NewAnimator(EaseAnimation2 animation, LoopMode loop, float delay)
        {
            var collection = ScriptableObject.CreateInstance<EaseAnimationCollection2>();
            collection.Animations = new List<EaseAnimation2> { animation };
            var go = new GameObject("Animated");
            // The object stays inactive until the private fields are set, so the animator's
            // activation-time code already sees the collection, loop mode and delay.
            go.SetActive(false);
            var animator = go.AddComponent<EaseAnimator2>();
            SetField(animator, "_animations", collection);
            SetField(animator, "_loop", loop);
            SetField(animator, "_delay", delay);
            go.SetActive(true);
            return animator;
        }

        static EaseAnimation2 NewAnimation(Vector2 from, Vector2 to, EaseType ease)
        {
            var animation = new EaseAnimation2();
            SetField(animation, "startKey", new EaseAnimationKeyframe2 { Position = from });
            // Only the end key sets scale (2, 3) and rotation 90, and only the position ease is
            // chosen; the animation lasts 1 s.
            SetField(animation, "endKey", new EaseAnimationKeyframe2 { Position = to, Scale = new Vector2(2, 3), Rotation = 90f });
            SetField(animation, "time", 1f);
            animation.PositionEase = ease;
            return animation;
        }

        [Fact]
        public void EaseAnimator2_ReachesItsTargetAndStops()
        {
            EaseAnimator2 animator = NewAnimator(NewAnimation(Vector2.zero, new Vector2(10, 4), EaseType.QuadEaseOut), LoopMode.None, 0f);
            Assert.True(animator.IsPlaying);

            // Frames of 1/8 s: half way after four, where an ease-out curve has gone three
            // quarters of the distance.
            Engine.Run(4);
            // Quad ease-out at t 0.5 gives 1 − 0.5² = 0.75, so x = 10 × 0.75 = 7.5 and y = 4 ×
            // 0.75 = 3.
            Assert.Equal(7.5f, animator.transform.position.x, 3);
            Assert.Equal(3f, animator.transform.position.y, 3);

            Engine.Run(4);
            Assert.False(animator.IsPlaying);
            // Eight frames make the whole second, so the end key is reached exactly and playback
            // stops.
            Assert.Equal(new Vector3(10, 4, 0), animator.transform.position);
            // The 2D scale leaves z at 1.
            Assert.Equal(new Vector3(2, 3, 1), animator.transform.localScale);
            // Rotations are compared through their z Euler angles rather than as quaternions.
            Assert.Equal(Radians2.EulerDegreesZ(90f).eulerAngles.z, animator.transform.rotation.eulerAngles.z, 3);
        }

        [Fact]
        public void EaseAnimator2_DelaysAndPingPongs()
        {
            EaseAnimator2 animator = NewAnimator(NewAnimation(Vector2.zero, new Vector2(10, 0), EaseType.Linear), LoopMode.PingPong, 0.5f);
            Engine.Run(3);
            // Three frames are 0.375 s, still inside the 0.5 s delay.
            Assert.Equal(0f, animator.transform.position.x, 3);
            // The frame the delay runs out already moves the animation.
            Engine.Run(1);
            // One linear frame is 1/8 of the 10 units: 1.25.
            Assert.Equal(1.25f, animator.transform.position.x, 3);

            // At the end the direction turns and the animation runs back.
            Engine.Run(7);
            // Seven more frames make 8 frames of motion, the full second, so x is at 10, the
            // direction has turned and playback goes on.
            Assert.True(animator.Reverse);
            Assert.True(animator.IsPlaying);
            Assert.Equal(10f, animator.transform.position.x, 3);
            Engine.Run(2);
            // Two frames back: 10 − 2 × 1.25 = 7.5.
            Assert.Equal(7.5f, animator.transform.position.x, 3);
        }

        [Theory]
        [InlineData(EaseType.Linear, 0.25f, 0.25f)]
        [InlineData(EaseType.QuadEaseIn, 0.5f, 0.25f)]
        [InlineData(EaseType.SineEaseInOut, 0.5f, 0.5f)]
        [InlineData(EaseType.CircEaseInOut, 1f, 1f)]
        [InlineData(EaseType.BounceEaseOut, 1f, 1f)]
        [InlineData(EaseType.ElasticEaseInOut, 0f, 0f)]
        public void EaseMath_CurvesRunFromStartToEnd(EaseType type, float t, float expected)
        {
            Assert.Equal(expected, EaseMath.Animate(type, t, 0f, 1f), 4);
            // The same curve mapped from 10 to 20 gives 10 + expected × 10.
            Assert.Equal(10f + expected * 10f, EaseMath.Animate(type, t, 10f, 20f), 3);
        }

        [Fact]
        public void EaseMath_PunchSwingsAndSettles()
        {
            Assert.Equal(0f, EaseMath.Punch(0f));
            // The second argument stretches time: t 0.3 over 2 matches t 0.15 by default, and t 2
            // over 2 is the end, where the swing has settled at 0.
            Assert.Equal(0f, EaseMath.Punch(2f, 2f));
            Assert.True(EaseMath.Punch(0.075f) > 0.5f);
            Assert.Equal(EaseMath.Punch(0.3f, 2f), EaseMath.Punch(0.15f), 5);
        }
    }
}
