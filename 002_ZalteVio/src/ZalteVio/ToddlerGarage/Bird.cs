/*
 * Pooled bird that flies right at SpeedX and bobs up and down around the height it had when
 * spawned. It drops one Poop object the first time its x becomes positive, and returns itself to
 * the pool once x passes EndX. Spawn must run before Update so that the anchor height and the bob
 * frequency are set.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	public class Bird : PooledObject
	{
		private const float SinAmount = 1.25f;

		private float _anchorY;
		private double _freq = 1.0;
		private int _pooped;

		public PoolReference Poop;

		public AudioReference BirdOnVisibleSfx;

		public float SpeedX = 2f;
		public float EndX = 20f;

		protected override void Awake()
		{
			base.Awake();
			BirdOnVisibleSfx.Initialize(null);
		}

		public override void Spawn()
		{
			base.Spawn();
			var spr = this.GetComponent<SpriteAnimated>();
			spr.PlayAnim(0);
			_freq = spr.CurrentAnimation.GetTotalTimeInverse();
			_anchorY = transform.localPosition.y;
			_pooped = 0;
		}

		private void OnBecameVisible()
		{
			BirdOnVisibleSfx.Play();
		}

		private void Update()
		{
			var dlt = RTime.SmoothDelta;
			var pos = this.transform.localPosition;

			var phase = Mathr.LerpInOut((float)(RTime.TimeSinceStartup * _freq));
			pos.x += SpeedX * dlt;
			pos.y = _anchorY + Mathr.Sin(phase) * SinAmount;

			transform.localPosition = pos;

			// _pooped is reset to 0 in Spawn, so each flight drops at most one poop, on the first
			// frame with x above zero.
			if (_pooped < 1 && pos.x > 0f)
			{
				_pooped++;
				Poop.Spawn(pos);
			}

			if (pos.x > EndX)
			{
				this.DeSpawn();
			}
		}
	}
}
