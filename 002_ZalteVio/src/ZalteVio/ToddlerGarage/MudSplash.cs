/*
 * Animates a pooled mud droplet. Spawn puts it at y = -0.5 with a random sideways and upward
 * velocity. Update moves it until it reaches y 0.34, then DrivingGame.Instance.MudSplashed decides
 * whether it stays: kept splashes play animation 0 and stop updating, others despawn. Whipe then
 * fades a kept splash.
 */
using UnityEngine;
using Rapid.Unity;
using Rapid;
using Rapid.Sprites;

namespace ZalteVio.ToddlerGarage
{
	public class MudSplash : PooledObject
	{
		const float Gravity = 8;
		private SpriteAnimated _sprite;

		private Vector3 _velocity = Vector3.zero;

		/// <summary>
		/// Serves as both remaining amount and opacity. Starting at 1.2, Whipe calls totalling 1.2
		/// make it return true.
		/// </summary>
		private float _removed = 1.2f;

		public override void CacheComponents()
		{
			base.CacheComponents();

			_sprite = GetComponent<SpriteAnimated>();
		}
		public override void Spawn()
		{
			base.Spawn();

			_sprite.enabled = false;
			_sprite.Stop();

			_removed = 1.2f;
			_sprite.OpacityPercent = _removed;

			transform.localPosition = new Vector3(transform.localPosition.x, -0.5f, 1);

			_velocity = new Vector3(UnityEngine.Random.Range(-0.6f, 1f), 3.7f, 0);
			enabled = true;
		}
		public override void DeSpawn()
		{
			// Detaches the splash from its parent before returning it to the pool.
			transform.parent = null;
			base.DeSpawn();
		}

		public bool Whipe(float delta)
		{
			_removed -= delta;
			_sprite.OpacityPercent = _removed;

			return _removed <= 0;
		}

		private void Update()
		{
			float delta = RTime.SmoothDelta;

			// Update velocity
			if(_velocity.y > 1f)
				_velocity.y -= delta * Gravity;

			// Update position
			Vector3 position = transform.localPosition;
			// Gravity slows the rise only while vertical velocity is above 1, so the droplet never
			// slows below 1 unit per second upward.
			position += _velocity * delta;
			transform.localPosition = position;

			if(position.y >= 0.34f)
			{
				position.y = 0.35f;
				transform.localPosition = position;

				if (DrivingGame.Instance.MudSplashed(this))
				{
					// Initiate bounce (swing)
					_sprite.PlayAnim(0);
					enabled = false;
				}
				else
					DeSpawn();
			}
		}
	}
}
