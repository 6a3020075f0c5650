/*
 * Describes a spawnable effect with a one-shot flag and a lifetime range. Intensity, duration and
 * delay each have a setter and a matching spawn call at a position, some with a rotation.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface IEffect
	{
		bool OneShot {get;}
		float MinLifeTime {get;}
		float MaxLifeTime {get;}
		
		void SetIntensity(float intensity);
		void SetDuration(float duration);
		void SetDelay(float delay);
		
		void SpawnIntensity(Vector3 position, float intensity);
		void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity);
		void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity);
		void SpawnDuration(Vector3 position, float duration);
	}
}
