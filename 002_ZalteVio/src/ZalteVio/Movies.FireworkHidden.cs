/*
 * Flies a pooled firework rocket and explodes it. Spawn points it straight up and picks a random
 * speed, spin and fuse time. Update turns and moves it each frame until the fuse runs out. Explode
 * then spawns the burst and hides the rocket, and the next timeout returns it to the pool.
 */
using UnityEngine;
using System;
using Rapid.Unity;

namespace ZalteVio
{
	namespace Movies
	{
		public class FireworkHidden : PooledObject
		{
			public bool Reset;
			private Renderer _renderer;
			
			public const float MinSpeed = 3f;
			public const float MaxSpeed = 2.7f;
			public const float MaxAngle = 45f;
			public const float MaxRotation = 40f;
			public const float MinTime = 10.5f;
			public const float MaxTime = 10.8f;
			
			public float Speed
			{
				get
				{
					return _speed;
				}
				set
				{
					_speed = value;
				}
			}
			
			public bool _remove;
			public float _timer;
			public float _speed;
			public float _rotationSpeed;
			public ParticleEmitter TailEmitter;
			public ParticleType ExplosionParticles;
			public GameObject ParticelPrefab;
			
			protected override void Awake()
			{
				base.Awake();
			}
			
			public override void CacheComponents()
			{
				base.CacheComponents();
				_renderer = GetComponent<Renderer>();
			}
			
			public override void Spawn()
			{
				base.Spawn();
				transform.up = Vector3.up;
				_speed = UnityEngine.Random.Range(MinSpeed, MaxSpeed);
				_rotationSpeed = UnityEngine.Random.Range(-MaxRotation, MaxRotation);
				// The fuse is blended between MaxTime and MinTime according to where the chosen
				// speed lies within the speed range.
				_timer = Rapid.Mathr.Lerp(Rapid.Mathr.InverseLerp(_speed, MinSpeed, MaxSpeed), MaxTime, MinTime);
				_remove = false;
				_renderer.enabled = true;
				TailEmitter.emit = true;
			}
			
			void Update()
			{
				if (Reset)
				{
					Reset = false;
				}
				
				_timer -= Rapid.RTime.Delta;
				
				if (_timer <= 0f)
				{
					// The timer reaches zero twice: first the rocket explodes, then 1.1 s later it
					// despawns.
					if (_remove)
					{
						DeSpawn();
					}
					else
					{
						Explode();
					}
				}
				
				if (_remove)
				{
					return;
				}
				
				var pos = transform.position;
				
				// Rotating first makes the step below follow the new up axis, so a nonzero spin
				// curves the path.
				transform.Rotate(0f, 0f, _rotationSpeed * Rapid.RTime.SmoothDelta);
				pos += transform.up * (_speed * Rapid.RTime.SmoothDelta);
				
				transform.position = pos;
			}
			
			private void Explode()
			{
				Instantiate(ParticelPrefab, transform.position, Quaternion.identity);
				_remove = true;
				_timer = 1.1f;
				_renderer.enabled = false;
				TailEmitter.emit = false;
			}
		}
	}
}
