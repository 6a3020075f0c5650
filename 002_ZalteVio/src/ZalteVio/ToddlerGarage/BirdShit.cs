/*
 * Pooled dropping that appears at height 22.04 with a small random sideways drift, falls under
 * Gravity, and is clamped at 21.7. On landing it asks DrivingGame.Instance.ShitDropped whether to
 * keep it. If kept, it plays its animation and disables its own Update; otherwise it despawns at
 * once. Whipe later fades a kept one out.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	public class BirdShit : PooledObject
	{
		private const float Gravity = 6f;
		private const float ZLayer = -10.6f;

		private SpriteAnimated _sprite;
		private Vector3 _velocity = Vector3.zero;
		private float _removed = 1.2f;

		public override void CacheComponents()
		{
			base.CacheComponents();
			_sprite = this.GetComponent<SpriteAnimated>();
		}

		public override void Spawn()
		{
			base.Spawn();

			// The sprite starts disabled and stopped; it is only played after landing.
			_sprite.enabled = false;
			_sprite.Stop();
			_removed = 1.2f;
			_sprite.OpacityPercent = _removed;

			transform.localPosition = new Vector3(transform.localPosition.x, 22.04f, ZLayer);
			_velocity = new Vector3(Random.Range(-1f, 1f), -0.05f, 0f);

			this.enabled = true;
		}

		public override void DeSpawn()
		{
			transform.parent = null;
			base.DeSpawn();
		}

		/// <summary>
		/// Lowers opacity by delta and returns true once it reaches zero. It starts from 1.2, so
		/// deltas of 0.5 give 1.2 → 0.7 → 0.2 → -0.3, and the third call returns true.
		/// </summary>
		public bool Whipe(float delta)
		{
			_removed -= delta;
			_sprite.OpacityPercent = _removed;
			return _removed <= 0;
		}

		private void Update()
		{
			var dlt = RTime.SmoothDelta;
			_velocity.y -= Gravity * dlt;

			var pos = this.transform.localPosition;
			pos += _velocity * dlt;
			transform.localPosition = pos;

			if (pos.y <= 21.7f)
			{
				pos.y = 21.7f;
				transform.localPosition = pos;

				if (DrivingGame.Instance.ShitDropped(this))
				{
					if (DrivingGame.Instance.gameObject.activeSelf && _sprite.HasAnimation)
					{
						_sprite.PlayAnim(0);
					}
					else
					{
						Debug.Log("Ignored Shit");
					}

					// Disabling the component stops Update, so a kept dropping stays where it
					// landed.
					this.enabled = false;
				}
				else
				{
					DeSpawn();
				}
			}
		}
	}
}
