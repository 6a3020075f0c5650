/*
 * Effect spawner that emits a count of particles, at an optional position and rotation, and
 * derives or scales lifetime by distance, local or not.
 */
using UnityEngine;
using Rapid.IO;
using Rapid.Collections;

namespace Rapid.Unity
{
	public interface IParticleSystem : IEffectSpawner
	{
		float CalculateLifeTimeOverDistance(float distance, bool local);
		void ScaleLifeTime(float scale);
		void ScaleLifeTimeByDistance(float distance, bool local);
		
		void Emit(int amount);
		void Emit(Vector3 position, int amount);
		void Emit(Vector3 position, Quaternion rotation, int amount);
	}
}
