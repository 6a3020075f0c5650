/*
 * A pooled star whose animation progress is reset to zero on each spawn.
 */
using UnityEngine;
using Rapid.Unity;

namespace ZalteVio.ToddlerGarage {
	public class ScoreStar : PooledObject {
	
		public float Animated;
	
		public override void Spawn () {
			base.Spawn ();
			Animated = 0;
		}
	}
}
