/*
 * Keeps a reusable set of game objects cloned from one prefab and hands them out so callers can
 * spawn without creating new objects each time. Reset or Initialize caches the prefab's preferred
 * IPooled component, despawns what exists and optionally preallocates. GetObject then searches
 * round-robin from a shared cursor for a recyclable instance and creates a new clone only when
 * none is free and the cap allows. Each new clone has its cloneable components paired with the
 * prefab's by exact type and initialized from them. Registered listeners hear creation, leasing
 * and destruction, and the settings round-trip through XML attributes and a versioned binary form.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Rapid.IO;
using Rapid.Sprites;
using Sprite = Rapid.Sprites.Sprite;
using Rapid.Collections;
using Rapid.Xml;

namespace Rapid.Unity
{
	[Serializable]
	public sealed class Pool : ISpawner<IPooled>, ISpawner, IBinarySerializable, IResource, IEnumerable<IPooled>, IComparable<Pool>
	{
		public static readonly Type IPooledType = typeof(IPooled);
		public static readonly Type IClonableType = typeof(ICloneable);

		private const int BinVersion = 1;
		
		/// <summary>
		/// Orders by category first, then by prefab name; within one category a pool with a prefab
		/// sorts before one without.
		/// </summary>
		public static int SortPools(Pool a, Pool b)
		{
			var res = string.CompareOrdinal(a.Category, b.Category);
			if (res == 0)
			{
				if (a.Prefab != null)
				{
					if (b.Prefab != null)
						return string.CompareOrdinal(a.Prefab.name, b.Prefab.name);
					return -1;
				}
				if (b.Prefab == null)
					return -1;
				return 1;
			}
			return res;
		}
		
		/// <summary>
		/// Throws only when throwErrors is set; otherwise a target with no components or no IPooled
		/// component yields null.
		/// </summary>
		public static IPooled GetBestImplementor(GameObject target, bool throwErrors)
		{
			var components = target.GetComponents();
			var count = components.Length;
			if (!(count > 0))
			{
				if (throwErrors)
					throw new Exception("\"" + target.name + "\" has no component implementing IPooled interface!");
				return null;
			}
			var pooled = GetBestImplementor(components);
			if (pooled == null && throwErrors)
				throw new Exception("\"" + target.name + "\" has no component implementing IPooled interface!");
			return pooled;
		}
		
		/// <summary>
		/// The lowest Priority wins, ties keep the first component found, and the scan stops early
		/// at priority 0. Because the running best starts at 255, a component whose Priority is 255
		/// is never picked.
		/// </summary>
		public static IPooled GetBestImplementor(Component[] components)
		{
			IPooled result = null;
			byte resultPriority = 255;
			for (int i = 0; i < components.Length; ++i)
			{
				var pooled = components[i] as IPooled;
				if (pooled == null) continue;
				if (pooled.Priority >= resultPriority) continue;
				resultPriority = pooled.Priority;
				result = pooled;
				if (resultPriority == 0)
					return result;
			}
			return result;
		}
		
		#region POD_SERIALIZABLE

		[SerializeField]
		private GameObject _prefab;
		
		[SerializeField]
		private int _maxNum = 0;
		
		[SerializeField]
		private int _allocateNum = 0;
		
		[SerializeField]
		private bool _forceRecycleOldest = false;
		
		[SerializeField]
		private bool _editable = false;
		
		[SerializeField]
		private bool _saveAndLoad = true;
		
		[SerializeField]
		private string _category = "Generic";
		
		[SerializeField]
		private bool _keepOriginalName = false;
		
		[SerializeField]
		private bool _lazyClone = false;

		[SerializeField]
		private bool _lockZ = false;
		
		#endregion
		
		#region CTOR
		
		public Pool()
		{
			Index = -1;
		}
		
		public Pool(GameObject prefab, int maxobjects, int allocateNum, bool forceOverwriteOldest, bool editable, bool saveAndLoad, string category, bool lazyClone, bool keepOriginalName) : this(prefab, maxobjects, allocateNum, forceOverwriteOldest, editable, saveAndLoad, category, lazyClone, keepOriginalName, HideFlags.None) {}
		
		/// <summary>
		/// Reset runs at the end, so construction throws when the prefab has no IPooled component
		/// and may already instantiate AllocateNum clones.
		/// </summary>
		public Pool(GameObject prefab, int maxobjects, int allocateNum, bool forceOverwriteOldest, bool editable, bool saveAndLoad, string category, bool lazyClone, bool keepOriginalName, HideFlags hideFlags)
		{
			Index = -1;
			_prefab = prefab;
			_maxNum = maxobjects;
			_allocateNum = allocateNum;
			_forceRecycleOldest = forceOverwriteOldest;
			_editable = editable;
			_saveAndLoad = saveAndLoad;
			_category = category;
			_lazyClone = lazyClone;
			_keepOriginalName = keepOriginalName;

			if (_prefab == null)
				throw new Exception("Trying to create pool with null prefab!");
			
			Reset();
		}

		#endregion

		#region GETTERS/SETTERS

		public int Index { get; set; }
		
		[SerializeIgnore]
		public string Id
		{
			// Setting Id renames the prefab itself, which also changes the name clones get under
			// KeepOriginalName and the Type written by Save.
			get { return _prefab != null ? _prefab.name : "Unidentified"; }
			set { if (_prefab != null) _prefab.name = value; }
		}

		public string Name { get { return Id; } }

		public Type ObjectType { get { return IPooledType; } }
		public object Object { get { return _prefab; } }

		/// <summary>
		/// Only becomes true once Reset or IPooledPrefab has cached the prefab's implementor;
		/// Destroy clears it again.
		/// </summary>
		public bool IsInitialized { get { return _prefabPooled != null; } }

		public GameObject Prefab { get { return _prefab; } set { _prefab = value; } }
		
		public Transform PrefabTransform
		{
			get
			{
				if (_prefab == null) return null;
				if (_prefabTransform == null)
					_prefabTransform = _prefab.transform;
				return _prefabTransform;
			}
		}
		
		public IPooled IPooledPrefab
		{
			get
			{
				if (_prefab == null) return null;
				// Cached on first use and primed the same way Reset does, so later clones can copy
				// from a prepared component cache.
				if (_prefabPooled == null) {
					_prefabPooled = GetBestImplementor(_prefab, true);
					_prefabPooled.CacheComponents();
					_prefabPooled.ComponentCache.CallCacheOnComponents();
				}
				return _prefabPooled;
			}
		}

		public int MaxNum { get { return _maxNum; } set { _maxNum = value; } }
		public int AllocateNum { get { return _allocateNum; } set { _allocateNum = value; } }
		public bool ForceRecycle { get { return _forceRecycleOldest; } set { _forceRecycleOldest = value; } }
		public bool KeepOriginalName { get { return _keepOriginalName; } set { _keepOriginalName = value; } }
		public bool Editable { get { return _editable; } set { _editable = value; } }
		public bool SaveAndLoad { get { return _saveAndLoad; } set { _saveAndLoad = value; } }
		public string Category { get { return _category; } set { _category = value; } }
		public bool LazyClone { get { return _lazyClone; } set { _lazyClone = value; } }
		public bool LockZ { get { return _lockZ; } set { _lockZ = value; } }

		public int Instances { get { return _handles.Count; } }
		
		public GameObject GetInstance(int index)
		{
			return _handles[index].gameObject;
		}
		
		#endregion
		
		#region MEMBERS

		private Transform _prefabTransform = null;
	
		private IPooled _prefabPooled = null;
		
		private List<IPooled> _handles = null;
		
		/// <summary>
		/// Round-robin cursor shared by GetObject, GetOldest, CreateObject and RemoveHandle;
		/// searches begin one past it.
		/// </summary>
		private int _lastIndex = 0;
		
		/// <summary>
		/// Scratch list reused by the two pairing walks to avoid allocating on every clone.
		/// </summary>
		private List<ICloneable> _tempClones = null;
		
		#endregion
		
		#region ENUMERATORS
		
		/// <summary>
		/// Returns List's struct enumerator so foreach over the pool does not allocate.
		/// </summary>
		public List<IPooled>.Enumerator GetEnumerator() { return _handles.GetEnumerator(); }
		
		System.Collections.Generic.IEnumerator<IPooled> System.Collections.Generic.IEnumerable<IPooled>.GetEnumerator() { return _handles.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _handles.GetEnumerator(); }

		#endregion
	
		#region RESOURCE

		/// <summary>
		/// Destroy clears the list without nulling it, so a pool that was set up before is rebuilt,
		/// while one whose list never existed is left empty and reports false.
		/// </summary>
		public bool TryInitialize(object sender)
		{
			if (_prefab == null)
				return false;
	
			Destroy();
			
			if (_handles != null)
				Reset();

			return _handles != null;
		}
		
		public bool Initialize(object sender)
		{
			if (_prefab == null)
				throw new Exception("Pool has null prefab!");
			
			Destroy();
			
			Reset();
			
			return true;
		}
		
		#endregion
		
		#region METHODS - SPAWNER
		
		/// <summary>
		/// The prefab's implementor is refreshed before DeSpawnAll and preallocation so that new
		/// clones copy from current component caches.
		/// </summary>
		public void Reset()
		{
			_lastIndex = 0;
			
			if (_handles == null)
				_handles = new List<IPooled>(MaxNum > 0 ? MaxNum : 8);
			
			_prefabTransform = _prefab.transform;
			
			_prefabPooled = GetBestImplementor(_prefab, true);
			_prefabPooled.CacheComponents();
			_prefabPooled.ComponentCache.CallCacheOnComponents();
			
			DeSpawnAll();
			
			if (_allocateNum > 0) {
				this.AllocateObjects(_allocateNum);
			}
		}
		
		public void DeSpawnAll()
		{
			_lastIndex = 0;
			for (int i = 0; i < _handles.Count; ++i)
			{
				var p = _handles[i];
				if (p != null)
					p.DeSpawn();
			}
		}
		
		public void DeSpawnAndUnReserveAll()
		{
			_lastIndex = 0;
			for (int i = 0; i < _handles.Count; ++i)
			{
				var p = _handles[i];
				if (p == null)
					continue;
				p.DeSpawn();
				p.Reserved = false;
			}
		}
		
		public void Destroy()
		{
			_prefabTransform = null;
			_prefabPooled = null;
	
			if (_handles == null)
				return;
	
			// Outside the editor Destroy defers removal to the end of the frame, while in the
			// editor DestroyImmediate removes it now; exceptions from either are swallowed so one
			// bad handle does not stop the loop.
			bool inEditor = Application.isEditor;
			for (int i = 0; i < _handles.Count; ++i)
			{
				var p = _handles[i];
				if (p == null)
					continue;
				// Listeners are told before the game object goes, while the handle is still
				// usable.
				OnDestroyed(p);
				try { if (inEditor) GameObject.DestroyImmediate(p.gameObject); else GameObject.Destroy(p.gameObject); } catch {}
			}
			_handles.Clear();
		}
		
		#endregion
		
		#region METHODS - LISTENERS

		public void Register(ISpawnerListener<IPooled> listener)
		{
			_listeners.Add(listener);
		}
		
		public void Unregister(ISpawnerListener<IPooled> listener)
		{
			_listeners.Remove(listener);
		}
		
		private List<ISpawnerListener<IPooled>> _listeners = new List<ISpawnerListener<IPooled>>(2);
		private void OnDestroyed(IPooled obj) { for (int i = 0; i < _listeners.Count; ++i) _listeners[i].OnDestroyObject(this, obj); }
		private void OnCreated(IPooled obj) { for (int i = 0; i < _listeners.Count; ++i) _listeners[i].OnCreateObject(this, obj); }
		private void OnSpawned(IPooled obj) { for (int i = 0; i < _listeners.Count; ++i) _listeners[i].OnSpawnObject(this, obj); }

		#endregion
		
		#region METHODS - POOL MANAGEMENT
		
		public List<IPooled> GetAllObjects()
		{
			return _handles;
		}
		
		public void GetAllActiveObjects(ICollection<IPooled> collection)
		{
			for (int i = 0; i < _handles.Count; ++i)
			{
				var p = _handles[i];
				if (p == null || !p.Active)
					continue;
				collection.Add(p);
			}
		}

		public void GetAllActiveObjects(IList<IPooled> list)
		{
			for (int i = 0; i < _handles.Count; ++i)
			{
				var p = _handles[i];
				if (p == null || !p.Active)
					continue;
				list.Add(p);
			}
		}
		
		public int CountActiveObjects()
		{
			int n = 0;
			for (int i = 0; i < _handles.Count; ++i)
			{
				var p = _handles[i];
				if (p != null && p.Active)
					n++;
			}
			return n;
		}
		
		/// <summary>
		/// Uses the same IsRecycable test GetObject uses to pick an instance for reuse.
		/// </summary>
		public bool HasFreeObjects()
		{
			for (int i = 0; i < _handles.Count; ++i)
			{
				var p = _handles[i];
				if (p != null && p.IsRecycable)
					return true;
			}
			return false;
		}
		
		public bool Contains(IPooled poolobject)
		{
			return _handles.Contains(poolobject);
		}
		
		/// <summary>
		/// Destroys the object and drops it from the pool; an object not in the pool is ignored.
		/// </summary>
		public void Remove(IPooled poolobject)
		{
			int i = _handles.IndexOf(poolobject);
			if (i >= 0)
				RemoveHandle(i);
		}
		
		/// <summary>
		/// Warnings from Sprite are muted while cloning and restored afterwards. Example: with 2
		/// instances, num 5 and MaxNum 4, num becomes 4 and two clones are created. Relies on the
		/// cached prefab transform that Reset sets.
		/// </summary>
		public void AllocateObjects(int num)
		{
			if (_prefab == null)
				Debug.LogWarning("Unable to allocate objects, no prefab set in pool.");
			else
			{
				var warn = Sprite.PrintWarnings;
				Sprite.PrintWarnings = false;

				num = _maxNum > 0 ? Mathr.Min(_maxNum, num) : num;
				for (int i = _handles.Count; i < num; ++i)
				{
					CreateObject(_prefabTransform.localPosition, false);
				}
				
				Sprite.PrintWarnings = warn;
			}		
		}
		
		public IPooled AccessPrefab()
		{
			// At play time this uses the cached implementor, which is null until Reset has run;
			// outside play mode it looks the component up on the prefab directly.
			return Application.isPlaying ? _prefabPooled : _prefab.GetInheritedType<IPooled>();
		}
		
		public void Spawn(Vector3 position)
		{
			SpawnGet(position);
		}

		public void Spawn(Vector3 position, Quaternion rotation)
		{
			SpawnGet(position, rotation);
		}

		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay)
		{
			SpawnGetDelayed(position, rotation, delay);
		}
		
		public IPooled SpawnGet(Vector3 position)
		{
			var instance = GetObject(position);
			if (instance == null)
				return null;
			instance.Spawn();
			return instance;
		}
		
		public IPooled SpawnGet(Vector3 position, Quaternion rotation)
		{
			var instance = GetObject(position);
			if (instance == null)
				return null;
			instance.transform.localRotation = rotation;
			instance.Spawn();
			return instance;
		}
		
		public IPooled SpawnGetDelayed(Vector3 position, Quaternion rotation, float delay)
		{
			var instance = GetObject(position);
			if (instance == null)
				return null;
			instance.transform.localRotation = rotation;
			instance.Spawn(delay);
			return instance;
		}
		
		public IPooled GetObject()
		{
			return GetObject(_prefabTransform.localPosition);
		}
		
		/// <summary>
		/// Leases without calling Spawn; the caller decides when it goes live. With ForceRecycle
		/// set, the cursor's next handle is returned whether busy or not and the cap is never
		/// checked.
		/// </summary>
		public IPooled GetObject(Vector3 position)
		{
			if (_lockZ)
				position.z = _prefabTransform.localPosition.z;
			if (_forceRecycleOldest)
				return GetOldest(position);

			if (_handles == null)
				_handles = new List<IPooled>(_maxNum > 0 ? _maxNum : 8);
	
			var max = _handles.Count;
			// With a cap, limit is the count clamped to at least 1 and at most MaxNum, so an empty
			// capped pool still enters the loop and falls through to creating an object.
			var limit = max;
			if (_maxNum > 0)
				limit = Mathr.Clamp(max, 1, _maxNum);
				
			// CreateObject leaves the cursor at Count, one past the last index; clamping keeps the
			// start point at Count + 1 at most, which the wrap below turns into 0.
			if (_lastIndex > max)
				_lastIndex = max;

			int tries = 0;
			// Each busy instance counts as one try. Example: MaxNum 3 with 3 busy instances gives
			// 3 tries and null below; with only 2 busy instances, 2 tries stay under 3, so a third
			// is created.
			for (int i = _lastIndex + 1; tries < limit; ++i)
			{
				if (!(i < max))
					i = 0;
				
				// A second failed test after the wrap means the list is empty, so the loop ends
				// with no tries and a new object is created.
				if (!(i < max))
					break;
				
				var p = _handles[i];
				if (p.IsRecycable)
				{
					_lastIndex = i;
					PrepareForLease(p);
					p.transform.localPosition = position;
					return p;
				}
				tries++;
			}
			
			if (_maxNum > 0 && tries >= _maxNum)
				return null;
			
			var newp = CreateObject(position);
			PrepareForLease(newp);
			
			return newp;
		}
		
		public IPooled GetOldest(Vector3 position)
		{
			if (_lockZ)
				position.z = _prefabTransform.localPosition.z;
			var p = GetOldest();
			p.transform.localPosition = position;
			return p;
		}
		
		/// <summary>
		/// Strict round robin that ignores whether the instance is in use; the list must already
		/// hold objects or the index is out of range.
		/// </summary>
		public IPooled GetOldest()
		{
			var max = _handles.Count;
			var next = _lastIndex + 1;
			if (!(next < max))
				next = 0;
			_lastIndex = next;
			return _handles[next];
		}
		
		/// <summary>
		/// The clone starts deactivated and gets the prefab's local rotation. Its cloneable
		/// components are paired with the prefab's, then their state is copied, shallowly from the
		/// cached implementor under LazyClone, otherwise through the whole hierarchy.
		/// </summary>
		private IPooled CreateObject(Vector3 position, bool initReferences = true)
		{
			if (_lockZ)
				position.z = _prefabTransform.localPosition.z;

			if (_prefab == null)
			{
				if (Application.isEditor)
				{
					throw new Exception("Pool has null prefab!");
				}
				return null;
			}
			
			var obj = (GameObject)GameObject.Instantiate(_prefab, position, _prefab.transform.localRotation);
			obj.hideFlags = HideFlags.None;
			
			var inst = GetBestImplementor(obj, false);
			
			if (_keepOriginalName)
				obj.name = _prefab.gameObject.name;
			
			// A missing IPooled component is added to the prefab as well as the clone, so later
			// clones already carry one.
			if (inst == null)
			{
				Debug.LogWarning("Prefab \"" + _prefab.name + "\" has no component implementing IPooled interface, adding now..");
				var pcomp = _prefab.AddComponent<PooledObject>();
				pcomp.OnCreated(null);
				obj.AddComponent<PooledObject>();
				inst = obj.GetInheritedType<IPooled>();
			}
			InitializeRecursive(_prefab.transform, inst.transform);
			
			if (_lazyClone)
				CloneFlat(_prefabPooled, inst);
			else CloneRecursive(_prefab.gameObject, obj);
			
			_handles.Add(inst);
			// Puts the cursor past the new entry, so the next GetObject search wraps to the start
			// of the list.
			_lastIndex = _handles.Count;
			OnCreated(inst);
			
			obj.SetActive(false);
			
			return inst;
		}
		
		/// <summary>
		/// Calls OnCreated with no source on every ICloneable in the hierarchy, depth first.
		/// </summary>
		public void InitializeRecursive(Transform target)
		{
			var targetcomps = target.gameObject.GetComponents();
			for (int i = 0; i < targetcomps.Length; ++i) {
				var cloneable = targetcomps[i] as ICloneable;
				if (cloneable != null) {
					cloneable.OnCreated(null);
				}
			}
			for (int i = 0; i < target.childCount; ++i)
				InitializeRecursive(target.GetChild(i));
		}

		/// <summary>
		/// Components pair by exact runtime type and each target component is taken once, so two
		/// source components of one type go to two different target components in order. Children
		/// pair by name; a source child without a same-named target child is skipped along with its
		/// subtree.
		/// </summary>
		public void InitializeRecursive(Transform source, Transform target)
		{
			if (_tempClones == null) _tempClones = new List<ICloneable>(); else _tempClones.Clear();
			var targetcomps = target.gameObject.GetComponents();
			if (targetcomps.Length > 0) {
				_tempClones.AddRange(target.gameObject.GetInterfaces<ICloneable>());
				var sourcecomps = source.GetComponents(IClonableType);
				
				for (int i = 0; i < sourcecomps.Length; ++i)
				{
					var cloneable = sourcecomps[i] as ICloneable;
					
					if (cloneable == null) {
					
						// A source component that does not cast to ICloneable but is an
						// IComponentCache is asked to rebuild its cache instead of being paired.
						var icache = sourcecomps[i] as IComponentCache;
						if (icache != null)
							icache.ReCache();
					
						continue;
					}
					
					var scntype = cloneable.GetType();
					ICloneable found = null;
					for (int j = 0; j < _tempClones.Count; ++j) {
						var tcloneable = _tempClones[j];
						if (tcloneable.GetType() != scntype)
							continue;
						tcloneable.OnCreated(cloneable);
						found = tcloneable;
						break;
					}
					
					if (found != null) {
						_tempClones.Remove(found);
						found = null;
					}
				}
			}
			
			// Children are walked only after this level's pairing is done, because each nested
			// call clears the shared scratch list.
			for (int i = 0; i < source.transform.childCount; ++i)
			{
				var child = source.transform.GetChild(i);
				var tChild = target.transform.FindChild(child.name);
				if (tChild == null)
					continue;

				InitializeRecursive(child, tChild);
			}
		}
		
		/// <summary>
		/// The source's runtime type must equal the prefab implementor's exactly. The copy is
		/// leased at the source's position without being spawned, and null comes back when a capped
		/// pool is full.
		/// </summary>
		public IPooled CloneObject(IPooled sourceObject)
		{
			var sType = sourceObject.GetType();
			var tType = _prefabPooled.GetType();
			
			if (sType != tType)
			{
				throw new Exception("Unable to clone " + sourceObject.Name + "(" + sType + ") from " + this.Id + "(" + tType + "), type missmatch.");
			}

			var inst = GetObject(sourceObject.Position3);
			if (inst == null)
				return null;
			
			if (_lazyClone)
				CloneFlat(sourceObject, inst);
			else CloneRecursive(sourceObject.gameObject, inst.gameObject);
			
			return inst;
		}
		
		/// <summary>
		/// Works only on the two top-level component caches and does nothing if either is missing.
		/// Each source cloneable is copied into the first target component of the same type, so
		/// several sources of one type all land on that same target.
		/// </summary>
		private void CloneFlat(IPooled source, IPooled target)
		{
			if (source == null || target == null)
			{
				Debug.LogWarning("Couldn't clone object, " + (source == null?"source":"target") + " is null.");
				return;
			}

			if (source == target)
			{
				return;
			}
			
			var source_componentCache = source.ComponentCache;
			if (source_componentCache == null || source_componentCache.Components == null)
				return;
			
			var target_componentCache = target.ComponentCache;
			if (target_componentCache == null || target_componentCache.Components == null)
				return;
			
			for (int i = 0; i < source_componentCache.Components.Count; ++i)
			{
				var comp = source_componentCache.Components[i];
				if (comp == null) continue;
				var cloneable = comp as ICloneable;
				if (cloneable == null)
					continue;
				
				var scntype = comp.GetType();
				for (int j = 0; j < target_componentCache.Components.Count; ++j)
				{
					var tcomp = target_componentCache.Components[j];
					if (tcomp == null) continue;
					var tcloneable = tcomp as ICloneable;
					if (tcloneable == null) continue;
					if (tcomp.GetType() != scntype)
						continue;
					tcloneable.Clone(cloneable);
					break;
				}
			}
		}
		
		/// <summary>
		/// Same pairing rules as the two-argument InitializeRecursive, but state is copied with
		/// Clone instead of OnCreated, and non-cloneable components are ignored.
		/// </summary>
		private void CloneRecursive(GameObject source, GameObject target)
		{
			if (_tempClones == null) _tempClones = new List<ICloneable>(); else _tempClones.Clear();
			ICloneable found = null;
			var targetcomps = target.GetComponents();
			if (targetcomps.Length > 0) {
				_tempClones.AddRange(target.GetInterfaces<ICloneable>());
				var sourcecomps = source.GetComponents(IClonableType);
				
				for (int i = 0; i < sourcecomps.Length; ++i)
				{
					var cloneable = sourcecomps[i] as ICloneable;
					if (cloneable == null)
						continue;
					
					var scntype = cloneable.GetType();
					for (int j = 0; j < _tempClones.Count; ++j) {
						var tcloneable = _tempClones[j];
						if (tcloneable.GetType() != scntype)
							continue;
						tcloneable.Clone(cloneable);
						found = tcloneable;
						break;
					}
					
					if (found != null) {
						_tempClones.Remove(found);
						found = null;
					}
				}
			}
			
			for (int i = 0; i < source.transform.childCount; ++i)
			{
				var child = source.transform.GetChild(i);
				var tChild = target.transform.FindChild(child.name);
				if (tChild == null)
					continue;

				CloneRecursive(child.gameObject, tChild.gameObject);
			}
			
			_tempClones.Clear();
		}
		
		/// <summary>
		/// World rotation is reset to the prefab's local rotation; the SpawnGet overloads that take
		/// a rotation override it afterwards with a local rotation. Listeners hear OnSpawnObject
		/// here at lease time, before any Spawn call.
		/// </summary>
		private void PrepareForLease(IPooled p)
		{
			p.transform.rotation = _prefab.transform.localRotation;
			
			OnSpawned(p);
		}
		
		/// <summary>
		/// Destroy is deferred to the end of the frame. The cursor steps back when it falls off the
		/// end: with 3 handles and cursor 2, removing one leaves 2 handles and cursor 1.
		/// </summary>
		private void RemoveHandle(int i)
		{
			if (_handles[i] != null)
				UnityEngine.Object.Destroy(_handles[i].gameObject);
			_handles.RemoveAt(i);
			if (!(_lastIndex < _handles.Count))
				_lastIndex--;
		}
		
		public void InitializeReferences(object sender)
		{
			for (var i = 0; i < _handles.Count; i++)
			{
			}
		}
		
		#endregion
		
		#region SAVE

		/// <summary>
		/// Only active instances are written, each as its own child node, under a Type attribute
		/// holding the prefab name.
		/// </summary>
		public XmlNode Save()
		{
			var node = new XmlNode("Pool");
			
			if (_prefab != null)
				node.CreateAttribute("Type",  _prefab.name);
			
			for (int i = 0; i < _handles.Count; i++)
			{
				var h = _handles[i];
				if (!h.Active)
					continue;

				node.Add(h.SaveStateXml());
			}
			
			return node;
		}
		
		/// <summary>
		/// Each child node leases a new object at its saved position (the prefab's when it has
		/// none), so loading into a non-empty pool adds to what is already spawned; nodes a full
		/// capped pool cannot take are skipped.
		/// </summary>
		public void Load(XmlNode node)
		{
			for (int i = 0; i < node.Count; ++i)
			{
				var n = node.Children[i];
				var pos = n.TryGetAttribute("Position");
				var obj = pos != null ? this.GetObject(pos.GetVector3()) : this.GetObject();
				if (obj == null)
					continue;
				obj.LoadStateXml(n);
				obj.Spawn();
			}
		}
		
		#endregion

		#region COMPARE

		public int CompareTo(Pool other)
		{
			return Pool.SortPools(this, other);
		}

		#endregion
	
		#region SERIALIZE

		/// <summary>
		/// LazyClone is not among these attributes, so loading settings leaves it unchanged.
		/// </summary>
		public XmlNode SerializeSettingsNode()
		{
			XmlNode node = new XmlNode("EntitySettings");
			node.CreateAttribute("Category", _category);
			node.CreateAttribute("Editable", Editable);
			node.CreateAttribute("Save", _saveAndLoad);
			node.CreateAttribute("ForceRecycle", _forceRecycleOldest);
			node.CreateAttribute("KeepName", _keepOriginalName);
			node.CreateAttribute("MaxObjects", _maxNum);
			node.CreateAttribute("Allocate", _allocateNum);
			node.CreateAttribute("LockZ", _lockZ);
			return node;
		}
		
		/// <summary>
		/// Missing attributes fall back to defaults; MaxObjects and Allocate fall back to -1, which
		/// GetObject and AllocateObjects treat as uncapped and as no preallocation.
		/// </summary>
		public void LoadSettingsNode(XmlNode node)
		{
			var cat = node.TryGetAttribute("Category");
			_category = cat != null ? cat.Value : "Generic";
			
			var ed = node.TryGetAttribute("Editable");
			this.Editable = ed != null ? ed.ValueBool : false;
			
			var sav = node.TryGetAttribute("Save");
			_saveAndLoad = sav != null ? sav.ValueBool : true;
			
			var fr = node.TryGetAttribute("ForceRecycle");
			_forceRecycleOldest = fr != null ? fr.ValueBool : false;
			
			var kn = node.TryGetAttribute("KeepName");
			_keepOriginalName = kn != null ? kn.ValueBool : false;
			
			var mo = node.TryGetAttribute("MaxObjects");
			_maxNum = mo != null ? mo.ValueInt : -1;
			
			var an = node.TryGetAttribute("Allocate");
			this._allocateNum = an != null ? an.ValueInt : -1;

			var lz = node.TryGetAttribute("LockZ");
			_lockZ = lz != null ? lz.ValueBool : false;
		}

		/// <summary>
		/// A version number comes first; the field order that follows must match ReadBytes. LockZ
		/// is not part of this form.
		/// </summary>
		public void WriteBytes(System.IO.BinaryWriter writer)
		{
			writer.Write(BinVersion);

			writer.Write(_maxNum);
			writer.Write(_allocateNum);
			writer.Write(_forceRecycleOldest);
			writer.Write(_editable);
			writer.Write(_saveAndLoad);
			writer.Write(_category);
			writer.Write(_lazyClone);
			writer.Write(_keepOriginalName);
		}

		public void ReadBytes(System.IO.BinaryReader reader)
		{
			int version = reader.ReadInt32();

			// An unrecognised version reads nothing after the version number and leaves every
			// setting as it was.
			switch (version)
			{
			case BinVersion:
				_maxNum = reader.ReadInt32();
				_allocateNum = reader.ReadInt32();
				_forceRecycleOldest = reader.ReadBoolean();
				_editable = reader.ReadBoolean();
				_saveAndLoad = reader.ReadBoolean();
				_category = reader.ReadString();
				_lazyClone = reader.ReadBoolean();
				_keepOriginalName = reader.ReadBoolean();
				break;
			}
		}
		#endregion
	}
}
