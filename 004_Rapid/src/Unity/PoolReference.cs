/*
 * Keeps a pool reference by string Id and binds it lazily to a Pool found through
 * PoolCollector.Current, forwarding spawn, fetch and removal calls to that pool. Initialize throws
 * on an empty Id or a failed lookup, while TryInitialize only reports success; both return at once
 * once IsInitialized is set. Spawning fetches an object from the pool, casts it to T, calls its
 * Spawn and then notifies each registered listener in order. Only Id is persisted, in XML as an id
 * attribute and in binary behind a version number, and Deserialized rebinds from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid;
using Rapid.Collections;
using Rapid.IO;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Unity
{
    [Serializable]
    public class PoolReference<T> : ISpawner<T>, IBinarySerializable, IResource, IObjectReference where T : class, IPooled
    {
        /// <summary>
        /// Written before the Id in binary form; ReadBytes ignores a stream whose leading number
        /// differs, leaving Id unchanged.
        /// </summary>
        private const int BinVersion = 1;

        /// <summary>
        /// Set to typeof(T) by every constructor and exposed through ObjectType.
        /// </summary>
        internal Type _type;

        /// <summary>
        /// the resource id associated with this resource
        /// </summary>
        public string Id;


        /// <summary>
        /// Name is another handle on Id, so setting either changes the key CacheHandle looks up.
        /// </summary>
        [SerializeIgnore]
        public string Name
        {
            get { return Id; }
            set { this.Id = value; }
        }


        string IResource.Id
        {
            get { return Id; }
        }


        string IObjectReference.Id
        {
            get { return Id; }
        }


        /// <summary>
        /// The setter casts to Pool, so a value of another type throws InvalidCastException; it
        /// changes neither Id nor IsInitialized.
        /// </summary>
        [SerializeIgnore]
        public object Object
        {
            get { return PoolHandle; }
            set { PoolHandle = (Pool)value; }
        }


        /// <summary>
        /// The baked reference within this object
        /// </summary>
        [SerializeIgnore]
        public Pool PoolHandle { get; protected set; }


        /// <summary>
        /// Indicates whether it has been recognized as being valid
        /// </summary>
        [SerializeIgnore]
        public bool IsInitialized { get; protected set; }


        public Type ObjectType
        {
            get { return _type; }
        }


        #region Pool related

        /// <summary>
        /// These members read PoolHandle directly and throw NullReferenceException while the
        /// reference is unbound.
        /// </summary>
        public GameObject Prefab
        {
            get { return PoolHandle.Prefab; }
        }


        public int Instances
        {
            get { return PoolHandle.Instances; }
        }


        public GameObject GetInstance(int index)
        {
            return PoolHandle.GetInstance(index);
        }

        #endregion



        #region init

        internal string NoTypeErrorMessage
        {
            get { return "Cant initialize Pooltype with undefined type"; }
        }

        internal string FailInitErrorMessage
        {
            // Separates a missing collector from a collector that holds no pool with this Id.
            get { return (PoolCollector.Current == null) ? "No PoolManager found" : "PoolType \"" + Id + "\" failed to initialize properly!"; }
        }

        #endregion


        #region init

        /// <summary>
        /// Holds the most recently spawned object; every SpawnGet overload overwrites it, including
        /// with null when the cast fails.
        /// </summary>
        internal T _temp = null;


        /// <summary>
        /// All spawner listers
        /// </summary>
        private List<ISpawnerListener<T>> _listeners = new List<ISpawnerListener<T>>(2);

        #endregion


        #region ctor

        public PoolReference()
        {
            // Every other constructor chains here, so _type and a non-null Id are always set
            // first.
            _type = typeof (T);
            Id = "";
        }

        public PoolReference(Pool handle) : this()
        {
            PoolHandle = handle;
            // A null handle leaves the reference unbound with an empty Id, so a later Initialize
            // throws the no-type message.
            IsInitialized = (handle != null);
            Id = (IsInitialized) ? PoolHandle.Id : "";
        }

        public PoolReference(string poolId) : this()
        {
            // Only stores the Id; the pool is found on the first Initialize, TryInitialize or
            // GetPool call.
            this.Id = poolId;
        }


        public override string ToString()
        {
            return Id;
        }

        #endregion


        #region Listeners

        public void Register(ISpawnerListener<T> listener)
        {
            // Duplicates are kept, so a listener added twice is notified twice, and each
            // Unregister removes one occurrence.
            _listeners.Add(listener);
        }

        public void Unregister(ISpawnerListener<T> listener)
        {
            _listeners.Remove(listener);
        }

        #endregion



        #region Methods

        /// <summary>
        /// Grabs a handle to an existing pool (only if the PM is valid)
        /// </summary>
        public void CacheHandle()
        {
            // Overwrites PoolHandle even when it is already set, and sets it to null when no
            // collector exists; IsInitialized is left to the caller.
            PoolHandle = (PoolCollector.Current != null)
                             ? PoolCollector.Current.FindPool(Id)
                             : null;
        }


        /// <summary>
        /// Throws an error if the init fails
        /// </summary>
        public bool Initialize(object sender = null)
        {
            // Returns early without rechecking Id, so changing Id after binding does not rebind
            // the reference.
            if (IsInitialized) return true;

            if (string.IsNullOrEmpty(Id))
                throw new Exception(NoTypeErrorMessage);

            CacheHandle();

            // Reached when the collector is missing or FindPool found no pool for this Id.
            if (PoolHandle == null)
                throw new Exception(FailInitErrorMessage);

            IsInitialized = true;
            return true;
        }

        /// <summary>
        /// Bakes the reference
        /// </summary>
        public bool TryInitialize(object sender = null)
        {
            if (IsInitialized) return true;

            CacheHandle();
            // Unlike Initialize, an empty Id is not rejected here; it simply goes to FindPool.
            IsInitialized = PoolHandle != null;
            return IsInitialized;
        }

        #endregion


        #region Events

        private void OnDestroy(T obj)
        {
            // Listeners are called in registration order with this reference as the sender.
            for (int i = 0; i < _listeners.Count; i++)
                _listeners[i].OnDestroyObject(this, obj);
        }

        private void OnSpawn(T obj)
        {
            for (int i = 0; i < _listeners.Count; i++)
                _listeners[i].OnSpawnObject(this, obj);
        }
        #endregion


        #region Spawning

        public T AccessPrefab()
        {
            IPooled prefab = PoolHandle.AccessPrefab();
            // A prefab that is not a T yields null, the same result as a missing prefab.
            return (prefab != null) ? prefab as T : null;
        }

        public T GetObject()
        {
            // No Spawn call and no listener notification happen here, unlike in SpawnGet.
            return PoolHandle.GetObject() as T;
        }

        public IPooled GetPooled()
        {
            return PoolHandle.GetObject();
        }

        public virtual T SpawnGet()
        {
            // Returns null, spawning nothing and telling no listener, when the pool has no free
            // object or the object is not T.
            _temp = PoolHandle.GetObject() as T;
            if (_temp == null)
                return null;
            _temp.Spawn();
            OnSpawn(_temp);
            return _temp;
        }

        public virtual T SpawnGet(Vector3 position)
        {
            _temp = PoolHandle.GetObject(position) as T;
            if (_temp == null)
                return null;
            _temp.Spawn();
            OnSpawn(_temp);
            return _temp;
        }

        public virtual T SpawnGet(Vector3 position, Quaternion rotation)
        {
            // The pool places the object at the position, then the rotation is applied to its
            // transform, so T must also be an IBehaviour or the cast throws.
            _temp = PoolHandle.GetObject(position) as T;
            if (_temp == null)
                return null;
            ((IBehaviour)_temp).transform.localRotation = rotation;
            _temp.Spawn();
            OnSpawn(_temp);
            return _temp;
        }

        public virtual T SpawnGetDelayed(Vector3 position, Quaternion rotation, float delay)
        {
            _temp = PoolHandle.GetObject(position) as T;
            if (_temp == null)
                return null;
            ((IBehaviour)_temp).transform.localRotation = rotation;
            // The delay is handed to the object's own Spawn, but listeners are notified
            // immediately rather than after the delay.
            _temp.Spawn(delay);
            OnSpawn(_temp);
            return _temp;
        }

        public void Spawn(Vector3 position)
        {
            SpawnGet(position);
        }

        public void Spawn(Vector3 position, Quaternion rotation)
        {
            SpawnGet(position, rotation);
        }

        public void SpawnIntensity(Vector3 position, float intensity)
        {
            SpawnGet(position);
        }

        public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity)
        {
            SpawnGet(position, rotation);
        }

        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay)
        {
            SpawnGetDelayed(position, rotation, delay);
        }

        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity)
        {
            SpawnDelayed(position, rotation, delay);
        }

        public void DestroyObject(T p)
        {
            if (p == null) return;
            // Listeners are told before the pool removes the object, so they still receive it
            // while it belongs to the pool.
            OnDestroy(p);
            PoolHandle.Remove(p);
        }

        public void ResetPool()
        {
            PoolHandle.Reset();
        }

        public void DespawnAndUnReserveAll()
        {
            PoolHandle.DeSpawnAndUnReserveAll();
        }

        public Pool GetPool()
        {
            // Uses the throwing Initialize, so an Id that cannot be resolved raises an exception
            // here.
            if (PoolHandle == null) Initialize(null);
            return PoolHandle;
        }

        #endregion


        #region Serialization

        public XmlNode ToXml()
        {
            // The element name is the runtime type name, and only the id attribute is stored.
            var node = new XmlNode(GetType().ToString());
            node.CreateAttribute("id", Id);
            return node;
        }

        public void FromXml(XmlNode node)
        {
            // Only sets Id; the pool is bound when Deserialized calls Initialize.
            Id = node.GetAttribute("id").Value;
        }

        public void Deserialized()
        {
            // Throws if the restored Id is empty or names no pool in the current collector.
            Initialize(null);
        }

        public void WriteBytes(BinaryWriter writer)
        {
            writer.Write(BinVersion);
            // Id is written as a length-prefixed string, which ReadBytes reads back with
            // ReadString.
            writer.Write(Id);
        }

        public void ReadBytes(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            if (version != BinVersion) return;
            Id = reader.ReadString();
        }

        #endregion
    }

}
