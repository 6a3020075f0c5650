/*
 * Simulates sprite particles taken from an object pool and can spawn nested emitters from them.
 * Start turns sprite ids into sprite types, disabling the component when none resolve, then finds
 * the particle pool and resolves sub emitters through Initialize; InitializeFromPackage does the
 * same lookup against a resource package. Emit calls EmitOne for each particle; EmitOne takes a
 * slot from GetFreeParticle and sets the sprite, animation, lifetime, transform, velocity and sub
 * emitter. Step ages, moves and rotates live particles and fires their sub emitters.
 * _activeParticles is raised by EmitOne and lowered by Step and ClearParticles, and Step uses it
 * to stop scanning early.
 */
using UnityEngine;
using System.Collections.Generic;
using Color = UnityEngine.Color32;

using Rapid;
using Rapid.Unity;
using Rapid.Xml;

namespace Rapid.Sprites
{
    /// <summary>
    /// Component for adding a particle simulation to the scene which renders sprite particles.
    /// </summary>
    [AddComponentMenu("Rapid/Sprites/Sprite Particle Emitter")]
    public class SpriteParticleEmitter : BaseEmitter2
    {
        #region ( Public Members )

        /// <summary>
        /// Tint and animation index that Emit passes to each EmitOne; -1 lets EmitOne choose the
        /// animation itself.
        /// </summary>
        public Color32 DefaultTint = new Color32(255, 255, 255, 255);
        public int DefaultAnimation = -1;

        public SpriteFlags Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
            }
        }

        #endregion

        #region (.   Private Members    .)

        [HideInInspector]
        [SerializeField]
        private SpriteFlags _flags = SpriteFlags.Default;
        [SerializeField]
        private bool _clockwiseWinding = true;
        [SerializeField]
        private bool _overrideWindingOnEmit = false;
        [SerializeField]
        private string[] _spriteIds;
        /// <summary>
        /// Ids of effects resolved into _subEmitters. Ids that can't be found, or aren't emitters,
        /// are skipped with a warning.
        /// </summary>
        [SerializeField]
        private string[] _subEmittersIds;
        /// <summary>
        /// Emission interval for each sub emitter, matched to _subEmitters by index. Missing
        /// entries are filled with that emitter's minimum random lifetime.
        /// </summary>
        [SerializeField]
        private List<float> _subEmitterIntervals;

        [SerializeField]
        private string _particlePoolId;
        /// <summary>
        /// Source of SpriteParticle objects; GetFreeParticle draws from it when the list must grow.
        /// </summary>
        private Pool _particlePool;

        private List<SpriteType> _spriteTypes = null;
        private List<SpriteParticleEmitter> _subEmitters = null;
        /// <summary>
        /// Every particle this emitter has taken from the pool, active or not. Slots are reused
        /// rather than handed back.
        /// </summary>
        private List<SpriteParticle> _particles = null;

        /// <summary>
        /// Round-robin cursors: _lastFetchIndex picks which live particle to recycle when the list
        /// is full, and _lastSpriteIndex picks the sprite type for the next particle. Starting at
        /// -1 makes both begin at 0.
        /// </summary>
        private int _lastFetchIndex = -1;
        private int _lastSpriteIndex = -1;

        protected override void Awake()
        {
            base.Awake();
            // Reserves capacity only. The list starts empty and grows one particle at a time in
            // GetFreeParticle, up to _maxParticles.
            _particles = new List<SpriteParticle>(Mathr.ClosestNextPowerOfTwo(_maxParticles));
        }

        private void Start()
        {
            // Convert Sprite IDs to Sprite Types
            _spriteTypes = new List<SpriteType>(8);
            for (int i = 0; i < _spriteIds.Length; i++)
            {
                SpriteType type = SpriteDatabase.Current.FindSprite(_spriteIds[i]);
                if (type != null) _spriteTypes.Add(type);
                else Debug.LogWarning("Couldn't find sprite " + _spriteIds[i]);
            }

            // EmitOne picks from _spriteTypes and cannot work with an empty list, so the emitter
            // turns itself off instead.
            if (_spriteTypes.Count == 0)
            {
                Debug.LogWarning("No sprites in SpriteParticleEmitter " + this.name);
                this.enabled = false;
            }
            else
            {
                // Fetch SpriteParticle prefab from pool collector if id given
                _particlePool = PoolCollector.Current.FindPool(_particlePoolId);
                if (_particlePool == null) Debug.LogWarning("SpriteParticle object not found in pool " + _particlePoolId + " (" + this.name + ")");

                Initialize();
            }
        }

        public void Initialize()
        {
            // A null list makes UseSubEmitters false, so Step and EmitOne skip sub-emission
            // entirely.
            if (_subEmittersIds == null || _subEmittersIds.Length <= 0)
            {
                _subEmitters = null;
            }
            else
            {
                ResourceDatabase db = ResourceDatabase.Current;
                _subEmitters = new List<SpriteParticleEmitter>(_subEmittersIds.Length);
                for (int i = 0; i < _subEmittersIds.Length; i++)
                {
                    string subEmitterId = _subEmittersIds[i];
                    IEffectSpawner target = db.TryFindEffect(subEmitterId);
                    if (target == null)
                    {
                        Debug.LogWarning("Couldn't find sub emitter: " + subEmitterId);
                        continue;
                    }
                    SpriteParticleEmitter cast = target as SpriteParticleEmitter;
                    if (cast == null)
                    {
                        Debug.LogWarning("Couldn't type-cast sub emitter \"" + subEmitterId + "\" to a SpriteParticleEmitter.");
                        continue;
                    }
                    _subEmitters.Add(cast);
                    // Appends only while the interval list is shorter. Intervals set in the
                    // inspector keep priority, and a repeated call adds no extras.
                    if (_subEmitterIntervals.Count < _subEmitters.Count) _subEmitterIntervals.Add(cast._minRandomLifetime);
                }
            }
        }

        public void InitializeFromPackage(IResourcePackage package)
        {
            if (_subEmittersIds == null || _subEmittersIds.Length <= 0)
            {
                _subEmitters = null;
            }
            else
            {
                _subEmitters = new List<SpriteParticleEmitter>(_subEmittersIds.Length);
                for (int i = 0; i < _subEmittersIds.Length; i++)
                {
                    string subEmitterId = _subEmittersIds[i];
                    // Same resolution as Initialize, but it searches the given package's effects
                    // instead of the global resource database.
                    IEffectSpawner target = package.IEffects.TryFind(subEmitterId);
                    if (target == null)
                    {
                        Debug.LogWarning("Couldn't find sub emitter: " + subEmitterId);
                        continue;
                    }
                    SpriteParticleEmitter cast = target as SpriteParticleEmitter;
                    if (cast == null)
                    {
                        Debug.LogWarning("Couldn't type-cast sub emitter \"" + subEmitterId + "\" to a SpriteParticleEmitter.");
                        continue;
                    }
                    _subEmitters.Add(cast);
                    if (_subEmitterIntervals.Count < _subEmitters.Count) _subEmitterIntervals.Add(cast._minRandomLifetime);
                }
            }
        }

        private bool UseSubEmitters
        {
            // False both when no ids were given and when none of them resolved.
            get { return _subEmitters != null && _subEmitters.Count > 0; }
        }

        public override void Step(float delta)
        {
            if (delta <= 0) return;

            // Rotation is only integrated when the angular velocity range has a positive maximum.
            bool hasAngularVelocity = _maxRandomAngularVelocity > 0;

            // Cache simulation values
            Vector3 gravity = Physics.gravity * (_gravityMultiplier * delta);
            float fX = _force.x * delta;
            float fY = _force.y * delta;
            float damp = _damping * delta;
            bool subEmit = UseSubEmitters;

            // cycle all particles
            int errActives = 0;
            // errActives counts the live particles seen so far, and the loop stops once it reaches
            // _activeParticles. Each despawn lowers _activeParticles, which also lowers this
            // bound.
            for (int i = 0; i < _particles.Count && errActives < _activeParticles; i++)
            {
                // skip this one if its not active
                SpriteParticle p = _particles[i];
                if (!p.Active) continue;

                // check lifetime, not just existance if there's no animation
                if (p.CurrentAnimation == null)
                {
                    // Unanimated particles die by LifeTime. Animated ones never decrement it and
                    // die once their animation stops playing.
                    p.LifeTime -= delta;
                    if (p.LifeTime <= 0f)
                    {
                        _activeParticles--;
                        p.DeSpawn();
                        continue;
                    }
                }
                else if (!p.IsAnimating)
                {
                    _activeParticles--;
                    p.DeSpawn();
                    continue;
                }

                errActives++;
                Transform t = p.CachedTransform;

                // Update velocity
                p.Velocity += gravity;
                p.Velocity.x += fX;
                p.Velocity.y += fY;
                // Damping removes a fraction of velocity in proportion to delta; _damping 2 at
                // delta 0.016 keeps 96.8 percent.
                p.Velocity -= (p.Velocity * damp);

                // Position integration is virtual so subclasses can change how velocity moves the
                // particle.
                MoveParticle(p, t, delta);

                // Update rotation
                if (hasAngularVelocity)
                {
                    p.Rotation2D += p.AngularVelocity * delta;
                    t.localRotation = Radians2.EulerDegreesZ(p.Rotation2D);
                }

                if (subEmit)
                {
                    p.SubTimer += delta;
                    // SubTimer is reduced by SubInterval on each emit, so the particle emits once
                    // per interval.
                    if (p.SubTimer > p.SubInterval)
                    {
                        // Subtracting the interval instead of zeroing keeps the remainder. The
                        // particle emits at most once per step, and any surplus carries forward;
                        // for example, interval 0.1 with delta 0.25 emits once and leaves 0.15.
                        p.SubTimer -= p.SubInterval;
                        p.SubEmitter.Emit(t.position, t.rotation);
                    }
                }
            } // end of forloop
        }

        protected virtual void MoveParticle(SpriteParticle p, Transform t, float delta)
        {
            // Moves in local space. World-space particles have no parent, so for them local equals
            // world.
            Vector3 pos = t.localPosition;
            pos += p.Velocity * delta;
            t.localPosition = pos;
        }

        public override void Emit(int amount)
        {
            if (Application.isEditor)
            {
                // In the editor, InitValues runs again before every burst.
                InitValues();
            }

            // Get origin outside loop
            Vector3 origin = SpawnOrigin;

            for (int i = 0; i < amount; i++)
            {
                // Origin is read once per burst and shared by every particle in it.
                EmitOne(origin, DefaultTint, DefaultAnimation);
            }
        }

        public void EmitOne(Vector3 origin, Color32 tint, int animation)
        {
            // Get values outside of loop, in case this function is called by Emit(amount)
            bool subEmit = UseSubEmitters;

            // Spawn object
            int fetchIndex = GetFreeParticle();
            // When every slot is taken, GetFreeParticle returns a particle that is still active,
            // and it gets overwritten here.
            SpriteParticle p = _particles[fetchIndex];

            // Set sprite to use, set tint
            if (((_lastSpriteIndex = (_lastSpriteIndex + 1)) < _spriteTypes.Count) == false) _lastSpriteIndex = 0;
            // The preceding line advances the round-robin cursor and wraps it to 0 at the end.
            // With three sprite types, successive particles use 0, 1, 2, 0.
            SpriteType selectedSprite = _spriteTypes[_lastSpriteIndex];
            p.SetType( selectedSprite );
            p.Flags = _flags;
            p.Tint = tint;

            // Set winding
            p.Reset(); // Reset object
			// With the override, winding follows the emitter: clockwise when the emitter's up
			// vector has a non-negative x. Otherwise the fixed setting is applied only when it
			// differs.
			if( _overrideWindingOnEmit ) p.ClockwiseWinding = transform.up.x >= 0f;
			else if( p.ClockwiseWinding != _clockwiseWinding ) p.ClockwiseWinding = _clockwiseWinding;

            // Set animation if any
            bool hasAnimations = selectedSprite.Animations != null && selectedSprite.Animations.Count > 0;
            if (hasAnimations)
            {
                // An explicit animation index wins. Otherwise a random one is chosen when the
                // sprite has several, and the only one is played when it has just one.
                if (animation >= 0) p.PlayAnim(animation);
                else if (selectedSprite.Animations.Count > 1) p.PlayAnim(_randomizer.Range(0, selectedSprite.Animations.Count-1));
                else p.PlayAnim(0);
            }
            
            // Set lifetime
            float lifeTime;
            if (_maxRandomLifetime > 0f)
            {
                // Picks a random lifetime, falling back to the maximum when the range is empty or
                // inverted.
                lifeTime = (_minRandomLifetime < _maxRandomLifetime) ?
                    _randomizer.Range(_minRandomLifetime, _maxRandomLifetime) : _maxRandomLifetime;

                // An animated particle's playback speed is scaled from the animation's total time
                // and _maxRandomLifetimeOver1.
                if (p.CurrentAnimation != null)
                    p.AnimationSpeedScale = (p.CurrentAnimation.GetTotalTime() * (_maxRandomLifetimeOver1));
                p.LifeTime = lifeTime;
            }
            else
            {
                p.AnimationSpeedScale = 1f;
                // Without a random lifetime, an animated particle lives for its animation's length
                // at normal speed, and an unanimated one for 1 second.
                p.LifeTime = p.CurrentAnimation != null ? p.CurrentAnimation.GetTotalTime() : 1f;
            }

            // Set angular velocity if needed
            if (_maxRandomAngularVelocity > 0f)
            {
                p.AngularVelocity = _randomizer.Range(_minRandomAngularVelocity, _maxRandomAngularVelocity);
            }

            // Set Rotation
            p.Rotation2D = _startRotation;

            // Set position
            switch (_simulationSpace)
            {
                // Self parents the particle to the emitter with the spawn offset relative to it.
                // World unparents it and places it at origin plus offset.
                case Space.Self:
                    p.transform.parent = transform;
                    p.CachedTransform.localPosition = GetRandomSpawnOffset();
                    // With _overrideRotationOnEmit, the start rotation is composed onto the
                    // emitter's local rotation.
                    if (_overrideRotationOnEmit) p.CachedTransform.localRotation = _transform.localRotation * Radians2.EulerDegreesZ(_startRotation);
                    else p.CachedTransform.localRotation = Radians2.EulerDegreesZ(_startRotation);
                    p.Spawn();
                    break;

                case Space.World:
                    p.transform.parent = null;
                    // The particle has no parent, so this local position is its world position.
                    p.CachedTransform.localPosition = origin + GetRandomSpawnOffset();
                    if (_overrideRotationOnEmit) p.CachedTransform.localRotation = _transform.localRotation * Radians2.EulerDegreesZ(_startRotation);
                    else p.CachedTransform.localRotation = Radians2.EulerDegreesZ(_startRotation);
                    p.Spawn();
                    break;
            }

            // Set direction/velocity
            float dir, spd;
            if (_maxRandomSpeed > 0)
            {
                if (_maxRandomDirection > 0)
                {
                    dir = _randomizer.Range(_minRandomDirection, _maxRandomDirection);
                    // Direction is in degrees, and 0.017453292 converts it to radians. The unit
                    // vector, scaled by a random speed, is added to _startForce, and z is then
                    // replaced by _zOverLifeTime.
                    p.Velocity = _startForce + (Radians2.ToVector(dir * 0.017453292f) * _randomizer.Range(_minRandomSpeed, _maxRandomSpeed));
                    p.Velocity.z = _zOverLifeTime;
                }
                else
                {
                    spd = _randomizer.Range(_minRandomSpeed, _maxRandomSpeed);
                    // Without a direction range, the speed scales _startForce itself; for example,
                    // force (1,2) and speed 3 give (3,6).
                    p.Velocity = new Vector3(_startForce.x * spd, _startForce.y * spd, _zOverLifeTime);
                }
                // Rotating by the emitter's local rotation makes the velocity turn with the
                // emitter.
                if(_overrideDirectionOnEmit) p.Velocity = (transform.localRotation * p.Velocity);
            }
            else
            {
                p.Velocity = new Vector3(_startForce.x, _startForce.y, _zOverLifeTime);
                if(_overrideDirectionOnEmit) p.Velocity = (transform.localRotation * p.Velocity);
            }

            // Set sub emitter
            if (subEmit)
            {
                // The sub emitter and its interval share the same random index, which relies on
                // _subEmitterIntervals being aligned with _subEmitters.
                int index = _randomizer.Range(0, _subEmitters.Count - 1);
                p.SubEmitter = _subEmitters[index];
                p.SubInterval = _subEmitterIntervals[index];
            }

            _activeParticles++;
        }

        private int GetFreeParticle()
        {
            // Get the first inactive particle
            for (int i = 0; i < _particles.Count; i++)
            {
                // First choice is to reuse any inactive slot the list already holds.
                if (_particles[i].Active == false) return i;
            }

            // All particles were active, check count
            if (_particles.Count < _maxParticles)
            {
                // Instantiate more
                IPooled pooled = _particlePool.GetObject();
                // Marked reserved while this list holds it; ClearParticles releases it.
                pooled.Reserved = true;

                _particles.Add( pooled as SpriteParticle );
                return _particles.Count - 1;
            }

            // Can't instantiate anymore, pop first as fallback
            if (((_lastFetchIndex = (_lastFetchIndex+1)) < _particles.Count) == false)
            {
                // Wraps the recycle cursor, so with four particles successive picks are 0, 1, 2,
                // 3, then 0 again.
                _lastFetchIndex = 0;
            }
            return _lastFetchIndex;
        }
                
        public override void ClearParticles()
        {
            for (int i = 0; i < _particles.Count; i++)
            {
                SpriteParticle p = _particles[i];

                // Clears the reservation taken in GetFreeParticle before despawning, because the
                // list is emptied below and later emits draw from the pool again.
                p.Reserved = false;
                p.DeSpawn();
            }
            _particles.Clear();
            _activeParticles = 0;
        }

        #endregion
    }
}
