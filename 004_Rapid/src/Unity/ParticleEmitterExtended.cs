/*
 * Drives a legacy ParticleEmitter on the same object by hand. Awake turns automatic emission off
 * and records the configured lifetimes. Every Emit and Spawn overload ends in Emit(int), after
 * optionally moving and rotating this transform. Awake reads _emitter, so CacheComponents must
 * have run before it. The component serves as its own single instance, and its Prefab is looked up
 * by name among the current effects.
 */
using System;

using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// The legacy ParticleEmitter counterpart of ShurikenExtended: emission is switched off and
	/// particles come only from explicit Emit calls.
	/// </summary>
	[AddComponentMenu("Rapid/Particles/Pooled Particle Emitter (Legacy)")]
	public class ParticleEmitterExtended : ComponentExtended, IParticleSystem, IEffectSpawner
	{
		/// <summary>
		/// Particle count for every overload that takes no amount, and the base that the intensity
		/// overloads multiply.
		/// </summary>
		[SerializeField]
		private int _defaultEmit = 1;

		/// <summary>
		/// Added to each position passed to SetPosition; with _lockZ only its x and y are used.
		/// </summary>
		[SerializeField]
		private Vector3 _emitOffset = Vector3.zero;

		/// <summary>
		/// When set, SetPosition changes only local x and y and keeps the current local z.
		/// </summary>
		[SerializeField]
		private bool _lockZ = false;

		private ParticleEmitter _emitter;

		// Lifetimes as set up on the emitter; ScaleLifeTime scales these.
		private float _minEnergy;
		private float _maxEnergy;

		public string Id { get { return name; } }
		public int DefaultEmit { get { return _defaultEmit; } }
		public ParticleEmitter Emitter { get { return _emitter; } }
		public bool OneShot { get { return true; } }
		public float MinLifeTime { get { return _emitter.minEnergy; } }
		public float MaxLifeTime { get { return _emitter.maxEnergy; } }

		public override GameObject Prefab
		{
			get { return ResourceCollector.Current.Effects.Find(e => e.name == name); }
		}

		public int Instances { get { return 1; } }

		public GameObject GetInstance(int index)
		{
			return gameObject;
		}

		public override void CacheComponents()
		{
			base.CacheComponents();
			_emitter = GetComponent<ParticleEmitter>();
		}

		protected override void Awake()
		{
			base.Awake();
			// Emission is turned off so that particles appear only through Emit. The lifetimes are
			// copied here so that ScaleLifeTime always scales from these originals: minEnergy 2
			// scaled by 1.5 and then by 0.5 gives 1, not 1.5.
			_emitter.emit = false;
			_minEnergy = _emitter.minEnergy;
			_maxEnergy = _emitter.maxEnergy;
		}

		#region IParticleSystem
		public IEffect IGetEffect() { return null; }

		/// <summary>
		/// The time the emitter's particles take to cover the distance at its local or world
		/// velocity.
		/// </summary>
		public float CalculateLifeTimeOverDistance(float distance, bool local)
		{
			float velocity = local ? _emitter.localVelocity.magnitude : _emitter.worldVelocity.magnitude;
			return distance / velocity;
		}

		public void ScaleLifeTime(float scale)
		{
			_emitter.minEnergy = _minEnergy * scale;
			_emitter.maxEnergy = _maxEnergy * scale;
		}

		/// <summary>
		/// The travel time becomes the scale factor. Distance 10 at velocity 5 gives 2, which
		/// doubles the lifetimes recorded in Awake.
		/// </summary>
		public void ScaleLifeTimeByDistance(float distance, bool local) { ScaleLifeTime(CalculateLifeTimeOverDistance(distance, local)); }

		public void SetPosition(Vector3 position)
		{
			// With offset 1,2,3 and position 4,5,6, _lockZ gives local 5,7 with the old z;
			// otherwise the result is local 5,7,9.
			if (_lockZ) transform.SetLocalPosition(_emitOffset.x + position.x, _emitOffset.y + position.y);
			else transform.localPosition = _emitOffset + position;
		}

		public void Emit(int amount) { _emitter.Emit(amount); }
		public void Emit(Vector3 position, int amount) { SetPosition(position); Emit(amount); }
		public void Emit(Vector3 position, Quaternion rotation, int amount) { SetPosition(position); transform.localRotation = rotation; Emit(amount); }
		public void Emit() { Emit(_defaultEmit); }
		public void Emit(Vector3 position) { SetPosition(position); Emit(_defaultEmit); }
		public void Emit(Vector3 position, Quaternion rotation) { Emit(position, rotation, _defaultEmit); }
		#endregion

		#region IEffectSpawner
		public override void Spawn(Vector3 position) { Emit(position); }
		public void Spawn(Vector3 position, Quaternion rotation) { Emit(position, rotation); }
		/// <summary>
		/// Intensity multiplies the default count before Mathr.CeilInt turns it into a whole
		/// particle count.
		/// </summary>
		public void SpawnIntensity(Vector3 position, float intensity) { Emit(position, Mathr.CeilInt(_defaultEmit * intensity)); }
		public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity) { Emit(position, rotation, Mathr.CeilInt(_defaultEmit * intensity)); }
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay) { Emit(position, rotation); }
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity) { Emit(position, rotation, Mathr.CeilInt(_defaultEmit * intensity)); }

		/// <summary>
		/// Emits once with the lifetime set to the duration, then puts the lifetimes back.
		/// </summary>
		public void SpawnDuration(Vector3 position, float duration)
		{
			// The current lifetimes are saved rather than the Awake ones, so a ScaleLifeTime
			// setting in force before the call is back in force afterwards.
			float min = _emitter.minEnergy, max = _emitter.maxEnergy;
			_emitter.minEnergy = _emitter.maxEnergy = duration;
			Emit(position);
			_emitter.minEnergy = min;
			_emitter.maxEnergy = max;
		}
		#endregion
	}
}
