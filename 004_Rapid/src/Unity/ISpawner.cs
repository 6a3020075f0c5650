/*
 * Declares spawners built on a prefab that count their instances and spawn at a position,
 * optionally with a rotation or delay. ISpawner<T> adds typed access to the prefab and to spawned
 * objects, and keeps listeners told of creation, destruction and spawning of T objects.
 */
using Rapid.IO;
using Rapid.Collections;
using UnityEngine;

namespace Rapid.Unity
{	
	public interface ISpawner : IBinarySerializable, IResource
	{
		GameObject Prefab {get;}
		int Instances {get;}
		GameObject GetInstance(int index);
		
		void Spawn(Vector3 position);
		void Spawn(Vector3 position, Quaternion rotation);
		void SpawnDelayed(Vector3 position, Quaternion rotation, float delay);
	}
	
	public interface ISpawnerListener<T> where T : class
	{
		void OnCreateObject(ISpawner<T> spawner, T obj);
		void OnDestroyObject(ISpawner<T> spawner, T obj);
		void OnSpawnObject(ISpawner<T> spawner, T obj);
	}
	
	public interface ISpawner<T> : ISpawner where T : class
	{
		void Register(ISpawnerListener<T> listener);
		void Unregister(ISpawnerListener<T> listener);
		
		T AccessPrefab();
		T GetObject();
		T SpawnGet(Vector3 position);
		T SpawnGet(Vector3 position, Quaternion rotation);
		T SpawnGetDelayed(Vector3 position, Quaternion rotation, float delay);
	}
}
