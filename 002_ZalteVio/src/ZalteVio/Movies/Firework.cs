/*
 * Moves a pooled rocket upward from its spawn point, turning it at a random rate. When its
 * speed-based lifetime ends, it explodes into particles and hides itself. It despawns 1.1 s later.
 * Spawn resets all per-flight state, so each reuse starts fresh.
 */
using UnityEngine;
using Rapid.Unity;
using Rapid;

namespace ZalteVio.Movies
{
	public class Firework: PooledObject
	{
		// Speed range
		public const float MinSpeed = 1000f;
		public const float MaxSpeed = 1700f;
		public const float MaxAngle = 45f;
		public const float MaxRotation = 40f;
		public const float MinTime = .2f;
		public const float MaxTime = .7f;

		public ParticleEmitter TailEmitter;
		public ParticleType ExplosionParticles;

		private Renderer _renderer;

		private bool _remove;
		private float _timer;

		// Values
		private float _speed;
		private float _rotationSpeed;

		public float Speed
		{
			get { return _speed; }
			set { _speed = value; }
		}

		protected override void Awake ()
		{
			base.Awake ();

			// The explosion particle type is set up once per instance, not on every spawn.
			ExplosionParticles.Initialize(null);
		}

		public override void CacheComponents ()
		{
			base.CacheComponents ();

			// The renderer is cached so Spawn and Explode can show and hide the rocket body.
			_renderer = GetComponent<Renderer>();
		}

		public override void Spawn ()
		{
			base.Spawn ();

			// Generate random velocity
			transform.up = Vector3.up;

			// Max Speed
			_speed = UnityEngine.Random.Range(MinSpeed, MaxSpeed);
			_rotationSpeed = UnityEngine.Random.Range(-MaxRotation, MaxRotation);

			// Calculate the time to live
			_timer = Mathr.Lerp(Mathr.InverseLerp(_speed, MinSpeed, MaxSpeed), MaxTime, MinTime);

			_remove = false;

			_renderer.enabled = true;
			TailEmitter.emit = true;
		}

		private void Update()
		{
			_timer -=RTime.Delta;

			// The same timer counts down the flight first, then the wait after the explosion.
			if(_timer <= 0)
			{
				if(_remove)
				{
					DeSpawn();
				}

				else
				{
					Explode();
				}
			}

			// After exploding, the rocket stops moving and only waits to despawn.
			if(_remove)
				return;

			Vector3 np = transform.position;

			transform.Rotate(0, 0, _rotationSpeed*RTime.SmoothDelta);

			np += transform.up * (_speed*RTime.SmoothDelta);
			transform.position = np;
		}

		private void Explode()
		{
			// Spawn explosion
			ExplosionParticles.Spawn(Position3);

			_remove = true;
			// The hidden object stays spawned for 1.1 s after the explosion before it is
			// despawned.
			_timer = 1.1f;

			_renderer.enabled = false;
			TailEmitter.emit = false;
		}
	}
}
