/*
 * Adds a lifetime calculation for projectile effects on top of the pooled effect reference. The
 * calculation is read from the pool's prefab rather than from a spawned instance, so asking for a
 * lifetime spawns nothing.
 */
using System;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Unity
{
    [Serializable]
    public class PoolEffectProjectileReference<TEffect> : PoolEffectReference<TEffect>, IEffectProjectileSpawner where TEffect : class, IEffectProjectile
    {
        public PoolEffectProjectileReference() : base()
        {
        }

        public PoolEffectProjectileReference(Pool handle)
                : base(handle)
        {
        }

        public PoolEffectProjectileReference(string poolID)
                : base(poolID)
        {
        }


        /// <summary>
        /// Calculates the life time based on the travel distance
        /// </summary>
        public float CalculateLifeTime(float distance)
        {
            // The prefab is cast to TEffect, so the distance-to-lifetime rule is whatever the
            // prefab's own CalculateLifeTime implements.
            var e = AccessPrefab() as TEffect;
            return e.CalculateLifeTime(distance);
        }
    }

}
