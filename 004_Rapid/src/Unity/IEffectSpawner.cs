/*
 * Spawner of effects that mirrors IEffect's one-shot flag, lifetimes and spawn calls. IGetEffect
 * returns its effect as IEffect; the generic form adds GetEffect for the concrete effect type.
 */
using Rapid.IO;
using Rapid.Collections;
using UnityEngine;

namespace Rapid.Unity
{
	public interface IEffectSpawner : ISpawner
	{
		bool OneShot {get;}
		float MinLifeTime {get;}
		float MaxLifeTime {get;}
		
		IEffect IGetEffect();
		
		void SpawnIntensity(Vector3 position, float intensity);
		void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity);
		void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity);
		void SpawnDuration(Vector3 position, float duration);
	}
	
	public interface IEffectSpawner<TEffect> : IEffectSpawner where TEffect : class, IEffect
	{
		TEffect GetEffect();
	}
}
