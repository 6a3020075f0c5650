/*
 * Pooled behaviour with a reserve flag, a priority and recyclability, spawned plainly, at a
 * position or after a delay.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface IPooled : IBehaviour
	{
		bool Reserved {get;set;}
		bool IsRecycable {get;}
		byte Priority {get;}
		
		void Spawn();
		void Spawn(Vector2 position);
		void Spawn(Vector3 position);
		void Spawn(float delay);
		void DeSpawn();
	}
}
