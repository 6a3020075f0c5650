/*
 * Wraps a pool whose prefab is an effect, reading effect settings from that prefab and handing out
 * pooled instances typed as effects. The settings getters query the prefab again on every read and
 * fall back to defaults when the prefab is not an IEffect. The fetch methods take objects from the
 * pool without running Spawn or notifying listeners.
 */
using System;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Unity
{
    [Serializable]
    public class PoolEffectReference<TEffect> : PoolReference<IPooled>, IEffectSpawner<TEffect> where TEffect : class, IEffect
    {
        #region effect


        public float MinLifeTime
        {
            get
            {
                var e = AccessPrefab() as IEffect;
                return (e != null) ? e.MinLifeTime : 0f;
            }
        }


        public float MaxLifeTime
        {
            get
            {
                var e = AccessPrefab() as IEffect;
                return (e != null) ? e.MaxLifeTime : 0f;
            }
        }


        public bool OneShot
        {
            get
            {
                var e = AccessPrefab() as IEffect;
                // Unlike the two lifetimes, which default to 0, a missing or non-effect prefab
                // reports true here.
                return (e != null) ? e.OneShot : true;
            }
        }


        public virtual Type EffectType
        {
            get { return ResourcePackage.EffectType; }
        }

        #endregion



        public PoolEffectReference() : base()
        {
        }

        public PoolEffectReference(Pool handle)
                : base(handle)
        {
        }

        public PoolEffectReference(string poolID)
                : base(poolID)
        {
        }


        /// <summary>
        /// The cast uses as, so a pooled object that is not an IEffect yields null instead of an
        /// exception.
        /// </summary>
        public IEffect IGetEffect()
        {
            return GetObject() as IEffect;
        }

        public TEffect GetEffect()
        {
            return GetObject() as TEffect;
        }


        public void SpawnDuration(Vector3 position, float duration)
        {
            // Goes through SpawnGet, so the object's Spawn runs and registered listeners are
            // notified.
            SpawnGet(position);
        }
    }
}
