/*
 * Moves a set of pooled 2D carrier particles, and each particle fires its own effect spawner as it
 * travels. Start turns the effect ids into spawners, and Emit hands them out round-robin, pairing
 * each with the _effectIntervals entry at the same index. Step applies gravity, force and damping
 * to each particle and despawns expired ones. It then fires effects either on a per-particle timer
 * or, when _maxStep is set, at fixed distances along the path. Particles are fetched from a shared
 * pool and stay reserved while held in _particles; ClearParticles releases them.
 */
using Rapid;
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Unity {
	/// <summary>
	/// Effect emitter.
	/// </summary>
	[AddComponentMenu("Rapid/Effects/Effect Emitter 2D")]
	public class EffectEmitter2 : BaseEmitter2 {
		[SerializeField]
		private string[] _effectIds;
		[SerializeField]
		private List<float> _effectIntervals;

		[SerializeField]
		private string _subEffectParticlePoolId;
		private Pool _subEffectParticlePool;

		/// <summary>
		/// A negative value turns off distance-based spawning. Zero enters the distance branch, but
		/// it spawns nothing along the path and also skips timed emission.
		/// </summary>
		[SerializeField]
		private float _maxStep = -1;

		/// <summary>
		/// When nonzero, path spawns call SpawnDuration with a duration from the particle's
		/// remaining LifeTime and these two values; otherwise they call Spawn.
		/// </summary>
		[SerializeField]
		private float _durationOverLifeTimeStart = 0f;
		[SerializeField]
		private float _durationOverLifeTimeEnd = 0f;

		/// <summary>
		/// Round-robin cursor used to recycle a particle once the list is full and every particle
		/// is active.
		/// </summary>
		private int _lastFetchIndex = -1;
		/// <summary>
		/// Starts at -1 so the first emitted particle gets effect 0.
		/// </summary>
		private int _lastPoolIndex = -1;

		private List<IEffectSpawner> _effects = null;
		private List<SubEmitterParticle2> _particles;

		protected override void Awake() {
			base.Awake();
			_particles = new List<SubEmitterParticle2>(_maxParticles.ClosestNextPowerOfTwo());
		}

		private void Start() {
			_subEffectParticlePool = PoolCollector.Current.FindPool(_subEffectParticlePoolId);
			_effects = new List<IEffectSpawner>(_effectIds.Length);
			for (int i = 0; i < _effectIds.Length; i++) {
				string effectId = _effectIds[i];
				IEffectSpawner effect = ResourceDatabase.Current.TryFindEffect(effectId);
				if (effect == null) {
					Debug.LogWarning("Couldn't find effect: " + effectId);
					continue;
				}
				_effects.Add(effect);
			}
		}

		public override void Step(float delta) {
			if (delta <= 0f)
				return;
			bool gravity = !_gravityMultiplier.IsZero();
			bool forceX = !_force.x.IsZero();
			bool forceY = !_force.y.IsZero();
			bool damping = !_damping.IsZero();
			bool randomStep = _maxRandomAngularVelocity > 0f;

			bool durationByLifeTime = !_durationOverLifeTimeStart.IsZero();

			Vector3 forceGravity = Physics.gravity * (_gravityMultiplier * delta);
			float forceXD = _force.x * delta;
			float forceYD = _force.y * delta;
			float dampingD = _damping * delta;

			bool splitX = _maxStep >= 0f;
			// Squared so it can be compared with SqrMagnitude without a square root.
			float splitStepX = _maxStep * _maxStep;

			int updatedCount = 0;
			// Stops once _activeParticles live particles have been updated, so later inactive
			// entries are not scanned.
			for (int i = 0; i < _particles.Count && updatedCount < _activeParticles; i++) {
				SubEmitterParticle2 p = _particles[i];
				if (!p.Active)
					continue;
				p.LifeTime -= delta;
				if (p.LifeTime <= 0f) {
					// The despawned particle stays in _particles, and GetFreeParticle reuses it.
					_activeParticles--;
					p.DeSpawn();
					continue;
				}
				updatedCount++;

				Transform t = p.CachedTransform;
				if (gravity)
					p.Velocity += forceGravity;
				if (forceX)
					p.Velocity.x += forceXD;
				if (forceY)
					p.Velocity.y += forceYD;
				if (damping)
					p.Velocity -= p.Velocity * dampingD;

				if (splitX) {
					Vector3 v = p.Velocity * delta;

					float sqrMag = v.SqrMagnitude();
					if (_maxStep > 0f && sqrMag >= splitStepX) {
						Vector3 position = t.position;
						Quaternion rotation = t.rotation;
						float lerpA = 0f;
						// With _maxStep 0.5 and a move of length 1.2, sqrMag is 1.44. lerpA goes
						// 0, 0.5, 1.0, spawning at 0.5, 1.0 and 1.5, then stops at 1.5 because
						// 2.25 is not below 1.44. Each frame restarts from t.position, so spacing
						// is not carried across frames.
						while (lerpA * lerpA < sqrMag) {
							position += v.normalized * _maxStep;
							lerpA += _maxStep;
							if (durationByLifeTime)
								p.Emitter.SpawnDuration(position, p.LifeTime.LerpUnclamped(_durationOverLifeTimeEnd, _durationOverLifeTimeStart));
							else
								p.Emitter.Spawn(position, rotation);
						}
					}
					MoveParticle(p, t, delta);
					if (randomStep) {
						p.Rotation2D += p.AngularVelocity * delta;
						t.localRotation = Radians2.EulerDegreesZ(p.Rotation2D);
					}
					continue;
				}
				MoveParticle(p, t, delta);
				if (randomStep) {
					p.Rotation2D += p.AngularVelocity * delta;
					t.localRotation = Radians2.EulerDegreesZ(p.Rotation2D);
				}

				p.EmitTimer += delta;
				// Fires at most once per step. With Interval 0.2 and delta 0.25, it spawns once
				// and leaves 0.05 on the timer.
				if (p.EmitTimer > p.Interval) {
					p.Emitter.Spawn(t.position, t.rotation);
					p.EmitTimer -= p.Interval;
				}
			}

		}

		public virtual void MoveParticle(SubEmitterParticle2 p, Transform t, float delta) {
			Vector3 localPosition = t.localPosition;
			localPosition += p.Velocity * delta;
			t.localPosition = localPosition;
		}

		public override void Emit(int amount) {
			// Settings are re-read on every Emit when running in the editor.
			if (Application.isEditor) {
				InitValues();
			}

			Vector3 spawnOrigin = SpawnOrigin;
			bool randomSpeed = !_maxRandomSpeed.IsZero();
			bool randomDir = randomSpeed && !_maxRandomDirection.IsZero();
			bool evenSpreadDirection = randomDir && _evenSpreadDirection && amount > 1;
			float evenDir = evenSpreadDirection ? (_minRandomDirection + GetRandomDirectionNudge()) : _minRandomDirection;
			// Spreads directions evenly across the range. For amount 3, min 0 and max 90 the step
			// is 45, giving 0, 45 and 90, each shifted by the nudges.
			float randomDirDif = evenSpreadDirection ? ((_maxRandomDirection - _minRandomDirection) / (amount - 1)) : 0f;
			for (int i = 0; i < amount; i++) {
				int index = GetFreeParticle();
				SubEmitterParticle2 p = _particles[index];
				// GetFreeParticle may return a particle that is still active, and Reset overwrites
				// its state.
				p.Reset();

				float lifeTime = _randomizer.Range(_minRandomLifetime, _maxRandomLifetime);
				p.LifeTime = lifeTime;

				if (_maxRandomAngularVelocity > 0f) {
					p.AngularVelocity = _randomizer.Range(_minRandomAngularVelocity, _maxRandomAngularVelocity);
				}
				p.Rotation2D = _startRotation;

				switch (_simulationSpace) {
					case Space.Self:
						// In Self space the particle is parented to the emitter and follows it.
						// World space detaches it at spawnOrigin.
						p.CachedTransform.parent = CachedTransform;
						p.CachedTransform.localRotation = Radians2.EulerDegreesZ(_startRotation);
						p.CachedTransform.localPosition = GetRandomSpawnOffset();
						p.Spawn();
						break;
					case Space.World:
						p.CachedTransform.parent = null;
						if (_overrideRotationOnEmit) {
							p.CachedTransform.localRotation = CachedTransform.localRotation * Radians2.EulerDegreesZ(_startRotation);
						} else {
							p.CachedTransform.localRotation = Radians2.EulerDegreesZ(_startRotation);
						}
						p.CachedTransform.localPosition = spawnOrigin + GetRandomSpawnOffset();
						p.Spawn();
						break;
				}
				if (randomSpeed) {
					float randomVelocity = _randomizer.Range(_minRandomSpeed, _maxRandomSpeed);
					if (randomDir) {
						float dir = 0f;
						if (evenSpreadDirection) {
							dir = evenDir;
							evenDir += randomDirDif + GetRandomDirectionNudge();
						} else {
							dir = _randomizer.Range(_minRandomDirection, _maxRandomDirection);
						}
						p.Velocity = _startForce + Radians2.ToVector(dir * Mathf.Deg2Rad) * randomVelocity;
						// Z velocity always comes from _zOverLifeTime and replaces any z from
						// _startForce.
						p.Velocity.z = _zOverLifeTime;
					}
					else {
						p.Velocity = new Vector3(_startForce.x, _startForce.y + randomVelocity, _zOverLifeTime);
					}

					// Rotates the velocity into the emitter's local orientation.
					if (_overrideDirectionOnEmit)
						p.Velocity = transform.localRotation * (Vector3)p.Velocity;
				}
				else {
					p.Velocity = new Vector3(0f, 0f, _zOverLifeTime);
				}

				// With three effects, successive particles get effects 0, 1, 2, 0, and so on.
				_lastPoolIndex++;
				if (_lastPoolIndex >= _effects.Count)
					_lastPoolIndex = 0;

				IEffectSpawner spawnPool = _effects[_lastPoolIndex];
				p.Emitter = spawnPool;
				p.Interval = _effectIntervals[_lastPoolIndex];

				_activeParticles++;
			}
		}

		/// <summary>
		/// Checks in order: the first inactive particle, then a new pool object while under
		/// _maxParticles, then a round-robin recycle of an active one.
		/// </summary>
		private int GetFreeParticle() {
			for (int i = 0; i < _particles.Count; i++) {
				if (!_particles[i].Active)
					return i;

			}
			if (_particles.Count < _maxParticles) {
				IPooled pooledObj = _subEffectParticlePool.GetObject();
				// ClearParticles clears this flag again.
				pooledObj.Reserved = true;
				_particles.Add(pooledObj as SubEmitterParticle2);
				return _particles.Count - 1;
			}
			_lastFetchIndex++;
			if (_lastFetchIndex >= _particles.Count) {
				_lastFetchIndex = 0;
			}
			return _lastFetchIndex;
		}

		public override void ClearParticles() {
			for (int i = 0; i < _particles.Count; i++) {
				SubEmitterParticle2 p = _particles[i];
				p.Reserved = false;
				p.DeSpawn();
			}
			// Emptying the list makes GetFreeParticle fetch fresh pool objects on the next Emit.
			_particles.Clear();
			_activeParticles = 0;
		}
	}
}
