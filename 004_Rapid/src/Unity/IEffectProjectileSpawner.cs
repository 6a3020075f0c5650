/*
 * Effect spawner that can also compute a lifetime from a distance.
 */
using Rapid.IO;
using Rapid.Collections;
using UnityEngine;

namespace Rapid.Unity
{
	public interface IEffectProjectileSpawner : IEffectSpawner
	{
		float CalculateLifeTime(float distance);
	}
}
