/*
 * Abstract base for pooled 2D particle emitters. It holds the serialized emission settings, such
 * as lifetime, speed, direction, spin and limits, while subclasses supply Step and Emit(int).
 * Update adds rate times raw delta to a timer and emits the default batch when the timer reaches
 * 1, then advances the particles through Step with the smoothed delta. The position, rotation and
 * intensity overloads of Emit and Spawn move the transform relative to _emitOffset before calling
 * the abstract Emit. Awake must run before emitting, so that the randomizer exists and the
 * reciprocal of the maximum lifetime is cached. InitValues refreshes that reciprocal after
 * lifetimes change.
 */
using Rapid.Collections;
using Rapid.IO;
using UnityEngine;
using Rapid;
using System;
using Object = System.Object;

namespace Rapid.Unity
{
    public abstract class BaseEmitter2 : PooledObject, IParticleSystem
    {
        [SerializeField]
        protected Vector2 _force = Vector2.zero;

        [SerializeField]
        protected float _damping;

        public bool PlayOnAwake = false;
        public bool EmitEnabled = false;
        /// <summary>
        /// Accumulates fractional batches between frames; each whole unit becomes one batch of
        /// _defaultEmit particles.
        /// </summary>
        protected float _emitTimer = 0f;

        [SerializeField]
        protected float _emitRate = 1f;

        protected int _activeParticles = 0;

        [SerializeField]
        protected float _minRandomLifetime = 1;

        [SerializeField]
        protected float _maxRandomLifetime = 1;

        /// <summary>
        /// Cached 1 / _maxRandomLifetime, set in Awake and InitValues; a maximum lifetime of zero
        /// makes it infinity.
        /// </summary>
        protected float _maxRandomLifetimeOver1 = 1f;

        [SerializeField]
        protected float _minRandomSpeed = 1f;

        [SerializeField]
        protected float _maxRandomSpeed = 10f;

        [SerializeField]
        protected float _minRandomDirection = 0f;

        [SerializeField]
        protected float _maxRandomDirection = 360f;

        /// <summary>
        /// Half-width of the range used by GetRandomDirectionNudge: the default 5 gives values
        /// between -5 and 5.
        /// </summary>
        [SerializeField]
        protected float _randomDirectionNudge = 5f;

        [SerializeField]
        protected bool _evenSpreadDirection = true;

        [SerializeField]
        protected float _startRotation = 0f;

        [SerializeField]
        protected float _minRandomAngularVelocity = 0;

        [SerializeField]
        protected float _maxRandomAngularVelocity = 0;

        [SerializeField]
        protected Vector2 _startForce = new Vector2(0.0f, 1f);

        [SerializeField]
        protected float _zOverLifeTime = 0f;

        [SerializeField]
        protected Space _simulationSpace = Space.Self;

        [SerializeField]
        protected int _maxParticles = 256;

        [SerializeField]
        protected float _gravityMultiplier = 1.0f;

        [SerializeField]
        protected EmitterShape2 _emitterShape = EmitterShape2.Point;

        /// <summary>
        /// Batch size for the parameterless Emit, for each timer tick in Update, and the base that
        /// intensity multiplies.
        /// </summary>
        [SerializeField]
        protected int _defaultEmit = 1;
        [SerializeField]
        protected Vector3 _emitOffset = Vector3.zero;

        /// <summary>
        /// When set, SetPosition(Vector3) takes only x and y from the position and offset.
        /// </summary>
        [SerializeField]
        protected bool _lockZ = false;

        [SerializeField]
        protected bool _overrideDirectionOnEmit = false;

        [SerializeField]
        protected bool _overrideRotationOnEmit = false;

        /// <summary>
        /// Stays null until Awake supplies a UnityRandomizer, unless one is assigned through
        /// Randomizer first; an assigned one is kept.
        /// </summary>
        protected IRandomNumberGenerator _randomizer = null;

        public IRandomNumberGenerator Randomizer
        {
            get { return _randomizer; }
            set { _randomizer = value; }
        }

        public string Id { get { return name; } }
        /// <summary>
        /// Any emitter without continuous emission counts as one-shot.
        /// </summary>
        public bool OneShot { get { return !EmitEnabled; } }

        public float MinLifeTime
        {
            get
            {
                return _minRandomLifetime;
            }
        }

        public float MaxLifeTime
        {
            get
            {
                return _maxRandomLifetime;
            }
        }

        /// <summary>
        /// Reports the upper lifetime bound, not an average.
        /// </summary>
        public float LifeTime
        {
            get
            {
                return _maxRandomLifetime;
            }
        }

        #region Collection Access / Serialization 

        public override GameObject Prefab
        {
            // Looked up by matching object name in ResourceCollector.Current.Effects; this needs a
            // current collector and yields null when no effect has this name.
            get { return ResourceCollector.Current.Effects.Find(e => e.name == this.name); }
        }

        public int Instances
        {
            // Always a single instance, the emitter's own GameObject; GetInstance ignores its
            // index.
            get { return 1; }
        }

        public GameObject GetInstance(int index)
        {
            return gameObject;
        }

        public virtual IEffect IGetEffect()
        {
            return null;
        }

        /// <summary>
        /// The time particles take to cover the distance at the mean start speed; world distances
        /// are measured against the emitter's scale.
        /// </summary>
        public float CalculateLifeTimeOverDistance(float distance, bool local)
        {
            // Mean start speed, for example speeds 1 and 10 give 5.5. Locally, a distance of 11
            // then takes 2 seconds. In world space with lossyScale.x of 2 the speed becomes 11, so
            // it takes 1 second. A mean speed of zero divides by zero.
            float speed = (_minRandomSpeed + _maxRandomSpeed) * 0.5f;
            if (!local) speed *= CachedTransform.lossyScale.x;
            return distance / speed;
        }

        public void ScaleLifeTime(float scale)
        {
            // Both bounds are multiplied, and InitValues then refreshes the cached reciprocal; a
            // lifetime range of 1 to 2 scaled by 3 becomes 3 to 6.
            _minRandomLifetime *= scale;
            _maxRandomLifetime *= scale;
            InitValues();
        }

        public void ScaleLifeTimeByDistance(float distance, bool local)
        {
            // The travel time is used as a multiplier, not as the new lifetime: with a range of
            // 0.5 to 1 and a travel time of 2, the range becomes 1 to 2.
            ScaleLifeTime(CalculateLifeTimeOverDistance(distance, local));
        }

        #endregion

        #region Abstract / Virtual Methods

        public abstract void Step(float delta);
        public abstract void Emit(int amount);

        #endregion 

        #region Emit
        public void SetPosition(Vector3 position)
        {
            // Positions are local and always offset by _emitOffset; the two-argument
            // SetLocalPosition receives no z value.
            if (_lockZ)
                CachedTransform.SetLocalPosition(_emitOffset.x + position.x, _emitOffset.y + position.y);
            else
                CachedTransform.localPosition = _emitOffset + position;
        }

        public void SetPosition(Vector2 position)
        {
            CachedTransform.SetLocalPosition(_emitOffset.x + position.x, _emitOffset.y + position.y);
        }

        public void Emit(Vector3 position, int amount)
        {
            SetPosition(position);
            Emit(amount);
        }

        public void Emit(Vector3 position, Quaternion rotation, int amount)
        {
            SetPosition(position);
            // Rotation is set before the abstract Emit runs, so the new particles see the new
            // orientation.
            CachedTransform.localRotation = rotation;
            Emit(amount);
        }

        public void Emit()
        {
            Emit(_defaultEmit);
        }

        public void Emit(Vector3 position)
        {
            SetPosition(position);
            Emit(_defaultEmit);
        }

        public void Emit(Vector3 position, Quaternion rotation)
        {
            SetPosition(position);
            CachedTransform.localRotation = rotation;
            Emit(_defaultEmit);
        }

        public override void Spawn(Vector3 position)
        { 
            Emit(position);
        }

        public void Spawn(Vector3 position, Quaternion rotation)
        {
            Emit(position, rotation);
        }

        public void SpawnIntensity(Vector3 position, float intensity)
        {
            // The batch is rounded up: a default of 3 at intensity 0.5 gives 1.5, so 2 particles;
            // an intensity of 0 gives 0.
            Emit(position, Mathr.CeilInt(_defaultEmit * intensity));
        }

        public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity)
        {
            Emit(position, rotation, Mathr.CeilInt(_defaultEmit * intensity));
        }

        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay)
        {
            Emit(position, rotation);
        }

        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity)
        {
            Emit(position, rotation, Mathr.CeilInt(_defaultEmit * intensity));
        }

        public void SpawnDuration(Vector3 position, float duration)
        {
            // The Emit in between sees both lifetime bounds equal to duration; the configured
            // range is restored right after.
            float min = _minRandomLifetime;
            float max = _maxRandomLifetime;
            _minRandomLifetime = duration;
            _maxRandomLifetime = duration;

            Emit(position);

            _minRandomLifetime = min;
            _maxRandomLifetime = max;
        }
        #endregion

        protected Vector3 SpawnOrigin
        {
            // Zero in local simulation space, so particles are placed relative to the emitter;
            // otherwise the emitter's world position.
            get { return _simulationSpace == Space.Self ? Vector3.zero : CachedTransform.position; }
        }

        #region Spawn Offsets
        public Vector3 GetRandomSpawnOffset()
        {
            switch (_emitterShape)
            {
                case EmitterShape2.Point:
                    break;
            }
            return Vector3.zero;
        }
        #endregion 
 
        protected override void Awake()
        {
            base.Awake();

            _activeParticles = 0;
            _randomizer = _randomizer ?? new UnityRandomizer();
            // Computed here as well as in InitValues, so subclasses that do not call InitValues
            // still get a cached value.
            _maxRandomLifetimeOver1 = 1f / _maxRandomLifetime;
        }

        void Update()
        {
            // Particles advance by the smoothed delta, while the emission timer uses the raw
            // delta.
            float delta = RTime.SmoothDelta;

            if (EmitEnabled)
            {
                float dt = RTime.Delta;
                _emitTimer += _emitRate * dt;

                // At most one batch is emitted per frame. For example, a rate of 10 at a delta of
                // 0.05 adds 0.5 per frame, so a batch comes every second frame and the remainder
                // carries over.
                if (_emitTimer >= 1.0f)
                {
                    _emitTimer--;
                    Emit(_defaultEmit);
                }
            }

            Step(delta);
        }

        public virtual void ClearParticles()
        {
            // The base only resets the counter; subclasses that own particles override this to
            // clear them.
            _activeParticles = 0;
        }

        protected virtual void InitValues()
        {
            _maxRandomLifetimeOver1 = 1f / _maxRandomLifetime;
        }

        public float GetRandomDirectionNudge()
        {
            // Needs the randomizer that Awake sets up.
            return _randomizer.Range(-_randomDirectionNudge, _randomDirectionNudge);
        }
    }
}
