/*
 * Wraps one particle-emitter prefab as a single shared effect. Initialize clones the prefab once
 * at play time, switches off continuous emission, and caches the clone's velocity magnitudes and
 * energy range. Spawn and Emit calls then move that one instance and fire a burst through
 * Emit(int), so repeated spawns reuse the same emitter instead of creating objects. Lifetime
 * changes made by the Temp methods apply to a single burst, because Emit(int) restores the cached
 * range afterwards. Binary serialization stores a version, the prefab's Id and the spawn offset.
 */
using System;
using System.IO;
using Rapid.Collections;
using Rapid.IO;
using UnityEngine;
namespace Rapid.Unity
{
    [Serializable]
    public class SharedParticle : IEffectSpawner, ISpawner, IBinarySerializable, IResource
    {
        #region Constants

        /// <summary>
        /// Version tag written first by WriteBytes; ReadBytes reads the rest of the record only
        /// when the stored tag equals it.
        /// </summary>
        private const int BinVersion = 1;

        #endregion

        #region Fields

        public ParticleEmitterExtended prefab;
        public Vector3 spawnOffset;

        private GameObject _instance = null;
        private ParticleEmitter _emitter = null;
        private ParticleEmitterExtended _emitterSys = null;
        /// <summary>
        /// Set by the Temp methods so the next Emit(int) knows to put the cached energy range back.
        /// </summary>
        private bool _tempChanged = false;

        /// <summary>
        /// Velocity magnitudes cached in Initialize and used by GetLifeTime.
        /// </summary>
        private float _localVelocity = 0;
        private float _worldVelocity = 0;

        /// <summary>
        /// Hold the emitter's minEnergy and maxEnergy as read in Initialize; scaling and the
        /// restore after each burst work from these values.
        /// </summary>
        private float _minEmit = 0;
        private float _maxEmit = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Setting these changes what ScaleLifeTimeTemp multiplies and what each burst restores the
        /// emitter to.
        /// </summary>
        public float MinEmit
        {
            get { return _minEmit; }
            set { _minEmit = value; }
        }

        public float MaxEmit
        {
            get { return _maxEmit; }
            set { _maxEmit = value; }
        }

        public string Id
        {
            get { return prefab.name; }
        }

        public string Name
        {
            get { return prefab.Name; }
        }

        public ParticleEmitter Emitter
        {
            get { return _emitter; }
        }

        #endregion

        #region IEffect Interface

        public bool OneShot
        {
            get { return true; }
        }

        public float MinLifeTime
        {
            get { return _emitter.minEnergy; }
        }

        public float MaxLifeTime
        {
            get { return _emitter.maxEnergy; }
        }

        /// <summary>
        /// Midpoint of the energy range; for example, a min of 1 and a max of 3 give 2.
        /// </summary>
        public float LifeTime
        {
            get { return _emitter.minEnergy + (_emitter.maxEnergy - _emitter.minEnergy) * 0.5f; }
        }

        public GameObject Prefab
        {
            get { return prefab.gameObject; }
        }

        public int Instances
        {
            get { return 1; }
        }

        public GameObject GetInstance(int index)
        {
            return _instance;
        }

        public IEffect IGetEffect()
        {
            return null;
        }

        public void Dispose()
        {
            _emitter = null;
            _emitterSys = null;
            if (_instance != null) GameObject.Destroy(_instance);
            _instance = null;
        }

        /// <summary>
        /// Runs only in play mode, and only while no instance exists. The emitter, its extension
        /// component and every cached value come from the clone, so all emit and lifetime members
        /// depend on this having run first.
        /// </summary>
        public void Initialize()
        {
            if (!Application.isPlaying) return;

            if (_instance != null) return;
            _instance = (GameObject)GameObject.Instantiate(prefab.gameObject);
            _instance.hideFlags = HideFlags.None;
            _emitter = _instance.GetComponent<ParticleEmitter>();
            // With continuous emission off, the instance fires only when Emit is called.
            _emitter.emit = false;
            _emitterSys = _instance.GetComponent<ParticleEmitterExtended>();

            _localVelocity = _emitter.localVelocity.Magnitude();
            _worldVelocity = _emitter.worldVelocity.Magnitude();

            _minEmit = _emitter.minEnergy;
            _maxEmit = _emitter.maxEnergy;
        }

        /// <summary>
        /// Time to cover the distance at the cached speed; for example, 10 units at speed 5 gives
        /// 2.
        /// </summary>
        public float GetLifeTime(float distance, bool local)
        {
            float velocity = local ? _localVelocity : _worldVelocity;
            return distance / velocity;
        }

        public void SetLifeTimeTemp(float min, float max)
        {
            _emitter.minEnergy = min;
            _emitter.maxEnergy = max;
            _tempChanged = true;
        }

        public void ScaleLifeTimeTemp(float scale)
        {
            _emitter.minEnergy = _minEmit * scale;
            _emitter.maxEnergy = _maxEmit * scale;
            _tempChanged = true;
        }

        /// <summary>
        /// The travel time is used as a scale factor on the baseline range, not as the lifetime
        /// itself; for example, distance 10 at speed 5 doubles both bounds.
        /// </summary>
        public void ScaleLifeTimeByDistanceTemp(float distance, bool local)
        {
            ScaleLifeTimeTemp(GetLifeTime(distance, local));
        }

        /// <summary>
        /// The restore comes after the burst, so the particles just emitted keep the temporary
        /// energies while later bursts start from the baseline.
        /// </summary>
        public void Emit(int amount)
        {
            _emitter.Emit(amount);
            if (_tempChanged)
            {
                _tempChanged = false;
                _emitter.minEnergy = _minEmit;
                _emitter.maxEnergy = _maxEmit;
            }
        }

        /// <summary>
        /// The offset is added unrotated here; the overload that takes a rotation turns it first.
        /// </summary>
        public void Emit(Vector3 position, int amount)
        {
            position += spawnOffset;
            _instance.transform.localPosition = position;
            Emit(amount);
        }

        public void Emit(Vector3 position, Quaternion rotation, int amount)
        {
            // Rotating the offset keeps it fixed relative to the effect's facing; for example, an
            // offset of (0,0,1) under a 90-degree turn about the y axis becomes (1,0,0).
            position += (rotation * spawnOffset);
            _instance.transform.localPosition = position;
            _instance.transform.localRotation = rotation;
            Emit(amount);
        }

        public void Emit()
        {
            Emit(_emitterSys.DefaultEmit);
        }

        /// <summary>
        /// Unlike Emit(position, amount), this overload places the instance at position without
        /// adding spawnOffset.
        /// </summary>
        public void Emit(Vector3 position)
        {
            _instance.transform.localPosition = position;
            Emit(_emitterSys.DefaultEmit);
        }

        public void Emit(Vector3 position, Quaternion rotation)
        {
            Emit(position, rotation, _emitterSys.DefaultEmit);
        }

        public void Spawn(Vector3 position)
        {
            Emit(position);
        }

        public void Spawn(Vector3 position, Quaternion rotation)
        {
            Emit(position, rotation);
        }

        public void SpawnIntensity(Vector3 position, float intensity)
        {
            // Burst size is the default emit amount times intensity, rounded up; for example, a
            // default of 5 and an intensity of 0.5 give 3 particles.
            Emit(position, Mathr.CeilInt(_emitterSys.DefaultEmit * intensity));
        }

        public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity)
        {
            Emit(position, rotation, Mathr.CeilInt(_emitterSys.DefaultEmit * intensity));
        }

        /// <summary>
        /// Emits at once with the default amount through Emit(position, rotation).
        /// </summary>
        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay)
        {
            Emit(position, rotation);
        }

        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity)
        {
            Emit(position, rotation);
        }

        /// <summary>
        /// Sets only the lower energy bound to the duration for this burst, then puts the previous
        /// value back after the burst.
        /// </summary>
        public void SpawnDuration(Vector3 position, float duration)
        {
            float ld = _emitter.minEnergy;
            _emitter.minEnergy = duration;
            Emit(position);
            _emitter.minEnergy = ld;
        }

        #endregion

        #region IBinarySerializable Interface

        #region Binary

        /// <summary>
        /// For the current version, reads the stored name and then the spawn offset. The name is
        /// only read to advance the stream. Any other version reads nothing further.
        /// </summary>
        public void ReadBytes(BinaryReader reader)
        {
            int version = reader.ReadInt32();

            string name;
            switch (version)
            {
                case BinVersion:
                    name = reader.ReadString();
                    spawnOffset = reader.ReadVector3();
                    break;
            }
        }

        /// <summary>
        /// Field order must match ReadBytes: version, then Id, which is the prefab's name, then the
        /// offset.
        /// </summary>
        public void WriteBytes(BinaryWriter writer)
        {
            writer.Write(BinVersion);
            writer.Write(Id);
            writer.Write(spawnOffset);
        }

        #endregion

        #endregion

    }
}
