/*
 * Gives a non-generic pool reference over any IPooled that binds to its pool lazily. Each spawn
 * and fetch method first calls TryInitialize when IsInitialized is false, which looks the pool up
 * by Id, then hands off to the base logic. TryInitialize is used instead of Initialize, so a
 * failed lookup raises no exception at this step. The generic overloads repeat that step and cast
 * the result to T with as.
 */
using System;
using UnityEngine;

namespace Rapid.Unity
{

    /// <summary>
    /// Pool reference class that will refer to any IPooled type
    /// </summary>
    [Serializable]
    public class PoolReference : PoolReference<IPooled>
    {
        public PoolReference()
        {
        }

        public PoolReference(Pool handle)
                : base(handle)
        {
        }

        public PoolReference(string poolId)
                : base(poolId)
        {
        }



        #region Unity Methods

        public override IPooled SpawnGet()
        {
            // Binding is only attempted while uninitialized; once it succeeds, later calls skip
            // the lookup.
            if (!IsInitialized) TryInitialize(null);
            return base.SpawnGet();
        }

        public override IPooled SpawnGet(Vector3 position)
        {
            if (!IsInitialized) TryInitialize(null);
            return base.SpawnGet(position);
        }

        public override IPooled SpawnGet(Vector3 position, Quaternion rotation)
        {
            if (!IsInitialized) TryInitialize(null);
            return base.SpawnGet(position, rotation);
        }

        public override IPooled SpawnGetDelayed(Vector3 position, Quaternion rotation, float delay)
        {
            if (!IsInitialized) TryInitialize(null);
            return base.SpawnGetDelayed(position, rotation, delay);
        }

        #endregion



        #region methods with T-type

        public T GetObject<T>() where T : class, IPooled
        {
            if (!IsInitialized) TryInitialize(null);
            // Takes an object from the pool without calling its Spawn or notifying listeners,
            // unlike SpawnGet<T>.
            return GetObject() as T;
        }

        public T SpawnGet<T>() where T : class, IPooled
        {
            if (!IsInitialized) TryInitialize(null);
            // Calls the base version directly because the lazy binding has just been done on the
            // line above.
            return base.SpawnGet() as T;
        }

        public T SpawnGet<T>(Vector3 position) where T : class, IPooled
        {
            if (!IsInitialized) TryInitialize(null);
            // If the spawned object is not a T, it has still been spawned and listeners told; only
            // the returned value is null.
            return base.SpawnGet(position) as T;
        }

        public T SpawnGet<T>(Vector3 position, Quaternion rotation) where T : class, IPooled
        {
            if (!IsInitialized) TryInitialize(null);
            return base.SpawnGet(position, rotation) as T;
        }

        public T SpawnGetDelayed<T>(Vector3 position, Quaternion rotation, float delay) where T : class, IPooled
        {
            if (!IsInitialized) TryInitialize(null);
            // The delay reaches the object's own Spawn, while the cast to T happens after
            // spawning, as in the other overloads.
            return base.SpawnGetDelayed(position, rotation, delay) as T;
        }

        #endregion
    }

}
