/*
 * A pooled star pickup that clears its emitter's particles when returned to the pool, so none
 * carry into its next spawn.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;

namespace ZalteVio.ToddlerGarage {
    public class StarPickup : PooledObject {
        public ParticleEmitter Particles;
        public override void DeSpawn() {
            base.DeSpawn();
            Particles.ClearParticles();
        }
    }
}
