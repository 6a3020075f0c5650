/*
 * An effect sent from a position along a direction over a distance at a speed, optionally delayed,
 * with its lifetime computed from a distance.
 */
using Rapid.IO;
using Rapid.Collections;
using UnityEngine;

namespace Rapid.Unity
{
	public interface IEffectProjectile : IEffect
	{
		float CalculateLifeTime(float distance);
		
		void SpawnProjectile(Vector3 position, Vector3 direction, float distance, float speed);
		void SpawnProjectile(Vector3 position, Vector3 direction, float distance, float speed, float delay);
	}
}
