/*
 * A pooled cloud that drifts right at a speed picked on each spawn and bobs up and down around the
 * height it spawned at. It returns itself to its pool once its local x passes 2400.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;

namespace ZalteVio.ToddlerGarage {
	public class MenuCloud : PooledObject {
		
		private float _anchorY;
		private float _endX;
		private float _speedX = 40;
		private double _freq = 0.6;
		private float _sinAmount = 20;
		
		public override void Spawn () {
			base.Spawn ();
			_speedX = Random.Range (80f, 200f);
			_endX = 2400;
			_anchorY = transform.localPosition.y;
			_freq = Random.Range (0.3f, 0.8f);
			_sinAmount = Random.Range (10f, 18f);
		}
		
		
		private void Update () {
			float df = RTime.SmoothDelta;
			// The bob phase comes from global time since startup, not time since spawn.
			float t = Mathr.LerpInOut ((float)(RTime.TimeSinceStartup * _freq));
			Vector3 pos = transform.localPosition;
			pos.x += df * _speedX;
			pos.y = _anchorY + Mathr.Sin (t) * _sinAmount;
			transform.localPosition = pos;
			
			if (pos.x > _endX) {
				DeSpawn ();
			}
			
		}
	}
}
