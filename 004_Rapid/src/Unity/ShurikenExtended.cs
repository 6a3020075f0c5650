/*
 * Wraps a Unity ParticleSystem on the same GameObject as a one-shot effect spawner.
 * CacheComponents stores the ParticleSystem, and Awake needs it already stored when it switches
 * automatic emission off. After that, particles appear only through Emit, whose position overloads
 * first move the object to the given position plus _emitOffset. Every lifetime query returns the
 * system's start lifetime, and the component reports itself as its only instance. Disabling the
 * component destroys its GameObject.
 */
using System;

using UnityEngine;

using Rapid.IO;
using Rapid.Unity;
using Rapid.Xml;

namespace Rapid.Unity
{
	[AddComponentMenu("Rapid/Particles/Pooled Particle System (Shuriken)")]
	public class ShurikenExtended : ComponentExtended, IParticleSystem, IEffectSpawner
	{
		// How many calls to Emit(x) are in this emitter?
		// This is used for randomly seeding emitters
		// before they are emitted so they don't have 
		// the same random values.
		[SerializeField]
		private int _emitCalls = 1;

		/// <summary>
		/// The particle count for Emit and Spawn overloads given no amount, and the base that
		/// intensity scales: with 4 and intensity 0.3, SpawnIntensity emits ceil(1.2) = 2.
		/// </summary>
		[SerializeField]
		private int _defaultEmit = 1;

		private ParticleSystem _particleSystem;

		/// <summary>
		/// Added in local space to every position passed to SetPosition.
		/// </summary>
		[SerializeField]
		private Vector3 _emitOffset = Vector3.zero;

		/// <summary>
		/// When set, the Vector3 SetPosition passes only x and y, like the Vector2 overload, so
		/// neither the position's z nor the offset's z is applied.
		/// </summary>
		[SerializeField]
		private bool _lockZ = false;
		
		// --------------------------------------
		// ISpawner
		// --------------------------------------
		public string Id { get { return name; } }
		public int DefaultEmit { get { return _defaultEmit; } }
		public ParticleSystem ParticleSystem { get { return _particleSystem; } }
		public bool OneShot { get { return true; } }

		public float MinLifeTime
		{
			get { return _particleSystem.startLifetime; }
		}
		public float MaxLifeTime
		{
			get { return _particleSystem.startLifetime; }
		}
		public float LifeTime
		{
			get { return _particleSystem.startLifetime; }
		}
		public float AvarageLifeTime
		{
			get { return _particleSystem.startLifetime; }
		}
		public override GameObject Prefab
		{
			// Found by an exact GameObject name match among ResourceCollector.Current.Effects.
			get { return ResourceCollector.Current.Effects.Find( e => e.name == name); } 
		}
		
		public int Instances
		{
			get { return 1; }
		}
		
		/// <summary>
		/// The component is its own single instance, so the index is not read.
		/// </summary>
		public GameObject GetInstance(int index)
		{
			return gameObject;
		}
		
		public override void CacheComponents()
		{
			base.CacheComponents();
			_particleSystem = GetComponent<ParticleSystem>();
		}
		
		protected override void Awake()
		{
			base.Awake();
			// Stops continuous emission so that particles come only from explicit Emit calls.
			_particleSystem.enableEmission = false;
		}

		private void OnDisable()
		{
			// Disabling the component destroys the whole GameObject, not just this component.
			Destroy(gameObject);
		}

		#region IParticleSystem
		// nothing for us ...as yet
		public IEffect IGetEffect() { return null; }
		public float CalculateLifeTimeOverDistance(float distance, bool local) { throw new NotImplementedException(); }
		public void ScaleLifeTime(float scale) { }
		public void ScaleLifeTimeByDistance(float distance, bool local) { ScaleLifeTime(CalculateLifeTimeOverDistance(distance, local)); }
		
		public void SetPosition(Vector3 position)
		{
			if(_lockZ)
			{
				transform.SetLocalPosition(_emitOffset.x + position.x, _emitOffset.y + position.y);
			}
			else transform.localPosition = _emitOffset + position;
		}
		public void SetPosition(Vector2 position) { transform.SetLocalPosition(_emitOffset.x + position.x, _emitOffset.y + position.y); }
		
		public void Emit(int amount)
		{
			var ps = _particleSystem;

			// Each of the _emitCalls passes emits the full amount under its own random seed, so
			// the total is amount times _emitCalls; 3 passes of 5 emit 15 particles.
			if(_emitCalls > 1)
			{
				uint prev = 0;

				for(int i = 0; i < _emitCalls; i++)
				{
					// A random int is reinterpreted as an unsigned seed.
					uint value = Mathr.RawConvertUint32(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
					if(value == prev) value += 16000;
					ps.randomSeed = value;
					ps.Emit(amount);
				}
			}
			else
			{
				ps.Emit(amount);
			}
		}
		public void Emit(Vector3 position, int amount) { SetPosition(position); Emit(amount); }
		/// <summary>
		/// Rotation is applied to the local rotation before emitting.
		/// </summary>
		public void Emit(Vector3 position, Quaternion rotation, int amount) { SetPosition(position); transform.localRotation = rotation; Emit(amount); }
		public void Emit() { Emit(_defaultEmit); }
		public void Emit(Vector3 position) { SetPosition(position); Emit(_defaultEmit); }
		public void Emit(Vector3 position, Quaternion rotation) { Emit(position, rotation, _defaultEmit); }
		#endregion

		#region IEffectSpawner
		public override void Spawn(Vector3 position) { Emit(position); }

		public void Spawn(Vector3 position, Quaternion rotation) { Emit(position, rotation); }

		public void SpawnIntensity(Vector3 position, float intensity) { Emit(position, Mathr.CeilInt(_defaultEmit * intensity)); }
		public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity) { Emit(position, rotation, Mathr.CeilInt(_defaultEmit * intensity)); }
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay) { Emit(position, rotation); }
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity) { Emit(position, rotation, Mathr.CeilInt(_defaultEmit * intensity)); }
		
		public void SpawnDuration(Vector3 position, float duration)
		{
			// startLifetime is overridden with duration for this one emission and restored
			// afterwards.
			var cLifeTime = _particleSystem.startLifetime;
			_particleSystem.startLifetime = duration;

			Emit(position);
			_particleSystem.startLifetime = cLifeTime;
		}
		#endregion
	}
}
