/*
 * Keeps the list of Pool objects and serves them through the resource-collection interface, by
 * list position, by Id, by prefab name or by pooled object. The load methods append or replace
 * pools, initialize each new one with this collector, store its list position in Pool.Index and,
 * through OnAdd, register pools whose prefab is an IEffect with a resource package as an effect
 * reference. Add, AddPools and AddRange skip initialization, and AddRange also skips the index and
 * registration. The list is null until New, a load method, Add or Reset creates it; most other
 * members use it without checking, so one of those must run first. Lookups are linear scans, where
 * Try methods return null and the others throw, and Save and Load move per-pool state in XML
 * matched by prefab name.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rapid;
using Rapid.Collections;
using Rapid.Xml;

using Object = UnityEngine.Object;

namespace Rapid.Unity 
{
	public sealed class PoolCollector : IResourceCollection<Pool>
	{
		/// <summary>
		/// Same value as Count.
		/// </summary>
		public int ICount { get { return _pools.Count; } }
		
		public List<Pool> Pools
		{
			get { return _pools; }
		}
		
		private List<Pool> _pools = null;
		
		/// <summary>
		/// Only entries added by this call are processed: with 3 pools kept and 2 appended, the
		/// loop handles indices 3 and 4. Null entries stay in the list but are skipped.
		/// </summary>
		public void TryLoad (IList<Pool> collection, IResourcePackage pkg, bool append)
		{
			if ( _pools == null )
				New();
			
			// Without append the old pools are dropped (not destroyed), and numbering restarts at
			// 0.
			if ( false == append )
				_pools.Clear();
				
			int index = _pools.Count;
			_pools.AddRange( collection );
			
			for (;  index < _pools.Count;  ++index )
			{
				Pool pool = _pools[index];
				if ( pool == null )
					continue;
				// Any exception is swallowed. Index and OnAdd come after Initialize, so a pool
				// whose Initialize throws stays in the list with neither set.
				try
				{
					pool.Initialize( this );
					pool.Index = index;
					OnAdd( pool, pkg );
				}
				catch {}
			}
		}
		
		/// <summary>
		/// This is an iterator, so nothing happens until it is enumerated, and stopping early
		/// leaves the remaining added pools uninitialized. It yields one pair per non-null pool;
		/// true marks a problem. A pool with a null prefab gets an extra pair first.
		/// </summary>
		public IEnumerable<KeyValuePair<string, bool>> TryLoadDetailed (IEnumerable<Pool> collection, IResourcePackage pkg, bool append)
		{			
			if ( _pools == null )
				New();
			
			if ( false == append )
				_pools.Clear();
				
			string	value;
			bool	bValid;
			int index = _pools.Count;
			_pools.AddRange( collection );
			
			for (;  index < _pools.Count;  ++index )
			{
				Pool pool = _pools[index];
				if ( pool == null )
					continue;
				// The null prefab is only reported; initialization is still attempted.
				if ( pool.Prefab == null )
				{
					yield return new KeyValuePair<string, bool>("Null prefab in pool", true);
				}
				
				value = "Pool \"" + pool.Id + "\"";
				bValid = false;
				try
				{
					pool.Initialize( this );
					pool.Index = index;
					OnAdd( pool, pkg );
				}
				catch (Exception exc)
				{					
					// Gives e.g. Pool "Sparks": <message> with the flag set to true.
					value += ": " + exc.Message;
					bValid = true;
				}
				
				yield return new KeyValuePair<string,bool>( value, bValid );
			}
		}
		
		/// <summary>
		/// Same steps as TryLoad, but exceptions propagate. Pools after the failing one are already
		/// in the list but left uninitialized.
		/// </summary>
		public void Load (IList<Pool> collection, IResourcePackage pkg, bool append)
		{
			if ( _pools == null )
				New();
			
			if ( false == append )
				_pools.Clear();
				
			int index = _pools.Count;
			_pools.AddRange( collection );
			
			for (;  index < _pools.Count;  ++index )
			{
				Pool pool = _pools[index];
				
				if ( pool == null )
					continue;
				
				pool.Initialize( this );
				pool.Index = index;
				OnAdd( pool, pkg );
			}
		}
		
		#region IndexInRange
		
		public bool IndexInRange (int index)
		{
			return index >= 0  &&  index < _pools.Count;
		}

		#endregion

		#region New

		/// <summary>
		/// Replaces the list without destroying the old pools.
		/// </summary>
		public void New()
		{
			_pools = new List<Pool>(DefaultCapacity);
		}

		#endregion
		#region Reset
		
		/// <summary>
		/// Resets each pool and renumbers Index to match list position, which brings indices back
		/// in line after removals.
		/// </summary>
		public void Reset ()
		{
			if ( _pools == null )
				New();
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				pool.Reset();
				pool.Index = i;
			}
		}
		
		#endregion
		#region Add
		
		public void Add (Pool p)
		{
			Add( p, ResourceDatabase.Current.AnyPackage );
		}
		
		/// <summary>
		/// Duplicates are not checked, and the pool is not initialized here. It is registered with
		/// pkg through OnAdd.
		/// </summary>
		public void Add (Pool p, IResourcePackage pkg)
		{
			if ( _pools == null )
				New();
			
			int index = _pools.Count;
			_pools.Add(p);
			p.Index = index;
			OnAdd( p, pkg );
		}

		#endregion
		#region AddPools
		
		/// <summary>
		/// Adds a collection of pools.
		/// </summary>
		/// <param name="collection"> The collection of pools.</param>
		/// <param name="pkg"> The resource package in which to include the pools.</param>
		public void AddPools (IEnumerable<Pool> collection, IResourcePackage pkg)
		{	
			foreach( Pool pool in collection )
				Add( pool, pkg );
		}
		
		#endregion
		#region OnAdd
		
		/// <summary>
		/// Does nothing for a null package or a prefab that is not an IEffect. The projectile test
		/// comes first, so such prefabs get the projectile-specific reference.
		/// </summary>
		private void OnAdd (Pool p, IResourcePackage pkg)
		{
			if ( pkg == null )
				return;
			
			IPooled prefab = p.AccessPrefab();
			if ( prefab == null  ||  !(prefab is IEffect) )
				return;
			
			if ( prefab is IEffectProjectile )
				pkg.AddEffect( new PoolEffectProjectileReference<IEffectProjectile>(p) );
			else pkg.AddEffect( new PoolEffectReference<IEffect>(p) );
		}
		
		#endregion
		#region DisableAll
		
		/// <summary>
		/// Despawns every object, but the pools remain listed and usable.
		/// </summary>
		public void DisableAll ()
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				pool.DeSpawnAll();
			}
		}
		
		#endregion
		#region Shutdown

		/// <summary>
		/// Destroys each pool and empties the list; the list itself stays non-null.
		/// </summary>
		public void Shutdown ()
		{
			for ( int i = 0; i < _pools.Count; i++ )
			{
				_pools[i].Destroy();
			}

			_pools.Clear();
		}

		#endregion
		#region TryFindPool
		
		/// <summary>
		/// Returns the first pool whose Id matches by ordinal string equality, or null.
		/// </summary>
		public Pool TryFindPool (string id)
		{
			if ( string.IsNullOrEmpty( id ) )
				return null;
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				if ( pool.Id == id )
					return pool;
			}
			return null;
		}

		/// <summary>
		/// Finds the pool that reports the object through Contains.
		/// </summary>
		public Pool TryFindPool (IPooled poolobject)
		{
			if ( poolobject == null )
				return null;
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				if ( pool.Contains( poolobject ) )
					return pool;
			}
			return null;
		}
		
		#endregion
		#region FindPool
		
		/// <summary>
		/// Throws instead of returning null, for an empty id and for a missing pool.
		/// </summary>
		public Pool FindPool (string id)
		{
			if ( string.IsNullOrEmpty( id ) )
				throw new System.Exception("Null string.");
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				if ( pool.Id == id )
					return pool;
			}
			
			throw new System.Exception("No pool found with id "+id+".");
		}

		public Pool FindPool (IPooled poolobject)
		{
			if ( poolobject == null )
				throw new System.NullReferenceException();
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				if ( pool.Contains( poolobject ) )
					return pool;
			}
			throw new System.Exception("No match found for object "+poolobject.Name+".");
		}
		
		#endregion
		#region FindObject
		
		/// <summary>
		/// Takes an object from the pool whose Id equals type, placed at the origin. FindPool
		/// throws when no pool matches.
		/// </summary>
		public IPooled FindObject (string type)
		{
			if ( string.IsNullOrEmpty( type ) )
				throw new System.Exception("Null string.");
			Pool p = FindPool(type);
			
			if ( p == null )
			{
				throw new System.Exception("Couldn't find object \"" + type + "\" from pool manager");
			}
			
			return p.GetObject(Vector3.zero);
		}

		public IPooled FindObject (string type, Vector3 spawnPos)
		{
			if ( string.IsNullOrEmpty( type ) )
				throw new System.Exception("Null string.");
			Pool p = FindPool(type);
			
			if ( p == null )
			{
				throw new System.Exception("Couldn't find object \"" + type + "\" from pool manager");
			}
			
			return p.GetObject(spawnPos);
		}
		
		#endregion
		#region TryFindPrefab
		
		/// <summary>
		/// Matches the prefab's Unity object name, not the pool Id.
		/// </summary>
		public IPooled TryFindPrefab (string id)
		{
			if ( string.IsNullOrEmpty( id ) )
				return null;
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				if ( pool.Prefab.name == id )
				{
					return pool.AccessPrefab();
				}
			}
			return null;
		}
		
		#endregion
		#region FindPrefab
		
		public IPooled FindPrefab (string id)
		{
			if ( string.IsNullOrEmpty( id ) )
				throw new System.Exception("Null string.");
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				if ( pool.Prefab.name == id )
				{
					return pool.AccessPrefab();
				}
			}
			throw new System.Exception("No prefab found matching id "+id+".");
		}
		
		#endregion
		#region Spawn
		
		/// <summary>
		/// The transform is set before Spawn, so the object's spawn logic sees the final position
		/// and rotation.
		/// </summary>
		public IPooled Spawn (string type, Vector3 pos, Quaternion rot)
		{
			IPooled	obj = FindObject(type, pos);
			if ( obj == null )
			{
				return null;
			}
			
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.Spawn();
			
			return obj;
		}
		
		#endregion
		#region GetAllActiveObjects
		
		public void GetAllActiveObjects (ICollection<IPooled> collection)
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				pool.GetAllActiveObjects( collection );
			}
		}

		public void GetAllActiveObjects (IList<IPooled> list)
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				pool.GetAllActiveObjects( list );
			}
		}

	    /// <summary>
	    /// Only pools whose Category equals category exactly contribute objects.
	    /// </summary>
	    public void GetAllActiveObjects( ICollection<IPooled> collection, string category )
	    {
	        for ( int i = 0; i < _pools.Count; ++i )
	        {
	            Pool pool = _pools[i];
	            if ( ( pool.Category != category ) ) continue;
                pool.GetAllActiveObjects( collection );
	        }
	    }

        public void GetAllActiveObjects( IList<IPooled> list, string category )
        {
            for ( int i = 0; i < _pools.Count; ++i )
            {
                Pool pool = _pools[i];
                if ( pool.Category != category ) continue;
                pool.GetAllActiveObjects( list );
            }
        }

        /// <summary>
        /// Only pools whose Editable flag equals the argument contribute objects.
        /// </summary>
        public void GetAllActiveObjects(ICollection<IPooled> collection, bool editable)
        {
            for (int i = 0; i < _pools.Count; ++i)
            {
                Pool pool = _pools[i];
                if ( pool.Editable != editable ) continue;
                pool.GetAllActiveObjects(collection);
            }
        }

        public void GetAllActiveObjects(IList<IPooled> list, bool editable)
        {
            for (int i = 0; i < _pools.Count; ++i)
            {
                Pool pool = _pools[i];
                if (pool.Editable != editable) continue;
                pool.GetAllActiveObjects(list);
            }
        }

		#endregion
		
		#region GetGameObject
		
		/// <summary>
		/// Returns null for an index out of range or an empty slot. Otherwise it takes an object
		/// from that pool at the origin.
		/// </summary>
		public IPooled GetGameObject (int poolIndex)
		{
			if ( !IndexInRange( poolIndex ) )
			{
				return null;
			}
			Pool pool = _pools[poolIndex];
			if ( pool == null )
			{
				return null;
			}
			return pool.GetObject(Vector3.zero);
		}
		#endregion
		#region GetPool
		
		public Pool GetPool (int index)
		{
			return IndexInRange( index ) ? _pools[index] : null;
		}
		
		/// <summary>
		/// A uint cannot be negative, so only the upper bound is checked: index 5 with 3 pools
		/// returns null.
		/// </summary>
		public Pool GetPool (uint index)
		{
			return index < _pools.Count ? _pools[(int)index] : null;
		}
		
		#endregion

		#region FindIndex
		
		/// <summary>
		/// Returns the first position with that Id, or -1.
		/// </summary>
		public int FindIndex (string pool)
		{
			for ( int i=0; i<_pools.Count; ++i )
				if ( _pools[i].Id == pool )
					return i;
			return -1;
		}

		#endregion

		#region Save/Load

		/// <summary>
		/// Only pools flagged SaveAndLoad are written, and a pool whose node has no children is
		/// left out.
		/// </summary>
		public XmlNode Save()
		{
			XmlNode node = new XmlNode( "SaveState" );

			for ( int i = 0; i < _pools.Count; i++ )
			{
				Pool pool = _pools[i];
				if ( false == pool.SaveAndLoad )
					continue;

				XmlNode poolNode = pool.Save();

				if ( poolNode.Count > 0 )
					node.Add( poolNode );
			}

			return node;
		}

		/// <summary>
		/// Each child's Type attribute is compared with prefab names; the first match loads it and
		/// children with no match are ignored.
		/// </summary>
		public void Load( XmlNode node )
		{
			for ( int i = 0 ; i < node.Count ; i++ )
			{
				XmlNode	 poolNode = node.Children[i];

				string type = poolNode.GetAttribute( "Type" ).Value;

				for ( int j = 0 ; j < _pools.Count ; j++ )
				{
					Pool pool = _pools[j];
					if ( pool.Prefab != null && type == pool.Prefab.name )
					{
						pool.Load( poolNode );
						break;
					}
				}
			}
		}
		
		#endregion
		
		#region IResourceCollection
		
		public string Name { get { return "Pools"; } }
		
		public string ResourceTypeName { get { return "pool"; } }
		
		public Type ResourceType { get { return ResourcePackage.PoolType; } }
		
		/// <summary>
		/// Uses TryFind, so an unknown id gives null rather than an exception.
		/// </summary>
		public Pool this[string id]
		{
			get { return TryFind( id ); }
		}
		
		/// <summary>
		/// There is no placeholder: the getter always returns null and the setter ignores its
		/// value.
		/// </summary>
		public Pool DefaultPlaceholder
		{
			get { return null; }
			set {}
		}
		
		public int GetValidResourcesCount ()
		{
			throw new System.NotSupportedException();
		}
		
		/// <summary>
		/// Initial capacity used by New.
		/// </summary>
		public static int DefaultCapacity = 256;
		
		#region RemoveResource
		
		/// <summary>
		/// Removes the first pool with that Id without destroying it. The remaining pools keep
		/// their old Index values until Reset runs.
		/// </summary>
		public void		RemoveResource (string id)
		{
			int index = FindIndex( id );
			if ( index >= 0 )
				_pools.RemoveAt( index );
		}
		
		public void	RemoveResource (object resource)
		{
			_pools.Remove( resource as Pool );
		}
		
		#endregion
		#region FindResource / TryFindResource

		public Pool Find (string id)
		{
			if ( string.IsNullOrEmpty( id ) )
				throw new Exception("Null id string.");
			for ( int i=0; i<_pools.Count; ++i )
			{
				if ( id == _pools[i].Id )
					return _pools[i];
			}
			throw new Exception("Couldn't find pool \""+id+"\"");
		}
		
		/// <summary>
		/// There is no empty-string check here, so a null id matches a pool whose Id is null.
		/// </summary>
		public Pool TryFind (string id)
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				if ( id == _pools[i].Id )
					return _pools[i];
			}
			return null;
		}
		
		public bool TryFind (string id, out Pool resource)
		{
			resource = TryFind( id );
			return resource != null;
		}
		
		public string GetId (Pool resource)
		{
			return resource.Id;
		}
		
		#endregion
		#region List resources
		
		public void ListResources (ICollection<object> collection)
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				collection.Add( _pools[i] );
			}
		}
		
		/// <summary>
		/// Includes a pool only when the type checker accepts its prefab.
		/// </summary>
		public void ListResources (ICollection<object> collection, ITypeChecker typeChecker)
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				if ( typeChecker.CheckTypeOf( pool.AccessPrefab() ) )
					collection.Add( pool );
			}
		}
		
		#endregion
		#region SearchContains
		
		public void SearchContains (string search, ICollection<object> matches)
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				if ( StringTools.ContainsAnyCase( _pools[i].Id, search ) )
					matches.Add( _pools[i] );
			}
		}
		
		public void SearchContains (string search, ICollection<object> matches, ITypeChecker typeChecker)
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				Pool pool = _pools[i];
				if ( StringTools.ContainsAnyCase( GetId(pool), search ) &&
					 typeChecker.CheckTypeOf( pool.AccessPrefab() ) )
					matches.Add( pool );
			}
		}
		
		#endregion
		#region FindResource / TryFindResource
		
		public object FindResource (string id)
		{
			return Find( id );
		}
		
		public object TryFindResource (string id)
		{
			return TryFind( id );
		}
		
		/// <summary>
		/// Returns the first pool for which StringTools.Match, given id and startIndex, accepts the
		/// pool's Id.
		/// </summary>
		public object TryFindResource (string id, int startIndex)
		{
			for ( int i=0; i<_pools.Count; ++i )
			{
				if ( StringTools.Match( id, startIndex, _pools[i].Id ) )
					return _pools[i];
			}
			return null;
		}
		
		public bool TryFindResource (string id, out object resource)
		{
			resource = TryFind( id );
			return resource != null;
		}
		
		public string GetResourceId (object resource)
		{
			return (resource as Pool).Id;
		}
		#endregion
		
		#endregion

		#region ICollection overrides

		/// <summary>
		/// The pool is registered with the database's AnyPackage, as Add(Pool) does.
		/// </summary>
		public void AddResource(object item) { Add(item as Pool, ResourceDatabase.Current.AnyPackage); }

		public object GetResource(int index) { return _pools[index]; }

		/// <summary>
		/// Appends without initialization, Index assignment or package registration.
		/// </summary>
		public void AddRange(ICollection<Pool> collection) { _pools.AddRange(collection); }

		public void Clear() { _pools.Clear(); }

		public bool ContainsResource(object item) { var pool = item as Pool; return pool != null && _pools.Contains(pool); }

		public bool Contains(Pool item) { return _pools.Contains(item); }

		public int IndexOfResource(object item) { return _pools.IndexOf(item as Pool); }

		public int IndexOf(Pool item) { return _pools.IndexOf(item); }

		/// <summary>
		/// Not supported: CopyTo and Remove(Pool) both throw NotSupportedException.
		/// </summary>
		public void CopyTo(Pool[] array, int arrayIndex) { throw new NotSupportedException(); }

		public bool Remove(Pool item) { throw new NotSupportedException(); }

		public int Count { get { return _pools.Count; } }

		public bool IsReadOnly { get { return false; } }

		#endregion

		#region IEnumerable overrides

		public IEnumerator<Pool> GetEnumerator() { return _pools.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return _pools.GetEnumerator(); }

		#endregion

		/// <summary>
		/// Shared instance slot. Nothing in this class assigns it.
		/// </summary>
		public static PoolCollector		Current = null;
	}
}
